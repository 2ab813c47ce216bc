using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    internal class GridIO
    {
        public static int[,] OpenGrid(int level, int gX, int gY)
        {
            int[,] newGrid = new int[gX, gY];
            return newGrid;
        }

        public static bool SaveGrid(int level, int gX, int gY, int[,] grid)
        {
            return true;
        }

        public static int GetPSVer(GraphicsDevice device)
        {
            int vershion = 2;
            try
            {
                StreamReader file = new StreamReader("PSVer.txt");
                string number = ((char)file.Read()).ToString();
                vershion = System.Convert.ToInt32(number);
                file.Close();
            }
            catch { vershion = device.GraphicsDeviceCapabilities.PixelShaderVersion.Major; }
            return vershion;
        }

        static FileStream OpenTitleFile(string filename, FileMode mode, FileAccess access)
        {
            string fullpath = StorageContainer.TitleLocation + "\\" + filename;
            return File.Open(fullpath, mode, access);
        }
    }
}
