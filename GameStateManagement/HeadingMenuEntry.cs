using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// A disabled menu entry shown as a heading.
    /// </summary>
    public class HeadingMenuEntry : MenuEntry
    {
        public HeadingMenuEntry(string name)
            : base(name)
        {
            IsHeading = true;
            IsEnabled = false;
        }
    }

}
