/*
 * Moves projectiles each frame in a way set by the bullet type chosen at construction. The
 * constructor makes a one-hit-point, gravity-free physics bullet and registers a looping sound for
 * rockets and heat seekers. Reset creates the trail emitter that Update then drives for rockets,
 * heat seekers and flares, so Reset must run before Update for those types. Update runs base
 * physics and then applies thrust, steering and damping for the type. kill stops the sound and
 * spawns an explosion before the base handling.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;

namespace DrasaZo
{
    public partial class BulletObject : ModelObject
    {
        ParticleEmitter emitter;

        public BaseObject source;
        public int power = 1;
        public int target = -1;
        public float velocity = 10;
        public BulletType nativeSubType;
        public LoopingCue3D rocketSound;

        /// <summary>
        /// The subType integer is passed to the base and also cast to BulletType, which picks the
        /// branch in Update.
        /// </summary>
        public BulletObject(float size, int subType, Matrix[] bones)
            : base(new Vector2(size), subType, bones, false, true)
        {
            maxLife = 1;
            tSize = size;
            body.hitPoints = 1;
            body.bodyType = Box2D.Physics.BodyType.Bullet;
            updateLev = UpdateLevel.physics;
            DoesGravity = false;
            isMasked = false;

            nativeSubType = (BulletType)subType;

            if (nativeSubType == BulletType.Rocket || nativeSubType == BulletType.HeatSeeker)
            {
                DoesGravity = false;
                rocketSound = ScreenManager.colMan.audioManager.RegisterLoopingCue("RocketRepeat", this);
            }
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
            
            switch (nativeSubType)
            {
                case BulletType.Rocket:
                    emitter.Update(deltaTime, new Vector3(x, y, z + 0.75f));

                    // Heading comes from body.rotation, with X subtracted so that rotation 0
                    // thrusts along +Y. For example, at deltaTime 1/60 a rocket gains 0.5 in Y
                    // velocity per frame.
                    float xDir = (float)Math.Sin(body.rotation);
                    float yDir = (float)Math.Cos(body.rotation);

                    body.velocity.X -= xDir * 30f * deltaTime;
                    body.velocity.Y += yDir * 30f * deltaTime;
                    
                    break;
                case BulletType.HeatSeeker:
                    emitter.Update(deltaTime, new Vector3(x, y, z + 0.75f));

                  // A target is searched for only while none is held (-1), and it is kept after
                  // that. The firing object is passed as source.
                  if (target == -1)
                    {
                        target = colMan.players.FindClosest(x, y, source);
                    }

                    if (target > -1)
                    {
                        PlayerObject p = colMan.players.objects[target] as PlayerObject;
                        // The chased player is given warning level 2 on every frame that it is the
                        // target.
                        p.WarningLevel = 2;

                        float targetRotation = PooMath.AngleTo(rotZ, body.position, p.body.position);

                        // The seeker steers by turning toward the angle given by PooMath.AngleTo,
                        // changing angular velocity by 15 per second.
                        if (targetRotation < rotZ)
                        {
                            body.angularVelocity -= 15f * deltaTime;
                        }
                        else
                        {
                            body.angularVelocity += 15f * deltaTime;
                        }
                    }

                    // Thrust is offset by damping that removes 5 times velocity per second, so
                    // speed settles near maxFast / 5, which is 40 times CCClassDelta.
                    float maxFast = 200f * ScreenManager.colMan.options.CCClassDelta;

                    xDir = (float)Math.Sin(body.rotation);
                    yDir = (float)Math.Cos(body.rotation);

                    body.velocity.X -= xDir * maxFast * deltaTime;
                    body.velocity.Y += yDir * maxFast * deltaTime;

                    //reduce velocity
                    body.velocity.X -= body.velocity.X * deltaTime * 5f;
                    body.velocity.Y -= body.velocity.Y * deltaTime * 5f;
                    body.angularVelocity -= body.angularVelocity * deltaTime * 5f;

                    break;

                case BulletType.Mine:
                    // With no thrust, mines lose speed and spin in proportion to deltaTime, so
                    // they drift to a stop.
                    body.velocity -= body.velocity * deltaTime;
                    body.angularVelocity -= body.angularVelocity * deltaTime;

                    break;

                case BulletType.Flare:

                    // Once tickCount is past 1 the flare kills itself.
                    if (tickCount > 1f)
                    {
                        kill();
                    }

                    emitter.Update(deltaTime, new Vector3(x, y, z + 0.75f));

                    // Unlike the seeker, the flare picks the closest bullet again on every frame,
                    // passing itself to FindClosest.
                    target = colMan.bullets.FindClosest(x, y, this);

                    if (target > -1)
                    {
                        BulletObject p = colMan.bullets.objects[target] as BulletObject;

                        float targetRotation = PooMath.AngleTo(rotZ, body.position, p.body.position);

                        if (targetRotation < rotZ)
                        {
                            body.angularVelocity -= 30f * deltaTime;
                        }
                        else
                        {
                            body.angularVelocity += 30f * deltaTime;
                        }
                    }

                    // With damping of 10 times velocity per second, flare speed settles near 600 /
                    // 10, which is 60 times CCClassDelta.
                    float maxFaster = 600f * ScreenManager.colMan.options.CCClassDelta;

                    xDir = (float)Math.Sin(body.rotation);
                    yDir = (float)Math.Cos(body.rotation);

                    body.velocity.X -= xDir * maxFaster * deltaTime; 
                    body.velocity.Y += yDir * maxFaster * deltaTime;

                    //reduce velocity
                    body.velocity.X -= body.velocity.X* deltaTime * 10f;
                    body.velocity.Y -= body.velocity.Y * deltaTime * 10f;
                    body.angularVelocity -= body.angularVelocity * deltaTime * 10f;

                    break;
            }

            // Each bullet type ends here, being killed with -1 once hit points drop below one.
            if (body.hitPoints < 1)
                kill(-1);
        }

        public override void Reset(float x, float y, float z, bool fullReset, float rand)
        {
            base.Reset(x, y, z, fullReset, rand);

            // A new trail emitter is created at the reset position on every reset.
            emitter = ScreenManager.colMan.particles.NewProjectileTrailEmitter(position);
        }

        public override void kill()
        {
            StopSound();

            ScreenManager.colMan.booms.New(1.5f, position.X, position.Y, position.Z);

            base.kill();
        }

        /// <summary>
        /// Acts only while the cue is playing. It then removes the cue from the audio manager's
        /// looping list and clears the field, so later calls do nothing.
        /// </summary>
        public void StopSound()
        {
            if (rocketSound != null)
            {
                if (rocketSound.Cue.IsPlaying)
                {
                    rocketSound.Cue.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                    ScreenManager.colMan.audioManager.loopingCues.Remove(rocketSound);
                    rocketSound = null;
                }
            }
        }
    }
}
