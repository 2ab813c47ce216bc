/*
 * Snapshot of one player's input: digital direction flags, five shoot flags, forward, back and
 * shift flags, two analog sticks as Vector2, the floats rot360, tX and tY, and a pluggedIn flag.
 */
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public struct PlayerInput
    {
        public bool up;
        public bool down;
        public bool left;
        public bool right;
        public bool shoot1;
        public bool shoot2;
        public bool shoot3;
        public bool shoot4;
        public bool shoot5;
        public float rot360;
        public float tX, tY;
        public Vector2 leftStick;
        public Vector2 rightStick;
        public bool forward;
        public bool back;
        public bool shiftLeft;
        public bool shiftRight;
        public bool pluggedIn;
    }
}
