/*
 * Menu screen offering Random Track, Select Track, a lap count and Back. Random sets the Party
 * series and picks a level not yet visited where it can. It then goes through two loading screens,
 * StartGame and then LoadRaceScreen, which adds a race or time trial screen by game type. Select
 * hands off to a track selection screen, Laps cycles the lap count, and Back returns to the mode
 * menu. Update refreshes the lap label and the shared game settings, and Draw renders those
 * settings over the menu.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrasaZo;

namespace GameStateManagement
{
    /// <summary>
    /// Menu for picking a random or chosen track and the lap count of a race.
    /// </summary>
    class RaceTrackSelectMenuScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public RaceTrackSelectMenuScreen()
        {
            // The entry order is fixed, because OnSelectEntry and the Laps relabel in Update refer
            // to entries by index 0 to 3.
            MenuEntries.Add(new MenuEntry("Random Track"));
            MenuEntries.Add(new MenuEntry("Select Track"));
            MenuEntries.Add(new MenuEntry("Laps"));
            MenuEntries.Add(new MenuEntry("Back"));
        }

        #endregion

        #region Update and Draw


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            GameOptions options = ScreenManager.colMan.options;

            // In time trial the Laps entry keeps its plain label. Otherwise it is rebuilt every
            // frame to show the current count.
            if (options.GameType != GameType.TimeTrial)
            {
                MenuEntries[2] = new MenuEntry("Laps:      " + options.LapCount);
            }
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            ScreenManager.colMan.GameSettings.Update(deltaTime);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The settings fade with the screen transition because they reuse its alpha.
            byte fade = TransitionAlpha;
            Color color = new Color(255, 255, 255, fade);

            SpriteBatch batch = ScreenManager.SpriteBatch;
            batch.Begin();

            ScreenManager.colMan.GameSettings.Draw(batch, color);

            batch.End();
        }

        #endregion

        #region Handle Input
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);
            GameOptions options = ScreenManager.colMan.options;
            switch (entryIndex)
            {
                case 0: //Random
                    options.Series = GameSeries.Party;
                    int attempts = 0;
                    // Level names are index strings from 0 to maxLevels − 1; with maxLevels 8,
                    // Next yields "0" to "7".
                    string randomLevel = ScreenManager.colMan.rand.Next(ScreenManager.colMan.maxLevels).ToString();
                    // Rerolls while the pick is already visited and gives up after maxLevels
                    // retries, so once every level is visited a visited one is kept.
                    while (options.VisitedLevels.Contains(randomLevel) && attempts < ScreenManager.colMan.maxLevels)
                    {
                        randomLevel = ScreenManager.colMan.rand.Next(ScreenManager.colMan.maxLevels).ToString();
                        attempts++;
                    }
                    options.CurrentLevel = randomLevel;
                    // StartGame runs from the loading screen rather than straight away.
                    LoadingScreen.Load(ScreenManager, StartGame, true);
                    break;
                case 1: //Select
                    options.Series = GameSeries.Party;
                    ScreenManager.AddScreen(new SingleTrackSelectMenuScreen());
                    ExitScreen();
                    break;
                case 2: //Laps
                    // Cycles from 1 to 5: from 5 the increment gives 6, which wraps back to 1.
                    options.LapCount++;
                    if (options.LapCount > 5) { options.LapCount = 1; }
                    break;
                case 3: //Back
                    this.OnCancel();
                    break;
            }
        }

        void StartGame(object sender, EventArgs e)
        {
            GameOptions options = ScreenManager.colMan.options;
            options.SelectFirstLevel();

            // A second loading screen runs after SelectFirstLevel, and this menu exits.
            LoadingScreen.Load(ScreenManager, LoadRaceScreen, true);
            ExitScreen();
        }
        void LoadRaceScreen(object sender, EventArgs e)
        {
            // Drag has no case, so choosing it adds no screen.
            switch (ScreenManager.colMan.options.GameType)
            {
                case GameType.Race:
                case GameType.Battle:
                    ScreenManager.AddScreen(ScreenManager.colMan.options.StartRace());
                    break;
                case GameType.TimeTrial:
                    ScreenManager.AddScreen(ScreenManager.colMan.options.StartTimeTrial());
                    break;
            }
        }
        protected override void OnCancel()
        {
            // Back also arrives here through case 3, so both paths return to the mode menu and set
            // ignoreInput before exiting.
            ScreenManager.AddScreen(new ModeMenuScreen());
            ignoreInput = true;
            ExitScreen();
        }
        #endregion
    }
}
