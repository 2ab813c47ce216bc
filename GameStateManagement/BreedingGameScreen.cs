/*
 * Runs a breeding session as a game screen: on load it fixes the level to "0", fills every player
 * slot with a ControlType.NNet player marked in game and racing, resets the level and turns off
 * the fixed time step. Update advances the shared simulation only after the screen has been active
 * for half a second, and Draw eases the camera toward a fixed spot before drawing the level.
 * Pausing pushes a pause menu screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrasaZo;

namespace GameStateManagement
{
    public class BreedingGameScreen : GameScreen
    {
        ContentManager content;

        float startDelay = 0;

        public BreedingGameScreen()
        {
            // The screen fades in and out over half a second.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        public override void LoadGraphicsContent(bool loadAllContent)
        {

            // actual level from options table,
            string levelFileName = "0";

            ScreenManager.colMan.options.CurrentLevel = levelFileName;
            ScreenManager.colMan.options.State = GameState.Breeding;

                        
                   

            //set all players to active
            for (int i = 0; i < ScreenManager.colMan.players.maxObjects; i++)
            {
                // One player is created per slot up to maxObjects, and objects[i] is read as the
                // player made in that pass before it is flagged as in game and racing.
                ScreenManager.colMan.players.New(0, 0, 0, ControlType.NNet);

                PlayerObject p = ScreenManager.colMan.players.objects[i] as PlayerObject;
                p.inGame = true;
                p.state = GameState.Race;
            }
            ScreenManager.colMan.players.SetInGamePlayers();

            if (loadAllContent)
            {
                // The content manager exists only after a full load, and UnloadGraphicsContent
                // unloads it only on a full unload.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services);
            }

            ScreenManager.Game.IsFixedTimeStep = false;
            ScreenManager.Game.IsMouseVisible = true;

            ScreenManager.colMan.ResetLevel();

            // Race state is applied again to every in-game player after ResetLevel.
            foreach (PlayerObject p in ScreenManager.colMan.players.InGamePlayers)
            {
                p.state = GameState.Race;
            }

        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent) content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // startDelay counts active time; the simulation runs once it passes 0.5 s, about
                // 30 frames at 60 fps, and it falls back to 0 whenever the screen is inactive, so
                // each return waits again.
                startDelay += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (startDelay > 0.5)
                {
                    float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                    ScreenManager.colMan.Update(elapsedTime);
                }
            }
            else
            {
                startDelay = 0;
            }
        }
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
            {
                // Pause pushes a pause menu on top of this screen without removing it.
                ScreenManager.AddScreen(new PauseMenuScreen());
            }
        }
        public override void Draw(GameTime gameTime)
        {
            SetupCamera((float)gameTime.ElapsedGameTime.TotalSeconds);
            ScreenManager.colMan.Draw(ScreenManager.colMan.view, ScreenManager.colMan.proj);

            // During a transition the back buffer is darkened by the inverse of TransitionAlpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

            base.Draw(gameTime);
        }

        void SetupCamera(float deltaTime)
        {
            //Camera Settings
            float screenRatio = (float)ScreenManager.GraphicsDevice.Viewport.Width / (float)ScreenManager.GraphicsDevice.Viewport.Height;

            float fieldOfView = MathHelper.PiOver4;
            float nearClip = 0.01f;
            float farClip = 1000.0f;

                //default camera setting relative to level
            float camX = 100;
            float camY = 100;
            float camZ = 240;

            if (!ScreenManager.colMan.players.AllDead() && !ScreenManager.colMan.InEditMode)
            {

            }
                        
            //apply smoothing
            float scalar = deltaTime * 10;

            // Each axis moves deltaTime * 10 of its remaining gap per frame, about a sixth at 60
            // fps, so the camera eases toward (100, 100, 240).
            ScreenManager.cameraPosition.X += (camX - ScreenManager.cameraPosition.X) * scalar;
            ScreenManager.cameraPosition.Y += (camY - ScreenManager.cameraPosition.Y) * scalar;
            ScreenManager.cameraPosition.Z += (camZ - ScreenManager.cameraPosition.Z) * scalar;


            // The target shares the camera's X and Y on the z = 0 plane, so the view looks
            // straight down the negative Z axis with Y up.
            ScreenManager.colMan.view = Matrix.CreateLookAt(ScreenManager.cameraPosition, new Vector3(ScreenManager.cameraPosition.X, ScreenManager.cameraPosition.Y, 0), new Vector3(0, 1, 0));

            
        }   

        /// <summary>
        /// Sets blend factors for standard alpha blending, culls counter-clockwise faces and
        /// enables depth buffering and multisample antialiasing; it is static, so any code holding
        /// the device can call it.
        /// </summary>
        public static void SetDeviceRenderState(GraphicsDevice device)
        {

            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            device.RenderState.DepthBufferEnable = true;
            device.RenderState.MultiSampleAntiAlias = true;
        }
    }
}
