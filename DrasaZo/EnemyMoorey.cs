/*
 * Defines a light seeker enemy with one life that other objects can bump. Each frame it tilts
 * toward its change in velocity and leaves a white skid mark behind it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;

namespace DrasaZo
{
    class EnemyMoorey : EnemySeeker
    {
        public EnemyMoorey(Vector2 size, float rotZ, Matrix[] bones) :
            base(size,rotZ,0,false,bones)
            {
            maxLife = 1;
            maxAcc = 10;
            acc = 10;
            bumpable = true;
            body.friction = 1;
            body.mass = 0.25f;
            
            skidColour = new Color((byte)255, (byte)255, (byte)255);
            }
        public override void Update(float deltaTime, ref CollectionManager colMan,float decel, int objNumber)
        {
            // The decel argument is ignored, and the base always receives 0.5.
            base.Update(deltaTime, ref colMan,0.5f, objNumber);

            // The velocity change since the last frame drives the tilt, and oldVelocity is stored
            // at the end of Update for the next comparison.
            Vector2 accInput = body.velocity - oldVelocity;

            // The change is scaled by 150, then passed through minMaxVel with 20.
            targetRotX = minMaxVel(accInput.X * 150, 20);

            targetRotY = minMaxVel(accInput.Y * 150, 20);

            // Eases toward the target at a rate of 5 per second, so a deltaTime of 0.02 closes 10%
            // of the gap.
            rotX += (targetRotX - rotX) * deltaTime * 5;

            rotY += (targetRotY - rotY) * deltaTime * 5;

            oldVelocity = body.velocity;

            ScreenManager.colMan.backGround.AddSkid(new Skid(position, oldPos, skidColour, deltaTime));
            }
    }
}
