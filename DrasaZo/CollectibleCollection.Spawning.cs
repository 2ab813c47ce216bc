/*
 * Pools collectibles the same way as the power-up pool: New replaces the next free slot with a
 * CollectibleObject of the given type before the base class positions it.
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
    public partial class CollectibleCollection
    {

        public void New(float x, float y, float z, int type)
        {
            // Spawn requests are ignored once count reaches maxObjects.
            if (count < maxObjects)
            {
                objects[count] = new CollectibleObject(1, type);
                base.New(x, y, z, false);
            }
        }
    }
}
