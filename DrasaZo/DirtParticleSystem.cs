/*
 * Sets up the particle system for flying dirt that karts kick up when they skid over low-friction
 * ground: small "dirt" sprites that leave the ground at zero velocity, get their spread and upward
 * kick from these settings, tumble, fall back under gravity and shrink away within about a second.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    class DirtParticleSystem : ParticleSystem
    {
        public DirtParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "dirt";

            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(1);
            settings.DurationRandomness = .5f;

            settings.EmitterVelocitySensitivity = 0.0f;

            settings.MinHorizontalVelocity = -1.0f;
            settings.MaxHorizontalVelocity = 1.0f;

            settings.MinVerticalVelocity = 1.0f;
            settings.MaxVerticalVelocity = 3.0f;

            // Pulls along negative Z like the dirt poof, so the dirt falls back to the track.
            settings.Gravity = new Vector3(0, 0, -5);

            settings.EndVelocity = 0.0f;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -2.0f;
            settings.MaxRotateSpeed = 2.0f;

            settings.MinStartSize = .2f;
            settings.MaxStartSize = .4f;

            settings.MinEndSize = 0.0f;
            settings.MaxEndSize = 0.1f;
        }
    }
}
