/*
 * Declares a spinning type-4 seeker whose four-argument constructor also takes a starting rotZ and
 * leaves gravity off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace DrasaZo
{
    /// <summary>
    /// A spinning, bumpable seeker enemy.
    /// </summary>
    public partial class EnemySeekerPlus : EnemyObject
    {
        private int target;

        
        /// <summary>
        /// Constructs a new seeker enemy.
        /// </summary>
        public EnemySeekerPlus(float accX, float accY, float rotZ, Matrix[] bones)
            : base(new Vector2(1f), rotZ, 4, bones)
        {
            doRotation = true;
            maxLife = 10;
            this.accX = accX;
            this.accY = accY;
            maxAcc = 30f;
            
            acc = 5f;
            bumpable = true;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            // rotZ is set from tickCount rather than added to, so tickCount 0.5 gives -200; this
            // happens before the base update runs.
            rotZ = -tickCount * 400f;
            base.Update(deltaTime, ref colMan, decel,objNumber);
        }

    }
}
