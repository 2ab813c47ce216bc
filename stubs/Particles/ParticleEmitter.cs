// Stands in for the ParticleEmitter class of the XNA Particles 3D sample, which is not in the
// repository. Here it adds ParticlesPerSecond particles a second to its system, spread along the
// path from its last position to the new one; at 0 it adds none.
using System;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;
        public float ParticlesPerSecond;
        Vector3 previousPosition;
        float timeLeftOver;

        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            ParticlesPerSecond = particlesPerSecond;
            previousPosition = initialPosition;
        }

        public void Update(float deltaTime, Vector3 newPosition)
        {
            if (deltaTime > 0 && ParticlesPerSecond > 0)
            {
                Vector3 velocity = (newPosition - previousPosition) * (1f / deltaTime);
                float timeBetweenParticles = 1f / ParticlesPerSecond;
                float timeToSpend = timeLeftOver + deltaTime;
                float time = -timeLeftOver;

                while (timeToSpend > timeBetweenParticles)
                {
                    time += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    particleSystem.AddParticle(Vector3.Lerp(previousPosition, newPosition, time / deltaTime), velocity);
                }

                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }
}
