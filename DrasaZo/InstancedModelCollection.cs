/*
 * Draws model objects with hardware instancing, grouped by sub-type. For each sub-type, the
 * visible objects' world matrices and colour vectors are packed into arrays, and that sub-type's
 * InstancedModel receives them in one draw call. LoadContent loads, for each index i, the model
 * named i and the texture named iTex from the folder given by textureName, falling back to a
 * default texture, and then binds all the models to one shared effect. New marks the arrays stale
 * and Update rebuilds them, while both Draw paths only read the counts and arrays left by the last
 * rebuild or refresh.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using GameStateManagement;

namespace DrasaZo
{
    public class InstancedModelCollection : BaseCollection
    {
        //Instancing

        protected EffectParameter lightPosParam;
        protected EffectParameter MaxHeight;
        protected EffectParameter AniVector;
        protected Vector4 lightPostion;
        /// <summary>
        /// The models, heights, textures and techniques arrays are all indexed by sub-type.
        /// </summary>
        public InstancedModel[] models;
        protected float[] heights;
        public Texture2D[] textures;
        public int[] techniques;

        string modelPath;
        public int typeCount;
        /// <summary>
        /// matrixArray[s][k] holds the world matrix of the k-th drawn object of sub-type s. Each
        /// row has maxObjects slots, so one row can hold every object.
        /// </summary>
        private Matrix[][] matrixArray;
        /// <summary>
        /// Filled in the same order as matrixArray. Each entry packs an object's mask colour RGB
        /// with its saturation in W.
        /// </summary>
        private Vector4[][] colourArray;
        /// <summary>
        /// Number of entries filled per sub-type by the last pass. It is also the instance count
        /// passed to the draw calls.
        /// </summary>
        private int[] instanceCounts;

        /// <summary>
        /// Starts true, so the first Update builds the arrays.
        /// </summary>
        private bool hasPendingChanges = true;

        public InstancedModelCollection(GraphicsDevice device, string textureName,
            int maxObjects, string effectName, int typeCount, CollectionManager colMan)
            : base(device, textureName, maxObjects, 1, 1, 1, effectName, colMan)
        {
            models = new InstancedModel[typeCount];
            heights = new float[typeCount];
            textures = new Texture2D[typeCount];
            techniques = new int[typeCount];
            // Example: type 2 loads "<textureName>\2" and "<textureName>\2Tex".
            modelPath = textureName + "\\";
            this.typeCount = typeCount;

            instanceCounts = new int[this.typeCount];
            matrixArray = new Matrix[this.typeCount][];
            colourArray = new Vector4[this.typeCount][];
            heights = new float[this.typeCount];

            for (int i = 0; i < this.typeCount; i++)
            {
                matrixArray[i] = new Matrix[maxObjects];
                colourArray[i] = new Vector4[maxObjects];
                // Default height of 1 per sub-type. New copies this value onto each new object.
                heights[i] = 1f;
            }

        }

        public override void LoadContent(ContentManager content)
        {
            for (int i = 0; i < models.Length; i++)
            {
                string name = (modelPath + i);
                try
                {
                    models[i] = content.Load<InstancedModel>(name);
                }
                catch (Exception ex)
                {
                }
                name += "Tex";
                try
                {
                    textures[i] =
                     content.Load<Texture2D>(name);
                }
                catch (Exception ex)
                {
                    // A type whose own texture fails to load uses the shared default texture
                    // instead.
                    textures[i] = content.Load<Texture2D>("Content\\DefaultModelTex");
                }
            }

            // Runs before the parameter lookups below, which read the effect field.
            base.LoadContent(content);

            diffuseTexParam = effect.Parameters["Texture"];
            lightPosParam = effect.Parameters["lightPos"];
            MaxHeight = effect.Parameters["MaxHeight"];
            AniVector = effect.Parameters["AniVector"];
            viewProjParam = effect.Parameters["ViewProj"];

            for (int i = 0; i < models.Length; i++)
            {
                // Every model shares one effect, so the parameters set in Draw apply to whichever
                // model draws next.
                models[i].SetEffect(effect);
            }
        }

        public override void New(float x, float y, float z, bool fullReset)
        {
            base.New(x, y, z,fullReset);
            // Reads the object in the last slot after base.New and gives it its sub-type's height.
            ModelObject mo = objects[count - 1] as ModelObject;
            mo.height = heights[mo.subType];
            hasPendingChanges = true;
        }

        public void DoVisibility()
        {
            for (int i = 0; i < count; i++)
            {
                if (objects[i].active)
                {
                    ModelObject tempOb = objects[i] as ModelObject;
                    tempOb.DoVisbility();
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            for (int i = 0; i < count; i++)
            {
                ModelObject tempOb = objects[i] as ModelObject;
                tempOb.IsVisible = true;
            }
        }

        /// <summary>
        /// Updates all objects.
        /// </summary>
        /// <param name="deltaTime">Time elapsed since last update.</param>
        public override void Update(float deltaTime)
        {
            // hasPendingChanges is private and is set only by New and its initial value. Through
            // this path, the arrays are refreshed only after additions; other changes need
            // RebuildMatrixAndColourArrays, UpdateMatrixArrays or UpdateColourArrays called
            // directly.
            if (hasPendingChanges)
            {
                hasPendingChanges = false;
                RebuildMatrixAndColourArrays();
            }
            base.Update(deltaTime);
        }

        /// <summary>
        /// Draws all active objects.
        /// </summary>
        public void Draw()
        {
            UnoptimisedDraw();
        }

        /// <summary>
        /// Same loop as UnoptimisedDraw, but it first sets the view-projection matrix and uses
        /// DrawSingleViewInstances.
        /// </summary>
        public void Draw(Matrix viewProj)
        {
            viewProjParam.SetValue(viewProj);

            for (int i = 0; i < typeCount; i++)
            {
                // Sub-types with no entries are skipped, which avoids an empty draw call and its
                // parameter changes.
                if (instanceCounts[i] > 0)
                {
                    MaxHeight.SetValue(heights[i]);
                    AniVector.SetValue(ScreenManager.colMan.aniVector);
                    diffuseTexParam.SetValue(textures[i]);
                    lightPosParam.SetValue(ScreenManager.colMan.worldLightPostion);
                    models[i].DrawSingleViewInstances(matrixArray[i],
                        colourArray[i], instanceCounts[i],techniques[i]);
                }
            }
        }

        public override void ObjectArraySizeChanged()
        {
            RebuildMatrixAndColourArrays();
        }

        public void RebuildMatrixAndColourArrays()
        {
            // Refreshes IsVisible first, so hidden objects are left out of the packed arrays.
            DoVisibility();

            for (int i = 0; i < typeCount; i++)
            {
                instanceCounts[i] = 0;
            }

            // Groups the objects by sub-type in list order. Example: objects with sub-types [1, 0,
            // 1], all visible, give matrixArray[0][0] = object 0's neighbour object 1,
            // matrixArray[1][0] = object 0, matrixArray[1][1] = object 2, and instanceCounts = {1,
            // 2}.
            for (int i = 0; i < count; i++)
            {
                ModelObject tempOb = objects[i] as ModelObject;

                // When ProcessInactive is true, inactive objects are packed as well, as long as
                // they are visible.
                if (ProcessInactive || tempOb.active)
                {
                    if (tempOb.IsVisible)
                    {
                        matrixArray[tempOb.subType][instanceCounts[tempOb.subType]] =
                            tempOb.worldMatrix;
                        colourArray[tempOb.subType][instanceCounts[tempOb.subType]] =
                            new
                             Vector4(tempOb.maskColour.X, tempOb.maskColour.Y,
                            tempOb.maskColour.Z, tempOb.saturation);
                        instanceCounts[tempOb.subType]++;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites only the matrices and does not call DoVisibility. Matrix k stays paired with
        /// colour k only if visibility and object order have not changed since the colours were
        /// written.
        /// </summary>
        public void UpdateMatrixArrays()
        {
            for (int i = 0; i < typeCount; i++)
            {
                instanceCounts[i] = 0;
            }

            for (int i = 0; i < count; i++)
            {
                ModelObject tempOb = objects[i] as ModelObject;

                if (ProcessInactive || tempOb.active)
                {
                    if (tempOb.IsVisible)
                    {
                        matrixArray[tempOb.subType][instanceCounts[tempOb.subType]] =
                            tempOb.worldMatrix;

                        instanceCounts[tempOb.subType]++;
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of UpdateMatrixArrays for colours, and it depends on the same pairing rule
        /// with the matrix rows.
        /// </summary>
        public void UpdateColourArrays()
        {
            for (int i = 0; i < typeCount; i++)
            {
                instanceCounts[i] = 0;
            }

            for (int i = 0; i < count; i++)
            {
                ModelObject tempOb = objects[i] as ModelObject;

                if (ProcessInactive || tempOb.active)
                {
                    if (tempOb.IsVisible)
                    {
                        colourArray[tempOb.subType][instanceCounts[tempOb.subType]] =
                            new
                             Vector4(tempOb.maskColour.X, tempOb.maskColour.Y,
                            tempOb.maskColour.Z,tempOb.saturation);

                        instanceCounts[tempOb.subType]++;
                    }
                }
            }
        }

        private void UnoptimisedDraw()
        {

            for (int i = 0; i < typeCount; i++)
            {
                if (instanceCounts[i] > 0)
                {
                    MaxHeight.SetValue(heights[i]);
                    AniVector.SetValue(ScreenManager.colMan.aniVector);
                    diffuseTexParam.SetValue(textures[i]);
                    lightPosParam.SetValue(ScreenManager.colMan.worldLightPostion);
                    models[i].DrawInstances(matrixArray[i],
                        colourArray[i], instanceCounts[i],techniques[i]);
                }
            }


        }
    }
}
