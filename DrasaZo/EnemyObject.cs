/*
 * Defines the base enemy and a seeker that chases players. The base enemy counts up a shot timer,
 * dies once its hit points fall below one and, outside edit mode, leaves a coin, a boom and a
 * firework. EnemySeeker picks the closest player each frame. It turns and thrusts toward that
 * player only while the player is inside a square vision box, then damps its motion. It also tilts
 * its model from the change in its velocity and lays a skid mark from its previous position.
 */
using System;
using System.Timers;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Box2D.Physics;
using GameStateManagement;

namespace DrasaZo
{
    public class EnemyObject : ModelObject
    {
        protected float shotCount = 0;
        protected float searchCount = 0;
        protected float searchRate = 1;

        protected bool shooting = false;

        protected float maxAcc = 0;
        protected float acc = 0;

        protected int targetPlayer;

        /// <summary>
        /// Gates both AttackTest and the seeker's steering.
        /// </summary>
        protected bool functioning = true;

        public Color skidColour = Color.Black;
        
        public EnemyObject(Vector2 size, int subType, Matrix[] bones)
            : this(size, 0f, subType, bones)
        {
        }

        public EnemyObject(Vector2 size, float rotZ, int subType, Matrix[] bones)
            : base(size, subType, bones, false, true)
        {
            maxLife = 1;

            aniRate = .5f;
            hasDeathSound = true;
            doRotation = false;

            bumpable = false;
            
            this.rotZ = rotZ;
            body.rotation = MathHelper.ToRadians(rotZ);

            // Next(3) returns 0 to 2, so the technique is 1, 2 or 3.
            shaderTechnique = 1 + ScreenManager.colMan.rand.Next(3);
        }

       public void Reset(float x, float y, float z, float rand)
        {
            shotCount = 0;
            searchCount = 0;
            searchRate = 1;

            shooting = false;

            base.Reset(x, y, z, true, rand);
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            shotCount += deltaTime;

            if (body.hitPoints < 1)
                kill();

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        public override void HitBullet(BaseObject source)
        {
            // Grows the target size by a quarter, so a size of 4 gives 5. Only shots from a player
            // reach base.HitBullet, but every hit makes a firework.
            tSize = size + size / 4;
            frame = 3; //Hurt Tex

            if (source is PlayerObject)
                base.HitBullet(source);

            ScreenManager.colMan.particles.NewFirework(position);
        }

        protected int FindClosestPlayer(ref CollectionManager colMan)
        {
            return colMan.players.FindClosest(x, y, null);
        }

        public override void kill()
        {
            // In edit mode the enemy is removed without dropping a coin or playing effects.
            if(!ScreenManager.colMan.InEditMode)
            {
                ScreenManager.colMan.collectibles.New(x, y, z, CollectibleType.coin, true);
                ScreenManager.colMan.booms.New(3, position.X, position.Y, position.Z);
                ScreenManager.colMan.particles.NewFirework(position);
            }

            base.kill();
        }

        public override bool AttackTest(PlayerObject player)
        {
            return functioning;
        }

        /// <summary>
        /// Clamps vel to the range from minus maxVal to maxVal: 30 with a limit of 20 gives 20, and
        /// -25 gives -20.
        /// </summary>
        protected float minMaxVel(float vel, float maxVal)
        {
            float max = maxVal;

            if (vel > max)
            {
                return max;
            }

            if (vel < -max)
            {
                return -max;
            }

            return vel;
        }
    }

    public partial class EnemySeeker : EnemyObject
    {
        /// <summary>
        /// Index into players.objects. The chase is skipped when it is negative.
        /// </summary>
        protected int target;
        
        protected bool lockY = false;
        protected float vision = 40;
        protected float rotDelta = 18f;
        protected float speed = 150f;

        protected float deceleration = 5;

        protected float turnFlipCount = 0f;

        public float targetRotX = 0;
        public float targetRotY = 0;
       
        public EnemySeeker(Vector2 size, float rotZ, int enemyType, bool lockY, Matrix[] bones)
            : base(size, rotZ, enemyType, bones)
        {
            maxAcc = 5;
            acc = maxAcc;
            bumpable = true;
            doRotation = true;
            this.lockY = lockY;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            if (functioning)
            {
                GetTarget();

                if (target > -1)
                {
                    // get AI to follow
                    float targetX = colMan.players.objects[target].x;
                    float targetY = colMan.players.objects[target].y;
                    float rangeX = Math.Abs(x - targetX);
                    float rangeY = Math.Abs(y - targetY);

                    // The range test is a square, not a circle: a player 30 away on both axes is
                    // inside a vision of 40, though about 42 away.
                    if (rangeX < vision && rangeY < vision)
                    {
                        // Determine rotation and directions to target object
                        Vector2 me = new Vector2(x, y);
                        Vector2 enemyPosition = new Vector2(colMan.players.objects[target].x, colMan.players.objects[target].y);

                        // Heading in degrees toward the player. With the player 10 units straight
                        // above, the ratio is 0, subtracting 180 gives -180, and the normalising
                        // loops below turn that into 180.
                        float targetRotation = -MathHelper.ToDegrees((float)Math.Atan((me.X - enemyPosition.X) / (me.Y - enemyPosition.Y)));

                        if (enemyPosition.Y >= me.Y)
                        {
                            targetRotation -= 180;
                        }

                        while (targetRotation > 360)
                        {
                            targetRotation -= 360;
                        }

                        while (targetRotation < 0)
                        {
                            targetRotation += 360;
                        }

                        // Shifts the target by a full turn so that the comparison below turns the
                        // short way. For example, rotZ 10 and a target of 350 differ by 340, so
                        // the target becomes -10 and the enemy turns toward lower angles.
                        if (Math.Abs(rotZ - targetRotation) > 180)
                        {
                            if (rotZ < targetRotation)
                            {
                                targetRotation -= 360;
                            }
                            else
                            {
                                targetRotation += 360;
                            }
                        }

                        if (targetRotation > rotZ)
                        {
                            body.angularVelocity += rotDelta * deltaTime;
                        }
                        else
                        {
                            body.angularVelocity -= rotDelta * deltaTime;
                        }

                        // At rotation 0 the thrust points toward negative y, and at pi it points
                        // toward positive y.
                        float xDir = (float)Math.Sin(body.rotation);
                        float yDir = (float)Math.Cos(body.rotation);

                        body.velocity.X += xDir * speed * deltaTime;
                        body.velocity.Y -= yDir * speed * deltaTime;
                        
                        //reduce velocity
                        body.velocity.X -= body.velocity.X * deltaTime * deceleration;
                        body.velocity.Y -= body.velocity.Y * deltaTime * deceleration;
                        body.angularVelocity -= body.angularVelocity * deltaTime * deceleration; 
                    }
                }
            }

           
            // This lighter drag applies every frame, even when the enemy is not functioning or no
            // player is in view.
            body.velocity.X -= body.velocity.X * deltaTime * 0.2f;
            body.velocity.Y -= body.velocity.Y * deltaTime * 0.2f; 

            base.Update(deltaTime, ref colMan, decel, objNumber);

            Vector2 deltaAccel = body.velocity - oldVelocity;

            // The velocity change since the last frame, scaled by 150 and clamped to 20, sets the
            // tilt: a change of 0.1 gives 15, and 0.2 is held at 20.
            targetRotX = minMaxVel(deltaAccel.X * 150, 20f);
            targetRotY = minMaxVel(deltaAccel.Y * 150, 20f);

            // Each frame, the tilt closes five times deltaTime of the gap to its target.
            rotX += (targetRotX - rotX) * deltaTime * 5;  // rotX rotates about Y
            rotY += (targetRotY - rotY) * deltaTime * 5;  // rotY rotates about X
           
            
            // This is stored after the tilt has used it, so the next frame measures a one-frame
            // change.
            oldVelocity = body.velocity;

            ScreenManager.colMan.backGround.AddSkid(new Skid(position, oldPos,skidColour, deltaTime));

            turnFlipCount += deltaTime;
        }

        public virtual void GetTarget()
        {
            target = ScreenManager.colMan.players.FindClosest(x, y, null);
        }

        public override void HitWall()
        {
            // After a flip the counter restarts, so wall contact reverses the heading at most once
            // every 2 seconds of deltaTime.
            if (turnFlipCount > 2)
            {
                body.rotation += MathHelper.Pi;
                turnFlipCount = 0;
            }

            base.HitWall(); 
        }

        public override Matrix Transform()
        {
            // The model is scaled, turned to its heading about Z, tilted, then moved to the body
            // position raised 0.24 above z.
            Matrix modelRotation = Matrix.CreateRotationY(MathHelper.ToRadians(-rotX)) * Matrix.CreateRotationX(MathHelper.ToRadians(rotY));
            Matrix transformation =  Matrix.CreateRotationZ(body.rotation);

            return Matrix.CreateScale(sizeX) * transformation * modelRotation * Matrix.CreateTranslation(new Vector3(body.position.X, body.position.Y, z + 0.24f));
        }
    }
}
