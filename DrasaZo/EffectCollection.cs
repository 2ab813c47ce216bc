/*
 * Pool of particle effects. New spawns a burst of smoke or star particles by EffectType, giving
 * each one a speed from a precomputed direction table and a random spin, then passes its position
 * to the base collection. A burst stops adding particles once the pool is full, and the whole call
 * does nothing if the pool is already full.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// Effect collection.
    /// </summary>
    public class EffectCollection : BaseCollection
    {
        /// <summary>
        /// Unit direction per whole degree: circle[0, i] = -sin and circle[1, i] = cos, so degree 0
        /// points along +y and 90 along -x. Indexes must stay within 0 to 359.
        /// </summary>
        float[,] circle;

        //Constructor
        public EffectCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan) :
            base(device, textureName, maxObjects, 4, 4, 1, "ffeffect", colMan)
        {
            circle = new float[2, 360];
            for (int i = 0; i < 360; i++)
            {
                float rot = MathHelper.ToRadians(i);
                circle[0, i] = -(float)Math.Sin(rot);
                circle[1, i] = (float)Math.Cos(rot);
            }
        }

        /// <summary>
        /// Puts in the specified effect.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">U.</param>
        /// <param name="vel">Vel.</param>
        /// <param name="effectType">Effect type.</param>
        public void New(float x, float y, float z, float vel, EffectType effectType)
        {
            if (count < maxObjects)
            {
                // Single-particle cases rely on the count check above alone. Burst cases also
                // check count before every particle.
                switch (effectType)
                {
                    case EffectType.Smoke:
                        // For smoke, vel is both the particle count and the base speed: vel 20
                        // gives 20 particles at speeds from 20 to 30.
                        for (int i = 0; i < (int)vel; i++)
                        {
                            if (count < maxObjects)
                            {
                                // Size is 0.75 to 1.0 and subType 0 to 3.
                                objects[count] = new SmokeEffect(0.75f + (float)rand.NextDouble() / 4f, (int)((float)rand.NextDouble() * 4f));
                                float accel = vel + vel / 2f * (float)rand.NextDouble();
                                // Next(360) always gives a valid index from 0 to 359.
                                int degree = rand.Next(360);
                                objects[count].accX = circle[0, degree] * accel;
                                objects[count].accY = circle[1, degree] * accel;
                                // Starting spin falls in -50 to 50, and the particle's own Update
                                // then grows it each frame.
                                objects[count].rotZ = (float)rand.NextDouble() * 100f - 50f;
                                base.New(x, y, z, false);
                            }
                            else
                            {
                                count = maxObjects;
                            }
                        }
                        break;
                    case EffectType.Star:
                        // Eight stars at 45-degree steps (0, 45 … 315) with a fixed speed of 20,
                        // so vel has no effect here. Their subType is 4 to 7.
                        for (int i = 0; i < 8; i++)
                        {
                            if (count < maxObjects)
                            {
                                objects[count] = new StarEffect(1.5f, 4 + (int)((float)rand.NextDouble() * 4f));
                                float accel = 20;
                                int degree = i * 45;
                                // accX and accY take the table's two components scaled by the
                                // speed, so direction 90 at speed 20 gives (-20, 0).
                                objects[count].accX = circle[0, degree] * accel;
                                objects[count].accY = circle[1, degree] * accel;
                                objects[count].rotZ = (float)rand.NextDouble() * 100f - 50f;
                                base.New(x, y, z, false);
                            }
                            else
                            {
                                count = maxObjects;
                            }
                        }
                        break;
                    case EffectType.SmallStar:
                        // Six small stars at 60-degree steps, moving at speed vel.
                        for (int i = 0; i < 6; i++)
                        {
                            if (count < maxObjects)
                            {
                                objects[count] = new StarEffect(0.2f, 4 + (int)((float)rand.NextDouble() * 4f));
                                float accel = vel;
                                int degree = i * 60;
                                objects[count].accX = circle[0, degree] * accel;
                                objects[count].accY = circle[1, degree] * accel;
                                objects[count].rotZ = (float)rand.NextDouble() * 100f - 50f;
                                base.New(x, y, z, false);
                            }
                            else
                            {
                                count = maxObjects;
                            }
                        }
                        break;
                    case EffectType.SingleStar:
                        // No direction is set. subType is 3 + vel, so vel 1 gives 4 and vel 4
                        // gives 7.
                        objects[count] = new StarEffect(0.5f, 4 + (int)vel - 1);
                        objects[count].rotZ = (float)rand.NextDouble() * 100f - 50f;
                        base.New(x, y, z, false);
                        break;
                    case EffectType.SingleSpark:
                        objects[count] = new StarEffect(0.5f, 8);
                        objects[count].rotZ = (float)rand.NextDouble() * 100f - 50f;
                        base.New(x, y, z, false);
                        break;
                    case EffectType.Spark:
                        // Fifteen sparks at 24-degree steps cover the circle from 0 to 336, each
                        // 0.4 to 0.6 in size.
                        for (int i = 0; i < 15; i++)
                        {
                            if (count < maxObjects)
                            {
                                objects[count] = new StarEffect(0.4f + (float)rand.NextDouble() / 5f, 8);
                                float accel = vel;
                                int degree = i * 24;
                                objects[count].accX = circle[0, degree] * accel;
                                objects[count].accY = circle[1, degree] * accel;
                                objects[count].rotZ = (float)rand.NextDouble() * 100f - 50f;
                                base.New(x, y, z, false);
                            }
                            else
                            {
                                count = maxObjects;
                            }
                        }
                        break;
                    case EffectType.SingleHitSpark:
                        objects[count] = new StarEffect(0.2f, 9);
                        objects[count].doRotation = false;
                        // One spark in a random direction (Next(360) gives 0 to 359), at a random
                        // speed from 0 up to vel, with rotation turned off.
                        int sparkDegree = rand.Next(360);
                        float sparkAccel = (float)rand.NextDouble() * vel;
                        objects[count].accX = circle[0, sparkDegree] * sparkAccel;
                        objects[count].accY = circle[1, sparkDegree] * sparkAccel;
                        objects[count].rotZ = ((float)rand.NextDouble() - 0.5f) * 100f;
                        base.New(x, y, z, false);
                        break;
                }
            }
        }
    }
}
