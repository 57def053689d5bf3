namespace Ads
{
    /// <summary>
    /// The currency a rewarded video pays: dollars (soft) or gems (hard).
    /// </summary>
    public enum Type
    {
        SoftCurrency,
        HardCurrency
    }
}
