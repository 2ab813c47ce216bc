/*
 * Settings for the smoke trail behind projectiles: up to 5000 small "smoke" particles that live
 * about 1.5 seconds, drift slowly upward, take none of the emitter's velocity and shrink to
 * nothing. It matches the black smoke trail preset except for the texture, a higher particle cap
 * and a lower top vertical speed.
 */
using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BloomPostprocess;

namespace DrasaZo
{
    #region BulletTrail
    class ProjectileTrailParticleSystem : ParticleSystem
    {
        // Construct the particle system, passing the game and content
        // manager to the ParticleSystem constructor.
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        // Set trail settings.
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";
            
            // The high cap leaves room for many trails at once, since every live particle lasts up
            // to the full duration.
            settings.MaxParticles = 5000;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            settings.DurationRandomness = .5f;

            settings.EmitterVelocitySensitivity = 0;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = .1f;

            settings.MinVerticalVelocity = .1f;
            // Upward speed ranges from 0.1 to 0.5, a third of the black smoke trail's maximum, so
            // this trail stays lower.
            settings.MaxVerticalVelocity = .5f;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            settings.MinStartSize = .1f;
            settings.MaxStartSize = .6f;

            // Particles start 0.1 to 0.6 units wide and shrink to zero size over their lifetime.
            settings.MinEndSize = 0;
            settings.MaxEndSize = 0;
        }
    }
    #endregion
}
