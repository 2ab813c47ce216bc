/*
 * One page of instructions: a title, two description lines and a looping picture animation.
 * LoadContent must run first; it loads frames named Content/Instruct/step-n. Update advances the
 * frame every half second, and Draw places the text and the picture according to how far the page
 * has slid on.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;

namespace DrasaZo
{
    public class InstructionStep
    {
	    const int MaxFrames=10;
        const float CycleTime = 0.5f;

        string _title;
        string _desc1;
        string _desc2;

        int _stepNumber;

        float _tickCount;

        int _activeFrame = 0;
        int _texWidth;
        int _texHeight;

        List<Texture2D> _frameTextures = new List<Texture2D>();

        public InstructionStep (int stepNumber, string title, string desc1, string desc2)
            : base ()
        {
            Viewport viewport = ScreenManager.colMan.device.Viewport;

            _stepNumber = stepNumber;

            _title = title;
            _desc1 = desc1;
            _desc2 = desc2;
        }

        public void LoadContent(ContentManager content)
        {            
                    // Tries ten frame names and skips any that fail to load, so the list holds
                    // only the frames that exist, in order. The stored size is that of the last
                    // frame loaded.
                    for (int x = 0; x < MaxFrames;x++) 
                    {
                        try
                        {
                            Texture2D tex = content.Load<Texture2D>("Content/Instruct/" + _stepNumber + "-" + x);

                            _texHeight = tex.Height;
                            _texWidth = tex.Width;

                            _frameTextures.Add(tex); 
                        }
                        catch (Exception)
                        {
                        }
                    }
        }

        public void Draw (SpriteBatch sBatch, float onScreenDelta, Color c)
        {
            PresentationParameters pp = ScreenManager.colMan.device.PresentationParameters;

            int halfWidth = pp.BackBufferWidth / 2;

            // The picture is centred and rises from the bottom as onScreenDelta goes from 0 to 1,
            // ending safeY pixels above the bottom. Example: a back buffer 720 high, safeY 40, a
            // picture 300 high and delta 1 give y = 720 - 40 - 300 = 380.
            Vector2 imgPos = new Vector2(halfWidth - _texWidth / 2, pp.BackBufferHeight - CollectionManager.safeY - _texHeight * (onScreenDelta));

            // Nothing is drawn when no frames loaded or when the current frame has been disposed.
            if (_frameTextures.Count > _activeFrame && !_frameTextures[_activeFrame].IsDisposed)
            {
                sBatch.Draw(_frameTextures[_activeFrame], imgPos, c);
            }

            int xPos = halfWidth -400;

            // Text rows sit at y 100, 140 and 170 scaled by onScreenDelta, 400 pixels left of
            // centre, each drawn as a black shadow and then in white.
            sBatch.DrawString(ScreenManager.Font, _title, new Vector2(xPos, 100 * onScreenDelta) + ScreenManager.ShadowOffset, Color.Black);
            sBatch.DrawString(ScreenManager.Font, _title, new Vector2(xPos, 100 * onScreenDelta), Color.White);
            sBatch.DrawString(ScreenManager.FontSmall, _desc1, new Vector2(xPos, 140 * onScreenDelta) + ScreenManager.ShadowOffset, Color.Black);
            sBatch.DrawString(ScreenManager.FontSmall, _desc1, new Vector2(xPos, 140 * onScreenDelta), Color.White);
            sBatch.DrawString(ScreenManager.FontSmall, _desc2, new Vector2(xPos, 170 * onScreenDelta) + ScreenManager.ShadowOffset, Color.Black);
            sBatch.DrawString(ScreenManager.FontSmall, _desc2, new Vector2(xPos, 170 * onScreenDelta), Color.White);
        }

        public void Update (float deltaTime)
        {
            _tickCount += deltaTime;

            if (_tickCount > CycleTime)
            { 
                _activeFrame++;

                // Wraps to the first frame after the last one; with no frames loaded it stays at
                // 0.
                if (_activeFrame > _frameTextures.Count - 1) { _activeFrame = 0; }

                _tickCount = 0;
            }
        }
    }
}
