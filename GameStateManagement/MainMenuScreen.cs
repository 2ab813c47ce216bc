/*
 * Builds the main menu. The constructor lays out the entries, adding a purchase entry only in
 * trial mode, starts the selection on Play, and resets shared party and player state held in
 * ScreenManager.colMan before starting the menu music. OnSelectEntry maps list positions to
 * actions: player selection, a loading screen for How To Play, options, credits, a Marketplace or
 * sign-in prompt, or the quit confirmation. Draw runs the base menu drawing first, then uses its
 * own sprite batch to draw a trial badge and a grid of icons with awards from
 * colMan.options.Awards, overlaying lock icons on slots that are restricted in a trial.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using DrasaZo;

namespace GameStateManagement
{
    class MainMenuScreen : MenuScreen
    {
        #region Initialization

        ContentManager content;

        /// <summary>
        /// Create a new MainMenuScreen.
        /// </summary>
        public MainMenuScreen()
        {
            #region Menu options
            // The positions are fixed: 0 is the heading, 1 Play, 2 How To Play, 3 Options and 4
            // Credits. In a trial, 5 is Purchase, 6 a spacer and 7 Exit; otherwise 5 is the spacer
            // and 6 is Exit. The switch in OnSelectEntry relies on this order.
            MenuEntries.Add(new HeadingMenuEntry("Main Menu"));
            MenuEntries.Add(new MenuEntry("Play BelbeTro"));
            MenuEntries.Add(new MenuEntry("How To Play"));
            MenuEntries.Add(new MenuEntry("Options"));
            MenuEntries.Add(new MenuEntry("Credits"));

            // colMan is reached as a static member of ScreenManager, so it can be read here before
            // this screen's ScreenManager property has been assigned.
            if (ScreenManager.colMan.isTrial)
                MenuEntries.Add(new MenuEntry("Purchase full Version"));

            // add an empty item that isn't selectable, 
            // to provide a nice spacing for the Exit option
            MenuEntries.Add(new MenuEntry("", false));

            MenuEntries.Add(new MenuEntry("Exit"));
            #endregion

            // Index 1 skips the heading at index 0.
            selectedEntry = 1;  // default to Play menu option

            if (ScreenManager.colMan != null)
            {
                #region Initial Game set, reset data
                // used to initalise the app on program start..
                // gets called every time the player returns to the Main Menu...
                ScreenManager.colMan.PartyHUD.Reset();
                ScreenManager.colMan.options.PlayerWithControl = null;
                ScreenManager.colMan.options.Series = GameSeries.Flower;

                // Only players currently in the party are cleared here; InitPlayerPositions later
                // clears every player when Play is chosen.
                foreach (PlayerObject player in
                    ScreenManager.colMan.players.InPartyPlayers)
                {
                    player.inGame = false;
                    player.inParty = false;
                }

                ScreenManager.colMan.audioManager.StartMenuMusic();

                #endregion
            }

            GameplayScreen.SetDeviceRenderState(ScreenManager.colMan.device);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// The base call plays the select sound first, unless the entry is trial-locked, and then
        /// the index picks the action.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);
            switch (entryIndex)
            {
                // All players and the game settings are reset before PlayerSelectScreen is
                // constructed and added; the main menu then fades off over its half-second
                // transition.
                case 1: // Play game selected
                    #region Reset everything, for a new game
                    // init the starting positions of each player...
                    InitPlayerPositions();
                    // reset the game state variables
                    ScreenManager.colMan.GameSettings.Reset();
                    #endregion
                    // this screen transitions off
                    ScreenManager.AddScreen(new PlayerSelectScreen());
                    ExitScreen();
                    break;
                case 2: // how to play
                    // The How To Play screens are not added directly; LoadingScreen.Load is given
                    // LoadHowToPlayScreen as the handler that adds them.
                    LoadingScreen.Load(ScreenManager,
                        LoadHowToPlayScreen, true);
                    break;
                case 3:
                    ScreenManager.AddScreen(new OptionsMenuScreen());
                    break;
                case 4:
                    ScreenManager.AddScreen(new CreditsScreen());
                    break;
                // Index 5 is Purchase only in a trial; in the full version it is the disabled
                // spacer, which navigation steps over.
                case 5:
                    // The Marketplace opens only when there is an active player whose profile
                    // passes CanBuyGame; otherwise the user is offered sign-in instead.
                    if (ScreenManager.input.ActivePlayer.HasValue &&
                        ScreenManager.input.ActivePlayer.Value.CanBuyGame())
                        Guide.ShowMarketplace(ScreenManager.input.ActivePlayer.Value);
                    else
                    {
                        // else popup to ask user if they want to sign in or not
                        MessageBoxScreen messageBox = new MessageBoxScreen(
                            "Current profile can't purchase, do you wish to sign in?");
                        messageBox.Accepted += SignInMessageBoxAccepted;
                        ScreenManager.AddScreen(messageBox);
                    }
                    break;
                // Any other index, including Exit in either layout, leads to the quit prompt.
                default:
                    OnCancel();
                    break;
            }
        }

        /// <summary>
        /// SignIn Message box accepted
        /// </summary>
        void SignInMessageBoxAccepted(object sender, EventArgs e)
        {
            // Shows four sign-in panes with onlineOnly set to false, so local profiles can sign in
            // as well.
            Guide.ShowSignIn(4, false); // allow online
        }

        /// <summary>
        /// Event handler for when the How To Play screen has to be shown.
        /// </summary>
        void LoadHowToPlayScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new HowToPlayScreen());
        }

        /// <summary>
        /// Resets every player ready for the player selection.
        /// </summary>
        private void InitPlayerPositions()
        {
            // Unlike the reset in the constructor, this walks every player, not only those in the
            // party, and puts each one into GameState.PlayerSelect.
            ScreenManager.colMan.PartyHUD.Clear();
            ScreenManager.colMan.options.PlayerWithControl = null;
            foreach (PlayerObject player in ScreenManager.colMan.players.objects)
            {
                player.state = GameState.PlayerSelect;
                player.inGame = false;
                player.inParty = false;
            }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime,
            bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive && this.ScreenState == ScreenState.Active)
            {
            }
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to quit the game.
        /// </summary>
        protected override void OnCancel()
        {
            MessageBoxScreen messageBox = new MessageBoxScreen(
                "Quit to the dashboard?");

            messageBox.Accepted += ExitMessageBoxAccepted;

            ScreenManager.AddScreen(messageBox);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ExitMessageBoxAccepted(object sender, EventArgs e)
        {
            // ScreenManager's own exit handling runs before Game.Exit ends the game loop.
            ScreenManager.ExitGame();
            this.ScreenManager.Game.Exit();
        }
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The menu list is drawn and its batch ended first; the extras below use a second
            // Begin/End pair on the same SpriteBatch.
            base.Draw(gameTime);

            byte alpha = TransitionAlpha;
            float time = (float)gameTime.TotalGameTime.TotalSeconds;
            Color transColor = new Color(Color.White, alpha);


            // Right-aligns the trial badge at the top of the title-safe area: x is the safe area's
            // right edge minus the badge texture's width.
            Rectangle titleSafeArea = ScreenManager.colMan.device.Viewport.TitleSafeArea;
            Vector2 badgePosition = new Vector2(
                titleSafeArea.X + titleSafeArea.Width-ScreenManager.colMan.trialTex.Width,
                titleSafeArea.Y);

            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin(SpriteBlendMode.AlphaBlend);
            if (ScreenManager.colMan.isTrial)
                    sb.Draw(ScreenManager.colMan.trialTex, badgePosition, transColor);

            #region Draw the twins
            // gridTop (half the viewport height plus 100) is the vertical coordinate and gridLeft
            // (half the width minus 64) the horizontal one; on a 1280x720 viewport they come to
            // 460 and 576.
            int gridTop = ScreenManager.colMan.device.Viewport.Height / 2+100;
            int gridLeft = ScreenManager.colMan.device.Viewport.Width / 2-64;
            Rectangle boy, girl;

            for (int i = 0; i < 2; i++)
            {
                // boy first
                boy = new Rectangle(gridLeft-68, gridTop + i * 64, 64, 64);
                // Two 64-pixel icons, items 1 and 2 of Groups[3], are stacked in a column 68
                // pixels left of gridLeft; with the 1280x720 numbers they sit at (508, 460) and
                // (508, 524).
                sb.Draw(ScreenManager.colMan.GameSettings.Groups[3].
                    Items[i+1].Tex, boy, transColor);

                // In a trial, only the second icon of the pair gets the lock overlay.
                if (i == 1 && ScreenManager.colMan.isTrial)
                {
                    sb.Draw(ScreenManager.colMan.trialLockTex, boy, transColor);
                }
            }
            // draw their underline
            sb.Draw(ScreenManager.MenuUnderline, new Vector2(gridLeft-80, gridTop - 2),
                transColor);
            #endregion

            int j;
            Rectangle classIcon, awd;
            Award winner;
            // Draws three columns 68 pixels apart, each with a Groups[1] icon 65 pixels above
            // gridTop and two award slots below it, at gridTop and gridTop + 64.
            for (int i = 0; i < 3; i++)
            {
                classIcon = new Rectangle(gridLeft + i * 68, gridTop - 65, 64, 64);
                awd = new Rectangle(gridLeft + i * 68, gridTop, 64, 64);

                sb.Draw(ScreenManager.colMan.GameSettings.Groups[1].
                    Items[i].Tex, classIcon, transColor);
                
                for (j = 0; j < 2; j++)
                {
                    winner = ScreenManager.colMan.options.Awards[i, j];
                    Rectangle award = new Rectangle(awd.X, awd.Y + 64 * j, 64, 64);

                    // Award.None leaves the slot empty; any other value selects from awards at its
                    // integer value minus one.
                    if (winner != Award.None)
                        sb.Draw(ScreenManager.colMan.awards[((int)winner) - 1],
                            award, transColor);
                    // In a trial, the second award row always gets a lock, whether or not an award
                    // is drawn beneath it.
                    if (j == 1 && ScreenManager.colMan.isTrial)
                        sb.Draw(ScreenManager.colMan.trialLockTex, award,
                            transColor);
                }
            }
            sb.End();
        }
        #endregion
    }
}
