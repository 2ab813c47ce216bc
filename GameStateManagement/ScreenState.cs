/*
 * Four screen states: transitioning on, active, transitioning off, and hidden.
 */
using Microsoft.Xna.Framework;
namespace GameStateManagement
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
