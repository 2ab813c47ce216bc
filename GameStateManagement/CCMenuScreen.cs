/*
 * Shows the engine-class menu (250cc, 500cc, 1000cc) plus Back. The menu cursor is mirrored into
 * group 1 of the shared GameSettings, which draws the settings panel. Choosing a class stores it
 * in the options and sends the player on by game type and series: to the party screen, to track
 * selection, or straight into a race through the loading screen. Back returns to the single- or
 * multiplayer mode menu. For single-player cup series the screen also draws the cup image and any
 * award earned for the highlighted class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrasaZo;

namespace GameStateManagement
{
    class CCMenuScreen : MenuScreen
    {
        ContentManager content;
        Texture2D[] trackGroups = new Texture2D[3];

        public CCMenuScreen()
        {
            // Create our menu entries.
            MenuEntries.Add(new MenuEntry("250cc"));
            MenuEntries.Add(new MenuEntry("500cc"));
            MenuEntries.Add(new MenuEntry("1000cc"));

            MenuEntries.Add(new MenuEntry("Back"));
            // Starts the cursor on the current class; the class values 0 to 2 match the first
            // three entries.
            selectedEntry = (int)ScreenManager.colMan.options.Class;

            ScreenManager.colMan.GameSettings.ResetGroup(1);
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            // Loads Cup1 and Cup2 into slots 0 and 1, which match the two series values that Draw
            // accepts.
            for (int i = 1; i < 3; i++)
            {
                trackGroups[i - 1] = content.Load<Texture2D>(@"Content\Img\Cup" + i);
            }

            base.LoadGraphicsContent(loadAllContent);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            ScreenManager.colMan.GameSettings.Update(deltaTime);

            // The cursor is copied only while input is accepted, so it freezes after OnCancel sets
            // ignoreInput or while the screen exits.
            if (!ignoreInput && !IsExiting)
            {
                ScreenManager.colMan.GameSettings.Groups[1].ActiveItemIndex = selectedEntry;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);

            GameOptions gameOptions = ScreenManager.colMan.options;

            switch (entryIndex)
            {
                case 0:
                case 1:
                case 2:
                    // The entry index is cast straight to the class, so the entry order must match
                    // the CCClass values.
                    gameOptions.Class = (CCClass)entryIndex;

                    if (ScreenManager.colMan.options.GameType != GameType.TimeTrial)
                    {
                        ScreenManager.colMan.GameSettings.SetItem(1);

                        if (ScreenManager.colMan.options.Series == GameSeries.Party)
                        {
                            ScreenManager.AddScreen(new PartyScreen());
                        }
                        else
                        {
                            // With one round a track is picked by hand. Otherwise the first level
                            // is chosen and the race starts behind a loading screen, which calls
                            // LoadRaceScreen.
                            if (ScreenManager.colMan.options.MaxPartyRoundCount == 1)
                            {
                                ScreenManager.AddScreen(new SingleTrackSelectMenuScreen());
                            }
                            else
                            {
                                ScreenManager.colMan.options.SelectFirstLevel();
                                LoadingScreen.Load(ScreenManager, LoadRaceScreen, true);
                            }
                        }
                    }
                    else
                    {
                        // Time trials always go to track selection.
                        ScreenManager.AddScreen(new SingleTrackSelectMenuScreen());
                    }

                    ExitScreen();
                    break;

                case 3:
                    OnCancel();
                    break;
            }
        }

        void LoadRaceScreen(object sender, System.EventArgs e)
        {
            ScreenManager.AddScreen(ScreenManager.colMan.options.StartRace());
        }

        protected override void OnCancel()
        {
            // Time trials always return to the single-player menu. Other modes go to the
            // multiplayer menu when more than one human is in the party, after setting the game
            // state to Ready.
            if (ScreenManager.colMan.options.GameType != GameType.TimeTrial)
            {
                ScreenManager.colMan.options.State = GameState.Ready;

                if (ScreenManager.colMan.players.InPartyHumanPlayers.Length > 1)
                {
                    ScreenManager.AddScreen(new MultiPlayerModeMenuScreen());
                }
                else
                {
                    ScreenManager.AddScreen(new SinglePlayerModeMenuScreen());
                }
            }
            else
            {
                ScreenManager.AddScreen(new SinglePlayerModeMenuScreen());
            }
            ScreenManager.colMan.GameSettings.ResetGroup(1);

            // Stops Update from writing the cursor into GameSettings while the screen exits.
            ignoreInput = true;
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            byte a = TransitionAlpha;

            Color col = new Color(255, 255, 255, a);

            SpriteBatch sBatch = ScreenManager.SpriteBatch;

            sBatch.Begin();
            ScreenManager.colMan.GameSettings.Draw(sBatch, col);

            // The cup is drawn only for one human outside time trials and with a series value
            // below 2, so cup is always 0 or 1, matching the two loaded textures.
            if (ScreenManager.colMan.options.GameType != GameType.TimeTrial && ScreenManager.colMan.players.InPartyHumanPlayers.Length == 1 && (int)ScreenManager.colMan.options.Series < 2)
            {
                // Draw the cup image
                int yPos = ScreenManager.colMan.device.Viewport.Height / 2 + 128;
                int xPos = ScreenManager.colMan.device.Viewport.Width / 2 - 64;

                int cup = (int)ScreenManager.colMan.options.Series;

                // The cup is 128 pixels square, centred horizontally, with its top 128 pixels
                // below mid-screen: on a 1280x720 viewport that puts it at 576, 488.
                Rectangle r = new Rectangle(xPos, yPos, 128, 128);

                sBatch.Draw(trackGroups[cup], r, col);

                // Back (entry 3) has no class, so no award lookup is done for it.
                if (selectedEntry < 3)
                {
                    // Draw the awards for this class and cup
                    Award award = ScreenManager.colMan.options.Awards[selectedEntry, cup];
                    if (award != Award.None)
                    {
                        Rectangle r2 = new Rectangle(r.X, r.Y, 64, 64);
                        // The award badge fills the top-left 64-pixel quarter of the cup. Its
                        // texture index is the award's enum value minus one.
                        sBatch.Draw(ScreenManager.colMan.awards[(int)award - 1], r2, col);
                    }
                }
            }

            sBatch.End();
        }
    }
}
