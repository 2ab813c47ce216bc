/*
 * Shows a pop-up over a star background in which four TextDropIn pieces animate in, with a sound
 * cue played once when the screen first becomes active. Once animationTimer passes 1.0, a start,
 * pause or select press sets the WinnerTakesItAll option and moves on. A Party series goes to
 * ModeMenuScreen; any other series selects the next level and starts the race. The screen then
 * exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DrasaZo;

namespace GameStateManagement
{
    class WinnerTakesItAllScreen : GameScreen
    {

        ContentManager content;

        /// <summary>
        /// Each piece is built from a content key, a screen offset, a unit axis vector and a time
        /// value, and it loads, updates and draws in step with this screen.
        /// </summary>
        TextDropIn[] text = { new TextDropIn("WTA0", new Vector2(-362, -351.0f), new Vector2(0.0f, 1.0f), 0.25f), new TextDropIn("WTA1", new Vector2(-254.0f, -114.0f), new Vector2(0, -1), 0.75f), new TextDropIn("WTA2", new Vector2(-231f, 114f), new Vector2(1, 0), 0.75f), new TextDropIn("WTA3", new Vector2(0, 114), new Vector2(-1, 0), 1.5f) };

        /// <summary>
        /// Stops the cue from being played again on every active frame.
        /// </summary>
        bool introPlayed = false;

        public WinnerTakesItAllScreen()
        {
            this.BackMode = BackgroundMode.Stars;
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.IsPopup = true;
            this.ShowsLogo = false;
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // Created on first load only, so later loads reuse the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            for (int i = 0; i < text.Length; i++)
            {
                text[i].LoadContent(content);
            }

        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content is released only on a full unload.
            if (unloadAllContent)
                content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The text animates only while the screen is active, so it holds still when covered.
            if (IsActive)
            {
                if (!introPlayed)
                {
                    ScreenManager.colMan.audioManager.soundBank.PlayCue("WinnerTakesItAll");
                    this.introPlayed = true;
                }

                float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                for (int i = 0; i < text.Length; i++)
                {
                    text[i].Update(deltaTime);
                }
            }

        }


        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Input is ignored until animationTimer exceeds 1.0, so a press that arrives right
            // after opening cannot skip the screen.
            if (this.animationTimer > 1.0f && (input.StartGame || input.PauseGame || input.MenuSelect))
            {
                ScreenManager.colMan.options.WinnerTakesItAll = true;
                if (ScreenManager.colMan.options.Series == DrasaZo.GameSeries.Party)
                {
                    this.ScreenManager.AddScreen(new ModeMenuScreen());
                }
                else
                {
                    // The next level has to be chosen before StartRace builds the race screen.
                    ScreenManager.colMan.options.SelectNextLevel();
                    this.ScreenManager.AddScreen(ScreenManager.colMan.options.StartRace());
                }
                this.ExitScreen();
            }
        }


        public override void Draw(GameTime gameTime)
        {
            // Only the depth buffer is cleared, so the color already on screen stays behind the
            // text.
            this.ScreenManager.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1, 0);
            GameplayScreen.SetDeviceRenderState(ScreenManager.colMan.device);

            byte alpha = TransitionAlpha;
            // TransitionAlpha goes into the tint, so under alpha blending the text fades with the
            // screen transition.
            Color col = new Color(255, 255, 255, alpha);
            this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            for (int i = 0; i < text.Length; i++)
            {
                text[i].Draw(ScreenManager.SpriteBatch, col);
            }
            this.ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }


    }
}
