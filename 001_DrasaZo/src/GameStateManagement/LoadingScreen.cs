/*
 * Implements the loading screen described below as a handshake between Draw and Update. Draw sets
 * otherScreensAreGone once this screen is fully active and alone, and the next Update removes the
 * screen and fires the stored callback. Load is the only way to create one, so the callback and
 * the slow-loading flag are always set before the screen is added.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GameStateManagement
{
	/// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// When true, Draw shows a centred Loading... message; otherwise the screen draws nothing.
        /// </summary>
        bool loadingIsSlow;
        bool otherScreensAreGone;

        /// <summary>
        /// Callback supplied to Load that adds the next screen. It runs on the first Update after
        /// Draw sets the flag.
        /// </summary>
        EventHandler<EventArgs> loadNextScreen;

        #endregion

        #region Initialization


        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, 
            EventHandler<EventArgs> loadNextScreen, bool loadingIsSlow)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen();

            // These fields are set before AddScreen, so the first Update and Draw already see
            // them.
            loadingScreen.loadingIsSlow = loadingIsSlow;
            loadingScreen.loadNextScreen = loadNextScreen;

            screenManager.AddScreen(loadingScreen);
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                // Runs only after Draw has set the flag, which needs one frame drawn with this
                // screen alone. The screen removes itself, then the callback adds its successor.
                ScreenManager.RemoveScreen(this);
                loadNextScreen.Invoke(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == GameStateManagement.ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menu transitions are too
            // quick to bother with.
            if (loadingIsSlow)
            {
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = ScreenManager.Font.MeasureString("Loading...");
                // Centres the text: an 800 by 600 viewport and a 120 by 30 measurement give (340,
                // 285).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                // TransitionAlpha lets the message fade in over the 0.5 second transition.
                Color color = new Color(255, 255, 255, TransitionAlpha);

                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "Loading...", textPosition, color);
                ScreenManager.SpriteBatch.End();
            }
        }


        #endregion
    }
}
