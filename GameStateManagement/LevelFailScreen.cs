/*
 * Pop-up menu offering to restart the level or quit. Restart calls ResetLevel and closes this
 * screen. Quit opens a confirmation box, and accepting it passes LoadMainMenuScreen to
 * LoadingScreen.Load as the callback that adds the background and main menu screens. Cancelling
 * closes the menu, and Draw dims the screens behind it first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace GameStateManagement
{
    internal class LevelFailScreen : MenuScreen
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LevelFailScreen()
        {
            MenuEntries.Add(new MenuEntry("Restart Level"));
            MenuEntries.Add(new MenuEntry("Quit Game"));
            // As a pop-up, the screens underneath stay in place behind it.
            IsPopup = true;
        }

        /// <summary>
        /// Event handler for when a menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);
            // The indices follow the order in which the entries were added in the constructor.
            switch (entryIndex)
            {
                case 0:
                    ScreenManager.colMan.ResetLevel();
                    ExitScreen();
                    break;
                case 1:
                    MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Quit to main menu?");

                    // Only acceptance is handled, so cancelling the box leaves this menu open.
                    confirmQuitMessageBox.Accepted += QuitMessageBoxAccepted;

                    ScreenManager.AddScreen(confirmQuitMessageBox);
                    break;
            }
        }

        /// <summary>
        /// Event handler for when quit is confirmed.
        /// </summary>
        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), false);
        }

        void LoadMainMenuScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
        }

        /// <summary>
        /// Draws the menu over a darkened background.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darkens the background to two thirds of TransitionAlpha, so the dimming fades in and
            // out with this screen.
            this.ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }
        protected override void OnCancel()
        {
                    // Cancel closes the menu without resetting the level.
                    ExitScreen();
        }
    }
}
