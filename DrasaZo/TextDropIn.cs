/*
 * Animates an image dropping in toward a point set relative to the screen centre. After waitCount
 * seconds it speeds up along the gravity direction until it reaches that point, then plays a
 * landing cue. LoadContent must be called before Draw, because it loads the texture and sets the
 * start position 700 units back along the gravity vector.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;
using Microsoft.Xna.Framework.Audio;


namespace DrasaZo
{
    public class TextDropIn
    {
        private Vector2 _pos;
        private Vector2 _endPos;

        private Vector2 _gravityVector;
        private string _texName;
        private Texture2D _tex;

        private float _waitCount;
        private float _tickCount;
        private float _acc = 0;

        /// <summary>
        /// Distance still left to the end point. It counts down to 0, and 0 means the image has
        /// landed.
        /// </summary>
        private float _offset = 700;

        public TextDropIn(string textureName, Vector2 endPos, Vector2 gravityVector, float waitCount)
        {
            Viewport vp = ScreenManager.colMan.device.Viewport;
            // The endPos argument is an offset from the viewport centre.
            _endPos = new Vector2(vp.Width / 2, vp.Height / 2) + endPos;
            _gravityVector = gravityVector;
            _waitCount = waitCount;
            _texName = textureName;
        }

        public void LoadContent(ContentManager content)
        {
            _tex = content.Load<Texture2D>("Content/Img/" + _texName);
            CalcPos();
        }

        private void CalcPos()
        {
            // Position = end − gravity × offset. With a gravity of (0, 1) the image starts 700
            // pixels above its end point and falls down onto it.
            _pos = _endPos - new Vector2(_gravityVector.X * _offset, _gravityVector.Y * _offset);
        }

        public void Draw(SpriteBatch sBatch, Color c)
        {
            sBatch.Draw(_tex, _pos, c);
        }

        public void Update(float deltaTime)
        {
            _tickCount += deltaTime;
            if (_tickCount > _waitCount && _offset > 0)
            {
                // The speed grows by 2000 per second each second. At 1/60-second frames, the first
                // frame has acc ≈ 33.3 and moves about 0.56, and each later frame moves further.
                _acc += deltaTime * 2000;
                _offset -= deltaTime * _acc;
                // Clamping to 0 stops the block from running again, because it needs _offset > 0,
                // so the cue plays only on the frame the image lands.
                if (_offset < 0)
                {
                    _offset = 0;
                    ScreenManager.colMan.audioManager.soundBank.PlayCue("DropAward");
                }
                CalcPos();
            }
        }
    }
}
