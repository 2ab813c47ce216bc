/*
 * Defines the projectile hierarchy. A base bullet dies when its body runs out of hit points,
 * player bullets carry the firing player's number, and weapon subclasses set their own life,
 * subtype, wall behaviour, kill behaviour and sound. Each frame the base Update and its death
 * check run first. BulletRocket and EnemyBullet then run their own player-contact checks after
 * that.
 */
using Box2D.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DrasaZo
{
    public partial class BulletObject
    {
        public BulletObject(float size, int subType) :
            base(new Vector2(size), subType, false,true)
		{
            maxLife = 1;
            tSize = size;
            body.hitPoints = 1;
            body.bodyType = BodyType.Bullet;
            updateLev = UpdateLevel.bullet;
        }

        protected override void HitWall(ref CollectionManager colMan)
        {
            Hit(ref colMan, -1);
        }

        public override int HitBullet(ref CollectionManager colMan, int power, int source)
        {
            return Hit(ref colMan, power, source);
        }
    }

    public class PlayerBullet : BulletObject
    {
        public int source;

        public PlayerBullet(float size, int subType, int playerSource) : base(size, subType)
        {
            source = playerSource;
            // Life grows with subtype, so Focus1 to Focus4 (subtypes 0 to 3) get lives 1 to 4.
            maxLife = subType + 1;
            tSize = size;
            body.playerNumber = playerSource;
            // This runs after the base constructor, so it replaces the Bullet body type set there.
            body.bodyType = BodyType.BulletPlayer;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber) 
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        protected override void HitWall(ref CollectionManager colMan)
        {
            // Plain player bullets die when they touch a wall instead of taking a hit.
            kill(ref colMan,-1);
        }

        public override void kill(ref CollectionManager colMan, int source)
        {
            
            base.kill(ref colMan,source);
        }

    }

    public class SpreadBullet : PlayerBullet
    {

        public SpreadBullet(int subType, int playerSource) : base(0.3f, subType, playerSource)
        {
            // Replaces the subType + 1 value set by PlayerBullet, so subtypes 4 to 7 give lives 1
            // to 4.
            maxLife = subType - 3;
        }
    }

    class BulletBig : PlayerBullet
    {
        public BulletBig(int playerSource) : base(0.5f, 8, playerSource)
        {
            maxLife = 15;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber) 
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        protected override void Hit(ref CollectionManager colMan, int source)
        {
            base.Hit(ref colMan, source);
        }
        public override void kill(ref CollectionManager colMan, int source)
        {
            colMan.soundBank.PlayCue("KillBounce");
            base.kill(ref colMan, source);
        }

        protected override void HitWall(ref CollectionManager colMan)
        {
            // Bounce shots go through Hit instead of dying on a wall, and play a bounce cue each
            // time.
            Hit(ref colMan, -1);
            colMan.soundBank.PlayCue("BounceBounce");
        }
    }

    class BulletWave : PlayerBullet
    {
        public BulletWave(int playerSource) : base(1.5f, 9, playerSource)
        {
            maxLife = 20;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        protected override void Hit(ref CollectionManager colMan, int source)
        {
            base.Hit(ref colMan, source);
        }
        public override void kill(ref CollectionManager colMan, int source)
        {
            base.kill(ref colMan, source);
        }
    }

    class BulletNinja : PlayerBullet
    {
        public BulletNinja(int playerSource)
            : base(0.5f,10, playerSource)
        {
            maxLife = 40;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        protected override void Hit(ref CollectionManager colMan, int source)
        {
            base.Hit(ref colMan, source);
        }
        public override void kill(ref CollectionManager colMan, int source)
        {
            base.kill(ref colMan, source);
        }
    }

    class BulletRocket : PlayerBullet
    {
        public BulletRocket(int playerSource)
            : base(0.5f,11, playerSource)
        {
            maxLife = 1;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);

            int index;

            // The rocket checks players itself after the base update. On contact it damages that
            // player by its current life, credited to the firing player, then hits itself.
            if ((index = colMan.players.IsHit(x, y, size, -1)) > -1)
            {
                colMan.players.objects[index].HitBullet(ref colMan, life, source);
                Hit(ref colMan, -1);
            }
            // Acceleration grows by its own value times deltaTime, so it compounds: at 0.016 s per
            // frame it is multiplied by 1.016 each frame, about 2.6 times after 60 frames.
            accX += accX * deltaTime;
            accY += accY * deltaTime;
        }

        protected override void Hit(ref CollectionManager colMan, int source)
        {
            base.Hit(ref colMan, source);
        }
        public override void kill(ref CollectionManager colMan, int source)
        {
            colMan.soundBank.PlayCue("KillRocket");
            // Splash damage is credited to this.source, the firing player, not to the source
            // argument passed to kill.
            colMan.enemies.SplashDamage(ref colMan, x, y, 100, 5, this.source);
            colMan.spawns.SplashDamage(ref colMan, x, y, 100, 5, this.source);
            colMan.players.SplashDamage(ref colMan, x, y, 100, 5, this.source);

            base.kill(ref colMan, source);
        }
    }


    class EnemyBullet : BulletObject
    {
        /// <summary>
        /// Enemy1 to Enemy4 become subtypes 0 to 3.
        /// </summary>
        public EnemyBullet(BulletType bType) : base(0.3f, (int)bType - (int)BulletType.Enemy1)
        {
            maxLife = 1;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
            int index;

            if ((index = colMan.players.IsHit(x, y, size, -1)) > -1)
            {
                // The hit player's own index is passed as the source for both the damage and this
                // bullet's own hit.
                colMan.players.objects[index].HitBullet(ref colMan, life, index);
                HitPlayer(ref colMan, index);
            }
        }

        public override void HitPlayer(ref CollectionManager colMan, int source)
        {
            Hit(ref colMan, source);
        }

        protected override void HitWall(ref CollectionManager colMan)
        {
            // Enemy bullets die on walls, like plain player bullets.
            kill(ref colMan,-1);
        }

    }
}
