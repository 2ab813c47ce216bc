/*
 * Owns every object collection, the physics world, the layout editors, the input and the sound
 * banks, and drives them one level at a time. The constructor builds everything, and LoadContent
 * must follow before anything is drawn. After that, Update runs each frame and either ticks
 * gameplay and steps physics or, in edit mode, ticks the editors and the PageUp/PageDown level
 * switch. A level change clears the collections and physics, loads the grid, walls, enemies,
 * collectibles, floors and background for the level number, then places the four players. Draw and
 * the WorldBoundry helpers share the playfield size bX by bY.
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
    public class CollectionManager
    {
        
        //stuff relating to the world and matrix transformations
        public Vector4 worldLightPostion;
        public GraphicsDevice device;
        private RenderTarget2D rendTarget;

        public Box2D.Physics.World physics;
        public Box2D.Renderer physicsRenderer;

        public SpringCollection springs;
        public PlayerCollection players;
        public EnemyCollection enemies;
        public BulletCollection bullets;
        public BulletCollection eBullets;
        public SpawnCollection spawns;
        public CollectibleCollection collectibles;

        public EnemyLayout enemyEditor;
        public CollectibleLayout collectibleEditor;
        public FloorsLayout floorsEditor;
        public FloorsCollection floors;

        public EffectCollection effects;
        public HighLightCollection highs;
        public PowerUpCollection powerUps;
        public ScreenEffect sEffect;
        public WaveCollection waves;
        public BoomCollection booms;
        public Grid Grid;
        public BackGrounds backGround;

        public bool InEditMode;

        /// <summary>
        /// Playfield width and height in world units; WorldBoundry clamps to 0..bX and 0..bY, and
        /// SetupWorldBoundry places its walls just outside this box.
        /// </summary>
        public const float bX = 44.0f;
        public const float bY = 33.0f;

        public int sWidth;
        public int sHeight;
        public float aspectRatio;
        /// <summary>
        /// Set to the tangent of half a 45-degree field of view, about 0.414.
        /// </summary>
        public float viewRatio; //used for camera calculations

        public System.Random rand;

        //level transition variables
        public int level = 1;
        /// <summary>
        /// level counts from 1 and wraps within 1..maxLevels in LevelUp and LevelDown.
        /// </summary>
        public int maxLevels = 15;
        /// <summary>
        /// Edge flags for PageUp and PageDown: set on the first frame a key is down and cleared
        /// once it is up, so holding a key changes the level only once.
        /// </summary>
        public bool upLevelBut;
        public bool downLevelBut;
        public float levelTickCount;
        /// <summary>
        /// Seconds built up while the level has no enemies; LevelFinished compares it with 1.5, and
        /// StartLevel zeroes it.
        /// </summary>
        public float levelFinishTickCount = 0;

        public bool exit = false;


        public Controls controls;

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
        /// The editors copy textures from the enemy and collectible collections, so those
        /// collections must load before the editors in this sequence.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            physicsRenderer.LoadContent(content);
            //load player
            players.LoadContent(content);

            //load backgrounds
            Grid.LoadContent(content);
            backGround.LoadContent(content);

            //load collectibles
            effects.LoadContent(content);
            enemies.LoadContent(content);
            bullets.LoadContent(content);
            eBullets.LoadContent(content);
            spawns.LoadContent(content);
            springs.LoadContent(content);
            collectibles.LoadContent(content);
            highs.LoadContent(content);
            powerUps.LoadContent(content);
            sEffect.LoadContent(content);

            //level editors
            enemyEditor.LoadContent();
            collectibleEditor.LoadContent();
            floorsEditor.LoadContent();
            floors.LoadContent(content);
            waves.LoadContent(content);
            booms.LoadContent(content);
        }
        /// <summary>
        /// LevelUp already calls ClearLevel, so the number changes and the old level is emptied
        /// before the next one is loaded and started.
        /// </summary>
        public void AdvanceLevel()
        {
            LevelUp();
            LoadLevel();
            StartLevel();
        }
        /// <summary>
        /// Replays the current level number from its files after emptying everything.
        /// </summary>
        public void ResetLevel()
        {
            ClearLevel();
            LoadLevel();
            StartLevel();
        }
        /// <summary>
        /// physics.Clear also removes the world boundary bodies, which is why LoadLevel rebuilds
        /// them every time.
        /// </summary>
        private void ClearLevel()
        {
            effects.Reset();
            enemies.Reset();
            bullets.Reset();
            eBullets.Reset();
            collectibles.Reset();
            floors.Reset();
            spawns.Reset();
            effects.Reset();
            highs.Reset();
            powerUps.Reset();
            physics.Clear();
            booms.Reset();
        }
        /// <summary>
        /// Every caller clears first, so an editor that finds no file for this level leaves its
        /// collection empty.
        /// </summary>
        private void LoadLevel()
        {
            Grid.map = GridIO.OpenGrid(level, Grid.gridX, Grid.gridY);

            //reset the physic
            SetupWorldBoundry();

            // Player bodies are reset only after the walls are back in the cleared world.
            players.ResetPhysics();
            enemyEditor.LoadLevel(level);
            collectibleEditor.LoadLevel(level);
           
            floorsEditor.LoadLevel(level);

            //level background;
            backGround.LoadLevel(level);

            Grid.pendingChanges = true;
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
        /// Players 1 to 4 start 4 units apart at x = 10, 14, 18 and 22 and y = 5, and the player
        /// count is set to 4.
        /// </summary>
        private void StartLevel()
        {
            levelTickCount = 0;
            levelFinishTickCount = 0;
            players.Start(1, 10, 5, 0);
            players.Start(2, 14, 5, 0);
            players.Start(3, 18, 5, 0);
            players.Start(4, 22, 5, 0);
            players.count = 4;
        }
        /// <summary>
        /// Call once per frame with the frame time. Once the last enemy is gone outside edit mode,
        /// the time builds up, and the level ends after more than 1.5 seconds, about 90 frames at
        /// 1/60 s. The timer is not cleared if enemies come back; only StartLevel clears it.
        /// </summary>
        public bool LevelFinished(float deltaTime)
        {
            if ((enemies.count < 1) && !InEditMode)
            {
                levelFinishTickCount += deltaTime;
                if (levelFinishTickCount > 1.5f)
                {
                    return true; //stop current level
                }
            }
            return false;
        }
        public bool LevelFailed()
        {
            return players.AllDead();
        }

        /// <summary>
        /// Grid, waves, background, controls, audio and booms update in both modes; physics steps
        /// only in play mode, after the gameplay tick, so bodies hold still while editing.
        /// </summary>
        public void Update(float deltaTime)
        {

            InEditMode = Grid.inEditMode;
            Grid.Update(deltaTime, this);
            waves.Update(deltaTime, this);
            backGround.Update(deltaTime);
            controls.Update();
            audioEngine.Update();
            booms.Update(deltaTime, this);
            //only when in playmode should these be ticking
            if (!InEditMode)
            {
                TickGame(deltaTime);
                physics.Step(deltaTime);
                
            }
            //tick editors seperate
            else
            {
                
                TickEdit(deltaTime);
            }
            
            
        }
        private void TickEdit(float deltaTime)
        {
            //we want to reset the ticks to stop transisions from just occuring
            Grid.tickCount = 0;
            Grid.transition = false;
            // Keyboard level switching runs only from here, so PageUp and PageDown change levels
            // only in edit mode.
            ProcessKeys();
            this.enemyEditor.HandleInput(Grid.sSpaceX, Grid.sSpaceY);
            this.collectibleEditor.HandleInput(Grid.sSpaceX, Grid.sSpaceY);
            this.floorsEditor.HandleInput(Grid.sSpaceX, Grid.sSpaceY);

            floors.Update(deltaTime, this);
            
            
        }
        private void TickGame(float deltaTime)
        {
            //run the logic till the end of the level
            TickGameLoop(deltaTime);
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
        /// <summary>
        /// Each key goes through a down check and an up check; the flag blocks repeats until the
        /// key is seen released.
        /// </summary>
        private void ProcessKeys()
        {
            KeyboardState ks = Keyboard.GetState();

            if (ks.IsKeyDown(Keys.PageUp))
            {
                if (!upLevelBut) //check if its pressed
                {
                    upLevelBut = true;

                    if (InEditMode)
                    {
                        LevelUp();
                        LoadLevel();
                        StartLevel();
                    }
                }
            }
            if (ks.IsKeyUp(Keys.PageUp))
            {
                upLevelBut = false; //button released reset
            }

            if (ks.IsKeyDown(Keys.PageDown))
            {
                if (!downLevelBut)
                {
                    downLevelBut = true;
                    if (InEditMode)
                    {
                        LevelDown();
                        LoadLevel();
                        StartLevel();
                    }
                }
            }
            if (ks.IsKeyUp(Keys.PageDown))
            {
                downLevelBut = false;
            }

        }
        /// <summary>
        /// Going past maxLevels wraps to 1 and returns true, e.g. 15 becomes 1; the old level is
        /// cleared either way.
        /// </summary>
        private bool LevelUp()
        {
            bool won = false;

            level++;//see if were at the last level
            if (level > maxLevels)
            {
                level = 1;
                won = true; //pass report to game
            }
            ClearLevel();
            return won;
        }
        /// <summary>
        /// Dropping below 1 wraps to maxLevels, so from level 1 it goes to 15, then clears.
        /// </summary>
        private void LevelDown()
        {
            level--;
            if (level < 1)
            {
                level = maxLevels;
            }
            ClearLevel();
        }
        /// <summary>
        /// Background, grid and floors draw in both modes. In play mode the collections draw in the
        /// listed order, with waves last. In edit mode only the three editors draw their layouts.
        /// </summary>
        public void Draw(Matrix view, Matrix proj)
        {
            
            //the transformation matrix used for drawing backroudns and things like that
            Matrix viewProjection = view * proj;

            //contains all the images you need to draw the grid background
            //these dont move in world space
            backGround.Draw(viewProjection);

            

            this.Grid.Draw(viewProjection, worldLightPostion);

            floors.Draw(viewProjection);


            if (!InEditMode)
            {
                spawns.Draw(viewProjection);
                collectibles.Draw(viewProjection);
                bullets.Draw(viewProjection);
                eBullets.Draw(viewProjection);
                powerUps.Draw(viewProjection);
                enemies.Draw(viewProjection);
                effects.Draw(viewProjection);
                players.Draw(viewProjection);
                booms.Draw(viewProjection);
                springs.Draw(viewProjection);
                highs.Draw(viewProjection);
                

                
                waves.Draw(viewProjection);
            }
            else
            {
                //we should draw the enemies throughout edit mode
                //we dont need the special stuff
                enemyEditor.Draw(viewProjection);
                collectibleEditor.Draw(viewProjection);
                floorsEditor.Draw(viewProjection);
            }

            
        }
        /// <summary>
        /// Keeps an object that reaches size out from its centre inside the playfield. A position
        /// past an edge snaps back to touch it, and that axis's velocity is reversed and scaled by
        /// decel. E.g. x = -0.3, size 0.5, accX = -4, decel 0.5 gives x = 0.5 and accX = 2. Returns
        /// true if any edge was hit.
        /// </summary>
        public bool WorldBoundry(ref float x, ref float y, ref float accX, ref float accY, float size, float decel)
        {
            bool hitWorldBounds = false;

            if ((x - size) < 0) //hit left boundry
            {
                x = 0 + size;
                accX = -accX * decel;
                hitWorldBounds = true;
            }
            else if ((x + size) > bX)//hit right boundry
            {
                x = bX - size;
                accX = -accX * decel;
                hitWorldBounds = true;
            }


            // The extra 0.01 makes the bottom test fire slightly early: with size 0.5, a y of
            // 0.505 is already snapped to 0.5 and bounced.
            if ((y - size - 0.01f) < 0)//hit bottom boundry
            {
                y = 0 + size; //reset bullet's y position to the edge
                accY = -accY * decel;
                hitWorldBounds = true;
            }
            else if ((y + size) > bY)//hit top boundry
            {
                y = bY - size;
                accY = -accY * decel;
                hitWorldBounds = true;
            }
            return hitWorldBounds;
        }
        /// <summary>
        /// Same clamp and bounce as the overload above, with separate extents per axis for objects
        /// that are wider than tall or the reverse.
        /// </summary>
        public bool WorldBoundry(ref float x, ref float y, ref float accX, ref float accY, float sizeX, float sizeY, float decel)
        {
            bool hitWorldBounds = false;

            if ((x - sizeX) < 0) //hit left boundry
            {
                x = 0 + sizeX;
                accX = -accX * decel;
                hitWorldBounds = true;
            }
            else if ((x + sizeX) > bX)//hit right boundry
            {
                x = bX - sizeX;
                accX = -accX * decel;
                hitWorldBounds = true;
            }


            if ((y - sizeY - 0.01f) < 0)//hit bottom boundry
            {
                y = 0 + sizeY; //reset bullet's y position to the edge
                accY = -accY * decel;
                hitWorldBounds = true;
            }
            else if ((y + sizeY) > bY)//hit top boundry
            {
                y = bY - sizeY;
                accY = -accY * decel;
                hitWorldBounds = true;
            }
            return hitWorldBounds;
        }

        public void SetDevice(GraphicsDevice device)
        {
        }

    }
}
