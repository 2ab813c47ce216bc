/*
 * Adds SpriteBatch extension methods that draw a texture centred in a viewport rectangle.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace DrasaZo
{
    public static class SpriteBatchExtensions
    {
        public static void DrawViewCenter(
            this SpriteBatch sBatch
            , Texture2D tex
            , Rectangle viewPort
            , Color c)
        {
            // Only the width and height are used, with integer division: an 800x600 view and a
            // 100x50 texture give (350,275), and the viewport's X and Y are ignored.
            sBatch.Draw(tex, new Vector2((viewPort.Width / 2 - tex.Width / 2), (viewPort.Height / 2 - tex.Height / 2)), c);
        }

        public static void DrawViewCenter(
            this SpriteBatch sBatch
            , Texture2D tex
            , Rectangle viewPort
            , Vector2 scale
            , Color c)
        {
            float dx = tex.Width / 2f;
            float dy = tex.Height / 2f;

            // Centres on viewport.Center, which includes the offset, and uses the texture's middle
            // as the origin so that scaling grows about the centre.
            sBatch.Draw(tex, new Vector2((viewPort.Center.X), (viewPort.Center.Y)), 
                null,
                c, 0.0f,
                new Vector2(dx, dy),
                scale,
                SpriteEffects.None,
                0.0f);
        }
    }
}
