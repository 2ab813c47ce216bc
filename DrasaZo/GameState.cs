/*
 * Session states, from player and car select through the race to Complete and Breeding.
 */
namespace DrasaZo
{
    public enum GameState
    {
        PlayerSelect,
        CarSelect,
        Ready,
        PreRace,
        Race,
        Paused,
        Finished,
        PostRace,
        Complete, //Complete series
        Breeding
    }
}
