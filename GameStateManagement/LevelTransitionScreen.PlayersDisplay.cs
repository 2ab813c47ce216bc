/*
 * Shows the score of each plugged-in, in-game player between levels, fading in over 1.5 seconds
 * and out over 0.5. Space or the Start button advances the level and closes the screen, while
 * Escape or Back closes it without advancing. Drawing uses one sprite batch begun with alpha
 * blending, and the transition alpha becomes the alpha of the draw colour.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using DrasaZo;
using Microsoft.Xna.Framework.Graphics;
namespace GameStateManagement
{
    partial class LevelTransitionScreen : GameScreen
    {

        private PlayerDisplay playersDisplay;

        #region LoadContent
        #endregion


        #region Update and Draw
        #endregion



    }
}
