/*
 * Debug renderer that draws physics bodies and contact data as tinted quads cut from one small
 * texture, using SpriteBatch. Every Draw method must be called between BeginSprites and
 * EndSprites, and LoadContent must run first so the texture exists. World positions go through
 * WorldToScreen, which scales them and flips the Y axis so that positive world Y points up the
 * screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Box2D.Physics;
using Box2D.Physics.Collision;

namespace Box2D
{
    public class Renderer
    {

        /// <summary>
        /// Pixels per world unit, used for both positions and body sizes.
        /// </summary>
        const float scaleFactor = 23.272728f;


        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        GraphicsDevice device;

        Texture2D texture;

        public Renderer(GraphicsDevice device)
        {
            this.device = device;
            spriteBatch = new SpriteBatch(device);

        }

        public void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>(@"Content\Img\PhysicsDefault");

        }

        public void BeginSprites()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
        }

        public void EndSprites()
        {
            spriteBatch.End();
        }

        public void DrawArbiter(Arbiter _arbiter)
        {
            // Each contact point is a single texel scaled 4x, centered by the 0.5 origin, and
            // drawn as a semi-transparent red dot; the arbiter is read as holding at least two
            // contacts.
            spriteBatch.Draw(texture, WorldToScreen(_arbiter.contacts[0].position), new Rectangle(0, 0, 1, 1), new Color(255, 0, 0, 100), 0.0f, Vector2.One * 0.5f, Vector2.One * 4.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(texture, WorldToScreen(_arbiter.contacts[1].position), new Rectangle(0, 0, 1, 1), new Color(255, 0, 0, 100), 0.0f, Vector2.One * 0.5f, Vector2.One * 4.0f, SpriteEffects.None, 0.0f);
        }

        public void DrawArbiterEdge(Arbiter _arbiter)
        {
            float tRot = _arbiter.body1.rotation;
            Color edgeColor, endEdgeColor;

            // The first contact's outEdge2 chooses both a color and an added rotation for the
            // marker; any other value leaves the rotation unchanged and uses an all-zero, fully
            // transparent color.
            switch (_arbiter.contacts[0].feature.outEdge2)
            {
                case EdgeNumbers.EDGE1:
                    tRot += 0.0f;
                    edgeColor = new Color(255, 0, 0);
                    break;
                case EdgeNumbers.EDGE2:
                    tRot += 90;
                    edgeColor = new Color(0, 255, 0);
                    break;
                case EdgeNumbers.EDGE3:
                    tRot += 180;
                    edgeColor = new Color(0, 0, 255);
                    break;
                case EdgeNumbers.EDGE4:
                    tRot += 270;
                    edgeColor = new Color(255,  0, 255);
                    break;
                case EdgeNumbers.NO_EDGE:
                    tRot = 0;
                    edgeColor = new Color(255, 255, 255);
                    break;
                default:
                    edgeColor = new Color();
                    break;
            }

            //Draw a rectangle of 2 units length where the body's edge collided.
            spriteBatch.Draw(texture, WorldToScreen(_arbiter.body1.position), new Rectangle(0, 0, 2, 2), edgeColor, tRot
                , Vector2.One * 0.5f, Vector2.One * 4, SpriteEffects.None, 0.0f);
        }

        public void DrawRigidBody(RigidBody _body)
        {
            // A 1x1 texel is stretched by the body's scale in screen pixels, so scale (2, 1) gives
            // roughly 46.5 by 23.3 pixels.
            Vector2 texDrawSize = new Vector2(_body.scale.X, _body.scale.Y) * scaleFactor;
            Vector2 texDrawOffset = new Vector2(0.5f, 0.5f);

            // Rotation is negated because the Y flip in WorldToScreen reverses the direction of
            // turning.
            spriteBatch.Draw(texture, WorldToScreen(_body.position), new Rectangle(0, 0, 1, 1), new Color(0, 128, 255, 128), -_body.rotation, texDrawOffset, texDrawSize, SpriteEffects.None, 0.0f);

            // Head and feet contacts show as small dots 0.2 world units above and below the body's
            // center.
            if (_body.contactHead)
                spriteBatch.Draw(texture, WorldToScreen(_body.position + new Vector2(0.0f, 0.2f)), new Rectangle(0, 0, 1, 1), new Color(0, 255, 0, 100), 0.0f, Vector2.One * 0.5f, Vector2.One * 4.0f, SpriteEffects.None, 0.0f);

            if (_body.contactFeet)
                spriteBatch.Draw(texture, WorldToScreen(_body.position + new Vector2(0.0f, -0.2f)), new Rectangle(0, 0, 1, 1), new Color(255, 0, 255, 100), 0.0f, Vector2.One * 0.5f, Vector2.One * 4.0f, SpriteEffects.None, 0.0f);

        }

        public void DrawBB(RigidBody _body)
        {
            // The position and twice bb go straight to the sprite batch, giving a faint box
            // centered on the position with full size 2·bb.
            spriteBatch.Draw(texture, _body.position, new Rectangle(2, 2, 1, 1), new Color(0, 0, 0, 50), 0.0f, Vector2.One * 0.5f, _body.bb * 2, SpriteEffects.None, 0.0f);
        }


        Vector2 WorldToScreen(Vector2 worldPos)
        {
           
            // Example: world (1, 2) maps to about (23.27, 721.45); screen Y is measured down from
            // 768.
            return new Vector2(worldPos.X * scaleFactor, 768.0f - worldPos.Y * scaleFactor);
        }

    }
}
