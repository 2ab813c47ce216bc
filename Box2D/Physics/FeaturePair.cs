/*
 * Records the in and out edge numbers on each of two shapes, naming the features that form a
 * contact.
 */
using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    public struct FeaturePair
    {
        public Collision.EdgeNumbers inEdge1;
        public Collision.EdgeNumbers outEdge1;
        public Collision.EdgeNumbers inEdge2;
        public Collision.EdgeNumbers outEdge2;
    }
}
