// Stands in for the ParticleSystem base class of the XNA Particles 3D sample, which is not in the
// repository. Here each system keeps the particles added to it, with their birth time, until its
// settings' Duration has passed (at most MaxParticles at once); drawing does nothing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public abstract class ParticleSystem : DrawableGameComponent
    {
        ParticleSettings settings = new ParticleSettings();
        Queue<ParticleVertex> particles = new Queue<ParticleVertex>();
        float currentTime;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
        }

        public override void Initialize()
        {
            InitializeSettings(settings);

            base.Initialize();
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public void LoadContent(GraphicsDevice device, ContentManager content)
        {
        }

        public void Update(float seconds)
        {
            currentTime += seconds;

            while (particles.Count > 0 && currentTime - particles.Peek().Time >= (float)settings.Duration.TotalSeconds)
                particles.Dequeue();
        }

        public void PreDraw()
        {
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
        }

        public void Draw()
        {
        }

        public static void SetParticleRenderStates(RenderState renderState)
        {
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particles.Count >= settings.MaxParticles)
                return;

            ParticleVertex particle = new ParticleVertex();
            particle.Position = position;
            particle.Velocity = velocity;
            particle.Time = currentTime;
            particles.Enqueue(particle);
        }
    }
}
