/*
 * Splits the screen into four quarters, binds each to one of the first four player objects and
 * gamepad indices, and draws the player select and results display for them. LoadContent must run
 * before any drawing, because it stores the device, builds the slots, loads the textures and
 * builds the camera matrices. Update moves a display clock and per-slot clocks, which drive the
 * spin and grow-in animation. DrawPlayerPositions draws in four passes: backgrounds and prompts,
 * shader-masked head splashes, optional 3D cars in each quarter, then scores. Much of its data and
 * shared lighting state lives on ScreenManager.colMan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;

namespace DrasaZo
{
    partial class PlayerDisplay
    {
        Texture2D backgroundTexture;
        Texture2D plugTexture;
        Texture2D pressTexture;
        GraphicsDevice graphicsDevice;
        /// <summary>
        /// viewProj, view and proj are filled by SetupCamera. Heads are drawn with view and proj
        /// passed separately, while car bodies and wheels take the combined viewProj.
        /// </summary>
        Matrix viewProj = new Matrix();
        Matrix view = new Matrix();
        Matrix proj = new Matrix();
        /// <summary>
        /// Replaced from the car's headPos on every car draw, so this starting value is never used
        /// for drawing.
        /// </summary>
        Matrix headTranslation = Matrix.CreateTranslation(new Vector3(0f, 0f, 0.35f));
        Matrix baseRotation = new Matrix();
        public PlayerPosition[] positions = new PlayerPosition[4];
        /// <summary>
        /// Total time accumulated from Update's deltaTime; it is the Z rotation angle in radians
        /// for every car, so all cars spin together.
        /// </summary>
        float tickCount = 0f;

        public int ActiveFighterCount
        {
            get
            {
                // Counts slots whose player is in the game and human-controlled, whether or not a
                // pad is plugged in.
                int humanCount = 0;
                foreach (PlayerPosition position in positions)
                    if (position.player.inGame && position.player.controlType.IsHuman)
                        humanCount ++;
                return humanCount;
            }
        }

        public int ReadyFighterCount
        {
            get
            {
                int readyCount = 0;
                foreach (PlayerPosition position in positions)
                    if (position.player.inGame && position.player.controlType.IsHuman && position.player.state == GameState.Ready)
                        readyCount++;
                return readyCount;
            }
        }

        public PlayerDisplay()
        {
            positions = new PlayerPosition[4];
        }

        public void LoadContent(ContentManager content, GraphicsDevice graphics)
        {
            graphicsDevice = graphics;
            // Slots must exist before the textures and camera are used, since every draw pass
            // walks positions.
            initPositions(graphics.Viewport);

            backgroundTexture = content.Load<Texture2D>("Content/PlayerSelect/Background");
            plugTexture = content.Load<Texture2D>("Content/PlayerSelect/Plug");
            pressTexture = content.Load<Texture2D>("Content/PlayerSelect/Press");

            // SetupCamera reads the aspect ratio from colMan.device rather than the graphics
            // argument, so that device must already be set.
            SetupCamera();
        }

        public void Update(float deltaTime)
        {
            tickCount += deltaTime;
            for (int i = 0; i < 4; i++)
            {
                PlayerPosition p = positions[i];
                // Per-slot clock read when the car is drawn: below 0.5 it sets the car's scale,
                // giving the grow-in.
                p.tickCount += deltaTime;
            }
            ScreenManager.colMan.worldLightPostion = new Vector4( 2f, -10f, 15f, 1f);
            // A sine of the display clock scaled to the range -0.1 to 0.1, repeating about every
            // 1.26 time units (2π/5).
            ScreenManager.colMan.aniVector = (float)Math.Sin(tickCount * 5f) * (float)0.1;
        }

        private void initPositions(Viewport v)
        {
            // Integer halves; on a 1280x720 viewport each quarter is 640x360 and slot 3 starts at
            // (640, 360).
            int halfW = v.Width / 2;
            int halfH = v.Height / 2;
            for (int i = 0; i < 4; i++)
                positions[i] = new PlayerPosition();
            // The title-safe rectangle is the viewport inset by safeX and safeY on each side;
            // intersecting it with a quarter keeps only the part of that quarter inside it.
            Rectangle rSafe = new Rectangle(CollectionManager.safeX, CollectionManager.safeY, 
                v.Width - CollectionManager.safeX * 2, v.Height - CollectionManager.safeY * 2);

            positions[0].viewPort = new Rectangle(0, 0, halfW, halfH);
            positions[0].safeArea = Rectangle.Intersect(rSafe, positions[0].viewPort);
            // Assumes players.objects 0 to 3 are PlayerObjects, since every following line
            // dereferences player.
            positions[0].player = ScreenManager.colMan.players.objects[0] as PlayerObject;
            positions[0].player.inputIndex = PlayerIndex.One;
            positions[1].viewPort = new Rectangle(halfW, 0, halfW, halfH);
            positions[1].safeArea = Rectangle.Intersect(rSafe, positions[1].viewPort);
            positions[1].player = ScreenManager.colMan.players.objects[1] as PlayerObject;
            positions[1].player.inputIndex = PlayerIndex.Two;

            positions[2].viewPort = new Rectangle(0, halfH, halfW, halfH);
            positions[2].safeArea = Rectangle.Intersect(rSafe, positions[2].viewPort);
            positions[2].player = ScreenManager.colMan.players.objects[2] as PlayerObject;
            positions[2].player.inputIndex = PlayerIndex.Three;

            positions[3].viewPort = new Rectangle(halfW, halfH, halfW, halfH);
            positions[3].safeArea = Rectangle.Intersect(rSafe, positions[3].viewPort);
            positions[3].player = ScreenManager.colMan.players.objects[3] as PlayerObject;
            positions[3].player.inputIndex = PlayerIndex.Four;

            // The player collection is marked full here, whether or not the pads are connected.
            ScreenManager.colMan.players.count = PlayerCollection.MaxPlayers;

            positions[0].player.controlType = ControlType.XBox;
            positions[0].pluggedIn = false;
            positions[1].player.controlType = ControlType.XBox;
            positions[1].pluggedIn = false;
            positions[2].player.controlType = ControlType.XBox;
            positions[2].pluggedIn = false;
            positions[3].player.controlType = ControlType.XBox;
            positions[3].pluggedIn = false;

            // Runs after inputIndex is set on every slot, because it polls each pad by that index;
            // it overwrites the pluggedIn values set above.
            GetXboxStates();
            foreach (PlayerPosition pos in positions)
                pos.oldGamePadState = new PlayerInput();
        }

        public void GetXboxStates()
        {
            // Only refreshes pluggedIn, so callers can re-run it to pick up pads connected or
            // removed later.
            positions[0].pluggedIn = GamePad.GetState(positions[0].player.inputIndex).IsConnected;
            positions[1].pluggedIn = GamePad.GetState(positions[1].player.inputIndex).IsConnected;
            positions[2].pluggedIn = GamePad.GetState(positions[2].player.inputIndex).IsConnected;
            positions[3].pluggedIn = GamePad.GetState(positions[3].player.inputIndex).IsConnected;
        }

        public void DrawPlayerPositions(SpriteBatch spriteBatch, Color col, bool drawCar)
        {
            ScreenManager.colMan.worldLightPostion = new Vector4(150, -50, 100, 1f);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            Viewport backupViewport = graphicsDevice.Viewport;
            foreach (PlayerPosition p in positions)
            {
                if (p.player.inGame)
                {
                    // Slots whose player has joined get a gray-tinted background that keeps the
                    // fade alpha from col.
                    Color c =  Color.Gray;
                    c.A = col.A;
                    spriteBatch.Draw(backgroundTexture, p.viewPort, c);
                }
                else
                {
                    spriteBatch.Draw(backgroundTexture, p.viewPort, col);
                }

                if (ScreenManager.colMan.options.State == GameState.PlayerSelect)
                {
                    if (p.pluggedIn)
                    {
                        // A pad that is plugged in but has no human player in the game yet gets
                        // the centered press prompt.
                        if (!p.player.inGame || !p.player.controlType.IsHuman)
                            DrawViewportCenter(spriteBatch, pressTexture, p.viewPort, col);
                    }
                    else
                    {
                        DrawViewportCenter(spriteBatch, plugTexture, p.viewPort, col);
                    }
                }
            }
            spriteBatch.End();

            Effect effect = ScreenManager.colMan.MaskedSpriteShader;
            Viewport vp = ScreenManager.colMan.device.Viewport;
            Vector2 viewportSize = new Vector2(vp.Width, vp.Height);
           
            effect.Parameters["ViewportSize"].SetValue(viewportSize);

            // Immediate sort mode sends each sprite as it is drawn, so the masked shader begun
            // below applies to these draws.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            foreach (PlayerPosition p in positions)
            {
                if (ScreenManager.colMan.options.State == GameState.PlayerSelect)
                {
                    if (p.pluggedIn)
                    {
                        if (p.player.inGame && p.player.controlType.IsHuman)
                        {
                            Texture2D tex = ScreenManager.colMan.players.splashTexs[p.player.headIndex];
                            // The splash is scaled to the full quarter height with its aspect
                            // ratio kept: a 512x256 texture in a 360-high quarter becomes 720
                            // wide, anchored at the quarter's top-left.
                            spriteBatch.Draw(tex, 
                                new Rectangle(p.viewPort.X, p.viewPort.Y, 
                                    (int)(((float)p.viewPort.Height / tex.Height) * tex.Width), p.viewPort.Height), 
                                    new Color(p.player.Colour, col.A));
                        }
                    }
                } 
            }
            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            if (drawCar)
            {
                ScreenManager.colMan.worldLightPostion = new Vector4(15, 10, 10, 1f);
                GameplayScreen.SetDeviceRenderState(graphicsDevice);
                // Only the depth buffer is cleared, so the 2D passes already drawn stay visible
                // under the cars.
                graphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 1);
                foreach (PlayerPosition p in positions)
                {
                    if (p.player.inGame && p.player.controlType.IsHuman)
                    {
                        // Alpha 255 gives a scale just under 1; during the first half unit of the
                        // slot's clock the scale instead grows as tickCount * 2, so 0.25 gives
                        // 0.5.
                        float carScale = col.A / 256f;
                        if (p.tickCount < 0.5f)
                            carScale = p.tickCount * 2f;
                        int carTechnique = 0;
                        // Technique 3 is used when the player is in PostRace with lapPosition 0,
                        // or in Complete with LastRacePosition 0; every other case uses technique
                        // 0.
                        if (p.player.state == GameState.PostRace && p.player.lapPosition == 0)
                            carTechnique = 3;
                        else
                        {
                            if (p.player.state == GameState.Complete && p.player.stats.LastRacePosition == 0)
                                carTechnique = 3;
                        }
                        // The wheels get scale and spin but not the body-height lift that
                        // baseRotation adds.
                        Matrix scale = Matrix.CreateScale(carScale);
                        scale *= Matrix.CreateRotationZ(tickCount);
                        // With XNA's row-vector matrices this scales first, then lifts the body by
                        // its height, then spins it about Z.
                        baseRotation = Matrix.CreateScale(carScale);
                        baseRotation *= Matrix.CreateTranslation(
                            new Vector3(0f, 0f, CarDetails.List[p.player.carIndex].bodyHeight));
                        baseRotation *= Matrix.CreateRotationZ(tickCount);
                        p.player.wheels.UpdateRotations(0, 0f, 0f);
                        p.player.wheels.UpdateParentMatrix(scale);


                        Viewport oldViewPort = graphicsDevice.Viewport;
                        Viewport slotViewport = graphicsDevice.Viewport;
                        slotViewport.X = p.viewPort.X;
                        slotViewport.Y = p.viewPort.Y;
                        slotViewport.Width = p.viewPort.Width;
                        slotViewport.Height = p.viewPort.Height;
                        // Each car renders into its own quarter; a quarter has the same aspect
                        // ratio as the full viewport, so the projection from SetupCamera still
                        // fits.
                        graphicsDevice.Viewport = slotViewport;

                        headTranslation = Matrix.CreateTranslation(CarDetails.List[p.player.carIndex].headPos);

                        // headPos is applied before baseRotation, so the head offset is in
                        // unscaled car space and is scaled and spun with the body.
                        ScreenManager.colMan.players.DrawPlayerHead(p.player,
                            headTranslation * baseRotation,
                            view, proj);

                        ScreenManager.colMan.players.DrawModel(graphicsDevice, viewProj,
                            baseRotation, carTechnique, p.player.carIndex, p.player.maskColour, false, 1.0f);

                        ScreenManager.colMan.wheels.Draw(graphicsDevice, viewProj, p.player.wheels);
                        // Restored per car so the next slot and the final sprite pass start from
                        // the full viewport.
                        graphicsDevice.Viewport = oldViewPort;

                    }
                }
            }
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            foreach (PlayerPosition p in positions)
            {
                if (p.pluggedIn)
                {
                    if (p.player.inGame && p.player.controlType.IsHuman)
                    {
                        ScreenManager.colMan.scores.DrawScores(p.player.pNumber, spriteBatch, p.safeArea, p.viewPort, col);
                        // The control marker only appears when more than one in-party human is
                        // present, placed at the bottom-left corner of the slot's safe area.
                        if (ScreenManager.colMan.players.InPartyHumanPlayers.Length > 1 &&
                            ScreenManager.colMan.options.PlayerWithControl == p.player)
                        {
                            spriteBatch.Draw(ScreenManager.colMan.resultsTable.hasControlTexture,
                                new Vector2(p.safeArea.Left, p.safeArea.Bottom - ScreenManager.colMan.resultsTable.hasControlTexture.Height),
                                col);
                        }
                    }
                }
            }
            spriteBatch.End();
        }

        public void DrawViewportCenter(SpriteBatch spriteBatch, Texture2D tex, Rectangle viewPort, Color col)
        {
            int xC = viewPort.X + (viewPort.Width / 2);
            int yC = viewPort.Y + (viewPort.Height / 2);
            // Draws at the texture's own size: a 200x100 texture in a 640x360 quarter at (640, 0)
            // lands at (860, 130).
            Vector2 pos = new Vector2(xC - (tex.Width / 2), yC - (tex.Height / 2));
            spriteBatch.Draw(tex, pos, col);
        }

        private void SetupCamera()
        {
            float aspectRatio = (float)ScreenManager.colMan.device.Viewport.Width / (float)ScreenManager.colMan.device.Viewport.Height;
            float fieldOfView = MathHelper.PiOver4;
            float nearClipPlane = 1;
            float farClipPlane = 100;

            // The camera sits 3 units behind and 1.5 above the origin, looks slightly above it,
            // and treats Z as up, matching the Z-axis car spin.
            view = Matrix.CreateLookAt(new Vector3(0.0f, -3.0f, 1.5f),
                new Vector3(0f, 0f, 0.25f),
                new Vector3(0, 0, 1f));

            proj = Matrix.CreatePerspectiveFieldOfView(
                fieldOfView, aspectRatio, nearClipPlane, farClipPlane);
            viewProj = view * proj;
        }

    }
}
