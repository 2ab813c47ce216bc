/*
 * Configures the firework particle effect and gathers every particle system the game uses behind
 * one object. The Particles constructor creates eight systems and stores them in one array, so
 * LoadContent, Update, PreDraw and Draw each walk the systems in the same order. Gameplay code
 * adds bursts through the New methods, each of which adds a fixed number of particles at one
 * position. Continuous emitters come from NewProjectileTrailEmitter and NewBlackSmokeEmitter.
 * LoadContent must run before the other methods, because it initializes each system and loads its
 * resources against the shared device.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;

namespace DrasaZo
{
    class FireWorkParticleSystem : ParticleSystem
    {
        public FireWorkParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "star";

            // Leaves room for four of NewFirework's 500-particle bursts at once.
            settings.MaxParticles = 2000;

            // Each spark lives for two seconds.
            settings.Duration = TimeSpan.FromSeconds(2);

            // Equal ranges from -15 to 15, horizontally and vertically, spread each burst both
            // ways from its centre.
            settings.MinHorizontalVelocity = -15;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = -15;
            settings.MaxVerticalVelocity = 15;

            // Gravity pulls along negative Z, the up axis in these scenes, so sparks fall after
            // bursting.
            settings.Gravity = new Vector3(0, 0, -5);

            // An end velocity of 0 brings each spark to rest by the end of its life.
            settings.EndVelocity = 0;

            // Bursts ignore the emitter's own motion.
            settings.EmitterVelocitySensitivity = 0;

            // Sparks have no colour variation between them.
            settings.MinColor = Color.White;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -0f;
            settings.MaxRotateSpeed = 0f;

            settings.MinStartSize = 0.5f;
            settings.MaxStartSize = 0.45f;

            // An end size of 0 shrinks each spark to nothing as it dies.
            settings.MinEndSize = 0f;
            settings.MaxEndSize = 0f;

            // Uses standard alpha blending rather than additive blending, so overlapping sparks do
            // not brighten each other.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }

    public class Particles
    {
        ParticleSystem fireworkParticles;
        ParticleSystem cashParticles;
        ParticleSystem explosionSmokeParticles;
        ParticleSystem projectileTrailParticles;
        ParticleSystem dirtParticles;
        ParticleSystem dirtPoofParticles;
        ParticleSystem blackSmokeParticles;
        ParticleSystem roadSmokeParticles;
        /// <summary>
        /// Holds all eight systems in a fixed order; every loop below walks this array.
        /// </summary>
        ParticleSystem[] particleSystems;

        public Particles(Game game)
        {
            fireworkParticles = new FireWorkParticleSystem(game, game.Content);
            cashParticles = new CashParticleSystem(game, game.Content);
            explosionSmokeParticles = new ExplosionSmokeParticleSystem(game, game.Content);
            projectileTrailParticles = new ProjectileTrailParticleSystem(game, game.Content);
            dirtParticles = new DirtParticleSystem(game, game.Content);
            dirtPoofParticles = new StarParticleSystem(game, game.Content);
            blackSmokeParticles = new BlackSmokeTrailParticleSystem(game, game.Content);
            roadSmokeParticles = new RoadSmokeTrailParticleSystem(game, game.Content);

            particleSystems = new ParticleSystem[]{ fireworkParticles, cashParticles, explosionSmokeParticles, projectileTrailParticles, dirtParticles, dirtPoofParticles, blackSmokeParticles, roadSmokeParticles};

            // Draw order is set for every system except the firework system, which keeps its
            // default.
            projectileTrailParticles.DrawOrder = 50;
            dirtParticles.DrawOrder = 100;           
            explosionSmokeParticles.DrawOrder = 200;
            dirtPoofParticles.DrawOrder = 250;
            blackSmokeParticles.DrawOrder = 300;
            roadSmokeParticles.DrawOrder = 310;
            cashParticles.DrawOrder = 350;
        }

        public void LoadContent(ContentManager content)
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                // Each system is initialized before its content loads, and the shared device must
                // already exist.
                particleSystems[i].Initialize();
                particleSystems[i].LoadContent(ScreenManager.colMan.device,content);
            }
        }
        public void Update(float deltaTime)
        {
            for (int i = 0; i < particleSystems.Length; i++)
                particleSystems[i].Update(deltaTime);
        }

        public void PreDraw()
        {
            for (int i = 0; i < particleSystems.Length; i++)
                particleSystems[i].PreDraw();
        }
        public void Draw(Matrix view, Matrix proj)
        {
            // The camera is set on every system before the shared render states are applied once
            // and all systems draw. Afterwards point sprites are switched off and depth writes are
            // restored so later geometry renders normally.
            for (int i = 0; i < particleSystems.Length; i++)
                particleSystems[i].SetCamera(view, proj);

            ParticleSystem.SetParticleRenderStates(ScreenManager.colMan.device.RenderState);

            for (int i = 0; i < particleSystems.Length; i++)
                particleSystems[i].Draw();

            ScreenManager.colMan.device.RenderState.PointSpriteEnable = false;
            ScreenManager.colMan.device.RenderState.DepthBufferWriteEnable = true;
        }
        public ParticleEmitter NewProjectileTrailEmitter(Vector3 pos)
        {
           // Returns an emitter tied to the trail system with a rate argument of 100.
           return new ParticleEmitter(projectileTrailParticles, 100, pos);
        }
        public ParticleEmitter NewBlackSmokeEmitter(Vector3 pos)
        {
            // Works like the trail emitter but on the black smoke system, with a rate argument of
            // 0.
            return new ParticleEmitter(blackSmokeParticles, 0, pos);
        }
        /// <summary>
        /// Uses the dirt particle effect to make some flying dirt
        /// </summary>
        public void NewDirt(Vector3 pos, Vector3 vel)
        {
            dirtParticles.AddParticle(pos, vel);
        }
        /// <summary>
        /// Uses the road smoke particle effect to make some smoke
        /// </summary>
        public void NewSmoke(Vector3 pos, Vector3 vel)
        {
            roadSmokeParticles.AddParticle(pos, vel);
        }
        /// <summary>
        /// Creates particles for a question box breaking
        /// </summary>
        public void NewQuestionPoof(Vector3 pos)
        {
            // Adds twenty smoke particles at one point with zero velocity; any spread comes from
            // the system's own velocity settings.
            for (int i = 0; i < 20; i++)
            {
                explosionSmokeParticles.AddParticle(pos, Vector3.Zero);
            }
        }
        /// <summary>
        /// Creates 500 particles for a firework
        /// </summary>
        public void NewFirework(Vector3 pos)
        {
            for (int i = 0; i < 500; i++)
            {
                fireworkParticles.AddParticle(pos, Vector3.Zero);
            }
        }
        /// <summary>
        /// Creates 50 particles for a starburst effect
        /// </summary>
        public void NewDirtPoof(Vector3 pos)
        {
            // These particles come from dirtPoofParticles, which is a StarParticleSystem.
            for (int i = 0; i < 50; i++)
            {
                dirtPoofParticles.AddParticle(pos, Vector3.Zero);
            }
        }

        public void NewStar(Vector3 pos)
        {
            // Adds a single motionless particle to the projectile trail system.
            projectileTrailParticles.AddParticle(pos, Vector3.Zero);
        }
        /// <summary>
        /// Creates 50 particles for Cash collection effect
        /// </summary>
        public void NewCashPoof(Vector3 pos)
        {
            for (int i = 0; i < 50; i++)
            {
                cashParticles.AddParticle(pos, Vector3.Zero);
            }
        }
    }
}
