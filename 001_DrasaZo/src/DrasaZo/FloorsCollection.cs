using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class FloorsCollection : ModelCollection
    {
        public FloorsObject ActiveItem = null;

        public FloorsCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, "PerPixel", 4, colMan)
        {

        }

        public void New(FloorData floorData)
        {
            if (count < maxObjects)
            {
                objects[count] = new FloorsObject(new Vector2(floorData.scaleX, floorData.scaleY), floorData.rot, floorData.type, GetBones(0), floorData.type == 1);
                ActiveItem = objects[count] as FloorsObject;
                New(floorData.x, floorData.y, 0,false);
                ActiveItem.OriginalPos = new Vector2(floorData.x, floorData.y);
                ActiveItem.OriginalRot = ActiveItem.body.rotation;
                ActiveItem.InitBones();
            }
        }
    }
}
