/*
 * Draws the animated backdrop behind other screens: a fading background image, two scrolling tiled
 * layers, a pool of particles and a title logo that slides in and out. Each Update reads the
 * topmost screen from the ScreenManager. Its BackMode picks which tiled layer fades in and which
 * particle kind is spawned, and its ShowsLogo flag moves the logo. Particles keep their old kind
 * until they leave the screen and NewParticle respawns them for the current mode, so a mode change
 * spreads in gradually. Draw renders everything inside one SpriteBatch block.
 */
#region Using Statements
using System;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Kinds of backdrop a screen can ask for; the same values mark each particle's kind.
    /// </summary>
    public enum BackgroundMode
    {
        None,
        Streak,
        Checker,
        Stars,
        Galdalors,
    }

    /// <summary>
    /// Mutable struct held in an array; Update and NewParticle change elements in place through the
    /// array index or a ref, since changes to a copy would be lost.
    /// </summary>
    public struct ScreenParticle
    {
        public Vector2 Pos;
        public bool IsActive;
        public BackgroundMode Type;
        public Vector2 Vel;
        public float Rot;
        public float RotVel;
        /// <summary>
        /// New particles start active, at rest and unrotated.
        /// </summary>
        public ScreenParticle(Vector2 pos, BackgroundMode type)
        {
            Pos = pos;
            IsActive = true;
            Type = type;
            Vel = Vector2.Zero;
            Rot = 0;
            RotVel = 0;
        }
    }

    class BackgroundScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Size of the fixed particle pool; particles are recycled, never added or removed.
        /// </summary>
        const int streakCount = 200;

        ScreenParticle[] Particles = new ScreenParticle[streakCount];
        Random rand;

        ContentManager content;
        Texture2D backgroundTexture;
        Texture2D streakTexture;
        Texture2D checkerTexture;
        Texture2D starTexture;
        Texture2D galdalorTexture;
        Texture2D titleTexture;
        /// <summary>
        /// Top edge of the logo in pixels. It starts hidden at -300 and Update keeps it between
        /// -300 and 50.
        /// </summary>
        float logoY = -300;
        float offX = 0;
        float offY = 0;
        /// <summary>
        /// Scroll offsets in pixels that count down and wrap back to the texture width.
        /// </summary>
        int checkerIndex = 0;
        int galdalorIndex = 0;
        /// <summary>
        /// Both tints start fully transparent; Update raises or lowers their alpha to fade the
        /// tiled layers.
        /// </summary>
        Color checkerColor = new Color(new Vector4(1, 1, 1, 0));
        Color galdalorColor = new Color(new Vector4(1, 1, 1, 0));

        BackgroundMode mode = BackgroundMode.Galdalors;

        #endregion

        #region Initialization


        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            rand = new Random();
            for (int i = 0; i < streakCount; i++)
            {
                // Starting streaks sit left of the screen at x from -1299 to 0 and y from 0 to
                // 999, so they enter at staggered times.
                Particles[i] = new ScreenParticle(new Vector2(-rand.Next(1300), rand.Next(1000)), BackgroundMode.Streak);
            }
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MainMenuScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // The manager is created once and reused on later loads.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services);

                backgroundTexture = content.Load<Texture2D>(@"Content\Img\background");
                titleTexture = content.Load<Texture2D>(@"Content\Img\Title");
                streakTexture = content.Load<Texture2D>(@"Content\Img\Streak");
                starTexture = content.Load<Texture2D>(@"Content\Img\Star");
                checkerTexture = content.Load<Texture2D>(@"Content\Img\Checker");
                galdalorTexture = content.Load<Texture2D>(@"Content\Img\Galdalor");
            }
        }

        /// <summary>
        /// Frees graphics content for this screen.
        /// </summary>
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
                content.Unload();
        }
        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the base transition logic from treating
            // this screen as covered, so the backdrop stays up under other screens.
            base.Update(gameTime, otherScreenHasFocus, false);

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            GameScreen[] screens = ScreenManager.GetScreens();
            GameScreen topScreen = screens.Last();
            if (!topScreen.ShowsLogo)
            {
                // The logo moves 500 pixels per second toward -300 (hidden) or 50 (shown). For
                // example, the full 350-pixel slide takes 0.7 seconds, about 42 frames at 60 fps.
                logoY -= dt * 500;
                if (logoY < -300)
                {
                    logoY = -300;
                }
            }
            else
            {
                logoY += dt * 500;
                if (logoY > 50)
                {
                    logoY = 50;
                }
            }

            mode = topScreen.BackMode;

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;

            if (mode == BackgroundMode.Checker)
            {
                // Alpha and scroll steps are fixed per Update call, not scaled by dt. Checker
                // alpha climbs by 1 up to 64 while the layer scrolls one pixel per call.
                checkerColor.A++;
                if (checkerColor.A > 64)
                {
                    checkerColor.A = 64;
                }

                checkerIndex -= 1;
                if (checkerIndex <= 0)
                {
                    checkerIndex = checkerTexture.Width;
                }
            }
            else if (mode == BackgroundMode.Galdalors)
            {
                // Color.A is a byte, so subtracting wraps below zero: for example, 2 minus 3 gives
                // 255. A value above the 64 cap can only come from that wrap, so it is reset to 0,
                // ending the fade-out.
                checkerColor.A -= 3;
                if (checkerColor.A > 64)
                {
                    checkerColor.A = 0;
                }

                galdalorColor.A += 1;
                if (galdalorColor.A > 16)
                {
                    galdalorColor.A = 16;
                }

                // The galdalor layer scrolls two pixels per call and fades in to alpha 16.
                galdalorIndex -= 2;
                if (galdalorIndex <= 0)
                {
                    galdalorIndex = galdalorTexture.Width;
                }
            }
            else
            {
                // Other modes fade both layers out by one step per call, with the same wrap check
                // against each layer's cap.
                checkerColor.A -= 1;
                if (checkerColor.A > 64)
                {
                    checkerColor.A = 0;
                }

                galdalorColor.A -= 1;
                if (galdalorColor.A > 16)
                {
                    galdalorColor.A = 0;
                }
            }

            // Particle movement is skipped for any frame longer than half a second, so a long
            // stall does not throw particles far across the screen.
            if (dt < .5f)
            {
                for (int i = 0; i < streakCount; i++)
                {
                    switch(Particles[i].Type)
                    {
                        case BackgroundMode.Streak :
                            // Streaks travel five viewport widths per second, for example 4000
                            // px/s on an 800-pixel viewport, and respawn once past the right edge.
                            Particles[i].Pos.X += (float)gameTime.ElapsedGameTime.TotalSeconds * 5f * vp.Width;
                            if (Particles[i].Pos.X > vp.Width)
                                NewParticle(ref Particles[i]);
                            break;
                        case BackgroundMode.Checker :
                            // unused
                            break;
                        case BackgroundMode.Stars :
                            Particles[i].Pos.X += Particles[i].Vel.X * dt;
                            // Stars drift sideways by Vel.X and fall at Vel.Y * 150 + 200 px/s.
                            // With Vel.Y in [0.1, 1.1) that is 215 to 365 px/s, and they respawn
                            // after passing the bottom edge.
                            Particles[i].Pos.Y += ((Particles[i].Vel.Y * 150) + 200) * dt;
                            Particles[i].Rot += Particles[i].RotVel * dt;
                            if (Particles[i].Pos.Y > vp.Height)
                                NewParticle(ref Particles[i]);      
                            break;
                        case BackgroundMode.Galdalors:
                            // unused
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Respawns p for the current mode, not for its own Type. Checker and Galdalors only move
        /// and deactivate it without changing Type, so it keeps moving by its old rule, undrawn,
        /// until a Streak or Stars respawn reactivates it. None matches no case and leaves p
        /// unchanged.
        /// </summary>
        void NewParticle(ref ScreenParticle p)
        {
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            switch (mode)
            {
                case BackgroundMode.Streak :
                    p.Pos.X = -rand.Next(300);
                    p.Pos.Y = rand.Next(vp.Height);
                    p.IsActive = true;
                    p.Type = mode;
                    break;
                case BackgroundMode.Checker :
                    p.Pos.X = -rand.Next(300);
                    p.Pos.Y = rand.Next(vp.Height);
                    p.IsActive = false;
                    break;
                case BackgroundMode.Stars :
                    // Stars spawn above the screen: x from one star width left of the screen to
                    // just inside the right edge, y from one star height above the top up to a
                    // viewport height higher, so they enter staggered.
                    p.Pos.X = -starTexture.Width + rand.Next(starTexture.Width + vp.Width);
                    p.Pos.Y = -starTexture.Height - rand.Next(vp.Height);
                    p.Vel.X = (float)rand.NextDouble() * 10 - 5;
                    // Vel.Y in [0.1, 1.1) sets both fall speed and drawing scale; RotVel in [-0.5,
                    // 0.5) is in radians per second.
                    p.Vel.Y = .1f + (float)rand.NextDouble();
                    p.Rot = (float)rand.NextDouble() * MathHelper.Pi;
                    p.RotVel = (float)rand.NextDouble() - 0.5f;
                    p.IsActive = true;
                    p.Type = mode;
                    break;
                case BackgroundMode.Galdalors:
                    p.Pos.X = -rand.Next(300);
                    p.Pos.Y = rand.Next(vp.Height);
                    p.IsActive = false;
                    break;
            }
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            Rectangle backRect = new Rectangle(0, 0, vp.Width, vp.Height);
            // TransitionAlpha is used as a grey level, so the background brightens from black as
            // the screen transitions on.
            byte fade = TransitionAlpha;

            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;

            // Draw the background rectangle.
            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            ScreenManager.SpriteBatch.Draw(backgroundTexture, backRect, new Color(fade, fade, fade));

            // tiled checkerboard
            int tileX = (vp.Width / checkerTexture.Width) + 1;
            int tileY = (vp.Height / checkerTexture.Height) + 2;
            for (int i = 0; i < tileY; i++)
            {
                for (int j = 0; j < tileX; j++)
                {
                    // Subtracting checkerIndex from both x and y moves the grid right and down as
                    // the index counts down; at zero the index jumps back by exactly one tile
                    // width.
                    int x = -checkerIndex + j * checkerTexture.Width;
                    int y = -checkerIndex + i * checkerTexture.Height;
                    ScreenManager.SpriteBatch.Draw(checkerTexture, new Vector2(x, y), checkerColor);
                }
            }

            tileX = (vp.Width / galdalorTexture.Width) + 1;
            tileY = (vp.Height / galdalorTexture.Height) + 2;
            for (int i = 0; i < tileY; i++)
            {
                for (int j = 0; j < tileX; j++)
                {
                    int x = -galdalorIndex + j * galdalorTexture.Width;
                    // As galdalorIndex counts down, x grows and y shrinks, so this grid moves
                    // right and up by two pixels per Update.
                    int y = -galdalorTexture.Width + galdalorIndex + i * galdalorTexture.Height;
                    ScreenManager.SpriteBatch.Draw(galdalorTexture, new Vector2(x, y), galdalorColor);
                }
            }

            // draw particles
            for (int i = 0; i < streakCount; i++)
            {
                ScreenParticle p = Particles[i];
                // Inactive particles are skipped here even though Update still moves them.
                if (p.IsActive)
                {
                    switch(p.Type)
                    { 
                        case BackgroundMode.Streak :
                            ScreenManager.SpriteBatch.Draw(streakTexture, p.Pos, Color.White);
                            break;
                        case BackgroundMode.Checker :
                            break;
                        case BackgroundMode.Stars :
                            // Stars are drawn at quarter alpha, rotated about their centre and
                            // scaled by Vel.Y.
                            ScreenManager.SpriteBatch.Draw(starTexture,
                                p.Pos,
                                null,
                                new Color(Color.White, .25f),
                                p.Rot,
                                new Vector2(starTexture.Width/2, starTexture.Height / 2),
                                p.Vel.Y, SpriteEffects.None, 0);
                            break;
                        case BackgroundMode.Galdalors:
                            ScreenManager.SpriteBatch.Draw(galdalorTexture,
                                p.Pos,
                                null,
                                new Color(Color.White, .25f),
                                p.Rot,
                                new Vector2(starTexture.Width / 2, starTexture.Height / 2),
                                p.Vel.Y, SpriteEffects.None, 0);
                            break;
                    }
                }
            }

            // Logo
            ScreenManager.SpriteBatch.Draw(titleTexture,
                new Vector2((vp.Width - titleTexture.Width)/2,
                logoY),
                Color.White);

            // Everything above shares the one AlphaBlend batch begun at the top, drawn in
            // submission order, so the logo drawn last sits over the particles and tiles.
            ScreenManager.SpriteBatch.End();

            // Draw any parent content.
            base.Draw(gameTime);
        }

        #endregion
    }
}
