/*
 * Placement of one floor piece: position, integer type, rotation, per-axis scale and a static
 * flag.
 */
using Box2D.Physics;

namespace DrasaZo
{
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
}
