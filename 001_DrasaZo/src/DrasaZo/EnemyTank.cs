/*
 * Enemy tank that chases the closest player. Each Update it turns rotZ toward that player at
 * rotRate degrees per second along the shorter arc and pushes accX and accY toward the player one
 * axis at a time. On a fixed timer it fires a bullet along rotZ. Steering only happens when
 * FindClosest returns a player, but the firing timer always runs. The base update runs last, after
 * these values are set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// Enemy tank.
    /// </summary>
    public class EnemyTank : EnemyObject
    {
        private float shotCount1;
        private float shootRate1;
        private float shotVel;
        /// <summary>
        /// Turn speed in degrees per second. It comes from the constructor's rotZ argument and is
        /// not used as a starting heading.
        /// </summary>
        private float rotRate;

        //Constructor
        public EnemyTank(float accX, float accY, float rotZ, float shotRate, float shotVel, Matrix[] bones) :
            base(new Vector2(0.75f), 6, bones)
        {
            this.accX = accX;
            this.accY = accY;
            this.rotRate = rotZ;
            maxLife = 1;
            maxAcc = 3f;
            acc = 3f;

            shotCount1 = 0f;
            shootRate1 = shotRate;
            this.shotVel = shotVel;
            bumpable = false;
            doRotation = true;
            aniRate = 0f;
        }

        /// <summary>
        /// Normalized the rot.
        /// </summary>
        /// <returns>The rot.</returns>
        /// <param name="rotation">Rotation.</param>
        private float NormRot(float rotation)
        {
            float normVal = rotation;
            if (normVal < 0)
            {
                normVal += 360;
            }
            normVal %= 360;

            return normVal;
        }

        /// <summary>
        /// Updates the enemy tank.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="colMan">Col man.</param>
        /// <param name="decel">Decel.</param>
        /// <param name="objNumber">Object number.</param>
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            //Tank stuff
            targetPlayer = colMan.players.FindClosest(x, y);
            if (targetPlayer > -1)
            {
                // Atan only covers -90 to 90 degrees, so the 180 shift below picks the half-plane.
                // A player directly at larger y gives 0, and one directly at smaller y gives -180.
                // With equal y values the float division gives ±infinity and Atan returns ±90.
                float wantedDir = MathHelper.ToDegrees((float)Math.Atan((colMan.players.objects[targetPlayer].x - x) / (y - colMan.players.objects[targetPlayer].y)));
                if (y >= colMan.players.objects[targetPlayer].y)
                {
                    wantedDir -= 180;
                }

                //Rotate the shortest distance
                if (Math.Abs(rotZ - wantedDir) > 180)
                {
                    if (rotZ < wantedDir)
                    {
                        wantedDir -= 360;
                    }
                    else
                    {
                        wantedDir += 360;
                    }
                }

                // Always turns a full rotRate × deltaTime step, so the heading overshoots and
                // hovers around the target.
                if (rotZ < wantedDir)
                {
                    rotZ += rotRate * deltaTime;
                }
                else
                {
                    rotZ -= rotRate * deltaTime;
                }


                //Body
                float wantedSx = colMan.players.objects[targetPlayer].x;
                float wantedSy = colMan.players.objects[targetPlayer].y;

                // Each axis gains acc = 3 per second toward the player and is clamped to ±maxAcc =
                // 3, so from rest it takes one second to reach the cap.
                if (wantedSx > x)
                {
                    accX += acc * (float)deltaTime;
                    if (accX > maxAcc)
                    {
                        accX = maxAcc;
                    }
                }
                else
                {
                    accX -= acc * (float)deltaTime;
                    if (accX < -maxAcc)
                    {
                        accX = -maxAcc;
                    }
                }
                if (wantedSy > y)
                {
                    accY += acc * (float)deltaTime;
                    if (accY > maxAcc)
                    {
                        accY = maxAcc;
                    }
                }
                else
                {
                    accY -= acc * (float)deltaTime;
                    if (accY < -maxAcc)
                    {
                        accY = -maxAcc;
                    }
                }
            }


            //Shooting stuff
            shotCount1 += deltaTime;
            // shotCount1 resets to zero rather than subtracting shootRate1, so leftover time is
            // dropped.
            if (shotCount1 > shootRate1)
            {
                shotCount1 = 0f;
                colMan.eBullets.New(x, y, z, 0f, 0f, rotZ, shotVel, size, BulletType.Enemy3, -1, ref colMan);
                colMan.soundBank.PlayCue("TankShoot");
                frame = 2;
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
