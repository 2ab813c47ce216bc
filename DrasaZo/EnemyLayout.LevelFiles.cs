/*
 * Gives the editor its view of the enemies held in the shared CollectionManager. It saves a
 * level's live enemies as position-and-type records through GenericLoader with the eny extension,
 * and rebuilds them from such a file.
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
    public partial class EnemyLayout
    {
        public void SaveLevel(int level)
        {
            // Only the first count slots of enemies.objects are live, so the array is sized by
            // count and slot i maps to record i; subType is stored cast to EnemyType.
            Position<EnemyType>[] positions = new Position<EnemyType>[colMan.enemies.count];


            for (int i = 0; i < colMan.enemies.count; i++)
            {
                BaseObject enemy = colMan.enemies.objects[i];
                positions[i].x = enemy.x;
                positions[i].y = enemy.y;
                positions[i].type = (EnemyType)enemy.subType;
            }
            GenericLoader.SaveLevel(level, positions, positions.Length, "eny");
        }
        public void LoadLevel(int level)
        {
            //clear out any old enemies
            
            Position<EnemyType>[] positions = GenericLoader.LoadLevel<EnemyType>(level, "eny");

            // If no layout comes back, the enemies already in the collection stay as they are;
            // otherwise the collection is reset before the saved enemies are recreated in file
            // order.
            if (positions != null)
            {
                colMan.enemies.Reset();

                int count = positions.Length;
                for (int i = 0; i < count; i++)
                {
                    Position<EnemyType> pos = positions[i];
                    colMan.enemies.New(pos.x, pos.y, 0, pos.type, 1, 0, 1, 0);
                }
            }
        }
    }
}
