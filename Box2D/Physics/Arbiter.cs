/*
 * Holds the contacts between two rigid bodies, with a contact count and combined friction.
 */
namespace Box2D.Physics
{
    public struct Arbiter
    {
        public Contact[] contacts;
        public int numContacts;

        public RigidBody body1;
        public RigidBody body2;

        public float friction; // Combined friction
    }
}
