/*
 * Shows the top-level menu and routes choices to new screens. Both the Exit entry and the cancel
 * input open a confirmation box. The game exits only if that box raises Accepted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    class MainMenuScreen : MenuScreen
    {
        public MainMenuScreen()
        {
            MenuEntries.Add("Play Game");
            MenuEntries.Add("Options");
            MenuEntries.Add("Exit");
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            // The indexes follow the order of the entries added in the constructor, so reordering
            // those entries means renumbering these cases.
            switch (entryIndex)
            {
                case 0:
                    ScreenManager.AddScreen(new PlayerSelectScreen());
                    break;

                case 1:
                    ScreenManager.AddScreen(new OptionsMenuScreen());
                    break;

                case 2:
                    // Exit reuses the cancel path so both ways out share the same confirmation.
                    OnCancel();
                    break;
            }
        }

        protected override void OnCancel()
        {
            MessageBoxScreen messageBox = new MessageBoxScreen("Quit to the dashboard?");

            // Nothing is subscribed to declining, so declining just closes the box and leaves the
            // menu open.
            messageBox.Accepted += ExitMessageBoxAccepted;

            ScreenManager.AddScreen(messageBox);
        }

        
        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }
    }
}
