/*
 * Turns raw keyboard and four-gamepad snapshots into one-frame menu actions by comparing each
 * device's state this frame with its state from the previous frame. Update must run once per frame
 * before any property is read: it shifts the current states into the Last fields and then samples
 * the devices. Each action property checks a keyboard key first and then scans the pads in index
 * order. A pad hit records that pad's index in ActivePlayer. In party mode only the controlling
 * player's pad is sampled, so the other pads stop producing new presses.
 */
#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DrasaZo;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of the input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public partial class InputState
    {
        #region Fields

        /// <summary>
        /// Keyboard snapshot for this frame; it is compared with LastKeyboardState to find keys
        /// that went down since the previous Update.
        /// </summary>
        public KeyboardState CurrentKeyboardState;
        /// <summary>
        /// Indexed by player number 0 to 3; filled by Update and read by the AnyPad scans.
        /// </summary>
        public GamePadState[] CurrentGamePadStates;

        /// <summary>
        /// Copies of the Current states taken at the start of Update; a press counts as new only
        /// when the current state is pressed and this one is released.
        /// </summary>
        public KeyboardState LastKeyboardState;
        public GamePadState[] LastGamePadStates;

        /// <summary>
        /// Index of the last pad that produced a detected action. It stays null until a pad action
        /// is found, and keyboard presses never change it.
        /// </summary>
        public PlayerIndex? ActivePlayer;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            // Both arrays hold four entries so they can be indexed by a PlayerIndex cast to int.
            CurrentGamePadStates = new GamePadState[4];
            LastGamePadStates = new GamePadState[4];
            for (int i = 0; i < 4; i++)
            {
                CurrentGamePadStates[i] = new GamePadState();
            }
        }

        /// <summary>
        /// Reports whether any pad newly pushed up this frame, either by a D-pad edge or by the
        /// left stick's Y crossing from zero or below to above zero. Example: last Y 0.0 and
        /// current Y 0.4 gives true; holding 0.9 on the next frame gives false because last is then
        /// 0.4. Pads are scanned 0 to 3 and the first hit wins, so if the pads at index 1 and 2
        /// both press, ActivePlayer becomes index 1.
        /// </summary>
        private bool AnyPadUp()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.DPad.Up == ButtonState.Pressed && lastState.DPad.Up == ButtonState.Released ||
                    curState.ThumbSticks.Left.Y > 0 && lastState.ThumbSticks.Left.Y <= 0)
                {
                    // Recorded only on a hit; when the scan returns false the field keeps its
                    // earlier value.
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mirror of AnyPadUp for downward movement: the stick's Y must cross from zero or above to
        /// below zero.
        /// </summary>
        private bool AnyPadDown()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.DPad.Down == ButtonState.Pressed && lastState.DPad.Down == ButtonState.Released ||
                    curState.ThumbSticks.Left.Y < 0 && lastState.ThumbSticks.Left.Y >= 0)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same edge rule on the X axis; positive X crossing up from zero or below counts as right.
        /// </summary>
        private bool AnyPadRight()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.DPad.Right == ButtonState.Pressed && lastState.DPad.Right == ButtonState.Released ||
                    curState.ThumbSticks.Left.X > 0 && lastState.ThumbSticks.Left.X <= 0)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Left is X crossing from zero or above to below zero, or a fresh D-pad left.
        /// </summary>
        private bool AnyPadLeft()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.DPad.Left == ButtonState.Pressed && lastState.DPad.Left == ButtonState.Released ||
                    curState.ThumbSticks.Left.X < 0 && lastState.ThumbSticks.Left.X >= 0)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fresh A button press on any pad, lowest index first; used by MenuSelect.
        /// </summary>
        private bool AnyPadSelect()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.Buttons.A == ButtonState.Pressed && lastState.Buttons.A == ButtonState.Released)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fresh Start button press on any pad, used by StartGame.
        /// </summary>
        private bool AnyPadStart()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.Buttons.Start == ButtonState.Pressed && lastState.Buttons.Start == ButtonState.Released)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans for a fresh Back button press and records the pad that made it.
        /// </summary>
        private bool AnyPadPause()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.Buttons.Back == ButtonState.Pressed && lastState.Buttons.Back == ButtonState.Released)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fresh Back press on any pad. MenuCancel and PauseGame both use it, so one Back press
        /// satisfies both in the same frame.
        /// </summary>
        private bool AnyPadBack()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.Buttons.Back == ButtonState.Pressed && lastState.Buttons.Back == ButtonState.Released)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Fresh B press on any pad; MenuCancel checks it before Back.
        /// </summary>
        private bool AnyPadB()
        {
            for (int i = 0; i < 4; i++)
            {
                GamePadState curState = CurrentGamePadStates[i];

                GamePadState lastState = LastGamePadStates[i];

                if (curState.Buttons.B == ButtonState.Pressed && lastState.Buttons.B == ButtonState.Released)
                {
                    ActivePlayer = (PlayerIndex)i;
                    return true;
                }
            }

            return false;
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// Checks for a "menu up" input action.
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool MenuUp
        {
            
            get
            {
                
                // The || short-circuits: when the Up key is newly pressed, the pads are not
                // scanned and ActivePlayer keeps its previous value, even if a pad also pushed up.
                if (IsNewKeyPress(Keys.Up) ||
                    AnyPadUp())
                {
                    return true;
                }
                else
                { return false;
                
                }
            }
        }


        /// <summary>
        /// Checks for a "menu down" input action.
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool MenuDown
        {
            // Down arrow or any pad's fresh down movement, with the same keyboard short-circuit as
            // MenuUp.
            get { if (IsNewKeyPress(Keys.Down) ||
                AnyPadDown()) { return true; } else { return false; }
            }
        }


        /// <summary>
        /// Checks for a "menu right" input action.
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool MenuRight
        {
            // Right arrow or a fresh rightward pad movement; the keyboard is checked first.
            get { if (IsNewKeyPress(Keys.Right) ||
                AnyPadRight()) { return true; } else { return false; }
            }
        }


        /// <summary>
        /// Checks for a "menu left" input action.
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool MenuLeft
        {
            // Left arrow or a fresh leftward pad movement; the keyboard is checked first.
            get { if (IsNewKeyPress(Keys.Left) ||
                AnyPadLeft()) { return true; } else { return false; }
            }
        }

        /// <summary>
        /// Checks for a new press of the left arrow key on the keyboard.
        /// </summary>
        public bool KeyboardLeft
        {
            get
            {
                // Keyboard only: the pads are ignored and ActivePlayer is not touched.
                return IsNewKeyPress(Keys.Left);
            }
        }

        /// <summary>
        /// Checks for a new press of the right arrow key on the keyboard.
        /// </summary>
        public bool KeyboardRight
        {
            
            get
            {
                
                return IsNewKeyPress(Keys.Right);
            }
        }

        /// <summary>
        /// Checks for a "menu select" input action.
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool MenuSelect
        {
            // Enter or a fresh A press on any pad.
            get { if (IsNewKeyPress(Keys.Enter) ||
                AnyPadSelect()) { return true; } else { return false; }
            }
        }

        /// <summary>
        /// Checks for a new press of the Enter key on the keyboard.
        /// </summary>
        public bool KeyBoardA
        {
            get
            {
                // Same Enter test as MenuSelect, without the pad scan.
                return IsNewKeyPress(Keys.Enter);
            }
        }

        /// <summary>
        /// Checks for a StartGame input action during credits screen
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool StartGame
        {
            get {
                // Space or a fresh Start press on any pad.
                return
                  IsNewKeyPress(Keys.Space) ||
                    AnyPadStart();
            }
        }


        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool MenuCancel
        {
            // Checks Escape, then B, then Back. If B fires, Back is not checked, and ActivePlayer
            // names the pad that pressed B.
            get { return IsNewKeyPress(Keys.Escape) || AnyPadB() || AnyPadBack(); }
        }


        /// <summary>
        /// Checks for a "pause the game" input action.
        /// Input from any player is accepted.
        /// The player who pressed the button is stored in the ActivePlayer field.
        /// </summary>
        public bool PauseGame
        {
            // Shares Escape and Back with MenuCancel, so a screen that reads both sees them fire
            // on the same press.
            get { return IsNewKeyPress(Keys.Escape)  || AnyPadBack(); }
        }


        #endregion

        #region Methods


        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            // Order matters: the current states must be copied into the Last fields before new
            // samples are read. Otherwise every current and last pair would be equal and no press
            // would ever count as new.
            for (int i = 0; i < 4; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                
            }
            LastKeyboardState = CurrentKeyboardState;
            

            CurrentKeyboardState = Keyboard.GetState();

            // In the Party series, when the controlling player uses a pad, only that player's pad
            // is sampled. The other slots keep whatever they held, so after one more Update their
            // current and last states match and they report no fresh presses.
            if (ScreenManager.colMan != null && ScreenManager.colMan.options.Series == GameSeries.Party && ScreenManager.colMan.options.PlayerWithControl != null && ScreenManager.colMan.options.PlayerWithControl.controlType == ControlType.XBox)
            {
                // pNumber serves both as the array index and as the PlayerIndex, so it must be 0
                // to 3.
                CurrentGamePadStates[ScreenManager.colMan.options.PlayerWithControl.pNumber] = GamePad.GetState((PlayerIndex)ScreenManager.colMan.options.PlayerWithControl.pNumber);
            }
            else
            {
            // Otherwise every pad is sampled, letting any player drive the menus.
            for (int i = 0; i < 4; i++)
            {
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
                }
            }

                
            
        }


        /// <summary>
        /// True only on the frame the key goes down; a key held across several frames gives false
        /// after the first.
        /// </summary>
        private bool IsNewKeyPress(Keys key)
        {
            return (CurrentKeyboardState.IsKeyDown(key) &&
                    LastKeyboardState.IsKeyUp(key));
        }
        #endregion
    }
}
