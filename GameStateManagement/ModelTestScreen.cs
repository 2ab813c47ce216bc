/*
 * Test screen drawing a 20 by 20 grid of one enemy model with a toon shader while the camera bobs
 * along Z. LoadGraphicsContent loads the model, texture and effect and caches the effect's
 * parameter handles. Update advances tickCount once the screen has been active for half a second.
 * Draw rebuilds the camera from cameraPos, drives the shader's animated values from tickCount, and
 * renders each cell through DrawModel. The pause button pushes a PauseMenuScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GameStateManagement
{
    public class ModelTestScreen : GameScreen
    {


        #region Fields

        const int padX = 43;
        const int padY = 30;

        /// <summary>
        /// Update overwrites only Z; X and Y stay fixed.
        /// </summary>
        Microsoft.Xna.Framework.Vector3 cameraPos = new Microsoft.Xna.Framework.Vector3(0, -10, 10);
        Microsoft.Xna.Framework.Vector4 lightPos = new Microsoft.Xna.Framework.Vector4(0, -10, 10, 1);
        /// <summary>
        /// Shared clock for the camera bob and the shader's animation and saturation values.
        /// </summary>
        float tickCount = 0.0f;
        float startDelay = 0.0f;

        ContentManager content;

        Microsoft.Xna.Framework.Matrix view;
        Microsoft.Xna.Framework.Matrix proj;

        Microsoft.Xna.Framework.Graphics.Model model;
        Microsoft.Xna.Framework.Graphics.Effect effect;
        Microsoft.Xna.Framework.Graphics.EffectParameter worldParam;
        Microsoft.Xna.Framework.Graphics.EffectParameter diffuseTexParam;
        Microsoft.Xna.Framework.Graphics.EffectParameter viewProjParam;
        Microsoft.Xna.Framework.Graphics.EffectParameter lightPosParam;
        Microsoft.Xna.Framework.Graphics.EffectParameter maxHeightParam;
        Microsoft.Xna.Framework.Graphics.EffectParameter aniVectorParam;
        Microsoft.Xna.Framework.Graphics.EffectParameter saturationParam;

        Microsoft.Xna.Framework.Graphics.Texture2D texture;

        public static Microsoft.Xna.Framework.Rectangle viewRect;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public ModelTestScreen()
        {
            TransitionOnTime = System.TimeSpan.FromSeconds(0.5);
            TransitionOffTime = System.TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // The manager is created only on a full load, so the first call must pass true
                // before the loads below can run.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services);

            }
            model = content.Load<Microsoft.Xna.Framework.Graphics.Model>(@"Content\Enemies\4");


            texture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Content\Enemies\4Tex");
            effect = content.Load<Microsoft.Xna.Framework.Graphics.Effect>(@"Content\Shaders\PerPixelToon");
            worldParam = effect.Parameters["World"];
            diffuseTexParam = effect.Parameters["diffuseTexture"];
            viewProjParam = effect.Parameters["ViewProj"];
            lightPosParam = effect.Parameters["lightPos"];
            maxHeightParam = effect.Parameters["MaxHeight"];
            aniVectorParam = effect.Parameters["AniVector"];
            saturationParam = effect.Parameters["Saturation"];
            // These are game-wide settings and stay in effect after this screen leaves.
            ScreenManager.Game.IsFixedTimeStep = false;
            ScreenManager.Game.IsMouseVisible = true;
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
                content.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                startDelay += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // startDelay grows only while the screen is active and resets otherwise, so each
                // return waits another half second before animating.
                if (startDelay > 0.5)
                {
                    float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                    tickCount += deltaTime;
                    // Camera Z swings between 1 and 9 with a period of about 25 s.
                    cameraPos.Z = 5 + (float)System.Math.Sin(tickCount * 0.25f) * 4.0f;
                }
            }
            else
            {
                startDelay = 0;
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new System.ArgumentNullException("input");
            if (input.PauseGame)
            {
                ScreenManager.AddScreen(new PauseMenuScreen());
            }

        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SetDeviceRenderState(this.ScreenManager.GraphicsDevice);
            this.ScreenManager.GraphicsDevice.Clear(Microsoft.Xna.Framework.Graphics.Color.CornflowerBlue);
            SetupCamera((float)gameTime.ElapsedGameTime.TotalSeconds);
            // The light is placed at the camera.
            lightPosParam.SetValue(new Microsoft.Xna.Framework.Vector4(cameraPos, 1));
            maxHeightParam.SetValue(3f);
            aniVectorParam.SetValue((float)System.Math.Sin(tickCount * 7.0));
            // Saturation stays between 0 and 1 and repeats about every 15.7 s.
            saturationParam.SetValue((float)System.Math.Abs(System.Math.Sin(tickCount*0.2)));
            Microsoft.Xna.Framework.Matrix mat;
            // The fixed seed replays the same sequence each frame, so each cell keeps its
            // technique instead of flickering.
            System.Random r = new System.Random(0);
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    // Picks techniques 1 to 3 and never 0, so the effect needs at least four
                    // techniques.
                    effect.CurrentTechnique = effect.Techniques[1 + r.Next(3)];
                    // Each model is scaled to a quarter size and placed on a unit grid spanning X
                    // from -10 to 9 and Y from -5 to 14.
                    mat = Microsoft.Xna.Framework.Matrix.CreateScale(0.25f) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(-10 + i, -5 + j, 0));
                    DrawModel(mat);
                }
            }

            ScreenManager.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend);
            ScreenManager.SpriteBatch.End();

            // Fades the frame while the screen transitions on or off.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            base.Draw(gameTime);
        }

        
        /// <summary>
        /// Draws every mesh part with the first pass of the current technique. Mesh bone transforms
        /// are not applied, so every mesh uses the same world matrix. effect.Begin and End, and
        /// each pass.Begin and End, must stay paired.
        /// </summary>
        private Microsoft.Xna.Framework.Matrix DrawModel(Microsoft.Xna.Framework.Matrix world)
        {
            viewProjParam.SetValue(view * proj);
            effect.Begin();
            var pass = effect.CurrentTechnique.Passes[0];
            diffuseTexParam.SetValue(texture);
            Microsoft.Xna.Framework.Graphics.GraphicsDevice device = this.ScreenManager.GraphicsDevice;

            foreach (Microsoft.Xna.Framework.Graphics.ModelMesh mesh in model.Meshes)
            {
                // World and index buffer are set before pass.Begin so the pass picks them up for
                // this mesh.
                worldParam.SetValue(world);
                device.Indices = mesh.IndexBuffer;
                pass.Begin();
                foreach (Microsoft.Xna.Framework.Graphics.ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);
                    device.DrawIndexedPrimitives(
                        Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList,
                        part.BaseVertex, 0, part.NumVertices,
                        part.StartIndex, part.PrimitiveCount);
                }
                pass.End();
            }
            effect.End();
            return world;
        }

        private void SetupCamera(float deltaTime)
        {
            float aspectRatio = (float)ScreenManager.GraphicsDevice.Viewport.Width / (float)ScreenManager.GraphicsDevice.Viewport.Height;
            float fieldOfView = Microsoft.Xna.Framework.MathHelper.ToRadians(45.0f);
            float nearClip = 0.01f;
            float farClip = 100f;


            // Looks at the origin with Z as up, matching the Z-up grid layout.
            view = Microsoft.Xna.Framework.Matrix.CreateLookAt(cameraPos, new Microsoft.Xna.Framework.Vector3(0, 0, 0), new Microsoft.Xna.Framework.Vector3(0, 0, 1));
            proj = Microsoft.Xna.Framework.Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearClip, farClip);
        }

        /// <summary>
        /// Enables standard alpha blending, counter-clockwise face culling and depth testing; it is
        /// public and static so other screens can reuse it.
        /// </summary>
        public static void SetDeviceRenderState(Microsoft.Xna.Framework.Graphics.GraphicsDevice device)
        {
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Microsoft.Xna.Framework.Graphics.Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.InverseSourceAlpha;
            device.RenderState.CullMode = Microsoft.Xna.Framework.Graphics.CullMode.CullCounterClockwiseFace;
            device.RenderState.DepthBufferEnable = true;
        }

        #endregion
    }
}
