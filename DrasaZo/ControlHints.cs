/*
 * Loads four hint textures and draws the one selected by the player's ControlHint at the bottom
 * centre of a viewport.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class ControlHints
    {
        Texture2D[] textures = new Texture2D[4];

        public void LoadContent(ContentManager content)
        {
            for (int i = 0; i < textures.Length; i++)
            {
                textures[i] = content.Load<Texture2D>("Content\\Img\\ControlHint" + i);
            }
        }

        public void Draw(SpriteBatch sb, PlayerObject p, Rectangle vp, Color c)
        {
            if (p.ControlHint > 0)
            {
                // A hint of 1 selects texture 0, so values 1 to 4 are usable, and 0 or below draws
                // nothing.
                Texture2D tex = textures[(int)p.ControlHint - 1];

                // Integer math: a viewport at (0,0) sized 800x600 with a 200x100 texture gives
                // (300,500).
                Vector2 drawPos = new Vector2(vp.X + vp.Width / 2 - tex.Width / 2, vp.Y + vp.Height - tex.Height);
                sb.Draw(tex, drawPos, c);
            }
        }
    }
}
