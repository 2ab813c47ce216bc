using System.Linq;

using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    public struct Contact
    {
        public Vector2 position;//world coordinates of contact
        public Vector2 normal;//world coordinates of normal - from me to other
        public Vector2 r1, r2;//Position offsets from body centers
        public float separation;//depth of overlap, negative when penetrating

        public float Pn;	// accumulated normal impulse
        public float Pt;	// accumulated tangent impulse
        public float Pnb;	// accumulated normal impulse for position bias

        public float massNormal, massTangent;  // used internally to compute impulses
        public float bias;
        public FeaturePair feature;//features that form this contact
    }
}
