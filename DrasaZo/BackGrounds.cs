/*
 * Owns the race track's ground. It loads a level's track model, walls, decorations, sky and CPU
 * copies of its friction and colour maps, and draws them either split across each human player's
 * viewport or through one given view-projection. It also answers point queries about friction,
 * track membership, AI item zones and colour over a 200 by 200 world square. Skid marks are queued
 * in a fixed array, and RenderSkids stamps them into an off-screen target; the resolved texture,
 * bumpResultTexture, feeds the track shader, so marks build up until ResetSkids clears them.
 * LoadContent must run first, then LoadLevel before drawing or calling GetColour, because the
 * decoration, sky and wall textures and the track colour data are only set there. Viewports,
 * view-projections, players, light position and saturation all come through ScreenManager.colMan.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;

namespace DrasaZo
{
    public class BackGrounds
    {
        /// <summary>
        /// Colour map of the track surface. The track shader gets it as diffuseTexture, and
        /// GetColour reads it on the CPU through trackData.
        /// </summary>
        public Texture2D TrackTexture;
        /// <summary>
        /// Per-level control map. GetFriction reads its red channel as friction where green is
        /// above zero, GetHeight treats green above zero as on track, and GetAIItemZone casts blue
        /// to a PlayerItemType.
        /// </summary>
        public Texture2D frictionTexture;
        ContentManager content;
        GraphicsDevice device;
        Effect effect;
        Effect basicEffect;
        Effect decorationEffect;

        VertexBuffer pvb;
        VertexDeclaration decl = null;

        /// <summary>
        /// CPU copy of frictionTexture, stored row-major at x + y * Width. AddOil writes into it,
        /// so the friction, height and item-zone lookups see placed oil.
        /// </summary>
        Color[] frictionData;
        /// <summary>
        /// CPU copy of TrackTexture's pixels, used by GetColour. Only LoadLevel fills it, so it is
        /// still null after LoadContent alone.
        /// </summary>
        Color[] trackData;

        Model levelModel;
        Model wallModel;
        Model wallInnerModel;

        Texture2D wallTexture;
        Texture2D wallInnerTexture;

        // Lighting parameters.
        protected EffectParameter worldParam;
        /// <summary>
        /// Handles into the PerPixelToonBump effect, looked up once in LoadContent and set each
        /// frame by Draw.
        /// </summary>
        protected EffectParameter diffuseTexParam;
        protected EffectParameter texWidthParam;
        protected EffectParameter viewProjParam;
        protected EffectParameter lightPosParam;
        protected EffectParameter MaxHeight;
        protected EffectParameter AniVector;
        protected EffectParameter Saturation;
        protected EffectParameter bumpTextureParam;
        protected EffectParameter skidTextureParam;
        EffectParameter frictionTextureParam;

        /// <summary>
        /// Off-screen target sized to the back buffer and created on the first ResetSkids. It uses
        /// DiscardContents, so RenderSkidMarks redraws the last resolved texture into it before
        /// adding new marks.
        /// </summary>
        RenderTarget2D renderTarget;

        Model levelDecModel;
        Texture2D levelDecTexture;

        Texture2D skidmarkTexture;
        /// <summary>
        /// Resolved result of the last pass into renderTarget, either skid marks or visibility
        /// stamps. The track shader samples it as bumpTexture.
        /// </summary>
        Texture2D bumpResultTexture;

        Texture2D sky;

        Texture2D skidTexture;

        Texture2D decorationEditTexture;
        Texture2D trackMapTexture;
        Texture2D truffleHunterIcon;

        SpriteBatch spriteBatch;

        Texture2D trackMarker;

        public Texture2D decompressionTest;

        /// <summary>
        /// World transform shared by the track, walls and decorations; LoadLevel sets it to
        /// identity.
        /// </summary>
        Matrix world;

        #region OilSlick

        /// <summary>
        /// Capacity of oilList. Once 20 oils are stored, AddOil ignores further calls until
        /// ResetSkids sets oilCount back to zero.
        /// </summary>
        const int maxOils = 20;
        Texture2D oilTexture;

        Model oilModel;

        /// <summary>
        /// Translation matrices of placed oil; only slots 0 to oilCount - 1 are valid.
        /// </summary>
        Matrix[] oilList = new Matrix[maxOils];
        int oilCount = 0;

        #endregion

        /// <summary>
        /// Elapsed time summed by Update.
        /// </summary>
        float tickCount = 0.0f;

        /// <summary>
        /// Skids queued since the last RenderSkidMarks. skidListAdd keeps at most 199, and
        /// RenderSkidMarks empties the queue after stamping them.
        /// </summary>
        Skid[] skidList = new Skid[200];
        int skidCount = 0;

        /// <summary>
        /// Replaced by the back-buffer size in LoadContent and ResetSkids.
        /// </summary>
        int renderTargetSizeX = 4096;
        int renderTargetSizeY = 4096;
        /// <summary>
        /// Render-target pixels per world unit, with the world spanning 200 units per axis; a
        /// 1280-wide back buffer gives 6.4.
        /// </summary>
        float rendTargByMapSizeX;
        float rendTargByMapSizeY;

        bool clearDepth = true;

        public Texture2D DefaultShadowTex;
        public Model DefaultShadowModel;
        /// <summary>
        /// Stores only the device. Every asset and the render target come later from LoadContent,
        /// LoadLevel and ResetSkids.
        /// </summary>
        public BackGrounds(GraphicsDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Loads the shared assets plus level "0"'s friction map, track texture and model, caches
        /// the shader parameter handles and sizes the bump texture to the back buffer. It must run
        /// before LoadLevel, which reuses the ContentManager stored here.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            this.content = content;
            frictionTexture = content.Load<Texture2D>("Content\\BackGrounds\\0Friction");
            // One Color per texel, so GetFriction can index x + y * Width without reading back
            // from the GPU.
            frictionData = new Color[frictionTexture.Width * frictionTexture.Height];
            frictionTexture.GetData<Color>(frictionData);

            TrackTexture = content.Load<Texture2D>("Content\\BackGrounds\\0Tex");

            skidmarkTexture = content.Load<Texture2D>("Content\\BackGrounds\\skid");

            oilModel = content.Load<Model>("Content\\Backgrounds\\OilModel");
            oilTexture = content.Load<Texture2D>("Content\\Backgrounds\\OilSplat");

            skidTexture = content.Load<Texture2D>("Content\\BackGrounds\\skidTex");
            levelModel = content.Load<Model>("Content\\BackGrounds\\0");
            wallModel = content.Load<Model>("Content\\BackGrounds\\WallModel");
            wallInnerModel = content.Load<Model>("Content\\BackGrounds\\WallInnerModel");
            trackMarker = content.Load<Texture2D>("Content\\BackGrounds\\TrackMarker");
            truffleHunterIcon = content.Load<Texture2D>("Content\\BackGrounds\\TruffleHunterTrackMarker");

            DefaultShadowTex = content.Load<Texture2D>("Content\\BackGrounds\\DefaultShadowTex");
            DefaultShadowModel = content.Load<Model>("Content\\BackGrounds\\DefaultShadow");

            basicEffect = content.Load<Effect>("content\\shaders\\basiceffect");
            effect = content.Load<Effect>("content\\shaders\\PerPixelToonBump");
            decorationEffect = content.Load<Effect>("content\\shaders\\PerPixel");
            decorationEditTexture = content.Load<Texture2D>("Content\\BackGrounds\\DecorationEditTex");

            worldParam = effect.Parameters["World"];

            diffuseTexParam = effect.Parameters["diffuseTexture"];
            viewProjParam = effect.Parameters["ViewProj"];
            lightPosParam = effect.Parameters["lightPos"];
            MaxHeight = effect.Parameters["MaxHeight"];
            AniVector = effect.Parameters["AniVector"];
            // AniVector starts at 0 and Saturation at 1; Draw later overwrites Saturation each
            // frame from colMan.
            AniVector.SetValue(0);
            Saturation = effect.Parameters["Saturation"];
            Saturation.SetValue(1);
            bumpTextureParam = effect.Parameters["bumpTexture"];
            frictionTextureParam = effect.Parameters["frictionTexture"];
            // The skid texture is bound only once, here, not per frame.
            effect.Parameters["skidTexture"].SetValue(skidTexture);

            // Screen size is passed once, so these values keep the back-buffer size from load
            // time.
            effect.Parameters["screenWidth"].SetValue(device.PresentationParameters.BackBufferWidth);
            effect.Parameters["screenHeight"].SetValue(device.PresentationParameters.BackBufferHeight);

            PresentationParameters pp = device.PresentationParameters;

            int renderTargetWidth = pp.BackBufferWidth;
            int renderTargetHeight = pp.BackBufferHeight;
            renderTargetSizeX = renderTargetWidth;
            renderTargetSizeY = renderTargetHeight;
            // Pixels per world unit, used by RenderVisibility. Dividing by 200f keeps the
            // fraction, e.g. 720 / 200f = 3.6.
            rendTargByMapSizeX = renderTargetSizeX / 200f;
            rendTargByMapSizeY = renderTargetSizeY / 200f;
            SurfaceFormat renderTargetFormat = pp.BackBufferFormat;
            MultiSampleType MultiSampleType = pp.MultiSampleType;
            int MultiSampleQuality = pp.MultiSampleQuality;

            // Starts as an empty texture of back-buffer size, so Draw has a bump texture before
            // the first ResetSkids or RenderSkids.
            bumpResultTexture = new Texture2D(device, renderTargetSizeX, renderTargetSizeY, 1, TextureUsage.None, renderTargetFormat);

            spriteBatch = new SpriteBatch(device);

            // Fills pvb with a unit quad.
            InitVertexBuffers();
        }

        /// <summary>
        /// Loads the named level's maps, track model, decoration, sky, walls and track map, by the
        /// names LoadContent uses for level "0", then places the level at the origin and clears
        /// the skid marks and oil of the last level.
        /// </summary>
        public void LoadLevel(string level)
        {
            // Asset names are the level name plus a suffix, so level "2" loads "2Friction",
            // "2Tex", "2DecModel" and so on.
            frictionTexture = content.Load<Texture2D>("Content\\BackGrounds\\" + level + "Friction");
            frictionData = new Color[frictionTexture.Width * frictionTexture.Height];
            frictionTexture.GetData<Color>(frictionData);

            TrackTexture = content.Load<Texture2D>("Content\\BackGrounds\\" + level + "Tex");
            // This is the only place trackData is filled, so GetColour works only after a level
            // has been loaded.
            trackData = new Color[TrackTexture.Width * TrackTexture.Height];
            TrackTexture.GetData<Color>(trackData);

            levelModel = content.Load<Model>("Content\\BackGrounds\\" + level);
            levelDecModel = content.Load<Model>("Content\\BackGrounds\\" + level + "DecModel");
            levelDecTexture = content.Load<Texture2D>("Content\\BackGrounds\\" + level + "DecTex");
            sky = content.Load<Texture2D>("Content\\BackGrounds\\" + level + "Sky");
            wallTexture = content.Load<Texture2D>("Content\\BackGrounds\\" + level + "WallTex");
            wallInnerTexture = content.Load<Texture2D>("Content\\BackGrounds\\" + level + "WallInnerTex");
            trackMapTexture = content.Load<Texture2D>("Content\\BackGrounds\\" + level + "Map");

            // The track is drawn untransformed; DrawWall and DrawLevelDec use the same matrix.
            world = Matrix.Identity;
            ResetSkids();
        }

        /// <summary>
        /// Creates the off-screen target on first use, clears it and takes the empty result as the
        /// new bump texture, which removes any marks left by earlier RenderSkidMarks or
        /// RenderVisibility calls. It also drops all oil. Skids still queued in skidList are kept
        /// and appear on the next RenderSkids.
        /// </summary>
        public void ResetSkids() 
        {
            //device settings
            if (renderTarget == null)
            {
                PresentationParameters pp = device.PresentationParameters;

                int renderTargetWidth = pp.BackBufferWidth;
                int renderTargetHeight = pp.BackBufferHeight;
                renderTargetSizeX = renderTargetWidth;
                renderTargetSizeY = renderTargetHeight;
                SurfaceFormat renderTargetFormat = pp.BackBufferFormat;
                MultiSampleType MultiSampleType = pp.MultiSampleType;
                int MultiSampleQuality = pp.MultiSampleQuality;

                // Built only once, so a later change of back-buffer size keeps the first size.
                renderTarget = new RenderTarget2D(device, renderTargetSizeX, renderTargetSizeY, 1, renderTargetFormat, MultiSampleType,
                   MultiSampleQuality, RenderTargetUsage.DiscardContents);
            }


            //finish
            device.SetRenderTarget(0, renderTarget);
            // Cleared to zero in every channel, so the track shader sees no marks anywhere.
            device.Clear(new Color(0, 0, 0, 0));
            device.SetRenderTarget(0, null);
            // The target is set back to the back buffer first, then its contents are taken as the
            // new bump texture.
            bumpResultTexture = renderTarget.GetTexture();

            // Only the count is reset; later AddOil calls overwrite the old matrices in oilList.
            oilCount = 0;
        }

        /// <summary>
        /// Switches render target 0 to renderTarget and back, leaving the new result in
        /// bumpResultTexture.
        /// </summary>
        public void RenderSkids()
        {
            RenderSkidMarks();
        }

        /// <summary>
        /// Builds up marks over time. The previous result is drawn unblended as the base, each
        /// queued skid is stamped on top, the queue is emptied and the target is resolved back into
        /// bumpResultTexture.
        /// </summary>
        private void RenderSkidMarks()
        {
            device.SetRenderTarget(0, renderTarget);
            // SpriteBlendMode.None replaces pixels. The first full-size draw therefore copies the
            // old marks as they are, and each stamp overwrites what lies under it instead of
            // blending.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);

            // Point filtering for magnification on the base copy and stamps.
            device.SamplerStates[0].MagFilter = TextureFilter.Point;

            spriteBatch.Draw(bumpResultTexture, new Rectangle(0, 0, renderTarget.Width, renderTarget.Height), Color.White);

            for (int i = 0; i < skidCount; i++)
            {
                Skid skid = skidList[i];
                // World X 0..200 maps to 0..width and Y is flipped. On a 1280 by 720 target, a
                // skid at (100, 50) lands at (640, 540).
                Vector2 point = new Vector2(skid.position.X / 200f * renderTargetSizeX, (1f - skid.position.Y / 200f) * renderTargetSizeY);
                // Each skid is stamped with origin (64, 64), a scale of 0.02 by 0.01 and the
                // skid's own colour.
                spriteBatch.Draw(skidmarkTexture, point, null, skid.colour, 0f, new Vector2(64, 64), new Vector2(0.02f, 0.01f), SpriteEffects.None, 0f);
            }

            spriteBatch.End();
            // Emptying the queue here is what lets skidListAdd accept new skids again.
            skidCount = 0;
            device.SetRenderTarget(0, null);
            bumpResultTexture = renderTarget.GetTexture();
        }

        /// <summary>
        /// Replaces bumpResultTexture with a picture of the collision grid. The target is cleared,
        /// then one white stamp is drawn for each grid cell whose height is above zero, so skid
        /// marks built up before are lost. Later RenderSkidMarks calls draw on top of this result.
        /// </summary>
        public void RenderVisibility()
        {

            device.SetRenderTarget(0, renderTarget);
            device.Clear(new Color(0, 0, 0, 1));
            spriteBatch.Begin(SpriteBlendMode.None);

            CollisionManager grid = ScreenManager.colMan.collisions;

            int i = 0;
            for (int x = 0; x < grid.maxGridX; x++)
            {
                for (int y = 0; y < grid.maxGridY; y++)
                {
                    if (ScreenManager.colMan.collisions.grid[x, y].height > 0)
                    {
                        // Cell (x, y) starts at x * _res world units. X is scaled by pixels per
                        // unit, and Y is flipped as in RenderSkidMarks. With _res 2 on a 1280 by
                        // 720 target, cell (10, 25) lands at (128, 540).
                        Vector2 point = new Vector2(x * grid._res * rendTargByMapSizeX
                        , (1f - y * grid._res / 200f) * renderTargetSizeY);
                        // The scale divides pixels per unit by 128 and multiplies by _res, so each
                        // stamp grows with the cell size.
                        spriteBatch.Draw(skidmarkTexture, point, null, Color.White, 0f,
                            new Vector2(64, 64), new Vector2(rendTargByMapSizeX / 128f * ScreenManager.colMan.collisions._res
                            , rendTargByMapSizeY / 128f * ScreenManager.colMan.collisions._res), SpriteEffects.None, 0f);
                    }
                }
            }

            spriteBatch.End();
            device.SetRenderTarget(0, null);
            bumpResultTexture = renderTarget.GetTexture();
        }

        /// <summary>
        /// Split-screen draw for every in-party human player. The sky goes into each screen
        /// rectangle, then the walls with depth off so they stay behind, then the track per
        /// viewport with depth on. Oil and shadows follow with depth testing off, then decorations
        /// and the sun with depth on. The rects, viewPorts and viewProjs arrays in colMan share one
        /// player index.
        /// </summary>
        public void Draw()
        {
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.DepthBufferWriteEnable = false;
            device.RenderState.DepthBufferEnable = false;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);


            //Draw sky
            for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
            {
                spriteBatch.Draw(sky, ScreenManager.colMan.rects[i],
                    Color.White);
            }

            // With three players, one screen quarter has no view. backgroundTexture is drawn there
            // at ViewCenter, with width and height equal to ViewCenter.
            if (ScreenManager.colMan.players.InPartyHumanPlayers.Length == 3)
            {
                Vector2 centre = ScreenManager.colMan.ViewCenter;
                spriteBatch.Draw(ScreenManager.colMan.backgroundTexture, new Rectangle((int)centre.X, (int)centre.Y, (int)centre.X, (int)centre.Y), Color.White);
            }
            spriteBatch.End();

            //Draw Wall
            DrawWall();

            // Depth writing and testing come back on only after the sky and walls, so the track
            // covers them.
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.DepthBufferEnable = true;


            effect.CurrentTechnique = effect.Techniques[0];
            effect.Begin();
            // Only the first technique and its first pass are used.
            EffectPass pass = effect.CurrentTechnique.Passes[0];
            diffuseTexParam.SetValue(TrackTexture);
            frictionTextureParam.SetValue(frictionTexture);
            bumpTextureParam.SetValue(bumpResultTexture);
            lightPosParam.SetValue(ScreenManager.colMan.worldLightPostion);
            MaxHeight.SetValue(1);
            Saturation.SetValue(ScreenManager.colMan.saturation);

            worldParam.SetValue(this.world);

            foreach (ModelMesh mesh in levelModel.Meshes)
            {
                device.Indices = mesh.IndexBuffer;

                // Setup the vertex declaration, vertex buffer, and effect parameters.
                // just like skinned model rendering, except we call this only once per mesh.
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer,
                                                 part.StreamOffset,
                                                 part.VertexStride);

                    // Each mesh part is drawn once per viewport. The viewport and ViewProj change
                    // between draws, and the pass is begun again for each one.
                    for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
                    {
                        device.Viewport = ScreenManager.colMan.viewPorts[i];
                        viewProjParam.SetValue(ScreenManager.colMan.viewProjs[i]);
                        pass.Begin();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            part.BaseVertex, 0, part.NumVertices,
                            part.StartIndex, part.PrimitiveCount);
                        pass.End();
                    }
                }
            }
            effect.End();

            // Oil and shadows draw with depth testing off, so they appear over the track whatever
            // depth it wrote.
            device.RenderState.DepthBufferEnable = false;



           DrawOil();

           ScreenManager.colMan.players.DrawShadows();
           ScreenManager.colMan.enemies.DrawShadows();
           ScreenManager.colMan.bullets.DrawShadows();
           ScreenManager.colMan.collectibles.DrawShadows();

           device.RenderState.DepthBufferEnable = true;

            // Counter-clockwise faces are culled for the decorations and the sun; this method does
            // not restore the setting.
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            DrawLevelDec();
            ScreenManager.colMan.sun.Draw();

            // Alpha blending, switched on at the start, is turned off again for whatever draws
            // next.
            device.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// Single-view variant that draws with one given view-projection into the current viewport.
        /// It draws only the outer wall model, puts decorationEditTexture on the decorations and
        /// skips the sun; otherwise its order matches Draw().
        /// </summary>
        public void Draw(Matrix viewProj)
        {
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.DepthBufferWriteEnable = false;
            device.RenderState.DepthBufferEnable = false;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            //Draw sky
            spriteBatch.Draw(sky, new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height),
                Color.White);

            spriteBatch.End();

            //Draw Wall
            DrawWall(viewProj);

            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.DepthBufferEnable = true;


            effect.CurrentTechnique = effect.Techniques[0];
            effect.Begin();
            EffectPass pass = effect.CurrentTechnique.Passes[0];
            diffuseTexParam.SetValue(TrackTexture);
            frictionTextureParam.SetValue(frictionTexture);
            bumpTextureParam.SetValue(bumpResultTexture);
            viewProjParam.SetValue(viewProj);
            lightPosParam.SetValue(ScreenManager.colMan.worldLightPostion);
            MaxHeight.SetValue(1);
            Saturation.SetValue(ScreenManager.colMan.saturation);

            worldParam.SetValue(this.world);

            foreach (ModelMesh mesh in levelModel.Meshes)
            {
                device.Indices = mesh.IndexBuffer;

                // Setup the vertex declaration, vertex buffer, and effect parameters.
                // just like skinned model rendering, except we call this only once per mesh.
                pass.Begin();
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer,
                                                 part.StreamOffset,
                                                 part.VertexStride);

                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    
                }
                pass.End();
            }
            effect.End();

            device.RenderState.DepthBufferEnable = false;



            // As in Draw(), oil and shadows are drawn with depth testing off.
            DrawOil(viewProj);

                ScreenManager.colMan.players.DrawShadows(viewProj);
                ScreenManager.colMan.enemies.DrawShadows(viewProj);
                ScreenManager.colMan.bullets.DrawShadows(viewProj);
                ScreenManager.colMan.collectibles.DrawShadows(viewProj);

            device.RenderState.DepthBufferEnable = true;

            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            DrawLevelDec(viewProj);


            device.RenderState.DepthBufferEnable = true;
            device.RenderState.AlphaBlendEnable = false;
        }

        #region DrawOil

        /// <summary>
        /// Draws each stored oil through the players' DrawModel with its translation, returning at
        /// once when none is placed.
        /// </summary>
        void DrawOil()
        {
            if (oilCount < 1)
                return;

            for (int i = 0; i < oilCount; i++)
            {
                ScreenManager.colMan.players.DrawModel(ScreenManager.colMan.device, oilList[i],
                    0, 0.1f, oilTexture, oilModel, null, Color.White.ToVector4(), false, 1f);
            }
        }
        /// <summary>
        /// Same as the method above, but through the DrawModel overload that takes the given
        /// view-projection.
        /// </summary>
        void DrawOil(Matrix viewProj)
        {
            for (int i = 0; i < oilCount; i++)
            {
                ScreenManager.colMan.players.DrawModel(ScreenManager.colMan.device, viewProj, oilList[i],
                    0, 0.1f, oilTexture, oilModel, null, Color.White.ToVector4(), false, 1f);

            }
        }
#endregion

        /// <summary>
        /// Draws the inner walls with wallInnerTexture, then the outer walls with wallTexture, each
        /// part once per viewport. Begin and End wrap each mesh.
        /// </summary>
        void DrawWall()
        {
            basicEffect.CurrentTechnique = basicEffect.Techniques[0];
            basicEffect.Parameters["Saturation"].SetValue(ScreenManager.colMan.saturation);
            basicEffect.Parameters["diffuseTexture"].SetValue(wallInnerTexture);

            foreach (ModelMesh mesh in wallInnerModel.Meshes)
            {
                device.Indices = mesh.IndexBuffer;
                basicEffect.Begin();
               
                EffectPass pass = basicEffect.CurrentTechnique.Passes[0];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                    for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
                    {
                        device.Viewport = ScreenManager.colMan.viewPorts[i];
                        // World comes first because XNA matrices multiply row vectors: world, then
                        // the viewport's view-projection.
                        basicEffect.Parameters["WorldViewProj"].SetValue(this.world * ScreenManager.colMan.viewProjs[i]);
                        pass.Begin();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                        part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                        pass.End();
                    }
                }
                basicEffect.End();

            }
            basicEffect.Parameters["diffuseTexture"].SetValue(wallTexture);
            foreach (ModelMesh mesh in wallModel.Meshes)
            {
                device.Indices = mesh.IndexBuffer;
                basicEffect.Begin();

                EffectPass pass = basicEffect.CurrentTechnique.Passes[0];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                    for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
                    {
                        device.Viewport = ScreenManager.colMan.viewPorts[i];
                        basicEffect.Parameters["WorldViewProj"].SetValue(this.world * ScreenManager.colMan.viewProjs[i]);
                        pass.Begin();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                        part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                        pass.End();
                    }

                }

                basicEffect.End();

            }
        }
        /// <summary>
        /// One-view variant: only the outer wall model is drawn, with WorldViewProj set once before
        /// Begin.
        /// </summary>
        void DrawWall(Matrix viewProj)
        {
            basicEffect.Parameters["WorldViewProj"].SetValue(this.world * viewProj);
            basicEffect.Parameters["diffuseTexture"].SetValue(wallTexture);
            basicEffect.Parameters["Saturation"].SetValue(ScreenManager.colMan.saturation);

            basicEffect.CurrentTechnique = basicEffect.Techniques[0];
            basicEffect.Begin();
            EffectPass pass = basicEffect.CurrentTechnique.Passes[0];

            foreach (ModelMesh mesh in wallModel.Meshes)
            {
                device.Indices = mesh.IndexBuffer;
                pass.Begin();
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                        part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);

                }
                pass.End();
            }
            basicEffect.End();
        }

        /// <summary>
        /// Draws decorations in every viewport with levelDecTexture. Unlike the track, viewports
        /// form the outer loop inside each mesh, so one pass covers all parts for one view.
        /// </summary>
        void DrawLevelDec()
        {

            decorationEffect.Parameters["World"].SetValue(world);
            decorationEffect.Parameters["diffuseTexture"].SetValue(levelDecTexture);
            decorationEffect.Parameters["lightPos"].SetValue(ScreenManager.colMan.worldLightPostion);
            decorationEffect.CurrentTechnique = decorationEffect.Techniques[0];
            decorationEffect.Begin();
            EffectPass pass = decorationEffect.CurrentTechnique.Passes[0];
            
            foreach (ModelMesh mesh in levelDecModel.Meshes)
            {
                device.Indices = mesh.IndexBuffer;
                for (int i = 0; i < ScreenManager.colMan.players.InPartyHumanPlayers.Length; i++)
                {
                    device.Viewport = ScreenManager.colMan.viewPorts[i];
                    decorationEffect.Parameters["ViewProj"].SetValue(ScreenManager.colMan.viewProjs[i]);

                    pass.Begin();
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        device.VertexDeclaration = part.VertexDeclaration;
                        device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);

                    }
                    pass.End();
                }
            }
            decorationEffect.End();
        }
        /// <summary>
        /// Edit view of the decorations, using decorationEditTexture with blending on. Alpha
        /// blending is switched off on exit, so it stays off for the rest of Draw(Matrix).
        /// </summary>
        void DrawLevelDec(Matrix viewProj)
        {
            device.RenderState.AlphaBlendEnable = true;

            decorationEffect.Parameters["World"].SetValue(world);
            decorationEffect.Parameters["ViewProj"].SetValue(viewProj);
            decorationEffect.Parameters["diffuseTexture"].SetValue(decorationEditTexture);
            decorationEffect.Parameters["lightPos"].SetValue(ScreenManager.colMan.worldLightPostion);
            decorationEffect.CurrentTechnique = decorationEffect.Techniques[0];
            decorationEffect.Begin();
            EffectPass pass = decorationEffect.CurrentTechnique.Passes[0];

            foreach (ModelMesh mesh in levelDecModel.Meshes)
            {
                device.Indices = mesh.IndexBuffer;

                pass.Begin();
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                        part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                }
                pass.End();
            }
            decorationEffect.End();
            device.RenderState.AlphaBlendEnable = false;
        }
        /// <summary>
        /// Draws the track map and its markers onto the caller's sprite batch, which must already
        /// have Begin called.
        /// </summary>
        public void DrawMap(SpriteBatch sBatch)
        {
            // The default centres the map on ViewCenter. Player counts 1, 2 and 3 override it, so
            // any other count, such as four, keeps the centred map.
            Vector2 trackMapTextureDrawPos = ScreenManager.colMan.ViewCenter - new Vector2(trackMapTexture.Width / 2, trackMapTexture.Height / 2);

            if (ScreenManager.colMan.players.InPartyHumanPlayers.Length == 1)
            {
                // One player: bottom-left corner of the title-safe area.
                trackMapTextureDrawPos = new Vector2(ScreenManager.colMan.device.Viewport.TitleSafeArea.Left,
                    ScreenManager.colMan.device.Viewport.TitleSafeArea.Bottom - trackMapTexture.Height);
            }
            else if (ScreenManager.colMan.players.InPartyHumanPlayers.Length == 2)
            {
                // Two players: inset from the left and bottom of the viewport by
                // CollectionManager's safe margins.
                trackMapTextureDrawPos.X = CollectionManager.safeX;
                trackMapTextureDrawPos.Y = ScreenManager.colMan.device.Viewport.Height - trackMapTexture.Height - CollectionManager.safeY;
            }
            else if (ScreenManager.colMan.players.InPartyHumanPlayers.Length == 3)
            {
                // Three players: the centred position moves by half of ViewCenter on each axis,
                // towards the bottom-right quarter that Draw fills with backgroundTexture.
                trackMapTextureDrawPos = trackMapTextureDrawPos + new Vector2(ScreenManager.colMan.ViewCenter.X / 2,
                    ScreenManager.colMan.ViewCenter.Y / 2);
            }
            //draw map
            sBatch.Draw(trackMapTexture, trackMapTextureDrawPos, Color.White);

            //draw truffle hunters
            foreach (EnemyObject e in ScreenManager.colMan.enemies.ActiveTruffleHunters)
            {
                // World position maps onto the map as in the skid target: X over 200, Y flipped,
                // and shifted 8 pixels. On a 256-pixel map, an enemy at (100, 150) sits at (120,
                // 56) from the map corner.
                sBatch.Draw(truffleHunterIcon, trackMapTextureDrawPos + new Vector2(e.position.X / 200f * trackMapTexture.Width - 8f
                   , (1f - e.position.Y / 200f) * trackMapTexture.Height - 8f), Color.White);
            }

            //draw player markers
            foreach(PlayerObject player in ScreenManager.colMan.players.InGamePlayers)
            {
                // Same mapping with a 4-pixel shift, tinted by the player's colour; the same
                // example gives (124, 60).
                sBatch.Draw(trackMarker, trackMapTextureDrawPos + new Vector2(player.position.X / 200f * trackMapTexture.Width - 4f
                 , (1f - player.position.Y / 200f) * trackMapTexture.Height - 4f), player.Colour);
            }
        }

        /// <summary>
        /// Places oil. The point is clamped into 2..198, and the red channel of a 16 by 16 texel
        /// block around it in frictionData is lowered, so GetFriction returns about 0.25 there
        /// where green is set. A translation is stored for drawing, and calls past 20 oils do
        /// nothing.
        /// </summary>
        public void AddOil(Vector3 pos)
        {
            if (oilCount >= maxOils)
                return;

            //outer boundwall so that hole can be made in texture without messing up track
            if (pos.X < 2)
            {
                pos.X = 2;
            }
            else if (pos.X > 198)
            {
                pos.X = 198;
            }
            if (pos.Y < 2)
            {
                pos.Y = 2;
            }
            else if (pos.Y > 198)
            {
                pos.Y = 198;
            }

            // add hole to texture
            int x = (int)(pos.X / 200 * frictionTexture.Width);
            // Y is flipped against the texture width; on a 1024 by 1024 map, Y 50 gives row 1024 -
            // 256 = 768.
            int y = frictionTexture.Width - (int)(pos.Y / 200 * frictionTexture.Height);

            // Clamps both coordinates into the texture before the block is written 8 texels either
            // side of them.
            NormaliseTextureCoord(ref x);
            NormaliseTextureCoord(ref y);

            // The block covers x - 8 to x + 7 and y - 8 to y + 7. On a 1024-wide map the 2-unit
            // border keeps these indices in the array: X 2 gives x 10 and columns 2 to 17.
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    // Only red changes, so track membership (green) and AI item zones (blue) stay
                    // as they were.
                    frictionData[x + (j - 8) + ((y + (i - 8)) * frictionTexture.Width)].R = (byte)64;
                }
            }

            //store oil
            oilList[oilCount] = Matrix.CreateTranslation(pos);

            oilCount++;

        }

        /// <summary>
        /// Queues a skid mark and, on low-friction ground, sometimes spawns dirt. Skids off the
        /// ground plane (Z not zero) and slow ones are dropped.
        /// </summary>
        public void AddSkid(Skid skid)
        {
            if (skid.position.Z != 0)
                return;

            // Squared distance moved divided by frame time. Moving 0.1 units in 0.016 s gives 0.01
            // / 0.016 = 0.625, above the 0.025 cutoff. A deltaTime of zero gives infinity or NaN,
            // and neither is below 0.025, so the skid is kept.
            float lenVel = (skid.oldPosition - skid.position).LengthSquared() / skid.deltaTime;

            if (lenVel < 0.025f)
                return;

            Random rand = ScreenManager.colMan.rand;
            //for skid
            skidListAdd(skid);

            // A skid with a known, different previous position also gets four filler marks, at a
            // quarter, a half, three quarters and all the way back to oldPosition, filling the gap
            // between frames. The fillers carry a zero oldPosition.
            if (skid.oldPosition != Vector3.Zero && skid.position != skid.oldPosition)
            {
                Vector2 point;//for dirt
                Vector2 newPoint = new Vector2(skid.position.X, skid.position.Y);//for dirt

                for (int i = 1; i < 5; i++)
                {
                    skidListAdd(new Skid(Vector3.Lerp(skid.position, skid.oldPosition, i / 4f), Vector3.Zero, skid.colour, skid.deltaTime));
                }
            }
            //test for dirt
            if (GetFriction(new Vector2(skid.position.X, skid.position.Y)) < 0.7f && rand.Next(maxOils) > 5)
            {
                // Dirt needs friction under 0.7 and rand.Next(maxOils) above 5, which is 14 of the
                // 20 outcomes. Off-track points read 0.71 from GetFriction, so they never spawn
                // dirt. Each offset is 0.2 - n / 500 for n in 0..99, between 0.002 and 0.2 units.
                ScreenManager.colMan.particles.NewDirt(
                    new Vector3(skid.position.X + ((0.2f - rand.Next(100) / 500f)),
                    skid.position.Y + (0.2f - rand.Next(100) / 500f), 00), Vector3.Zero);
            }
        }

        /// <summary>
        /// Copies the colour and both positions into the next preallocated slot. With 199 already
        /// queued the skid is dropped until RenderSkidMarks empties the list.
        /// </summary>
        private void skidListAdd(Skid skid)
        {
            if (skidCount < 199)
            {
                skidList[skidCount].colour = skid.colour;
                skidList[skidCount].oldPosition = skid.oldPosition;
                skidList[skidCount].position = skid.position;

                skidCount++;
            }
        }

        public void Update(float deltaTime)
        {
            // Adds the frame's elapsed time to tickCount.
            tickCount += deltaTime;
        }

        /// <summary>
        /// Builds a six-vertex, two-triangle unit quad centred on the origin in the XY plane at
        /// height 0, all white. V is flipped, so the minY edge samples texture row 1.
        /// </summary>
        public void InitVertexBuffers()
        {
            decl = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[6];

            float halfSize = 0.5f;
            float minX = -halfSize;
            float maxX = halfSize;
            float minY = -halfSize;
            float maxY = halfSize;
            float height = 0;


            vertices[0].Position = new Vector3(minX, minY, height);
            vertices[1].Position = new Vector3(minX, maxY, height);
            vertices[2].Position = new Vector3(maxX, maxY, height);

            vertices[3].Position = new Vector3(minX, minY, height);
            vertices[4].Position = new Vector3(maxX, maxY, height);
            vertices[5].Position = new Vector3(maxX, minY, height);

            vertices[0].Color = Color.White;
            vertices[1].Color = Color.White;
            vertices[2].Color = Color.White;
            vertices[3].Color = Color.White;
            vertices[4].Color = Color.White;
            vertices[5].Color = Color.White;

            vertices[0].TextureCoordinate = new Vector2(0, 1);
            vertices[1].TextureCoordinate = new Vector2(0, 0);
            vertices[2].TextureCoordinate = new Vector2(1, 0);
            vertices[3].TextureCoordinate = new Vector2(0, 1);
            vertices[4].TextureCoordinate = new Vector2(1, 0);
            vertices[5].TextureCoordinate = new Vector2(1, 1);

            pvb = new VertexBuffer(device, typeof(VertexPositionColorTexture), 6, BufferUsage.None);
            pvb.SetData(vertices);
        }

        /// <summary>
        /// Friction under a world point: the red channel as 0..1 where green is above zero,
        /// otherwise 0.71. A red byte of 64, as written by AddOil, reads as about 0.25.
        /// </summary>
        public float GetFriction(Vector2 pos)
        {
            int x = (int)(pos.X / 200 * frictionTexture.Width);
            // Same flipped mapping as AddOil; clamping makes points off the map read the nearest
            // edge texel.
            int y = frictionTexture.Width - (int)(pos.Y / 200 * frictionTexture.Height);

            NormaliseTextureCoord(ref x);
            NormaliseTextureCoord(ref y);

            Color col = frictionData[x + y * frictionTexture.Width];
            Vector4 col4 = col.ToVector4();


            if (col4.Y > 0)
                return col4.X;
            else
                return 0.71f;
        }
        
        /// <summary>
        /// Track colour under a world point, read from trackData with the same flipped mapping and
        /// NormaliseTextureCoord clamping; it needs LoadLevel first.
        /// </summary>
        public Color GetColour(Vector2 pos)
        {
            int x = (int)(pos.X / 200 * TrackTexture.Width);
            int y = TrackTexture.Width - (int)(pos.Y / 200 * TrackTexture.Height);

            NormaliseTextureCoord(ref x);
            NormaliseTextureCoord(ref y);

            return trackData[x + y * TrackTexture.Width];
        }

        /// <summary>
        /// Raw blue byte of the friction map under the point, cast to PlayerItemType. C# allows the
        /// cast for any byte, even one with no named member.
        /// </summary>
        public PlayerItemType GetAIItemZone(Vector2 pos)
        {
            int x = (int)(pos.X / 200 * frictionTexture.Width);
            int y = frictionTexture.Width - (int)(pos.Y / 200 * frictionTexture.Height);

            NormaliseTextureCoord(ref x);
            NormaliseTextureCoord(ref y);

            Color col = frictionData[x + y * frictionTexture.Width];
            return (PlayerItemType)col.B;
        }

        /// <summary>
        /// True only when the point lies inside the friction map and its green channel is above
        /// zero. Points off the map give false instead of reading the edge texel.
        /// </summary>
        public bool GetHeight(Vector3 pos)
        {
            int x = (int)(pos.X / 200 * frictionTexture.Width);
            int y = frictionTexture.Width - (int)(pos.Y / 200 * frictionTexture.Height);

            if (!NormaliseTextureCoord(ref x) || !NormaliseTextureCoord(ref y))
            {
                return false;
            }

            Color col = frictionData[x + y * frictionTexture.Width]; 
            
            return col.ToVector3().Y > 0;
        }
        //if out of bounds then value returned will be closest to i.e. 1024
        public bool NormaliseTextureCoord(ref int coord)
        {
            // Clamps coord into 0..frictionTexture.Width - 1 and reports whether it was already in
            // range; both axes, and the track texture lookups, use this width. With width 1024,
            // 1030 becomes 1023 and -3 becomes 0, both returning false.
            bool success = true;

            if (coord >= frictionTexture.Width)
            {
                success = false;
                coord = frictionTexture.Width - 1;
            }
            else if (coord < 0)
            {
                    success = false;
                    coord = 0;
            }
            return success;
        }
    }
}
