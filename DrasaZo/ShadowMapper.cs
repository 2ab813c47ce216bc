/*
 * Draws models with shadows in two passes from one light. StartShadowRender aims the light at a
 * target, sends drawing to an off-screen float texture and selects the ShadowMap technique, and
 * models are then drawn through DrawModel. FinishShadowRender restores the back buffer, keeps that
 * texture as shadowMap, clears the screen and switches to ShadowedScene for a second round of
 * DrawModel calls. LoadContent must run first, since it sets the device, effect and render target
 * the other methods use.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class ShadowMapper
    {
        GraphicsDevice device;
        Effect effect;

        Vector3 lightPos;
        float lightPower;
        float ambientPower;
        /// <summary>
        /// Light view times light projection; DrawModel multiplies each mesh's world matrix by it
        /// to give the shader a light-space transform.
        /// </summary>
        public Matrix lightsViewProjectionMatrix;

        RenderTarget2D renderTarget;
        public Texture2D shadowMap;

        Matrix lightsView;
        Matrix lightsProjection;
        /// <summary>
        /// Names the technique DrawModel selects; it starts as ShadowedScene, so drawing before any
        /// shadow pass uses the scene technique with shadowMap still unset.
        /// </summary>
        string technique = "ShadowedScene";

        public ShadowMapper()
        {
            
        }

        public void LoadContent(ContentManager content, GraphicsDevice device)
        {
            this.device = device;

            // Load our Effects file
            effect = content.Load<Effect>(@"Content\Shaders\Shadows");

            // Initialize light source
            UpdateLightData();

            PresentationParameters pp = device.PresentationParameters;

            // Initialize our shadow map variables
            int shadowMapSize = 900;
            // Square 900x900 target with one 32-bit float channel (SurfaceFormat.Single) and one
            // mip level, using the back buffer's multisample settings.
            renderTarget = new RenderTarget2D(device,
                                              shadowMapSize,
                                              shadowMapSize,
                                              1,
                                              SurfaceFormat.Single,
                                              device.PresentationParameters.MultiSampleType,
                                              device.PresentationParameters.MultiSampleQuality,
                                              RenderTargetUsage.DiscardContents);
        }

        /// <summary>
        /// Fixes the light. With x = y = 100 it sits at (70, 30, 130) and looks at (100, 100, 0),
        /// about 151 units away.
        /// </summary>
        private void UpdateLightData()
        {
            ambientPower = 0.5f;
            lightPower = 1;
            float x = 100;
            float y = 100;

            lightPos = new Vector3(x - 30f, 100 - 70f, 230 - 100f);

            // the position that the shadow map is generated from
            lightsView = Matrix.CreateLookAt(lightPos,
                                             new Vector3(x, y, 0), // should be center of scene
                                             new Vector3(0, 1, 0));

            // A 22.5-degree field of view (PiOver4 * 0.5) with aspect 1 fits the square render
            // target. Geometry nearer than 100 or farther than 160 from the light is clipped, so
            // the 151-unit look-at point falls inside that range.
            lightsProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 * 0.5f,
                                                                   1.0f,
                                                                   100,
                                                                   160);

            lightsViewProjectionMatrix = lightsView * lightsProjection;
        }

        public void StartShadowRender(Vector3 target)
        {
            // Re-aims the light at target on each shadow pass, keeping its position and
            // projection, and rebuilds the combined matrix that DrawModel uses in both passes.
            lightsView = Matrix.CreateLookAt(lightPos,
                                 target,
                                 new Vector3(0, 1, 0));
            lightsViewProjectionMatrix = lightsView * lightsProjection;
            // From here until FinishShadowRender, all drawing lands in renderTarget instead of the
            // screen.
            device.SetRenderTarget(0, renderTarget);
            technique = "ShadowMap";
        }

        /// <summary>
        /// Must follow StartShadowRender. The target is unbound before GetTexture reads its
        /// contents, and the clear gives the scene pass a fresh colour and depth buffer.
        /// </summary>
        public void FinishShadowRender()
        {
            // set back normal rendering
            device.SetRenderTarget(0, null);

            // grab the texture
            shadowMap = renderTarget.GetTexture();

            // clear scene
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            technique = "ShadowedScene";
        }

        /// <summary>
        /// wMatrix places the whole model and viewProjMatrix is the camera's. When modelObj is
        /// given, each mesh takes its matrix from modelObj.bones at the mesh's parent bone index;
        /// otherwise each mesh uses identity.
        /// </summary>
        public void DrawModel(ModelObject modelObj, Model model, Texture2D texture, Matrix wMatrix, Matrix viewProjMatrix)
        {
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            // set effect
            effect.CurrentTechnique = effect.Techniques[technique];

            // draw model
            effect.Parameters["xTexture"].SetValue(texture);
            effect.Parameters["xLightPos"].SetValue(lightPos);
            effect.Parameters["xLightPower"].SetValue(lightPower);
            effect.Parameters["xAmbient"].SetValue(ambientPower);
            effect.Parameters["xShadowMap"].SetValue(shadowMap);
            effect.Begin();

            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix worldMatrix = Matrix.Identity;

                if (modelObj != null)
                {
                    worldMatrix = modelObj.bones[mesh.ParentBone.Index];
                }

                // XNA uses row vectors, so each product applies the mesh matrix first, then
                // wMatrix, then the camera or light view-projection.
                effect.Parameters["xWorld"].SetValue(worldMatrix * wMatrix);
                effect.Parameters["xWorldViewProjection"].SetValue(worldMatrix * wMatrix * viewProjMatrix);
                effect.Parameters["xLightsWorldViewProjection"].SetValue(worldMatrix * wMatrix * lightsViewProjectionMatrix);

                // Each mesh part is drawn once per effect pass, with its own vertex declaration,
                // stream offset and stride.
                device.Indices = mesh.IndexBuffer;

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        device.VertexDeclaration = meshPart.VertexDeclaration;

                        device.Vertices[0].SetSource(
                            mesh.VertexBuffer,
                            meshPart.StreamOffset,
                            meshPart.VertexStride);

                        device.DrawIndexedPrimitives(
                            PrimitiveType.TriangleList,
                            meshPart.BaseVertex, 0,
                            meshPart.NumVertices,
                            meshPart.StartIndex,
                            meshPart.PrimitiveCount);
                    }
                    pass.End();
                }
            }

            effect.End();
        }
    }
}
