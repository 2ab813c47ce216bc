/*
 * Makes a screen-distortion ripple by drawing active wave quads into a 512×512 offset texture. It
 * then redraws a copy of the finished frame through a distortion shader that reads that texture.
 * Draw captures the back buffer first, then renders the offsets, then draws the captured frame
 * full-screen. New adds waves only when more than one player is in the game. LoadContent must run
 * before Draw, because it creates the distortion effect and the sprite batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace DrasaZo
{
    public class WaveCollection : BaseCollection
    {
        RenderTarget2D renderTarget;
        public Texture2D waveTexture;
        /// <summary>
        /// Same size and format as the back buffer, so that Draw can copy the whole frame into it.
        /// </summary>
        ResolveTexture2D resolveTarget;
        EffectParameter strengthParam;
        Matrix rawViewProj;
        /// <summary>
        /// Hides the base class batch; this one is created in LoadContent for the full-screen
        /// distortion pass.
        /// </summary>
        new SpriteBatch spriteBatch;
        Effect dEffect;
        public WaveCollection(GraphicsDevice device, String textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, 1, 1, 1, "WaveCopyEffect", colMan)
        {
            // Create the array of objects and populate it
            objects = new WaveObject[maxObjects];
            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new WaveObject(0.15f, 1.0f);
            }

            this.device = device;
            rawViewProj = SetupDefaultCamera();            

            // Check the backbuffer format for use when creating the render texture and resolve target
            PresentationParameters pp = device.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            resolveTarget = new ResolveTexture2D(device, width, height, 1, format);
            // The offsets are rendered at a fixed 512×512, whatever the screen size;
            // NormaliseTextureCoord clamps to this range.
            renderTarget = new RenderTarget2D(device, 512, 512, 1, format);
            waveTexture = new Texture2D(device, 512, 512, 1, TextureUsage.None, format);
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            strengthParam = effect.Parameters["strength"];
            effect.CurrentTechnique = effect.Techniques["textured"];
            dEffect = content.Load<Effect>("content\\shaders\\DistortEffect2");
            spriteBatch = new SpriteBatch(device);
        }
        /// <summary>
        /// The camera sits at (22, 16.5, 40) and looks straight down −Z at the same X and Y, with Y
        /// up and a 45° field of view.
        /// </summary>
        private Matrix SetupDefaultCamera()
        {
            // Create the projection and view matrices            

            float aspectRatio = (float)device.Viewport.Width / (float)device.Viewport.Height;
            float fov = MathHelper.PiOver4;
            float nearClip = 5.0f;
            float farClip = 1000.0f;

            Vector3 cameraPos = new Vector3(22, 16.5f, 40);
            Matrix view = Matrix.CreateLookAt(cameraPos, new Vector3(cameraPos.X, cameraPos.Y, 0), new Vector3(0, 1, 0));
            Matrix proj = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearClip, farClip);

            return view * proj;
        }
        /// <summary>
        /// It replaces the slot at count with a fresh WaveObject carrying the given strength, then
        /// passes the position to base.New. Nothing is added in single-player or when all
        /// maxObjects slots are in use.
        /// </summary>
        public void New(float x, float y, float z, float strength)
        {
            if (GameStateManagement.ScreenManager.colMan.players.InGameCount > 1)
            {
                if (count < maxObjects)
                {
                    objects[count] = new WaveObject(0.5f, strength);
                    base.New(x, y, z, false);
                }
            }
        }
        /// <summary>
        /// Switches to the offset render target and draws one two-triangle fan per active wave,
        /// with that wave's transform and strength. The fan starts at vertex subType * 4. It then
        /// restores the back buffer and keeps the result in waveTexture.
        /// </summary>
        void RenderOffsetTexture(Matrix viewProj)
        {
            if (count == 0) return;
            device.SetRenderTarget(0, renderTarget);

            device.Clear(new Color(128, 128, 0, 1));

            // Set the vertex declaration
            device.VertexDeclaration = decl;

            // Set the parameters
            diffuseTexParam.SetValue(texture);
            texWidthParam.SetValue(1.0f / textureWidth);
            viewProjParam.SetValue(viewProj);

            // Set the quad info
            device.Vertices[0].SetSource(vbb, 0, VertexPositionColorTexture.SizeInBytes);

            // Draw each live particle
            effect.Begin();
            Matrix trans;
            EffectPass pass = effect.CurrentTechnique.Passes[0];

            for (int i = 0; i < count; i++)
            {
                WaveObject currentObj = objects[i] as WaveObject;
                if (currentObj.active)
                {
                    trans = currentObj.Transform();
                    strengthParam.SetValue(currentObj.strength);
                    worldParam.SetValue(trans);
                    pass.Begin();
                    // CommitChanges pushes the strength and world values set for this wave into
                    // the running pass.
                    device.DrawPrimitives(PrimitiveType.TriangleFan, currentObj.subType * 4, 2);
                    effect.CommitChanges();
                    pass.End();
                }
            }
            effect.End();

            device.SetRenderTarget(0, null);

            waveTexture = renderTarget.GetTexture();
        }

        /// <summary>
        /// The resolve must come first: it captures the scene drawn so far, before
        /// RenderOffsetTexture changes the render target. Blend mode None makes the distorted copy
        /// fully replace the screen.
        /// </summary>
        public override void Draw(Matrix viewProj)
        {
            if (count == 0) return;


            device.ResolveBackBuffer(resolveTarget);

            RenderOffsetTexture(viewProj);

            dEffect.Parameters["offsetTexture"].SetValue(waveTexture);
            dEffect.Parameters["World"].SetValue(Matrix.Identity);
            dEffect.Parameters["ViewProj"].SetValue(viewProj);
            dEffect.CurrentTechnique = dEffect.Techniques["TransformTechnique"];
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            dEffect.Begin();
            dEffect.CurrentTechnique.Passes[0].Begin();

            spriteBatch.Draw(resolveTarget, new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height), Color.White);
            spriteBatch.End();
            dEffect.CurrentTechnique.Passes[0].End();
            dEffect.End();
        }

        public void WaveObject(BaseObject obj, float deltaTime)
        {
        }

        public void WaveObject(PhysicsObject obj, float deltaTime)
        {
        }

        /// <summary>
        /// Clamps a coordinate to the 0–511 range of the 512-pixel texture. Example: 600 becomes
        /// 511 and −3 becomes 0.
        /// </summary>
        public static int NormaliseTextureCoord(int coord)
        {
            if (coord > 511) coord = 511;
            else if (coord < 0) coord = 0;
            return coord;
        }

    }
}
