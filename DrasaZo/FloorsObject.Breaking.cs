/*
 * Builds a floor piece that rests on a physics body. Its kill adds a smoke burst at the piece's
 * position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// Floors object.
    /// </summary>
    public partial class FloorsObject : ModelObject
    {

        //Constructor
        public FloorsObject(Vector2 size, float rotation, int subType, Matrix[] bones, bool isStatic) :
            base(size, subType, bones, isStatic, true)
        {
            maxLife = 1;
            hasDeathSound = true;
            doRotation = false;
            bumpable = false;

            rotZ = rotation;
            // rotZ is kept in degrees and body.rotation in radians.
            body.rotation = MathHelper.ToRadians(rotZ);
            body.hitPoints = 2;
            updateLev = UpdateLevel.nocollision;
            DoesGravity = true;
        }

        /// <summary>
        /// Kill the specified colMan and source.
        /// </summary>
        /// <param name="colMan">Col man.</param>
        /// <param name="source">Source.</param>
        public override void kill(ref CollectionManager colMan, int source)
        {
            colMan.effects.New(x, y, z, 20f, EffectType.Smoke);
            base.kill(ref colMan, source);
        }
    }
}
