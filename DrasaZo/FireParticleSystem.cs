/*
 * Configures an additive particle system drawing the "fire" texture, with up to 2400 white
 * particles of fixed size 10 that rise under gravity along positive Y.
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
    class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire"; 

            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(2);
            // A randomness of 1 lets each particle's life vary around the two-second base instead
            // of every particle expiring together.
            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            settings.Gravity = new Vector3(0, 15, 0);

            settings.MinColor = new Color(255, 255, 255, 255);
            settings.MaxColor = new Color(255, 255, 255, 255);


            // Equal start and end sizes keep every particle at size 10 for its whole life, unlike
            // the shrinking cash and star systems.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 10;

            // Use additive blending.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
