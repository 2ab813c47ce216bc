/*
 * A menu for choosing a single track, with one entry per level name followed by Back. Moving the
 * selection loads that track's preview picture, and Draw shows it centred with a trial lock badge
 * and three difficulty-star slots. Choosing a track stores its index as the current level and
 * starts loading. When loading finishes, StartGame opens the screen for the chosen game type. Back
 * and cancel return to the menu that fits the series and game type. The code takes index 10 to be
 * Back, so it expects exactly ten level names.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrasaZo;

namespace GameStateManagement
{
    class SingleTrackSelectMenuScreen : MenuScreen
    {
        /// <summary>
        /// Starts at 10 so that the first Update with a selection other than 10 differs from it and
        /// loads a preview.
        /// </summary>
        int currentLevel = 10;
        Texture2D levelTexture;
        Texture2D difficultyStarFull;
        Texture2D difficultyStarEmpty;
        Texture2D difficultyLabel;
        public SingleTrackSelectMenuScreen()
            : base()
        {
            int count = 0;
            const bool ALWAYS_UNLOCKED = true;
            foreach (string level in FloorsCollection.levelNames)
            {
                // The third argument is true from the sixth level on, which marks indexes 5–9 as
                // locked in the trial.
                MenuEntries.Add(new MenuEntry(level, ALWAYS_UNLOCKED, count > 4));
                count++;
            }
            MenuEntries.Add(new MenuEntry("Back"));
            ShowsLogo = false;
        }
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            difficultyLabel = ScreenManager.Content.Load<Texture2D>(@"Content\Img\DStarFont");
            difficultyStarEmpty = ScreenManager.Content.Load<Texture2D>(@"Content\Img\DStarEmpty");
            difficultyStarFull = ScreenManager.Content.Load<Texture2D>(@"Content\Img\DStarFull");
            base.LoadGraphicsContent(loadAllContent);
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Back has no preview. A new selection loads "<index>Tex" from Content\BackGrounds;
            // for example, moving to entry 3 loads "3Tex".
            if (selectedEntry == 10) levelTexture = default(Texture2D);
            else if(currentLevel != selectedEntry) levelTexture = ScreenManager.Content.Load<Texture2D>(@"Content\BackGrounds\" + selectedEntry + "Tex");
            currentLevel = selectedEntry;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);
            GameOptions options = ScreenManager.colMan.options;
            
            
            // Tracks 0–4 always start. Tracks 5–9 do nothing in the trial version, and 10 (Back)
            // acts as cancel.
            switch (entryIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    options.CurrentLevel = entryIndex.ToString();
                    LoadingScreen.Load(ScreenManager, StartGame , true);
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    if (ScreenManager.colMan.isTrial) break;
                    options.CurrentLevel = entryIndex.ToString();
                    LoadingScreen.Load(ScreenManager, StartGame , true);
                    break;
                case 10:
                    OnCancel();
                    break;
            }
        }

        /// <summary>
        /// Runs as the loading callback. It adds the screen for the game type from options; Drag
        /// adds none. The menu exits in every case.
        /// </summary>
        private void StartGame(object sender, EventArgs e)
        {
            GameOptions options = ScreenManager.colMan.options;
            switch (options.GameType)
            {
                case GameType.Race:
                    ScreenManager.AddScreen(options.StartRace());
                    break;
                case GameType.Battle:
                    ScreenManager.AddScreen(options.StartBattle());
                    break;
                case GameType.Drag:
                    break;
                case GameType.TimeTrial:
                    ScreenManager.AddScreen(options.StartTimeTrial());
                    break;
            }

            ExitScreen();
        }
       /// <summary>
       /// The Party series returns to a menu chosen by game type; any other series goes to
       /// CCMenuScreen. The menu exits afterwards.
       /// </summary>
       protected override void OnCancel()
        {
            GameOptions options = ScreenManager.colMan.options;
            if(ScreenManager.colMan.options.Series == GameSeries.Party)
            {
                switch(options.GameType)
                {
                    case GameType.Race:
                        ScreenManager.AddScreen(new RaceTrackSelectMenuScreen());
                        break;
                    case GameType.Battle:
                        ScreenManager.AddScreen(new ModeMenuScreen());
                        break;
                    case GameType.TimeTrial:
                        ScreenManager.AddScreen(new CCMenuScreen());
                        break;
                }
            }
            else
            {
                ScreenManager.AddScreen(new CCMenuScreen());
            }
            ExitScreen();
        }


        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // TransitionAlpha fades the preview, badge, stars and settings along with the screen's
            // transition.
            byte fade = TransitionAlpha;
            Color alphaColor = new Color(255, 255, 255, fade);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            if (levelTexture != default(Texture2D))
            {
                Viewport viewport = GameStateManagement.ScreenManager.colMan.device.Viewport;
                // The 512×512 preview is centred in the viewport; the lock badge takes its
                // top-left 128×128 corner.
                spriteBatch.Draw(levelTexture, new Rectangle((viewport.Width - 512) / 2, (viewport.Height - 512) / 2, 512, 512), alphaColor);
                if (ScreenManager.colMan.isTrial && MenuEntries[selectedEntry].IsTrialLocked)
                {
                    spriteBatch.Draw(ScreenManager.colMan.trialLockTex, new Rectangle((viewport.Width - 512) / 2, (viewport.Height - 512) / 2, 128, 128), alphaColor);
                }
                if (selectedEntry < 10)
                {
                    int starOffset = 66;
                    int difficulty = FloorsCollection.levelStars[selectedEntry];
                    // Stars start 285 px right of the preview's left edge and 480 px down. The
                    // difficulty label is drawn so that it ends at that point.
                    int x = (viewport.Width - 512) / 2 + 285;
                    int y = (viewport.Height - 512) / 2 + 480;
                    spriteBatch.Draw(this.difficultyLabel, new Rectangle(x - this.difficultyLabel.Width, y, this.difficultyLabel.Width, 64), alphaColor);
                    
                    // The level's star count fills slots from the left, and empty stars fill the
                    // rest up to three. Example: 2 stars puts full stars at x and x+66 and an
                    // empty one at x+132.
                    for (int i = 0; i < difficulty; i++)
                    {
                        spriteBatch.Draw(difficultyStarFull, new Rectangle(x + starOffset * i, y, 64, 64), alphaColor);
                    }
                    for (int i = difficulty; i < 3; i++)
                    {
                        spriteBatch.Draw(difficultyStarEmpty, new Rectangle(x + starOffset * i, y, 64, 64), alphaColor);
                    }

                }
            }
            // The game settings panel is drawn for every game type except TimeTrial.
            if (GameStateManagement.ScreenManager.colMan.options.GameType != GameType.TimeTrial)
            {
                GameStateManagement.ScreenManager.colMan.GameSettings.Draw(spriteBatch, alphaColor);
            }
            spriteBatch.End();
        }
    }
}
