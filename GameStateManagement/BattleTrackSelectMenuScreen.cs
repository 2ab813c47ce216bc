/*
 * Menu screen that lists three battle arenas plus Back and shows the highlighted arena's
 * background in the centre of the screen. Update reloads that preview only when the highlighted
 * entry changes, keeping the last one in currentLevel. Choosing an arena stores its index as a
 * string in the shared game options. It then runs StartGame through a loading screen, which adds
 * the battle screen and closes this menu. Back opens a menu chosen by the options' game type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace GameStateManagement
{
    class BattleTrackSelectMenuScreen : MenuScreen
    {
        Texture2D levelTexture = null;
        /// <summary>
        /// Starts at 10, an index no entry has, so the first Update on an arena entry loads its
        /// preview.
        /// </summary>
        int currentLevel = 10;

        /// <summary>
        /// The order here must match the cases in OnSelectEntry and the B0Tex to B2Tex preview
        /// names.
        /// </summary>
        string[] levelNames = { "Dang!", "Combat", "Battle 2" };

        public BattleTrackSelectMenuScreen()
            : base()
        {

            int i = 0;
            foreach (string s in levelNames)
            {

                
                    MenuEntries.Add(new MenuEntry(s));
                    i++;

            }
            MenuEntries.Add(new MenuEntry("Back"));
            ShowsLogo = false;
            IsPopup = false;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Back sits at index levelNames.Length, which is 3, so it clears the preview instead
            // of loading a texture.
            if (this.selectedEntry == this.levelNames.Length)
            {
                levelTexture = null;
            }
            else if (this.currentLevel != this.selectedEntry)
            {
                // Example: highlighting "Combat" (index 1) loads Content\BackGrounds\B1Tex.
                levelTexture = this.ScreenManager.Content.Load<Texture2D>("Content\\BackGrounds\\B" + this.selectedEntry + "Tex");
            }
                        
            // Stored every frame, including on Back, so moving from Back to an arena reloads that
            // arena's preview.
            currentLevel = this.selectedEntry;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        protected override void OnSelectEntry(int entryIndex)
        {
            var gameOptions = ScreenManager.colMan.options;

            switch (entryIndex)
            {
                case 0:
                case 1:
                case 2:
                    // The level is stored as its index string, e.g. "2" for "Battle 2".
                    gameOptions.CurrentLevel = entryIndex.ToString();
                    // StartGame runs as the loading screen's callback, not directly here.
                    LoadingScreen.Load(this.ScreenManager, this.StartGame, true);
                    break;
                case 3: //back
                    OnCancel();
                    break;
            }
        }

        void StartGame(object sender, EventArgs e)
        {
           var gameOptions = ScreenManager.colMan.options;

           this.ScreenManager.AddScreen(gameOptions.StartBattle());

            // ExitScreen comes after AddScreen, so the battle screen is already added when this
            // menu leaves.
            ExitScreen();
        }

        protected override void OnCancel()
        {
            var gameOptions = ScreenManager.colMan.options;

            // Any game type other than these three adds no screen, but the menu still exits below.
            switch (gameOptions.GameType)
            {
                case DrasaZo.GameType.Race:
                    this.ScreenManager.AddScreen(new RaceTrackSelectMenuScreen());
                    break;
                case DrasaZo.GameType.Battle:
                case DrasaZo.GameType.TimeTrial:
                    this.ScreenManager.AddScreen(new ModeMenuScreen());
                    break;
            }

            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // TransitionAlpha is used as the alpha, so the preview and settings fade with the
            // screen transition.
            Color color = new Color(255, 255, 255, TransitionAlpha);
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            if (levelTexture != null)
            {
                Viewport screen = GameStateManagement.ScreenManager.colMan.device.Viewport;
                // The preview is drawn at 512x512, centred. On an 800x600 viewport its top-left
                // corner is (144, 44).
                spriteBatch.Draw(levelTexture, new Rectangle((screen.Width-512)/2, (screen.Height-512)/2, 512, 512), color);
            }
            ScreenManager.colMan.GameSettings.Draw(spriteBatch, color);
            spriteBatch.End();
        }
    }
}
