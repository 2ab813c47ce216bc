/*
 * Holds layout fields and a device setup method for the gameplay screen. SetDeviceRenderState
 * turns on alpha blending with source alpha over inverse source alpha, culls counter-clockwise
 * faces and enables depth testing with depth writes. It also switches the game to a variable time
 * step and shows the mouse.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrasaZo;

namespace GameStateManagement
{
    public partial class GameplayScreen : GameScreen
    {
        const int padX = 43;
        const int padY = 30;
        Texture2D heart;
        Texture2D[] playerNumbers;
        Vector2[] numberPositions;
        Vector2[] scorePositions;
        /// <summary>
        /// Static, so every instance and any other class reading it share one rectangle.
        /// </summary>
        public static Rectangle viewRect;

        /// <summary>
        /// Set up the Screen's render states
        /// </summary>
        void SetDeviceRenderState()
        {
            ScreenManager.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            
            ScreenManager.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            ScreenManager.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            ScreenManager.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            ScreenManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;

            // With a variable time step, ElapsedGameTime reports real frame time, which the
            // screen's timers add up.
            ScreenManager.Game.IsFixedTimeStep = false;
            ScreenManager.Game.IsMouseVisible = true;
        }

    }
}
