/*
 * Smoke particle that slows, spins faster and shrinks to nothing over one unit of tickCount, then
 * removes itself.
 */
using System;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    /// <summary>
    /// Smoke effect.
    /// </summary>
    public class SmokeEffect : EffectObject
    {
        //Constructor
        public SmokeEffect(float size, int subType) :
            base(size, subType)
        {
            maxLife = 1;
            tSize = size;
        }

        /// <summary>
        /// Updates the smoke effect.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="colMan">Col man.</param>
        /// <param name="decel">Decel.</param>
        /// <param name="objNumber">Object number.</param>
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            // Each frame removes 8 × deltaTime of the current value, about 13% at 60 frames per
            // second, so a burst quickly settles.
            accX += -accX * deltaTime * 8f;
            accY += -accY * deltaTime * 8f;
            rotZ += rotZ * deltaTime;

            // Size falls linearly from full at tickCount 0 to zero at maxLife. For example, it is
            // half size at tickCount 0.5.
            tSize = size * (maxLife - tickCount) / maxLife;

            if (tickCount > maxLife)
            {
                kill(ref colMan, -1);
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
