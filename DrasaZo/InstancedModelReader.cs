/*
 * Lets the content pipeline load InstancedModel assets by passing the reader to InstancedModel's
 * constructor, which reads the data itself.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            // existingInstance is ignored; each read builds a new model.
            return new InstancedModel(input);
        }
    }

}
