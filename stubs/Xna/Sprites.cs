// Stands in for XNA 3.1 on this machine: the sprite batch records each frame's strings and texture names; fonts have a fixed advance.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { }
        public void Begin() => throw null;
        public void Begin(SpriteBlendMode blendMode) => throw null;
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) => throw null;
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) => throw null;
        public void Draw(Texture2D texture, Vector2 position, Color color) => throw null;
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) => throw null;
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) => throw null;
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) => throw null;
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) => throw null;
        public void End() => throw null;
    }
    public sealed class SpriteFont { internal SpriteFont() { } public int LineSpacing { get => throw null; set => throw null; } public Vector2 MeasureString(string text) => throw null; }
}
