namespace IAP
{
    public enum IAPSize
    {
        SmallGemPack,
        MiddleGemPack,
        BigGemPack
    }
}
