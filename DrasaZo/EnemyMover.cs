/*
 * Enemy whose acceleration components come from the caller, while the constructor fixes the rest:
 * one life, acc 80, maxAcc 40, the SmallDeath sound, and bumpable. Each Update only calls the base
 * one.
 */
using Microsoft.Xna.Framework;
using GameStateManagement;

namespace DrasaZo
{
    public class EnemyMover : EnemyObject
    {
        public EnemyMover(float accX, float accY, float rotZ, Matrix[] bones)
            : base(new Vector2(0.5f), rotZ, 1, bones)
        {
            //init
            this.accX = accX;
            this.accY = accY;

            maxLife = 1;

            maxAcc = 40;
            acc = 80;

            this.deathSound = "SmallDeath";

            bumpable = true;
        }


        public override  void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {

 	        base.Update (deltaTime, ref colMan, decel, objNumber);

        }
    }
}
