using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class BoomObject : ModelObject
    {
        public BoomObject(Vector2 size, int subType, Matrix[] bones)
            : base(size, subType, bones, false, false)
        {
            maxLife = (int)size.X;
            this.size = size.X;
            tSize = size.X;
            aniRate = 0.5f;
            hasDeathSound = false;

            doRotation = false;
            gravity = false;

            accX = 0f;
            accY = 0f;
            accZ = 0f;
            tickCount = 0;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            accX -= accX * deltaTime * 8f;
            accY -= accY * deltaTime * 8f;
            
            rotZ += rotZ * deltaTime;

            tSize = size * (maxLife-tickCount) / maxLife;

            if (tickCount > maxLife) kill(ref colMan, -1);

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
