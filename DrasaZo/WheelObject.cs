/*
 * Builds each frame's world matrices for a kart's four wheels from wheel spin, steering and
 * suspension compression. UpdateRotations composes each wheel's local transform from the car's
 * suspension state and the base matrices in its car details. UpdateParentMatrix then applies the
 * kart's world matrix, so the two must run in that order every frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;
using BravoDor.AI;

namespace DrasaZo
{
    public class WheelObject:ModelObject
    {
        public Matrix frontL, frontR, backL, backR;
        public Vector3 frontLOldPos = Vector3.Zero, frontROldPos = Vector3.Zero, BackLOldPos = Vector3.Zero, BackROldPos = Vector3.Zero;
        public Color trailColour;
        public PlayerObject player;
        public WheelObject(Vector2 size, int subType, Matrix[] bones, float frontY, float backY, float offX, float height, PlayerObject p)
            : base(size, subType, bones, false, false)
        {
            this.size = size.X;
            this.tSize = size.X;
            hasDeathSound = false;
            doRotation = false;
            DoesGravity = false;
            accX = 0;
            accY = 0;
            accZ = 0;
            tickCount = 0;
            player = p;
            trailColour = new Color(new Vector4(.5f, .25f, 0f, 1f));
        }

        public void UpdateRotations(float deltaTime, float forwardRate, float turn)
        {
            // The spin angle accumulates forward rate times elapsed time, so it grows without
            // bound.
            rotX += forwardRate * deltaTime;
            PlayerCar car = player.movement.carDet;
            // A suspension value below 1 tilts the wheel about Y by 1 minus that value in radians,
            // so 0.8 gives 0.2. A value of 1 or more leaves the wheel untilted.
            Matrix suspensionFL = car.frontL < 1f ? Matrix.CreateRotationY((1f-car.frontL)*1f) : Matrix.Identity;
            Matrix suspensionFR = car.frontR < 1f ? Matrix.CreateRotationY((1f - car.frontR) * 1f) : Matrix.Identity;
            Matrix suspensionRL = car.rearL < 1f ? Matrix.CreateRotationY((1f - car.rearL) * 1f) : Matrix.Identity;
            Matrix suspensionRR = car.rearR < 1f ? Matrix.CreateRotationY((1f - car.rearR) * 1f) : Matrix.Identity;
            // Left wheels spin by -rotX and right wheels by rotX, mirroring the rotation across
            // the two sides.
            Matrix leftSpin = Matrix.CreateRotationX(-rotX);
            // Turn maps to steering of up to 30 degrees, negated, so turn 1 gives -30 degrees;
            // only the front wheels use it.
            Matrix steering = Matrix.CreateRotationZ(MathHelper.ToRadians(turn * -30));
            Matrix rightSpin = Matrix.CreateRotationX(rotX);
            CarDetails details = CarDetails.List[player.carIndex];
            Matrix trans = Matrix.CreateTranslation(new Vector3(0f, 0f, details.wheelHeight));
            // Order matters: tilt and spin act in the wheel's own frame before steering, then the
            // car's base matrix and the wheel-height lift place the wheel on the body.
            frontL = suspensionFL * leftSpin * steering * details.baseFrontL * trans;
            frontR = suspensionFR * rightSpin * steering * details.baseFrontR * trans;
            backL  = suspensionRL * leftSpin * details.baseBackL * trans ;
            backR  = suspensionRR * rightSpin * details.baseBackR * trans;

        }
        /// <summary>
        /// Multiplies onto the matrices in place, so calling it twice without a fresh
        /// UpdateRotations applies the parent twice.
        /// </summary>
        public void UpdateParentMatrix(Matrix parentMatrix)
        {
            frontL *= parentMatrix;
            frontR *= parentMatrix;
            backL *= parentMatrix;
            backR *= parentMatrix;
        }
    }

}
