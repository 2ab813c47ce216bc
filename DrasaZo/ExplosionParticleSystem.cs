/*
 * Configures a particle system for explosion smoke. It allows up to 1000 gray particles of fixed
 * size that live for about two seconds, drift sideways with some vertical spread, spin slowly and
 * blend additively.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DrasaZo
{
    class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content) {}

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "explosion";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.DurationRandomness = 1;

            // The horizontal range is 20 to 30, and the vertical range is -20 to 20.
            settings.MinHorizontalVelocity = 20;
            settings.MaxHorizontalVelocity = 30;

            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 20;
            settings.EndVelocity = 0;
            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // Start and end sizes are all 10, so particles neither grow nor shrink.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 10;
            settings.MinEndSize = 10;
            settings.MaxEndSize = 10;

            // SourceAlpha with One adds colour onto what is already drawn, so overlapping
            // particles brighten.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
