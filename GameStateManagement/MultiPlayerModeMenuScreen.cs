/*
 * Builds a fixed list of menu entries, and the selection switch relies on their indices. Headings
 * and blank spacers sit at 0, 3, 4, 7 and 8; the selectable rows are 1, 2, 5, 6, 9, 10 and 11.
 * Choosing a series or party writes the mode into the shared game options and moves on to
 * CCMenuScreen. Each modifier row toggles or cycles one option and rebuilds its own label.
 * Cancelling returns to player select, and Update saves the highlighted index into settings group
 * 3.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using DrasaZo;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Lets the players pick a grand prix series or party mode and set the race modifiers.
    /// </summary>
    class MultiPlayerModeMenuScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MultiPlayerModeMenuScreen()
        {
            MenuEntries.Add(new HeadingMenuEntry("Grand Prix"));
            MenuEntries.Add(new MenuEntry("Decaffeinated Series"));
            MenuEntries.Add(new MenuEntry("The Mongrel Cup", true, true));
            MenuEntries.Add(new MenuEntry("", false));
            MenuEntries.Add(new HeadingMenuEntry("Event"));
            MenuEntries.Add(new MenuEntry("Party"));
            // Placeholder label; SetPartyRounds replaces it with the current round count.
            MenuEntries.Add(new MenuEntry("Party Rounds: 5"));
            MenuEntries.Add(new MenuEntry("", false));
            MenuEntries.Add(new HeadingMenuEntry("Modifiers"));
            MenuEntries.Add(new MenuEntry("CPU Oponents"));
            MenuEntries.Add(new MenuEntry("Penalties"));
            MenuEntries.Add(new MenuEntry("Items"));
            
            // Starts on the first series row rather than the heading at index 0.
            selectedEntry = 1;

            // Rebuilds the option rows so their labels show the values already held in
            // colMan.options.
            SetPartyRounds();
            SetOponents();
            SetPenalties();
            SetItems();
        }

        #endregion

        #region Update and Draw


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // Skipped while input is ignored or the screen is exiting, so a closing screen leaves
            // the saved index alone.
            if(!ignoreInput && !IsExiting)
                ScreenManager.colMan.GameSettings.Groups[3].ActiveItemIndex = selectedEntry;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion

        #region Handle Input

        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);

            GameOptions options = ScreenManager.colMan.options;

            switch (entryIndex)
            {
                case 1:
                    ScreenManager.colMan.options.GameType = GameType.Race;
                    ScreenManager.colMan.players.FillParty();
                    // Entry 1 gives series value 0 and entry 2 gives value 1, so these rows must
                    // stay in step with the GameSeries order.
                    ScreenManager.colMan.options.Series = (GameSeries)(entryIndex - 1);
                    ScreenManager.colMan.options.MaxPartyRoundCount = 5;
                    ScreenManager.colMan.GameSettings.SetItem(3);

                    this.ScreenManager.AddScreen(new CCMenuScreen());
                    ExitScreen();
                    break;
                case 2:
                    // Trial mode cannot choose this series; the screen stays open and nothing is
                    // changed.
                    if (ScreenManager.colMan.isTrial)
                        break;//too bad

                    ScreenManager.colMan.options.GameType = GameType.Race;
                    ScreenManager.colMan.players.FillParty();
                    ScreenManager.colMan.options.Series = (GameSeries)(entryIndex - 1);
                    ScreenManager.colMan.options.MaxPartyRoundCount = 5;
                    ScreenManager.colMan.GameSettings.SetItem(3);

                    this.ScreenManager.AddScreen(new CCMenuScreen());
                    ExitScreen();
                    break;
                case 5: //party

                    ScreenManager.colMan.players.FillParty();
                    // Party clears settings group 3 instead of setting it. It leaves GameType and
                    // the chosen round count as they are.
                    ScreenManager.colMan.GameSettings.ResetGroup(3);
                    ScreenManager.colMan.options.Series = GameSeries.Party;

                    this.ScreenManager.AddScreen(new CCMenuScreen());
                    ExitScreen();
                    break;
                case 6:
                    // Cycles between 5 and 10: 5 becomes 10, and 10 becomes 15, which wraps back
                    // to 5.
                    options.MaxPartyRoundCount += 5;

                    if (options.MaxPartyRoundCount > 10) options.MaxPartyRoundCount = 5;
                    SetPartyRounds();
                    break;

                case 9:
                    options.HumanOnly = !options.HumanOnly;
                    SetOponents();
                    break;
                case 10:
                    options.PenaltiesEnabled = !options.PenaltiesEnabled;
                    SetPenalties();
                    break;
                case 11:
                    options.ShopEnabled = !options.ShopEnabled;
                    SetItems();
                    break;

            }
        }

        private void SetPartyRounds()
        {
            GameOptions options = ScreenManager.colMan.options;
            // Replaces the whole entry at index 6, so the rounds row must stay at that index.
            MenuEntries[6] = new MenuEntry("Party Rounds: " + options.MaxPartyRoundCount);
        }

        private void SetOponents()
        {
            GameOptions options = ScreenManager.colMan.options;
            MenuEntries[9] = new MenuEntry("CPU Oponents: " + (options.HumanOnly ? "Off" : "On"));
        }

        private void SetPenalties()
        {
            GameOptions options = ScreenManager.colMan.options;
            MenuEntries[10] = new MenuEntry("Penalties:   " + (options.PenaltiesEnabled ? "On" : "Off"));
        }

        private void SetItems()
        {
            GameOptions options = ScreenManager.colMan.options;
            MenuEntries[11] = new MenuEntry("Items:       " + (options.ShopEnabled ? "Shop" : "Pick-up"));
        }
        /// <summary>
        /// When the user cancels this menu, go back to the player select screen.
        /// </summary>
        protected override void OnCancel()
        {
           // Sets the game state back before opening the player select screen.
           ScreenManager.colMan.options.State = GameState.PlayerSelect;
            this.ScreenManager.AddScreen(new PlayerSelectScreen());
            ExitScreen();
        }


        #endregion

		public override void Draw(GameTime gameTime)
		{
            base.Draw(gameTime);
		}
    }
}
