/*
 * Reads and writes map files of 16-byte records, each an x, y and rotation single followed by an
 * Int32 type, named by a level string under Content/maps. LoadLevel returns null on any exception;
 * SaveLevel writes the first count entries relative to the working directory.
 */
namespace DrasaZo
{
    partial class GenericLoader
    {
        public static Position<T>[] LoadLevel<T>(string level, string extension)
        {

            try
            {
                string path = System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, "Content/maps/" + level + "." + extension);
                using System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                // 3 * 4 + 4 is 16 bytes per record, so a 48-byte file gives three positions. A
                // trailing partial record makes a read throw, and the method then returns null.
                Position<T>[] positions = new Position<T>[reader.BaseStream.Length / (3 * 4 + 4)];
                int current = 0;
                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    positions[current].x = reader.ReadSingle();
                    positions[current].y = reader.ReadSingle();
                    positions[current].rot = reader.ReadSingle();
                    // T must unbox from a boxed int; otherwise the cast throws and null is
                    // returned.
                    positions[current].type = (T)(object)reader.ReadInt32();
                    current++;
                }
                reader.Close();

                return positions;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public static void SaveLevel<T>(string level, Position<T>[] positions, int count, string extension)
        {
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(System.IO.File.Open("Content/maps/" + level + "." + extension, System.IO.FileMode.Create));
            for (int i = 0; i < count; i++)
            {
                writer.Write(positions[i].x);
                writer.Write(positions[i].y);
                writer.Write(positions[i].rot);
                writer.Write((int)(object)positions[i].type);
            }
            writer.Close();
        }
    }
}
