/*
 * Gives a game object an optional Box2D rigid body and keeps the two in step. When the object is
 * bumpable, a constructor creates a body or takes a supplied one, and registers a created body
 * with the shared physics world. The body's size, mass and body type depend on the object's
 * concrete class. Each Update copies the body's position, velocity and rotation back into the
 * object, damps floor objects by background friction, runs the base update, then registers active
 * non-static objects with the collision grid. Deactivate removes the object from the grid and its
 * body from the physics world. Touch flags and a timer limit how often DoBump plays its sound.
 */
using System;
using System.Collections.Generic;
using Box2D.Physics;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DrasaZo
{
    public class PhysicsObject : BaseObject
    {
            public bool isStatic=false;
            public RigidBody body;
            
            public Vector2 oldVelocity;

            
            public bool noMansLand = false;
            
            // for Physics
            public bool isTouching = false;
            /// <summary>
            /// Holds the previous frame's isTouching; Update copies it across before clearing
            /// isTouching.
            /// </summary>
            public bool wasTouching = false;
            /// <summary>
            /// Seconds since the last bump sound; DoBump needs more than 0.5 before playing
            /// another.
            /// </summary>
            public float touchCount = 0;


            public CollisionGridItemArray gridSlots = new CollisionGridItemArray();


            // INIT METHODS
            public PhysicsObject(Vector2 size, int subType, bool isStatic, bool isBumpable)
                : base(size, subType)
            {
               
                bumpable = isBumpable;
                DoesGravity = true;
                this.isStatic = isStatic;
                if (bumpable)
                {
                    // Non-bumpable objects get no body, so body stays null, and every body access
                    // in this class first checks bumpable.
                    body = CreateBody(subType, size, 0.2f);
                }
                
                updateLev = UpdateLevel.physics;


            }//end constructor

            public PhysicsObject(Vector2 size, int subType, bool isStatic, bool isBumpable, RigidBody body)
                : base(size, subType)
            {
                bumpable = isBumpable;
                DoesGravity = true;
                this.isStatic = isStatic;
                if (bumpable)
                {
                    // A supplied body is used as is and is not added to the physics world here;
                    // only a null argument creates and adds a new one.
                    if (body == null)
                    {
                        this.body = CreateBody(subType, size, 0.2f);
                    }
                    else
                    {
                        this.body = body;
                    }
                }

                updateLev = UpdateLevel.physics;


            }//end constructor

            public RigidBody CreateBody(int subType, Vector2 size, float friction)
            {
                Vector2 realSize;
                if (this is FloorsObject)
                {
                    realSize = size;
                }
                else
                {
                    // Non-floor sizes are doubled, so size (1, 2) gives a body of (2, 4); floor
                    // objects use the size unchanged.
                    realSize = size * 2;
                }
                float mass;
                if (isStatic)
                {
                    mass = float.MaxValue;
                }
                else
                {
                    // Moving objects use the length of the size vector, so size (3, 4) gives mass
                    // 5.
                    mass = size.Length();
                }

                if (this is CollectibleObject)
                {
                    // Collectibles override both cases above with a fixed small mass.
                    mass = 0.01f;
                }

                // The body starts at the object's current x and y, with rotZ converted from
                // degrees to radians.
                RigidBody body = new RigidBody().Set(this, realSize, Vector2.Zero, mass);
                body.position.X = x;
                body.position.Y = y;
                GameStateManagement.ScreenManager.colMan.physics.Add(body);

                body.friction = friction;
                body.rotation = MathHelper.ToRadians(rotZ);

                // The type checks run in this order, and any class not listed falls back to
                // Indestructable.
                if (this is FloorsObject)
                {
                    body.bodyType = BodyType.Indestructable;
                }
                else if (this is EnemyObject)
                {
                    body.bodyType = BodyType.Enemy;
                }
                else if (this is PlayerObject)
                {
                    body.bodyType = BodyType.Player;
                    // Player bodies also carry the fighter number.
                    body.playerNumber = ((PlayerObject)this).fighterNumber;
                }
                else if (this is CollectibleObject)
                {
                    body.bodyType = BodyType.Collectible;
                }
                else
                {
                    body.bodyType = BodyType.Indestructable;
                }

                return body;
            }

            // Object init created new objects, whereas this will reuse objects.
            public override void Reset(float x, float y, float z, bool fullReset, float rand)
            {
                base.Reset(x, y, z, fullReset, rand);
                SetPosition(x, y, z);
                tickCount = 0;
                
            }

            public override Matrix Transform()
            {
                if (!bumpable)
                    return base.Transform();
                // The Z rotation comes from the body, in radians, rather than from rotZ, so the
                // drawn object follows the simulated spin.
                return Matrix.CreateScale(tSize) * Matrix.CreateRotationY(MathHelper.ToRadians(rotY)) * 
                    Matrix.CreateRotationZ(body.rotation) * Matrix.CreateTranslation(position);
            }
            public virtual void DoBump(PhysicsObject otherObj)
            {
                // The sound plays only when this object was not touching last frame and more than
                // half a second has passed since its last bump. The other object's timer is also
                // reset, unless it was touching, so the pair does not sound twice.
                if (!wasTouching && touchCount > 0.5f)
                {
                    touchCount = 0;
                    if (otherObj != null && !otherObj.wasTouching)
                    {
                        otherObj.touchCount = 0;
                    }
                    PlaySound3D("Bump");
                }
            }

            public override void SetPosition(float x, float y, float z)
            {
                base.SetPosition(x, y, z);
                FloorsObject floor = this as FloorsObject;
                // Floors of the subdivision type leave their body in place; other bumpable objects
                // move their body along with them.
                if (bumpable && (floor == null || !floor.IsSubDivitionType))
                {
                    body.position.X = x;
                    body.position.Y = y;
                }
            }

            public virtual void SetPosition(Vector3 pos)
            {
                base.SetPosition(pos.X, pos.Y, pos.Z);
                
                if (bumpable)
                {
                    
                    body.position.X = pos.X;
                    body.position.Y = pos.Y;
                   
                }
            }

           public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
            {
                
                touchCount += deltaTime;
                // Shifts the touch state so DoBump can read last frame's value while this frame's
                // collisions set isTouching again.
                wasTouching = isTouching;
                isTouching = false;

                oldPos = position;
                
                // For falling or static objects, the object's own values stand. Otherwise the body
                // is the source of position, velocity and rotation.
                if (bumpable && !IsFalling && !isStatic)
                {
                    accX = body.velocity.X;
                    accY = body.velocity.Y;                                        
                    x = body.position.X;
                    y = body.position.Y;
                    body.doesGravity = DoesGravity;
                    rotZ = PooMath.NormaliseAngle(MathHelper.ToDegrees(body.rotation));

                    //Friction
                    float friction = colMan.backGround.GetFriction(body.position);
                    if (this is FloorsObject)
                    {
                        // Scales damping by background friction at the body's position: friction 2
                        // at deltaTime 0.05 removes 10% of velocity this frame. Angular velocity
                        // is damped without friction.
                        body.velocity.X -= body.velocity.X * deltaTime * 1 * friction;
                        body.velocity.Y -= body.velocity.Y * deltaTime * 1 * friction;
                        body.angularVelocity -= body.angularVelocity * deltaTime * 1;
                    }
                }

                //  This is really important!  Or your projectiles are held back by the 
                //  background.
                base.Update(deltaTime, ref colMan, decel, objNumber);

                
                if (bumpable && !isStatic && active)
                {
                    // Registration is repeated on every update while the object is active.
                    GameStateManagement.ScreenManager.colMan.collisions.RegisterObject(this);
                }
                



            }

            public override void Deactivate()
            {
                if (bumpable)
                {
                    // Clears the object from the collision grid before its body leaves the physics
                    // world, then runs the base deactivation.
                    GameStateManagement.ScreenManager.colMan.collisions.ClearObject(this);

                    GameStateManagement.ScreenManager.colMan.physics.bodies.Remove(body);
                  
                }
                base.Deactivate();
            }

            public virtual void HitPlayer(PlayerObject p)
            {
            }
    }
}
