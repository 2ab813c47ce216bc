using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class EnemySeekerPlus : EnemyObject
    {
        int target;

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

            gravity = true;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            rotZ = tickCount * -400f;

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
