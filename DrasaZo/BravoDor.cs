/*
 * Animates and draws one character model in one of three modes. The mode's numeric value picks
 * both the model and the texture, so it must stay within the three entries LoadContent fills.
 * Update moves pos and rot according to the mode. Draw builds each mesh's world matrix from them
 * and renders it with the first pass of the textured technique.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;

namespace DrasaZo
{
	public class BravoDor
	{
		Model[] models;
		Texture2D[] textures;
		Effect effect;

		Vector3 rot;

		Vector3 pos = new Vector3(22, 16.5f, 20);
		public BotMode mode = BotMode.Falling;
		
		public BravoDor()
		{
		}
		/// <summary>
		/// Only the Y spin is cleared; position and Z spin keep their current values.
		/// </summary>
		public void Reset()
		{
			rot.Y = -0.0f;
		}
		public void LoadContent(ContentManager content)
		{
			models = new Model[3];
			models[0] = content.Load<Model>(@"Content\Models\pot");
			models[1] = content.Load<Model>(@"Content\Models\Plain");
			models[2] = content.Load<Model>(@"Content\Models\Beaten");
			effect = content.Load<Effect>(@"Content\Shaders\PerPixel");
			textures = new Texture2D[3];
			textures[0] = content.Load<Texture2D>(@"Content\Img\1a");
			textures[1] = content.Load<Texture2D>(@"Content\Img\1a");
			textures[2] = content.Load<Texture2D>(@"Content\Img\1aBeaten");
		}
		
		public void Update(double deltaTime)
		{
			switch (mode)
			{
				case BotMode.Falling:
					// Once the figure falls below Z -100 it restarts at Z 50, with X random in
					// [20, 24).
					if (pos.Z < -100)
					{
						pos.Z = 50;
												Random rand = new Random();
						pos.X = 20 + (float)rand.NextDouble() * 4;
					}
					pos.Z -= (float)deltaTime * 50;
					// Height follows a cubic of Z: Z 30 gives Y 15, Z 0 gives 16, and Z -60 gives
					// 24.
					float div = pos.Z / 30;
					pos.Y = 16 - div*div*div;
					rot.Y += (float)deltaTime * 0.8f;
					rot.Z += (float)deltaTime * 2.5f;
					break;
				case BotMode.Win:
					pos = new Vector3(24, 16, 25);
					rot.Y += (float)deltaTime * 5f;
					break;
				case BotMode.Lose:
					pos = new Vector3(22, 16, 25);
					rot.Y += (float)deltaTime * 0.3f;
					break;
			}
		}
		public void Draw(Matrix viewproj, GraphicsDevice device)
		{
			Model model = models[(int)mode];
			// copy all transforms
			Matrix[] transforms =
				new Matrix[model.Bones.Count];

			model.CopyAbsoluteBoneTransformsTo(transforms);

			// draw all meshes
			effect.CurrentTechnique = effect.Techniques["textured"];

			Matrix meshWorld = Matrix.Identity;
			
			// The light position is fixed, so the lighting does not follow the model.
			effect.Parameters["lightPos"].SetValue(new Vector4(0, 50, 500, 1));
			effect.Parameters["diffuseTexture"].SetValue(textures[(int)mode]);
			effect.Begin();
			EffectPass p = effect.CurrentTechnique.Passes[0];

			foreach (ModelMesh mesh in model.Meshes)
			{
				// set vertex and index buffer streams
				
				device.Indices = mesh.IndexBuffer;

				switch (mode)
				{
					case BotMode.Falling:
						// The bone transform comes first, then the Y and Z spins about the model
						// origin, then the translation, so the figure tumbles in place as it
						// falls.
						meshWorld = transforms[mesh.ParentBone.Index] * 
							Matrix.CreateRotationY(rot.Y) * Matrix.CreateRotationZ(rot.Z) * Matrix.CreateTranslation(pos);
						break;
					case BotMode.Win:
						// In Win these meshes keep their facing and only the other meshes spin
						// with rot.Y, all scaled by 2.
						if (mesh.Name == "Head"
							|| mesh.Name == "Crutch" || mesh.Name == "RLeg" || mesh.Name == "LLeg" || mesh.Name == "RFoot" || mesh.Name == "LFoot")
						{
						meshWorld = transforms[mesh.ParentBone.Index] *
							Matrix.CreateScale(2) * Matrix.CreateTranslation(pos);
						}
						else meshWorld = transforms[mesh.ParentBone.Index] *
							Matrix.CreateScale(2) * Matrix.CreateRotationY(rot.Y) * Matrix.CreateTranslation(pos);
						break;
					case BotMode.Lose:
						meshWorld = transforms[mesh.ParentBone.Index] *
							Matrix.CreateScale(2) * Matrix.CreateRotationY(rot.Y) * Matrix.CreateTranslation(pos);
						break;
				}
				
				effect.Parameters["world"].SetValue(meshWorld);
				effect.Parameters["worldViewProj"].SetValue(meshWorld * viewproj);

				// The pass begins once for each mesh, after that mesh's matrices are set on the
				// effect.
				p.Begin();
				foreach (ModelMeshPart mp in mesh.MeshParts)
				{
					device.VertexDeclaration = mp.VertexDeclaration;
					device.Vertices[0].SetSource(mesh.VertexBuffer, mp.StreamOffset, mp.VertexStride);
					device.DrawIndexedPrimitives(PrimitiveType.TriangleList, mp.BaseVertex, 0, mp.NumVertices, mp.StartIndex, mp.PrimitiveCount);
				}
				p.End();
			}
			effect.End();
		}
	}
}
