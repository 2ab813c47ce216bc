/*
 * Creates bullets of every type in the next slot of a fixed-capacity collection. Each bullet gets
 * a velocity along the firing direction plus a random deviation that depends on its type, and is
 * placed just ahead of the muzzle. Heavy player weapons also push the firing player backward and
 * play a firing cue. Requests are ignored once count reaches maxObjects.
 */
using DrasaZo;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace DrasaZo
{
    public partial class BulletCollection
    {

        public void New(float x, float y, float z, float accX, float accY, float rotation, float vel, float barrelSize, BulletType bullType, int playerSource, ref CollectionManager colMan)
        {
            if (count < maxObjects)
            {
                float dev1 = 0, dev2 = 0;
                // rotation is in degrees, and the direction is (-sin, cos), so 0 fires along +Y
                // and 90 along -X.
                float rad = MathHelper.ToRadians(rotation);
                float x1 = -(float)Math.Sin(rad);
                float y1 = (float)Math.Cos(rad);


                switch (bullType)
                {
                    case BulletType.Focus1:
                        objects[count] = new PlayerBullet(0.25f, 0, playerSource);
                       
                        // The deviation is uniform within plus or minus half the multiplier:
                        // Focus1 varies by up to 1.5 on each axis, narrowing to 1, 0.75 and 0.5
                        // for Focus2 to Focus4.
                        dev1 = ((float)rand.NextDouble() - 0.5f) * 3.0f;
                        dev2 = ((float)rand.NextDouble() - 0.5f) * 3.0f;
                        break;
                    case BulletType.Focus2:
                        objects[count] = new PlayerBullet(0.25f,1,playerSource);
                        dev1 = ((float)rand.NextDouble() - 0.5f) * 2.0f;
                        dev2 = ((float)rand.NextDouble() - 0.5f) * 2.0f;
                        break;
                    case BulletType.Focus3:
                        objects[count] = new PlayerBullet(0.25f,2,playerSource);
                        dev1 = ((float)rand.NextDouble() - 0.5f) * 1.5f;
                        dev2 = ((float)rand.NextDouble() - 0.5f) * 1.5f;
                        break;
                    case BulletType.Focus4:
                        objects[count] = new PlayerBullet(0.25f,3,playerSource);
                        dev1 = ((float)rand.NextDouble() - 0.5f) * 1f;
                        dev2 = ((float)rand.NextDouble() - 0.5f) * 1f;
                        break;
                    // Spread1, Spread3 and Spread4 fly with no random deviation; only Spread2 gets
                    // the 1.5 jitter.
                    case BulletType.Spread1:
                        objects[count] = new SpreadBullet(4,playerSource);
                        dev1 = 0f;
                        dev2 = 0f;
                        break;
                    case BulletType.Spread2:
                        objects[count] = new SpreadBullet(5,playerSource);
                        dev1 = ((float)rand.NextDouble() - 0.5f) * 3.0f;
                        dev2 = ((float)rand.NextDouble() - 0.5f) * 3.0f;  
                        break;
                    case BulletType.Spread3:
                        objects[count] = new SpreadBullet(6,playerSource);
                        dev1 = 0f;
                        dev2 = 0f;  
                        break;
                    case BulletType.Spread4:
                        objects[count] = new SpreadBullet(7,playerSource);
                        dev1 = 0f;
                        dev2 = 0f;  
                        break;
                    case BulletType.Bounce:
                        objects[count] = new BulletBig(playerSource);
                        // Recoil pushes the firing player's acceleration opposite the shot, by 10
                        // for Bounce, 20 for Wave, 40 for Ninja and 5 for Rocket, so playerSource
                        // must index an existing player.
                        colMan.players.objects[playerSource].accX -= x1 * 10;
                        colMan.players.objects[playerSource].accY -= y1 * 10;
                        colMan.soundBank.PlayCue("ShootBounce");
                        break;
                    case BulletType.Wave:
                        objects[count] = new BulletWave(playerSource);
                        colMan.players.objects[playerSource].accX -= x1 * 20;
                        colMan.players.objects[playerSource].accY -= y1 * 20;
                        
                        colMan.soundBank.PlayCue("ShootWave");
                        break;
                    case BulletType.Ninja:
                        objects[count] = new BulletNinja(playerSource);
                        colMan.players.objects[playerSource].accX -= x1 * 40;
                        colMan.players.objects[playerSource].accY -= y1 * 40;
                        colMan.soundBank.PlayCue("ShootNinja");
                        break;
                    case BulletType.Rocket:
                        objects[count] = new BulletRocket(playerSource);
                        colMan.players.objects[playerSource].accX -= x1 * 5;
                        colMan.players.objects[playerSource].accY -= y1 * 5;
                        colMan.soundBank.PlayCue("ShootRocket");
                        break;
                    // Enemy bullets get no deviation, no recoil and no firing cue.
                    case BulletType.Enemy1:
                        objects[count] = new EnemyBullet(BulletType.Enemy1);

                        break;
                    case BulletType.Enemy2:
                        objects[count] = new EnemyBullet(BulletType.Enemy2);
                        break;
                    case BulletType.Enemy3:
                        objects[count] = new EnemyBullet(BulletType.Enemy3);
                        // Replaces the life of 1 set in the EnemyBullet constructor.
                        objects[count].maxLife = 3;
                        break;
                    case BulletType.Enemy4:
                        objects[count] = new EnemyBullet(BulletType.Enemy4);
                        break;
                    default:
                        break;
                }
                BulletObject bullet = (objects[count] as BulletObject);
                // The deviation is added after scaling, so it does not depend on speed: at vel 50
                // each velocity component of a Focus1 shot still varies by at most 1.5.
                bullet.body.velocity.X = x1 * vel + dev1;
                bullet.body.velocity.Y = y1 * vel + dev2;
                // rotZ keeps the angle in degrees.
                objects[count].rotZ = rotation;

                // The spawn point sits barrelSize along the firing direction plus up to one
                // 0.016-second step of travel; barrelSize 1 and vel 50 give an offset between 1
                // and 1.8.
                float extra = barrelSize + (float)rand.NextDouble() * (vel) * 0.016f;

                base.New(x + x1 * extra, y + y1 * extra, z, false);
            }
        }
    }
}
