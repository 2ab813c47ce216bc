/*
 * Clears the screen stack and holds back a caller-supplied load callback until this screen has
 * drawn at least one frame with no other screens. Load tells every current screen to exit, then
 * pushes a new LoadingScreen that carries the callback and the slow-load flag. Draw sets
 * otherScreensAreGone once this screen is active and alone, and the following Update runs the
 * callback and starts this screen's exit. During a slow load, Draw also shows the centred Galdalor
 * texture and a "Loading..." caption, both faded by TransitionAlpha.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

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
    internal class LoadingScreen : GameScreen
    {
        #region Fields

        ContentManager content;

        /// <summary>
        /// Set by the caller of Load. When false, Draw renders nothing of its own, so a quick
        /// return to the menus shows no brief flash of the message.
        /// </summary>
        bool loadingIsSlow;
        /// <summary>
        /// Written by Draw and read by Update. Because of this split, the callback can run only
        /// after a frame has been drawn without the other screens.
        /// </summary>
        bool otherScreensAreGone;

        /// <summary>
        /// Callback that builds the next screen. Update invokes it with this screen as the sender
        /// and EventArgs.Empty.
        /// </summary>
        EventHandler<EventArgs> loadNextScreen;

        #endregion

        #region Initialization


        /// <summary>
        /// The constructor is private: screens should use the static Load method
        /// to add a loading screen to the stack.
        /// </summary>
        private LoadingScreen()
        {
            // A quarter-second fade-in runs at the same time as the exiting screens fade out.
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            ShowsLogo = false;
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        static public void Load(ScreenManager screenManager, EventHandler<EventArgs> loadNextScreen, bool loadingIsSlow)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen();

            loadingScreen.loadingIsSlow = loadingIsSlow;

            loadingScreen.loadNextScreen = loadNextScreen;

            // Added after the exit loop, so this screen is not among those told to exit. AddScreen
            // also loads its graphics content before it joins the stack.
            screenManager.AddScreen(loadingScreen);
      
        }


        #endregion

        #region Update and Draw

        /// <summary
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base update advances the transition state first, so ScreenState is current when
            // Draw checks it for Active.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {                
                // The callback runs before ExitScreen, so any screen it adds is already on the
                // stack while this one starts to fade off.
                loadNextScreen(this, EventArgs.Empty);
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // GetScreens returns a copy of the stack, so a length of 1 means only this loading
                // screen remains.
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

                const string message = "Loading...";

                // Center the text in the viewport.
                Vector2 textSize = ScreenManager.Font.MeasureString(message);
                // Example: on a 1280x720 viewport with a 200x40 caption this gives (540, 340),
                // which the next line moves to (540, 440).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                // Moves the caption 100 pixels below the centre, where the centred texture is
                // drawn.
                textPosition.Y += 100;

                // Both the texture and the caption use this alpha, so they fade in and out with
                // the screen transition.
                Color color = new Color(255, 255, 255,
                                             TransitionAlpha);

                spriteBatch.Begin();
                // Centred with integer division: a 256x256 texture on 1280x720 is drawn at (512,
                // 232).
                spriteBatch.Draw(ScreenManager.Galdalor, new Vector2((viewport.Width - ScreenManager.Galdalor.Width) / 2, (viewport.Height-ScreenManager.Galdalor.Height)/2),color);
                spriteBatch.DrawString(ScreenManager.Font, message, textPosition, color);
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }


        #endregion
    }
}
