using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace DrasaZo
{
    public enum BotMode
    {
        Falling,
        Win,
        Lose
    }

    public class BravoDor
    {
        Model[] models;
        Texture2D[] textures;
        Effect effect;

        Vector3 pos = new Vector3(22f, 16.5f, 20f);
        Vector3 rot;

        public BotMode mode = BotMode.Falling;

        public BravoDor() { }
        public void Reset() { rot.Y = -0f; }
        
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
                    if (pos.Z < -100f)
                    {
                        pos.Z = 50f;

                        Random random = new Random();
                        pos.X = 20f + (float)(random.NextDouble()*4d);
                        
                    }
                    pos.Z -= (float)deltaTime * 50f;
                    float tZ = (pos.Z)/30f;
                    pos.Y = 16f-tZ*tZ*tZ;
                    rot.Y += (float)deltaTime * 0.8f;
                    rot.Z += (float)deltaTime * 2.5f;
                    break;
                case BotMode.Win:
                    pos = new Vector3(24f, 16f, 25f);
                    rot.Y += (float)deltaTime * 5f;
                    break; 
                case BotMode.Lose:
                    pos = new Vector3(22f, 16f, 25f);
                    rot.Y += (float)deltaTime * 0.3f; 
                    break;
            }
        }

        public void Draw(Matrix viewproj, GraphicsDevice device)
        {
            Matrix[] bones = new Matrix[models[(int)mode].Bones.Count];
            models[(int)mode].CopyAbsoluteBoneTransformsTo(bones);

            effect.CurrentTechnique = effect.Techniques["textured"];

            Matrix world = Matrix.Identity;

            
            effect.Parameters["lightPos"].SetValue(new Vector4(0f, 50f, 500f, 1f));

            effect.Parameters["diffuseTexture"].SetValue(textures[(int)mode]);
            effect.Begin();

            EffectPass pass = effect.CurrentTechnique.Passes[0];

            foreach (ModelMesh mesh in models[(int)mode].Meshes)
            {
                device.Indices = mesh.IndexBuffer;

                switch (mode)
                {
                    case BotMode.Falling:
                        world = bones[mesh.ParentBone.Index] *
                        Matrix.CreateRotationY(rot.Y) *
                        Matrix.CreateRotationZ(rot.Z) *
                        Matrix.CreateTranslation(pos); break;
                    case BotMode.Win:
                            if (mesh.Name == "Head" || mesh.Name == "Crutch" || mesh.Name == "RLeg" || mesh.Name == "LLeg" || mesh.Name == "RFoot" || mesh.Name == "LFoot")
                            {
                                world = bones[mesh.ParentBone.Index] *
                                Matrix.CreateScale(2f) *
                                Matrix.CreateTranslation(pos);
                            }
                            else
                            {
                                world = bones[mesh.ParentBone.Index] *
                                Matrix.CreateScale(2f) *
                                Matrix.CreateRotationY(rot.Y) *
                                Matrix.CreateTranslation(pos);
                            } break;
                    case BotMode.Lose:
                            world = bones[mesh.ParentBone.Index] *
                                Matrix.CreateScale(2f) *
                                Matrix.CreateRotationY(rot.Y) *
                                Matrix.CreateTranslation(pos); break;      
                }
                

                effect.Parameters["world"].SetValue(world);
                effect.Parameters["worldViewProj"].SetValue(world * viewproj);
                pass.Begin();

                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                }

                pass.End();
            }

            effect.End();
        }
    }
}
