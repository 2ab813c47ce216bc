/*
 * The game's entry class sets up a 1280×720 multisampled back buffer with a variable time step. It
 * registers the audio manager, screen manager and gamer services as components and puts
 * GameLoadScreen first on the screen stack. Update and Draw only call the base methods, so all
 * per-frame work runs inside the registered components. The audio manager is static, so any code
 * can reach it as Game1.audioManager once the constructor has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using GameStateManagement;
using DrasaZo;
using BloomPostprocess;

namespace BelbeTro
{
    // <summary>
    // This is the main type for your game
    // </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        Matrix view;
        Matrix proj;

        Vector3 cameraPosition;

        // Resources for drawing.
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        // The ScreenManager is a component which manages one or more GameScreen
        // instances. It maintains the stack of screens, calls their Update and
        // Draw methods at the appropriate times, and automatically routes input
        // to whichever screen is on top of the stack.
        ScreenManager screenManager;

        BloomComponent bloom;
        /// <summary>
        /// Assigned once in the constructor, before any screen runs.
        /// </summary>
        public static AudioManager audioManager;
        GamerServicesComponent GamerServices;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // With a variable time step, Update and Draw run once per frame with a varying elapsed
            // time, so moving code must scale by the elapsed seconds, as the deltaTime parameters
            // elsewhere do.
            this.IsFixedTimeStep = false;
            // Asks for a multisampled back buffer at 1280×720. The device may fall back if the
            // hardware cannot provide it.
            graphics.PreferMultiSampling = true;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;

            Content.RootDirectory = "Content";

            cameraPosition = new Vector3(22, 16.5f, 40);

            // Create the audio and screen manager components.
            audioManager = new AudioManager(this);
            this.Components.Add(audioManager);

            screenManager = new ScreenManager(this);
            this.Components.Add(screenManager);

            // Activate the first screen.
            screenManager.AddScreen(new GameLoadScreen());

            GamerServices = new GamerServicesComponent(this);
            this.Components.Add(GamerServices);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // base.Initialize initializes the components and loads content, so the device exists
            // before the multisample settings below are applied.
            base.Initialize();
            // Asks for two-sample multisampling and turns on the multisample antialias render
            // state.
            this.GraphicsDevice.PresentationParameters.MultiSampleType = MultiSampleType.TwoSamples;
            this.GraphicsDevice.RenderState.MultiSampleAntiAlias = true;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Drives every registered component, including the screen manager that updates the
            // active screens.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The screen manager draws the screens here, as a component.
            base.Draw(gameTime);
        }
    }
}
