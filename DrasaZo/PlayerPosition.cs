/*
 * Holds one player's screen region, safe area, connection state, player object and previous input.
 */
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class PlayerPosition
    {
        public Rectangle viewPort;
        public Rectangle safeArea;
        public bool pluggedIn;
        public PlayerObject player;
        public PlayerInput oldGamePadState;
        public float tickCount = 10;
        public ControlType control;
        public PlayerIndex playerInputIndex;
        public int playerObjectIndex;
        public int fighterNumber;
        public Microsoft.Xna.Framework.Input.GamePadState oldPadState;
    }
}
