/*
 * Animates a texture with optional text, moving position, scale and rotation from start to end
 * values as time passes. Update adds up elapsed time and turns it into a progress fraction, and
 * the Pos, Scale and Rot getters read that fraction, so until Update runs they return the start
 * values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DrasaZo
{
    public class Splash
    {
        private float _duration;
        private Vector2 _fromPos;
        private Vector2 _toPos;
        private Vector2 _fromScale;
        private Vector2 _toScale;
        private float _fromRot;
        private float _toRot;
        /// <summary>
        /// Elapsed time divided by duration; it is never clamped, so once the duration has passed
        /// it goes above 1 and the lerps carry on past the end values.
        /// </summary>
        float _progress = 0f;
        float _tickCount;
        /// <summary>
        /// Called on every Tex read, so the texture is fetched again each time.
        /// </summary>
        Func<Texture2D> _getTex;

        public bool IsMasked;
        public Color Colour;
        public Vector2 Origin;
        public string Text;

        public Splash(bool isMasked, float duration, Vector2 fromPos, Vector2 toPos, Vector2 fromScale, Vector2 toScale, float fromRot, float toRot, Color colour, Func<Texture2D> getTex, string text)
        {
            IsMasked = isMasked;
            _duration = duration;
            _fromPos = fromPos;
            _toPos = toPos;
            _fromScale = fromScale;
            _toScale = toScale;
            _fromRot = fromRot;
            _toRot = toRot;
            Colour = colour;
            _getTex = getTex;
            Text = text;
        }

        /// <summary>
        /// A splash with no caption: the text is empty, so drawing it writes nothing.
        /// </summary>
        public Splash(bool isMasked, float duration, Vector2 fromPos, Vector2 toPos, Vector2 fromScale, Vector2 toScale, float fromRot, float toRot, Color colour, Func<Texture2D> getTex)
            : this(isMasked, duration, fromPos, toPos, fromScale, toScale, fromRot, toRot, colour, getTex, string.Empty)
        {
        }

        public Vector2 Pos
        {
            get
            {
                // Reading Pos fills in the texture centre as Origin if none was set, using integer
                // halves: a 65×32 texture gives (32, 16). An Origin set to zero on purpose is
                // replaced as well.
                if (Origin == Vector2.Zero)
                {
                    Origin = new Vector2(Tex.Width / 2, Tex.Height / 2);
                }
                return Vector2.Lerp(_fromPos, _toPos, _progress);
            }
        }

        public Vector2 Scale
        {
            get
            {
                return Vector2.Lerp(_fromScale, _toScale, _progress);
            }
        }

        public float Rot
        {
            get
            {
                // Rotation is stored in degrees and returned in radians.
                return MathHelper.ToRadians(MathHelper.Lerp(_fromRot, _toRot, _progress));
            }
        }

        public Texture2D Tex
        {
            get
            {
                return _getTex();
            }
        }

        public void Update(float deltaTime)
        {
            _tickCount += deltaTime;
            // With a 2 s duration, 0.5 s of updates gives progress 0.25. A zero duration divides
            // by zero and gives infinity or NaN instead of throwing.
            _progress = _tickCount / _duration;
        }

    }
}
