using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrasaZo;

namespace GameStateManagement
{
    public class GameplayScreen : GameScreen
    {
        const int padX = 43;
        const int padY = 30;

        ContentManager content;
        Texture2D heart;
        Texture2D[] playerNumbers;
        Vector2[] numberPositions;
        Vector2[] scorePositions;
        public static Rectangle viewRect;
        float startDelay = 0;
        
        public GameplayScreen()
        {
            TransitionOnTime  = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            SetDeviceRenderState();

            if (loadAllContent)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services);

                heart = content.Load<Texture2D>("Content\\Img\\heart");
                playerNumbers = new Texture2D[4];
                for (int i = 0; i < 4; i++)
                    playerNumbers[i] = content.Load<Texture2D>("Content\\Img\\p" + (i + 1));

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

                numberPositions = new Vector2[4];
                numberPositions[0] = new Vector2(padX, padY);
                numberPositions[1] = new Vector2(viewport.Width - 64 - padX, padY);
                numberPositions[2] = new Vector2(padX, viewport.Height - 64 - padY);
                numberPositions[3] = new Vector2(viewport.Width - 64 - padX, viewport.Height - 64 - padY);

                scorePositions = new Vector2[4];
                scorePositions[0] = new Vector2(1, 0);
                scorePositions[1] = new Vector2(-1, 0);
                scorePositions[2] = new Vector2(1, -1);
                scorePositions[3] = new Vector2(-1, -1);
            }

            ScreenManager.colMan.ResetLevel();
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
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
                startDelay += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (startDelay > 0.5)
                {
                    float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    ScreenManager.colMan.Update(deltaTime);

                    if (ScreenManager.colMan.LevelFinished(deltaTime))
                    {
                        ScreenManager.AddScreen(new LevelTransitionScreen());
                    }
                    else if (ScreenManager.colMan.LevelFailed())
                    {
                        ScreenManager.AddScreen(new LevelFailScreen());
                    }
                }
            }
            else
            {
                startDelay = 0;
            }
        }

        /// <summary>
        /// Lets the game respond to player input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

                if (input.PauseGame)
                {
                    // Pause the game and show the pause menu.
                    ScreenManager.AddScreen(new PauseMenuScreen());
                }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Clear frame buffer and Z-buffer
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            SetupCamera((float)gameTime.ElapsedGameTime.TotalSeconds);
            
            ScreenManager.colMan.Draw(ScreenManager.view, ScreenManager.proj);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            
            for (int i = 0; i < 4; i++)
            {
                PlayerObject player = (PlayerObject)ScreenManager.colMan.players.objects[i];
                if (player.inGame)
                {
                    Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                    ScreenManager.SpriteBatch.Draw(playerNumbers[i], numberPositions[i], Color.White);

                    Vector2 stringSize = ScreenManager.Font.MeasureString(player.score.ToString());

                    int x, y = 0;

                    if (scorePositions[i].X > 0)
                    {
                        x = 64 + 49;
                    }
                    else
                    {
                        x = viewport.Width - 70 - 32 - padX;
                    }

                    if (scorePositions[i].Y == 0)
                    {
                        y = padY;
                    }
                    else
                    {
                        y = viewport.Height - 32 - padY;
                    }

                    for (int j = 0; j < player.life; j++)
                    {
                        ScreenManager.SpriteBatch.Draw(heart, new Vector2(x + scorePositions[i].X * 25 * j, y), Color.White);
                    }

                    if (scorePositions[i].X > 0)
                    {
                        x = 64 + 49;
                    }
                    else
                    {
                        x = viewport.Width - 70 - (int)stringSize.X - padX;
                    }

                    if (scorePositions[i].Y == 0)
                    {
                        y = 30 + 32;
                    }
                    else
                    {
                        y = viewport.Height - 32 - (int)stringSize.Y - padY;
                    }
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, ((PlayerObject)ScreenManager.colMan.players.objects[i]).score.ToString(), new Vector2(x, y), Color.White);
                }
            }
            ScreenManager.SpriteBatch.End();

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        void SetupCamera(float deltaTime)
        {
            float aspectRatio = (float)ScreenManager.GraphicsDevice.Viewport.Width / (float)ScreenManager.GraphicsDevice.Viewport.Height;

            float angle = MathHelper.ToRadians(45);
            float nearPlane = 5;
            float farPlane = 1000;

            float X = 22;
            float Y = 16.5f;
            float Z = 45;

            if(!ScreenManager.colMan.players.AllDead() && !ScreenManager.colMan.InEditMode)
            {
                float maxX = -1;
                float minX = -1;
                float maxY = -1;
                float minY = -1;

                foreach (BaseObject player in ScreenManager.colMan.players.objects)
                {
                    if (player.active)
                    {
                        if (maxX == -1 || player.x > maxX)
                            maxX = player.x;

                        if (minX == -1 || player.x < minX)
                            minX = player.x;

                        if (maxY == -1 || player.y > maxY)
                            maxY = player.y;

                        if (minY == -1 || player.y < minY)
                            minY = player.y;
                    }
                }

                if (maxX == -1) maxX = 22;
                if (minX == -1) minX = 0;
                if (maxY == -1) maxY = 16.5f;
                if (minY == -1) minY = 0;

                X = (maxX + minX) / 2;
                Y = (maxY + minY) / 2;

                float diffX = maxX - minX;
                float diffY = maxY - minY;

                Z = (float)System.Math.Sqrt(diffX * diffX + diffY * diffY) * 1.5f;

                if (Z > 45)
                {
                    Z = 45;
                }
                else if (Z < 45)
                {
                    Z = 45;
                }

                float xOffset = 22f * Z / 45f;
                float yOffset = 16.5f * Z / 45f;

                if (X > 44 - xOffset)
                {
                    X = 44 - xOffset;
                }
                else if (X < xOffset)
                {
                    X = xOffset;
                }

                if (Y > 33 - yOffset)
                {
                    Y = 33 - yOffset;
                }
                else if (Y < yOffset)
                {
                    Y = yOffset;
                }

                viewRect = new Rectangle((int)((X - xOffset) / 44 * 100), (int)((Y + yOffset) / 33 * 100), (int)(xOffset * 2f / 44f * 100), (int)(yOffset * 2f / 33f * 133));
            }

            float it = deltaTime * 10;
            ScreenManager.cameraPosition.X += (X - ScreenManager.cameraPosition.X) * it;
            ScreenManager.cameraPosition.Y += (Y - ScreenManager.cameraPosition.Y) * it;
            ScreenManager.cameraPosition.Z += (Z - ScreenManager.cameraPosition.Z) * it;
            
            ScreenManager.view = Matrix.CreateLookAt(
                ScreenManager.cameraPosition,
                new Vector3(ScreenManager.cameraPosition.X, ScreenManager.cameraPosition.Y, 0), 
                new Vector3(0, 1, 0));

            ScreenManager.proj = Matrix.CreatePerspectiveFieldOfView(angle, aspectRatio, nearPlane, farPlane);
        }

        /// <summary>
        /// Set up the Screen's render states
        /// </summary>
        void SetDeviceRenderState()
        {
            ScreenManager.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            
            ScreenManager.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            ScreenManager.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            ScreenManager.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            ScreenManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;

            ScreenManager.Game.IsFixedTimeStep = false;
            ScreenManager.Game.IsMouseVisible = true;
        }

    }
}
