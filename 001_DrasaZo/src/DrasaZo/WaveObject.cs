/*
 * Implements the expanding shockwave. Its tSize grows by 20 per second while its strength drops by
 * 0.5 per second, and it kills itself once tSize passes 160. A wave starting at size 0 therefore
 * lasts 8 seconds and loses 4 strength, and it never takes part in collisions.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using DrasaZo;
using Box2D.Physics;
#endregion

namespace DrasaZo
{
    public class WaveObject:BaseObject
    {
        public float strength;
        public WaveObject(float size, float strength):
            base(size, 0)
        {
            this.strength = strength;
            maxLife = 1;
            tSize = size;
            updateLev = UpdateLevel.nocollision;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            tSize += deltaTime * 20;
            strength -= deltaTime / 2;

            if (tSize > 160)
            {
                kill(ref colMan, -1);
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
}
