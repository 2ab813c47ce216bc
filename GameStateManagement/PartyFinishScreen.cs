/*
 * Runs the closing ceremony for a finished party. It ranks the party's players and seats up to
 * three of them on the podium dancers. Each frame it advances the fireworks, dancers and awards,
 * then draws them from a fixed camera under a fading title. Ranking and dancer placement happen
 * once in the constructor, while the camera, podium assets and cheering cue are set up in
 * LoadGraphicsContent. HandleInput ends the screen, saving a sole human player's best award before
 * returning to the main menu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using DrasaZo;

namespace GameStateManagement
{
    class PartyFinishScreen : GameScreen
    {
        /// <summary>
        /// Created on the first load and reused afterwards; it is unloaded only when all content is
        /// released.
        /// </summary>
        ContentManager content;
        Model podium;
        Texture2D podiumTexture;
        Matrix view, proj, viewProj;
        Cue cheering;
        FireWorks fWorks = new FireWorks();
        PodiumAwards Awards = new PodiumAwards();

        public PartyFinishScreen()
        {
            BackMode = BackgroundMode.Stars;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Sorts ascending by championship position, so index 0 is the winner and takes the top
            // step.
            PlayerObject[] players = ScreenManager.colMan.players.InPartyPlayers
                                                    .OrderBy(p => p.stats.CompPosition)
                                                    .ToArray();

            // Under this option, ranking by lapPosition replaces the overall championship
            // standing.
            if (ScreenManager.colMan.options.WinnerTakesItAll) 
            players = ScreenManager.colMan.players.InPartyPlayers
                                                    .OrderBy(p=>p.lapPosition)
                                                    .ToArray();

            // Caps the podium at three places; with one or two players the remaining dancers keep
            // a null player.
            int racersOnPodium = players.Length < 3 ? players.Length : 3;
            DancingGaldalor[] galdalors = ScreenManager.colMan.galdalors;
            // Clears every dancer first so none keeps a racer from an earlier ceremony.
            foreach (DancingGaldalor d in galdalors)
                d.player = null;

            for (int i = 0; i < racersOnPodium; i++)
                galdalors[i].player = players[i];

            // Places first in the middle and highest (Z 0.6), second to the left at X -1.2 and Z
            // 0.3, and third to the right at X 1.2 and Z 0.1. These writes need at least three
            // dancers in the array even when fewer players took part.
            galdalors[0].position.Z = 0.6f;
            galdalors[1].position.Z = 0.3f;
            galdalors[1].position.X = -1.2f;
            galdalors[2].position.Z = 0.1f;
            galdalors[2].position.X = 1.2f;
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);
            podiumTexture = content.Load<Texture2D>("Content/Fighters/PodiumTex");
            podium = content.Load<Model>("Content/Fighters/Podium");
            float aspectRatio = ScreenManager.colMan.device.Viewport.AspectRatio;
            float fieldOfView = MathHelper.PiOver4;
            float nearClipPlane = 0.01f;
            float farClipPlane = 50f;
            // The camera sits 4 units back and 2 up, looking at a point 1 unit above the origin
            // with Z as up; viewProj is cached for the podium draw.
            view = Matrix.CreateLookAt(new Vector3(0, -4, 2), new Vector3(0, 0, 1), Vector3.UnitZ);
            proj = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearClipPlane, farClipPlane);
            viewProj = view * proj;
            // Moves the shared light in front of and above the podium for this scene.
            ScreenManager.colMan.worldLightPostion = new Vector4(0f, -10f, 10f, 1);
            ScreenManager.colMan.audioManager.StopMenuMusic();
            // The cue is kept so it can be stopped when the player leaves.
            cheering = ScreenManager.colMan.audioManager.soundBank.GetCue("PodiumComp");
            cheering.Play();

        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
                content.Unload();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {
                float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                fWorks.Update(deltaTime);
                DancingGaldalor[] galdalors = ScreenManager.colMan.galdalors;
                foreach (DancingGaldalor d in galdalors)
                    d.Update(deltaTime);
                // Awards only advance once the transition-on has fully finished and
                // TransitionPosition has reached 0.
                if (TransitionPosition == 0f)
                {
                    Awards.Update(deltaTime, galdalors);
                }
            }
        }
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Start, pause or select each leave the screen, but only once animationTimer exceeds 1.
            if (animationTimer > 1.0f && (input.StartGame || input.PauseGame || input.MenuSelect))
            {
                // The best award is recorded only when exactly one human took part; with several
                // humans nothing is stored.
                if (ScreenManager.colMan.players.InPartyHumanPlayers.Length == 1)
                {
                    Award award = ScreenManager.colMan.players.InPartyHumanPlayers[0].stats.CurrentAward;
                    // Awards are compared as integers, so a higher enum value counts as better;
                    // the stored entry for this class and series is only ever raised.
                    if ((int)award > (int)ScreenManager.colMan.options.Awards[(int)ScreenManager.colMan.options.Class, (int)ScreenManager.colMan.options.Series])
                    {
                        ScreenManager.colMan.options.Awards[(int)ScreenManager.colMan.options.Class, (int)ScreenManager.colMan.options.Series] = award;
                    }

                    // Saving is skipped when no storage device is connected, so a raised award
                    // then lives only in memory.
                    if (ScreenManager.colMan.storageDevice != null && ScreenManager.colMan.storageDevice.IsConnected)
                    {
                        ScreenManager.colMan.options.SaveDefaults();
                    }
                }  
                // Sets the state and queues the menu before stopping the cheer and exiting this
                // screen.
                ScreenManager.colMan.options.State = GameState.PlayerSelect;
                ScreenManager.AddScreen(new MainMenuScreen());
                cheering.Stop(AudioStopOptions.AsAuthored);
                ExitScreen();
            }
        }
        public override void Draw(GameTime gameTime)
        {    
            // Clears only depth, so the star background already drawn stays visible.
            this.ScreenManager.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1f, 0);
            GameplayScreen.SetDeviceRenderState(ScreenManager.colMan.device);
            // The title and award text fade with the screen transition through this alpha.
            byte fade = TransitionAlpha;
            Color colour = new Color(255, 255, 255, fade);
            fWorks.Draw(view, proj);
            // The podium model is turned half a turn about Z.
            ScreenManager.colMan.players.DrawModel(ScreenManager.colMan.device, viewProj, Matrix.CreateRotationZ(MathHelper.ToRadians(180)), 0, 1f, podiumTexture, podium, null, Vector4.One, false, 1f);

            DancingGaldalor[] galdalors = ScreenManager.colMan.galdalors;
            foreach (DancingGaldalor d in galdalors)
                d.Draw(view, proj);

            this.ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            string title = "Party Complete";
            Vector2 titleSize = ScreenManager.Font.MeasureString(title);
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, title, new Vector2(viewport.Width / 2 - titleSize.X / 2, 20), colour);

            // Awards are drawn inside the same sprite batch as the title and share its fade
            // colour.
            Awards.Draw(ScreenManager.SpriteBatch, colour, galdalors);

            this.ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
