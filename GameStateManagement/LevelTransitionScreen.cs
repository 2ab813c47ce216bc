/*
 * Shows the results table after a race. The constructor snapshots the in-game players ordered by
 * lapPosition and records the highest colour total. Update steps through Intro, ColourCount,
 * Penalties when enabled, and Awards on timers, while rows ease down toward their resting heights.
 * HandleInput lets a select or start press jump one step ahead; from Awards it marks every player
 * complete and pushes the next screen. Draw paints player heads through a masked sprite shader,
 * then text columns that appear as the step advances.
 */
using System;
using System.Linq;
using DrasaZo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace GameStateManagement
{
    partial class LevelTransitionScreen : GameScreen
    {
        /// <summary>
        /// The declaration order matters because Draw compares step with &gt; to reveal columns one
        /// stage at a time.
        /// </summary>
        public enum DisplayStep { Intro, ColourCount, Penalties, Awards };
        DisplayStep step = DisplayStep.Intro;

        ContentManager content;

        /// <summary>
        /// Seconds since the last timed step change; input skips and the move from Penalties to
        /// Awards leave it as it is.
        /// </summary>
        float tickCount = 0;
        /// <summary>
        /// Drives the colour counter, which goes up by one each time this passes 0.1 seconds.
        /// </summary>
        float colourTickCount = 0;

        PlayerObject[] players;
        Matrix viewProj;

        Texture2D colourDotTex;
        Viewport vp;

        /// <summary>
        /// Indexed by lapPosition, so lapPosition must be 0 to 8, with 8 shown as DNF.
        /// </summary>
        public static string[] positions = { "1st","2nd","3rd","4th","5th","6th","7th","8th","DNF"};

        /// <summary>
        /// The number counted up so far; each row shows the smaller of its own total and this
        /// value.
        /// </summary>
        int colourCount = 0;

        int top;
        int lineHeight = 60;
        /// <summary>
        /// Row 0 holds each player's resting y and row 1 their current animated y; the index is the
        /// player's place in the ordered array.
        /// </summary>
        float[,] lines = new float[2, PlayerCollection.MaxPlayers];

        bool resultsToggle = true;

        /// <summary>
        /// When it is zero, counting ends on the first 0.1-second tick.
        /// </summary>
        int maxColours = 0;

        public LevelTransitionScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // InGamePlayers must hold at least one player, because Max over an empty int sequence
            // throws InvalidOperationException.
            players = ScreenManager.colMan.players.InGamePlayers.OrderBy(p => p.lapPosition).ToArray();

            maxColours = ScreenManager.colMan.players.InGamePlayers.Max(p => p.stats.totalColours);

            ShowsLogo = false;
            BackMode = BackgroundMode.Checker;

            //remind players who have contollers that they could have used them
            ScreenManager.colMan.PartyHUD.RemindPlayerWithControl();
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            //make lighting dim
            ScreenManager.colMan.worldLightPostion = new Vector4(0, -10, 10, 1);

            colourDotTex = content.Load<Texture2D>("Content/Img/PlayerColour");
            vp = ScreenManager.colMan.device.Viewport;
            // This replaces the 60 from the field initializer. top centres the block of rows, so a
            // 720-pixel viewport with 8 rows gives (720 - 560) / 2 = 80.
            lineHeight = 70;
            top = (vp.Height - lineHeight * PlayerCollection.MaxPlayers) / 2;

            for (int i = 0; i < PlayerCollection.MaxPlayers; i++)
            {
                lines[0, i] = top + i * lineHeight;
                // Every row starts 400 pixels above the stacked origin and keeps its spacing, then
                // slides down to its row 0 height.
                lines[1, i] = -400 + i * lineHeight;
            }

            ScreenManager.colMan.audioManager.StartMenuMusic();
        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent) content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

                tickCount += dt;

                switch (step)
                {
                    case DisplayStep.Intro:
                        // The intro holds for 3 seconds before counting starts.
                        if (tickCount > 3)
                        {
                            step = DisplayStep.ColourCount;

                            Cue cue = ScreenManager.colMan.audioManager.soundBank.GetCue("ColourCount");
                            cue.SetVariable("Pitch", 0.5f);
                            cue.Play();

                            tickCount = 0;
                        }
                        break;

                    case DisplayStep.ColourCount:
                        colourTickCount += dt;
                        // One colour is added per 0.1 seconds, so a maxColours of 20 takes about 2
                        // seconds.
                        if (colourTickCount > 0.1f)
                        {
                            colourTickCount = 0;
                            colourCount++;
                            // The tick cue only plays below the maximum, and its pitch rises with
                            // progress, for example 5 of 20 gives 0.25.
                            if (colourCount < maxColours)
                            {
                                Cue cue = ScreenManager.colMan.audioManager.soundBank.GetCue("ColourCount");
                                cue.SetVariable("Pitch", (float)colourCount / (float)maxColours);
                                cue.Play();
                            }

                            // The extra tickCount test keeps this step on screen for at least a
                            // second even when maxColours is small; it is checked only on a
                            // 0.1-second tick.
                            if (colourCount >= maxColours && tickCount > 1)
                            {
                                if (ScreenManager.colMan.options.PenaltiesEnabled)
                                {
                                    step = DisplayStep.Penalties;
                                    ScreenManager.colMan.audioManager.soundBank.PlayCue("Penalty");
                                }
                                else
                                {
                                    step = DisplayStep.Awards; 
                                    ScreenManager.colMan.audioManager.soundBank.PlayCue("PickupCoin");
                                }

                                tickCount = 0;
                            }

                        }
                        break;

                    case DisplayStep.Penalties:
                        // Penalties stay for one second; Awards then waits for input because its
                        // case does nothing.
                        if (tickCount > 1)
                        {
                            step = DisplayStep.Awards;
                            ScreenManager.colMan.audioManager.soundBank.PlayCue("PickupCoin");
                        }
                        break;

                    case DisplayStep.Awards:
                        break;
                }

                // Rows move only once the screen has fully transitioned on. Each frame a row
                // closes dt times 0.5 times (3 + i) of its gap, so row 0 closes 2.5 percent per
                // frame at 60 frames per second and lower rows settle sooner.
                if (TransitionPosition == 0)
                {                  
                    for (int i = 0; i < PlayerCollection.MaxPlayers; i++)
                        lines[1, i] -= (lines[1, i] - lines[0, i]) * dt * 0.5f * (3 + i);
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
            {
                ScreenManager.AddScreen(new PauseMenuScreen());
            }

            // Jumps one step ahead with no cues. Leaving ColourCount this way sets colourCount to
            // maxColours, so full totals appear at once.
            if (input.StartGame || input.MenuSelect)
            {
                switch (step)
                {
                    case DisplayStep.Intro:
                        // tickCount keeps its intro value here, which can already satisfy the
                        // later one-second test.
                        step = DisplayStep.ColourCount;
                        break;
                    case DisplayStep.ColourCount:
                        if (ScreenManager.colMan.options.PenaltiesEnabled)
                        {
                            step = DisplayStep.Penalties;
                        }
                        else
                        {
                            step = DisplayStep.Awards;
                        }
                        colourCount = maxColours;
                        break;
                    case DisplayStep.Penalties:
                        step = DisplayStep.Awards;
                        break;
                    case DisplayStep.Awards:
                        //back to team selection, ready for next race.
                        foreach (PlayerObject p in ScreenManager.colMan.players.InGamePlayers)
                        {
                            // Every in-game player is marked Complete before the next screen is
                            // chosen.
                            p.state = GameState.Complete;
                        }

                        // WinnerTakesItAll leads to the party finish screen; otherwise the
                        // race-complete screen follows.
                        if (ScreenManager.colMan.options.WinnerTakesItAll)
                        {
                            ScreenManager.AddScreen(new PartyFinishScreen());
                        }
                        else
                        {
                            ScreenManager.AddScreen(new RaceCompleteScreen());

                        }
                        ExitScreen();
                        break;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Only the depth buffer is cleared; colour from earlier drawing stays.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1, 0);

            GameplayScreen.SetDeviceRenderState(ScreenManager.colMan.device);

            int i = 0;
            // One alpha, taken from the transition, fades heads, dots and text together.
            byte alpha = TransitionAlpha;

            Color posColour = new Color((byte)255, (byte)255, (byte)255, alpha);

            // Immediate mode sends each sprite as it is drawn, so the masked shader pass begun
            // below applies to these head draws; SaveStateMode.None means device state is not
            // restored after the batch.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            // The shader is given the viewport size before it begins.
            ScreenManager.colMan.MaskedSpriteShader.Parameters["ViewportSize"].SetValue(
                new Vector2(ScreenManager.colMan.device.Viewport.Width, ScreenManager.colMan.device.Viewport.Height));

            ScreenManager.colMan.MaskedSpriteShader.Begin();

            ScreenManager.colMan.MaskedSpriteShader.CurrentTechnique.Passes[0].Begin();

            i = 0;
            foreach (PlayerObject p in players)
            {
                Color c = new Color(p.Colour.R, p.Colour.G, p.Colour.B, alpha);

                // An 80-pixel head sits 405 pixels left of centre and 30 pixels above its row
                // line.
                Rectangle r = new Rectangle()
                {
                    X = (vp.Width / 2) - 405,
                    Y = (int)lines[1, i] - 30,
                    Height = 80,
                    Width = 80
                };

                ScreenManager.SpriteBatch.Draw(ScreenManager.colMan.players.splashTexs[p.headIndex], r, c);

                // The colour dot appears once counting has started.
                if (step > DisplayStep.Intro)
                {
                    ScreenManager.SpriteBatch.Draw(colourDotTex, new Vector2((vp.Width / 2) - 5, lines[1, i] + 5), c);
                }

                i++;

            }
            ScreenManager.SpriteBatch.End();

            // The pass and effect are closed in reverse order of opening, after this batch ends.
            ScreenManager.colMan.MaskedSpriteShader.CurrentTechnique.Passes[0].End();
            ScreenManager.colMan.MaskedSpriteShader.End();

            // A second batch without the shader draws the text columns.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // Columns are offsets from the screen centre; for a 1280-pixel width, centre is 640
            // and the position column sits at x 190.
            int centre = vp.Width / 2;
            int posx = centre - 450;
            int posx2 = centre - 330;

            int pointsx = centre - 80;
            int pointsx2 = centre;

            int coloursx = centre + 40;
            int penaltiesx2 = centre + 90;
            int penaltiesx3 = centre + 120;

            int awardsx = centre + 190;
            int awardsx2 = centre + 220;
            int awardsx3 = centre + 305;

            // Headers ride 30 pixels above the animated first row, so they slide in with it.
            int posy = (int)lines[1, 0] - 30;

            DrawCentreAligned("Position", new Vector2(posx + 20, posy), 0, posColour, ShadowColour);
            DrawCentreAligned("Player", new Vector2(posx2+30, posy), 0, posColour, ShadowColour);
            DrawCentreAligned("Points", new Vector2(pointsx+20, posy), 0, posColour, ShadowColour);
            DrawCentreAligned("Colors", new Vector2(coloursx-7, posy), 0, posColour, ShadowColour);
            DrawCentreAligned("Penalties", new Vector2(penaltiesx3 + 20, posy), 0, posColour, ShadowColour);
            DrawCentreAligned("Awards", new Vector2(awardsx3, posy), 0, posColour, ShadowColour);

            i = 0;
            foreach (PlayerObject p in players)
            {
                //lap position
                Vector2 pos = new Vector2(posx, (int)lines[1,i]);
                // The shadow is drawn first at ShadowOffset, so the main text lands on top of it.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, positions[p.lapPosition], pos + ScreenManager.ShadowOffset, ShadowColour);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, positions[p.lapPosition], pos,posColour);

                //name
                pos = new Vector2(posx2, (int)lines[1,i]);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, p.Name, pos + ScreenManager.ShadowOffset, ShadowColour);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, p.Name, pos,posColour);

                //points
                if (p.stats.racePoints > 0)
                {
                    // Shown only for positive points, for example 3 becomes "(+3)".
                    string score = "(+" + p.stats.racePoints + ")";
                    pos = new Vector2(pointsx, (int)lines[1, i]);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, score, pos + ScreenManager.ShadowOffset, ShadowColour);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, score, pos, posColour);
                }

                // step > ColourCount - 1 means step is ColourCount or later. With a total of 12
                // and colourCount 7 the cell reads 7, and from colourCount 12 onward it reads 12.
                if (step > DisplayStep.ColourCount-1)
                {
                    //colours
                    string cellText = (p.stats.totalColours <= colourCount) ? p.stats.totalColours.ToString() : colourCount.ToString();
                    pos = new Vector2(coloursx, (int)lines[1, i]);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos + ScreenManager.ShadowOffset, ShadowColour);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos, posColour);

                    if (step > DisplayStep.Penalties-1)
                    {
                        //penalties
                        if (ScreenManager.colMan.options.PenaltiesEnabled && p.stats.racePenaltyCount > 0)
                        {
                            // A 40-pixel penalty icon and a " x n" count appear only when
                            // penalties are enabled and the count is above zero.
                            pos = new Vector2(penaltiesx2, (int)lines[1, i]);
                            Rectangle r = new Rectangle((int)pos.X, (int)pos.Y, 40, 40);
                            ScreenManager.SpriteBatch.Draw(ScreenManager.colMan.PartyHUD.penaltyTex, r, posColour);

                            //total
                            cellText = " x " + p.stats.racePenaltyCount;
                            pos = new Vector2(penaltiesx3, (int)lines[1, i]);                     
                            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos + ScreenManager.ShadowOffset, ShadowColour);
                            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos, posColour);
                        }

                        // Awards need awardTotal above zero; the coin and count also need
                        // ShopEnabled, while the description shows either way.
                        if (step > DisplayStep.Awards - 1)
                        {
                            if (p.stats.awardTotal > 0)
                            {
                                //award total
                                if (ScreenManager.colMan.options.ShopEnabled)
                                {
                                    pos = new Vector2(awardsx, (int)lines[1, i]);
                                    ScreenManager.SpriteBatch.Draw(ScreenManager.colMan.scores.coin, pos, posColour);


                                    //award count
                                    cellText = " x " + p.stats.awardTotal;
                                    pos = new Vector2(awardsx2, (int)lines[1, i]);
                                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos + ScreenManager.ShadowOffset, ShadowColour);
                                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos, posColour);
                                }

                                //award description
                                cellText = p.stats.awardString.TrimEnd(',');
                                // Trailing commas are trimmed, so "Fastest," is drawn as
                                // "Fastest".
                                pos = new Vector2(awardsx3, (int)lines[1, i]);
                                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos + ScreenManager.ShadowOffset, ShadowColour);
                                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, cellText, pos, posColour);
                            }
                        }
                    }                   
                }
                i++;
            }

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Centres the text on centre.X using FontSmall's measured width, shifts it down by
        /// heightOffset and draws a one-pixel shadow first. For example, a width of 60 at x 200
        /// starts at 170.
        /// </summary>
        private void DrawCentreAligned(string name, Vector2 centre, int heightOffset, Color c, Color b)
        {
            Vector2 scoreSize = ScreenManager.FontSmall.MeasureString(name);
            Vector2 pos = centre + new Vector2(-scoreSize.X / 2, heightOffset);
            ScreenManager.SpriteBatch.DrawString(ScreenManager.FontSmall, name, pos + new Vector2(1,1), b, 0, new Vector2(0,0), 1, SpriteEffects.None, 0);
            ScreenManager.SpriteBatch.DrawString(ScreenManager.FontSmall, name, pos, c, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
        }
    }
}
