/*
 * Turns keyboard, gamepad, AI and recorded-ghost sources into a PlayerInput for each frame.
 * GetInput picks the source from the ControlType. Keyboard and gamepad readers sample the device
 * state on every call and build a new PlayerInput each time. The gamepad path converts only when
 * the pad reports itself connected. Update adds each deltaTime to tickCount and, in the Breeding
 * state, compares that total with 20.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public partial class Controls
    {
        /// <summary>
        /// Running total of every deltaTime passed to Update; nothing in this class resets it.
        /// </summary>
        private float tickCount = 0f;
        public Controls()
        {
        }

        public void Update(float deltaTime)
        {
            tickCount += deltaTime;
            if (GameStateManagement.ScreenManager.colMan.options.State == GameState.Breeding)
            {
                if (tickCount > 20)
                {
                }
            }
        }

        /// <summary>
        /// Checks the types in order. deltaTime reaches only the Ghost source, playerIndex only the
        /// XBox pad, and player the NNet, StateMachine and Ghost sources.
        /// </summary>
        public PlayerInput GetInput(float deltaTime, ControlType controlType, PlayerIndex playerIndex, 
                                    PlayerObject player)
        {
            if (controlType == ControlType.Keys)
                return GetPlayerKeysOnly();
			else if (controlType == ControlType.XBox)
                return GetXBoxPad(playerIndex);
			else if (controlType == ControlType.NNet)
				return AIRacers.GetAIInput(player);
            else if (controlType == ControlType.StateMachine)
                return GetStateMachineOutput(player);
            else if (controlType == ControlType.Ghost)
                return GameStateManagement.ScreenManager.colMan.trackGhost.data.GetInputs(deltaTime, player);
            // Any other ControlType gets a default PlayerInput, whose pluggedIn is left at its
            // default.
            return new PlayerInput();
        }

        /// <summary>
        /// Steers toward the player's next lap marker at full lock either way, with a fixed
        /// throttle.
        /// </summary>
        private PlayerInput GetStateMachineOutput(PlayerObject player)
        {
            PlayerInput result = new PlayerInput();

            Vector2 pos = new Vector2(player.x, player.y);
            Vector2 next = new Vector2(player.nextLapMarker.x, player.nextLapMarker.y);

            float angle = PooMath.AngleTo(player.rotZ, pos, next);

            // Equal values fall to the else branch, so the result always turns one way or the
            // other. For example, rotZ 1.2 against an angle of 0.9 gives tX 1.
            if (player.rotZ > angle)
            {
                result.tX = 1;
            }
            else
            {
                result.tX = -1;
            }

            // The throttle is the same 0.8 whatever the distance to the marker.
            result.tY = .8f;

            return result;
        }

        /// <summary>
        /// Arrows or WASD set the four direction flags, and left wins over right when both are
        /// held. shoot1 is set on every call, and tY keeps its default.
        /// </summary>
        public static PlayerInput GetPlayerMousePointer(ref CollectionManager colMan)
        {
            KeyboardState curState = Keyboard.GetState();
            PlayerInput p = new PlayerInput();
            p.up = (curState.IsKeyDown(Keys.Up) || curState.IsKeyDown(Keys.W));
            p.down = (curState.IsKeyDown(Keys.Down) || curState.IsKeyDown(Keys.S));
            p.left = (curState.IsKeyDown(Keys.Left) || curState.IsKeyDown(Keys.A));
            p.right = (curState.IsKeyDown(Keys.Right) || curState.IsKeyDown(Keys.D));

            p.tX = 0;
            if (p.left)
                p.tX = -1;
            else if (p.right)
                p.tX = 1;

            p.shoot1 = true;

            p.pluggedIn = true;
            return p;
        }

        /// <summary>
        /// The direction flags follow the arrows or WASD, but tX and tY are set to -1 whatever keys
        /// are held.
        /// </summary>
        public static PlayerInput GetPlayerMouseRotate(ref CollectionManager colMan)
        {
            KeyboardState curState = Keyboard.GetState();
            PlayerInput p = new PlayerInput();
            p.up = (curState.IsKeyDown(Keys.Up) || curState.IsKeyDown(Keys.W));
            p.down = (curState.IsKeyDown(Keys.Down) || curState.IsKeyDown(Keys.S));
            p.left = (curState.IsKeyDown(Keys.Left) || curState.IsKeyDown(Keys.A));
            p.right = (curState.IsKeyDown(Keys.Right) || curState.IsKeyDown(Keys.D));

            p.tX = -1;
            p.tY = -1;
            p.pluggedIn = true;
            return p;
        }

        /// <summary>
        /// Steering comes straight from colMan's sSpaceX and sSpaceY, and no direction or button
        /// flags are set.
        /// </summary>
        public static PlayerInput GetPlayerMouseOnly(ref CollectionManager colMan)
        {
            KeyboardState curState = Keyboard.GetState();
            PlayerInput p = new PlayerInput();
            p.tX = colMan.sSpaceX;
            p.tY = colMan.sSpaceY;
            p.pluggedIn = true;
            return p;
        }

        public static int numPOVs = 0;

        /// <summary>
        /// Only the arrow keys drive tX and tY. Left beats right and up beats down, so holding Left
        /// and Right gives tX -1.
        /// </summary>
        public static PlayerInput GetPlayerKeysOnly()
        {
            KeyboardState curState = Keyboard.GetState();
            PlayerInput p = new PlayerInput();
            p.up = curState.IsKeyDown(Keys.Up);
            p.down = curState.IsKeyDown(Keys.Down);
            p.left = curState.IsKeyDown(Keys.Left);
            p.right = curState.IsKeyDown(Keys.Right);


			p.tX = 0;
			if (p.left)
				p.tX = -1;
			else if (p.right)
				p.tX = 1;

			p.tY = 0;
			if (p.up)
				p.tY = 1;
			else if (p.down)
				p.tY = -1;

            // leftStick mirrors tX and tY, so code that reads stick vectors sees the same steering
            // as code that reads tX and tY.
            p.leftStick = new Vector2(p.tX, p.tY);
            p.rightStick = new Vector2(0, 0);

            // LeftControl fires shoot1 and forward together. W also sets shoot1, and further down
            // it sets rightStick.Y to 1.
            if (curState.IsKeyDown(Keys.LeftControl) || curState.IsKeyDown(Keys.W))
                p.shoot1 = true;
            if (curState.IsKeyDown(Keys.LeftControl) || curState.IsKeyDown(Keys.Enter))
                p.forward = true;
            if (curState.IsKeyDown(Keys.Escape))
                p.back = true;
            if (curState.IsKeyDown(Keys.W))
                p.rightStick.Y = 1;
            // S, A and D each set an action and a right-stick axis. With A and D both held,
            // rightStick.X ends at 1 because D is checked last.
            if (curState.IsKeyDown(Keys.S))
            {
                p.shoot2 = true;
                p.rightStick.Y = -1;
            }
            if (curState.IsKeyDown(Keys.A))
            {
                p.shiftLeft = true;
                p.rightStick.X = -1;
            }
            if (curState.IsKeyDown(Keys.D))
            {
                p.shiftRight = true;
                p.rightStick.X = 1;
            }
            if (curState.IsKeyDown(Keys.Q))
                p.shoot3 = true;
            if (curState.IsKeyDown(Keys.E))
                p.shoot4 = true;
            if (curState.IsKeyDown(Keys.F))
                p.shoot5 = true;

            p.pluggedIn = true;
            return p;
        }

        /// <summary>
        /// A disconnected pad gives a default PlayerInput with pluggedIn false.
        /// </summary>
        private PlayerInput GetXBoxPad(PlayerIndex playerIndex)
        {
            GamePadState curState = GamePad.GetState(playerIndex);
            PlayerInput p = new PlayerInput();

            if (curState.IsConnected) 
            {
                p = ConvertGamePadState(curState);
            }
            p.pluggedIn = curState.IsConnected;
            return p;
        }

        /// <summary>
        /// Analog mapping, in which the triggers act as throttle and brake and the thumbsticks also
        /// raise digital flags.
        /// </summary>
        private PlayerInput ConvertGamePadState(GamePadState curState)
        {
            PlayerInput p = new PlayerInput();

            p.tX = curState.ThumbSticks.Left.X;
            p.tY = 0;
            // The right trigger takes precedence. With right at 0.7 and left at 0.3, tY becomes
            // 0.7 and shoot3 is set, so the left trigger becomes a fire button.
            if (curState.Triggers.Right > 0)
            {
                p.tY = curState.Triggers.Right;
                if (curState.Triggers.Left > 0)
                {
                    p.shoot3 = true;
                }
            }
            else if (curState.Triggers.Left > 0)
            {
                p.tY = -curState.Triggers.Left;
            }
            p.leftStick = curState.ThumbSticks.Left;
            p.rightStick = curState.ThumbSticks.Right;

            // Either stick past 0.5 on an axis sets the matching direction flag.
            if (curState.ThumbSticks.Left.X > 0.5 || curState.ThumbSticks.Right.X > 0.5)
                p.right = true;
            if (curState.ThumbSticks.Left.X < -0.5 || curState.ThumbSticks.Right.X < -0.5)
                p.left = true;
            if (curState.ThumbSticks.Left.Y < -0.5 || curState.ThumbSticks.Right.Y < -0.5)
                p.down = true;
            if (curState.ThumbSticks.Left.Y > 0.5 || curState.ThumbSticks.Right.Y > 0.5)
                p.up = true;
            
            // The right stick doubles as fire and shift controls, so pushing it up fires shoot1 as
            // well as setting up.
            if (curState.Buttons.Y == ButtonState.Pressed || curState.ThumbSticks.Right.Y > 0.5f)
                p.shoot1 = true;
            if (curState.Buttons.A == ButtonState.Pressed || curState.ThumbSticks.Right.Y < -0.5f)
                p.shoot2 = true;
            if (curState.ThumbSticks.Right.X > 0.5f)
                p.shiftRight = true;
            if (curState.ThumbSticks.Right.X < -0.5f)
                p.shiftLeft = true;

            if (curState.Buttons.B == ButtonState.Pressed || curState.Buttons.LeftShoulder == ButtonState.Pressed)
                p.shoot3 = true;
            // shoot4 needs both shoulders held. The left shoulder alone already gives shoot3
            // above.
            if (curState.Buttons.LeftShoulder == ButtonState.Pressed && curState.Buttons.RightShoulder == ButtonState.Pressed)
                p.shoot4 = true;
            if (curState.Buttons.X == ButtonState.Pressed || curState.Buttons.RightStick == ButtonState.Pressed)
                p.shoot5 = true;

            // By De Morgan's law, forward is set when X, A or RightShoulder is pressed, or when tY
            // is positive, so holding the right trigger also counts as forward.
            if (!(curState.Buttons.X != ButtonState.Pressed && 
                curState.Buttons.A != ButtonState.Pressed &&
                curState.Buttons.RightShoulder != ButtonState.Pressed &&
                !(p.tY > 0)))
                p.forward = true;
            if (curState.Buttons.B == ButtonState.Pressed ||
                curState.Buttons.Y == ButtonState.Pressed)
                p.back = true;
            return p;
        }

        /// <summary>
        /// Digital variant that uses a 0.25 stick threshold and ORs the D-pad into the direction
        /// flags.
        /// </summary>
        private PlayerInput ConvertGamePadStateDigital(GamePadState curState, ref CollectionManager colMan)
        {
            PlayerInput p = new PlayerInput();

            if (curState.ThumbSticks.Left.X > 0.25f)
                p.right = true;
            else 
                p.right = false; 
            if (curState.ThumbSticks.Left.X < -0.25f)
                p.left = true;
            else 
                p.left = false; 
            if (curState.ThumbSticks.Left.Y < -0.25f)
                p.down = true;
            else 
                p.down = false;
            if (curState.ThumbSticks.Left.Y > 0.25f)
                p.up = true;
            else 
                p.up = false;

            if (curState.DPad.Up == ButtonState.Pressed)
                p.up = true; 
            if (curState.DPad.Down == ButtonState.Pressed)
                p.down = true; 
            if (curState.DPad.Left == ButtonState.Pressed)
                p.left = true; 
            if (curState.DPad.Right == ButtonState.Pressed)
                p.right = true;

            // shoot1 comes from A, X, LeftShoulder or a left trigger past 0.25. shoot2 comes from
            // B, Y, RightShoulder or a right trigger past 0.25.
            p.shoot2 = false;
            if (curState.Buttons.A == ButtonState.Pressed)
                p.shoot1 = true;
            if (curState.Buttons.B == ButtonState.Pressed || 
                curState.Buttons.Y == ButtonState.Pressed ||
                curState.Buttons.RightShoulder == ButtonState.Pressed ||
                curState.Triggers.Right > 0.25f)
                p.shoot2 = true;

            if (curState.Buttons.X == ButtonState.Pressed)
                p.shoot1 = true;
            if (curState.Buttons.LeftShoulder == ButtonState.Pressed)
                p.shoot1 = true;
            if (curState.Triggers.Left > 0.25f)
                p.shoot1 = true;

            return p;
        }
    }
}
