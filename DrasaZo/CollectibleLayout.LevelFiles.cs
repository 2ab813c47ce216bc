/*
 * Gives the editor its view of the collectibles held in the shared CollectionManager. It saves
 * each live collectible's position and integer subtype through GenericLoader with the col
 * extension, and recreates the collectibles from such a file.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Serialization;//Required for using serialization
using System.IO;//Required for read write
using Box2D.Physics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public partial class CollectibleLayout
    {
        public void SaveLevel(int level)
        {
            // Sized by the live count, so slot i of objects maps to record i and nothing past the
            // live range is written.
            Position<int>[] positions = new Position<int>[colMan.collectibles.count];


            for (int i = 0; i < colMan.collectibles.count; i++)
            {
                BaseObject collectible = colMan.collectibles.objects[i];
                positions[i].x = collectible.x;
                positions[i].y = collectible.y;
                positions[i].type = collectible.subType;
            }
            GenericLoader.SaveLevel(level, positions, positions.Length, "col");
        }
        public void LoadLevel(int level)
        {
            //clear out any old collectibles

            Position<int>[] positions = GenericLoader.LoadLevel<int>(level, "col");

            // A null result leaves the existing collectibles untouched; otherwise the collection
            // is emptied first so loaded items replace, rather than add to, the old ones.
            if (positions != null)
            {
                colMan.collectibles.Reset();

                int count = positions.Length;
                for (int i = 0; i < count; i++)
                {
                    Position<int> pos = positions[i];
                    colMan.collectibles.New(pos.x, pos.y, 0, pos.type);
                }
            }
        }
    }
}
