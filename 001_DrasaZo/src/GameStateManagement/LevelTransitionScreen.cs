/*
 * Shows the score of each plugged-in, in-game player between levels, fading in over 1.5 seconds
 * and out over 0.5. Space or the Start button advances the level and closes the screen, while
 * Escape or Back closes it without advancing. Drawing uses one sprite batch begun with alpha
 * blending, and the transition alpha becomes the alpha of the draw colour.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using DrasaZo;
using Microsoft.Xna.Framework.Graphics;
namespace GameStateManagement
{
    class LevelTransitionScreen : GameScreen
    {
        ContentManager content;

        private PlayerDisplay playersDisplay;

        public LevelTransitionScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            playersDisplay = new PlayerDisplay();
        }

        #region LoadContent
        /// <summary>
        /// Responsible for loading any content specific to this screen
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // The content manager is created only once, so reloading graphics reuses it.
            if (content == null)
                content = new ContentManager(this.ScreenManager.Game.Services);

            playersDisplay.LoadContent(content, this.ScreenManager.GraphicsDevice);
        }
        #endregion

        /// <summary>
        /// Unloads graphics content for this screen
        /// </summary>
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
                content.Unload();
        }


        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
            {
                ExitScreen();
            }

            if (input.StartGame)
            {
                ScreenManager.colMan.AdvanceLevel();
                ExitScreen();
            }


            // Called every frame, whatever the checks above found.
            playersDisplay.GetXboxStates();
        }


        public override void Draw(GameTime gameTime)
        {
            byte fade = TransitionAlpha;
            Color color = new Color(255, 255, 255, fade);

            this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            playersDisplay.DrawPlayerPositions(this.ScreenManager.SpriteBatch,color,GameStateManagement.ScreenManager.colMan);
        

            // Assumes players.objects holds PlayerObject instances at indices 0 to 3 and that
            // positions has at least four entries.
            for (int i = 0; i <4;i++)
            {
                
                    PlayerObject p = ((PlayerObject)(GameStateManagement.ScreenManager.colMan.players.objects[i]));
                    playersDisplay.positions[i].fighterNumber = p.fighterNumber;
                
            }

            foreach (PlayerPosition pp in playersDisplay.positions)
            {
                if (pp.pluggedIn)
                {
                    PlayerObject p = ((PlayerObject)(GameStateManagement.ScreenManager.colMan.players.objects[pp.playerObjectIndex]));
                    if (p.inGame)
                    {
                        Rectangle r = pp.viewPort;
                        Vector2 outer = new Vector2(r.Width, 0);
                        Vector2 topLeft = new Vector2(r.Left, r.Top + r.Height * 0.9f);
                        Vector2 halfSize = ScreenManager.Font.MeasureString(p.score.ToString());
                        // MeasureString returns the full text size. Halving the spare width
                        // centres the score horizontally, and the negative half height centres it
                        // vertically on the line at 90% of the viewport height. A 640x360 viewport
                        // at the origin with 40x20 text draws at (300, 314).
                        Vector2 drawHere = (outer - halfSize) / 2 + topLeft;

                        this.ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, p.score.ToString(), drawHere, color, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                    }
                }
                
            }

            this.ScreenManager.SpriteBatch.End();


        }
        #endregion



    }
}
