/*
 * Collects coloured debug markers for one frame and renders them through the model collection. Add
 * fills the next free slot and passes the position to the base New call; Draw renders through the
 * base class, then clears every used slot and resets the count, so markers must be re-added each
 * frame.
 */
using System.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Box2D.Physics;

namespace DrasaZo
{
    public class DebugMarkers : ModelCollection
    {
		public DebugMarkers(GraphicsDevice device, CollectionManager colMan)
			: base(device, "Debug", 50, "PerPixelToon", 1, colMan)
		{
		}

        public void Add(Vector3 position, Vector4 color)
        {
            // Once the collection is full, further markers for the frame are dropped.
            if (count < maxObjects)
            {
                objects[count] = new ModelObject(Vector2.One, 0, null, false, false)
                {
                    maskColour = color,
                    position = position,
                    isMasked = false
                };

                New(position.X, position.Y, position.Z, false);
            }
        }

        public override void Draw()
        {
            base.Draw();

            for (int i = 0; i < count; i++)
            {
                objects[i] = null;
            }

            count = 0;
        }
    }
}
