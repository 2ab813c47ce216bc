/*
 * Options menu that edits music and effects volume, the TV safe-area margins and awards, all held
 * on ScreenManager.colMan. The constructor fixes the entry order, and OnSelectEntry, HandleInput
 * and Draw all refer to entries by that index. LoadGraphicsContent must run before input or
 * drawing, because it fetches the textures and the XACT categories that the adjusters write to.
 * Volume changes go straight to the audio categories. The overscan margins are static values on
 * CollectionManager. Both are saved through SaveDefaults when the screen is left by Save and
 * Return or by cancel.
 */
#region Using Directives
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using DrasaZo;

#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        /// <summary>
        /// Pixels added to or taken from a safe-area margin on each left or right press; with the
        /// 0–200 clamp, a margin can take 41 values (0, 5, ... 200).
        /// </summary>
        const int overscanInc = 5;

        #region Fields

        // The content manager to load resources from
        ContentManager content;

        // Textures for this screen
        Texture2D volumeBack;
        Texture2D volumeKnob;
        Texture2D overscanArrow;

        // Sound categories so we can change volume
        AudioCategory musicSounds;
        /// <summary>
        /// Categories fetched from the XACT engine; setting a category's volume changes every cue
        /// in it, including cues already playing.
        /// </summary>
        AudioCategory sfxSounds;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
        {
            // Indices follow list order: 0 music, 1 SFX, 3 width, 4 height, 6 clear awards, 8
            // save. The empty entries at 2, 5 and 7 still take an index, so adding, removing or
            // reordering any entry shifts the numbers used below.
            MenuEntries.Add(new MenuEntry("Music Volume"));
            MenuEntries.Add(new MenuEntry("SFX Volume"));
            MenuEntries.Add(new MenuEntry("", false));
            MenuEntries.Add(new MenuEntry("Set Overscan Width"));
            MenuEntries.Add(new MenuEntry("Set Overscan Height"));

            MenuEntries.Add(new MenuEntry("", false));

            MenuEntries.Add(new MenuEntry("Clear Awards"));

            MenuEntries.Add(new MenuEntry("", false));

            MenuEntries.Add(new MenuEntry("Save and Return"));

            IsPopup = false;

            ShowsLogo = false;
        }


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // Created once and reused if graphics content is loaded again.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            volumeBack = content.Load<Texture2D>("Content/Img/VolumeBack");
            volumeKnob = content.Load<Texture2D>("Content/Img/VolumeKnob");
            overscanArrow = content.Load<Texture2D>("Content/Img/OverscanArrow");

            //Load sound categories
            musicSounds = ScreenManager.colMan.audioManager.audioEngine.GetCategory("Music");
            // Music uses the Music category and effects use the Default one; these names must
            // match categories in the XACT project the audio engine loaded.
            sfxSounds = ScreenManager.colMan.audioManager.audioEngine.GetCategory("Default");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when a menu entry is selected.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex)
        {
            base.OnSelectEntry(entryIndex);

            // The screen stays open after awards are cleared.
            if (entryIndex == 6)
            {
                ScreenManager.colMan.options.ClearAwards();
            }

            if (entryIndex == 8)
            {
                // Viewports are rebuilt from the current safe-area margins before saving, so a new
                // overscan setting takes effect on return.
                ScreenManager.colMan.SetViewports();

                ScreenManager.colMan.options.SaveDefaults();

                ExitScreen();
            }

        }


        /// <summary>
        /// Back also saves the options, but returns without the SetViewports call that Save and
        /// Return makes.
        /// </summary>
        protected override void OnCancel()
        {
            ScreenManager.colMan.options.SaveDefaults();
            ExitScreen();
        }


        /// <summary>
        /// Allow derived menu classes to take input each frame
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Left and right are routed by selectedEntry as it stands after base.HandleInput; the
            // entries not listed here ignore left and right.
            if (selectedEntry == 0)
                AdjustMusicVolume(input);
            else if (selectedEntry == 1)
                AdjustSFXVolume(input);
            else if (selectedEntry == 3)
                AdjustOverscanX(input);
            else if (selectedEntry == 4)
                AdjustOverscanY(input);
        }


        /// <summary>
        /// Adjust the music volume
        /// </summary>
        void AdjustMusicVolume(InputState input)
        {
            if (input.MenuRight)
            {
                // Steps of 0.1 are clamped to 0–2, so going from 1.0 to 2.0 takes ten presses, and
                // each new value goes to the category at once. If left and right both fire in one
                // frame the two steps cancel, except at a clamp edge.
                ScreenManager.colMan.options.MusicVolume = MathHelper.Clamp(ScreenManager.colMan.options.MusicVolume + 0.1f, 0.0f, 2.0f);
                musicSounds.SetVolume(ScreenManager.colMan.options.MusicVolume);
            }

            if (input.MenuLeft)
            {
                ScreenManager.colMan.options.MusicVolume = MathHelper.Clamp(ScreenManager.colMan.options.MusicVolume - 0.1f, 0.0f, 2.0f);
                musicSounds.SetVolume(ScreenManager.colMan.options.MusicVolume);
            }
        }

        /// <summary>
        /// Adjust the sound effects volume
        /// </summary>
        void AdjustSFXVolume(InputState input)
        {
            if (input.MenuRight)
            {
                ScreenManager.colMan.options.SFXVolume = MathHelper.Clamp(ScreenManager.colMan.options.SFXVolume + 0.1f, 0.0f, 2.0f);
                sfxSounds.SetVolume(ScreenManager.colMan.options.SFXVolume);
                // The Bump cue plays after the category volume is set, on every press, including
                // presses at the clamp edge that change nothing.
                ScreenManager.colMan.audioManager.soundBank.PlayCue("Bump");
            }

            if (input.MenuLeft)
            {
                ScreenManager.colMan.options.SFXVolume = MathHelper.Clamp(ScreenManager.colMan.options.SFXVolume - 0.1f, 0.0f, 2.0f);
                sfxSounds.SetVolume(ScreenManager.colMan.options.SFXVolume);
                ScreenManager.colMan.audioManager.soundBank.PlayCue("Bump");
            }
        }

        void AdjustOverscanX(InputState input)
        {
            if (input.MenuRight)
            {
                CollectionManager.safeX += overscanInc;
            }

            if (input.MenuLeft)
            {
                CollectionManager.safeX -= overscanInc;
            }

            // The clamp runs after both steps, so a margin of 200 stays at 200 after a right
            // press; it checks both axes whichever one changed.
            ClampOverscan();

        }

        void AdjustOverscanY(InputState input)
        {
            if (input.MenuRight)
            {
                CollectionManager.safeY += overscanInc;
            }

            if (input.MenuLeft)
            {
                CollectionManager.safeY -= overscanInc;
            }

            ClampOverscan();
        }

        private void ClampOverscan()
        {
            // Margins stay within 0–200 pixels, because Draw here and InstructionStep place
            // sprites by subtracting them from the screen size.
            if (CollectionManager.safeX > 200)
            {
                CollectionManager.safeX = 200;
            }

            if (CollectionManager.safeX < 0)
            {
                CollectionManager.safeX = 0;
            }

            if (CollectionManager.safeY > 200)
            {
                CollectionManager.safeY = 200;
            }

            if (CollectionManager.safeY < 0)
            {
                CollectionManager.safeY = 0;
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws some extra stuff!
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // The bar and knobs fade in and out with the screen's transition.
            byte fade = TransitionAlpha;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            Vector2 volumeBasePosition = new Vector2(372, 131);

            // Knob x is 56 plus volume times 100 from the bar's left edge, so volume 0 sits at x
            // 428, 1.0 at 528 and the 2.0 maximum at 628; the y offsets 13 and 49 put the two
            // knobs on separate rows of the bar.
            Vector2 volumeMusicPosition = volumeBasePosition + new Vector2(56 + ScreenManager.colMan.options.MusicVolume * 100f, 13);

            Vector2 volumeSFXPosition = volumeBasePosition + new Vector2(56 + ScreenManager.colMan.options.SFXVolume * 100f, 49);

            Color baseColor = new Color(255, 255, 255, fade);
            Color selColor = new Color(Color.Yellow, fade);

            spriteBatch.Draw(volumeBack, volumeBasePosition, baseColor);

            // The knob of the selected volume entry is tinted yellow with the same fade.
            spriteBatch.Draw(volumeKnob, volumeMusicPosition, selectedEntry == 0 ? selColor : baseColor);

            spriteBatch.Draw(volumeKnob, volumeSFXPosition, selectedEntry == 1 ? selColor : baseColor);

            //draw overscan arrows

            Viewport vp = ScreenManager.colMan.device.Viewport;

            int halfWidth = vp.Width / 2;
            // The horizontal arrows are centred vertically and each sits safeX pixels in from its
            // edge. Example: a 1280-wide viewport, safeX 40 and a 32-pixel-wide arrow give x 40 on
            // the left and 1280 - 40 - 32 = 1208 on the right.
            int yPos = (vp.Height - overscanArrow.Height) / 2;

            Vector2 leftArrowPosition = new Vector2(CollectionManager.safeX,
                yPos);

            Vector2 rightArrowPosition = new Vector2(vp.Width - CollectionManager.safeX - overscanArrow.Width, yPos);

            Vector2 topArrowPosition = new Vector2(halfWidth, CollectionManager.safeY);

            // Rotated 90 degrees, the arrow's width runs down the screen, so the bottom arrow is
            // raised by Width, not Height, to end safeY pixels above the bottom.
            Vector2 bottomArrowPosition = new Vector2(halfWidth, vp.Height - CollectionManager.safeY - overscanArrow.Width);


            if (selectedEntry == 3)
            {
                // The left arrow is the same texture mirrored, so the two arrows of each pair face
                // opposite ways.
                spriteBatch.Draw(overscanArrow, leftArrowPosition, null, baseColor, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

                spriteBatch.Draw(overscanArrow, rightArrowPosition, null, baseColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            }

            if (selectedEntry == 4)
            {
                spriteBatch.Draw(overscanArrow, topArrowPosition, null, baseColor, MathHelper.ToRadians(90), Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

                spriteBatch.Draw(overscanArrow, bottomArrowPosition, null, baseColor, MathHelper.ToRadians(90), Vector2.Zero, 1, SpriteEffects.None, 0);

            }

            spriteBatch.End();

            // base.Draw is called last, so anything it draws lands over the bar and arrows.
            base.Draw(gameTime);
        }


        #endregion


    }
}
