/*
 * Draws one textured, blue-tinted square through a loaded effect's "textured" technique. The
 * constructor stores the device and builds the vertex buffer. LoadContent loads the effect and
 * builds the buffer again. SetDevice rebuilds the buffer for a new device. Draw binds the buffer,
 * sets the texture and matrices, and draws two triangles, so LoadContent must run before Draw can
 * reach the effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    public class ScreenEffect
    {
        private VertexBuffer vb;
        private GraphicsDevice device;
        private Effect effect;
        private float tickCount = 0;
        private VertexDeclaration decl = null;

        public ScreenEffect(GraphicsDevice device)
        {
            SetDevice(device);
        }

        public void LoadContent(ContentManager content)
        {
            effect = content.Load<Effect>("Content\\Shaders\\basiceffect");
            InitVertexBuffers();
            
        }

        public void SetDevice(GraphicsDevice device)
        {
            this.device = device;
            
            InitVertexBuffers();
        }

        public void Update(double deltaTime)
        {
        }

        

        public void InitVertexBuffers()
        {
            // The buffer and the declaration depend on the device, so they are rebuilt every time
            // this runs.
            decl = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);


            VertexPositionColorTexture[] vpct = new VertexPositionColorTexture[6];
            
            // The square is 0.65 units wide, centred on the origin, so each corner sits at ±0.325.
            float s = 0.65f;
            float ss = s / 2;
            // There are two triangles, (0,1,2) and (3,4,5), and both are wound in the same
            // direction. The vertices repeat because the draw uses an unindexed triangle list.
            vpct[0].Position = new Vector3(-ss, -ss, 0);
            vpct[1].Position = new Vector3(-ss, ss, 0);
            vpct[2].Position = new Vector3(ss, ss, 0);
            vpct[3].Position = new Vector3(-ss, -ss, 0);
            vpct[4].Position = new Vector3(ss, ss, 0);
            vpct[5].Position = new Vector3(ss, -ss, 0);

            vpct[0].Color = Color.Blue;
            vpct[1].Color = Color.Blue;
            vpct[2].Color = Color.Blue;
            vpct[3].Color = Color.Blue;
            vpct[4].Color = Color.Blue;
            vpct[5].Color = Color.Blue;

            // V is flipped against Y: the corner at -Y gets v = 1, so the top row of the texture
            // lands at +Y.
            vpct[0].TextureCoordinate = new Vector2(0, 1);
            vpct[1].TextureCoordinate = new Vector2(0, 0);
            vpct[2].TextureCoordinate = new Vector2(1, 0);
            vpct[3].TextureCoordinate = new Vector2(0, 1);
            vpct[4].TextureCoordinate = new Vector2(1, 0);
            vpct[5].TextureCoordinate = new Vector2(1, 1);

            vb = new VertexBuffer(device, typeof(VertexPositionColorTexture),
				6, BufferUsage.None);
            vb.SetData(vpct);

        }

        private byte SinCol(float f)
        {
            return (byte)((1.0 + Math.Sin(f)) / 2.0 * 256.0);
        }

        public void Draw(Matrix viewProj, Texture2D texture)
        {
            device.Vertices[0].SetSource(vb, 0, VertexPositionColorTexture.SizeInBytes);

            effect.Parameters["UserTexture"].SetValue(texture);

            float ss = 0.65f;
            // The scale is about 30.77, which turns the ±0.325 corners into ±10. The translation
            // by (10,10) then makes the square cover 0 to 20 on both X and Y.
            float scaleX = (1.0f / ss * 20.0f);

            Matrix world = Matrix.CreateScale(scaleX) * Matrix.CreateTranslation(new Vector3(10, 10, 0));


                
                Matrix mat = world * viewProj;

            effect.Parameters["World"].SetValue(world);
            effect.Parameters["ViewProj"].SetValue(viewProj);

            
            effect.CurrentTechnique = effect.Techniques["textured"];
			effect.Begin();
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin();
				// The vertex source is set above, so the draw covers the 6 vertices of the two
				// triangles.
				device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
				effect.CommitChanges();
				pass.End();
			}
			effect.End();

            
        }


    }
}
