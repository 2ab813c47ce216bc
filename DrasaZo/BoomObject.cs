/*
 * A model object that lives by changing its scale. A normal one starts at its size and shrinks by
 * one unit per second until it is nearly zero. An expander grows by 20 units per second, fading
 * its saturation, until it passes its size. Either kind is then killed, and Transform combines the
 * current scale with the spawn translation stored by Reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public class BoomObject : ModelObject
    {
        Matrix positionMatrix;
        public BaseObject source;
        public bool IsExpander = false;


        public BoomObject(Vector2 size, int subType, Matrix[] bones)
            :base(size, subType, bones, false, false){
            Init(size);
        }

        public void Init(Vector2 size)
        {
            // Life scales with width: size.X = 2.5 gives a maxLife of 10.
            maxLife = (int)(size.X * 4f);
            this.size = size.X;
            tSize = size.X;
            aniRate = 0.5f;
            hasDeathSound = false;
            doRotation = false;
            DoesGravity = false;

            accX = 0f;
            accY = 0f;
            accZ = 0f;
            tickCount = 0f;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            if (!IsExpander)
            {
                tSize -= deltaTime;
                if (tSize < 0.01f)
                    kill(-1);
            }
            else
            {
                tSize += 20f * deltaTime;
                if (tSize > size)
                    kill(-1);
                // Saturation falls as the object grows, so at half its size it is 0.5.
                saturation = 1f - (tSize / size);
            }
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        public override Matrix Transform()
        {
            return Matrix.CreateScale(tSize) * positionMatrix; 
        }
        public override void Reset(float x, float y, float z, bool fullReset, float rand)
        {
            base.Reset(x,y,z,fullReset, rand);
            // positionMatrix must be set before Transform is called on the next line, because
            // Transform multiplies by it.
            positionMatrix = Matrix.CreateTranslation(x, y, z); 
            worldMatrix = Transform();
        }

    }
}
