/*
 * Stores level tile grids as raw Int32 values in maps\<level>.map, read and written row by row (y
 * outer, x inner) with no header, so the caller's gX and gY must match the file. A grid that can't
 * be read is filled with random tiles instead. GetPSVer picks a pixel shader major version,
 * preferring the first character of PSVer.txt over the device's capabilities.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    /// <summary>
    /// Grid I/O.
    /// </summary>
    class GridIO
    {
        /// <summary>
        /// Opens the grid.
        /// </summary>
        /// <returns>The grid.</returns>
        /// <param name="level">Level.</param>
        /// <param name="gX">G x.</param>
        /// <param name="gY">G y.</param>
        public static int[,] OpenGrid(int level, int gX, int gY)
        {
            int[,] grid = new int[gX, gY];
            // Random() is seeded from the clock, so two fallback grids made within the same tick
            // come out identical.
            Random rand = new Random();
            try
            {
                // Each cell is a 4-byte little-endian integer, so a 20 × 15 grid needs 1200 bytes.
                using BinaryReader br = new BinaryReader(File.Open("maps\\" + level + ".map", FileMode.Open));
                for (int y = 0; y < gY; y++)
                {
                    for (int x = 0; x < gX; x++)
                    {
                        grid[x, y] = br.ReadInt32();
                    }
                }
                br.Close();
            }
            catch
            {
                // Any read failure refills every cell, including a file too short for gX × gY
                // cells, so partly read values never survive. Each cell gets 0 to 3.
                for (int x = 0; x < gX; x++)
                {
                    for (int y = 0; y < gY; y++)
                    {
                        grid[x, y] = (int)(rand.NextDouble() * 4d);
                    }
                }
            }
            return grid;
        }

        /// <summary>
        /// Saves the grid.
        /// </summary>
        /// <returns><c>true</c>, if grid was saved, <c>false</c> otherwise.</returns>
        /// <param name="level">Level.</param>
        /// <param name="gX">G x.</param>
        /// <param name="gY">G y.</param>
        /// <param name="grid">Grid.</param>
        public static bool SaveGrid(int level, int gX, int gY, int[,] grid)
        {
            BinaryWriter bw = new BinaryWriter(File.Open("maps\\" + level + ".map", FileMode.OpenOrCreate));
            for (int y = 0; y < gY; y++)
            {
                for (int x = 0; x < gX; x++)
                {
                    bw.Write(grid[x, y]);
                }
            }
            bw.Close();

            // Returns true on every path that completes; a failed open or write throws instead of
            // returning false.
            return true;
        }

        /// <summary>
        /// Gets the PSV er.
        /// </summary>
        /// <returns>The PSV er.</returns>
        /// <param name="device">Device.</param>
        public static int GetPSVer(GraphicsDevice device)
        {
            int psVer = 2;

            try
            {
                using StreamReader sr = new StreamReader("PSVer.txt");
                // Only the first character is read, so "30" gives 3. An empty or non-digit file
                // makes Convert throw and falls back to the device.
                string psVerStr = ((char)sr.Read()).ToString();
                psVer = Convert.ToInt32(psVerStr);
                sr.Close();
            }
            catch
            {
                // Uses the major part of the device's pixel shader version, for example 3 for
                // version 3.0.
                var shaderVersion = device.GraphicsDeviceCapabilities.PixelShaderVersion;
                psVer = shaderVersion.Major;
            }

            return psVer;
        }

        /// <summary>
        /// Opens the title file.
        /// </summary>
        /// <returns>The title file.</returns>
        /// <param name="filename">Filename.</param>
        /// <param name="mode">Mode.</param>
        /// <param name="access">Access.</param>
        static FileStream OpenTitleFile(string filename, FileMode mode, FileAccess access)
        {
            // Use the TitleLocation property from StorageContainer to generate a path to
            // an external folder that we can read from or write to.
            string path = StorageContainer.TitleLocation + "\\" + filename;

            return File.Open(path, mode, access);
        }
    }
}
