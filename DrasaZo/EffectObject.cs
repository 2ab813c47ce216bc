/*
 * Base for short-lived particle effects. Every instance starts with a maxLife of 1, a tSize equal
 * to its size and the nocollision update level, and its Update only forwards to the base update.
 */
using System;
namespace DrasaZo
{
    /// <summary>
    /// Effect object.
    /// </summary>
    public class EffectObject : BaseObject
    {
        //Constructor
        public EffectObject(float size, int subType) :
            base(size, subType)
        {
            maxLife = 1;
            // tSize starts at full size, and subclasses shrink it over the particle's life.
            tSize = size;
            updateLev = UpdateLevel.nocollision;
        }

        /// <summary>
        /// Updates the effect object.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="colMan">Col man.</param>
        /// <param name="decel">Decel.</param>
        /// <param name="objNumber">Object number.</param>
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
