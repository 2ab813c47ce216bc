/*
 * A joint between rigid bodies, solved by World beside the contacts: PreStep once per step, then
 * ApplyImpulse on every iteration. Nothing in the game creates one, so a joint holds no bodies and
 * applies no impulse.
 */
namespace Box2D.Physics
{
    public class Joint
    {
        public void PreStep(float inv_dt)
        {
        }

        public void ApplyImpulse()
        {
        }
    }
}
