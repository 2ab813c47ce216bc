namespace DrasaZo
{
    public enum BotMode
    {
        Falling,    //Player is currently falling off course
        Win,        //Player just won the round
        Lose        //Player just lost the round
    }
}
