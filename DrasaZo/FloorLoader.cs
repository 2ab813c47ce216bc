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
            string extension = "lvl";

            // Any exception while opening or reading makes LoadLevel return null instead of
            // throwing, so callers must handle null.
            try
            {
                using BinaryReader reader = new BinaryReader(File.Open(@"Content/maps/" + level + "." + extension, FileMode.Open, FileAccess.Read));

                FloorData[] floors;
                floors = new FloorData[reader.BaseStream.Length / 25];
                int n = 0;
                // Reads one record per pass until the stream position reaches its length.
                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    floors[n].x = reader.ReadSingle();
                    floors[n].y = reader.ReadSingle();
                    floors[n].type = reader.ReadInt32();
                    floors[n].rot = reader.ReadSingle();
                    floors[n].scaleX = reader.ReadSingle();
                    floors[n].scaleY = reader.ReadSingle();
                    floors[n].isStatic = reader.ReadBoolean();
                    n++;
                }
                reader.Close();
                return floors;
            }
            catch
            {
                return null;
            }
        }

        public static void SaveLevel(string level, FloorData[] positions, int count, bool doVisibility)
        {
            string extension = "lvl";

            // FileMode.Create replaces any existing file. Only the first count entries are
            // written, so count must not be more than positions.Length.
            BinaryWriter writer = new BinaryWriter(File.Open(@"Content/maps/" + level + "." + extension, FileMode.Create));

            for (int i = 0; i < count; i++)
            {
                writer.Write(positions[i].x);
                writer.Write(positions[i].y);
                writer.Write(positions[i].type);
                writer.Write(positions[i].rot);
                writer.Write(positions[i].scaleX);
                writer.Write(positions[i].scaleY);
                writer.Write(positions[i].isStatic);
            }
            writer.Close();
        }
    }
}
