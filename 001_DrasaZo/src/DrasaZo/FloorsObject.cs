/*
 * Drives a floor piece that rests on a physics body. Subtype 2 is held at OriginalPos while a
 * timed cycle pushes its spin left and right. Subtype 3 bobs vertically around OriginalPos and
 * eases back to OriginalRot. Subtype 0 is carried by colMan.waves and breaks under strong gForce.
 * Each Update runs the base update, then the subtype motion, then the hit-point check, then
 * rebuilds the bone scale before the subtype 0 check. Breaking always goes through kill, which
 * adds a smoke burst at the piece's position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// Floors object.
    /// </summary>
    public class FloorsObject : ModelObject
    {
        /// <summary>
        /// Anchor that subtypes 2 and 3 pull the body toward. The constructor never sets it, nor
        /// OriginalRot, so both stay zero unless the caller assigns them.
        /// </summary>
        public Vector2 OriginalPos;
        public const float defaultScaleY = 0.25f;
        public float OriginalRot;
        /// <summary>
        /// Advances once tickCount passes 1 and wraps to RotateLeft after passing 3. States other
        /// than RotateLeft and RotateRight add no angular velocity.
        /// </summary>
        private PivotState pivotState;

        //Constructor
        public FloorsObject(Vector2 size, float rotation, int subType, Matrix[] bones, bool isStatic) :
            base(size, subType, bones, isStatic, true)
        {
            maxLife = 1;
            hasDeathSound = true;
            doRotation = false;
            bumpable = false;

            rotZ = rotation;
            // rotZ is kept in degrees and body.rotation in radians.
            body.rotation = MathHelper.ToRadians(rotZ);
            body.hitPoints = 2;
            updateLev = UpdateLevel.nocollision;
            gravity = true;
        }

        /// <summary>
        /// Updates the floors object.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="colMan">Col man.</param>
        /// <param name="decel">Decel.</param>
        /// <param name="objNumber">Object number.</param>
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);

            //Movement code for it based on the floors own type
            switch (subType)
            {
                case 2:
                    // Velocity is five times the offset, so a piece 2 units off its anchor moves
                    // back at 10 units per second.
                    body.velocity = (OriginalPos - body.position) * 5f;
                    switch (pivotState)
                    {
                        case PivotState.RotateLeft:
                            body.angularVelocity += 30f * deltaTime;
                            break;
                        case PivotState.RotateRight:
                            body.angularVelocity -= 30f * deltaTime;
                            break;
                    }
                    // tickCount is zeroed here, so each pivot state lasts just over one unit of
                    // tickCount.
                    if (tickCount > 1f)
                    {
                        tickCount = 0f;
                        pivotState++;
                        if ((int)pivotState > 3)
                        {
                            pivotState = PivotState.RotateLeft;
                        }
                    }
                    break;
                case 3:
                    // The target height swings 10 units above and below OriginalPos.Y. For
                    // example, tickCount = π/2 gives OriginalPos.Y + 10.
                    float moveY = OriginalPos.Y + (float)Math.Sin(tickCount) * 10f;
                    body.velocity = (new Vector2(OriginalPos.X, moveY) - body.position) * 5f;
                    body.angularVelocity = (OriginalRot - body.rotation) * 5f;
                    break;
            }


            //Check for destruction
            if (body.hitPoints < 0)
            {
                kill(ref colMan, 0);
            }


            //Draw bones setup
            InitBones();

            if (subType == 0)
            {
                colMan.waves.WaveObject(this, deltaTime);
                // LengthSquared above 150 means a gForce magnitude above about 12.2.
                if (body.gForce.LengthSquared() > 150f)
                {
                    kill(ref colMan, 0);
                }
            }
        }

        /// <summary>
        /// Inits the bones.
        /// </summary>
        public void InitBones()
        {
            bones[1] = Matrix.CreateScale(sizeX, sizeY, 1f);
        }

        /// <summary>
        /// Kill the specified colMan and source.
        /// </summary>
        /// <param name="colMan">Col man.</param>
        /// <param name="source">Source.</param>
        public override void kill(ref CollectionManager colMan, int source)
        {
            colMan.effects.New(x, y, z, 20f, EffectType.Smoke);
            base.kill(ref colMan, source);
        }
    }
}
