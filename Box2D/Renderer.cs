/*
 * Draws a debug view of physics bodies and their contacts by stretching a tinted 1×1 patch of one
 * texture with a single SpriteBatch. World coordinates become screen pixels through a fixed scale
 * and a vertical flip. LoadContent must run before any draw, and every Draw call must sit between
 * BeginSprites and EndSprites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Box2D.Physics;
using EdgeNumbers = Box2D.Physics.Collision.EdgeNumbers;


namespace Box2D
{
    public class Renderer
    {
        /// <summary>
        /// Pixels per world unit, shared by WorldToScreen and DrawRigidBody so that sizes and
        /// positions agree.
        /// </summary>
        private const float scaleFactor = 5.12f;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        GraphicsDevice device;

        Texture2D texture;

        public Renderer(GraphicsDevice device)
        {
            this.device = device;
            spriteBatch = new SpriteBatch(device);
        }

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            texture = content.Load<Texture2D>("Content\\Img\\PhysicsDefault");
        }

        /// <summary>
        /// Opens the shared batch; every Draw method below only queues sprites into it, so
        /// EndSprites must follow.
        /// </summary>
        public void BeginSprites()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

        }

        public void EndSprites()
        {
            spriteBatch.End();
        }

        /// <summary>
        /// Marks two contact points with 4×4 pixel red squares, centred by the 0.5 origin on the
        /// 1×1 source. It reads contacts[0] and contacts[1], so the arbiter must hold at least two
        /// contacts.
        /// </summary>
        public void DrawArbiter(Arbiter _arbiter)
        {
            spriteBatch.Draw(texture, WorldToScreen(_arbiter.contacts[0].position), new Rectangle(0, 0, 1, 1), new Color(255, 0, 0, 100), 0.0f, Vector2.One * 0.5f, Vector2.One * 4.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(texture, WorldToScreen(_arbiter.contacts[1].position), new Rectangle(0, 0, 1, 1), new Color(255, 0, 0, 100), 0.0f, Vector2.One * 0.5f, Vector2.One * 4.0f, SpriteEffects.None, 0.0f);
        }

        /// <summary>
        /// The outgoing edge of the first contact picks a colour and an added rotation for a marker
        /// at body1's position. NO_EDGE resets the rotation and draws it white.
        /// </summary>
        public void DrawArbiterEdge(Arbiter _arbiter)
        {
            float rot = _arbiter.body1.rotation;
            Color c = new Color();
            switch (_arbiter.contacts[0].feature.outEdge2)
            {
                case EdgeNumbers.EDGE1:
                    rot += 0.0f;
                    c = new Color(255, 0, 0); break;
                case EdgeNumbers.EDGE2:
                    rot += MathHelper.ToRadians(90.0f);
                    c = new Color(0, 255, 0); break;
                case EdgeNumbers.EDGE3:
                    rot += MathHelper.ToRadians(180.0f);
                    c = new Color(0, 0, 255); break;
                case EdgeNumbers.EDGE4:
                    rot += MathHelper.ToRadians(270.0f);
                    c = new Color(255, 0, 255); break;
                case EdgeNumbers.NO_EDGE:
                    rot = 0;
                    c = new Color(255, 255, 255); break;
            }
            spriteBatch.Draw(texture, WorldToScreen(_arbiter.body1.position), new Rectangle(0, 0, 2, 2), c, rot, Vector2.One * 0.5f, Vector2.One * 4.0f, SpriteEffects.None, 0.0f);


        }

        /// <summary>
        /// The body's scale times 5.12 becomes the pixel size of the stretched texel. The rotation
        /// is negated because WorldToScreen flips the Y axis, which reverses the sense of rotation
        /// on screen.
        /// </summary>
        public void DrawRigidBody(RigidBody _body)
        {
            Vector2 size = new Vector2(_body.scale.X, _body.scale.Y) * scaleFactor;
            Vector2 halfwayxy = new Vector2(0.5f, 0.5f);
            spriteBatch.Draw(texture, WorldToScreen(_body.position), new Rectangle(0, 0, 1, 1), new Color(0, 128, 255, 128), -_body.rotation, halfwayxy, size, SpriteEffects.None, 0.0f);

        }
        public void DrawBB(RigidBody _body)
        {
            spriteBatch.Draw(
                texture,
                WorldToScreen(_body.position),
                new Rectangle(2, 2, 1, 1),
                new Color(0, 0, 0, 50),
                0.0f,
                Vector2.One * 0.5f,
                _body.bb * 2.0f * scaleFactor,
                SpriteEffects.None,
                0.0f
                );

        }

        /// <summary>
        /// Scales by 5.12 and flips Y so world up is screen up, measured from a 768-pixel height.
        /// Example: world (10, 50) gives X 51.2 and Y 768 − 256 = 512.
        /// </summary>
        private Vector2 WorldToScreen(Vector2 worldPos)
        {
            return new Vector2(worldPos.X * scaleFactor, 768.0f - worldPos.Y * scaleFactor);
        }
    }
}
