/*
 * Configures a short-burst particle system drawing the "dirt" texture. It allows up to 2000 white
 * particles that fly out at up to 30 units per second and live half a second. They sink slightly
 * along negative Z and shrink from a size of 0.75 to 1 down to nothing.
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
    class StarParticleSystem :  ParticleSystem
    {
        public StarParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }
            protected override void InitializeSettings(ParticleSettings settings)
            {
                settings.TextureName = "dirt";

                settings.MaxParticles = 2000;

                settings.Duration = TimeSpan.FromSeconds(0.5);

                settings.MinHorizontalVelocity = -30;
                settings.MaxHorizontalVelocity = 30;

                settings.MinVerticalVelocity = -30;
                settings.MaxVerticalVelocity = 30;

                settings.Gravity = new Vector3(0, 0, -5);

                // An EndVelocity of 0 slows each particle to a stop by the end of its life, so the
                // burst spreads fast and then settles.
                settings.EndVelocity = 0.0f;

                settings.EmitterVelocitySensitivity = 0f;

                settings.MinColor = Color.White;
                settings.MaxColor = Color.White;


                settings.MinRotateSpeed = 0;
                settings.MaxRotateSpeed = 0;

                settings.MinStartSize = 0.75f;
                settings.MaxStartSize = 1f;

                settings.MinEndSize = 0;
                settings.MaxEndSize = 0;

                // Plain alpha blending is used here, as in the cash system, rather than the
                // additive mode of the fire system.
                settings.SourceBlend = Blend.SourceAlpha;
                settings.DestinationBlend = Blend.InverseSourceAlpha;
            }
        
    }
}
