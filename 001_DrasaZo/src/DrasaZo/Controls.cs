/*
 * Reads the current keyboard or gamepad state and returns a fresh PlayerInput describing movement,
 * target and fire buttons, with no input state kept between calls. GetInput chooses the reader by
 * ControlType: keys, an Xbox pad for the given player index, or an empty input. The keyboard
 * readers treat the arrow keys and WASD as the same directions. They set tX and tY to -1 when no
 * target applies, or, in mouse-only play, take the target from the collection manager's grid. The
 * gamepad path turns sticks, D-pad, buttons and triggers into the same on/off flags.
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
    public class Controls
    {
        #region Constants
        //constant for the number of point of views (POVs) supported
        public static int numPOVs = 0;
        #endregion

        #region Constructor 
        public Controls()
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Updates the controls player state
        /// Needed for continous (i.e. vibrating XBox) mode
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// Dispatches on controlType. Keyboard play ignores playerIndex and colMan, and Other or
        /// any unknown value returns a PlayerInput with only its defaults set.
        /// </summary>
        public PlayerInput GetInput(ControlType controlType, PlayerIndex playerIndex, ref CollectionManager colMan)
        {
            switch (controlType)
            {
                case ControlType.Keys:
                    return GetPlayerKeysOnly();
                case ControlType.Xbox:
                    return GetXBoxPad1(playerIndex, ref colMan);
                case ControlType.Other:
                    return new PlayerInput();
                default:
                    return new PlayerInput();
            }
        }

        /// <summary>
        /// Get mouse pointer play. Up/right/down/left arrow keys or WASD to move. 
        /// Always shooting.
        /// </summary>
        public static PlayerInput GetPlayerMousePointer(ref CollectionManager colMan)
        {
            KeyboardState curKeyboardState = Keyboard.GetState();

            // Movement comes from the arrow keys or WASD, and shoot1 is always set, so this mode
            // fires continuously.
            PlayerInput playerInput = new PlayerInput()
            {
                up = (curKeyboardState.IsKeyDown(Keys.Up) || curKeyboardState.IsKeyDown(Keys.W)),
                down = (curKeyboardState.IsKeyDown(Keys.Down) || curKeyboardState.IsKeyDown(Keys.S)),
                left = (curKeyboardState.IsKeyDown(Keys.Left) || curKeyboardState.IsKeyDown(Keys.A)),
                right = (curKeyboardState.IsKeyDown(Keys.Right) || curKeyboardState.IsKeyDown(Keys.D)),
                tX = -1,
                tY = -1,
                shoot1 = true,
                pluggedIn = true
            };

            return playerInput;
        }

        /// <summary>
        /// Get mouse rotate play. Up/right/down/left arrow keys or WASD to move.
        /// </summary>
        public static PlayerInput GetPlayerMouseRotate(ref CollectionManager colMan)
        {
            KeyboardState curKeyboardState = Keyboard.GetState();

            // Same movement mapping as pointer play, but neither fire flag is set.
            PlayerInput playerInput = new PlayerInput()
            {
                up = (curKeyboardState.IsKeyDown(Keys.Up) || curKeyboardState.IsKeyDown(Keys.W)),
                down = (curKeyboardState.IsKeyDown(Keys.Down) || curKeyboardState.IsKeyDown(Keys.S)),
                left = (curKeyboardState.IsKeyDown(Keys.Left) || curKeyboardState.IsKeyDown(Keys.A)),
                right = (curKeyboardState.IsKeyDown(Keys.Right) || curKeyboardState.IsKeyDown(Keys.D)),
                tX = -1,
                tY = -1,
                pluggedIn = true
            };

            return playerInput;
        }
        /// <summary>
        /// Get mouse only play. The target comes from the grid's screen space position.
        /// </summary>
        public static PlayerInput GetPlayerMouseOnly(ref CollectionManager colMan)
        {
            KeyboardState curKeyboardState = Keyboard.GetState();

            // Only the target and pluggedIn are set here. The target is copied from
            // colMan.Grid.sSpaceX and sSpaceY, and the movement and fire flags keep their
            // PlayerInput defaults.
            PlayerInput playerInput = new PlayerInput()
            {
                tX = colMan.Grid.sSpaceX,
                tY = colMan.Grid.sSpaceY,
                pluggedIn = true
            };

            return playerInput;
        }
        /// <summary>
        /// Get keyboard only play. Up/right/down/left arrow keys or WASD to move.
        /// 'Left Ctrl' and Spacebar to shoot.
        /// </summary>
        public static PlayerInput GetPlayerKeysOnly()
        {
            KeyboardState curKeyboardState = Keyboard.GetState();

            // A target of -1,-1 marks that keyboard play supplies no aim point.
            PlayerInput playerInput = new PlayerInput()
            {
                tX = -1,
                tY = -1,
                up = (curKeyboardState.IsKeyDown(Keys.Up) || curKeyboardState.IsKeyDown(Keys.W)),
                down = (curKeyboardState.IsKeyDown(Keys.Down) || curKeyboardState.IsKeyDown(Keys.S)),
                left = (curKeyboardState.IsKeyDown(Keys.Left) || curKeyboardState.IsKeyDown(Keys.A)),
                right = (curKeyboardState.IsKeyDown(Keys.Right) || curKeyboardState.IsKeyDown(Keys.D))
            };

            // Left Ctrl sets shoot1, and releasing it leaves shoot1 unset.
            if (curKeyboardState.IsKeyDown(Keys.LeftControl) == true)
            {
                playerInput.shoot1 = true;
            }
            else
            {
                playerInput.shoot2 = true;
            }
            // The Space check runs last and assigns shoot2 in both branches, so the returned
            // shoot2 is true exactly when Space is held.
            if (curKeyboardState.IsKeyDown(Keys.Space) == true)
            {
                playerInput.shoot2 = true;
            }
            else {
                playerInput.shoot2 = false;
            }
            playerInput.pluggedIn = true;

            return playerInput;
        }

        private PlayerInput GetXBoxPad1(PlayerIndex playerIndex, ref CollectionManager colMan)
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
                playerInput.rot360 = MathHelper.ToDegrees(-(float)Math.Atan((float)curState.ThumbSticks.Right.X / (float)curState.ThumbSticks.Right.Y));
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

        /// <summary>
        /// Digital conversion: stick tilts and D-pad presses both become on/off direction flags,
        /// and buttons and triggers become the two fire flags.
        /// </summary>
        private PlayerInput ConvertGamePadStateDigital(GamePadState curState, ref CollectionManager colMan)
        {
            PlayerInput playerInput = new PlayerInput();

            // Each stick axis must pass 0.25 in one direction to count as a direction. A tilt of X
            // = 0.2 sets neither left nor right.
            if (curState.ThumbSticks.Left.X > 0.25f)
            {
                playerInput.right = true;
            }
            else
            {
                playerInput.right = false;
            }
            if (curState.ThumbSticks.Left.X < -0.25f)
            {
                playerInput.left = true;
            }
            else
            {
                playerInput.left = false;
            }
            if (curState.ThumbSticks.Left.Y < -0.25f)
            {
                playerInput.down = true;
            }
            else
            {
                playerInput.down = false;
            }
            if (curState.ThumbSticks.Left.Y > 0.25f)
            {
                playerInput.up = true;
            }
            else
            {
                playerInput.up = false;
            }

            // The D-pad can only add directions on top of the stick result. A stick at X = 0.3
            // with D-pad Left held therefore reports both left and right.
            if (curState.DPad.Up == ButtonState.Pressed)
            {
                playerInput.up = true;
            }

            if (curState.DPad.Down == ButtonState.Pressed)
            {
                playerInput.down = true;
            }

            if (curState.DPad.Left == ButtonState.Pressed)
            {
                playerInput.left = true;
            }

            if (curState.DPad.Right == ButtonState.Pressed)
            {
                playerInput.right = true;
            }
            // shoot1 is never cleared here, so it keeps the PlayerInput default unless A, X, the
            // left shoulder, or a left trigger past 0.25 sets it.
            playerInput.shoot2 = false;

            if (curState.Buttons.A == ButtonState.Pressed)
            {
                playerInput.shoot1 = true;
            }

            // The digital mapping uses a 0.25 trigger threshold, while the analog mapping uses
            // 0.5.
            if (curState.Buttons.B == ButtonState.Pressed || curState.Buttons.Y == ButtonState.Pressed || curState.Buttons.RightShoulder == ButtonState.Pressed || curState.Triggers.Right > 0.25f)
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
            if (curState.Triggers.Left > 0.25f)
            {
                playerInput.shoot1 = true;
            }

            return playerInput;
        }

        #endregion
    }
}
