/*
 * Holds the data for one menu line: its display name and flags for whether it can be selected,
 * whether it shows as a heading and whether it is locked in trial mode. Each constructor sets the
 * name and the flags it takes, leaving the rest at their field defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;


namespace GameStateManagement
{
    /// <summary>
    /// A single entry in a menu.
    /// </summary>
    public class MenuEntry
    {
        public string Name;
        public bool IsEnabled = true;
        public bool IsHeading = false;
        public bool IsTrialLocked = false;

        public MenuEntry(string name)
        {
            Name = name;
        }

        public MenuEntry(string name, bool isEnabled)
        {
            Name = name;
            IsEnabled = isEnabled;
        }

        public MenuEntry(string name, bool isEnabled, bool isTrialLocked)
        {
            Name = name;
            IsEnabled = isEnabled;
            IsTrialLocked = isTrialLocked;
        }
    }
}
