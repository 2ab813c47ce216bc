/*
 * Sets up a particle system for road smoke: white sprites that drift slowly sideways with no
 * vertical motion or spin, start small and shrink to nothing over about one and a half seconds.
 * The base ParticleSystem reads these values through the InitializeSettings override.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    class RoadSmokeTrailParticleSystem : ParticleSystem
    {
        public RoadSmokeTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"roadsmoke";

            settings.MaxParticles = 5000;

            // With a 1.5 second duration and 0.5 randomness, each particle's lifetime varies
            // around the 1.5 second base.
            settings.Duration = TimeSpan.FromSeconds(1.5f);
            settings.DurationRandomness = .5f;

            // Zero sensitivity means particles do not take on the emitter's velocity, so smoke
            // stays behind where the kart passed.
            settings.EmitterVelocitySensitivity = 0.0f;

            settings.MinHorizontalVelocity = 0.0f;
            settings.MaxHorizontalVelocity = 0.1f;

            settings.MinVerticalVelocity = 0.0f;
            settings.MaxVerticalVelocity = 0.0f;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = 0.0f;
            settings.MaxRotateSpeed = 0.0f;

            settings.MinStartSize = .1f;
            settings.MaxStartSize = .5f;

            settings.MinEndSize = 0.0f;
            settings.MaxEndSize = 0.0f;
        }
    }
}
