/*
 * Configures a particle system drawing the "cash" texture. It allows up to 2000 white,
 * non-rotating particles that live one second and scatter at up to 10 units per second in random
 * directions. They drift along positive Z, shrink from a size of 0.8 to 1 down to nothing, and are
 * blended by alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace DrasaZo
{
    class CashParticleSystem : ParticleSystem
    {
        public CashParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "cash";

            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.MinHorizontalVelocity = -10;
            settings.MaxHorizontalVelocity = 10;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            settings.Gravity = new Vector3(0, 0, 5);

            // Zero sensitivity means particles ignore the emitter's own motion and use only the
            // random velocities above.
            settings.EmitterVelocitySensitivity = 0f;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;


            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            settings.MinStartSize = 0.8f;
            settings.MaxStartSize = 1f;

            settings.MinEndSize = 0;
            settings.MaxEndSize = 0;

            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
