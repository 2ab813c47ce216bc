using System;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class EnemyTurret : EnemyObject
    {
        float shotCount1;
        float shootRate1;
        float shotVel;

        float rotRate;

        public EnemyTurret(float accX, float accY, float rotZ, float shotRate, float shotVel, Matrix[] bones)
            : base(new Vector2(1f), 5,bones)
        {
            this.accX = accX;
            this.accY = accY;
            rotRate = rotZ;
            maxLife = 1;

            maxAcc = 40f;
            acc = 80f;

            shotCount1 = 0;
            shootRate1 = shotRate;
            this.shotVel = shotVel;

            bumpable = false;
            doRotation = true;

            aniRate = 0f;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            targetPlayer = colMan.players.FindClosest(x, y);

            if (targetPlayer > -1)
            {
                float tRotZ =  MathHelper.ToDegrees((float)Math.Atan((colMan.players.objects[targetPlayer].x - x) / (y - colMan.players.objects[targetPlayer].y)));
                if (y >= colMan.players.objects[targetPlayer].y) tRotZ -= 180;

                if (Math.Abs(rotZ - tRotZ) > 180)
                    if (rotZ < tRotZ) tRotZ -= 360; else tRotZ += 360; 

                if (rotZ < tRotZ)
                    rotZ += rotRate * deltaTime;
                else
                    rotZ -= rotRate * deltaTime;
            }

            shotCount1 += deltaTime;
            if (shotCount1 > shootRate1)
            {
                shotCount1 = 0;
                colMan.eBullets.New(x, y, z, 0f, 0f, rotZ, shotVel, size, BulletType.Enemy2, -1, ref colMan);
                frame = 2;
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
