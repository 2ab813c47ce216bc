/*
 * First screen of the game. It fades in a fullscreen background with a centred image, then
 * prepares the background and intro screens on a worker thread and exits. Update starts DoLoad
 * once the fade-in is complete, and the guard flag stops a second start. The worker sets IsLoaded
 * after both screens are loaded and added, and Update polls that flag each frame before calling
 * ExitScreen. Draw does not depend on the loading state, so the same picture stays up until this
 * screen leaves.
 */
using System;
using System.Threading;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using DrasaZo;

namespace GameStateManagement
{
    class GameLoadScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created the first time content is loaded and emptied in UnloadGraphicsContent.
        /// </summary>
        ContentManager content;
        Texture2D _back;
        Texture2D _fore;
        /// <summary>
        /// Makes sure DoLoad starts only one worker thread.
        /// </summary>
        bool IsInitialised = false;
        /// <summary>
        /// Set by the worker thread and read by Update on the game thread.
        /// </summary>
        bool IsLoaded = false;

        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public GameLoadScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // When loadAllContent is false, nothing is loaded and both textures keep their
            // previous values.
            if (loadAllContent)
            {
                // An existing manager is reused, so a repeated load goes through the same
                // ContentManager.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services);

                _back = content.Load<Texture2D>("Content\\Img\\DictionaryBack");
                _fore = content.Load<Texture2D>("Content\\Img\\DictionaryTerm"); 
            }
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
                content.Unload();
        }


        #endregion

        #region Update and Draw


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passes false instead of coveredByOtherScreen, so the base update never treats this
            // screen as covered, even after the intro screens are added on top of it.
            base.Update(gameTime, otherScreenHasFocus, false);

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A TransitionAlpha of 255 means the fade-in has finished, so the slow work starts
            // only once the screen is fully shown.
            if (IsActive && TransitionAlpha == 255 && !IsInitialised)
            {
                DoLoad();
                IsInitialised = true;
            }
            
          // Checked every frame. Once the worker has finished, this screen begins exiting behind
          // the screens that the worker added.
          if (IsLoaded)
          {
              ExitScreen();
          }
        }
        
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // The images below are drawn with the transition alpha over this black overlay, so
            // they fade in and out with the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha);
            byte fade = TransitionAlpha;

            float seconds = (float)gameTime.TotalGameTime.TotalSeconds;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            spriteBatch.Draw(_back, fullscreen,
                             new Color(255, 255, 255, fade));
            Vector2 location = new Vector2((viewport.Width - _fore.Width) / 2, (viewport.Height - _fore.Height) / 2);
            spriteBatch.Draw(_fore, location,
                             new Color(255, 255, 255, fade));
            spriteBatch.End();
            
            base.Draw(gameTime);
            
        }

        /// <summary>
        /// Left empty, so all input is ignored while this screen is up.
        /// </summary>
        public override void HandleInput(InputState input)
        {
        }

        public void DoLoad()
        {
            // LoadScreen loads each screen's graphics without adding it, and AddScreenNoLoad then
            // adds it without loading. As a result, neither screen is on the stack before its
            // content is ready. The background screen is added first, so the intro screen ends up
            // on top.
            ThreadStart loadingTask = delegate()
            {
                BackgroundScreen back = new BackgroundScreen();
                IntroScreen intro = new IntroScreen();
                ScreenManager.LoadScreen(back);
                ScreenManager.LoadScreen(intro);
                ScreenManager.AddScreenNoLoad(back);
                ScreenManager.AddScreenNoLoad(intro);

                // Set last, only after both screens are on the stack.
                IsLoaded = true;
            };

            Thread loadingThread = new Thread(loadingTask);
            // The thread is not joined. Update notices completion through IsLoaded.
            loadingThread.Start(); 
            
        }

        #endregion
    }

}
