/*
 * Builds a type-4 seeker of unit size that starts at accX and accY, with acc 5 capped at 30, and
 * has gravity turned on.
 */
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public partial class EnemySeekerPlus : EnemyObject
    {

        public EnemySeekerPlus(float accX, float accY, Matrix[] bones)
            : base(new Vector2(1f),4,bones)
        {
            doRotation = true;
            maxLife = 10;
            this.accX = accX;
            this.accY = accY;
            maxAcc = 30f;
            acc = 5f;
            bumpable = true;

            DoesGravity = true;
        }
    }
}
