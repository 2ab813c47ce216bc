/*
 * An enemy turret that fires a rocket on a fixed timer, but only while the game state is Race.
 * Movement, physics and animation are left to the base EnemyObject update, which runs after the
 * firing check.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public partial class EnemyTurret : EnemyObject
    {
        private float shotTimer;
        private float shotInterval;
        private float shotVel;

        /// <summary>
        /// shotRate is the number of seconds between shots. maxLife 1 and body mass 100 make it a
        /// heavy, one-hit enemy.
        /// </summary>
        public EnemyTurret(float accX, float accY, float rotZ, float shotRate, float shotVel, Matrix[] bones) :
            base(new Vector2(1), rotZ, 5, bones)
        {
            this.accX = accX;
            this.accY = accY;
            maxLife = 1;
            maxAcc = 40;
            acc = 80;
            
            shotTimer = 0;
            shotInterval = shotRate;
            this.shotVel = shotVel;
            bumpable = true;
            doRotation = true;
            aniRate = 0;
            body.mass = 100;
            isMasked = false;

        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            if (colMan.options.State == GameState.Race)
            {
                shotTimer += deltaTime;
                // The counter resets to 0 rather than subtracting the rate, so time past the
                // threshold is dropped. Example: with a rate of 2 and 0.1-second steps, it fires
                // on the step that reaches about 2.1.
                if (shotTimer > shotInterval)
                {
                    shotTimer = 0;
                    GameStateManagement.ScreenManager.colMan.audioManager.Play3DCue("ShootRocket", this);
                    // The rocket heads opposite to the turret's rotZ, and frame 2 shows the firing
                    // pose.
                    colMan.bullets.New(x, y, z, 0, 0, rotZ + 180, 20, 1, BulletType.Rocket, this, Color.White.ToVector4(), -1);
                    frame = 2;
                }
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

    }
}
