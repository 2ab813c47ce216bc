namespace DrasaZo
{
    /// <summary>
    /// Information for updating an object based on how far away it is
    /// </summary>
    public enum UpdateLevel
    {
        standard,
        bullet,
        simple,
        nocollision,
        physics
    }
}
