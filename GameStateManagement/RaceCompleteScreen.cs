/*
 * Shows the podium after a race, then, on a second confirm, the competition results, and then
 * moves on to the next party screen. The constructor sorts players by their last race position and
 * puts the top three on the dancing galdalor figures on the podium. LoadGraphicsContent sets up the
 * camera and starts the cheering cue, and Update animates the figures and the results table.
 * HandleInput and Draw both branch on galdalorToggle. The first confirm switches from the podium to
 * the results, or to the main menu after a single-round game. The second confirm clears race
 * stats, ranks party players by points, lays out their columns, adds PartyFinishScreen or
 * PartyScreen, stops the cheering and rotates control.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using DrasaZo;

namespace GameStateManagement
{
    /// <summary>
    /// Shows the podium after a race and then the competition results.
    /// </summary>
    class RaceCompleteScreen : GameScreen
    {
        ContentManager content;
        Model podium;
        Texture2D podiumTexture;
        Cue cheering;
        Matrix view, proj, viewProj;
        FireWorks fWorks = new FireWorks();
        PodiumAwards Awards = new PodiumAwards();

        /// <summary>
        /// False while the podium is shown; set to true by the first confirm and never reset by
        /// this screen.
        /// </summary>
        bool galdalorToggle = false;

        /// <summary>
        /// Seconds active: GameScreen's timer.
        /// </summary>
        float AliveTimer { get { return animationTimer; } }
        
        public RaceCompleteScreen()
        {
            this.BackMode = BackgroundMode.Checker;
            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // OrderBy is ascending and stable, so the lowest LastRacePosition comes first and ties
            // keep the InGamePlayers order.
            PlayerObject[] sortPlayers = ScreenManager.colMan.players.InGamePlayers.OrderBy(s => s.stats.LastRacePosition).ToArray();

            // With fewer than three players only that many figures get a player; the rest keep the
            // null set just below.
            int racersOnPodium = sortPlayers.Length <3?sortPlayers.Length:3;

            DancingGaldalor[] dirchs = ScreenManager.colMan.galdalors;

            // Every figure is cleared first so none keeps a player from an earlier race.
            foreach (DancingGaldalor dir in dirchs)
            {
                dir.player = null;
            }
            
            for (int i = 0; i < racersOnPodium; i++)
            {
                dirchs[i].player = sortPlayers[i];
            }
            //Your win
            dirchs[0].position.Z = 0.6f;

            //runner upt
            dirchs[1].position.Z = 0.3f;
            // The camera looks along +Y with Z up, so -X shows on the left of the screen and +X on
            // the right.
            dirchs[1].position.X = -1.2f;
            
            //3rd
            dirchs[2].position.Z = 0.1f;
            dirchs[2].position.X = 1.2f;
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);
            podiumTexture = content.Load<Texture2D>("Content/Fighters/PodiumTex");
            podium = content.Load<Model>("Content/Fighters/Podium");
            float aspectRatio = ScreenManager.colMan.device.Viewport.AspectRatio;
            float fieldOfView = MathHelper.ToRadians(45.0f) ;
            float nearClipPlane = 0.01f;
            float farClipPlane = 50.0f;
            // The camera sits at (0,-4,2) looking at (0,0,1), and clip planes of 0.01 and 50 frame
            // the podium scene.
            view = Matrix.CreateLookAt(new Vector3(0.0f, -4, 2), new Vector3(0, 0, 1), Vector3.UnitZ);
            proj = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearClipPlane, farClipPlane);
            viewProj = view * proj;

            ScreenManager.colMan.worldLightPostion = new Vector4(0, -10, 10, 1);

            // The cue plays until the second confirm in HandleInput stops it.
            cheering = ScreenManager.colMan.audioManager.soundBank.GetCue("PodiumRace");
            cheering.Play();
        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content is unloaded only when unloadAllContent is set.
            if (unloadAllContent)
                content.Unload();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Nothing animates while the screen is not active.
            if (IsActive)
            {
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                ScreenManager.colMan.resultsTable.Update(elapsed);
                DancingGaldalor[] dirchs = ScreenManager.colMan.galdalors;

                foreach (DancingGaldalor dir in dirchs)
                {
                    dir.Update(elapsed);
                }
                Awards.Update(elapsed, dirchs);
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            // All input is ignored until AliveTimer passes 1.0.
            if (AliveTimer > 1.0f)
            {
                if (input.StartGame || input.PauseGame || input.MenuSelect)
                {
                    if (!galdalorToggle)
                    {
                        galdalorToggle = true;
                        this.BackMode = BackgroundMode.Galdalors;
                        // After a single-round game the first confirm also returns to player
                        // select and adds MainMenuScreen on top, and this screen stays open
                        // beneath it.
                        if (ScreenManager.colMan.options.MaxPartyRoundCount == 1)
                        {
                            ScreenManager.colMan.options.State = GameState.PlayerSelect;
                            this.ScreenManager.AddScreen(new MainMenuScreen());
                        }
                    }
                    else
                    {
                        foreach (PlayerObject p in ScreenManager.colMan.players.InGamePlayers)
                        {
                            p.stats.ClearRaceStats();   
                        }

                        int pos = 0;
                        // Descending by PartyPoints.Total, so the points leader gets CompPosition
                        // 0.
                        foreach (PlayerObject p in ScreenManager.colMan.players.InPartyPlayers.OrderByDescending(s => s.PartyPoints.Total))
                        {
                            p.stats.CompPosition = pos;
                            // Columns are 200 pixels apart and centred on the viewport. With width
                            // 1280 and 4 players, 640 - 400 + 100 + 200 * pos gives 340, 540, 740
                            // and 940, which is symmetric about 640.
                            int cPos = (ScreenManager.colMan.device.Viewport.Width / 2) - PartyPoints.listWidth * ScreenManager.colMan.players.InPartyPlayers.Length / 2 + PartyPoints.halfListWidth + PartyPoints.listWidth * pos;
                            p.PartyPoints.SetListCentre(cPos);
                            pos++;
                        }

                        // The results end once PartyRoundCount exceeds MaxPartyRoundCount; this
                        // screen never changes PartyRoundCount.
                        if (ScreenManager.colMan.options.PartyRoundCount > ScreenManager.colMan.options.MaxPartyRoundCount)
                        {
                            this.ScreenManager.AddScreen(new PartyFinishScreen());
                        }
                        else
                        {
                            this.ScreenManager.AddScreen(new PartyScreen());
                        }
                        // AsAuthored stops the cue using its authored stop behaviour rather than
                        // cutting it off.
                        cheering.Stop(AudioStopOptions.AsAuthored);
                        PassOnPlayerControl();
                        this.ExitScreen();
                    }
                }
            }
        }

        /// <summary>
        /// Hands control to the next human in InPartyHumanPlayers, wrapping to the first: with 3
        /// humans and control at index 2, the index becomes 3 and wraps to 0. The search expects
        /// the current holder to be in that list; if no one holds control, nothing changes.
        /// </summary>
        private static void PassOnPlayerControl()
        {
            if (ScreenManager.colMan.options.PlayerWithControl == null)
                return;
            int humanIndex = 0;

            while (ScreenManager.colMan.players.InPartyHumanPlayers[humanIndex] != ScreenManager.colMan.options.PlayerWithControl)
            {
                humanIndex++;
            }
            humanIndex++;
            if (humanIndex >= ScreenManager.colMan.players.InPartyHumanPlayers.Length)
            {
                humanIndex = 0;
            }
            ScreenManager.colMan.options.PlayerWithControl = ScreenManager.colMan.players.InPartyHumanPlayers[humanIndex];
        }

        public override void Draw(GameTime gameTime)
        {

            // Only depth is cleared, so the background drawn beneath this screen stays.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            GameplayScreen.SetDeviceRenderState(ScreenManager.colMan.device);

            byte fade = TransitionAlpha;
            Color col = new Color(255, 255, 255, fade);

            DancingGaldalor[] dirchs = ScreenManager.colMan.galdalors;

            if (!galdalorToggle)
            {
                // The podium model is rotated 180 degrees about Z to face the camera.
                ScreenManager.colMan.players.DrawModel(ScreenManager.colMan.device, viewProj, Matrix.CreateRotationZ(MathHelper.ToRadians(180.0f)), 0, 1.0f, podiumTexture, podium, null, Vector4.One, false, 1.0f);

                foreach (DancingGaldalor dir in dirchs)
                {
                    dir.Draw(view, proj);
                }
                this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                Awards.Draw(ScreenManager.SpriteBatch, col, dirchs);
                this.ScreenManager.SpriteBatch.End();
            }
            else
            {
                ShowsLogo = false;
                // The results table and title are drawn only for multi-round games; a single-round
                // game shows just the base drawing here.
                if (ScreenManager.colMan.options.MaxPartyRoundCount > 1)
                {
                    SpriteBatch sBat = this.ScreenManager.SpriteBatch;
                    sBat.Begin(SpriteBlendMode.AlphaBlend);
                    string title = "Comp Complete";

                    ScreenManager.colMan.resultsTable.Draw(sBat, col, ShadowColour);
                    Viewport baseVP = this.ScreenManager.GraphicsDevice.Viewport;
                    Vector2 titleSize = ScreenManager.Font.MeasureString(title);
                    this.ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, title, new Vector2(baseVP.Width / 2 - titleSize.X / 2, 20), col, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                    this.ScreenManager.SpriteBatch.End();
                }
                base.Draw(gameTime);
            }

        }
    }
}
