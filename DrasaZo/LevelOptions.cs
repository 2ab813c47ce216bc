/*
 * Maps level names either to a pair of lighting colours or to a flag for using texture colours,
 * and looks up the entry for the level currently set in the game options. The entries live in a
 * static dictionary that the LevelOptions constructor fills, and any level without an entry falls
 * back to DefaultDef.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public struct LevelDef
    {   
        public Vector4 Col0;
        public Vector4 Col1;
        public bool DoTextureColours;

        public LevelDef(Vector4 c0, Vector4 c1)
        {
            Col0 = c0;
            Col1 = c1;
            DoTextureColours = false;
        }

        /// <summary>
        /// Both colours are set to white and DoTextureColours to true.
        /// </summary>
        public LevelDef(bool doTextureColours)
        {
            Col0 = Color.White.ToVector4();
            Col1 = Color.White.ToVector4();
            DoTextureColours = true;
        }
    
    }



    public class LevelOptions
    {
        /// <summary>
        /// Static and filled through the indexer in the constructor, so building another
        /// LevelOptions overwrites the same keys instead of throwing; until an instance exists it
        /// is empty and every lookup returns DefaultDef.
        /// </summary>
        public static Dictionary<string, LevelDef> Dic = new Dictionary<string, LevelDef>();
        public static LevelDef DefaultDef = new LevelDef(Color.White.ToVector4(), Color.Salmon.ToVector4());

        public LevelOptions()
        {
            // Testing
            Dic["0"] = new LevelDef(Color.White.ToVector4(), Color.Red.ToVector4());

            // Alien
            Dic["2"] = new LevelDef(new Color(147, 214, 0, 255).ToVector4(), new Color(255, 255, 0, 255).ToVector4());
           
            // Candyland
            Dic["4"] = new LevelDef(new Color(0, 60, 0, 255).ToVector4(), new Color(0, 120, 0, 255).ToVector4());

            // WildElements
            Dic["5"] = new LevelDef(Color.White.ToVector4(), new Color(255, 168, 0, 255).ToVector4());

            // 7 Tribal doesn't have any difference in lighting
            Dic["7"] = new LevelDef(true);

            // Battle Racing 0-0 Doesn't have any difference in lighting
            Dic["B0"] = new LevelDef(true);

            // Battle Racing 1-0 Doesn't have any difference in lighting
            Dic["B1"] = new LevelDef(true);

        }

        public LevelDef CurrentLevelDef
        {
            get
            {
                string lvlName = GameStateManagement.ScreenManager.colMan.options.CurrentLevel;
                // CurrentLevel must not be null, since Dictionary.ContainsKey throws on a null
                // key.
                if (!Dic.ContainsKey(lvlName))
                {
                    return DefaultDef;
                }
                return Dic[lvlName];
            }
        }

    }
}
