/**************************** using choices ***************************/
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace DrasaZo
{
    /*
     Some comment about the ScreenEffect :
     Here, we declare a vertex buffer, wich is 
     a variable to store the "points to render", wich is 6 points that describes 
     two triangles, wich describes a rectangle.
     this rectangle will be use like the sprite class in XNA and render texture on it..
     
     */
    
	
    
    public class ScreenEffect
    {
        #region variables
        /// <summary>
        /// Six vertices forming two triangles that make one quad; InitVertexBuffers rebuilds it.
        /// </summary>
        private VertexBuffer vb;				    // n of points to render 
		private GraphicsDevice device;			// graphic card handler
		private Effect effect;                  //variable for the effect calls
		private float tickCount = 0;            //tick variable for testing purporse
        /// <summary>
        /// Vertex declaration for VertexPositionColorTexture; it is recreated whenever the buffer
        /// is rebuilt.
        /// </summary>
        VertexDeclaration decl = null;
        #endregion
        #region Constructor
        public ScreenEffect(GraphicsDevice device)
		{
            // Building the buffers here means only LoadContent is still needed before Draw, which
            // reads the effect.
            SetDevice(device);
        }
        #endregion 

        #region methods

        /// <summary>
        /// Must run before Draw, because Draw sets parameters on effect, which stays null until
        /// this load.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            
            effect = content.Load<Effect>(@"Content\Shaders\basiceffect");
            InitVertexBuffers(); 
        }
        
		/// <summary>
		/// A VertexBuffer belongs to the GraphicsDevice it was created on, so a new device needs
		/// the buffers rebuilt.
		/// </summary>
		public void SetDevice(GraphicsDevice device)
		{
			this.device = device;
			InitVertexBuffers();        
		}

        public void Update(double deltaTime)
        {
        }
        /// <summary>
        /// Initializes the vertex buffers. 
        /// </summary>
        public void InitVertexBuffers()
        {
            if (decl != null) decl.Dispose();
            if (vb != null) vb.Dispose();
            decl = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
            // Vertex data we'll need (using non-indexed lists because we wont have many)
            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[6];
            // first triangle
            //Modif, adding a simple scale, size of the billboard
            float aScale = 0.65f;
            // Half the side length, so the quad is centered on the origin and spans -0.325 to
            // 0.325 on x and y.
            float bbpos = aScale / 2.0f;
            
            // The first triangle runs bottom-left, top-left, top-right; the second uses the same
            // winding, so both face the same way.
            vertices[0].Position = new Vector3(-bbpos, -bbpos, 0);
            vertices[1].Position = new Vector3(-bbpos,  bbpos, 0);
            vertices[2].Position = new Vector3 (bbpos,  bbpos, 0);
            // second triangle
            vertices[3].Position = new Vector3(-bbpos, -bbpos, 0);
            vertices[4].Position = new Vector3(bbpos,  bbpos, 0);
            vertices[5].Position = new Vector3(bbpos, -bbpos, 0);


            vertices[0].Color = Color.Blue;
            vertices[1].Color = Color.Blue; 
            vertices[2].Color = Color.Blue;
            
            vertices[3].Color = Color.Blue;
            vertices[4].Color = Color.Blue;
            vertices[5].Color = Color.Blue;


            // v is 1 at the lower edge (negative y) and 0 at the upper edge, so the texture's top
            // row lands on positive y.
            vertices[0].TextureCoordinate = new Vector2(0, 1);
            vertices[1].TextureCoordinate = new Vector2(0, 0);
            vertices[2].TextureCoordinate = new Vector2(1, 0);            
            vertices[3].TextureCoordinate = new Vector2(0, 1);
            vertices[4].TextureCoordinate = new Vector2(1, 0);
            vertices[5].TextureCoordinate = new Vector2(1, 1);



            //create the VertexBuffer that will be use for the effect
            vb = new VertexBuffer(device, typeof(VertexPositionColorTexture), 6, 0);


            //set the above vertices as the data point for the VertexBuffer
            vb.SetData<VertexPositionColorTexture>(vertices);
            
        }
        /// <summary>
        /// Maps sin(f) from the range -1..1 onto 0..256. For example, f = 0 gives (1 + 0) / 2 * 256
        /// = 128.
        /// </summary>
        private byte SinCol(float f)
        {
            return (byte)(((1.0d + Math.Sin(f)) / 2.0d)*256.0d);
        }
        ///Let's draw our primitive VertexBuffer, that will be a kind of billboard
        
        public void Draw(Matrix viewProj, Texture2D texture)
        {
            // Binds the quad to stream 0 with a stride of one VertexPositionColorTexture.
            device.VertexDeclaration = decl;
            device.Vertices[0].SetSource(vb, 0, VertexPositionColorTexture.SizeInBytes);
            
            //Let's send a texture to the shader, we could use an effectParameter class that store 
            //texture paameter too, including the texture itself...
            effect.Parameters["UserTexture"].SetValue(texture);
            
            Matrix worldViewProj;

            //Modif, adding a simple scale, size of the billboard
            float aScale = 0.65f;
            Matrix WorldMatrix;
            // Undoes the 0.65 quad size and scales to 20 units: 1 / 0.65 * 20 is about 30.77, so
            // the half side 0.325 becomes 10.
            float scale = (1 / aScale)*20;
            // Scale comes before translation, so the quad is scaled about its center and then
            // moved. With the translation (10,10), it covers 0..20 on x and y.
            WorldMatrix = (Matrix.CreateScale(scale) * Matrix.CreateTranslation(new Vector3(10, 10, 0)));
            worldViewProj = WorldMatrix * viewProj;
            
            //vertex Shader variables
            effect.Parameters["World"].SetValue(WorldMatrix);
            // World and ViewProj are sent as separate parameters, and the shader combines them.
            effect.Parameters["ViewProj"].SetValue(viewProj);
            // The loaded effect must contain a technique named textured, as well as the
            // UserTexture, World and ViewProj parameters.
            effect.CurrentTechnique = effect.Techniques["textured"];
            // Each pass is drawn between pass.Begin and pass.End, all inside effect.Begin and
            // effect.End.
            effect.Begin();


            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                //draw the array with points indexes
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
                effect.CommitChanges();
                pass.End();
            }

            effect.End();
        }

        #endregion
    }
}
