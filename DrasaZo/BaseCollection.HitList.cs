/*
 * Runs the pool's per-frame update, collision and damage. Slots 0 to count-1 are the live part of
 * the pool, and after each Update inactive objects are swapped past count. Update moves every
 * active object, rebuilds the spatial hit list from their new positions, and only then lets each
 * object test collisions through IsHit, which reads that list.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public partial class BaseCollection
    {

        /// <summary>
        /// Spatial lookup rebuilt on every Update from the active objects; IsHit only sees objects
        /// present at the last rebuild.
        /// </summary>
        HitList hitList;


        /// <summary>
        /// The whole frame is skipped when nothing is live or when a step of half a second or more
        /// arrives.
        /// </summary>
        public virtual void Update(float deltaTime,CollectionManager colMan)
        {
            //I'm trying to fix this crash
            //EntryPointNotFoundException was unhandled
            //I don't know if this is the right fix!
            if (count > 0 && deltaTime < 0.5f)
            {
                if (count > maxObjects)
                    count = maxObjects;

                // All movement happens before the hit list is rebuilt, so collision tests use this
                // frame's positions.
                for (int i = 0; i < count; i++)
                    if (objects[i].active) objects[i].Update(deltaTime, ref colMan, 0.75f, i);

                // Old entries are dropped so only objects still active after this frame's updates
                // get indexed, each under its pool index.
                hitList.ClearHitList();

                for (int i = 0; i < count; i++)
                    if (objects[i].active) hitList.SetItem(objects[i], i);

                // Collisions run as a separate pass after the rebuild, so every object tests
                // against the same set of candidates.
                for (int i = 0; i < count; i++)
                    if (objects[i].active) objects[i].DoObjectCollisions(ref colMan, i);

                if (clearInactive)
                {
                    ClearInactiveObjects();
                }
            }
        }
        //This is a support function, it needs to find the closest object to the position it finds.

        public int FindClosest(float x, float y)
        {
            

            // Returns the index of the active object nearest to (x, y) by squared distance, or -1
            // if there is none. The start value means an object more than 10000 units away is
            // never chosen, and on a tie the lower index wins because the test is strict.
            int closest = -1;

            float closestDist = 100000000;
            float distSq;
            float distX,distY;

            for (int i = 0; i < count; i++)
            {
                if (objects[i].active)
                {
                    distX = Math.Abs(objects[i].x - x);
                    distY = Math.Abs(objects[i].y - y);
                    distSq = distX*distX +distY*distY;
                    

                    if (distSq < closestDist)
                    {
                        closest = i;
                        closestDist = distSq;

                    }
                }
            }
            return closest;
        }


        /// <summary>
        /// Hits each object within damageDist of (x, y), with damage falling off linearly in
        /// squared distance. Example: damageDist 10, strength 50 and an object 6 units away give
        /// maxDistSq 100, dist 36 and (100 - 36) / 100 * 50 = 32 damage, truncated to an int.
        /// </summary>
        public void SplashDamage(ref CollectionManager colMan, float x, float y, float strength, float damageDist,int source)
        {
            float dist;
            float maxDistSq = damageDist * damageDist;
            float distX, distY;

            for (int i = 0; i < count; i++)
            {
                distX = Math.Abs(objects[i].x - x);
                distY = Math.Abs(objects[i].y - y);
                dist = distX*distX +distY*distY;

                if (dist < maxDistSq)
                {

                    objects[i].HitBullet(ref colMan, (int)((maxDistSq - dist) / maxDistSq * strength),source);
                }
            }
        }

    }
}
