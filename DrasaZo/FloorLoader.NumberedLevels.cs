/*
 * Reads and writes floor layouts as flat binary files of fixed 25-byte records, one FloorData per
 * floor, in the order x, y, type, rot, scaleX, scaleY, isStatic. LoadLevel turns a level file back
 * into an array, and SaveLevel writes the first count entries of an array in that same order. The
 * two must stay in step field for field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Serialization;//Required for using serialization
using System.IO;//Required for read write
using Box2D.Physics;

namespace DrasaZo
{ 
    partial class FloorLoader
    {
        public static FloorData[] LoadLevel(int level)
        {
            string extension = "lvl";
            try
            {

                using BinaryReader br = new BinaryReader(File.Open("Content\\maps\\" + level + "." + extension, FileMode.Open));

                //dynamic variables for reading in the file
                int arrayCount = (int)(br.BaseStream.Length / 25);
                // A record is six 4-byte values plus a 1-byte bool, 25 bytes, so a 250-byte file
                // gives 10 records. With a trailing partial record the loop runs past the array,
                // and the catch turns that into null.
                FloorData[] posArray = new FloorData[arrayCount];

                //read to end of file
                int i = 0;
                while (br.BaseStream.Position != br.BaseStream.Length)
                {
                    //read in the floor info
                    posArray[i].x = br.ReadSingle();
                    posArray[i].y = br.ReadSingle();
                    posArray[i].type = br.ReadInt32();
                    posArray[i].rot = br.ReadSingle();
                    posArray[i].scaleX = br.ReadSingle();
                    posArray[i].scaleY = br.ReadSingle();
                    posArray[i].isStatic = br.ReadBoolean();
                    i++; //move onto next record
                }
                br.Close();
                return posArray;
            }
            catch
            {
                // Any failure, including a missing level file, returns null instead of throwing,
                // so callers must check for null.
                return null;
            }
        }
        public static void SaveLevel(int level, FloorData[] positions, int count)
        {
            string extension = "lvl";

            // Creates or overwrites the file under Content\maps relative to the working directory,
            // where LoadLevel reads; count, not positions.Length, limits how many records go out.
            BinaryWriter bw = new BinaryWriter(File.Open("Content\\maps\\" + level + "." + extension, FileMode.Create));

            //write out each positions individually
            for (int i = 0; i < count; i++)
            {
                bw.Write(positions[i].x);
                bw.Write(positions[i].y);
                bw.Write(positions[i].type);
                bw.Write(positions[i].rot);
                bw.Write(positions[i].scaleX);
                bw.Write(positions[i].scaleY);
                bw.Write(positions[i].isStatic);
            }
            bw.Close();
        }
    }
}
