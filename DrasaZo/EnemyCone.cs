/*
 * Defines a bumpable traffic-cone obstacle that can change colour and runs the shared enemy update
 * followed by its own damping.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;

namespace DrasaZo
{
    class EnemyCone : EnemyObject
    {
        public EnemyCone(Vector2 size, float rotZ, Matrix[] bones)
            : base(size, rotZ, 1, bones)
        {
            DoSaturate = false;
            DoColorChange = true;
            maxLife = 100;
            bumpable = true;
            IsColourable = true;
            saturation = 0f;
        }
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            float ratio = 1f;
            // Passes a fixed deceleration of 0.5 and ignores the decel argument.
            base.Update(deltaTime, ref colMan, .5f, objNumber);
            // Each step removes velocity times elapsed time, so at 60 frames per second a speed of
            // 10 drops by about 0.17 and the cone slides to a stop; spin is damped the same way.
            body.velocity.X -= body.velocity.X * deltaTime * ratio;
            body.velocity.Y -= body.velocity.Y * deltaTime * ratio;
            body.angularVelocity -= body.angularVelocity * deltaTime * ratio;
        }
    }
}
