/*
 * Keeps one model, texture, height and effect technique per subtype, indexed by each object's
 * subType, and draws every live object with the model of its type. LoadContent must run before any
 * drawing: it fills the per-type arrays, falling back to default content for missing assets, and
 * fetches the effect parameter handles that every draw method writes. Draw() groups objects by
 * type into a scratch array and renders each into every party human's viewport. Draw(Matrix) and
 * the DrawModel overloads that take a view-projection draw with that one matrix into the current
 * viewport. The shadow methods put the background's default shadow model flat at z 0 under
 * qualifying active objects.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DrasaZo
{
    public partial class ModelCollection : BaseCollection
    {
        #region Declaration Section
        protected EffectParameter lightPosParam;

        /// <summary>
        /// Receives heights for the type being drawn; DrawShadows(Matrix) passes 1.
        /// </summary>
        protected EffectParameter MaxHeight;

        protected EffectParameter AniVector;

        /// <summary>
        /// Saturation, mask colour and mask flag are set for every object drawn, before its passes
        /// begin.
        /// </summary>
        protected EffectParameter Saturation;

        protected EffectParameter MaskColour;
        protected EffectParameter IsMasked;

        /// <summary>
        /// Update refreshes this from colMan.worldLightPostion; the draw methods here read
        /// colMan.worldLightPostion directly.
        /// </summary>
        protected Vector4 lightPostion;
        public Model[] models;
        /// <summary>
        /// Highest vertex Z per type, found in LoadContent and never below 0.00001; New copies it
        /// into each object's height.
        /// </summary>
        protected float[] heights;
        public Texture2D[] textures;
        /// <summary>
        /// Index into effect.Techniques per type; the constructor leaves every entry at 0, so each
        /// type uses the first technique until assigned.
        /// </summary>
        public int[] techniques;
        private string modelPath;

        public int typeCount;

        /// <summary>
        /// Separate effect used only by DrawShadows(); its diffuse texture is set once in
        /// LoadContent.
        /// </summary>
        protected Effect shadowEffect;
        private EffectParameter ShadowViewProj;
        private EffectParameter ShadowDiffuseTexture;
        private EffectParameter ShadowWorld;

        /// <summary>
        /// Scratch array reused by Draw() to gather one type's drawable objects; only entries below
        /// that call's count are valid.
        /// </summary>
        private ModelObject[] objs;

        #endregion

        #region Constructors

        /// <summary>
        /// Sizes the per-type arrays to typeCount and sets the content folder, so type 2 of a
        /// collection built with textureName "Props" loads "Props\2" and "Props\2Tex".
        /// </summary>
        public ModelCollection(GraphicsDevice device, string textureName, int maxObjects, string effectName, int typeCount, CollectionManager colMan)
            : base(device, textureName, maxObjects, 1, 1, 1, effectName, colMan)
        {
            this.models = new Model[typeCount];
            this.heights = new float[typeCount];
            this.textures = new Texture2D[typeCount];
            this.techniques = new int[typeCount];
            this.modelPath = textureName + "\\";
            this.typeCount = typeCount;
            objs = new ModelObject[maxObjects];
        }

        #endregion

        #region Content Loading
        //Load the model, buffers and effect file from the content manager
        public override void LoadContent(ContentManager content)
        {
            //Load a model for each vehicle, try the texture and if it cannot be loaded then load the Default
            for (int i = 0; i < this.models.Length; i++)
            {
                // Types are numbered from 0, so the asset name is the folder plus the index. Any
                // load exception, not only a missing asset, falls back to Content\DefaultModel.
                string modelName = this.modelPath + i;
                try
                {
                    this.models[i] = content.Load<Model>(modelName);
                }
                catch (Exception)
                {
                    this.models[i] = content.Load<Model>("Content\\DefaultModel");
                }

                //Determine the height of the model (the most extreme z position)
                float height = 0.00001f;
                // Scans every vertex of every mesh for the largest Z. The start value 0.00001
                // stays when no vertex lies above it, for example a model wholly at or below z 0.
                foreach (ModelMesh mesh in this.models[i].Meshes)
                {
                    // Every vertex is read as a VertexPositionNormalTexture record of 32 bytes, so
                    // a 3200-byte buffer gives 100 vertices.
                    VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[mesh.VertexBuffer.SizeInBytes / VertexPositionNormalTexture.SizeInBytes];
                    mesh.VertexBuffer.GetData<VertexPositionNormalTexture>(vertices);

                    foreach (VertexPositionNormalTexture vertex in vertices)
                    {
                        if (vertex.Position.Z > height)
                            height = vertex.Position.Z;
                    }
                }
                this.heights[i] = height;

                //load the texture used for this CC model
				modelName += "Tex";
                // The texture name is the model name plus Tex, for example Props\2Tex; any failure
                // falls back to Content\DefaultModelTex.
                try
                {
                    this.textures[i] = content.Load<Texture2D>(modelName);
                }
                catch (Exception)
                {
                    this.textures[i] = content.Load<Texture2D>("Content\\DefaultModelTex");
                }
            }

            // The parameter handles below are read from this.effect after base.LoadContent, once
            // every per-type model and texture is in place.
            base.LoadContent(content);

            this.lightPosParam = this.effect.Parameters["lightPos"];
            this.MaxHeight = this.effect.Parameters["MaxHeight"];
            this.AniVector = this.effect.Parameters["AniVector"];
            this.Saturation = this.effect.Parameters["Saturation"];
            this.MaskColour = this.effect.Parameters["MaskOutputColour"];
            this.IsMasked = this.effect.Parameters["IsMasked"];
            // AniVector and Saturation start from the collection manager's values; the draw
            // methods overwrite both before drawing.
            this.AniVector.SetValue(this.colMan.aniVector);
            this.Saturation.SetValue(this.colMan.saturation);

            this.shadowEffect = content.Load<Effect>("Content\\Shaders\\basiceffect2");
            this.ShadowViewProj = this.shadowEffect.Parameters["ViewProj"];
            this.ShadowDiffuseTexture = this.shadowEffect.Parameters["diffuseTexture"];
            // Bound once here, so DrawShadows() keeps the texture DefaultShadowTex held at load
            // time, while DrawShadows(Matrix) passes the current one on each call.
            this.ShadowDiffuseTexture.SetValue(this.colMan.backGround.DefaultShadowTex);
            this.ShadowWorld = this.shadowEffect.Parameters["World"];
        }

        #endregion

        public override void New(float x, float y, float z, bool fullReset)
        {
            // Reads the slot at count - 1 after base.New as the object just created and copies the
            // height of its subType.
            base.New(x, y, z, fullReset);
            ModelObject ob = this.objects[this.count-1]as ModelObject;
            ob.height = this.heights[ob.subType];
        }

        public Matrix[] GetBones(int subType)
        {
            // Returns a fresh identity matrix per bone of the type's model. The array lines up
            // with mesh.ParentBone.Index in the DrawModel overloads, and bones times world leaves
            // world unchanged.
            Matrix[] bones = new Matrix[this.models[subType].Bones.Count];

            //set initial bone transforms
            for (int i = 0; i < this.models[subType].Bones.Count; i++)
            {
                bones[i] = Matrix.Identity;
            }
            return bones;
        }

        public void DoVisibility()
        {
            // Only active objects in the first count slots run their visibility check; inactive
            // ones keep whatever IsVisible they had.
            for (int i = 0; i < this.count; ++i)
            {
                if (this.objects[i].active)
                {
                    ModelObject o = this.objects[i] as ModelObject;
                    o.DoVisbility();
                }
            }
        }

        public override void Reset()
        {
            base.Reset();

            // Marks the first count slots, as count stands after base.Reset, visible again, so
            // objects hidden by DoVisibility get drawn after a reset.
            for (int i = 0; i < this.count; ++i)
            {
                ModelObject o = this.objects[i] as ModelObject;
                o.IsVisible = true;
            }
        }


        public override void Draw(Matrix viewProj)
        {
            // Uses the single viewProj given and the device's current viewport, unlike Draw(),
            // which loops over the party's viewports.
            UnoptimisedDraw(viewProj);
        }



        public virtual void DrawShadows(Matrix viewProj)
        {
            for (int i = 0; i < this.count; i++)
            {
                // An object casts a shadow only if it is active, its Z is at or above 0 and
                // GetHeight is true for its position. The shadow goes through DrawModel with
                // technique 0, MaxHeight 1, no mask and saturation 1, at the object's x and y on
                // the z 0 plane.
                if (this.objects[i].active && this.objects[i].position.Z >= 0 && this.colMan.backGround.GetHeight(this.objects[i].position))
                {
                    ModelObject o = this.objects[i] as ModelObject;
                    DrawModel(this.device, viewProj, Matrix.CreateTranslation(new Vector3(o.x, o.y, 0)), 0, 1f, this.colMan.backGround.DefaultShadowTex, this.colMan.backGround.DefaultShadowModel, null, Color.White.ToVector4(), false, 1);
                }
            }
        }

        public virtual void DrawShadows()
        {
            // Batches all shadows into one Begin and End of the shadow effect's first technique.
            // Each mesh's index buffer is bound once for all objects, and only the first pass is
            // drawn.
            this.shadowEffect.CurrentTechnique = this.shadowEffect.Techniques[0];
            this.shadowEffect.Begin();
            
                foreach (ModelMesh mesh in this.colMan.backGround.DefaultShadowModel.Meshes)
                {
                    this.device.Indices = mesh.IndexBuffer;
                    EffectPass pass = this.shadowEffect.CurrentTechnique.Passes[0];
                    for (int i = 0; i < this.count; i++)
                    {
                        if (this.objects[i].active && this.objects[i].position.Z >= 0 && this.colMan.backGround.GetHeight(this.objects[i].position))
                        {
                            var o = this.objects[i] as ModelObject;
                            // World is set before pass.Begin below, so the new translation applies
                            // to this object's draws.
                            this.ShadowWorld.SetValue(Matrix.CreateTranslation(new Vector3(o.x, o.y, 0)));

                            foreach (ModelMeshPart part in mesh.MeshParts)
                            {
                                this.device.VertexDeclaration = part.VertexDeclaration;
                                //Apply the vertex buffer
                                this.device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                                // Each part is drawn once per party human, after setting that
                                // player's viewport and view-projection; two players and three
                                // shadowing objects give six draws for a one-part mesh. The device
                                // is left with the last player's viewport.
                                for (int j = 0; j < GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers.Length; j++)
                                {
                                    this.device.Viewport = GameStateManagement.ScreenManager.colMan.viewPorts[j];

                                    this.ShadowViewProj.SetValue(GameStateManagement.ScreenManager.colMan.viewProjs[j]);
                                    pass.Begin();
                                    this.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                                    pass.End();
                                }
                            }
                        }
                    }
                }
            this.shadowEffect.End();
        }

        public virtual void Draw()
        {
            // Handles one type at a time. It collects that type's drawable objects into objs,
            // skips the type if none qualify, and otherwise begins its technique once for all of
            // them.
            int count = 0;
            for (int i = 0; i < this.typeCount; i++)
            {
                count = 0;
                for (int j = 0; j < this.count; j++)
                {
                    // An object qualifies when its subType matches, it is visible, and it is
                    // active or ProcessInactive is set.
                    if (this.objects[j].subType == i && (ProcessInactive || this.objects[j].active) && this.objects[j].IsVisible)
                    {
                        objs[count] = this.objects[j] as ModelObject;
                        count += 1;
                    }
                }
                if (count == 0)
                    continue;
                this.effect.CurrentTechnique = this.effect.Techniques[this.techniques[i]];
                this.effect.Begin();
                this.MaxHeight.SetValue(this.heights[i]);
                this.diffuseTexParam.SetValue(this.textures[i]);
                this.lightPosParam.SetValue(GameStateManagement.ScreenManager.colMan.worldLightPostion);
                // A bias of -1 makes sampler 0 pick a sharper mip level. Only this method and the
                // per-viewport DrawModel set it; the other methods here leave the sampler as
                // found.
                device.SamplerStates[0].MipMapLevelOfDetailBias = -1;

                foreach (ModelMesh mesh in this.models[i].Meshes)
                {
                    this.device.Indices = mesh.IndexBuffer;
                    this.AniVector.SetValue(GameStateManagement.ScreenManager.colMan.aniVector);
                    // Per-object saturation, mask and world matrix are set before any pass begins,
                    // so each object's draws use its own values.
                    for (int j = 0; j < count; j++)
                    {
                        ModelObject o = objs[j];
                        this.Saturation.SetValue(o.saturation);
                        this.MaskColour.SetValue(o.maskColour);
                        this.IsMasked.SetValue(o.isMasked);
                        this.worldParam.SetValue(o.worldMatrix);
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            this.device.VertexDeclaration = part.VertexDeclaration;
                            this.device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                            // Cost grows as meshes × objects × parts × players × passes. Ten
                            // objects of a one-mesh, two-part model seen by two players with one
                            // pass take 40 draw calls.
                            for (int k = 0; k < GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers.Length; k++)
                            {
                                this.device.Viewport = GameStateManagement.ScreenManager.colMan.viewPorts[k];
                                this.viewProjParam.SetValue(GameStateManagement.ScreenManager.colMan.viewProjs[k]);
                                

                                for (int pass = 0; pass < this.effect.CurrentTechnique.Passes.Count; ++pass)
                                {
                                    EffectPass currentPass = this.effect.CurrentTechnique.Passes[pass];
                                    currentPass.Begin();
                                    this.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                                    currentPass.End();
                                }
                            }
                        }
                    }
                }
                this.effect.End();
            }
        }
        //Draw to the screen
        private void UnoptimisedDraw(Matrix viewProj)
        {

            // Begins and ends every type's technique even when no object of that type qualifies,
            // and filters objects inside each mesh loop. It draws with the one viewProj passed in,
            // without changing viewport or sampler state.
            for (int i = 0; i < this.typeCount; i++)
            {
                this.effect.CurrentTechnique = this.effect.Techniques[this.techniques[i]];
                this.effect.Begin();
                this.MaxHeight.SetValue(this.heights[i]);
                this.diffuseTexParam.SetValue(this.textures[i]);
                this.lightPosParam.SetValue(GameStateManagement.ScreenManager.colMan.worldLightPostion);

                foreach (ModelMesh mesh in this.models[i].Meshes)
                {
                    //Set the index buffer for each mesh part
                    this.device.Indices = mesh.IndexBuffer;


                    this.viewProjParam.SetValue(viewProj);
                    this.AniVector.SetValue(GameStateManagement.ScreenManager.colMan.aniVector);
                    for (int j = 0; j < this.count; j++)
                    {
                        if (this.objects[j].subType == i && (ProcessInactive || this.objects[j].active) && this.objects[j].IsVisible)
                        {
                            ModelObject o = this.objects[j] as ModelObject;
                            this.Saturation.SetValue(o.saturation);
                            this.MaskColour.SetValue(o.maskColour);
                            this.IsMasked.SetValue(o.isMasked);
                            this.worldParam.SetValue(o.worldMatrix);
                            foreach (ModelMeshPart part in mesh.MeshParts)
                            {
                                this.device.VertexDeclaration = part.VertexDeclaration;
                                //Apply the vertex buffer
                                this.device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);
                                

                                //Draw it!
                                for (int pass = 0; pass < this.effect.CurrentTechnique.Passes.Count; ++pass)
                                {
                                    EffectPass currentPass = this.effect.CurrentTechnique.Passes[pass];
                                    currentPass.Begin();
                                    this.device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                                    currentPass.End();

                                }
                            }
                        }
                    }
                }
                this.effect.End();
            }
        }

        public void DrawModel(GraphicsDevice gDevice, Matrix world, int shaderTechnique, int modelIndex, Vector4 maskColour, bool isMasked, float saturation)
        {
            // Uses the type's stored height, texture and model with no bones, through the overload
            // that draws into every party human's viewport.
            DrawModel(gDevice, world, shaderTechnique, heights[modelIndex], textures[modelIndex], models[modelIndex], null, maskColour, isMasked, saturation);
        }

        //Draw a model
        public void DrawModel(GraphicsDevice gDevice, Matrix viewProj, Matrix world, int shaderTechnique, int modelIndex, Vector4 maskColour, bool isMasked, float saturation)
        {
            // Same lookup, but draws once with the given viewProj into the current viewport.
            DrawModel(gDevice, viewProj, world, shaderTechnique, heights[modelIndex], textures[modelIndex], models[modelIndex], null, maskColour, isMasked, saturation);
        }

        /// <summary>
        /// When bones is given, each mesh's world is its parent bone matrix times world, so the
        /// bone transform applies first.
        /// </summary>
        public void DrawModel(GraphicsDevice gDevice, Matrix viewProj, Matrix world, int shaderTechnique, float maxHeight, Texture2D diffuseTex, Model model, Matrix[] bones, Vector4 maskColour, bool isMasked, float saturation)
        {
            this.effect.CurrentTechnique = this.effect.Techniques[shaderTechnique];
            this.effect.Begin();
            
            this.lightPosParam.SetValue(GameStateManagement.ScreenManager.colMan.worldLightPostion);
            this.viewProjParam.SetValue(viewProj);
            this.AniVector.SetValue(GameStateManagement.ScreenManager.colMan.aniVector);
            this.Saturation.SetValue(saturation);

            this.MaxHeight.SetValue(maxHeight);
            this.diffuseTexParam.SetValue(diffuseTex);
            this.MaskColour.SetValue(maskColour);
            this.IsMasked.SetValue(isMasked);

            foreach (ModelMesh mesh in model.Meshes)
            {
                
                //Get the world or bone matrix
                Matrix matrix;
                if (bones != null)
                {
                    matrix = bones[mesh.ParentBone.Index] * world;
                }
                else
                {
                    matrix = world;
                }

                this.worldParam.SetValue(matrix);
                gDevice.Indices = mesh.IndexBuffer;

                // Each pass draws every part of the mesh; all parameters are set before the pass
                // begins.
                for (int pass = 0; pass < this.effect.CurrentTechnique.Passes.Count; ++pass)
                {
                    EffectPass currentPass = this.effect.CurrentTechnique.Passes[pass];
                    currentPass.Begin();
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        //Apply the vertex and index buffers (if any)
                        gDevice.VertexDeclaration = part.VertexDeclaration;
                        gDevice.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);
                        
                        gDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }

                    currentPass.End();
                }
            }
            this.effect.End();
        }

        /// <summary>
        /// For every pass, draws the mesh once for each party human, setting that player's viewport
        /// and view-projection before the pass begins.
        /// </summary>
        public void DrawModel(GraphicsDevice gDevice, Matrix world, int shaderTechnique, float maxHeight, Texture2D diffuseTex, Model model, Matrix[] bones, Vector4 maskColour, bool isMasked, float saturation)
        {
            this.effect.CurrentTechnique = this.effect.Techniques[shaderTechnique];
            this.effect.Begin();

            this.lightPosParam.SetValue(GameStateManagement.ScreenManager.colMan.worldLightPostion);
            this.AniVector.SetValue(GameStateManagement.ScreenManager.colMan.aniVector);
            this.Saturation.SetValue(saturation);

            this.MaxHeight.SetValue(maxHeight);
            this.diffuseTexParam.SetValue(diffuseTex);
            this.MaskColour.SetValue(maskColour);
            this.IsMasked.SetValue(isMasked);
            // Sets the sharper mip bias on sampler 0, which the viewProj overload does not.
            this.device.SamplerStates[0].MipMapLevelOfDetailBias = -1;

            foreach (ModelMesh mesh in model.Meshes)
            {

                //Get the world or bone matrix
                Matrix matrix;
                if (bones != null)
                {
                    matrix = bones[mesh.ParentBone.Index] * world;
                }
                else
                {
                    matrix = world;
                }

                this.worldParam.SetValue(matrix);
                gDevice.Indices = mesh.IndexBuffer;

                for (int pass = 0; pass < this.effect.CurrentTechnique.Passes.Count; ++pass)
                {
                    EffectPass currentPass = this.effect.CurrentTechnique.Passes[pass];
                    for (int i = 0; i < GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
                    {
                        this.device.Viewport = GameStateManagement.ScreenManager.colMan.viewPorts[i];
                        this.viewProjParam.SetValue(GameStateManagement.ScreenManager.colMan.viewProjs[i]);


                        currentPass.Begin();
                        foreach (ModelMeshPart part in mesh.MeshParts)
                        {
                            //Apply the vertex and index buffers (if any)
                            gDevice.VertexDeclaration = part.VertexDeclaration;
                            gDevice.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                            gDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                        }

                        currentPass.End();
                    }
                }
            }
            this.effect.End();
        }

        private static Vector4 white = Color.White.ToVector4();

        
    }
}
