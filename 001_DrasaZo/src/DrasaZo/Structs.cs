/*
 * Holds small data records: fighter text, floor placement, one frame of a player's input, a
 * player's screen slot and control binding, and a typed 2D position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public struct Fighter
    {
        public string name;
        public string description;
    }

    public struct FloorData
    {
        public float x;
        public float y;
        public int type;
        public float rot;
        public float scaleX;
        public float scaleY;
        public bool isStatic;
    }

    public struct PlayerInput
    {
        public bool up;
        public bool down;
        public bool left;
        public bool right;
        public bool shoot1;
        public bool shoot2;
        public float rot360;
        public float tX;
        public float tY;
        public bool pluggedIn;
    }

    /// <summary>
    /// The level transition screen draws each score inside viewPort, finds the player through
    /// playerObjectIndex, and overwrites fighterNumber on every draw.
    /// </summary>
    public struct PlayerPosition
    {
        public Rectangle viewPort;
        public bool pluggedIn;
        public ControlType control;
        public PlayerIndex playerInputIndex;
        public int playerObjectIndex;
        public int fighterNumber;
        public GamePadState oldGamePadState;
    }

    public struct Position<T>
    {
        public float x;
        public float y;
        public T type;
    }
}
