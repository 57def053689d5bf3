namespace Assets.Scripts
{
    /// <summary>
    /// One value per restaurant, in restaurant order; a manager's AttachedTo indexes the
    /// restaurants with it, and -1 means no restaurant.
    /// </summary>
    public enum BuildingsEnum
    {
        Restaurant1,
        Restaurant2,
        Restaurant3,
        Restaurant4,
        Restaurant5
    }
}
