namespace DrasaZo
{
    partial class GenericLoader
    {
        public static Position<T>[] LoadLevel<T>(string level, string extension)
        {

            try
            {
                string path = System.IO.Path.Combine(Microsoft.Xna.Framework.Storage.StorageContainer.TitleLocation, "Content/maps/" + level + "." + extension);
                using System.IO.BinaryReader fs = new System.IO.BinaryReader(System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                Position<T>[] pos = new Position<T>[fs.BaseStream.Length / (3 * 4 + 4)];
                int current = 0;
                while (fs.BaseStream.Position != fs.BaseStream.Length)
                {
                    pos[current].x = fs.ReadSingle();
                    pos[current].y = fs.ReadSingle();
                    pos[current].rot = fs.ReadSingle();
                    pos[current].type = (T)(object)fs.ReadInt32();
                    current++;
                }
                fs.Close();

                return pos;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public static void SaveLevel<T>(string level, Position<T>[] positions, int count, string extension)
        {
            System.IO.BinaryWriter fs = new System.IO.BinaryWriter(System.IO.File.Open("Content/maps/" + level + "." + extension, System.IO.FileMode.Create));
            for (int i = 0; i < count; i++)
            {
                fs.Write(positions[i].x);
                fs.Write(positions[i].y);
                fs.Write(positions[i].rot);
                fs.Write((int)(object)positions[i].type);
            }
            fs.Close();
        }
    }
}
