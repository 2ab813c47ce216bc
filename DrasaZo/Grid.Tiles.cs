/*
 * Builds, draws and collides against a grid of tiles held in map, where cells whose value exceeds
 * a threshold count as solid blocks. InitVertexBuffers turns each solid cell into five textured
 * cube faces in one vertex buffer, SetTexture rewrites their atlas coordinates from the map
 * values, and DrawGrid renders them. DrawPointer and DrawTilesSelect reuse one quad for the cursor
 * and the tile palette. HitCheck moves a body out of solid cells, checking each axis through
 * CheckXAxis and CheckYAxis. SetDevice must be called before LoadContent, because LoadContent
 * builds its buffers on that device.
 */
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
	public partial class Grid
	{
		
		/// <summary>
		/// Grid size in cells. With the cell width of 0.65 set in InitVertexBuffers, 68 × 0.65 =
		/// 44.2 and 51 × 0.65 = 33.15, close to maxX and maxY. These fields are static, so every
		/// grid shares them.
		/// </summary>
		public static int gridX = 68;
		public static int gridY = 51;
		
		public const float maxX = 44;
		public const float maxY = 33;
		
		/// <summary>
		/// Tile values indexed [x, y]. A value above 7 is drawn as a block and is also used as an
		/// index into the 64-entry atlas table, so drawn values must stay below 64.
		/// </summary>
		public int[,] map;
		
		private string textureName;
		
  		/// <summary>
  		/// vb holds the solid blocks; pvb holds a single 6-vertex quad shared by the pointer and
  		/// the tile palette.
  		/// </summary>
  		private VertexBuffer vb = null;
		private VertexBuffer pvb = null;
		
		private VertexDeclaration decl = null;
		
		private GraphicsDevice device = null;
		
		private Effect effect = null;
		private Effect uiEffect = null;
		
		private Texture2D texture = null;
		private Texture2D pTexture = null;
		
		protected System.Random rand = null;
		
		private float textureWidth;
		private float pTextureWidth;
		
		/// <summary>
		/// vp is the cube template indexed [vertex, face]; vg is the scratch array of all block
		/// vertices before upload.
		/// </summary>
		private VertexPositionNormalTexture[,] vp = null;
		private VertexPositionNormalTexture[] vg = null;
		
		private int texW;
		public float sSpaceX;
		public float sSpaceY;
		
		private void DrawGrid(Matrix viewProj, Vector4 worldLightPos)
		{
			// vb exists only when at least one solid tile was found, so the count guards the draw.
			// Each block has 5 faces of 2 triangles, hence 10 primitives per tile.
			if(solidTileCount > 0)
			{
				device.RenderState.DepthBufferWriteEnable = true;
				device.RenderState.DepthBufferEnable = true;

				device.Vertices[0].SetSource(vb, 0, VertexPositionNormalTexture.SizeInBytes);

				effect.Parameters["diffuseTexture"].SetValue(texture);
				// The shader receives the reciprocal of the texture width, not the width itself.
				effect.Parameters["TextureWidth"].SetValue(1.0f / textureWidth);

				Matrix world = Matrix.Identity;

				effect.Parameters["World"].SetValue(world);
				effect.Parameters["ViewProj"].SetValue(viewProj);
				effect.Parameters["lightPos"].SetValue(worldLightPos);

				effect.CurrentTechnique = effect.Techniques["textured"];
				effect.Begin();
				foreach (EffectPass pass in effect.CurrentTechnique.Passes)
				{
					pass.Begin();
					device.DrawPrimitives(PrimitiveType.TriangleList, 0, 10 * solidTileCount);
					effect.CommitChanges();
					pass.End();
				}
				effect.End();
				// Depth testing is switched off afterwards, while depth writes are left enabled.
				device.RenderState.DepthBufferEnable = false;
			}
		}
		
		private void DrawPointer(Matrix viewProj)
		{
			device.Vertices[0].SetSource(pvb, 0, VertexPositionNormalTexture.SizeInBytes);
		
			uiEffect.Parameters["diffuseTexture"].SetValue(pTexture);
			uiEffect.Parameters["TextureWidth"].SetValue(1.0f / pTextureWidth);
			
			Matrix wvp;
			// Places the quad at the centre of the cell under mouseX and mouseY. Cell (3, 2) gives
			// (3 × 0.65 + 0.325, 2 × 0.65 + 0.325) = (2.275, 1.625).
			Matrix pointerWorld = Matrix.CreateTranslation(new Vector3(mouseX*this.w+hw, mouseY*this.w+hw, 0));
			
			wvp = pointerWorld * viewProj;
			uiEffect.Parameters["WorldViewProj"].SetValue(wvp);
			
			uiEffect.CurrentTechnique = uiEffect.Techniques["textured"];
			uiEffect.Begin();
			foreach (EffectPass pass in uiEffect.CurrentTechnique.Passes)
			{
				pass.Begin();
				device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
				pass.End();
			}
			uiEffect.End();
		}
		
		private void DrawTilesSelect(Matrix viewProj)
		{
			device.Vertices[0].SetSource(pvb, 0, VertexPositionNormalTexture.SizeInBytes);
		
			uiEffect.Parameters["diffuseTexture"].SetValue(texture);
			uiEffect.Parameters["TextureWidth"].SetValue(1.0f / textureWidth);
			
			Matrix wvp;
			Matrix selectWorld;
			// The quad is w wide, so scaling it by 15 / w makes it 15 units wide and shows the
			// whole atlas centred at (12, 11).
			float s = 1.0f/this.w * 15;
			
			selectWorld = Matrix.CreateScale(s) * Matrix.CreateTranslation(new Vector3(12 ,11, 0.0f));
			
			wvp = selectWorld * viewProj;
			uiEffect.Parameters["WorldViewProj"].SetValue(wvp);
			
			uiEffect.CurrentTechnique = uiEffect.Techniques["textured"];
			uiEffect.Begin();
			foreach (EffectPass pass in uiEffect.CurrentTechnique.Passes)
			{
				pass.Begin();
				device.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
				pass.End();
			}
			uiEffect.End();
		}
		
		/// <summary>
		/// Resolves a move from (oldX, oldY) to (x, y) against tiles above 7. It adjusts the
		/// position and reverses accelerations in place, and returns whether any solid tile was
		/// touched. The axis with the larger acceleration is resolved first, so its correction is
		/// already applied when the other axis probes. Positions must map inside map's bounds, or
		/// the indexing throws.
		/// </summary>
		public bool HitCheck(ref float x, ref float y, ref float accX, ref float accY, float oldX, float oldY, float size, float decel)
		{
			bool hit = false;
			
			int texWidth = (int)(22 / w);
			int texHeight = (int)(17 / w);
			//Check the axis of greater movement first.
			if(System.Math.Abs(accX) > System.Math.Abs(accY))
			{
				CheckXAxis(ref x, y, ref accX, oldX, oldY, size, decel, 7, ref hit);
				CheckYAxis(x, ref y, ref accY, oldX, oldY, size, decel, 7, ref hit);
			}
			else
			{
				CheckYAxis(x, ref y, ref accY, oldX, oldY, size, decel, 7, ref hit);
				CheckXAxis(ref x, y, ref accX, oldX, oldY, size, decel, 7, ref hit);
			}
			
			// After the edge probes, the centre cell is checked. If it is still solid, the
			// position is pushed back to the side the body came from and the acceleration is
			// negated without decel.
			int px = (int)(x / w);
			int py = (int)(y / w);
			if(map[px, py] > 7)
			{
				hit = true;
				
				float x1 = (px * w);
				float x2 = x1 + w;
				float y1 = (py * w);
				float y2 = y1 + w;
				
				if(oldX > x2)
				{
					x = x2 + size;
					accX = -accX;
				}
				else if(oldX < x1)
				{
					x = x1 - size;
					accX = -accX;
				}
				
				if(oldY > y2)
				{
					y = y2 + size;
					accY = -accY;
				}
				else if(oldY < y1)
				{
					y = y1 - size;
					accY = -accY;
				}
			}
			return hit;
		}
		
		/// <summary>
		/// Same as the overload above, but with separate sizes per axis and a solidity threshold of
		/// 8 instead of 7.
		/// </summary>
		public bool HitCheck(ref float x, ref float y, ref float accX, ref float accY, float oldX, float oldY, float sizeX, float sizeY, float decel)
		{
			bool hit = false;
			
			int texWidth = (int)(22 / w);
			int texHeight = (int)(17 / w);
			//Check the axis of greater movement first.
			if(System.Math.Abs(accX) > System.Math.Abs(accY))
			{
				CheckXAxis(ref x, y, ref accX, oldX, oldY, sizeX, decel, 8, ref hit);
				CheckYAxis(x, ref y, ref accY, oldX, oldY, sizeY, decel, 8, ref hit);
			}
			else
			{
				CheckYAxis(x, ref y, ref accY, oldX, oldY, sizeY, decel, 8, ref hit);
				CheckXAxis(ref x, y, ref accX, oldX, oldY, sizeX, decel, 8, ref hit);
			}
			
			int px = (int)(x / w);
			int py = (int)(y / w);
			if(map[px, py] > 8)
			{
				hit = true;
				
				float x1 = (px * w);
				float x2 = x1 + w;
				float y1 = (py * w);
				float y2 = y1 + w;
				
				if(oldX > x2)
				{
					x = x2 + sizeX;
					accX = -accX;
				}
				else if(oldX < x1)
				{
					x = x1 - sizeX;
					accX = -accX;
				}
				
				if(oldY > y2)
				{
					y = y2 + sizeY;
					accY = -accY;
				}
				else if(oldY < y1)
				{
					y = y1 - sizeY;
					accY = -accY;
				}
			}
			return hit;
		}
		
		/// <summary>
		/// Probes the leading edge in x: x - size when accX is negative, x + size when it is
		/// positive, and nothing when it is 0. The push-back applies only if the old position was
		/// already outside the cell on the approach side.
		/// </summary>
		private void CheckXAxis(ref float x, float y, ref float accX, float oldX, float oldY, float size, float decel, int solid, ref bool hit)
		{
			float px1;
			float py1;
			
			int texWidth = (int)(22 / w);
			int texHeight = (int)(17 / w);
			
			//Decide whether to check left side of the sprite (moving left) or right side of the sprite (moving right)
			//Check left side of the sprite.
			if(accX < 0)
			{
				px1 = oldX;
				py1 = oldY;
				
				//Calculate texture position.
				int px = (int)((x - size) / w);
				int py = (int)(y / w);
				
				//Check if texture is solid.
				if(map[px,py] > solid)
				{
					hit = true;
					
					//If coming from the right, set x to the right edge of the texture and bounce.
					float x1 = (px * w);
					float x2 = x1 + w;
					if(px1 >= x2)
					{
						x = x2 + size;
						accX = -accX * decel;
					}
				}
			}
			else if(accX > 0)
			{
				px1 = oldX;
				py1 = oldY;
				
				//Calculate texture position.
				int px = (int)((x + size) / w);
				int py = (int)(y / w);
				
				//Check if texture is solid.
				if(map[px,py] > solid)
				{
					hit = true;
					
					//If coming from the left, set x to the left edge of the texture and bounce.
					float x1 = (px * w);
					float x2 = x1 + w;
					
					if(px1 <= x1)
					{
						x = x1 - size;
						accX = -accX * decel;
					}
				}
			}
		}
		
		private void CheckYAxis(float x, ref float y, ref float accY, float oldX, float oldY, float size, float decel, int solid, ref bool hit)
		{
			float px1;
			float py1;
			
			int texWidth = (int)(22 / w);
			int texHeight = (int)(17 / w);
			
			//Decide whether to check top of the sprite (moving up) or bottom (moving down)
			//Check top of the sprite.
			if(accY <= 0)
			{
				px1 = oldX;
				py1 = oldY;
				
				//Calculate texture position.
				int px = (int)(x / w);
				// A zero or negative accY probes the edge at y - size, with an extra 0.1 margin,
				// so a body at rest beside a block on that side still detects it.
				int py = (int)((y - size - 0.1f) / w);
				
				//Check if texture is solid.
				if(map[px,py] > solid)
				{
					hit = true;
					
					//Set y to the far edge of the texture and bounce.
					float y1 = (py * w);
					float y2 = y1 + w;
					// This branch compares the old y with the cell's near edge y1 but snaps the
					// position to the far edge y2.
					if(py1 >= y1)
					{
						y = y2 + size;
						accY = -accY * decel;
					}
				}
			}
			//Check bottom of the sprite.
			else if(accY > 0)
			{
				px1 = oldX;
				py1 = oldY;
				
				//Calculate texture position.
				int px = (int)(x / w);
				int py = (int)((y + size) / w);
				
				//Check if texture is solid.
				if(map[px,py] > solid)
				{
					hit = true;
					
					//Set y to the near edge of the texture and bounce.
					float y1 = (py * w);
					if(py1 < y1)
					{
						y = y1 - size;
						accY = -accY * decel;
					}
				}
			}
		}
		
		public void SetDevice(GraphicsDevice device)
		{
			this.device = device;
		}
		
		public void LoadContent(ContentManager content)
		{
			texture = content.Load<Texture2D>(textureName);
			textureWidth = texture.Width;
			
			pTexture = content.Load<Texture2D>(@"Content\img\pointer");
			pTextureWidth = pTexture.Width;
			
			// map and textureName must already be set, because InitVertexBuffers, called next,
			// reads map.
			effect = content.Load<Effect>(@"content\shaders\PerPixel");
			uiEffect = content.Load<Effect>(@"content\shaders\grideffect");
			
			InitVertexBuffers();
		}
		
		/// <summary>
		/// Rebuilds every buffer from map and disposes any earlier ones, so it can be called again
		/// after map changes. It also sets w = 0.65 and hw = 0.325, which drawing and collision
		/// use.
		/// </summary>
		public void InitVertexBuffers()
		{
			if (decl != null) decl.Dispose();
			if (vb != null) vb.Dispose();
			if (pvb != null) pvb.Dispose();
			decl = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
			
			// Five faces are defined (front, left, right, top, bottom); no back face is built.
			vp = new VertexPositionNormalTexture[6, 5];
			
			w = 0.65f;
			hw = w / 2;
			
			//F
			vp[0,0].Position = new Vector3(-hw, -hw, hw);
			vp[1,0].Position = new Vector3(-hw, hw, hw);
			vp[2,0].Position = new Vector3(hw, hw, hw);
			vp[3,0].Position = new Vector3(-hw, -hw, hw);
			vp[4,0].Position = new Vector3(hw, hw, hw);
			vp[5,0].Position = new Vector3(hw, -hw, hw);
			for(int i = 0; i < 6; i++)
			{
				vp[i,0].Normal = new Vector3(0.0f, 0.0f, 0.1f);
			}
			
			//L
			vp[0,1].Position = new Vector3(-hw, -hw, -hw);
			vp[1,1].Position = new Vector3(-hw, hw, -hw);
			vp[2,1].Position = new Vector3(-hw, hw, hw);
			vp[3,1].Position = new Vector3(-hw, -hw, -hw);
			vp[4,1].Position = new Vector3(-hw, hw, hw);
			vp[5,1].Position = new Vector3(-hw, -hw, hw);
			for(int i = 0; i < 6; i++)
			{
				vp[i,1].Normal = new Vector3(-1.0f, 0.0f, 0.0f);
			}
			
			//R
			vp[0,2].Position = new Vector3(hw, -hw, hw);
			vp[1,2].Position = new Vector3(hw, hw, hw);
			vp[2,2].Position = new Vector3(hw, hw, -hw);
			vp[3,2].Position = new Vector3(hw, -hw, hw);
			vp[4,2].Position = new Vector3(hw, hw, -hw);
			vp[5,2].Position = new Vector3(hw, -hw, -hw);
			for(int i = 0; i < 6; i++)
			{
				vp[i,2].Normal = new Vector3(1.0f, 0.0f, 0.0f);
			}
			
			//Top
			vp[0,3].Position = new Vector3(-hw, hw, hw);
			vp[1,3].Position = new Vector3(-hw, hw, -hw);
			vp[2,3].Position = new Vector3(hw, hw, -hw);
			vp[3,3].Position = new Vector3(-hw, hw, hw);
			vp[4,3].Position = new Vector3(hw, hw, -hw);
			vp[5,3].Position = new Vector3(hw, hw, hw);
			for(int i = 0; i < 6; i++)
			{
				vp[i,3].Normal = new Vector3(0.0f, 1.0f, 0.0f);
			}
			
			//Bottom
			vp[0,4].Position = new Vector3(-hw, -hw, hw);
			vp[1,4].Position = new Vector3(hw, -hw, hw);
			vp[2,4].Position = new Vector3(hw, -hw, -hw);
			vp[3,4].Position = new Vector3(-hw, -hw, hw);
			vp[4,4].Position = new Vector3(hw, -hw, -hw);
			vp[5,4].Position = new Vector3(-hw, -hw, -hw);
			for(int i = 0; i < 6; i++)
			{
				vp[i,4].Normal = new Vector3(0.0f, -1.0f, 0.0f);
			}
			
			//Texture coords
			for(int i = 0; i < 5; i++)
			{
				vp[0,i].TextureCoordinate = new Vector2(0, 0);
				vp[1,i].TextureCoordinate = new Vector2(0, 1);
				vp[2,i].TextureCoordinate = new Vector2(1, 1);
				
				vp[3,i].TextureCoordinate = new Vector2(0, 0);
				vp[4,i].TextureCoordinate = new Vector2(1, 1);
				vp[5,i].TextureCoordinate = new Vector2(1, 0);
			}
			
			wX = hw;
			wY = hw;
			
			// Sized as if every cell were solid (30 × 68 × 51 = 104040 vertices); only the first
			// 30 × tilesInBuffer entries are uploaded.
			vg = new VertexPositionNormalTexture[30 * gridX * gridY];
			
			int tilesInBuffer = 0;
			
			for(int y = 0; y < gridY; y++)
			{
				for(int x = 0; x < gridX; x++)
				{
					if(map[x, y] > 7)
					{
						// Blocks are centred on their cells: cell (2, 1) sits at (0.325 + 1.3,
						// 0.325 + 0.65) = (1.625, 0.975).
						Vector3 pos = new Vector3(wX + x * w, wY + y * w, 0);
						
						for(int i = 4; i >= 0; i--)
						{
							for(int j = 0; j < 6; j++)
							{
								// Each tile takes 30 consecutive vertices, with face i at offset 6
								// × i, so the descending face loop does not change the layout.
								int index = (tilesInBuffer * (6*5)) + 6 * i + j;
							
								vg[index].Position = Vector3.Add(vp[j,i].Position, pos);
								vg[index].TextureCoordinate = vp[j,i].TextureCoordinate;
								vg[index].Normal = vp[j,i].Normal;
							}
						}
						tilesInBuffer++;
					}
				}
			}
			
			solidTileCount = tilesInBuffer;
			
			VertexPositionNormalTexture[] temp = new VertexPositionNormalTexture[30 *  tilesInBuffer];
			for(int i = 0; i < 30 * tilesInBuffer; i++)
			{
				temp[i] = vg[i];
			}
			if(solidTileCount > 0)
			{
				vb = new VertexBuffer(device, typeof(VertexPositionNormalTexture), 30 * tilesInBuffer, BufferUsage.None);
	  			vb.SetData(temp);
			}

			VertexPositionNormalTexture[] temp2 = new VertexPositionNormalTexture[6];
			
			for(int i = 0; i < 6; i++)
			{
				temp2[i] = vp[i,0];
			}
			
			// The pointer quad is the front face of the template.
			pvb = new VertexBuffer(device, typeof(VertexPositionNormalTexture), 6, BufferUsage.None);
			pvb.SetData(temp2);
			
			// An 8 × 8 atlas gives 64 tile images, each 0.125 of the texture wide.
			texW = 8;
			PreCalcTexOff();
		}
		
		private void SetTexture()
		{
			// Visits cells in the same row-major order as InitVertexBuffers, so the k-th solid
			// cell found owns vertices 30k to 30k + 29. All five faces of a block get the same
			// atlas cell.
			int textureCount = 0;
			for(int y = 0; y < gridY; y++)
			{
				for(int x = 0; x < gridX; x++)
				{
					if(map[x, y] > 7)
					{
						for(int i = 0; i < 5; i++)
						{
							int index = (textureCount * (6*5)) + i * 6;
							vg[index + 0].TextureCoordinate = texOff[0, map[x,y]];
							vg[index + 1].TextureCoordinate = texOff[1, map[x,y]];
							vg[index + 2].TextureCoordinate = texOff[2, map[x,y]];
							vg[index + 3].TextureCoordinate = texOff[3, map[x,y]];
							vg[index + 4].TextureCoordinate = texOff[4, map[x,y]];
							vg[index + 5].TextureCoordinate = texOff[5, map[x,y]];
						}
						textureCount++;
					}
				}
			}

			VertexPositionNormalTexture[] temp = new VertexPositionNormalTexture[30 * textureCount];
			for(int i = 0; i < 30 * textureCount; i++)
			{
				temp[i] = vg[i];
			}
			if(solidTileCount > 0)
				vb.SetData(temp);
		}
		
		private void PreCalcTexOff()
		{
			float texOffX, texOffY;
			float texShiftAmount = ( 1.0f / (float)texW);
			texOff = new Vector2[6,texW*texW];
			for(int i = 0; i < texW * texW; i++)
			{
				// For tile value 10, the x offset is (10 % 8) × 0.125 = 0.25 and the y offset is
				// (10 / 8) × 0.125 = 0.125, so the six vertices span 0.25 to 0.375 in u and 0.125
				// to 0.25 in v.
				texOffX = (i % texW) * texShiftAmount;
				texOffY = (i / texW) * texShiftAmount;

				texOff[0, i] = new Vector2(texOffX, texOffY + texShiftAmount);
				texOff[1, i] = new Vector2(texOffX, texOffY);
				texOff[2, i] = new Vector2(texOffX + texShiftAmount, texOffY);
				
				texOff[3, i] = new Vector2(texOffX, texOffY + texShiftAmount);
				texOff[4, i] = new Vector2(texOffX + texShiftAmount, texOffY);
				texOff[5, i] = new Vector2(texOffX + texShiftAmount, texOffY + texShiftAmount);
			}
		}
		
		/// <summary>
		/// Maps a world coordinate to a cell by its fraction of maxX, then clamps. x = 22 gives 0.5
		/// × 68 = 34; x = -1 gives -1.5, which truncates to -1 and clamps to 0; x = 44 or more
		/// clamps to 67.
		/// </summary>
		public static int WorldXToGrid(float x)
		{
			return NormaliseGridX((int)((x / maxX) * gridX));
		}
		
		public static int WorldYToGrid(float y)
		{
			return NormaliseGridY((int)((y / maxY) * gridY));
		}
		
		/// <summary>
		/// Clamps into 0 to gridX - 1, so the result is always a valid first index for a map sized
		/// gridX.
		/// </summary>
		public static int NormaliseGridX(int x)
		{
			if(x < 0)
				return 0;
			else if(x >= gridX)
				return gridX - 1;
			else
				return x;
		}
		
		public static int NormaliseGridY(int y)
		{
			if(y < 0)
				return 0;
			else if(y >= gridY)
				return gridY - 1;
			else
				return y;
		}
	}
}
