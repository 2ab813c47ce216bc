/*
 * Expanding shockwave that never collides. Its size grows by 20 per second and its strength falls
 * by 0.5 per second.
 */
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class WaveObject : BaseObject
    {
        public float strength;

        public WaveObject(float size, float strength)
            : base(size, 0)
        {
            this.strength = strength;
            maxLife = 1;
            tSize = size;
            updateLev = UpdateLevel.nocollision;
        }

        public override void Update(float deltaTime,
        ref CollectionManager colMan, float decel, int objNumber)
        {
            tSize += deltaTime *20;

            strength -= deltaTime / 2f;
            // The limit is 8*20 = 160. A wave created with size 10 reaches it after (160 - 10) /
            // 20 = 7.5 seconds, by which time strength has dropped by 3.75.
            if (tSize > 8*20)
            {
                kill(-1);
            }
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

    }
}
