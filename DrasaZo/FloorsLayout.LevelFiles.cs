/*
 * Implements the level editor's floor-layout tool. It converts the floors in colMan into FloorData
 * records for FloorLoader to save, and rebuilds that collection from a loaded file.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Box2D.Physics;
#endregion

namespace DrasaZo
{
    public partial class FloorsLayout
    {

        /// <summary>
        /// Builds one FloorData per live floor, so a collection with count 3 writes three records.
        /// Each entry below count is read as a FloorsObject, and indexing the struct array assigns
        /// the fields in place.
        /// </summary>
        public void SaveLevel(int level)
        {
            FloorData[] floorData = new FloorData[colMan.floors.count];

            for (int i = 0; i < colMan.floors.count; i++)
            {
                FloorsObject floor = colMan.floors.objects[i] as FloorsObject;
                floorData[i].x = floor.x;
                floorData[i].y = floor.y;
                floorData[i].type = floor.subType;
                floorData[i].rot = floor.rotZ;
                floorData[i].scaleX = floor.sizeX;
                floorData[i].scaleY = floor.sizeY;
                floorData[i].isStatic = floor.isStatic;
            }

            FloorLoader.SaveLevel(level, floorData, floorData.Length);
        }

        public void LoadLevel(int level)
        {
            FloorData[] floorData = FloorLoader.LoadLevel(level);
            // A null result leaves the current floors untouched. Only a successful load clears the
            // collection, then re-adds every record in file order.
            if (floorData != null)
            {
                colMan.floors.Reset();

                int length = floorData.Length;
                for (int i = 0; i < length; i++)
                {
                    colMan.floors.New(floorData[i]);
                }
            }
        }
    }
}
