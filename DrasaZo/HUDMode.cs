/*
 * HUD modes: inactive, in game, or waiting for input.
 */
namespace DrasaZo
{
    public enum HUDMode
    {
        Inactive,
        InGame,
        WaitForInput
    }
}
