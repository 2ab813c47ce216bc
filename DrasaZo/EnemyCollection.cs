/*
 * Creates enemies of each EnemyType into the fixed-size slot array that comes from
 * ModelCollection. A switch picks the concrete enemy class for the type, and the base New then
 * receives the spawn position. Truffle hunters are also kept in a public list next to the slots.
 * Reset empties that list before the base reset, so the list and the slots stay in step.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;

namespace DrasaZo
{
    public class EnemyCollection : ModelCollection
    {
        public List<EnemyObject> ActiveTruffleHunters = new List<EnemyObject>();

        public EnemyCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, "PerPixelToon", 8, colMan)
        {
            // Replaces the first two entries of the technique table that the base constructor set
            // up.
            this.techniques[0] = 2;
            this.techniques[1] = 1;
        }

        public void New(float x, float y, float z, EnemyType enemyType, float enemyShootRate, float enemyRot, float enemySize, float enemyVel)
        {
            // When the collection is full, the call does nothing: no enemy is built and nothing is
            // added to ActiveTruffleHunters.
            if (this.count < this.maxObjects)
            {
                // enemyShootRate and enemyVel are passed on only to Shooter, Turret and Tank.
                switch (enemyType)
                {
                    case EnemyType.Moorey:
                        this.objects[this.count] = new EnemyMoorey(new Vector2(1.5f), enemyRot, null);
                        break;
                    case EnemyType.Cone:
                        this.objects[this.count] = new EnemyCone(new Vector2(0.5f), enemyRot, null);
                        EnemyObject cone = this.objects[this.count] as EnemyObject;
                        // The cone's body mass is set to 0.05 after construction, overriding what
                        // the EnemyCone constructor gave it.
                        cone.body.mass = 0.05f;
                        break;
                    case EnemyType.TruffleHunter:
                        this.objects[this.count] = new EnemyTruffelHunter(enemyRot);
                        // The hunter goes into the list before base.New runs, while count still
                        // points at this slot.
                        this.ActiveTruffleHunters.Add(this.objects[this.count] as EnemyObject);
                        break;
                    case EnemyType.Shooter:
                        this.objects[this.count] = new EnemyShooter(0, 0, enemyRot, enemyShootRate, enemyVel, null);
                        break;
                    case EnemyType.SeekerPlus:
                        this.objects[this.count] = new EnemySeekerPlus(0, 0, enemyRot, null);
                        break;
                    case EnemyType.Turret:
                        this.objects[this.count] = new EnemyTurret(0, 0, enemyRot, enemyShootRate, enemyVel, null);
                        break;
                    case EnemyType.Tank:
                        this.objects[this.count] = new EnemyTank(0, 0, enemyRot, enemyShootRate, enemyVel, null);
                        break;
                    case EnemyType.PowerUpHolder:
                        // PowerUpHolder uses the plain EnemyObject and passes the type's integer
                        // value both to the constructor and to GetBones. It then gets five points
                        // of life and has bumpable switched off.
                        this.objects[this.count] = new EnemyObject(new Vector2(1f), 0f, (int)enemyType, this.GetBones((int)enemyType));
                        this.objects[this.count].maxLife = 5;
                        this.objects[this.count].bumpable = false;
                        break;
                }

                // base.New is reached only when there was room, after the slot for the new enemy
                // was filled above.
                base.New(x, y, z, false);
            }
        }

        public override void Reset()
        {
            // The list is cleared before base.Reset, so no truffle hunter from an earlier round
            // stays listed once the slots are reset.
            this.ActiveTruffleHunters.Clear();
            base.Reset();
        }
    }
}
