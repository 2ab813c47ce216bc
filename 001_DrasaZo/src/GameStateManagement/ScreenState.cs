/*
 * Lists the phases a game screen passes through while it is being shown and hidden.
 */
namespace GameStateManagement
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
