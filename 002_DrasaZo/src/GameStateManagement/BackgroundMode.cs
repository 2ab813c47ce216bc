namespace GameStateManagement
{
    public enum BackgroundMode
    {
        Streak,
        Checker,
        Stars,
        Galdalors
    }
}
