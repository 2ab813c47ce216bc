/*
 * A fixed-capacity list of the physics objects inside one collision-grid cell. Static objects are
 * added first, and LockStatics records their count. Reset(false) then removes only the entries
 * added after that mark, so static contents persist between frames. Reset(true) empties
 * everything. Adds beyond twelve are silently ignored, and Remove moves the last entry into the
 * gap, so order is not kept.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class CollisionGridItem
    {
        const int maxItems = 12;//a magic number.  if this many
        //objects get thrown in the same grid, something wrong.
        public float height;
        public PhysicsObject[] Items = new PhysicsObject[maxItems];
        public int Count = 0;
        /// <summary>
        /// Items below this index are the locked static part; those at or above it are dynamic.
        /// </summary>
        public int StaticIndex = 0;
        public CollisionGridItem() { }

        internal void Reset(bool fullClear)
        {
            if (fullClear)
            {
                for (int i = 0; i < Count; i++)
                {
                    Items[i] = null;//get rid of references
                }
                Count = 0;
                StaticIndex = 0;
            }
            else
            {
                //only clear dynamic part
                for (int i = Count - 1; i >= StaticIndex; i--)
                {
                    // Walks back from the end. Remove keeps the highest matching index, so even an
                    // object that also sits in the static part is taken from the end slot.
                    this.Remove(Items[i]);
                }
            }
        }

        public void Add(PhysicsObject o)
        {
            // At capacity the object is dropped with no signal to the caller.
            if (Count < maxItems)
            {
                Items[Count] = o;
                Count++;
            }
        }

        public bool Contains(PhysicsObject o)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Items[i] == o)
                {
                    return true;
                }
            }
            return false;
        }

        public void Remove(PhysicsObject o)
        {
            int index = -1;
            for (int i = 0; i < Count; i++)
            {
                if (Items[i] == o)
                {
                    index = i;
                }
            }

            if (index > -1)
            {
                if (Count > 1)
                {
                    // Swap-remove: with Count 5, removing index 1 copies Items[4] into slot 1,
                    // clears slot 4 and leaves Count at 4.
                    Items[index] = Items[Count - 1];
                    Items[Count - 1] = null;
                    Count--;
                }
                else
                {
                    Items[index] = null;
                    Count = 0;
                }
            }
        }

        internal void LockStatics()
        {
            // Call after adding the statics and before the dynamic objects; everything added later
            // counts as dynamic.
            StaticIndex = Count;
        }
    }
}
