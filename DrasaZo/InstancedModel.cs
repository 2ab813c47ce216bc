/*
 * Wraps a model loaded from the content pipeline as a list of parts that each draw many copies in
 * one call. The constructor takes the graphics device from the content reader's services, reads
 * the parts, then picks a technique and hands it to each part through SetInstancingTechnique. The
 * draw methods forward the transform and colour arrays, the count and a technique number to every
 * part.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DrasaZo
{
    public class InstancedModel
    {
        private GraphicsDevice graphicsDevice;
        private InstancingTechnique instancingTechnique;

        public List<InstancedModelPart> modelParts = new List<InstancedModelPart>();
        /// <summary>
        /// The stream must hold an Int32 part count followed by that many parts, each read by
        /// InstancedModelPart in sequence.
        /// </summary>
        internal InstancedModel(ContentReader input)
        {
            graphicsDevice = GetGraphicsDevice(input);

            // Read the list of model parts.
            int partCount = input.ReadInt32();

            for (int i = 0; i < partCount; i++)
                modelParts.Add(new InstancedModelPart(input, graphicsDevice));

            // Choose the preferred instancing technique.
            InstancingTechnique technique
                       = InstancingTechnique.VFetchInstancing;


            // The loop advances through enum values until one is supported; since
            // IsTechniqueSupported returns true, VFetchInstancing is kept.
            while (!IsTechniqueSupported(technique))
                         technique++;

            SetInstancingTechnique(technique);
        }

        /// <summary>
        /// Looks up IGraphicsDeviceService from the content manager's service provider, so the
        /// model binds to the device registered by the loading game.
        /// </summary>
        static GraphicsDevice GetGraphicsDevice(ContentReader input)
        {
            // Get the GraphicsDevice service.

            IServiceProvider services = input.ContentManager.ServiceProvider;

            IGraphicsDeviceService graphicsService =
                (IGraphicsDeviceService)services.GetService(
                                            typeof(IGraphicsDeviceService));

            return graphicsService.GraphicsDevice;
        }

        public void SetEffect(Effect effect)
        {
            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.SetEffect(effect);
            }
        }

        public InstancingTechnique InstancingTechnique
        {
            get
            {
                return instancingTechnique;
            }
        }


        public void SetInstancingTechnique(InstancingTechnique technique)
        {
            instancingTechnique = technique;

            // Ask each model part to recreate its VertexDeclaration and shader  
            // technique, in case either of those things has changed.

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Initialize(technique);
            }
        }

        public bool IsTechniqueSupported(InstancingTechnique technique)
        {
            return true;
        }

        public void DrawInstances(Matrix[] instanceTransforms,
                                   Vector4[] instanceColours, int count, int technique)
        {
            // Only an empty transforms array stops the call; the count argument goes to the parts
            // unchanged, and the integer technique is passed as given rather than the stored
            // InstancingTechnique.
            if (instanceTransforms.Length == 0) return;

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Draw(technique, instanceTransforms, instanceColours, count);
            }
        }

        public void DrawSingleViewInstances(Matrix[] instanceTransforms,
                                   Vector4[] instanceColours, int count, int technique)
        {
            // Same early exit and fan-out as DrawInstances, but through each part's
            // DrawSingleView.
            if (instanceTransforms.Length == 0) return;

            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.DrawSingleView(technique, instanceTransforms, instanceColours, count);
            }
        }
   }
}
