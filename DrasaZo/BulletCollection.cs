/*
 * Spawns projectiles into a fixed-size pool of bullet objects shared by every firing craft, and
 * silences them when the pool is reset. New builds a BulletObject in the next free slot and turns
 * a heading in degrees into a velocity. It copies owner, spin and colour from the source, then
 * passes a muzzle point ahead of the source to the base collection's New to place it. Reset clears
 * the base collection first and then stops any sound each bullet still holds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DrasaZo
{
    public partial class BulletCollection : ModelCollection
    {
        //Collection of bullets for all firing crafts
        public BulletCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, "PerPixelToon", 5, colMan)
        {
            techniques[3] = 1; //Hide backside
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
        }

        public void New(float x, float y, float z, float accX, float accY, float rotation, float vel, float barrelSize, BulletType bullType, BaseObject playerSource, Vector4 sourceColour, int target)
        {
            // When the pool is full the shot is dropped without any effect.
            if (count < maxObjects)
            {
                float extraVelX = 0;
                float extraVelY = 0;
                float rotRadians = MathHelper.ToRadians(rotation);
                // A heading of 0 degrees points along +Y; at 90 degrees rotX is -1 and rotY is 0,
                // so the bullet travels along -X.
                float rotX = -(float)Math.Sin(rotRadians);
                float rotY = (float)Math.Cos(rotRadians);

                // The object is created in slot count before base.New is called, so the base call
                // places this object rather than an older one.
                objects[count] = new BulletObject(1.5f, (int)bullType, null);
                BulletObject bul = objects[count] as BulletObject;

                bul.source = playerSource;
                bul.velocity = vel;
                bul.tickCount = 0;
                // Only player sources pass on their number and spin; any other source gets
                // playerNumber -1 and keeps the default angular velocity.
                if (playerSource is PlayerObject)
                {
                    bul.body.playerNumber = ((PlayerObject)playerSource).pNumber;
                    bul.body.angularVelocity = ((PlayerObject)playerSource).body.angularVelocity;
                    
                }
                else
                    bul.body.playerNumber = -1;
                //Bullet damage could be enhanced by powerups
                bul.power = 1;
                bul.subType = (int)bullType;
                bul.target = target;
                bul.body.velocity.X = rotX * vel + extraVelX;
                bul.body.velocity.Y = rotY * vel + extraVelY;
                bul.body.rotation = rotRadians;

                // The spawn point lies between barrelSize and barrelSize + vel * 0.016 along the
                // heading; for barrelSize 2 and vel 50 it falls at a random distance from 2 to
                // 2.8.
                float finalBarrelSize = barrelSize + (float)rand.NextDouble() * vel * 0.016f;
                bul.maskColour = sourceColour;
                base.New(x + (rotX * (finalBarrelSize)), y + (rotY * (finalBarrelSize)), z, false);
            }
        }

        public override void Reset()
        {
            base.Reset();
            BaseObject bb;
            BulletObject bul;
            // Every slot is visited, and the as-cast skips null slots and anything that is not a
            // BulletObject.
            foreach (BaseObject b in objects)
            {
                bb = b as BulletObject;
                if (bb != null)
                {
                    bul = b as BulletObject;
                    bul.StopSound();
                }
            }
        }
    }
}
