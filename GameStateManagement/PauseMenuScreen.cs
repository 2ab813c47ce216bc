/*
 * Pops up over the game and silences sound while shown, then restores it on the way out. The
 * constructor pauses every player's sound and vibration, stops the sounds of Homing and zShell
 * bullets and sets the Music category to 0. Resume and cancel bring back sound for unfinished
 * players when the state is Race and restore the music volume from options. Options stacks the
 * options screen on top. Quit asks for confirmation and then resets settings, ends the game and
 * loads the main menu through LoadingScreen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using DrasaZo;


namespace GameStateManagement
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {


        public PauseMenuScreen()
            : base()
        {
            // Create our menu entries.
            MenuEntries.Add(new MenuEntry("Resume Game"));
            MenuEntries.Add(new MenuEntry("Options"));
            MenuEntries.Add(new MenuEntry("Quit to Main Menu"));
            // As a popup it leaves the gameplay screen beneath it, and Draw darkens that screen.
            this.IsPopup = true;

            foreach (PlayerObject p in ScreenManager.colMan.players.InGamePlayers)
            {
                p.PauseSoundAndVibration();
            }

            // Null slots are skipped; subTypes 1 and 2 are Homing and zShell in BulletType.
            foreach (BaseObject b in ScreenManager.colMan.bullets.objects.Where<BaseObject>(b => b !=null && (b.subType == 1 ||b.subType == 2)))
            {
                BulletObject bul = b as BulletObject;
                //Bullet sounds only work in certain circumstances
                //They cause audible click noises when they become inactive
                //That's whey they are bullets as opposed to bombs which have a different subType
                bul.StopSound();
            }

            AudioCategory music = ScreenManager.colMan.audioManager.audioEngine.GetCategory("Music");
            // Music is muted by volume rather than stopped, and leaving the menu restores it from
            // options.MusicVolume.
            music.SetVolume(0);
        }

        /// <summary>
        /// Responds to user menu selections.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);
            switch (entryIndex)
            {
                case 0:
                    //Start the engine back up.
                    if (ScreenManager.colMan.options.State == GameState.Race)
                    {
                        foreach (PlayerObject p in ScreenManager.colMan.players.InGamePlayers)
                        {
                            if (p.state != GameState.Finished)
                            {
                                p.ResumeSounds();
                            }
                        }
                    }
                    AudioCategory music = ScreenManager.colMan.audioManager.audioEngine.GetCategory("Music");
                    music.SetVolume(ScreenManager.colMan.options.MusicVolume);
                    ExitScreen();
                    break;

                case 1:
                    this.ScreenManager.AddScreen(new OptionsMenuScreen());
                    break;
                case 2:
                    // Tell the ScreenManager to quit the game.
                    MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this race?");

                    // Nothing ends unless the box is accepted; declining leaves the pause menu
                    // open.
                    confirmQuitMessageBox.Accepted += QuitMessageBoxAccepted;

                    ScreenManager.AddScreen(confirmQuitMessageBox);
                    break;
            }
        }

        protected override void OnCancel()
        {
            //Start the engine back up.
            if (ScreenManager.colMan.options.State == GameState.Race)
            {
                foreach (PlayerObject p in ScreenManager.colMan.players.InGamePlayers)
                {
                    if (p.state != GameState.Finished)
                    {
                        p.ResumeSounds();
                    }
                }
            }
            AudioCategory music = ScreenManager.colMan.audioManager.audioEngine.GetCategory("Music");
            music.SetVolume(ScreenManager.colMan.options.MusicVolume);
            ExitScreen();
        }

        void QuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Settings are reset and the game ended first, and the music volume is put back before
            // the menu loads, because the constructor set it to 0.
            ScreenManager.colMan.GameSettings.Reset();
            ScreenManager.colMan.EndGame();
            ScreenManager.colMan.audioManager.audioEngine.GetCategory("Music").SetVolume(ScreenManager.colMan.options.MusicVolume);

            LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), false);
        }

        void LoadMainMenuScreen(object sender, EventArgs e)
        {
            // The background is added first so the main menu draws above it.
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
            ScreenManager.colMan.audioManager.StartMenuMusic();
        }


        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack((int)(TransitionAlpha) * 2 / 3);

            // Dividing by 3 after multiplying by 2 darkens the screen to two thirds of the
            // transition alpha: full alpha 255 gives 170.
            byte fade = TransitionAlpha;
            float time = (float)gameTime.TotalGameTime.TotalSeconds;

            //Draw normal options
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // The controls image is centred on ViewCenter and fades with the transition; it is
            // drawn before base.Draw so the menu entries appear over it.
            ScreenManager.SpriteBatch.Draw(ScreenManager.colMan.controlsTex, ScreenManager.colMan.ViewCenter - new Vector2(ScreenManager.colMan.controlsTex.Width / 2, ScreenManager.colMan.controlsTex.Height / 2), new Color(255, 255, 255, fade));
            ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
