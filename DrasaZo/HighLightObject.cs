/*
 * Rising highlight. While move is true, each Update adds 50 per second to accZ before the base
 * update, and once z passes 20 the object kills itself.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// High light object.
    /// </summary>
    public class HighLightObject : BaseObject
    {
        public Color colour;
        /// <summary>
        /// With move false, accZ no longer grows, and the object is only removed if z still passes
        /// 20.
        /// </summary>
        public bool move = true;

        //Constructor
        public HighLightObject(float size, int subType, Color colour) :
            base(size, subType)
        {
            maxLife = 1;
            aniRate = 0.5f;
            updateLev = UpdateLevel.nocollision;
            this.colour = colour;
        }

        /// <summary>
        /// Reset the specified x, y and z.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">U.</param>
        /// <param name="rand">Rand.</param>
        public void Reset(float x, float y, float z, float rand)
        {
            // Always passes true as the base Reset's fourth argument.
            base.Reset(x, y, z, true, rand);
        }
        
        /// <summary>
        /// Update the specified deltaTime, ref colMan, decel and objNumber.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        /// <param name="colMan">Col man.</param>
        /// <param name="decel">Decel.</param>
        /// <param name="objNumber">Object number.</param>
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            if (move)
            {
                // accZ keeps growing for the object's whole life, reaching 50 after one second
                // from zero.
                accZ += 50f * deltaTime;
            }
            base.Update(deltaTime, ref colMan, decel, objNumber);
            // Checked after base.Update, so it tests z as it stands after the base update.
            if (z > 20f)
            {
                kill(ref colMan, -1);
            }
        }
    }
}
