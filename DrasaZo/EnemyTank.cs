/*
 * Drives a type-6 enemy that turns toward the nearest player and accelerates toward it. Each
 * Update finds the closest player through colMan. It turns rotZ by rotRate * deltaTime the shorter
 * way toward the player's bearing in degrees, and pushes accX and accY toward the player within
 * ±maxAcc. It then advances a shot timer that sets frame to 2 whenever it passes shotInterval, and
 * finally hands off to the base update.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class EnemyTank : EnemyObject
    {
        private float shotTimer;
        private float shotInterval;
        private float shotVel;
        float rotRate = 0;
        
        public EnemyTank(float accX, float accY, float rotZ, float shotRate, float shotVel, Matrix[] bones)
            : base(new Vector2(0.75f, 0.75f), rotZ, 6, bones)
        {
            this.accX = accX;
            this.accY = accY;
            // The rotZ argument is also passed to the base constructor, and here it serves as the
            // turn rate too.
            rotRate = rotZ;
            maxLife = 1;

            maxAcc = 3;
            acc = 3;

            shotTimer = 0;
            shotInterval = shotRate;
            this.shotVel = shotVel;

            bumpable = false;

            doRotation = true;
            aniRate = 0;
        }

        /// <summary>
        /// Adds 360 once to a negative value and then takes the remainder, so -90 gives 270 and 370
        /// gives 10, while -400 stays at -40.
        /// </summary>
        private float NormRot(float rotation)
        {
            float n = rotation;
            if (n < 0)
            {
                n += 360;
            }
            n %= 360;
            return n;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            targetPlayer = colMan.players.FindClosest(x, y, null);
            if (targetPlayer > -1)
            {
                // Atan only covers -90 to 90 degrees, so the next step picks the half. With the
                // tank at (0,0), a player at (1,1) gives -45 and a player at (1,-1) gives 45 - 180
                // = -135. When the two y values match, the float division yields an infinity and
                // Atan returns ±90.
                float destRot = MathHelper.ToDegrees((float)Math.Atan((double)((colMan.players.objects[targetPlayer].x - x) / (y - colMan.players.objects[targetPlayer].y))));

                if (y >= colMan.players.objects[targetPlayer].y)
                {
                    destRot -= 180;
                }

                // Shifting destRot a full turn toward rotZ makes the turn go the short way. For
                // example, rotZ 170 and destRot -170 are 340 apart, so destRot becomes 190 and
                // rotZ increases.
                if (Math.Abs(rotZ - destRot) > 180)
                {
                    if (rotZ < destRot)
                    {
                        destRot -= 360;
                    }
                    else
                    {
                        destRot += 360;
                    }
                }

                // The step is a fixed rotRate * deltaTime with no clamp, so near the bearing rotZ
                // can pass it and turn back on the next update.
                if (rotZ < destRot)
                {
                    rotZ += rotRate * deltaTime;
                }
                else
                {
                    rotZ -= rotRate * deltaTime;
                }

                float targetX = colMan.players.objects[targetPlayer].x;
                float targetY = colMan.players.objects[targetPlayer].y;

                // Each axis is handled on its own and clamped to ±maxAcc. With acc and maxAcc both
                // 3 and deltaTime 0.5, accX goes 0, 1.5, 3, 3. A target with an equal coordinate
                // falls into the decreasing branch.
                if (targetX > x)
                {
                    accX += acc * deltaTime;
                    if (accX > maxAcc)
                    {
                        accX = maxAcc;
                    }
                }
                else
                {
                    accX -= acc * deltaTime;
                    if (accX < -maxAcc)
                    {
                        accX = -maxAcc;
                    }
                }
                if (targetY > y)
                {
                    accY += acc * deltaTime;
                    if (accY > maxAcc)
                    {
                        accY = maxAcc;
                    }
                }
                else
                {
                    accY -= acc * deltaTime;
                    if (accY < -maxAcc)
                    {
                        accY = -maxAcc;
                    }
                }
            }
            // The timer runs even when no player was found, and it restarts from zero rather than
            // from the overshoot.
            shotTimer += deltaTime;
            if (shotTimer > shotInterval)
            {
                shotTimer = 0;
                frame = 2;
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
