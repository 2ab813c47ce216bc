/*
 * Draws a spinning sun model and its ray model in each human player's viewport. Update adds to a
 * shared tick counter used for the spin. In battle mode it then places one sun matrix per human
 * player; otherwise it eases a single sun position toward the world light position. Draw reads
 * those matrices, so LoadContent must run first and Update before Draw. Both models share one
 * effect, whose WorldViewProj, texture and saturation parameters are reset for every draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class Sun
    {
        #region Fields

        Effect basicEffect;
        EffectParameter positionParam, saturationParam, diffuseParam;

        Texture2D diffuseTex, rayTex;
        Model model;
        Model rayModel;

        /// <summary>
        /// One world matrix per sun. In battle mode index i belongs to human player i, and
        /// otherwise only index 0 is used, so battle mode here allows at most four human players.
        /// </summary>
        Matrix[] world = new Matrix[4];

        /// <summary>
        /// Seconds summed across Update calls; multiplied by 10 it gives the Z rotation in radians,
        /// so the sun spins at 10 radians per second.
        /// </summary>
        float tickCount = 0;

        /// <summary>
        /// Starts at z 10, and outside battle mode Update pulls it toward the light at z 12.
        /// </summary>
        public Vector3 position = new Vector3(100, 100, 10);

        #endregion

        #region Methods


        public void LoadContent(ContentManager content)
        {
            basicEffect = content.Load<Effect>("Content\\Shaders\\basiceffect");
            // Parameter handles are looked up once here and reused by every DrawModel call.
            positionParam = basicEffect.Parameters["WorldViewProj"];
            diffuseParam = basicEffect.Parameters["diffuseTexture"];
            saturationParam = basicEffect.Parameters["Saturation"];
            diffuseTex = content.Load<Texture2D>("Content\\Misc\\SunTex");
            rayTex = content.Load<Texture2D>("Content\\Misc\\SunRayTex");
            model = content.Load<Model>("Content\\Misc\\SunModel");
            rayModel = content.Load<Model>("Content\\Misc\\SunRayModel");

        }


        public void Update(float deltaTime)
        {
            tickCount += deltaTime;

            if (GameStateManagement.ScreenManager.colMan.options.GameType == GameType.Battle)
            {
                PlayerObject[] players = GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers;

                //Draw Sun over every player
                for (int i = 0; i < players.Length; i++)
                {
                    // Each player's sun sits at z 5 over that player's x and y and spins with the
                    // shared tick count.
                    world[i] = Matrix.CreateRotationZ(tickCount * 10) * Matrix.CreateTranslation(new Vector3(players[i].Position.X, players[i].Position.Y, 5));
                }
            }
            else
            {
                // The target is the world light's x and y at a fixed height of 12.
                Vector3 to = new Vector3(GameStateManagement.ScreenManager.colMan.worldLightPostion.X, GameStateManagement.ScreenManager.colMan.worldLightPostion.Y, 12);
                // Each frame moves the position by 100 × deltaTime of the remaining gap; at a
                // deltaTime of 0.005 it closes half the distance.
                position -= (position - to) * 100 * deltaTime;
                world[0] = Matrix.CreateRotationZ(tickCount * 10) * Matrix.CreateTranslation(position);
            }
        }


        public void Draw()
        {
            // Neither model writes depth while drawing. The rays go first, so the sun body is
            // drawn over them.
            GameStateManagement.ScreenManager.colMan.device.RenderState.DepthBufferWriteEnable = false;
            DrawModel(rayModel, rayTex);
            DrawModel(model, diffuseTex);

            // Turns depth writes back on for whatever draws next.
            GameStateManagement.ScreenManager.colMan.device.RenderState.DepthBufferWriteEnable = true;
        }
        private void DrawModel(Model mod, Texture2D tex)
        {
            // Both models share the same effect, so the texture and saturation are set again on
            // every call.
            diffuseParam.SetValue(tex);
            saturationParam.SetValue(GameStateManagement.ScreenManager.colMan.saturation);

            basicEffect.CurrentTechnique = basicEffect.Techniques[0];
            basicEffect.Begin();

            // Only the first pass of the first technique is used.
            EffectPass pass = basicEffect.CurrentTechnique.Passes[0];

            GraphicsDevice device = GameStateManagement.ScreenManager.colMan.device;
            if (GameStateManagement.ScreenManager.colMan.options.GameType == GameType.Battle)
            {
                foreach (ModelMesh mesh in mod.Meshes)
                {
                    device.Indices = mesh.IndexBuffer;

                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        device.VertexDeclaration = part.VertexDeclaration;
                        device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                        for (int i = 0; i < GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
                        {
                            //Set viewport for i
                            device.Viewport = GameStateManagement.ScreenManager.colMan.viewPorts[i];

                            //Draw i on other people's viewports, not themselves
                            for (int j = 0; j < GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers.Length; j++)
                            {
                                if (i == j) continue;
                                // Combines player j's sun with viewer i's view-projection. With
                                // two players, viewport 0 shows only sun 1 and viewport 1 shows
                                // only sun 0.
                                positionParam.SetValue(world[j] * GameStateManagement.ScreenManager.colMan.viewProjs[i]);
                                // The matrix is set before pass.Begin so that it applies to this
                                // draw, which is why every draw gets its own Begin and End.
                                pass.Begin();

                                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);

                                pass.End();
                            }
                        }
                    }
                }
                // The effect ends once, after every mesh, part and viewport is drawn. The device
                // viewport is left set to the last player's.
                basicEffect.End();
            }
            else
            {
                // Outside battle mode the single sun matrix in world[0] is drawn in every human
                // player's viewport.
                foreach (ModelMesh mesh in mod.Meshes)
                {
                    device.Indices = mesh.IndexBuffer;

                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        device.VertexDeclaration = part.VertexDeclaration;
                        device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                        for (int i = 0; i < GameStateManagement.ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
                        {
                            //Set viewport for i
                            device.Viewport = GameStateManagement.ScreenManager.colMan.viewPorts[i];

                            //Draw the sun on i's viewport
                            positionParam.SetValue(world[0] * GameStateManagement.ScreenManager.colMan.viewProjs[i]);
                            pass.Begin();

                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);

                            pass.End();
                        }
                    }
                }
                basicEffect.End();
            }
        }

        #endregion
    }
}
