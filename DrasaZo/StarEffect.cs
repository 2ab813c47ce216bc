/*
 * Star or spark particle with the same rules as smoke: damped motion, growing spin and a linear
 * shrink until tickCount passes its maxLife of 1, when it removes itself.
 */
using System;

namespace DrasaZo
{
    /// <summary>
    /// Star effect.
    /// </summary>
    public class StarEffect : EffectObject
    {
        //Constructor
        public StarEffect(float size, int subType) :
            base(size, subType)
        {
            maxLife = 1;
            tSize = size;
        }

        /// <summary>
        /// Updates the star effect.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="colMan">Col man.</param>
        /// <param name="decel">Decel.</param>
        /// <param name="objNumber">Object number.</param>
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            accX += -accX * deltaTime * 8f;
            accY += -accY * deltaTime * 8f;
            // rotZ grows in proportion to itself, so its magnitude rises roughly e-fold per second
            // and keeps its sign.
            rotZ += rotZ * deltaTime;

            tSize = size * (maxLife - tickCount) / maxLife;

            if (tickCount > maxLife)
            {
                kill(ref colMan, -1);
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
