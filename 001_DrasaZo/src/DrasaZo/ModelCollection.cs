using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class ModelCollection : BaseCollection
    {
        private EffectParameter lightPosParam;
        private Vector4 lightPostion;
        private Model[] models;
        private Texture2D[] textures;
        private string modelPath;

        public ModelCollection(GraphicsDevice device, string textureName, int maxObjects, string effectName, int typeCount, CollectionManager colMan)
            : base(device, textureName, maxObjects, 1, 1, 1, effectName, colMan)
        {
            models = new Model[typeCount];
            textures = new Texture2D[typeCount];
            modelPath = textureName + @"\";
        }

        public override void LoadContent(ContentManager content)
        {
            for (int i = 0; i < models.Length; i++)
            {
                string fileName = modelPath + i;
                try { models[i] = content.Load<Model>(fileName); }
                catch(Exception e) { models[i] = content.Load<Model>(@"Content\DefaultModel"); }

                fileName += "Tex";
                try { textures[i] = content.Load<Texture2D>(fileName); }
                catch(Exception e) { textures[i] = content.Load<Texture2D>(@"Content\DefaultModelTex"); }
            }

            base.LoadContent(content);

            lightPosParam = effect.Parameters["lightPos"];
        }

        public Matrix[] GetBones(int subType)
        {
            Matrix[] bones = new Matrix[models[subType].Bones.Count];

            for (int i = 0; i < models[subType].Bones.Count; i++)
            {
                bones[i] = Matrix.Identity;
            }

            return bones;
        }

        public override void Update(float deltaTime, CollectionManager colMan)
        {
            lightPostion = colMan.worldLightPostion;
            base.Update(deltaTime, colMan);
        }

        public override void Draw(Matrix viewProj)
        {
            device.RenderState.DepthBufferEnable = true;

            lightPosParam.SetValue(lightPostion);
            viewProjParam.SetValue(viewProj);
            effect.Begin();

            Matrix world;

            EffectPass pass = effect.CurrentTechnique.Passes[0];

            for (int i = 0; i < count; i++)
            {
                if (objects[i].active)
                {
                    ModelObject mobj = objects[i] as ModelObject;

                    diffuseTexParam.SetValue(textures[objects[i].subType]);

                    world = objects[i].Transform();

                    foreach (ModelMesh mesh in models[objects[i].subType].Meshes)
                    {
                        Matrix meshWorld = mobj.bones[mesh.ParentBone.Index] * world;

                        worldParam.SetValue(meshWorld);

                        device.Indices = mesh.IndexBuffer;

                        pass.Begin();

                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            device.VertexDeclaration = part.VertexDeclaration;
                            device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                        }

                        pass.End();
                    }
                }
            }

            effect.End();

            device.RenderState.DepthBufferEnable = false;
        }
    }
}
