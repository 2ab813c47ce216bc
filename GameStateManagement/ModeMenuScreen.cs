/*
 * Menu where the players choose race, battle or drag; Battle and Drag are built with a flag set
 * only when more than one human is in the party. Each frame the highlighted item of GameSettings
 * group 0 is kept in step with the selected entry. Choosing an entry sets options.GameType from
 * its index and selects item 0. Race and Battle open their track select screens, while Drag goes
 * through the loading screen straight into a drag game. Cancelling stacks the pause menu on top.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrasaZo;

namespace GameStateManagement
{
    /// <summary>
    /// Lets the players choose the game mode.
    /// </summary>
    internal class ModeMenuScreen : MenuScreen
    {
        //Choices of 1 player game
        public ModeMenuScreen()
            : base()
        {
            //Available in all variants
            MenuEntries.Add(new MenuEntry("Race"));

            //Available when more than one human player is present
            MenuEntries.Add(new MenuEntry("Battle", ScreenManager.colMan.players.InPartyHumanPlayers.Length > 1));
            MenuEntries.Add(new MenuEntry("Drag", ScreenManager.colMan.players.InPartyHumanPlayers.Length > 1));

            // Group 0 is reset each time this menu is built.
            ScreenManager.colMan.GameSettings.ResetGroup(0);

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // GameSettings updates every frame, even when this screen is covered.
            ScreenManager.colMan.GameSettings.Update(elapsed);
            // The selected entry is copied into group 0 only while input is accepted.
            if (!ignoreInput)
            {
                //Resync values incase we are still scrolling through
                ScreenManager.colMan.GameSettings.Groups[0].ActiveItemIndex = selectedEntry;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Event handler for when a mode menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);

            //Track player options
            GameOptions options = ScreenManager.colMan.options;

            //0=race,1=battle,2=dragrace
            switch (entryIndex)
            {
                case 0:
                    // The cast relies on the entry order matching GameType: 0 race, 1 battle, 2
                    // drag.
                    ScreenManager.colMan.options.GameType = (GameType)entryIndex;

                    ScreenManager.colMan.GameSettings.SetItem(0);
                    
                    this.ScreenManager.AddScreen(new RaceTrackSelectMenuScreen());
                    ExitScreen();
                    break;
                case 1:
                    ScreenManager.colMan.options.GameType = (GameType)entryIndex;

                    this.ScreenManager.AddScreen(new BattleTrackSelectMenuScreen());

                    ScreenManager.colMan.GameSettings.SetItem(0);
                    
                    ExitScreen();
                    break;
                case 2:
                    ScreenManager.colMan.options.GameType = (GameType)entryIndex;
                    // SetItem(0) runs while CurrentLevel is "2", and CurrentLevel is then set to
                    // "0" before the drag game loads.
                    options.CurrentLevel = entryIndex.ToString();
                    ScreenManager.colMan.GameSettings.SetItem(0);
                    options.CurrentLevel = "0";
                    // StartGame runs when loading finishes and adds the screen that StartDrag
                    // returns.
                    LoadingScreen.Load(this.ScreenManager, new EventHandler<EventArgs>(StartGame), true);
                    ExitScreen();
                    break;
            }
        }
        void StartGame(object sender, EventArgs e)
        {
            GameOptions options = ScreenManager.colMan.options; 
            this.ScreenManager.AddScreen(options.StartDrag());
            ExitScreen();
        }

        /// <summary>
        /// When the user cancels the mode menu, bring up the pause menu.
        /// </summary>
        protected override void OnCancel()
        {
            // The pause menu is added on top, and this screen does not exit.
            this.ScreenManager.AddScreen(new PauseMenuScreen());
        }


        public override void Draw(GameTime gameTime)
        {
            // The base menu is drawn first so the GameSettings display appears over it.
            base.Draw(gameTime);

            byte fade = TransitionAlpha;
            Color col = new Color(255, 255, 255, fade);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            ScreenManager.colMan.GameSettings.Draw(spriteBatch, col);

            spriteBatch.End();
        }
    }
}
