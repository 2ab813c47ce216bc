/*
 * Reads the current gamepad state and returns a fresh PlayerInput describing the target and fire
 * buttons, with no input state kept between calls.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Box2D.Scene_Management;
using Microsoft.Xna.Framework.Audio;
using Box2D.Physics;


namespace DrasaZo
{
    public partial class Controls
    {
        #region Constants
        #endregion

        #region Constructor 

        #endregion

        #region Methods
        /// <summary>
        /// Updates the controls player state
        /// Needed for continous (i.e. vibrating XBox) mode
        /// </summary>
        public void Update()
        {
        }

        private PlayerInput GetXBoxPad(PlayerIndex playerIndex, ref CollectionManager colMan)
        {
            // Reads the pad for the requested player. A disconnected pad yields an input with tX
            // and tY at -1 and pluggedIn false.
            GamePadState curGamePadState = GamePad.GetState(playerIndex);
            PlayerInput playerInput = new PlayerInput();
            playerInput.tX = -1;
            playerInput.tY = -1;

            if (curGamePadState.IsConnected)
            {
                // The converted input replaces the one prepared above, so the -1 target values
                // remain only when the pad is disconnected.
                playerInput = ConvertGamePadStateDigital(curGamePadState, ref colMan);
            }
            playerInput.pluggedIn = curGamePadState.IsConnected;

            return playerInput;
        }

        /// <summary>
        /// Analog conversion: the left stick becomes the target values, and the right stick gives
        /// both an aim angle in rot360 and the shoot1 flag.
        /// </summary>
        private PlayerInput ConvertGamePadState(GamePadState curState, ref CollectionManager colMan)
        {
            PlayerInput playerInput = new PlayerInput();
            playerInput.tX = curState.ThumbSticks.Left.X;
            playerInput.tY = curState.ThumbSticks.Left.Y;

            // A centred right stick means no aiming, so rot360 is 0 and shoot1 starts out false.
            if (curState.ThumbSticks.Right.X == 0 && curState.ThumbSticks.Right.Y == 0)
            {
                playerInput.rot360 = 0;
                playerInput.shoot1 = false;
            }
            else
            {
                playerInput.shoot1 = true;
                // The angle is the negated arctangent of X over Y, in degrees. A stick at (1,1)
                // gives -45. A stick at (1,0) divides by zero, which gives infinity in float
                // arithmetic, and atan then gives 90, so the result is -90.
                playerInput.rot360 = MathHelper.ToDegrees(-(float)Math.Atan(curState.ThumbSticks.Right.X / curState.ThumbSticks.Right.Y));
            }
            // Arctangent only covers half a turn, so a stick pointing down adds 180. For (0,-1)
            // the raw angle is 0 and the result is 180.
            if (curState.ThumbSticks.Right.Y < 0)
            {
                playerInput.rot360 = playerInput.rot360 + 180;
            }

            playerInput.shoot2 = false;

            if (curState.Buttons.A == ButtonState.Pressed)
            {
                playerInput.shoot1 = true;
            }

            // In this analog mapping, B, Y, the right shoulder, or a right trigger pressed past
            // 0.5 sets shoot2. A, X, the left shoulder, or a left trigger past 0.5 then set
            // shoot1.
            if (curState.Buttons.B == ButtonState.Pressed || curState.Buttons.Y == ButtonState.Pressed || curState.Buttons.RightShoulder == ButtonState.Pressed || curState.Triggers.Right > 0.5)
            {
                playerInput.shoot2 = true;
            }
            if (curState.Buttons.X == ButtonState.Pressed)
            {
                playerInput.shoot1 = true;
            }
            if (curState.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                playerInput.shoot1 = true;
            }
            if (curState.Triggers.Left > 0.5)
            {
                playerInput.shoot1 = true;
            }

            return playerInput;
        }

        #endregion
    }
}
