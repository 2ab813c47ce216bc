/*
 * Pools power-ups: every slot is prefilled with a placeholder PowerUpObject, and New swaps a fresh
 * one of the requested type into the next free slot before the base class places it.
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
    public class PowerUpCollection:BaseCollection
    {
        public PowerUpCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan):
            base(device, textureName, maxObjects, 4, 4, 1, "ffeffect", colMan)
        {
            objects = new PowerUpObject[maxObjects];

            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new PowerUpObject(0.15f, PowerUpType.Focus);
            }
        }

        public void New(float x, float y, float z, PowerUpType powerUpType)
        {
            // When the pool is full the request is dropped. Each new power-up gets a random accX
            // and accY in the range 0 to 1.
            if (count < maxObjects)
            {
                objects[count] = new PowerUpObject(1, powerUpType);
                objects[count].accX = (float)rand.NextDouble();
                objects[count].accY = (float)rand.NextDouble();

                base.New(x, y, z, false);
            }
        }
    }
}
