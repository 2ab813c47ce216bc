/*
 * Holds the shared state of a level and every subsystem, and drives them each frame. The
 * constructor builds the projections, physics world, collision grid and object collections, and
 * LoadIntroContent and then LoadContent load their assets. Level flow runs through ClearLevel,
 * LoadLevel and StartLevel, which ResetLevel, AdvanceLevel and the edit-mode PageUp/PageDown keys
 * combine, and Update moves options.State from PreRace to Race once levelTickCount reaches four
 * seconds. Update sends each frame to TickGame or TickEdit according to Grid.inEditMode. Draw
 * renders either one pass per human-player viewport laid out by SetViewports, or the editor view;
 * several methods read options, audio and ghost data through
 * GameStateManagement.ScreenManager.colMan.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using  Box2D.Physics;

namespace DrasaZo
{
    /// <summary>
    /// Main class for manageing game logic.
    /// </summary>
    public partial class CollectionManager
    {
        /// <summary>
        /// Pixel insets that SetViewports uses to build the safe rectangles it hands to PartyHUD
        /// and that Draw later passes to the score display.
        /// </summary>
        public static int safeX = 40;
        public static int safeY = 30;
        // world size
        public const float bX = 200.0f;
        /// <summary>
        /// bX and bY bound the play area from 0 to 200 on each axis; WorldBoundry clamps against
        /// them, and WithinWorldBoundry widens them by 100 on every side.
        /// </summary>
        public const float bY = 200.0f;
        // view stuff
        public Matrix view;
        /// <summary>
        /// Full-screen projection built from the constructor's screen size; wideScreen suits a
        /// viewport half as tall, and activeProj holds whichever one SetViewports picks for the
        /// current number of human players.
        /// </summary>
        public Matrix proj;
        public Matrix wideScreen;
        public Matrix activeProj;
        /// <summary>
        /// Passed to each editor's HandleInput during TickEdit.
        /// </summary>
        public float sSpaceX;
        public float sSpaceY;

        /// <summary>
        /// Reads the trial flag through GameStateManagement.ScreenManager.colMan, giving 5 levels
        /// in trial mode and 10 otherwise.
        /// </summary>
        public int maxLevels
        {
            get
            {
                return GameStateManagement.ScreenManager.colMan.isTrial ? 5 : 10;
            }
        }

        /// <summary>
        /// Frame time recorded at the start of every Update.
        /// </summary>
        public float lastDeltaTime = 0;

        public Vector4 worldLightPostion;
        public GraphicsDevice device;
        /// <summary>
        /// One camera matrix per in-party human player, sized by SetViewports and refilled by Draw
        /// each frame; DrawGame reuses views with activeProj to draw particles per viewport.
        /// </summary>
        public Matrix[] viewProjs;
        public Matrix[] views;
        public Vector2 ViewCenter;

        /// <summary>
        /// White at alpha 150 of 255, so the score HUD drawn under AlphaBlend is partly
        /// see-through.
        /// </summary>
        public Color HUDColour = new Color(255, 255, 255, 150);

        /// <summary>
        /// Set in Update to the sine of tickCount times 2π, so it swings between -1 and 1 once per
        /// second of game time.
        /// </summary>
        public float aniVector = 0.0f;
        public float saturation = 1.0f;
        /// <summary>
        /// Start with four slots; SetViewports replaces viewPorts with one entry per human player,
        /// while safeRects and rects keep four slots indexed by the player's position in the party.
        /// </summary>
        public Viewport[] viewPorts = new Viewport[4];
        public Rectangle[] safeRects = new Rectangle[4];
        public Rectangle[] rects = new Rectangle[4];
        public Texture2D[] awards = new Texture2D[3];

        public StorageDevice storageDevice = null;

        public bool isTrial = false;
        public Texture2D trialTex;
        public Texture2D trialLockTex;
        public Texture2D toonLookup;
        public Texture2D controlsTex;
        /// <summary>
        /// Ghost whose lap data LoadLevel loads for the current class and level; it is updated and
        /// drawn only in time trials, and Draw also reads its LapData for AI race-line targets.
        /// </summary>
        public GhostRacer trackGhost = new GhostRacer();

        /// <summary>
        /// Seconds accumulated while LevelFinished finds its finish condition met; LevelFinished
        /// and LevelFailed both wait for it to pass 3, and StartLevel zeroes it.
        /// </summary>
        public float levelFinishTickCount = 0;

        public bool exit = false;
        /// <summary>
        /// Total game time since construction; it drives aniVector.
        /// </summary>
        public float tickCount;
        /// <summary>
        /// Frames drawn in the last full second: Draw increments frameCount and Update copies it
        /// here each time elapsedTime passes one second, so it stays -1 until then.
        /// </summary>
        public float debugValue = -1;
        
        public CollisionManager collisions;

        /// <summary>
        /// Box2D world stepped in Update with the same deltaTime as the game tick, and emptied by
        /// ClearLevel.
        /// </summary>
        public World physics;
        public LevelOptions LevelOptions = new LevelOptions();

        public Box2D.Renderer physicsRenderer;

        public ScoreDisplay scores;
        public PlayerCollection players;
        public EnemyCollection enemies;
        public BulletCollection bullets;
        public CollectibleCollection collectibles;
        public EnemyLayout enemyEditor;
        public CollectibleLayout collectibleEditor;
        public FloorsLayout floorsEditor;
        public FloorsCollection floors;
        public ScreenEffect sEffect;
        public BoomCollection booms;
        public WheelCollection wheels;
        public PlayerItemCollection playerItems;
        public Sun sun;
        public DebugMarkers DebugMarkers;
        public Particles particles;
        public Grid Grid;
        public BackGrounds backGround;

        int scrollWheelMax = 0;

        int activeGaldalor = 0;

        /// <summary>
        /// Copied from Grid.inEditMode in the constructor and at the start of every Update, so it
        /// only changes between frames.
        /// </summary>
        public bool InEditMode;
        public int sWidth;
        public int sHeight;
        SpriteBatch spriteBatch;

        public PartyHUD PartyHUD = new PartyHUD();

        public Random rand;

        public Effect MaskedSpriteShader;

        /// <summary>
        /// Toggled by the C key in ProcessKeys; when false, the breeding view in Draw uses the last
        /// in-game player's camera instead of the passed view.
        /// </summary>
        bool topView = true;

        public Controls controls;
        public GameOptions options;
        public AudioManager audioManager;

        public GameSettingsDisplay GameSettings;

        public Vector3 editCamTargetPos, editCamPos;

        /// <summary>
        /// Frame-rate sampling state: elapsedTime collects seconds and frameCount collects draws,
        /// until Update folds them into debugValue.
        /// </summary>
        float elapsedTime = 0;
        int frameCount = 0;

        public Texture2D backgroundTexture;


        public Shop Shop = new Shop();

        public DancingGaldalor[] galdalors = new DancingGaldalor[] { 
          new DancingGaldalor(null, 1.0f),
          new DancingGaldalor(null, 0.6f),
          new DancingGaldalor(null, 0.3f) };

        /// <summary>
        /// Builds every subsystem before any content is loaded. Projections come first, then
        /// options, the collision grid and physics, then the collections, which each receive this
        /// manager and a count (500 enemies, 1000 bullets, 500 collectibles, 200 booms, 500
        /// floors). The editors are created after the collections they lay out, and floors follows
        /// its editor.
        /// </summary>
        public CollectionManager(Game game, GraphicsDevice device, int screenWidth, int screenHeight)
        {
            this.device = device;
            // Clear the key latches so the first PageUp or PageDown press is acted on.
            upLevelBut = false;
            downLevelBut = false;

            // The audio manager is shared through a static on the game class rather than created
            // here.
            audioManager = BelbeTro.Game1.audioManager;

            sWidth = screenWidth;
            sHeight = screenHeight;

            float screenAspect, sFov;

            sFov = MathHelper.PiOver4;
            float nearClip = 1.0f;
            float farClip = 1500.0f;

            // Full-screen aspect from the given size, for example 1280 by 720 gives about 1.78.
            screenAspect = (float)screenWidth / screenHeight;
            proj = Matrix.CreatePerspectiveFieldOfView(sFov, screenAspect, nearClip, farClip);

            // Aspect for a half-height view, from the device viewport: 1280 by 720 gives 1280 /
            // 360 ≈ 3.56, matching each half of the two-player top and bottom split.
            screenAspect = (float)device.Viewport.Width / (device.Viewport.Height / 2.0f);
            wideScreen = Matrix.CreatePerspectiveFieldOfView(sFov, screenAspect, nearClip, farClip);

            ResetEditCam();

            options = new GameOptions();
            // The first two arguments equal the world size bX by bY.
            collisions = new CollisionManager(200, 200, 5);
            Grid = new Grid(device, "Content\\img\\grid");

            // Gravity points down the Y axis at 15 units per second squared.
            physics = new World(Vector2.UnitY * -15.0f, 6);
            
            physicsRenderer = new Box2D.Renderer(device);

            rand = new Random();

            scores = new ScoreDisplay();
            particles = new Particles(game);

            wheels = new WheelCollection(device, "Content\\Wheels", PlayerCollection.MaxPlayers, this);
            players = new PlayerCollection(device, "Content\\Fighters", PlayerCollection.MaxPlayers, this);
            controls = new Controls();
            backGround = new BackGrounds(device);

            enemies = new EnemyCollection(device, "Content\\Enemies", 500, this);
            bullets = new BulletCollection(device, "Content\\bullets", 1000, this);
            collectibles = new CollectibleCollection(device, "Content\\collectibles", 500, this);
            booms = new BoomCollection(device, "Content\\Boom", 200, this);

            DebugMarkers = new DebugMarkers(device, this);
            playerItems = new PlayerItemCollection(device, "Content\\PlayerItems", 1, this);

            sun = new Sun();

            sEffect = new ScreenEffect(device);

            GameSettings = new GameSettingsDisplay();

            enemyEditor = new EnemyLayout(this);
            collectibleEditor = new CollectibleLayout(this);
            floorsEditor = new FloorsLayout(this);
            floors = new FloorsCollection(device, "Content\\Floor", 500, this);

            // Start in whatever mode the grid reports, so the first frame's Update and Draw agree
            // with it.
            InEditMode = Grid.inEditMode;
            resultsTable = new ResultsTable();

            worldLightPostion = new Vector4(15, 10, 10, 1.0f);
        }

        /// <summary>
        /// Places both the edit camera and its target at the same point, (100, 100, 240).
        /// </summary>
        public void ResetEditCam()
        {
            editCamPos = new Vector3(100, 100, 240);
            editCamTargetPos = new Vector3(100, 100, 240);
        }

        /// <summary>
        /// Loads what front-end screens need before any level: background, toon lookup, trial
        /// stamps, and award textures indexed bronze 0, silver 1, gold 2, plus the wheels, players,
        /// results table, settings display and party HUD.
        /// </summary>
        public void LoadIntroContent(ContentManager content)
        {
            backgroundTexture = content.Load<Texture2D>("Content\\Img\\background");
            toonLookup = content.Load<Texture2D>("Content\\Img\\Toon");

            awards[0] = content.Load<Texture2D>("Content\\Img\\AwardBronze");
            awards[1] = content.Load<Texture2D>("Content\\Img\\AwardSilver");
            awards[2] = content.Load<Texture2D>("Content\\Img\\AwardGold");

            trialTex = content.Load<Texture2D>("Content\\Img\\TrialStamp");
            trialLockTex = content.Load<Texture2D>("Content\\Img\\TrialLock");

            wheels.LoadContent(content);
            players.LoadContent(content);
            resultsTable.LoadContent(content);
            GameSettings.LoadContent(content);
            PartyHUD.LoadContent(content);
        }

        /// <summary>
        /// Loads the level-side assets and creates spriteBatch, which Draw and DrawEdit use, so it
        /// must run before the first Draw.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            controlsTex = content.Load<Texture2D>("Content\\Instruct\\0-0");

            foreach (var galdalor in galdalors)
            {
                galdalor.LoadContent(content);
            }

            spriteBatch = new SpriteBatch(device);
            MaskedSpriteShader = content.Load<Effect>("Content\\Shaders\\SpriteBatchMasking");
            scores.LoadContent(content);
            particles.LoadContent(content);
            physicsRenderer.LoadContent(content);
            backGround.LoadContent(content);
            enemies.LoadContent(content);
            bullets.LoadContent(content);
            collectibles.LoadContent(content);
            sEffect.LoadContent(content);
            enemyEditor.LoadContent();
            collectibleEditor.LoadContent();
            floors.LoadContent(content);
            floorsEditor.LoadContent();
            booms.LoadContent(content);
            sun.LoadContent(content);
            playerItems.LoadContent(content);
            DebugMarkers.LoadContent(content);

            // Viewport centre by integer division, for example 1280 by 720 gives (640, 360).
            ViewCenter = new Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2);

            Shop.LoadContent(content);
        }

        /// <summary>
        /// Moves options to the next level and loads it; unlike ResetLevel it neither clears the
        /// current objects nor calls StartLevel.
        /// </summary>
        public void AdvanceLevel()
        {
            LevelUp();
            LoadLevel();
        }

        /// <summary>
        /// Full restart of the current level: EndGame ends each racer's race and the options' game,
        /// ClearLevel empties the pools and physics, LoadLevel rebuilds from options.CurrentLevel,
        /// and StartLevel zeroes the timers.
        /// </summary>
        public void ResetLevel()
        {
            EndGame();
            ClearLevel();
            LoadLevel();
            StartLevel();
        }

        /// <summary>
        /// Empties every per-level pool, the physics world and the collision grid. Players and
        /// wheels are not reset here; LoadLevel calls players.ResetPhysics instead.
        /// </summary>
        void ClearLevel()
        {
            enemies.Reset();
            bullets.Reset();
            collectibles.Reset();
            floors.Reset();

            physics.Clear();
            booms.Reset();

            collisions.Reset(true);
        }

        /// <summary>
        /// Builds the level named by options.CurrentLevel into the emptied pools; it does not start
        /// the countdown, which StartLevel does.
        /// </summary>
        void LoadLevel()
        {
            backGround.LoadLevel(options.CurrentLevel);
            floorsEditor.LoadLevel(options.CurrentLevel, false);
            // Floors load first so their static geometry is already in the collision grid when it
            // is locked.
            collisions.LockStatics();

            players.ResetPhysics();

            // Time trials race alone, so they load no enemies and no collectibles.
            if (options.GameType != GameType.TimeTrial)
            {
                enemyEditor.LoadLevel(options.CurrentLevel);
                collectibleEditor.LoadLevel(options.CurrentLevel);
            }

            // Breeding keeps its own state; every other load enters PreRace, which Update turns
            // into Race after the countdown.
            if (options.State != GameState.Breeding)
                options.State = GameState.PreRace;

            // Ghost data is keyed by the class name and level, and fills trackGhost.data in place.
            GhostData.LoadGhost(options.Class.ToString(), options.CurrentLevel, trackGhost.data);


            // Forces a collection so garbage left by the load is collected now rather than during
            // the race.
            System.GC.Collect();
        }

        /// <summary>
        /// Zeroes levelTickCount, which drives the PreRace countdown, and levelFinishTickCount,
        /// which gates LevelFinished and LevelFailed, then starts the race clock on scores and
        /// players.
        /// </summary>
        public void StartLevel()
        {
            levelTickCount = 0.0f;
            levelFinishTickCount = 0;
            scores.StartRace();
            players.Start();
        }

        /// <summary>
        /// Splits the screen by the number of in-party human players: one gets the full viewport,
        /// two stack top and bottom with the wideScreen projection, three or four get quarters, and
        /// three leaves the bottom-right quarter empty. Each case sets device.Viewport to every
        /// sub-viewport in turn and restores the saved one at the end. The arrays are resized to
        /// the player count, so this must run again whenever the party changes.
        /// </summary>
        public void SetViewports()
        {
            int x = safeX * 2;
            int y = safeY * 2;

            viewPorts = new Viewport[players.InPartyHumanPlayers.Length];
            viewProjs = new Matrix[players.InPartyHumanPlayers.Length];
            views = new Matrix[players.InPartyHumanPlayers.Length];

            if (players.InPartyHumanPlayers.Length == 2)
            {
                activeProj = wideScreen;
            }
            else
            {
                activeProj = proj;
            }

            // A count outside 1 to 4 matches no case, which leaves the new arrays at their
            // defaults.
            switch (players.InPartyHumanPlayers.Length)
            {
                case 1:
                    viewPorts[0] = device.Viewport;

                    safeRects[0] = device.Viewport.TitleSafeArea;
                    rects[0] = ViewportToRect(viewPorts[0]);
                    break;

                case 2:
                    {
                        Viewport viewport = device.Viewport;
                        Viewport mySVP = device.Viewport;
                        int height = viewport.Height;
                        // Halve the height; 1280 by 720 gives two 1280 by 360 views, the second at
                        // Y = 360.
                        mySVP.Height = mySVP.Height / 2;
                        device.Viewport = mySVP;
                        viewPorts[0] = mySVP;

                        safeRects[0] = new Rectangle(safeX, safeY, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[0] = ViewportToRect(viewPorts[0]);

                        // The lower half starts where the upper half ends.
                        mySVP.Y = mySVP.Height;
                        device.Viewport = mySVP;
                        viewPorts[1] = mySVP;
                        safeRects[1] = new Rectangle(safeX, mySVP.Height, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[1] = ViewportToRect(viewPorts[1]);

                        device.Viewport = viewport;
                    }
                    break;

                case 3:
                    {
                        Viewport viewport = device.Viewport;
                        Viewport mySVP = device.Viewport;
                        // Quarters; 1280 by 720 gives 640 by 360 views at (0, 0), (640, 0), (0,
                        // 360) and, with four players, (640, 360).
                        mySVP.Height = mySVP.Height / 2;
                        mySVP.Width = mySVP.Width / 2;
                        device.Viewport = mySVP;
                        viewPorts[0] = mySVP;
                        safeRects[0] = new Rectangle(safeX, safeY, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[0] = ViewportToRect(viewPorts[0]);

                        mySVP.X = mySVP.Width;
                        device.Viewport = mySVP;
                        viewPorts[1] = mySVP;
                        safeRects[1] = new Rectangle(mySVP.Width, safeY, mySVP.Width - safeX, mySVP.Height  - safeY);
                        rects[1] = ViewportToRect(viewPorts[1]);

                        mySVP.X = 0;
                        mySVP.Y = mySVP.Height;
                        device.Viewport = mySVP;
                        viewPorts[2] = mySVP;
                        safeRects[2] = new Rectangle(safeX, mySVP.Height, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[2] = ViewportToRect(viewPorts[2]);

                        device.Viewport = viewport;
                    }
                    break;

                case 4:
                    {
                        Viewport viewport = device.Viewport;
                        Viewport mySVP = device.Viewport;
                        mySVP.Height = mySVP.Height / 2;
                        mySVP.Width = mySVP.Width / 2;
                        device.Viewport = mySVP;
                        viewPorts[0] = mySVP;
                        safeRects[0] = new Rectangle(safeX, safeY, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[0] = ViewportToRect(viewPorts[0]);

                        mySVP.X = mySVP.Width;
                        device.Viewport = mySVP;
                        viewPorts[1] = mySVP;
                        safeRects[1] = new Rectangle(mySVP.Width, safeY, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[1] = ViewportToRect(viewPorts[1]);

                        mySVP.X = 0;
                        mySVP.Y = mySVP.Height;
                        device.Viewport = mySVP;
                        viewPorts[2] = mySVP;
                        safeRects[2] = new Rectangle(safeX, mySVP.Height, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[2] = ViewportToRect(viewPorts[2]);

                        mySVP.X = mySVP.Width;
                        mySVP.Y = mySVP.Height;
                        device.Viewport = mySVP;
                        viewPorts[3] = mySVP;
                        safeRects[3] = new Rectangle(mySVP.Width, mySVP.Height, mySVP.Width - safeX, mySVP.Height - safeY);
                        rects[3] = ViewportToRect(viewPorts[3]);

                        device.Viewport = viewport;
                    }
                    break;
            }

            // HUD targets are assigned in party order, so each player's safe rectangle index
            // matches its viewport index.
            int index = 0;
            foreach (PlayerObject player in players.InPartyHumanPlayers)
            {
                PartyHUD.SetTarget(safeRects[index], player);
                index++;
            }
        }

        private Rectangle ViewportToRect(Viewport viewport)
        {
            return new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
        }

        /// <summary>
        /// Called once per frame; it returns true only after the finish condition has held for over
        /// 3 seconds in total, which gives a pause before the results. The counter is not reset if
        /// the condition lapses; only StartLevel zeroes it. Game types not listed in the switch
        /// never finish here.
        /// </summary>
        public bool LevelFinished(float deltaTime)
        {
            float doneAmount = 0.0f;
            // Pressing Pause ends the level at once, in any game type.
            if (Keyboard.GetState().IsKeyDown(Keys.Pause))
                return true;

            switch (options.GameType)
            {

                case GameType.Race:
                case GameType.Drag:
                    // Race and Drag count in-party humans that have finished or are inactive.
                    for (int i = 0; i < players.InPartyHumanPlayers.Length; i++)
                    {
                        PlayerObject player = players.InPartyHumanPlayers[i];
                        if (player.state == GameState.Finished || !player.active)
                            doneAmount += 1.0f;
                    }
                    // With one human the count must be exactly 1; with several it must reach the
                    // number of humans, so two finished humans out of two start the delay.
                    if (players.InPartyHumanPlayers.Length == 1)
                    {
                        if (doneAmount == 1.0f)
                        {
                            levelFinishTickCount += deltaTime;
                            return levelFinishTickCount > 3;
                        }
                    }
                    else
                        if (doneAmount >= players.InPartyHumanPlayers.Length)
                        {
                            levelFinishTickCount += deltaTime;
                            return levelFinishTickCount > 3;
                        }
                        else
                            return false;

                    return false;

                // Battle ends when all but one in-game player are finished or podded; with four
                // players, three done is enough.
                case GameType.Battle:
                    for (int i = 0; i < players.InGamePlayers.Length; i++)
                    {
                        PlayerObject player = players.InGamePlayers[i];
                        if (player.state == GameState.Finished || player.IsPodded)
                            doneAmount += 1.0f;
                    }
                    if (doneAmount >= (players.InGameCount - 1))
                    {
                        // The Where filter picks the remaining player still fighting, if any, and
                        // finishes it; if every player is done there is no survivor and none is
                        // called.
                        PlayerObject survivor = players.InGamePlayers.Where(p => p.state != GameState.Finished && !p.IsPodded).FirstOrDefault();
                        if (survivor != null)
                            survivor.FinishBattle();

                        levelFinishTickCount += deltaTime;
                        return levelFinishTickCount > 3;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// True once every player is dead and the finish counter has passed 3; that counter only
        /// advances inside LevelFinished.
        /// </summary>
        public bool LevelFailed()
        {
            return players.AllDead() && levelFinishTickCount > 3;
        }

        /// <summary>
        /// Per-frame entry point: frame-rate sampling, timers and scores, the PreRace countdown,
        /// then the subsystems that run in both modes, then either the game tick with a physics
        /// step or the edit tick.
        /// </summary>
        public void Update(float deltaTime)
        {
            elapsedTime += deltaTime;
            lastDeltaTime = deltaTime;
            // Subtracting one second keeps the overshoot, so an elapsed 1.02 continues from 0.02.
            if (elapsedTime > 1)
            {
                debugValue = frameCount;
                elapsedTime--;
                frameCount = 0;
            }

            tickCount += deltaTime;
            scores.Update(deltaTime);

            switch (GameStateManagement.ScreenManager.colMan.options.State)
            {
                case GameState.PreRace:
                    // Engines start on the first frame after StartLevel where levelTickCount is
                    // above zero, and only once per race because EnginesStarted latches.
                    if (levelTickCount > 0.0f)
                    {
                        if (!players.EnginesStarted)
                            players.StartEngines();
                    }
                    // Truncation makes time 4 for any levelTickCount from 4 up to 5, so the race
                    // starts on the first frame in that range; the state change keeps this from
                    // running again.
                    int time = (int)levelTickCount;
                    if (time == 4)
                    {
                        GameStateManagement.ScreenManager.colMan.options.State = GameState.Race;
                        GameStateManagement.ScreenManager.colMan.audioManager.StartTrackMusic();
                    }
                    break;

                case GameState.Race:
                    break;

                case GameState.Paused:
                    break;

                case GameState.PostRace:
                    break;

                case GameState.Complete:
                    break;
            }

            // One full sine cycle per second: at tickCount 0.25, aniVector is 1.
            aniVector = (float)Math.Sin(tickCount * MathHelper.TwoPi);

            InEditMode = Grid.inEditMode;

            Grid.Update(deltaTime, this);
            backGround.Update(deltaTime);
            controls.Update(deltaTime);
            booms.Update(deltaTime);
            sun.Update(deltaTime);
            DebugMarkers.Update(deltaTime);
            // In game mode, players and the other objects update first, then rails are shot, then
            // physics steps, and the early return skips the edit tick.
            if (!InEditMode)
            {
                TickGame(deltaTime);
                players.ShootRails();
                physics.Step(deltaTime);

                return;
            }

            TickEdit(deltaTime);
        }

        /// <summary>
        /// Edit-mode frame: it holds the grid timer and transition flag at their idle values,
        /// handles the level-change and view keys, and lets each editor take input with sSpaceX and
        /// sSpaceY. Only floors update, and physics does not step.
        /// </summary>
        void TickEdit(float deltaTime)
        {
            Grid.tickCount = 0;
            Grid.transition = false;
            ProcessKeys();
            enemyEditor.HandleInput(sSpaceX, sSpaceY);
            collectibleEditor.HandleInput(sSpaceX, sSpaceY);
            floorsEditor.HandleInput(sSpaceX, sSpaceY);
            floors.Update(deltaTime);
        }

        /// <summary>
        /// Game-mode frame. Players and wheels always update; the other collections update only
        /// outside breeding, where the keys are processed instead.
        /// </summary>
        void TickGame(float deltaTime)
        {
            players.Update(deltaTime);
            wheels.Update(deltaTime);

            // While the shop is open, only the shop updates and levelTickCount stops, which
            // freezes the countdown.
            if (!Shop.IsActive)
                levelTickCount += deltaTime;
            else
                Shop.Update(deltaTime);

            if (options.State != GameState.Breeding)
            {
                particles.Update(deltaTime);
                enemies.Update(deltaTime);
                bullets.Update(deltaTime);
                collectibles.Update(deltaTime);
                if (options.GameType == GameType.TimeTrial)
                {
                    trackGhost.Update(deltaTime);
                }

                if (!InEditMode)
                {
                    floors.Update(deltaTime);
                }
            }
            else
                ProcessKeys();
        }

        /// <summary>
        /// Latches that make PageUp, PageDown and C act once per press: they are set when the key
        /// goes down and cleared when it comes up.
        /// </summary>
        public bool upLevelBut;
        public bool downLevelBut;
        public bool viewBut;

        /// <summary>
        /// Seconds since StartLevel, not counting time spent in the shop; Update's PreRace
        /// countdown reads it.
        /// </summary>
        public float levelTickCount = 0.0f;

        public const float gravity = -25.4f;

        public ResultsTable resultsTable;
        /// <summary>
        /// Reads the keyboard for level changes and the camera toggle, acting once per press
        /// through the latches. PageUp and PageDown reload the next or previous level only in edit
        /// mode: clear, change the level, load, start, then pause each in-game player's sounds.
        /// </summary>
        void ProcessKeys()
        {
            KeyboardState ks = Keyboard.GetState();
            if (ks.IsKeyDown(Keys.PageUp))
            {
                if (!upLevelBut)
                {
                    upLevelBut = true;

                    if (InEditMode)
                    {
                        ClearLevel();
                        LevelUp();
                        LoadLevel();
                        StartLevel();
                        foreach (PlayerObject player in players.InGamePlayers)
                        {
                            player.PauseSounds();
                        }
                    }
                }
            }
            // Releasing the key re-arms the latch for the next press.
            if (ks.IsKeyUp(Keys.PageUp))
            {
                upLevelBut = false;
            }

            if (ks.IsKeyDown(Keys.PageDown))
            {
                if (!downLevelBut)
                {
                    downLevelBut = true;
                    if (InEditMode)
                    {
                        ClearLevel();
                        LevelDown();
                        LoadLevel();
                        StartLevel();

                        foreach (PlayerObject player in players.InGamePlayers)
                        {
                            player.PauseSounds();
                        }
                    }
                }
            }
            if (ks.IsKeyUp(Keys.PageDown))
            {
                downLevelBut = false;
            }

            // C flips topView, which only the breeding view reads.
            if (ks.IsKeyDown(Keys.C))
            {
                if (!viewBut)
                {
                    viewBut = true;
                    topView = !topView;
                }
            }
            else
                if (ks.IsKeyUp(Keys.C))
                {
                    viewBut = false;
                }
        }

        /// <summary>
        /// Level selection, and any wrap at either end, is left to GameOptions.
        /// </summary>
        void LevelUp()
        {
            options.SelectNextLevel();
        }

        void LevelDown()
        {
            options.SelectPrevLevel();
        }

        /// <summary>
        /// Renders one frame. Edit mode and breeding draw a single view built from the passed
        /// matrices. In game mode it hides all AI players, then marks each one visible if its
        /// bounding sphere touches any human's camera frustum. AI players that stay unseen, are off
        /// the track for over a second and whose race-line target is also unseen are snapped to the
        /// best line. It then draws the world and each human's HUD.
        /// </summary>
        public void Draw(Matrix view, Matrix proj)
        {
            frameCount++;
            Matrix viewProj = view * proj;
            // Saved so the viewport can be restored after the per-player passes change it.
            Viewport sVP = device.Viewport;
            device.Clear(Color.Black);

            backGround.RenderSkids();

            if (!InEditMode)
            {
                if (options.State == GameState.Breeding)
                {
                    // When topView is off, breeding is viewed through the last in-game player's
                    // camera.
                    if (!topView)
                        viewProj = players.InGamePlayers[players.InGameCount - 1].GetCamera() * proj;
                    DrawBreeding(viewProj);
                    return;
                }
                particles.PreDraw();
                // Reset AI visibility each frame; the frustum tests below set it again.
                foreach (PlayerObject player in players.InGamePlayers)
                {
                    if (!player.controlType.IsHuman)
                    {
                        player.IsVisible = false;
                        player.wheels.IsVisible = false;
                        player.IsRaceLineTargetVisible = false;
                    }
                }


                int index = 0;
                foreach (PlayerObject player in players.InPartyHumanPlayers)
                {
                    // Each human's camera is combined with activeProj, so two-player views use the
                    // half-height projection.
                    views[index] = player.GetCamera();
                    viewProjs[index] = views[index] * activeProj;
                    BoundingFrustum frustum = new BoundingFrustum(viewProjs[index]);

                    foreach (PlayerObject playerInner in players.InGamePlayers)
                    {
                        if (!playerInner.controlType.IsHuman)
                        {
                            // An AI player already seen by an earlier human is not tested again.
                            if (!playerInner.IsVisible)
                            {
                                bool hit = frustum.Contains(new BoundingSphere(playerInner.position, playerInner.size)) != ContainmentType.Disjoint;

                                playerInner.IsVisible |= hit;
                                // With one human, wheels are shown for every AI player that isn't
                                // podded, even outside the frustum; with several humans they need
                                // a frustum hit.
                                playerInner.wheels.IsVisible |= (players.InPartyHumanPlayers.Length == 1 || playerInner.IsVisible) && !playerInner.IsPodded;
                            }
                            // The race-line target comes from the ghost lap indexed by the AI
                            // player's AIIndex, so this check is skipped when no ghost lap is
                            // loaded.
                            if (GameStateManagement.ScreenManager.colMan.trackGhost.data.LapData.Count > 0)
                                playerInner.IsRaceLineTargetVisible |= frustum.Contains(new BoundingSphere(GameStateManagement.ScreenManager.colMan.trackGhost.data.LapData[playerInner.AIIndex].GetRaceLinePosition(playerInner.raceLineOffsetDelta), playerInner.size)) != ContainmentType.Disjoint;
                        }
                    }
                    index++;
                }

                // Drag races are exempt from snapping AI players back to the line.
                if (GameStateManagement.ScreenManager.colMan.options.GameType != GameType.Drag)
                foreach(PlayerObject player in players.InGamePlayers)
                {
                    if (!player.IsVisible && !player.controlType.IsHuman && player.state == GameState.Race && !player.onTrack && player.offTrackTime > 1 && !player.IsRaceLineTargetVisible)
                    {
                        player.SnapToBestLine();
                    }
                }

                // Restore the full viewport before DrawGame, which sets its own viewports for the
                // particles.
                device.Viewport = sVP;
                DrawGame();

                // DrawGame leaves the last player's viewport set, so the full viewport is restored
                // again before the HUD is drawn.
                device.Viewport = sVP;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);


                // One score panel per in-party human, placed with that player's safe and full
                // rectangles.
                switch (players.InPartyHumanPlayers.Length)
                {
                    case 1:
                        scores.DrawScores(players.InPartyHumanPlayers[0].pNumber, spriteBatch, safeRects[0], rects[0], HUDColour);
                        break;
                    case 2:
                        scores.DrawScores(players.InPartyHumanPlayers[0].pNumber, spriteBatch, safeRects[0], rects[0], HUDColour);
                        scores.DrawScores(players.InPartyHumanPlayers[1].pNumber, spriteBatch, safeRects[1], rects[1], HUDColour);
                        break;
                    case 3:
                        scores.DrawScores(players.InPartyHumanPlayers[0].pNumber, spriteBatch, safeRects[0], rects[0], HUDColour);
                        scores.DrawScores(players.InPartyHumanPlayers[1].pNumber, spriteBatch, safeRects[1], rects[1], HUDColour);
                        scores.DrawScores(players.InPartyHumanPlayers[2].pNumber, spriteBatch, safeRects[2], rects[2], HUDColour);
                        break;
                    case 4:
                        scores.DrawScores(players.InPartyHumanPlayers[0].pNumber, spriteBatch, safeRects[0], rects[0], HUDColour);
                        scores.DrawScores(players.InPartyHumanPlayers[1].pNumber, spriteBatch, safeRects[1], rects[1], HUDColour);
                        scores.DrawScores(players.InPartyHumanPlayers[2].pNumber, spriteBatch, safeRects[2], rects[2], HUDColour);
                        scores.DrawScores(players.InPartyHumanPlayers[3].pNumber, spriteBatch, safeRects[3], rects[3], HUDColour);
                        break;
                }

                backGround.DrawMap(spriteBatch);

                Shop.Draw(spriteBatch);

                spriteBatch.End();

            }
            else
            {
                DrawEdit(viewProj);
            }
            // Unbind vertex stream 0 so no vertex buffer stays bound after the frame.
            device.Vertices[0].SetSource(null, 0, 0);
        }

        /// <summary>
        /// The breeding view draws only the background, players and floors.
        /// </summary>
        void DrawBreeding(Matrix viewProj)
        {
            backGround.Draw(viewProj);
            players.Draw(viewProj);
            floors.Draw(viewProj);
        }

        /// <summary>
        /// Floors draw with alpha blending on and depth testing off, so they blend over the
        /// background without hiding the editor markers drawn after them; the states are then
        /// restored. The current level name is written at (20, 20).
        /// </summary>
        void DrawEdit(Matrix viewProj)
        {
            backGround.Draw(viewProj);
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.DepthBufferEnable = false;
            floors.Draw(viewProj);
            device.RenderState.DepthBufferEnable = true;
            device.RenderState.AlphaBlendEnable = false;
            enemyEditor.Draw(viewProj);
            collectibleEditor.Draw(viewProj);
            floorsEditor.Draw(viewProj);
            spriteBatch.Begin();
            spriteBatch.DrawString(GameStateManagement.ScreenManager.Font, options.CurrentLevel, new Vector2(20, 20), Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Single-camera draw of every collection with one view and projection; particles take them
        /// separately.
        /// </summary>
        void DrawGame(Matrix view, Matrix proj)
        {
            Matrix viewProj = view * proj;
            backGround.Draw(viewProj);
            players.Draw(viewProj);
            collectibles.Draw(viewProj);
            bullets.Draw(viewProj);
            enemies.Draw(viewProj);
            booms.Draw(viewProj);
            floors.Draw(viewProj);
            particles.Draw(view, proj);
            if (options.GameType == GameType.TimeTrial)
            {
                trackGhost.Draw(viewProj);
            }
        }

        /// <summary>
        /// Draws each collection through its parameterless Draw. Particles draw once per human
        /// viewport with that player's view and activeProj, which leaves device.Viewport on the
        /// last one. Booms draw last with alpha blending turned on, then off again.
        /// </summary>
        void DrawGame()
        {
            backGround.Draw();
            players.Draw();
            collectibles.Draw();
            bullets.Draw();
            enemies.Draw();
            floors.Draw();

            for (int i = 0; i < GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
            {
                device.Viewport = GameStateManagement.ScreenManager.colMan.viewPorts[i];
                particles.Draw(views[i], activeProj);
            }
            if (options.GameType == GameType.TimeTrial)
            {
                trackGhost.Draw();
            }

            device.RenderState.AlphaBlendEnable = true;
            booms.Draw();
            device.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Clamps a body of radius size inside 0 to bX and 0 to bY, reflects the crossed velocity
        /// component scaled by decel, and returns whether any wall was hit. X and Y are handled
        /// separately, so a corner hit reflects both. For example, x = -2, size 1, accX = -4 and
        /// decel 0.5 give x = 1, accX = 2 and true. The bottom test has 0.01 of slack, so a body
        /// resting at exactly y = size counts as a hit.
        /// </summary>
        public bool WorldBoundry(ref float x, ref float y, ref float accX, ref float accY, float size, float decel)
        {
            float addBoundry = 100.0f;
            bool hitWall = false;

            if (x - size < 0.0f )
            {
                x = (0.0f + size);
                accX = -accX * decel;
                hitWall = true;
            }
            else
                if (x + size > bX )
                {
                    x = bX - size;
                    accX = -accX * decel;
                    hitWall = true;
                }
            if (y - size - 0.01f < 0.0f )
            {
                y = (0.0f + size);
                accY = -accY * decel;
                hitWall = true;
            }
            else
                if (y + size > bY )
                {
                    y = bY - size;
                    accY = -accY * decel;
                    hitWall = true;
                }
            return hitWall;
        }

        /// <summary>
        /// Triggers only when the body is more than 100 units past any world edge, but then snaps
        /// it back just inside the world itself. For example, x = -99 with sizeX 2 gives -101 &lt;
        /// -100, so x becomes 2 and accX is reflected.
        /// </summary>
        public bool WorldBoundry(ref float x, ref float y, ref float accX, ref float accY, float sizeX, float sizeY, float decel)
        {
            float addBoundry = 100.0f;
            bool hitWall = false;

            if (x - sizeX < 0.0f -addBoundry)
            {
                x = (0.0f + sizeX);
                accX = -accX * decel;
                hitWall = true;
            }
            else
                if (x + sizeX > bX + addBoundry)
                {
                    x = bX - sizeX;
                    accX = -accX * decel;
                    hitWall = true;
                }
            if (y - sizeY - 0.01f < 0.0f - addBoundry)
            {
                y = (0.0f + sizeY);
                accY = -accY * decel;
                hitWall = true;
            }
            else
                if (y + sizeY > bY + addBoundry)
                {
                    y = bY - sizeY;
                    accY = -accY * decel;
                    hitWall = true;
                }
            return hitWall;
        }

        /// <summary>
        /// Tests the open range from -100 to 300 on each axis, so a point exactly on that margin
        /// returns false.
        /// </summary>
        public bool WithinWorldBoundry(float x, float y)
        {
            float addBoundry = 100.0f;

            if (x > 0.0f -addBoundry && x < bX + addBoundry && y > 0.0f - addBoundry && y < bY + addBoundry )
                return true;
            return false;
        }





        public void SetDevice(GraphicsDevice device)
        {
        }

        /// <summary>
        /// Ends the race for every in-game player and sets PostRace. Results are calculated before
        /// ClearLevel empties the level. It clears EnginesStarted and FirstHumanIn, so the next
        /// PreRace starts the engines again, and stops the audio.
        /// </summary>
        public void FinishLevel()
        {
            foreach(PlayerObject player in players.InGamePlayers)
            {
                player.EndRace();
            }

            GameStateManagement.ScreenManager.colMan.options.State = GameState.PostRace;
            players.CalculateRaceResult();

            ClearLevel();
            players.EnginesStarted = false;
            players.FirstHumanIn = false;
            GameStateManagement.ScreenManager.colMan.audioManager.Stop();
        }

        /// <summary>
        /// Ends each in-game player's race and the options' game without clearing the level;
        /// ResetLevel calls ClearLevel right after it.
        /// </summary>
        internal void EndGame()
        {
            foreach (PlayerObject player in players.InGamePlayers)
            {
                player.EndRace();
            }

            options.EndGame();
        }

        /// <summary>
        /// Centres the text horizontally in the rectangle and stacks items in equal slots of height
        /// / maxItems below a 50-pixel top offset, centring the text on each slot's line. For
        /// example, a 1280 by 720 rectangle with maxItems 10, item 2 and 200 by 30 text gives x =
        /// 540 and y = 50 - 15 + 144 = 179. A maxItems of 0 throws on the integer division.
        /// </summary>
        public void DrawFontListCenter(SpriteBatch spriteBatch, Rectangle viewPort, Color col, SpriteFont font, string text, int itemNumber, int maxItems)
        {
            int xPos = viewPort.X + (viewPort.Width / 2);
            int yPos = viewPort.Y + 50;
            int itemHeight = viewPort.Height / maxItems;
            Vector2 size = font.MeasureString(text);
            Vector2 pos = new Vector2(xPos - (size.X / 2), yPos - (size.Y / 2) + (itemHeight * itemNumber));
            spriteBatch.DrawString(font, text, pos, col);
        }
    }
}
