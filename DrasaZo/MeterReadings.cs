namespace DrasaZo
{
    /// <summary>
    /// Coin counts for a player's galdalor meter, which pays for shop items.
    /// </summary>
    public static class MeterReadings
    {
        public const int Two = 2;
    }
}
