/*
 * Reads and writes map files made of fixed 12-byte records, each an x and a y single followed by
 * an Int32 type. LoadLevel reads from Content\Maps under the title location and returns null on
 * any exception, such as a missing file. SaveLevel writes the first count entries to a maps folder
 * relative to the working directory.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    partial class GenericLoader
    {
        public static Position<T>[] LoadLevel<T>(int level, string extension)
        {
            try
            {
                String titleLocation = StorageContainer.TitleLocation;

                string path = Path.Combine(titleLocation, "Content\\Maps\\" + level + "." + extension);
                using BinaryReader br = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));

                // The record count is the file length divided by 12, so a 36-byte file yields
                // three positions.
                Position<T>[] positions = new Position<T>[br.BaseStream.Length / 12];

                int i = 0;
                while (br.BaseStream.Position != br.BaseStream.Length)
                {
                    positions[i].x = br.ReadSingle();
                    positions[i].y = br.ReadSingle();
                    // The stored Int32 is boxed and then unboxed to T, so T must accept a boxed
                    // int; otherwise the cast throws and null is returned.
                    positions[i].type = (T)(object)br.ReadInt32();

                    i++;
                }
                br.Close();

                return positions;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void SaveLevel<T>(int level, Position<T>[] positions, int count, string extension)
        {
            BinaryWriter bw = new BinaryWriter(File.Open("Content\\Maps\\" + level + "." + extension, FileMode.Create));

            for (int i = 0; i < count; i++)
            {
                bw.Write(positions[i].x);
                bw.Write(positions[i].y);
                bw.Write((Int32)(object)(positions[i].type));
            }

            bw.Close();
        }
    }
}
