/*
 * Runs the single-player mode menu: it builds a fixed list of entries, keeps settings group 3 in
 * step with the highlighted row, and turns a selection into race options before opening
 * CCMenuScreen. The positions of the entries matter, because OnSelectEntry, SetItems and Draw all
 * refer to them by index. OnSelectEntry is the only place race options are written, and OnCancel
 * returns to PlayerSelectScreen. While a Grand Prix row is highlighted, Draw shows three tiles
 * with the award each has won in that series, plus a lock in trial mode.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using DrasaZo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    class SinglePlayerModeMenuScreen : MenuScreen
    {
        public SinglePlayerModeMenuScreen()
            : base()
        {
            // The indices are 0 heading, 1 Decaffeinated Series, 2 Mongrel Cup, 3 blank, 4
            // heading, 5 Single Race, 6 blank, 7 heading, 8 Items, 9 blank and 10 Back; the switch
            // cases and SetItems depend on them.
            MenuEntries.Add(new HeadingMenuEntry("Grand Prix"));
            MenuEntries.Add(new MenuEntry("Decaffeinated Series"));
            MenuEntries.Add(new MenuEntry("The Mongrel Cup", true, true));
            MenuEntries.Add(new MenuEntry("", false));
            MenuEntries.Add(new HeadingMenuEntry("Other"));
            MenuEntries.Add(new MenuEntry("Single Race"));
            MenuEntries.Add(new MenuEntry("", false));
            MenuEntries.Add(new HeadingMenuEntry("Modifiers"));
            MenuEntries.Add(new MenuEntry("Items"));
            MenuEntries.Add(new MenuEntry("", false));
            MenuEntries.Add(new MenuEntry("Back"));

            // Settings group 3 starts cleared here, and OnCancel clears it again when the menu is
            // left.
            ScreenManager.colMan.GameSettings.ResetGroup(3);
            // Starts on row 1, the first row after the heading.
            selectedEntry = 1;

            // Replaces the plain "Items" entry at index 8 with one that shows the current shop
            // setting.
            this.SetItems();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            ScreenManager.colMan.GameSettings.Update(deltaTime);
            // Group 3's active item follows the highlighted row, except while input is ignored or
            // the screen is closing out.
            if (!ignoreInput && !this.IsExiting)
            {
                ScreenManager.colMan.GameSettings.Groups[3].ActiveItemIndex = selectedEntry;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Event handler for when a menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);
            GameOptions options = ScreenManager.colMan.options;
            switch (entryIndex)
            {
                //Grand Prix
                case 1:
                    ScreenManager.colMan.options.GameType = GameType.Race;
                    ScreenManager.colMan.players.FillParty();
                    // Series is the row index minus one, so row 1 gives enum value 0 and row 2
                    // gives value 1, the same column Draw reads from Awards.
                    ScreenManager.colMan.options.Series = (GameSeries)(entryIndex - 1);
                    ScreenManager.colMan.options.MaxPartyRoundCount = 5;
                    ScreenManager.colMan.options.PenaltiesEnabled = false;
                    // Only the Grand Prix rows call SetItem(3); Single Race does not.
                    ScreenManager.colMan.GameSettings.SetItem(3);
                    this.ScreenManager.AddScreen(new CCMenuScreen());
                    this.ExitScreen();
                    break;

                //The Mongrel Cup
                case 2:
                    // In trial mode the Mongrel Cup row does nothing, and Draw shows a lock over
                    // its awards.
                    if (ScreenManager.colMan.isTrial)
                    {
                        break;
                    }
                    ScreenManager.colMan.options.GameType = GameType.Race;
                    ScreenManager.colMan.players.FillParty();
                    ScreenManager.colMan.options.Series = (GameSeries)(entryIndex - 1);
                    ScreenManager.colMan.options.MaxPartyRoundCount = 5;
                    ScreenManager.colMan.options.PenaltiesEnabled = false;
                    ScreenManager.colMan.GameSettings.SetItem(3);
                    this.ScreenManager.AddScreen(new CCMenuScreen());
                    this.ExitScreen();
                    break;
                //single race
                case 5:
                    ScreenManager.colMan.options.GameType = GameType.Race;
                    ScreenManager.colMan.players.FillParty();
                    ScreenManager.colMan.options.Series = GameSeries.Single;
                    ScreenManager.colMan.options.MaxPartyRoundCount = 1;
                    ScreenManager.colMan.options.PenaltiesEnabled = false;
                    // Unlike the Grand Prix cases, this one does not exit this screen.
                    this.ScreenManager.AddScreen(new CCMenuScreen());
                    break;
                //items
                case 8:
                    // options refers to the same object as ScreenManager.colMan.options, so the
                    // toggle and the relabel stay consistent.
                    options.ShopEnabled = !options.ShopEnabled;
                    this.SetItems();
                    break;
                default:
                    // Back at row 10, and any index with no case of its own, leaves through
                    // OnCancel.
                    this.OnCancel();
                    break;
            }

        }

        private void SetItems()
        {
            GameOptions options = ScreenManager.colMan.options;
            this.MenuEntries[8] = new MenuEntry("Items:       " + ((options.ShopEnabled) ? "Shop" : "Pick-up"));
        }

        protected override void OnCancel()
        {
            ScreenManager.colMan.GameSettings.ResetGroup(3);
            ScreenManager.colMan.options.State = GameState.PlayerSelect;
            this.ScreenManager.AddScreen(new PlayerSelectScreen());
            this.ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            byte alpha = TransitionAlpha;
            Color col = new Color(255, 255, 255, alpha);
            SpriteBatch sb = this.ScreenManager.SpriteBatch;

            sb.Begin();
            ScreenManager.colMan.GameSettings.Draw(sb, col);


            // Draws only while row 1 or 2, a Grand Prix series, is highlighted.
            if (selectedEntry > 0 && selectedEntry < 3)
            {
                int yPos = ScreenManager.colMan.device.Viewport.Height / 2 + 128;
                // The three 128-wide tiles with 2-pixel gaps span 388 pixels, so subtracting 194
                // centers them; at width 1280 the tiles sit at x 446, 576 and 706.
                int x = ScreenManager.colMan.device.Viewport.Width / 2 - 194;
                for (int i = 0; i < 3; i++)
                {
                    Rectangle dest = new Rectangle(x + i * 130, yPos, 128, 128);
                    sb.Draw(ScreenManager.colMan.GameSettings.Groups[1].Items[i].Tex, dest, col);
                    // Award rows are indexed by tile and columns by series (selectedEntry - 1).
                    Award award = ScreenManager.colMan.options.Awards[i, selectedEntry - 1];
                    // The trophy is 64 pixels, centered across the tile and starting 96 pixels
                    // down, so it hangs 32 pixels below the tile.
                    Rectangle trophyRect = new Rectangle(dest.X + 32, dest.Y + 96, 64, 64);
                    if (award != Award.None)
                    {
                        // The awards texture array is indexed by the enum value minus one, and
                        // None is never looked up.
                        sb.Draw(ScreenManager.colMan.awards[(int)award - 1], trophyRect, col);
                    }
                    if (selectedEntry == 2 && ScreenManager.colMan.isTrial)
                    {
                        sb.Draw(ScreenManager.colMan.trialLockTex, trophyRect, col);
                    }
                }
            }
            sb.End();
        }
    }
}
