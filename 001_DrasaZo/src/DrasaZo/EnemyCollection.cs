/*
 * Defines the seeking enemy and the factory that spawns every enemy type. EnemyCollection.New
 * picks a class from the EnemyType, builds it with the bones for that type, writes it into the
 * next free slot and lets ModelCollection place it. Each frame EnemySeeker asks colMan.players for
 * the nearest player and nudges its body velocity toward that player before the shared EnemyObject
 * update runs.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Box2D.Physics;
using Box2D.Base;
#endregion

namespace DrasaZo
{
    public class EnemySeeker:EnemyObject
    {
        int target;
        protected bool lockY = false;

        public EnemySeeker(Vector2 size, int enemyType, bool lockY, Matrix[] bones)
            :
            base(size, enemyType, bones)
        {
            maxLife = 10;
            maxAcc = 5;
            acc = 5;
            bumpable = true;
            doRotation = true;

            this.lockY = lockY;
        }

        /// <summary>
        /// Steering only runs while functioning, but base.Update runs every frame regardless.
        /// </summary>
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            if (functioning)
            {
                target = colMan.players.FindClosest(x, y);

                // FindClosest returns -1 when there is no player to chase, which leaves the
                // velocity as it was.
                if (target > -1)
                {
                    float tx = ((PlayerObject)colMan.players.objects[target]).x;
                    float ty = ((PlayerObject)colMan.players.objects[target]).y;

                    // X speed changes by acc * deltaTime per frame and is clamped to plus or minus
                    // maxAcc. With acc 5 at 60 frames per second it gains about 0.083 per frame
                    // and reaches the cap of 5 after one second. A target exactly level in x
                    // counts as being to the left.
                    if (tx > x)
                    {
                        body.velocity.X += acc * (float)deltaTime;
                        if (body.velocity.X > maxAcc)
                        {
                            body.velocity.X = maxAcc;
                        }
                    }
                    else
                    {
                        body.velocity.X -= acc * (float)deltaTime;
                        if (body.velocity.X < -maxAcc)
                        {
                            body.velocity.X = -maxAcc;
                        }
                    }

                    // Vertical steering has no clamp. A Y-locked seeker instead turns to face the
                    // target.
                    if (!lockY)
                    {
                        if (ty > y)
                        {
                            body.velocity.Y += acc * (float)deltaTime;
                        }
                        else
                        {
                            body.velocity.Y -= acc * (float)deltaTime;
                        }
                    }
                    else
                    {
                        //facing rotation

                        float dist = tx - x;

                        // Beyond 2 units on either side the facing snaps to -10 or 10. Inside that
                        // range, dist 0 gives -10, dist 1 gives -5 and dist 2 gives 0.
                        if (dist < -2)
                        {
                            rotY = -10;
                        }
                        else if (dist > 2)
                        {
                            rotY = 10;
                        }
                        else
                        {
                            rotY = (1 - dist / 2) * -10;
                        }
                    }
                }
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }

    public class EnemyCollection : ModelCollection
    {
        public EnemyCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan) :
            base(device, textureName, maxObjects, "PerPixel", 7, colMan) { }

        public void New(float x, float y, float z,
            EnemyType enemyType, float enemyShootRate, float enemyRot, float enemySize, float enemyVel)
        {
            // Requests beyond maxObjects are dropped. Each type gets the bones indexed by its enum
            // value, and only Shooter, Turret and Tank take the rotation, shoot rate and velocity
            // arguments.
            if (count < maxObjects)
            {
                switch (enemyType)
                {
                    case EnemyType.Buster:
                        objects[count] = new EnemyBuster(
                            new Vector2(1), 
                            GetBones((int)enemyType));
                        break;

                    case EnemyType.Mover:
                        // A Mover's two starting values are random in the range -5 to 5.
                        objects[count] = new EnemyMover(
                            (float)(rand.NextDouble() - 0.5) * 10,
                            (float)(rand.NextDouble() - 0.5) * 10,
                            GetBones((int)enemyType));
                        break;

                    case EnemyType.Seeker:
                        objects[count] = new EnemySeeker(
                            new Vector2(1), (int)enemyType, false, GetBones((int)enemyType));
                        break;

                    case EnemyType.Shooter:
                        objects[count] = new EnemyShooter(0, 0, enemyRot, enemyShootRate, enemyVel,
                            GetBones((int)enemyType));
                        break;

                    case EnemyType.SeekerPlus:
                        objects[count] = new EnemySeekerPlus(
                            0, 0,  GetBones((int)enemyType));
                        break;

                    case EnemyType.Turret:
                        objects[count] = new EnemyTurret(
                            0, 0, enemyRot, enemyShootRate, enemyVel, GetBones((int)enemyType));
                        break;
                    case EnemyType.Tank:
                        objects[count] = new EnemyTank(
                            0, 0, enemyRot, enemyShootRate, enemyVel, GetBones((int)enemyType));
                        break;
                    // The power-up holder is a plain EnemyObject with a max life of 5 that is not
                    // bumpable.
                    case EnemyType.PowerUpHolder:
                        objects[count] = new EnemyObject(new Vector2(1), (int)enemyType, GetBones((int)enemyType));
                        objects[count].maxLife = 5;
                        objects[count].bumpable = false;
                        break;
                }

                // An EnemyType not matched above leaves the slot's existing object in place, and
                // that object is still passed to base.New.
                base.New(x, y, z, false);
            }
        }
    }
}
