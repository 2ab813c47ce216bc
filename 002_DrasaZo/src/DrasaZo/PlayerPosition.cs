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
    }
}
