/*
 * Runs the race itself. Loading resets and starts the level through colMan, then plays the
 * race-start cue. Each active Update waits until half a second has built up, then advances the
 * simulation and audio. When the level finishes or fails, Update pushes a background screen plus a
 * result screen and exits. Draw rebuilds the camera from the frame's elapsed time, renders the
 * level and fades to black during transitions, while a pause or start press pushes the pause menu.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

using DrasaZo;

namespace GameStateManagement
{
    public partial class GameplayScreen : GameScreen
    {
        #region Fields

        private ContentManager content;

        /// <summary>
        /// Seconds of active time built up; it drops back to zero whenever the screen is inactive,
        /// so resuming from a pause waits another half second.
        /// </summary>
        float startDelay = 0;

        #endregion

        #region Initialization

        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(1.5);
        }

        /// <summary>
        /// Only the ContentManager depends on loadAllContent; the level reset, the start and the
        /// race cue run on every call, in the order reset, PreRace state, start.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {

            if (loadAllContent)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services);
            }

            ScreenManager.Game.IsFixedTimeStep = false;
            ScreenManager.Game.IsMouseVisible = true;

            ScreenManager.colMan.ResetLevel();
            ScreenManager.colMan.options.State = GameState.PreRace;

            ScreenManager.colMan.StartLevel();
            ScreenManager.colMan.audioManager.StopMenuMusic();

            ScreenManager.colMan.audioManager.soundBank.PlayCue("RaceStart");
        }
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
                content.Unload();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                startDelay += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // At 60 frames per second each frame adds about 0.0167, so the 31st active frame
                // is the first one to simulate.
                if (startDelay > 0.5f)
                {
                    float deltaT = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    ScreenManager.colMan.Update(deltaT);
                    ScreenManager.colMan.audioManager.Update(gameTime);

                    // LevelFinished is tested first, so a level that reports both finished and
                    // failed goes to the transition screen.
                    if (ScreenManager.colMan.LevelFinished(deltaT))
                    {
                        //Level complete, do transition screen
                        ScreenManager.colMan.FinishLevel();

                        // BackgroundScreen is added before the result screen in both branches, and
                        // this screen then exits.
                        ScreenManager.AddScreen(new BackgroundScreen());
                        ScreenManager.AddScreen(new LevelTransitionScreen());
                        ExitScreen();
                    }
                    else if (ScreenManager.colMan.LevelFailed())
                    {
                        ScreenManager.AddScreen(new BackgroundScreen());
                        ScreenManager.AddScreen(new LevelFailScreen());
                        ExitScreen();
                    }
                }
            }
            else
            {
                // Any inactive frame, such as one spent under the pause menu, restarts the
                // half-second wait.
                startDelay = 0;
            }
        }


        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // An open system guide also counts as a pause request, along with Escape, Space, Back
            // or Start.
            if (input.PauseGame || input.StartGame || Guide.IsVisible)
            {
                ScreenManager.AddScreen(new PauseMenuScreen());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The camera eases toward its target using the draw call's elapsed time, not Update's.
            SetupCamera((float)gameTime.ElapsedGameTime.TotalSeconds);

            ScreenManager.colMan.Draw(ScreenManager.colMan.view, ScreenManager.colMan.proj);

            if (TransitionPosition > 0)
            {
                // TransitionAlpha 255 gives a fade of 0, and TransitionAlpha 0 gives full black.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
            base.Draw(gameTime);
        }

        private void SetupCamera(float deltaTime)
        {
            float NEAR_CLIP = 1f;
            float FAR_CLIP = 1500;

            // For example, a 1280 by 720 viewport gives about 1.78.
            float ASPECT_RATIO = (float)(ScreenManager.GraphicsDevice.Viewport.Width) / (float)(ScreenManager.GraphicsDevice.Viewport.Height);
            float FIELD_OF_VIEW = (float)Math.PI / 4;

            if (ScreenManager.colMan.players.AllDead() || ScreenManager.colMan.InEditMode)
            {

            }

            // Each call closes deltaTime times 10 of the remaining gap: at 60 frames per second
            // that is about 17 percent per frame, and at 0.1 seconds the camera lands on the
            // target.
            float smoothFactor = deltaTime * 10;
            ScreenManager.colMan.editCamPos += (ScreenManager.colMan.editCamTargetPos - ScreenManager.colMan.editCamPos) * smoothFactor;
            // Looks straight down the Z axis at the point below the camera on the Z = 0 plane,
            // with Y as up.
            ScreenManager.colMan.view = Matrix.CreateLookAt(ScreenManager.colMan.editCamPos, new Vector3(ScreenManager.colMan.editCamPos.X, ScreenManager.colMan.editCamPos.Y, 0), new Vector3(0, 1, 0));
            ScreenManager.colMan.proj = Matrix.CreatePerspectiveFieldOfView(FIELD_OF_VIEW, ASPECT_RATIO, NEAR_CLIP, FAR_CLIP);
        }


        /// <summary>
        /// Static form used by other screens, such as the level transition screen. Unlike the
        /// instance method, it leaves alpha blending, depth writes and the game's timing and mouse
        /// settings as they are.
        /// </summary>
        public static void SetDeviceRenderState(GraphicsDevice device)
        {
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            device.RenderState.DepthBufferEnable = true;
        }


        #endregion

    }
}
