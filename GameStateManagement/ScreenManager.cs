/*
 * Keeps the list of game screens, updating them from the top down each frame and drawing them from
 * the bottom up. It also holds the resources shared by all screens: the sprite batch, fonts, menu
 * textures and a static CollectionManager used by game objects. Update walks a copy of the list,
 * gives input only to the first screen that is transitioning on or active, and tells the screens
 * below when a non-popup covers them. LoadColman loads the collection manager's content on a
 * worker thread. Until that thread clears IsLoading, Draw overlays a spinning icon in the
 * bottom-right of the title-safe area. LoadScreen and AddScreenNoLoad split loading from adding,
 * so the loading step can run off the game thread.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using DrasaZo;

namespace GameStateManagement
{
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        #region graphics, input and drawing
        IGraphicsDeviceService graphicsDeviceService;
        /// <summary>
        /// Static and shared by all screens. It is refreshed once at the start of each Update,
        /// before any screen reads it.
        /// </summary>
        public static InputState input = new InputState();
        ContentManager content;
        public Game game;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Static fields set in LoadGraphicsContent. Font and FontSmall return null before that
        /// call.
        /// </summary>
        static SpriteFont font;
        static SpriteFont fontSmall;

        public static Vector2 ShadowOffset = new Vector2(1f, 1f);

        /// <summary>
        /// List order is draw order, and the last entry is the topmost screen.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Working copy reused every frame. RemoveScreen also takes screens out of it, so a screen
        /// removed partway through Update is not updated later in that frame.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();
        #endregion

        #region loadscreen
        /// <summary>
        /// Static so that the static ExitGame can reach the thread started by LoadColman.
        /// </summary>
        static Thread loadingThread;
        
        Texture2D blankTexture;
        public static Texture2D MenuUnderline;
        public static Texture2D MenuArrow;
        /// <summary>
        /// Measured in degrees and converted to radians when drawn.
        /// </summary>
        float loadingRotation = 0;
        public static Texture2D Galdalor;
        #endregion

        #region misc

        /// <summary>
        /// Cue names run from MenuMove0 to MenuMove10. Larger indices are clamped to the last one.
        /// </summary>
        static int MenuMoveSoundCount = 11;
        static int menuSoundIndex = 0;

        bool traceEnabled;

        public Vector3 cameraPosition;
        #endregion

        /// <summary>
        /// True from startup until the LoadColman worker finishes. While it is true, the spinner
        /// turns and is drawn.
        /// </summary>
        public static bool IsLoading = true;

        /// <summary>
        /// Static, so objects and screens can reach it as ScreenManager.colMan. It is null until
        /// LoadGraphicsContent first runs.
        /// </summary>
        public static CollectionManager colMan;
        #endregion

        #region Properties
        public Game Game
        {
            get { return base.Game; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return base.GraphicsDevice; }
        }

        public ContentManager Content
        {
            get { return content; }
        }

        /// <summary>  
        /// A default SpriteBatch shared by all the screens. This saves  
        /// each screen having to bother creating their own local instance.  
        /// </summary>  
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>  
        /// A default font shared by all the screens. This saves  
        /// each screen having to bother loading their own local copy.  
        /// </summary>  
        public static SpriteFont Font
        {
            get { return font; }
        }
        public static SpriteFont FontSmall
        {
            get { return fontSmall; }
        }
        /// <summary>  
        /// If true, the manager prints out a list of all the screens  
        /// each time it is updated. This can be useful for making sure  
        /// everything is being added and removed at the right times.  
        /// </summary>  
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        #endregion

        #region Initialization

        /// <summary>  
        /// Constructs a new screen manager component.  
        /// </summary>  
        public ScreenManager(Game game)
            : base(game)
        {
            content = new ContentManager(game.Services);
            this.game = game;
            graphicsDeviceService = (IGraphicsDeviceService)
                game.Services.GetService(typeof(IGraphicsDeviceService));

                    // Stops construction when no graphics device service is registered.
                    if (graphicsDeviceService == null)
            
                throw new InvalidOperationException("No graphics device service.");
          }




        /// <summary>  
        /// Load your graphics content.  
        /// </summary>  
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);
                font = content.Load<SpriteFont>("Content/menufont");
                fontSmall = content.Load<SpriteFont>("Content/smallfont");
                blankTexture = content.Load<Texture2D>("Content/Img/blank");
                MenuUnderline = content.Load<Texture2D>("Content/Img/MenuUnderline");
                MenuArrow = content.Load<Texture2D>("Content/Img/MenuArrow");
                Galdalor = content.Load<Texture2D>("Content/Img/Galdalor"); 
                colMan = new CollectionManager(Game, GraphicsDevice, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            }

            // Screens already on the stack reload their content with the same flag.
            foreach (GameScreen screen in screens)
            {
                screen.LoadGraphicsContent(loadAllContent);
            }
        }

        /// <summary>  
        /// Unload your graphics content.  
        /// </summary>  
        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                content.Unload();
            }

            foreach (GameScreen screen in screens)
            {
                screen.UnloadGraphicsContent(unloadAllContent);
            }
        }


        #endregion

        #region Update and Draw

        /// <summary>  
        /// Allows each screen to run logic.  
        /// </summary>  
        public override void Update(GameTime gameTime)
        {
            // Input is read before any screen updates, so every screen this frame sees the same
            // state.
            input.Update();
            // Read the keyboard and gamepad.
            // Make a copy of the master screen list, to avoid confusion if  
            // the process of updating one screen adds or removes others.  
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.  
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.  
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Takes the topmost remaining screen, so screens are updated from the top of the
                // stack down.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.  
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only screens transitioning on or active can take focus or cover others. A screen
                // transitioning off passes both to the screen below it.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,  
                    // give it a chance to handle input.  
                    if (!otherScreenHasFocus)
                    {
                        // Example: with the stack [Background, Menu, Popup], where Popup has
                        // IsPopup set, the popup gets the input. Menu and Background then see
                        // otherScreenHasFocus as true and coveredByOtherScreen as false.
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;

                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();

            // Null before the first graphics load. The HUD update and the trial flag then wait
            // until it exists.
            if (colMan != null)
            {
                colMan.PartyHUD.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                colMan.isTrial = Guide.IsTrialMode;
            }

            if (IsLoading)
            {
                // 360 degrees per second, so the icon makes one turn per second.
                loadingRotation += (float)gameTime.ElapsedGameTime.TotalSeconds * 360;
            }
        }

        /// <summary>  
        /// Prints a list of all the screens, for debugging.  
        /// </summary>  
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>  
        /// Tells each screen to draw itself.  
        /// </summary>  
        public override void Draw(GameTime gameTime)
        {
            // Drawn from the bottom up, so the top screen ends up drawn over the others.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }

            // The HUD is drawn over every screen except when a LoadingScreen is on top. Indexing
            // the last screen requires the list to be non-empty.
            if (colMan != null && !(screens[screens.Count-1] is LoadingScreen))
            {
                colMan.PartyHUD.Draw();
            }

            if (IsLoading)
            {
                int size=32;
                // Scales the icon to 32 pixels wide: a 128-pixel-wide texture gives 0.25.
                float scale = 32f / Galdalor.Width;
                Rectangle titleSafeArea = graphicsDeviceService.GraphicsDevice.Viewport.TitleSafeArea;
                // This is where the rotation origin lands, 32 pixels in from the bottom-right
                // corner of the title-safe area.
                Vector2 position = new Vector2(titleSafeArea.Right - size, titleSafeArea.Bottom - size);

                // Both coordinates use Width / 2, which is the centre of a square texture. The
                // icon spins about this point.
                Vector2 Origin = new Vector2(Galdalor.Width / 2, Galdalor.Width / 2);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.Draw(Galdalor, position, null, Color.White,
                     MathHelper.ToRadians(loadingRotation), Origin, scale, SpriteEffects.None, 0f);
                spriteBatch.End();
            }
        }


        #endregion

        #region Public Methods

        /// <summary>  
        /// Adds a new screen to the screen manager.  
        /// </summary>  
        public void AddScreen(GameScreen screen)
        {
            // The manager is set first because a screen's LoadGraphicsContent reads ScreenManager.
            // Without a device, loading waits until the manager's own LoadGraphicsContent walks
            // the list.
            screen.ScreenManager = this;
           
			
			if (graphicsDeviceService != null && graphicsDeviceService.GraphicsDevice != null)
			{
				screen.LoadGraphicsContent(true);
			}

            screens.Add(screen);
            
        }
        /// <summary>
        /// For screens whose content was already loaded through LoadScreen. It adds the screen
        /// without loading again.
        /// </summary>
        public void AddScreenNoLoad(GameScreen screen)
        {
            screen.ScreenManager = this;
            screens.Add(screen);
        }


        /// <summary>
        /// Loads a screen without adding it. GameLoadScreen calls this from a worker thread, so the
        /// slow part stays off the game thread.
        /// </summary>
        public void LoadScreen(GameScreen screen)
        {
            screen.ScreenManager = this;

            if (graphicsDeviceService != null && graphicsDeviceService.GraphicsDevice != null)
            {
                screen.LoadGraphicsContent(true);
            }

        }
        /// <summary>  
        /// Removes a screen from the screen manager. You should normally  
        /// use GameScreen.ExitScreen instead of calling this directly, so  
        /// the screen can gradually transition off rather than just being  
        /// instantly removed.  
        /// </summary>  
        public void RemoveScreen(GameScreen screen)
        {

            // Content is unloaded before removal, while the screen still has its manager.
            if (graphicsDeviceService != null && graphicsDeviceService.GraphicsDevice != null)
            {
                screen.UnloadGraphicsContent(true);
            }


            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>  
        /// Expose an array holding all the screens. We return a copy rather  
        /// than the real master list, because screens should only ever be added  
        /// or removed using the AddScreen and RemoveScreen methods.  
        /// </summary>  
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>  
        /// Helper draws a translucent black fullscreen sprite, used for fading  
        /// screens in and out, and for darkening the background behind popups.  
        /// </summary>  
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            spriteBatch.Begin();

            // An alpha of 0 leaves the frame unchanged, and 255 covers it in solid black.
            spriteBatch.Draw(blankTexture,
 new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (byte)alpha));
            spriteBatch.End();
        }

        /// <summary>
        /// Plays the next move sound effect.
        /// </summary>
        public static void PlayMenuMoveSound(int index)
        {
            if (index < MenuMoveSoundCount)
            {
            }
            else
            {
                index = MenuMoveSoundCount - 1;
            }

            // Example: an index of 14 is clamped to 10 and plays "MenuMove10".
            colMan.audioManager.soundBank.PlayCue("MenuMove" + index);
        }

        #endregion

        #region game loading screen

        public void LoadColmanIntroStuff()
        {
            // Runs on the calling thread, unlike LoadColman.
            colMan.LoadIntroContent(content);
        }

        public void LoadColman()
        {

            // The worker loads through the shared content manager and clears IsLoading only after
            // LoadContent returns. This is what stops the spinner.
            ThreadStart loadingTask = delegate()
            {
                colMan.LoadContent(content);

                IsLoading = false;
            };

            loadingThread = new Thread(loadingTask);
            loadingThread.Start(); 
            
        }


        #endregion

        #region static misc methods
        public static void DrawCentreAligned(string name, Vector2 centre, SpriteFont font, SpriteBatch sb, Color c, Color b)
        {
            Vector2 textSize = font.MeasureString(name);

            // Centres horizontally only, and centre.Y becomes the top of the text. Example: a
            // 120-pixel-wide string centred at (400, 300) starts at (340, 300).
            Vector2 textPos = centre + new Vector2(-(textSize.X) / 2, 0);
            // The shadow is drawn first, in colour b, one pixel down and right. The main text in
            // colour c is then drawn over it.
            sb.DrawString(font, name, textPos + Vector2.One,
                            b,0f,new Vector2(0,0),1f, SpriteEffects.None, 0f);
            sb.DrawString(font, name, textPos, c, 0f,
            new Vector2(0,0),1f, SpriteEffects.None, 0f);

        }

        public static void ExitGame()
        {
            // Only acts while loading is still in progress and a thread has been started.
            if (IsLoading && loadingThread != null)
            {
                loadingThread.Join();    
            }
        }
        #endregion
    }
}
