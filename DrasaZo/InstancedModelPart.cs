/*
 * Draws many copies of one mesh in few draw calls. The constructor reads a mesh's buffers from
 * content and repeats its index list once per instance slot, each copy shifted to its own block of
 * vertices, so one DrawIndexedPrimitives call covers a whole batch. Per-instance matrices and
 * colours go to the shader in arrays of up to 45. SetEffect must run before either draw method,
 * since both use the stored effect and its cached parameters. Draw repeats everything for each
 * in-party human player's viewport and view-projection, while DrawSingleView uses the current
 * viewport and ViewProj.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

namespace DrasaZo
{
    public class InstancedModelPart
    {
        /// <summary>
        /// Length of the temp arrays sent as InstanceTransforms and InstanceColours.
        /// </summary>
        const int MaxShaderMatrices = 45;
        const int SizeOfVector4 = 4 * 4;
        const int SizeOfMatrix = 4 * 4 * 4;

        int indexCount;
        int vertexCount;
        int vertexStride;
        VertexDeclaration vertexDeclaration;
        public VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;
        Effect effect;
        EffectParameter matrixParam;
        EffectParameter colorParam;
        EffectParameter viewProjParam;
        EffectParameter vertexCountParam;
        bool techniqueChanged;
        GraphicsDevice graphicsDevice;

        Matrix[] tempMatrices = new Matrix[MaxShaderMatrices];
        Vector4[] tempColours = new Vector4[MaxShaderMatrices];

        int maxInstances;

        /// <summary>
        /// Loads the model part.
        /// </summary>
        internal InstancedModelPart(ContentReader input, GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            // Read the header.
            indexCount = input.ReadInt32();
            vertexCount = input.ReadInt32();
            vertexStride = input.ReadInt32();

            // Read the vertex declaration.
            vertexDeclaration = input.ReadObject<VertexDeclaration>();

            vertexBuffer = input.ReadObject<VertexBuffer>();

            indexBuffer = input.ReadObject<IndexBuffer>();

            // 16-bit indices address at most 65535 vertices, which bounds how many shifted copies
            // fit. Example: 300 vertices allow 218 copies, then capped to 45; 2000 vertices allow
            // 32.
            int maxInstanced = 65535 / vertexCount;

            maxInstances = Math.Min(maxInstanced, MaxShaderMatrices);

            // Needs maxInstances, so it runs after the line above.
            ReplicateIndexData();
        }

        /// <summary>
        /// Only marks techniqueChanged; the technique argument is not kept.
        /// </summary>
        internal void Initialize(InstancingTechnique instancingTechnique)
        {
            techniqueChanged = true;            
        }

        // Replicates the index data once per instance so a whole batch can be drawn in one call.
        private void ReplicateIndexData()
        {
           
            // Treats the loaded indices as 16-bit. The original buffer is read out and disposed
            // before being replaced.
            ushort[] data = new ushort[indexCount];
            indexBuffer.GetData<ushort>(data);
            indexBuffer.Dispose();

            ushort[] replicatedData = new ushort[indexCount * maxInstances];
            int inc = 0;
            for (int i = 0; i < maxInstances; i++)
            {
                int vertexOffset = i * vertexCount;
                for (int j = 0; j < indexCount; j++)
                {
                    // Copy i points at vertices i*vertexCount onward. Example: indices 0, 1, 2
                    // with vertexCount 4 become 4, 5, 6 in copy 1.
                    replicatedData[inc] = (ushort)(data[j] + vertexOffset);
                    inc++;
                }
            }
            // Size in bytes, two per 16-bit index.
            indexBuffer = new IndexBuffer(graphicsDevice, 2 * replicatedData.Length, BufferUsage.None, IndexElementSize.SixteenBits);
            indexBuffer.SetData<ushort>(replicatedData);
        }

        // During drawing, we don't redo all the work for each effect parameter, specifically getting the parameters from the names given in the shader
        public void SetEffect(Effect effect)
        {
            this.effect = effect;
            matrixParam = effect.Parameters["InstanceTransforms"];
            colorParam = effect.Parameters["InstanceColours"];
            viewProjParam = effect.Parameters["ViewProj"];
            vertexCountParam = effect.Parameters["VertexCount"];
        }

        // PART 2: the actual draw time!
        public void Draw(int technique, Matrix[] instanceTransforms, Vector4[] instanceColours, int count)
        {

            SetRenderStates(technique, effect);

            // Instance data is uploaded again for each viewport.
            for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
            {

                graphicsDevice.Viewport = ScreenManager.colMan.viewPorts[i];
                viewProjParam.SetValue(ScreenManager.colMan.viewProjs[i]);

                effect.Begin();

                for (int pass = 0; pass < effect.CurrentTechnique.Passes.Count; pass++)
                {
                    EffectPass effectPass = effect.CurrentTechnique.Passes[pass];
                    effectPass.Begin();

                    DrawShaderInstancing(instanceTransforms, instanceColours, count, effect);

                    effectPass.End();
                }
                effect.End();
            }
            
        }

        public void DrawSingleView(int technique, Matrix[] instanceTransforms, Vector4[] instanceColours, int count)
        {
            SetRenderStates(technique, effect);
            effect.Begin();
            for (int pass = 0; pass < effect.CurrentTechnique.Passes.Count; pass++)
            {
                EffectPass effectPass = effect.CurrentTechnique.Passes[pass];
                effectPass.Begin();
                DrawShaderInstancing(instanceTransforms, instanceColours, count, effect);
                effectPass.End();
            }
            effect.End();
        }

        private void SetRenderStates(int technique, Effect effect)
        {
            // Set the vertex/index buffers and declaration.
            graphicsDevice.Indices = indexBuffer;
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, vertexStride);
            graphicsDevice.VertexDeclaration = vertexDeclaration;

            // Set the effect technique.
            effect.CurrentTechnique = effect.Techniques[technique];

            // Set the vertex count constant.
            vertexCountParam.SetValue(vertexCount);
        }

        private void DrawShaderInstancing(Matrix[] instanceTransforms, Vector4[] instanceColours, int count, Effect effect)
        {
            // Splits count into batches of at most maxInstances. Example: 100 instances with
            // maxInstances 45 give batches of 45, 45 and 10.
            for (int activeInst = 0; activeInst < count; activeInst += maxInstances)
            {
                // Figure out how many instances are in this batch.
                int currentInstances = count - activeInst;

                if (currentInstances > maxInstances)
                    currentInstances = maxInstances;
                
                // Slots past currentInstances keep older values but lie beyond the vertices and
                // primitives drawn.
                Array.Copy(instanceTransforms, activeInst, tempMatrices, 0, currentInstances);
                Array.Copy(instanceColours, activeInst, tempColours, 0, currentInstances);

                // Set the batch transform matrices.
                matrixParam.SetValue(tempMatrices);

                colorParam.SetValue(tempColours);

                // Pushes the changed parameters to the device while the pass is already begun.
                effect.CommitChanges();

                // Draw this batch of instances.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, currentInstances * vertexCount, 0, currentInstances * indexCount / 3);
            }
        }
        /// <summary>
        /// One draw per matrix using the first indexCount indices, which are copy 0 and so carry no
        /// vertex offset.
        /// </summary>
        private void DrawNoInstancing(Matrix[] instanceTransforms, Effect effect)
        {
            EffectParameter transformParam = effect.Parameters["NoInstancingTransform"];
            for (int iInst = 0; iInst < instanceTransforms.Length; iInst++)
            {
                transformParam.SetValue(instanceTransforms[iInst]);
                effect.CommitChanges();
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
            }
        }

        
    }
}
