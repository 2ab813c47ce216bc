/*
 * Holds one tyre-mark segment from an old to a new position, with its colour and a time value, all
 * set together by the constructor.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public struct Skid
    {
        public Vector3 position;
        public Vector3 oldPosition;

        public float deltaTime;
        public Color colour;

        public Skid(Vector3 pos, Vector3 oldPos, Color col, float dTime)
        {
            position = pos;
            oldPosition = oldPos;

            colour = col;
            deltaTime = dTime;
        }

    }
}
