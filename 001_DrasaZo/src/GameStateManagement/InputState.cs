/*
 * Turns keyboard snapshots and player one's gamepad snapshots into edge-triggered menu and game
 * actions by comparing each frame with the one before. Update must run once per frame before any
 * property is read. A property is true only on the frame a key or button goes from up to down, or
 * the left stick crosses zero. The menu move and select properties also play a sound cue whenever
 * they return true.
 */
#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Fields

        public KeyboardState CurrentKeyboardState;
        public GamePadState CurrentGamePadState;

        public KeyboardState LastKeyboardState;
        public GamePadState LastGamePadState;

        #endregion

        #region Properties

        /// <summary>
        /// True for the Up key, D-pad up, or the left stick moving from at or below zero to above
        /// it, so holding the stick does not repeat.
        /// </summary>
        public bool MenuUp
        {
            get
            {
                bool keyed;

                keyed =  IsNewKeyPress(Keys.Up);

                keyed = keyed || (CurrentGamePadState.DPad.Up == ButtonState.Pressed &&

                LastGamePadState.DPad.Up == ButtonState.Released);

                keyed = keyed || (CurrentGamePadState.ThumbSticks.Left.Y > 0 &&

                LastGamePadState.ThumbSticks.Left.Y <= 0);

                // The cue plays on every read that returns true, so reading this property twice in
                // one frame plays it twice.
                if (keyed)
                {
                    ScreenManager.colMan.soundBank.PlayCue("MenuMove");
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        
        
        public bool MenuDown
        {
            get
            {
                bool keyed;

                keyed = IsNewKeyPress(Keys.Down);
                
                keyed = keyed || (CurrentGamePadState.DPad.Down == ButtonState.Pressed &&

                LastGamePadState.DPad.Down == ButtonState.Released);

                // Mirrors MenuUp: the stick counts once, as its Y value drops below zero from zero
                // or above.
                keyed = keyed || (CurrentGamePadState.ThumbSticks.Left.Y < 0 &&

                LastGamePadState.ThumbSticks.Left.Y >= 0);

                if (keyed)
                {
                    ScreenManager.colMan.soundBank.PlayCue("MenuMove");
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public bool KeyboardLeft
        {
            get { return  IsNewKeyPress(Keys.Left);  }
        }

        public bool KeyboardRight
        {
            get { return IsNewKeyPress(Keys.Right); }
        }

        /// <summary>
        /// Enter, A or Start; Start also satisfies StartGame, so a screen that reads both sees one
        /// press as both actions.
        /// </summary>
        public bool MenuSelect
        {
            get
            {
                bool select;

                select = IsNewKeyPress(Keys.Enter);

                select = select || (CurrentGamePadState.Buttons.A == ButtonState.Pressed &&
                                   LastGamePadState.Buttons.A == ButtonState.Released);

                select = select || (CurrentGamePadState.Buttons.Start == ButtonState.Pressed &&
                                   LastGamePadState.Buttons.Start == ButtonState.Released);

                if (select)
                {
                    ScreenManager.colMan.soundBank.PlayCue("MenuSelect");
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same key as MenuSelect's keyboard check, but with no gamepad input and no sound.
        /// </summary>
        public bool KeyBoardA
        {
            get { return IsNewKeyPress(Keys.Enter); }
        }

        public bool StartGame
        {
            get { return IsNewKeyPress(Keys.Space) ||
                         (CurrentGamePadState.Buttons.Start == ButtonState.Pressed && LastGamePadState.Buttons.Start == ButtonState.Released); }
        }

        public bool MenuCancel
        {
            get {
                return
                    IsNewKeyPress(Keys.Escape) ||
                (CurrentGamePadState.Buttons.B == ButtonState.Pressed &&
                 LastGamePadState.Buttons.B == ButtonState.Released) ||
                (CurrentGamePadState.Buttons.Back == ButtonState.Pressed &&
                 LastGamePadState.Buttons.Back == ButtonState.Released);
            }
        }

        /// <summary>
        /// Escape and Back also trigger MenuCancel, so one press reaches both properties.
        /// </summary>
        public bool PauseGame
        {
            get { return IsNewKeyPress(Keys.Escape)
                         || (CurrentGamePadState.Buttons.Back == ButtonState.Pressed && LastGamePadState.Buttons.Back == ButtonState.Released); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            // Moving current into last before reading makes the previous frame the baseline. On
            // the first call last becomes the default state with nothing pressed, so a key already
            // held at start counts as a new press.
            LastKeyboardState = CurrentKeyboardState;
            LastGamePadState = CurrentGamePadState;
            CurrentKeyboardState = Keyboard.GetState();
            // Only player one's gamepad is read.
            CurrentGamePadState = GamePad.GetState(PlayerIndex.One);
        }

        bool IsNewKeyPress(Keys key)
        {
            return (CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key));
        }
        #endregion
    }
}
