/*
 * Adds collectible objects to a model collection drawn with the PerPixelToon effect, optionally
 * giving each one a random sideways scatter.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GameStateManagement;
namespace DrasaZo
{
    public partial class CollectibleCollection : ModelCollection
    {

        public CollectibleCollection(GraphicsDevice device,
            string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects,
                       "PerPixelToon",8, colMan)
        {
            for (int i = 0; i < typeCount; i++)
            {
                // Every sub-type is drawn with technique 4.
                techniques[i] = 4;
            }

        }


        public void New(float x, float y, float z, CollectibleType type, bool scatter)
        {
            // Coins are refused only when the shop is off and edit mode is off; any other type
            // passes. When the collection is full (count equals maxObjects), the request is
            // dropped.
            if (count < maxObjects && ((ScreenManager.colMan.options.ShopEnabled == true) 
                || ScreenManager.colMan.InEditMode || (ScreenManager.colMan.options.ShopEnabled == false && type  != CollectibleType.coin)))
            {
                // Placed in the next free slot before base.New is called. The enum value becomes
                // the object's sub-type.
                objects[count] = new CollectibleObject(1f, (int)type, null);
                CollectibleObject newCollectible = objects[count] as CollectibleObject;

                // The z position is raised by 0.25.
                base.New(x, y, z + .25f, false);

                if (scatter)
                {
                    // Example: a draw of 37 gives (100 - 37) / 10 = 6.3, and a draw of 150 gives
                    // -5.
                    newCollectible.body.velocity.X =
                        (100 - ScreenManager.colMan.rand.Next(200)) / 10f;
                    newCollectible.body.velocity.Y =
                        (100 - ScreenManager.colMan.rand.Next(200)) / 10f;
                    // Only scattered collectibles get accZ set here. Unscattered ones keep the
                    // value from their constructor.
                    newCollectible.accZ = 15;
                }
            }
        }
    }
}
