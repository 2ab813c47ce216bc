/*
 * Reports a fixed fighter count of four and returns a placeholder fighter whose text says loading
 * failed.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    internal class Loader
    {
        public static int LoadFighterCount()
        {
            return 4;
        }

        public static Fighter LoadFighter(int fighterNumber)
        {
            // The fighter is filled in field by field without new, so every field must be assigned
            // before it is returned.
            Fighter info;

            info.name = "No Name";
            info.description = "Name failed to load check your fighters 'details.xml' file";

            return info;
        }
    }
}
