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
    public partial class InputState
    {
        #region Fields
        public GamePadState CurrentGamePadState;
        public GamePadState LastGamePadState;

        #endregion

        #region Properties
        #endregion

        #region Methods
        #endregion
    }
}
