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
