/*
 * Builds every object collection, the physics world, the layout editors, the input and the sound
 * banks, fences the playfield of size bX by bY, and ticks the gameplay collections each frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Box2D.Physics;
using Microsoft.Xna.Framework.Audio;

namespace DrasaZo
{
    public partial class CollectionManager
    {
        private RenderTarget2D rendTarget;

        public SpringCollection springs;
        public BulletCollection eBullets;
        public SpawnCollection spawns;

        public EffectCollection effects;
        public HighLightCollection highs;
        public PowerUpCollection powerUps;
        public WaveCollection waves;
        public float aspectRatio;
        /// <summary>
        /// Set to the tangent of half a 45-degree field of view, about 0.414.
        /// </summary>
        public float viewRatio; //used for camera calculations

        //level transition variables
        public int level = 1;

        //sound
        AudioEngine audioEngine;
        WaveBank waveBank;
        public SoundBank soundBank;

        public CollectionManager(GraphicsDevice device, int screenWidth, int screenHeight)
        {
            //init matrix data
            this.device = device;
            upLevelBut = false;
            downLevelBut = false;
            sWidth = screenWidth;
            sHeight = screenHeight;
            float fov = MathHelper.PiOver4;
            float halfFov = fov / 2;
            viewRatio = (float)Math.Tan(halfFov);
            // The casts keep integer division from truncating; 1280 by 720 gives about 1.78 rather
            // than 1.
            aspectRatio = (float)screenWidth / (float)screenHeight;


            // Gravity of (0, -15) pulls toward negative y, matching WorldBoundry treating y = 0 as
            // the bottom edge.
            physics = new World(Vector2.UnitY * -15.0f, 6);
            physicsRenderer = new Box2D.Renderer(device);

            rand = new System.Random();

            controls = new Controls();
            //create players
            players = new PlayerCollection(device, "Content\\Fighters", 4, this);

            //create backgrounds
            Grid = new Grid(device, "Content\\img\\grid");
            backGround = new BackGrounds(device);

            
            //create
            effects = new EffectCollection(device, "Content\\img\\smoke", 500, this);
            enemies = new EnemyCollection(device, "Content\\Enemies", 300, this);
            bullets = new BulletCollection(device, "Content\\img\\bullet", 1000, this);
            eBullets = new BulletCollection(device, "Content\\img\\enemybullet", 3000, this);
            spawns = new SpawnCollection(device, "Content\\img\\spawns", 50, this);
            springs = new SpringCollection(device, "Content\\img\\smoke", 50, this);
            collectibles = new CollectibleCollection(device, "Content\\img\\collectibles", 100, this);
            waves = new WaveCollection(device, @"content\BackGrounds\sample", 50, this);
            booms = new BoomCollection(device, @"Content\Boom", 200, this);
            highs = new HighLightCollection(device, "Content\\img\\HighLighter", 500, this);
            powerUps = new PowerUpCollection(device, "Content\\img\\PowerUps", 20, this);
            sEffect = new ScreenEffect(device);

            //editors
            enemyEditor = new EnemyLayout(this);
            collectibleEditor = new CollectibleLayout(this);
            floorsEditor = new FloorsLayout(this);
            floors = new FloorsCollection(device, "Content\\Floor", 100, this);
            // Edit mode is taken from Grid here and re-read at the start of every Update.
            InEditMode = Grid.inEditMode;

            rendTarget = new RenderTarget2D(device, 256, 256, 1, SurfaceFormat.Color);

            //load sounds
            audioEngine = new AudioEngine("Content\\sounds\\XBox\\Eraser_Souns.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\sounds\\XBox\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\sounds\\XBox\\Sound Bank.xsb");


            worldLightPostion = new Vector4(15, 10, 10, 1);
        }
        /// <summary>
        /// Four bodies of mass float.MaxValue fence the playfield: a 44 by 10 slab centred 5 below
        /// y = 0, another centred 5 above y = 33, and two 10 by 33 walls centred 5 outside x = 0
        /// and x = 44, all at mid-height 16.5.
        /// </summary>
        private void SetupWorldBoundry()
        {
            //top and bottom
            RigidBody floor = new RigidBody().Set(new Vector2(bX, 10.0f), (new Vector2(22, -5)), float.MaxValue);
            floor.friction = 0.1f;
            physics.Add(floor);

            floor = new RigidBody().Set(new Vector2(bX, 10.0f), (new Vector2(22, 33 + 5)), float.MaxValue);
            
            floor.friction = 0.1f;
            physics.Add(floor);

            //side
            floor = new RigidBody().Set(new Vector2(10, bY), (new Vector2(-5, 16.5f)), float.MaxValue);
            floor.friction = 0.1f;
            physics.Add(floor);

            floor = new RigidBody().Set(new Vector2(10, bY), (new Vector2(44 + 5, 16.5f)), float.MaxValue);
            floor.friction = 0.1f;
            physics.Add(floor);

        }
        /// <summary>
        /// Advances the level clock and each gameplay collection once per frame; Update steps
        /// physics after this returns.
        /// </summary>
        private void TickGameLoop(float deltaTime)
        {
            levelTickCount += deltaTime;
            players.Update(deltaTime, this);
            effects.Update(deltaTime, this);
            enemies.Update(deltaTime, this);
            bullets.Update(deltaTime, this);
            eBullets.Update(deltaTime, this);
            collectibles.Update(deltaTime, this);
            if (!InEditMode)
            {
                springs.Update(deltaTime, this);
                floors.Update(deltaTime, this);
            }
            highs.Update(deltaTime, this);
            powerUps.Update(deltaTime, this);

        }

    }
}
