/*
 * Popup menu shown after a level is failed, offering to restart the level or quit. Restart resets
 * the level through the collection manager and closes the menu. Quit first asks for confirmation,
 * and only an accepted confirmation hands control to the loading screen, which rebuilds the main
 * menu through LoadMainMenuScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using System;
using DrasaZo;

namespace GameStateManagement
{
    class LevelFailScreen : MenuScreen
    {
        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public LevelFailScreen(): base()
        {
            MenuEntries.Add("Restart Level");
            MenuEntries.Add("Quit Game");
            base.IsPopup = true;
        }

        /// <summary>
        /// Event handler for when a menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            
            // Indices follow the order entries were added in the constructor, so reordering those
            // Add calls changes what each entry does.
            switch (entryIndex)
            {
                case 0:
                    // This uses the ResetLevel Function instead of Kill Level Hopefully
                    // Preserving all player stats.
                    ScreenManager.colMan.ResetLevel();

                    // The menu closes only after ResetLevel has returned.
                    ExitScreen();

                    break;

                case 1:
                    const string message = "Quit to main menu?";

                    MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message);

                    // Only acceptance is subscribed, so refusing the box leads to no quit.
                    confirmQuitMessageBox.Accepted += QuitMessageBoxAccepted;

                    ScreenManager.AddScreen(confirmQuitMessageBox);

                    break;

            }
        }


        /// <summary>
        /// When the user cancels the menu, go back to the gamepause in pause mode.
        /// </summary>
        protected override void OnCancel()
        {
            ExitScreen();
        }

        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // LoadMainMenuScreen is handed to the loading screen as the step that adds the new
            // screens.
            LoadingScreen.Load(ScreenManager, LoadMainMenuScreen, false);
        }

        /// <summary>
        /// This method is passed into the LoadingScreen to draw the menu.
        /// </summary>
        void LoadMainMenuScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
        }


        /// <summary>
        /// Draws the background for when the player selects a menu item
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darkens whatever lies behind to two thirds of the current transition alpha before
            // the menu entries are drawn over it.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);


            base.Draw(gameTime);
        }
    }
}
