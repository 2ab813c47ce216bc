/*
 * Lays out text as a row of glyph quads and draws them with a colour for each glyph. New
 * upper-cases the string and, for each character, replaces the object in the next slot with a
 * HighLightObject. That object's subType is the character code minus 48, and slots are spaced 0.5
 * units apart according to the justification. Draw walks the first count slots and picks each
 * glyph's quad from the shared vertex buffer by subType and frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    public class HighLightCollection:BaseCollection
    {
        public HighLightCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, 8, 8, 1, "highlight", colMan)
        {

            // Every slot is filled up front so that Draw's cast and its active check never meet an
            // empty entry.
            objects = new BaseObject[maxObjects];
            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new HighLightObject(1.0f, 0, Color.Black);
            }

        }
        public void New(float x, float y, float z, string text, Justification justification, Color color)
        {
            // When the collection is already full, the whole string is ignored.
            if (count < maxObjects)
            {
                string upperText = text.ToUpper();

                switch (justification)
                {
                    case Justification.Centre:

                        // This is half the string's width at 0.5 per glyph. For "AB", that is 2 ×
                        // 0.5 / 2 = 0.5, so the glyphs land at x - 0.5 and x.
                        float halfWidth = upperText.Length * 0.5f / 2.0f;
                        for (int i = 0; i < upperText.Length; i++)
                        {
                            if (count < maxObjects)
                            {
                                int ascii = upperText[i];
                                // Only codes 48 to 90 ('0' to 'Z') are drawn, giving subType 0 to
                                // 42, with 'A' as 17.
                                if (ascii > 47 && ascii < 91)
                                {
                                    objects[count] = new HighLightObject(0.5f, ascii - 48, color);
                                    base.New(x - halfWidth + i * 0.5f, y, z, false);
                                }
                                // A skipped character, such as a space, still uses up a slot and
                                // advances the next position, but its slot keeps whatever object
                                // was already there.
                                count++;
                            }
                            else count = maxObjects;

                        }
                        break;
                    case Justification.Left:

                        // Starting at x minus the full width puts the last glyph at x - 0.5, so
                        // the text ends just short of x.
                        float width = upperText.Length * 0.5f;
                        for (int i = 0; i < upperText.Length; i++)
                        {
                            if (count < maxObjects)
                            {
                                int ascii = upperText[i];
                                // As in the Centre branch, only codes 48 to 90 are drawn.
                                if (ascii > 47 && ascii < 91)
                                {
                                    objects[count] = new HighLightObject(0.5f, ascii - 48, color);
                                    base.New(x - width + i * 0.5f, y, z, false);
                                }
                                count++;
                            }
                            else count = maxObjects;

                        }
                        break;
                    case Justification.Right:
                        // The text starts at x and runs toward +X.
                        for (int i = 0; i < upperText.Length; i++)
                        {
                            if (count < maxObjects)
                            {
                                int ascii = upperText[i];
                                if (ascii > 47 && ascii < 91)
                                {
                                    objects[count] = new HighLightObject(0.5f, ascii - 48, color);
                                    base.New(x + i * 0.5f, y, z, false);
                                }
                                count++;
                            }
                            else count = maxObjects;
                        }
                        break;
                }
            }

        }

        public virtual void Draw(Matrix viewProj)
        {
            device.VertexDeclaration = decl;
            effect.Parameters["diffuseTexture"].SetValue(texture);
            effect.Parameters["ViewProj"].SetValue(viewProj);

            effect.CurrentTechnique = effect.Techniques["textured"];
            device.Vertices[0].SetSource(vbb, 0, VertexPositionColorTexture.SizeInBytes);
            
            effect.Begin();
            Matrix world;
            EffectPass pass = effect.CurrentTechnique.Passes[0];

            // Only slots below count are visited, so earlier text stays drawn until count is reset
            // elsewhere.
            for (int i = 0; i < count; i++)
            {
                HighLightObject glyph = objects[i] as HighLightObject;

                if (glyph.active)
                {
                    // The colour and world matrix change for each glyph, so each one is drawn
                    // inside its own pass Begin/End.
                    effect.Parameters["UserColour"].SetValue(glyph.colour.ToVector4());
                    world = objects[i].Transform();
                    effect.Parameters["World"].SetValue(world);
                    pass.Begin();
                    // Each glyph frame has 4 vertices, drawn as a two-triangle fan. With one frame
                    // per glyph, 'A' (subType 17, frame 0) would start at vertex 68.
                    device.DrawPrimitives(PrimitiveType.TriangleFan, ((glyph.subType) * frameCount + glyph.frame) * 4, 2);
                    effect.CommitChanges();
                    pass.End();
                }
            }
            effect.End();
        }

    }
}
