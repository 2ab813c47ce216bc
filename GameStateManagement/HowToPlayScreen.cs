#region Using Statements
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DrasaZo;

#endregion

namespace GameStateManagement
{
    class HowToPlayScreen : GameScreen
    {
        private static ContentManager content;
        private List<InstructionStep> _steps;
        private static int _loadedSteps = 0;
        private Thread loadingThread;

        private int _activeStepIndex = 0;

        /// <summary>
        /// Seconds active (GameScreen's timer); input waits until it passes 1.
        /// </summary>
        private float secondsActive { get { return animationTimer; } }

        private InstructionStep _activeStep
        {
            get
            {
                return _steps[_activeStepIndex];
            }
        }

        public HowToPlayScreen()
        {
            BackMode = BackgroundMode.Streak;
            TransitionOnTime = TimeSpan.FromSeconds(.25f);
            TransitionOffTime = TimeSpan.FromSeconds(.5f);

            //don't draw menus on top of this screen
            IsPopup = false;
            ShowsLogo = false;

            _steps = new List<InstructionStep>()
            {
                new InstructionStep(0, "How to Play", "Right on stick or d-pad or 'A' button for next page.", "'B' button to exit."),
                new InstructionStep(1, "Basic Steering", "Move the left stick left and right to turn the kart.", ""),
                new InstructionStep(2, "Accelerating", "Right trigger controls the kart's throttle.", ""),
                new InstructionStep(3, "Breaking/Reverse", "Left trigger controls the breaks, continue to hold for reverse.", ""),
                new InstructionStep(4, "Power-sliding", "Hold in the left trigger while accelerating and turning.", "Note: Your kart charges a mini boost while sliding."),
                new InstructionStep(5, "Shoot/Use Item", "Move the right stick forward or back, item dependent.", "ie. Rockets shoot forward or backward, boost... boosts."),
                new InstructionStep(6, "Cycle Through Items", "Move the right stick left and right to select the item you wish to use.", "Note: the truck only has one item so this does nothing."),
                new InstructionStep(7, "Items", "", ""),
            };
        }



        #region Update

        /// <summary>
        /// Loads the first instruction step right away and the remaining
        /// steps on a background thread.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);


            _activeStep.LoadContent(content);
            _loadedSteps = 1;

            // Use a seperate thread to load our remaining instructions
            
            ThreadStart threadStart = new ThreadStart(delegate()
                {
                    for (int i = 1; i < _steps.Count; i++)
                    {
                        _steps[i].LoadContent(content);
                        _loadedSteps++;
                    }
                });//end thread

            loadingThread = new Thread(threadStart);
            loadingThread.Start();

        }//end LoadGraphicsContent

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
                content.Unload();

        }//end UnloadGraphicsContent

        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is called regardless of whether the screen
        /// is active, hidden, or in the middle of a transition.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

                _activeStep.Update(elapsedSeconds);

            }//end if active
        }//end update

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
                
            if (secondsActive > 1 && (input.StartGame || input.PauseGame || input.MenuCancel))
            {
                DoExit();
            }
            else if (input.MenuSelect || input.MenuRight)
            {
                if (_loadedSteps - 1 > _activeStepIndex || _loadedSteps == _steps.Count)
                {
                    _activeStepIndex++;

                    if (_activeStepIndex == _steps.Count)
                    {
                        _activeStepIndex = _steps.Count - 1;
                        DoExit();
                    }
                }

               
            }
            else if (input.MenuLeft)
            {
                _activeStepIndex--;
                if (_activeStepIndex < 0)
                {
                    _activeStepIndex = 0;
                }
            }
        }//end input

        private void DoExit()
        {
            if (loadingThread != null)
            {
                loadingThread.Join();
            }

            this.ScreenManager.AddScreen(new MainMenuScreen());
            ExitScreen();
        }//end do exit

        #endregion

        #region Draw

        /// <summary>
        /// Draws the instructions screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            GameplayScreen.SetDeviceRenderState(ScreenManager.colMan.device);

            byte alpha = TransitionAlpha;
            Color color = new Color(255, 255, 255, alpha);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            _activeStep.Draw(ScreenManager.SpriteBatch, alpha / 256.0f, color);

            if (_loadedSteps - 1 <= _activeStepIndex && 
                _loadedSteps < _steps.Count)
            {
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 measure = ScreenManager.Font.MeasureString("Next Screen Loading...");
                string message = "Next Screen Loading...";

                ScreenManager.SpriteBatch.DrawString(
                    ScreenManager.Font,
                    message,
                    new Vector2(
                        viewport.TitleSafeArea.Width - measure.X,
                        viewport.TitleSafeArea.Height - measure.Y),
                    color);
            }

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }//end draw

        #endregion

    }//end how to play screen
}
