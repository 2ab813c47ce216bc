/*
 * Copies the collection manager's world light position into lightPostion on each update, then runs
 * the base update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public partial class ModelCollection : BaseCollection
    {

        public override void Update(float deltaTime, CollectionManager colMan)
        {
            lightPostion = colMan.worldLightPostion;
            base.Update(deltaTime, colMan);
        }
    }
}
