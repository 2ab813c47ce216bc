/*
 * Credits screen that shows fourteen pictures in turn, one every six seconds, while the credit
 * text scrolls up over them. It leaves on its own after the last picture, or on a button press
 * once the first second has passed. The first picture loads in LoadGraphicsContent and the rest
 * load on a background thread, which counts its progress in the shared _loadedSteps. Update moves
 * to the next picture only once that count has passed the current index. Each splash fetches its
 * texture through a lambda that reads texs[timeIndex], so the picture shown always follows
 * timeIndex.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using DrasaZo;
using System.Threading;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The credits screen scrolls the credits over a series of pictures.
    /// </summary>
    public class CreditsScreen : GameScreen
    {
        #region Initialization

        /// <summary>
        /// One splash, one time slot and one texture per index; the textures are loaded from
        /// Content/Credits/0 to 13.
        /// </summary>
        const int splashCount = 14;

        ContentManager content;

        /// <summary>
        /// Number of credit textures that have finished loading; the loader thread writes it and
        /// Update reads it.
        /// </summary>
        private static int _loadedSteps = 0;

        private Thread loadingThread;

        private static string[] CreditLines;

        /// <summary>
        /// Constructor fills in the splashes and the credit lines.
        /// </summary>
        public CreditsScreen()
        {

            BackMode = BackgroundMode.Streak;

            this.TransitionOnTime = TimeSpan.FromSeconds(0.25);
            this.TransitionOffTime = TimeSpan.FromSeconds(.5);

            //system stuff
            ShowsLogo = false;

            //Populate splashes



            splashes = new IEnumerable <Splash>[splashCount];

            // Each picture gets six seconds, so the switches fall at 6, 12, ... 84 seconds; moving
            // past index 13 makes Update leave the screen.
            float baseDelay = 6;

            times = new float[splashCount];

            for (int x = 0; x < times.Length; x++)
            {
                times[x] = baseDelay + x * baseDelay;
            }


            int startX = 300; int endX = 600;
           

            for (int x = 0; x < splashCount; x++)
            {
                // Each array holds a single splash. Its texture comes from the lambda and is not
                // stored, so whichever splash is drawn shows texs[timeIndex].
                splashes[x] = new Splash[] { new Splash(false, baseDelay, new Vector2(startX, -endX), new Vector2(startX, endX), Vector2.One, Vector2.One, 0, 0, Color.White
            , () => { return texs[timeIndex]; }, 
            ""
             ) };
            }


            // One entry per line of text; the runs of empty lines in CreditText become vertical
            // gaps between sections as the text scrolls.
            CreditLines = CreditText.Split('\n');
        }


        float[] times;
        int timeIndex = 0;

        /// <summary>
        /// Seconds active: GameScreen's timer, restarted on the first active Update.
        /// </summary>
        float elapsedTime { get { return animationTimer; } set { animationTimer = value; } }

        /// <summary>
        /// Counts down by elapsed seconds in Update and stops at zero.
        /// </summary>
        float flashDelta = 0;

        IEnumerable<Splash>[] splashes;

        /// <summary>
        /// Set on the first active Update, which zeroes elapsedTime and timeIndex so the timings
        /// and the scroll start when the screen first becomes active.
        /// </summary>
        bool introPlayed;

        Texture2D[] texs = new Texture2D[splashCount]; 

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            // The first picture loads on this thread, so index 0 has a texture before the loader
            // starts.
            texs[0] = content.Load<Texture2D>("Content/Credits/0");

            _loadedSteps = 1;


            // Create the thread object. This does not start the thread.
            ThreadStart ts = new ThreadStart(() => {
                // Loads pictures 1 to 13 in order and bumps the count after each one, so
                // _loadedSteps equals the number of leading textures available.
                for (int x = 1; x < texs.Length; x++) { texs[x] = content.Load<Texture2D>("Content/Credits/" + x); _loadedSteps++; }
            
            });

            loadingThread = new Thread(ts);

            loadingThread.Start();


        }


        /// <summary>
        /// Unload graphics content used by the screen.
        /// </summary>
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content is unloaded only when all content is being released.
            if (unloadAllContent)
                content.Unload();
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Advances through the splashes once their time has come and the
        /// next picture has been loaded, and leaves the screen after the last one.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (IsActive)
            {
                if (!introPlayed)
                {
                    elapsedTime = 0;
                    timeIndex = 0;
                    introPlayed = true;
                }

                // Advances at most one picture per frame, and only when that picture's time is due
                // and the next picture has loaded, so a slow load keeps the current picture on
                // screen past its slot. Example: at 13 seconds, with timeIndex 1 and three textures
                // loaded, 13 >= 12 and 3 > 2, so timeIndex becomes 2.
                if (timeIndex < times.Length && elapsedTime >= times[timeIndex] && _loadedSteps > Math.Min(timeIndex + 1, times.Length - 1)) { timeIndex++; }

                if (timeIndex < splashes.Length)
                {
                    foreach (Splash splash in splashes[timeIndex]) { splash.Update(deltaTime); }
                }
                else
                {
                    // Going past the last picture ends the screen.
                    Continue();
                }

                
            }

            flashDelta -= deltaTime;
            if (flashDelta < 0) { flashDelta = 0; }
        }


        #endregion

        #region Input

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Input within the first second after the screen starts is ignored.
            if (elapsedTime > 1 && (input.StartGame || input.PauseGame || input.MenuSelect || input.MenuCancel))
            {
                Continue();
            }
        }

        private void Continue()
        {
            // The loader is waited for before the screen exits, so no loading goes on while the
            // screen is leaving.
            if (loadingThread != null)
            {
                loadingThread.Join();
            }

            ExitScreen();
        }


        void LoadMainMenuScreen(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Draws the current splash and the scrolling credits.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            byte newAlpha = TransitionAlpha;
            // The text colour, white with the transition alpha; blackFaded is the shadow.
            Color textColour = new Color(255, 255, 255, newAlpha);

            Viewport vp = ScreenManager.colMan.device.Viewport;

            Vector2 center = new Vector2(vp.Width / 2, vp.Height / 2);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            if (timeIndex < splashes.Length)
            {
                foreach (Splash splash in splashes[timeIndex])
                {

                    Effect e;

                    if (splash.IsMasked)
                    {

                        // Masked splashes are drawn through the shared masked-sprite shader, which
                        // receives the viewport size in pixels.
                        e = ScreenManager.colMan.MaskedSpriteShader;

                        Viewport viewport = ScreenManager.colMan.device.Viewport;

                        Vector2 ViewportSize = new Vector2(viewport.Width, viewport.Height);

                        e.Parameters["ViewportSize"].SetValue(ViewportSize);


                        // Immediate mode draws each sprite at once, inside the shader pass begun
                        // below, so the shader is applied to them; SaveStateMode.None leaves
                        // device state as the batch left it.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

                        e.Begin();

                        e.CurrentTechnique.Passes[0].Begin();


                        spriteBatch.Draw(splash.Tex, center + splash.Pos, null,
                                    new Color(splash.Colour, newAlpha), splash.Rot,
                                    splash.Origin, splash.Scale, SpriteEffects.None, 0);


                        spriteBatch.End();

                        e.CurrentTechnique.Passes[0].End();

                        e.End();


                    }
                    else
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                        
                        spriteBatch.Draw(splash.Tex, center + splash.Pos, null,
                                        new Color(splash.Colour, newAlpha), splash.Rot,
                                        splash.Origin, splash.Scale, SpriteEffects.None, 0);


                        spriteBatch.End();
                    }
                    
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

                    Color blackFaded = new Color(Color.Black, newAlpha);

                    // The caption is drawn twice, first as a faded black copy offset by 2 pixels
                    // and then as the light copy, which gives a drop shadow.
                    spriteBatch.DrawString(ScreenManager.Font, splash.Text, new Vector2(202, 602), blackFaded);
                    spriteBatch.DrawString(ScreenManager.Font, splash.Text, new Vector2(200, 600), textColour);

                    //draw credit lines

                    Vector2 slidingOrigin = new Vector2(center.X, vp.Height - elapsedTime * 50);

                    // The block starts at the bottom edge and rises 50 pixels per second, with
                    // each line one FontSmall line below the one before. Example: on a 720-high
                    // viewport after 10 seconds, the first line is at y 220.
                    for (int x = 0; x < CreditLines.Length; x++)
                    {
                        ScreenManager.DrawCentreAligned(CreditLines[x], new Vector2(slidingOrigin.X, slidingOrigin.Y + ScreenManager.FontSmall.LineSpacing * x), ScreenManager.FontSmall, spriteBatch, textColour, blackFaded);
                    }


                    spriteBatch.End();
                }
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);


            spriteBatch.End();

            base.Draw(gameTime);
        }



        private Texture2D CurrentTexture()
        {

            return texs[timeIndex];
        }




        /// <summary>
        /// The long runs of empty lines between sections push each section further down the scroll,
        /// so the sections appear one after another.
        /// </summary>
        static string CreditText =
            "Credits\r\n-------\r\n\r\nDesign, programming, graphics, sound, weirdness\r\n\r\nAlex Brennan" +
            "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
            "Life coaching, support and play-testing\r\n\r\nSam & Jo Brennan" +
            "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
            "Additional sounds and music\r\n            \r\nChris Dalton" +
            "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
            "Additional Other Sound\r\n\r\nSome guy named Dana I lost contact with" +
            "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
            "Special thanks\r\n\r\nMy family and friends" +
            "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
            "Additional thanks\r\n\r\nTafel Lager";


     }

   #endregion
}
