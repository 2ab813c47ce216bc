/*
 * Two particle presets for explosion smoke and a black smoke trail, each set up only by filling
 * the ParticleSettings object the ParticleSystem base class passes to InitializeSettings. The
 * explosion preset gives short white bursts that spread fast in every direction and fall along Z.
 * The trail preset gives long-lived, slow, upward-drifting puffs. Both shrink to zero size by the
 * end of their life.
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
    #region ExplosionSmoke
    class ExplosionSmokeParticleSystem : ParticleSystem
    {
        // Construct the particle system, passing the game and content
        // manager to the ParticleSystem constructor.
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        // Set explosion settings.
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Random";

            // Caps the number of live particles at 2000.
            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(1);

            // Horizontal speed is picked between -15 and 15, and vertical speed between -10 and
            // 10, so each burst spreads in all directions around the emitter.
            settings.MinHorizontalVelocity = 15 * -1;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 10 * -1;
            settings.MaxVerticalVelocity = 10;

            // Gravity acts along the Z axis with strength 5.
            settings.Gravity = new Vector3(0, 0, 5);

            settings.EndVelocity = 0;

            // At zero, particles take none of the emitter's own velocity, so a moving source still
            // leaves a burst centred where it spawned.
            settings.EmitterVelocitySensitivity = 0;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            settings.MinStartSize = 1.8f;
            settings.MaxStartSize = 2f;

            // Particles start 1.8 to 2 units wide and shrink to nothing over their one-second
            // life.
            settings.MinEndSize = 0;
            settings.MaxEndSize = 0;

            // Use particle blend.
            settings.SourceBlend = Blend.SourceAlpha;
            // Standard alpha blending, so texture alpha sets how see-through the smoke is. The
            // trail preset below sets no blend mode and keeps the base class value.
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
    #endregion

    #region BulletTrail
    /// <summary>
    /// Black smoke trail that lives 1.5 seconds, with the lifetime varied by the randomness
    /// setting.
    /// </summary>
    class BlackSmokeTrailParticleSystem : ParticleSystem
    {
        // Construct the particle system, passing the game and content
        // manager to the ParticleSystem constructor.
        public BlackSmokeTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        // Set smoke trail settings.
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "blacksmoke";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(1.5);

            // Spreads particle lifetimes by this fraction, so puffs emitted together do not all
            // vanish on the same frame.
            settings.DurationRandomness = .5f;

            settings.EmitterVelocitySensitivity = 0;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = .1f;

            // Every particle gets some upward speed, between 0.1 and 1.5, and almost no sideways
            // drift, so the smoke rises in a thin column.
            settings.MinVerticalVelocity = .1f;
            settings.MaxVerticalVelocity = 1.5f;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Puffs start between 0.1 and 0.6 units wide and shrink to zero.
            settings.MinStartSize = .1f;
            settings.MaxStartSize = .6f;

            settings.MinEndSize = 0;
            settings.MaxEndSize = 0;
        }
    }
    #endregion
}
