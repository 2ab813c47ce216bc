/*
 * Shows the party results between races and decides where play goes next. While the screen is
 * active, Update animates the wheels and the results table; when it is not active, it stops
 * vibration on the controlling player's pad. On start or select, HandleInput moves the game to
 * player select and opens one of three screens: the winner screen when the series is over and the
 * leader is more than two points ahead, the mode menu for a party series, or otherwise a loading
 * screen that starts the next race. Draw fades the title and table with the screen transition.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using DrasaZo;

using GameStateManagement;

namespace GameStateManagement
{
    class PartyScreen : GameScreen
    {
        ContentManager content;

        public PartyScreen()
            : base()
        {
            BackMode = BackgroundMode.Galdalors;

			TransitionOnTime = TimeSpan.FromSeconds(1.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // A bit nasty but these two lines set the party menu to operate whether there is a ghost player or not;
            ShowsLogo = false;
            // Falling back to the first in-party player means later reads of PlayerWithControl,
            // such as the vibration stop in Update, have a player to use.
            if (ScreenManager.colMan.options.PlayerWithControl == null)
            {
                ScreenManager.colMan.options.PlayerWithControl = ScreenManager.colMan.players.InPartyPlayers[0];
            }
		}

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // Created once and reused on later loads.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);
        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content is released only on a full unload, and the manager itself is kept.
            if (unloadAllContent)
                content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                CollectionManager colMan = ScreenManager.colMan;
                float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                colMan.wheels.Update(deltaTime);
                colMan.resultsTable.Update(deltaTime);
            }
            else
            {
                // Only a party series with an Xbox-type controlling player has its vibration
                // cleared here.
                if (ScreenManager.colMan.options.Series == GameSeries.Party)
                {
                    if (ScreenManager.colMan.options.PlayerWithControl.controlType == ControlType.XBox)
                    {
                        GamePad.SetVibration(ScreenManager.colMan.options.PlayerWithControl.inputIndex, 0f, 0f);
                    }
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.StartGame || input.MenuSelect)
            {
                // Set before the branch, so it applies whichever screen follows.
                ScreenManager.colMan.options.State = GameState.PlayerSelect;
                // The series counts as over once a party has played MaxPartyRoundCount rounds, or
                // any other series has reached LevelCount 4; even then, the winner screen opens
                // only if the leader's margin is decisive.
                if ((((ScreenManager.colMan.options.Series == GameSeries.Party) && (ScreenManager.colMan.options.PartyRoundCount == ScreenManager.colMan.options.MaxPartyRoundCount)) ||
                    ((ScreenManager.colMan.options.Series != GameSeries.Party) && (ScreenManager.colMan.options.LevelCount == 4)))
                    &&(FristPlayerHasInsurmountableLeed()))
                {
                    ScreenManager.AddScreen(new WinnerTakesItAllScreen());
                }
                else if (ScreenManager.colMan.options.Series == GameSeries.Party)
                {
                    ScreenManager.AddScreen(new ModeMenuScreen());
                }
                else
                {
                    // Non-party series move to the next level and give LoadRaceScreen to the
                    // loading screen, which adds the race screen from options.StartRace().
                    ScreenManager.colMan.options.SelectNextLevel();
                    LoadingScreen.Load(ScreenManager, LoadRaceScreen, true);
                }
                // Every branch closes this screen after queueing the next one.
                ExitScreen();
            }
            else if (input.PauseGame)
            {
                ScreenManager.AddScreen(new PauseMenuScreen());
            }
        }

        void LoadRaceScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(ScreenManager.colMan.options.StartRace());
        }

        bool FristPlayerHasInsurmountableLeed()
        {
            PlayerObject[] players = ScreenManager.colMan.players.InPartyHumanPlayers;
            // Only human players are ranked, by total party points, highest first.
            PlayerObject[] ordPlayers = players.OrderByDescending(p => p.PartyPoints.Total).ToArray();

            // With fewer than two humans there is no lead to measure.
            if (ordPlayers.Length < 2) return false;

            int diff = ordPlayers[0].PartyPoints.Total - ordPlayers[1].PartyPoints.Total;

            // The lead must be strictly more than two points: 10 against 7 counts, 10 against 8
            // does not, and a tie gives 0.
            return (diff > 2);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1f, 0);

            // TransitionAlpha makes the text fade in over 1.5 s and out over 0.5 s, matching the
            // screen's transition times.
            byte alpha = TransitionAlpha;
            Color col = new Color((byte)255, (byte)255, (byte)255, alpha);


            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            GameOptions options = ScreenManager.colMan.options;

            string title = "Party Results";
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 titleSize = ScreenManager.Font.MeasureString(title);
            // Centred horizontally, 20 pixels from the top.
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, title, new Vector2(viewport.Width / 2 - titleSize.X / 2, 20f), col);

            ScreenManager.colMan.resultsTable.Draw(ScreenManager.SpriteBatch, col, ShadowColour);
            
            ScreenManager.SpriteBatch.End();
            // Runs after SpriteBatch.End, so the base class draws outside this screen's batch.
            base.Draw(gameTime);
        }
    }
}
