// Stands in for XNA 3.1 on this machine: the sprite batch records each frame's strings and texture names; fonts have a fixed advance.
// What a batch draws between Begin and End goes to FrameLog at End, in draw order.
using System;
using System.Collections.Generic;


namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        List<string> drawn = new List<string>();
        bool begun;

        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        public void Begin()
        {
            lock (drawn)
                begun = true;
        }

        public void Begin(SpriteBlendMode blendMode) => Begin();
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) => Begin();
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) => Record(texture);
        public void Draw(Texture2D texture, Vector2 position, Color color) => Record(texture);
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) => Record(texture);
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) => Record(texture);
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) => Record(text);
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) => Record(text);

        public void End()
        {
            lock (drawn)
            {
                FrameLog.Add(drawn);
                drawn.Clear();
                begun = false;
            }
        }

        void Record(Texture2D texture)
        {
            if (texture != null && texture.AssetName != null)
                Record("[" + texture.AssetName + "]");
        }

        void Record(string text)
        {
            lock (drawn)
            {
                // Here draws made outside Begin and End, and null text, are dropped silently,
                // unlike XNA, which throws an InvalidOperationException or an
                // ArgumentNullException.
                if (begun && text != null)
                    drawn.Add(text);
            }
        }
    }
    public sealed class SpriteFont
    {
        int lineSpacing = 20;

        internal SpriteFont() { }

        public int LineSpacing { get => lineSpacing; set => lineSpacing = value; }

        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int width = 0;
            foreach (string line in lines)
                width = Math.Max(width, line.TrimEnd('\r').Length * 10);
            return new Vector2(width, lines.Length * lineSpacing);
        }
    }
}
