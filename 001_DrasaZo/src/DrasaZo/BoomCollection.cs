/*
 * Spawns explosions as clusters of model objects. New places three full-size bursts, each offset
 * by up to 1 unit on each axis from the given point. It then starts ten trails of shrinking puffs
 * at that point. Every spawn writes into the next free slot before base.New positions it, and
 * spawns are dropped once count reaches maxObjects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    public class BoomCollection : ModelCollection
    {
        public BoomCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            :base(device, textureName, maxObjects, "BoomPerPixel", 1, colMan)
        {
        }

        public void New(float size, float x, float y, float z)
        {
            for (int i = 0; i < 3; i++)
            {
                if (count < maxObjects)
                {
                    objects[count] = new BoomObject(new Vector2(size), 0, GetBones(0));
                    float f = 1.0f;
                    base.New(x + (float)rand.NextDouble() * f, y + (float)rand.NextDouble() * f, z + (float)rand.NextDouble() * f, false);
                }
            }

            for (int i = 0; i < 10; i++)
            {
                NewEmitter(size * 0.75f, x, y, z);
            }
        }

        private void NewEmitter(float size, float x, float y, float z)
        {
            // Each trail's starting size falls between 75% and 100% of the size passed in.
            float s = size - (float)rand.NextDouble() * size * 0.25f;

            float step = s / 10;
            // Each component lies in [-0.5, 0.5), so trails head off in random directions and at
            // random speeds.
            Vector3 dir = new Vector3(((float)rand.NextDouble() - 0.5f) , ((float)rand.NextDouble() - 0.5f), ((float)rand.NextDouble() - 0.5f));

            Vector3 pos = new Vector3(x, y, z);
            Vector3 velInc = new Vector3(
                ((float)rand.NextDouble() - 0.5f) * s * 0.1f,
                ((float)rand.NextDouble() - 0.5f) * s * 0.1f, 
                ((float)rand.NextDouble() - 0.5f) * s * 0.1f);

            // Each trail gets 3 to 6 puffs.
            int spawns = (3 + rand.Next(4));
            for (int i = 0; i < spawns; i++)
            {
                if (count < maxObjects)
                {
                    // The puffs shrink by a tenth of the starting size each step. With s = 4, they
                    // measure 4, 3.6, 3.2, and so on, and each puff moves farther along the
                    // direction by its own size.
                    float ss = s - step * i;
                    objects[count] = new BoomObject(new Vector2(ss), 0, GetBones(0));
                    pos.X += dir.X * ss;
                    pos.Y += dir.Y * ss;
                    pos.Z += dir.Z * ss;
                    // The direction drifts by the same random increment after every puff, which
                    // bends the trail instead of leaving it straight.
                    dir.X += velInc.X;
                    dir.Y += velInc.Y;
                    dir.Z += velInc.Z;
                    base.New(pos.X, pos.Y, pos.Z, false);
                }
            }
            
        }

    }
}
