namespace IAP
{
    public enum IAPType
    {
        Consumbale,
        NonConsumable,
        Subscription
    }
}
