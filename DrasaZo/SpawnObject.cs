/*
 * Spawns enemies of one type at random points in a square around itself until its count runs out,
 * then removes itself through kill with source -1. The timed spawner creates one enemy per
 * interval. The invisible subclass creates the whole batch in one update outside edit mode.
 * Destroying a spawner rewards enemies it had not yet created.
 */
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class SpawnObject : BaseObject
    {
        public EnemyType enemyType;
        public float spawnRate;
        protected float spawnCount;

        public int enemyCount;
        public float enemyRadius;
        public float enemyShootRate;
        public float enemyRot;
        public float enemySize;
        public float enemyVel;

        public SpawnObject(float size, int subType, EnemyType enemyType, float spawnRate, int enemyCount,
            float enemyRadius, float enemyShootRate, float enemyRot, float enemySize, float enemyVel)
            : base(size, subType)
        {
            this.enemyType = enemyType;
            this.spawnRate = spawnRate;
            // Starting above spawnRate makes the first enemy appear on the first update with a
            // nonnegative deltaTime.
            spawnCount = spawnRate+1;
            this.enemyCount = enemyCount;
            this.enemyRadius = enemyRadius;
            this.enemyShootRate = enemyShootRate;
            this.enemyRot = enemyRot;
            this.enemySize = enemySize;
            this.enemyVel = enemyVel;
            hasDeathSound = true;
            deathSound = "BigDeath";
            maxLife = 1;
            tSize = size;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);

            float pX, pY;

            // A zero in either enemyCount or maxObjects stops spawning and sends control to the
            // kill branch.
            if (enemyCount*colMan.players.maxObjects > 0)
            {
                spawnCount += deltaTime;
                if (spawnCount > spawnRate)
                {
                    enemyCount--;
                    spawnCount = 0;
                    // NextDouble minus 0.5 lies in [-0.5, 0.5), so enemyRadius is the square's
                    // full width: radius 100 places enemies within 50 of x and y.
                    pX = x + ((float)colMan.rand.NextDouble() - 0.5f) * enemyRadius;
                    pY = y + ((float)colMan.rand.NextDouble() - 0.5f) * enemyRadius;
                    colMan.enemies.New(pX, pY, 0f, enemyType, enemyShootRate, enemyRot, enemySize, enemyVel);

                    colMan.soundBank.PlayCue("Spawn");
                }

            }
            else if (deltaTime > 0)
            {
                // A zero deltaTime leaves the spent spawner in place; source -1 skips the sound,
                // score and power-up in kill.
                kill(ref colMan, -1);
            }
        }

        public override int HitBullet(ref CollectionManager colMan, int power, int source)
        {
            // Each bullet hit sets tSize to 1.25 times size, so size 8 gives 10.
            tSize = size + size / 4;
            return Hit (ref colMan,power,source);
        }

        public override void kill(ref CollectionManager colMan, int source)
        {
            // Only a source of 0 or more earns the reward: 200 points per unspawned enemy, so 3
            // left gives 600.
            if (source > -1)
            {
                colMan.soundBank.PlayCue(deathSound);
                colMan.players.AddScore(x, y, ref colMan, enemyCount*200, source);
                SpawnPowerUp(ref colMan, false);
            }

            base.kill(ref colMan, source);
        }

        public override void HitPlayer(ref CollectionManager colMan, int source)
        {
            // Contact with a player deals power 10 to the spawner before the base handling runs.
            Hit(ref colMan,10, source);
            
            base.HitPlayer(ref colMan, source);
        }
    }

    class SpawnInvisible : SpawnObject
    {
        public SpawnInvisible(float size, int subType, EnemyType enemyType, float spawnRate, int enemyCount,
           float enemyRadius, float enemyShootRate, float enemyRot, float enemySize, float enemyVel)
            : base(size, subType,enemyType,spawnRate,enemyCount,enemyRadius,enemyShootRate,enemyRot,enemySize,enemyVel)
        {
            maxLife = 1;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            // In edit mode nothing spawns and the spawner is not killed.
            if (!colMan.Grid.inEditMode)
            {
                
                // The batch size is enemyCount times maxObjects, computed once, and enemyCount
                // drops on every pass.
                for (int i = 0, spawns = enemyCount * colMan.players.maxObjects; i < spawns; i++)
                {
                    enemyCount--;
                    spawnCount = 0;
                    // Each enemy gets up to ten random spots and goes to the first one where IsHit
                    // with radius 8 finds no player. If all ten fail, that enemy is skipped.
                    int ii = 0; while (ii < 10)
                    {
                        float pX, pY;
                        pX = x + ((float)colMan.rand.NextDouble() - 0.5f) * enemyRadius;
                        pY = y + ((float)colMan.rand.NextDouble() - 0.5f) * enemyRadius;

                        if (colMan.players.IsHit(pX, pY, 8f, -1) == -1)
                        {
                            colMan.enemies.New(pX, pY, 0f, enemyType, enemyShootRate, enemyRot, enemySize, enemyVel);
                            ii = 10;
                        }

                        ii++;
                    }
                }
            // Removal in the same update, with no score, leaves the invisible spawner as a
            // one-shot.
            kill(ref colMan,-1);
            }
        }
    }
}
