/*
 * Reads and writes level layouts as binary record files in Content\maps with a .lvl extension.
 * Each record holds x, y, type, rot, scaleX, scaleY and isStatic, and LoadLevel reads the fields
 * back in the same order and types that SaveLevel writes them. The doVisibility parameter has no
 * effect in either method.
 */
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BloomPostprocess;
using System.IO;

namespace DrasaZo
{
    partial class FloorLoader
    {
        public static FloorData[] LoadLevel(string level, bool doVisibility)
        {
            string Ext = "lvl";

            // Any exception while opening or reading makes LoadLevel return null instead of
            // throwing, so callers must handle null.
            try
            {
                using BinaryReader bR = new BinaryReader(File.Open(@"Content/maps/" + level + "." + Ext, FileMode.Open, FileAccess.Read));

                FloorData[] fD;
                fD = new FloorData[bR.BaseStream.Length / 25];
                int n = 0;
                // Reads one record per pass until the stream position reaches its length.
                while (bR.BaseStream.Position != bR.BaseStream.Length)
                {
                    fD[n].x = bR.ReadSingle();
                    fD[n].y = bR.ReadSingle();
                    fD[n].type = bR.ReadInt32();
                    fD[n].rot = bR.ReadSingle();
                    fD[n].scaleX = bR.ReadSingle();
                    fD[n].scaleY = bR.ReadSingle();
                    fD[n].isStatic = bR.ReadBoolean();
                    n++;
                }
                bR.Close();
                return fD;
            }
            catch
            {
                return null;
            }
        }

        public static void SaveLevel(string level, FloorData[] positions, int count, bool doVisibility)
        {
            string Ext = "lvl";

            // FileMode.Create replaces any existing file. Only the first count entries are
            // written, so count must not be more than positions.Length.
            BinaryWriter bW = new BinaryWriter(File.Open(@"Content/maps/" + level + "." + Ext, FileMode.Create));

            for (int i = 0; i < count; i++)
            {
                bW.Write(positions[i].x);
                bW.Write(positions[i].y);
                bW.Write(positions[i].type);
                bW.Write(positions[i].rot);
                bW.Write(positions[i].scaleX);
                bW.Write(positions[i].scaleY);
                bW.Write(positions[i].isStatic);
            }
            bW.Close();
        }
    }
}
