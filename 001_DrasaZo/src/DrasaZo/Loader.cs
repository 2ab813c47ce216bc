/*
 * Supplies fixed fighter data: the count is always 4, and every fighter number gets the same
 * placeholder name and description, filled field by field into a Fighter value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Serialization;//Required for using serialization
using System.IO;//Required for read write
using Box2D.Physics;

namespace DrasaZo
{
    class Loader
    {
        public static int LoadFighterCount()
        {
            return 4;
        }
        public static Fighter LoadFighter(int fighterNumber)
        {
            //info on our fighet
            Fighter fighter;
            fighter.name = "No Name";
            fighter.description = "Name failed to load check your fighters 'details.xml' file";

            return fighter;
        }
    }
}
