/*
 * A popup menu for picking a cup, which draws settings group 3 over the menu while it is shown.
 * Choosing entry 0 or 1 stores that entry as the game series and picks the first level. It then
 * hands off to a loading screen that builds the race or time-trial screen. Any other choice, or
 * cancelling, returns to track selection, and group 3 is reset both when the screen is built and
 * on cancel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrasaZo;

namespace GameStateManagement
{
    class CupSelectMenuScreen : MenuScreen
    {
        public CupSelectMenuScreen()
            : base()
        {
            MenuEntries.Add(new MenuEntry("Back"));
            ScreenManager.colMan.GameSettings.ResetGroup(3);
            this.IsPopup = true;
        }

        /// <summary>
        /// Updates the game settings and keeps the active cup in step with the
        /// selected menu entry.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            ScreenManager.colMan.GameSettings.Update(deltaTime);
            // The index is copied only while input is being taken, so fading out after a choice
            // leaves the chosen cup in place.
            if (!ignoreInput && !IsExiting)
                    ScreenManager.colMan.GameSettings.Groups[3].ActiveItemIndex =
                        selectedEntry;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The base menu draws first, so the settings panel is drawn on top of it, faded by the
            // screen's transition alpha.
            base.Draw(gameTime);
            byte alpha = TransitionAlpha;
            Color col = new Color(255, 255, 255, alpha);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            ScreenManager.colMan.GameSettings.Draw(spriteBatch, col);
            spriteBatch.End();
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);
            DrasaZo.GameOptions options = ScreenManager.colMan.options;
            switch (entryIndex)
            {
                case 0:
                case 1:
                    // The entry index is used directly as the GameSeries value, so the order of
                    // the entries must match that enum.
                    options.Series = (DrasaZo.GameSeries)entryIndex;
                    StartGame();
                    break;
                default:
                    OnCancel();
                    break;
            }
        }

        private void StartGame()
        {
            DrasaZo.GameOptions options = ScreenManager.colMan.options;
            options.SelectFirstLevel();
            // LoadRaceScreen runs as the loading callback. This screen then exits so that it is
            // not left beneath the race.
            LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadRaceScreen), true);
            this.ExitScreen();
        }

        private void LoadRaceScreen(object sender, EventArgs e)
        {
            switch (ScreenManager.colMan.options.GameType)
            {
                // Race and Battle share StartRace. A game type not listed here adds no screen.
                case DrasaZo.GameType.Race:
                case DrasaZo.GameType.Battle:
                    ScreenManager.AddScreen(ScreenManager.colMan.options.StartRace());
                    break;
                case DrasaZo.GameType.TimeTrial:
                    ScreenManager.AddScreen(ScreenManager.colMan.options.StartTimeTrial());
                    break;
            }
        }

        protected override void OnCancel()
        {
            ScreenManager.colMan.options.State = DrasaZo.GameState.Ready;
            ScreenManager.AddScreen(new RaceTrackSelectMenuScreen());
            ScreenManager.colMan.GameSettings.ResetGroup(3);
            ExitScreen();
        }

    }
}
