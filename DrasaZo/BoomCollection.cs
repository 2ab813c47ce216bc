/*
 * Runs a pooled explosion effect whose slots are pre-filled with BoomObject instances and reused
 * in order through count. New sets up one central blast and calls NewEmitter five times to lay
 * trails of shrinking puffs. It then records a black mark, plays a positional cue and sends a
 * physics blast with no source. NewExpander claims one slot and passes its source to the physics
 * blast. Update refreshes the per-instance matrix and colour arrays after the base update.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class BoomCollection : InstancedModelCollection
    {
        public BoomCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, "InstancedModelToon", 1, colMan)
        {
            // The constructor fills every slot up front, so the New methods only reinitialise
            // objects[count] and never allocate.
            Vector2 size = new Vector2(2);
            for (int a = 0; a < maxObjects; a++)
            {
                objects[a] = new BoomObject(size, 0, null);
            }
        }

        public void New(float size, float x, float y, float z)
        {
            BoomObject e = null;
            if (count < maxObjects)
            {
                e = (BoomObject)objects[count];
                e.IsExpander = false;
                // The visible blast is smaller than the physics size passed on below: size 8 gives
                // a 5 by 5 object.
                e.Init(new Vector2(size / 1.6f));
                base.New(x, y, z, false);

                for (int a = 0; a < 5; a++)
                {
                    NewEmitter(size, x, y, z);
                }
                Vector3 pos = new Vector3(x, y, z);
                GameStateManagement.ScreenManager.colMan.backGround.AddSkid(new Skid(pos, pos, Color.Black, 1f));
                GameStateManagement.ScreenManager.colMan.audioManager.Play3DCue("ExplodePrimary", e);
                GameStateManagement.ScreenManager.colMan.physics.AddBoom(size, pos, null);
            }
        }

        public void NewExpander(float size, float x, float y, float z, BaseObject source)
        {
            if (count < maxObjects)
            {
                GameStateManagement.ScreenManager.colMan.physics.AddBoom(size, new Vector3(x, y, z), source);
                BoomObject e = (BoomObject)objects[count];
                e.Init(new Vector2(size));
                e.IsExpander = true;
                e.source = source;
                base.New(x, y, z, false);
                e.tSize = 0;
                Vector3 pos = new Vector3(x, y, z);
            }
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            effect.Parameters["CelMap"].SetValue(GameStateManagement.ScreenManager.colMan.toonLookup);
        }

        void NewEmitter(float size, float x, float y, float z)
        {
            // For size 8, scaler is 2 and scalerDifRate is 0.2, so the ten puffs scale from 2 down
            // to 0.2 and are initialised at twice that, from 4 down to 0.4.
            float scaler = size / 4;
            float scalerDif = size / 5;
            float scalerDifRate = scaler / 10f;

            Vector3 vect = new Vector3((float)rand.NextDouble() - 0.5f, (float)rand.NextDouble() - 0.5f, (float)rand.NextDouble());
            vect.Normalize();
            Vector3 pos = new Vector3(x, y, z);
            // Sideways drift stays within plus or minus 0.05 times scalerDif, and the constant
            // -0.18 on Z bends each trail further downward each step; vect is not normalised again
            // after these additions.
            Vector3 accel = new Vector3(((float)rand.NextDouble() - 0.5f) * scalerDif * 0.1f, ((float)rand.NextDouble() - 0.5f) * scalerDif * 0.1f, -0.18f);
            int maxSteps = 10;
            for (int a = 0; a < maxSteps; a++)
            {
                // The capacity check runs for each puff, so a trail is cut short once the pool
                // fills.
                if (count < maxObjects)
                {
                    float scale = scaler - scalerDifRate * a;
                    ((BoomObject)objects[count]).IsExpander = false;
                    ((BoomObject)objects[count]).Init(new Vector2(scale * 2));

                    pos.X += vect.X * size * scale;
                    pos.Y += vect.Y * size * scale;
                    pos.Z += vect.Z * size * scale;
                    vect.X += accel.X;
                    vect.Y += accel.Y;
                    vect.Z += accel.Z;

                    base.New(pos.X, pos.Y, pos.Z, false);
                }
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            UpdateMatrixArrays();
            UpdateColourArrays();
        }

    }
}
