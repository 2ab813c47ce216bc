/*
 * Adds a PlayerDisplay field to the level transition screen's partial class.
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
