/*
 * Enemy that sets frame to 2 whenever its accumulated time passes the shot rate, then runs the
 * base enemy update.
 */
using Microsoft.Xna.Framework;
namespace DrasaZo
{
    public class EnemyShooter : EnemyObject
    {

        float shotTimer;
        float shotInterval;
        float shotVel;

        public EnemyShooter(float accX, float accY, float rotZ,float shotRate,float shotVel,Matrix [] bones)
            : base(new Vector2(.5f), rotZ,3,bones)
        {
            this.accX = accX;
            this.accY = accY;
            this.rotZ = rotZ;
            maxLife = 1;
            maxAcc =40;
            acc =80;
            shotTimer = 0;
            shotInterval = shotRate;
            this.shotVel = shotVel;
            bumpable = false;
        }

        public override void Update(float deltaTime,
        ref CollectionManager colMan, float decel,int objNumber)
        {
            shotTimer += deltaTime;

            // The counter resets to 0 rather than subtracting the rate, so leftover time is
            // dropped. With a rate of 1.5 at 60 updates per second, it fires on the first frame
            // past 1.5 seconds, roughly every 1.517 seconds.
            if (shotTimer > shotInterval)
            {
                shotTimer = 0;
                frame = 2;
            }


            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
