/*
 * Shows a vertical list of text entries and moves a wrapping selection through them with menu
 * input. The chosen index goes to subclasses through OnSelectEntry, and a cancel goes to OnCancel.
 * Subclasses fill MenuEntries, HandleInput moves selectedEntry, and Draw reads it to pick the
 * highlighted entry. The half-second transition times set in the constructor drive the slide and
 * fade in Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    abstract class MenuScreen : GameScreen
    {
        List<string> menuEntries = new List<string>();
        /// <summary>
        /// Kept in range only by the wrap logic in HandleInput; with an empty list, moving up sets
        /// it to -1, and a following select passes that on.
        /// </summary>
        int selectedEntry = 0;

        protected IList<string> MenuEntries { get { return menuEntries; } }

        public MenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        protected abstract void OnSelectEntry(int entryIndex);

        protected abstract void OnCancel();

        /// <summary>
        /// Up and down wrap past the ends, e.g. up from 0 in a three-entry list lands on 2. Select
        /// is checked before cancel, so if both fire in one frame only OnSelectEntry runs.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.MenuUp)
            {
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.MenuDown)
            {
                selectedEntry++;
                if(selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            if (input.MenuSelect)
            {
                OnSelectEntry(selectedEntry);
            }
            else if (input.MenuCancel)
            {
                OnCancel();
            }
        }
        public override void Draw(GameTime gameTime)
        {
            const float TITLE_X = 100;
            const float MENU_Y = 150;

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(TITLE_X, MENU_Y);

            // Squaring the transition position gives the offset; at 0.5 it is 0.25, so entries
            // sliding on sit at x = 100 - 64 = 36 and entries sliding off at x = 100 + 128 = 228,
            // moving twice as far to the right as they come from the left.
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            Vector2 origin;

            // Draw each menu entry in turn.
            ScreenManager.SpriteBatch.Begin();


            for (int i = 0; i < menuEntries.Count; i++)
            {
           
                Color color;
                float scale = 1f;


                // Pulsate the size of the selected menu entry.
                if (IsActive && (i == selectedEntry))
                {
                    
                    double time = gameTime.TotalGameTime.TotalSeconds;
                    // sin(time * 6) + 1 runs from 0 to 2 about every 1.05 seconds, so the scale
                    // below swings between 1.0 and 1.1.
                    float pulsate = (float)Math.Sin(time*6) + 1;

                    color = Color.Yellow;

                    scale = 1 + pulsate * 0.05f;
                }
                else
                {
                    
                    color = Color.White;
                }



                // Modify the alpha to fade text out during transitions.
                color = new Color(color.R, color.G, color.B, TransitionAlpha);
                // Center the text around its origin
                origin = new Vector2(0, ScreenManager.Font.LineSpacing/2);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, menuEntries[i], position,
                                                     color, 0, origin, scale, SpriteEffects.None, 0);

                // Each entry sits one font line below the one before, starting at y = 150.
                position.Y += ScreenManager.Font.LineSpacing;
            }
            ScreenManager.SpriteBatch.End();
        }
    }
}
