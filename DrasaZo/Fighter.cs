namespace DrasaZo
{
    /// <summary>
    /// Basic BattleRoyale player struct
    /// </summary>
    public struct Fighter
    {
        public string name;
        public string description;        
    }
}
