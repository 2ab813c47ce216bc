// Stands in for the ParticleSettings class of the XNA Particles 3D sample, which is not in the
// repository. Here it only holds what the game's presets set; the blend defaults are the sample's
// alpha blending, which the trail presets keep.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class ParticleSettings
    {
        public string TextureName;

        public int MaxParticles;

        public TimeSpan Duration;

        public float DurationRandomness;

        public float EmitterVelocitySensitivity;

        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;

        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        public Vector3 Gravity;

        public float EndVelocity;

        public Color MinColor;
        public Color MaxColor;

        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        public float MinStartSize;
        public float MaxStartSize;

        public float MinEndSize;
        public float MaxEndSize;

        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
