/*
 * Adds a vertical list of MenuEntry items on top of GameScreen's fading. HandleInput moves
 * selectedEntry over enabled entries with wrap-around and passes select and cancel on to
 * OnSelectEntry and the abstract OnCancel. Draw lays the entries out from a fixed origin, with a
 * slide and fade tied to TransitionPosition. While the game is a trial, trial-locked entries get a
 * lock icon and no select sound; both checks read ScreenManager.colMan.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Subclasses can preset this to choose which entry starts selected.
        /// </summary>
        protected int selectedEntry = 0;
        #endregion

        #region Properties

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen()
        {
            // Half-second fades in both directions mean ExitScreen on a menu always goes through
            // IsExiting rather than immediate removal.
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Cleared at the end of every Update, after the base transition logic has run.
        /// </summary>
        protected bool ignoreInput;

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.MenuUp)
            {
                // Steps backwards, wrapping from 0 to the last index, until it reaches an enabled
                // entry; at least one entry must be enabled, because disabled ones are always
                // stepped over. Example: with five entries and index 0 selected, up lands on 4, or
                // on 3 if entry 4 is disabled.
                do
                {
                    selectedEntry--;
                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;
                } while (!MenuEntries[selectedEntry].IsEnabled);
                ScreenManager.PlayMenuMoveSound(selectedEntry);
            }

            // Move to the next menu entry?
            if (input.MenuDown)
            {
                do
                {
                    selectedEntry++;
                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;
                } while (!MenuEntries[selectedEntry].IsEnabled);
                ScreenManager.PlayMenuMoveSound(selectedEntry);
            }

            if (input.MenuSelect)
            {
                // Accept or cancel the menu?
                OnSelectEntry(selectedEntry);
            }
            else if (input.MenuCancel)
            {
                OnCancel();
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex)
        {
            // Only the sound depends on the trial lock here; what the entry actually does is left
            // to the overriding method.
            if (!ScreenManager.colMan.isTrial ||
                !menuEntries[entryIndex].IsTrialLocked)
            {
                // menu select sound
                ScreenManager.colMan.audioManager.soundBank.PlayCue(
                    "MenuSelect");
            }
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected abstract void OnCancel();

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            ignoreInput = false;
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // make sure things are still in the right place.
            Vector2 position = new Vector2(100, 150);
            // Squaring eases the slide. At position 0.5 the offset is 0.25, so the column sits 64
            // pixels left while transitioning on, or 128 pixels right while transitioning off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Every state other than TransitionOn uses the rightward slide; when Active the
            // position is 0, so there is no offset.
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin(SpriteBlendMode.AlphaBlend);
            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                Color colour;
                float scale;
                MenuEntry me = menuEntries[i];

                Vector2 entryPosition = position;


                // This entry is being moused over
                if (IsActive && i == selectedEntry)
                {
                    double time = gameTime.TotalGameTime.TotalSeconds;

                    // Ranges from 0 to 2, so the selected entry's scale swings between 1 and 1.1
                    // about once a second.
                    float pulsate = (float)Math.Sin(time * 6) + 1;
                    
                    colour = Color.Yellow;
                    scale = 1 + pulsate * 0.05f;

                    entryPosition.X += 25;

                    // pulse the selection arrow
                    sb.Draw(ScreenManager.MenuArrow, new Vector2(position.X,
                        entryPosition.Y - 12),
                        new Color(Color.White, TransitionAlpha));
                }
                else
                {
                    colour = Color.White;
                    scale = 1;
                }

                // Disabled entries, such as blank spacers, are drawn grey but still take up a row.
                if (!me.IsEnabled)
                {
                    colour = Color.Gray;
                }

                // fade the entry on / off screen
                // Modify the alpha to fade text out during transitions when it is a Heading
                if (me is HeadingMenuEntry)
                {
                    // Headings ignore the selection and disabled colours, are always white, fade
                    // to at most half alpha (128), and get an underline 20 pixels below them.
                    colour = Color.White;
                    colour = new Color(colour.R, colour.G, colour.B,
                        (byte)((1f - TransitionPosition) * 128));
                    sb.Draw(ScreenManager.MenuUnderline, new Vector2(entryPosition.X,
                        entryPosition.Y + 20), colour);
                }
                else
                {
                    // Modify the alpha to fade text out during transitions
                    colour = new Color(colour.R, colour.G, colour.B,
                    TransitionAlpha);
                }

                // Draw text and shadow first
                Vector2 origin = new Vector2(0,
                                     ScreenManager.Font.LineSpacing / 2);
                // The shadow uses ShadowColour rather than the entry colour, so it fades with the
                // screen but never turns yellow or grey.
                sb.DrawString(ScreenManager.Font, me.Name, entryPosition+
                    ScreenManager.ShadowOffset, ShadowColour,
                    0, origin, scale, SpriteEffects.None, 0);
                sb.DrawString(ScreenManager.Font, me.Name, entryPosition,
                    colour, 0, origin, scale, SpriteEffects.None, 0);
                // draw the trial lock icon after to the left of it 
                if (ScreenManager.colMan.isTrial && me.IsTrialLocked)
                    sb.Draw(ScreenManager.colMan.trialLockTex,
                        new Vector2(position.X-30, entryPosition.Y - 12),
                        null, colour, 0, Vector2.Zero, 0.33f,
                        SpriteEffects.None, 0);

                // Every entry, blank ones included, advances the position by one line, so each
                // row's position follows its list index.
                position.Y += ScreenManager.Font.LineSpacing;

            }

            sb.End();
            // Calling the base Draw keeps the exit sequence working once the fade-off completes.
            base.Draw(gameTime);
        }


        #endregion
    }
}
