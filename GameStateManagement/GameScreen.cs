/*
 * Provides the shared lifecycle for every screen the screen manager stacks. Each frame, Update
 * moves a transition position between 1 (fully off) and 0 (fully on), depending on whether the
 * screen is exiting, covered or uncovered, and sets ScreenState to match. TransitionAlpha and
 * ShadowColour turn that position into fade values for drawing. Removal takes three steps:
 * ExitScreen either removes the screen at once when TransitionOffTime is zero or sets IsExiting;
 * Draw then flags removal once the position has reached 1; and the next Update hands the screen to
 * ScreenManager.RemoveScreen. Subclasses that override Update or Draw must call the base method,
 * or this sequence stops.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    ///  A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// For instance the main menu, the options menu, the "are you sure you
    /// want to quit" message box, and the main game itself are all implemented
    /// as screens.
    /// </summary>
    public abstract class GameScreen
    {
        #region Private Fields
        /// <summary>
        /// Set by Draw when an exiting screen has fully faded out, and acted on at the start of the
        /// next Update, so the removal itself happens during an update rather than during drawing.
        /// </summary>
        private bool _doRemove = false;
        /// <summary>
        /// Cached from the latest Update call so that IsActive can answer between updates.
        /// </summary>
        private bool otherScreenHasFocus;
        private ScreenManager screenManager;
        #endregion

        #region Public Properties

        /// <summary>
        /// Flag to show the logo in the corner
        /// </summary>
        public bool ShowsLogo = true;

        /// <summary>
        /// Flag to show the animated logo HUD instead of the HowToPlay HUD
        /// </summary>
        public bool ShowsHotGaldalor = false;

        /// <summary>
        /// The background mode to use for this GameScreen, default is Streak
        /// </summary>
        public BackgroundMode BackMode = BackgroundMode.Streak;

        /// <summary>
        /// Normally when one screen is brought up over the top of another,
        /// the first screen will transition off to make room for the new
        /// one. This property indicates whether the screen is only a small
        /// popup, in which case screens underneath it do not need to bother
        /// transitioning off.
        /// </summary>
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }
        private bool isPopup = false;

        /// <summary>
        /// Indicates how long the screen takes to transition on when it is 
        /// activated.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }
        private TimeSpan transitionOnTime = TimeSpan.Zero;

        /// <summary>
        /// Indicates how long the screen takes to transition off when it is 
        /// deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }
        private TimeSpan transitionOffTime = TimeSpan.Zero;

        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing)
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }
        /// <summary>
        /// Starts at 1, fully off, so a newly added screen fades in over TransitionOnTime instead
        /// of appearing at full strength.
        /// </summary>
        private float transitionPosition = 1;

        /// <summary>
        /// Gets the current alpha of the screen transition, ranging
        /// from 1 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing)
        /// </summary>
        public byte TransitionAlpha
        {
            // Maps the position linearly onto 255..0: position 0 gives 255, position 1 gives 0,
            // and position 0.5 gives 127 because 127.5 is truncated by the cast.
            get { return (byte)(255 - (TransitionPosition * 255)); }
        }

        /// <summary>
        /// Gets shadown colour based on current transition position
        /// </summary>
        public Color ShadowColour
        {
            get
            {
                // Uses half the range of TransitionAlpha, so shadows peak at 127, about half
                // opacity, when the screen is fully on and vanish at position 1.
                byte alpha = (byte)(127 - (TransitionPosition * 127));
                return new Color((byte)0, (byte)0, (byte)0, alpha);
            }
        }

        /// <summary>
        /// Gets the current screen transition state.
        /// </summary>
        public ScreenState ScreenState {
            get { return screenState; }
            protected set { screenState = value; }
        }
        /// <summary>
        /// New screens begin in TransitionOn, which already counts as active for IsActive, so a
        /// menu responds while it is still fading in.
        /// </summary>
        private ScreenState screenState = ScreenState.TransitionOn;

        /// <summary>
        /// Gets whether or not the screen is exiting, ie whether it has requested
        /// it's removal
        /// </summary>
        public bool IsExiting
        {
            get { return isExiting; }
            protected set { isExiting = value; }
        }
        private bool isExiting = false;

        /// <summary>
        /// Checks whether this screen is active and can respond to use input
        /// </summary>
        public bool IsActive
        {
            get
            {
                // A screen that is fading off or hidden, or one beneath a screen that holds focus,
                // is not active, so input handling and selection highlighting stop as soon as it
                // starts leaving.
                return !otherScreenHasFocus &&
                    (screenState == ScreenState.TransitionOn ||
                    screenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// Gets the manager that this screen belongs to.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }

        /// <summary>
        /// Accumulates seconds only in the uncovered, non-exiting branch of Update, so it pauses
        /// while the screen is covered or leaving.
        /// </summary>
        protected float animationTimer = 0;

        #endregion

        #region Public Methods

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public virtual void LoadGraphicsContent(bool loadAllContent) { }

        /// <summary>
        /// Unload content for the screen
        /// </summary>
        public virtual void UnloadGraphicsContent(bool unloadAllContent) { }


        /// <summary>
        /// Update is called when the screen should update itself
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
            bool coveredByOtherScreen)
        {
            // The branch order matters: a pending removal wins over everything else, then exiting,
            // then being covered.
            this.otherScreenHasFocus = otherScreenHasFocus;
            if (_doRemove)
            {
                ScreenManager.RemoveScreen(this);
                // Both flags are cleared after removal, so if the same instance is added again it
                // starts from a normal state instead of being removed straight away.
                isExiting = false;
                _doRemove = false;
            }
            else if (isExiting)
            {
                // If the screen is going away then transition off
                screenState = ScreenState.TransitionOff;
                // The return value is ignored here, so the state stays TransitionOff even after
                // the position reaches 1; Draw turns that end point into the removal flag.
                UpdateTransition(gameTime, transitionOffTime, 1);
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, transition off
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Screen is hidden
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Screen should transition to active
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Fully active now.
                    screenState = ScreenState.Active;
                }
                // also increment the animation timer
                animationTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        /// <summary>
        /// Advances the position by elapsed time divided by the given duration, in the given
        /// direction (+1 toward off, -1 toward on), and reports whether it is still between the
        /// ends. For example, a 16.7 ms frame with a 500 ms duration moves 0.033 per frame, so a
        /// full fade takes about 30 frames.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time,
                                      int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration gives a step of 1, which always reaches an end in a single frame and
            // also avoids dividing by zero.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if ((transitionPosition <= 0) || (transitionPosition >= 1))
            {
                // Clamping keeps the overshoot from the last frame out of TransitionAlpha and
                // ShadowColour, which would otherwise fall outside the 0..255 range before the
                // byte cast.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // No, still busy transitioning.
            return true;
        }

        public virtual void HandleInput(InputState input)
        { }

        public virtual void Draw(GameTime gameTime)
        {
            // Only an exiting screen that has fully faded flags itself here; a covered screen also
            // reaches position 1, but it stays on the stack as Hidden.
            if(isExiting && TransitionPosition == 1)
                _doRemove = true;
        }

        #endregion

        #region Management Methods

        /// <summary>
        /// Tells the screen to go away, either at once or after transitioning off.
        /// </summary>
        public void ExitScreen()
        {
            // With a zero off time the screen is removed immediately and never goes through the
            // IsExiting path.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }
        }
        #endregion
    }
}
