#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Ascension.MenuSystem
{
    /// <summary>
    /// Base for every screen the manager stacks. Derived screens set transition times and the popup
    /// flag through the protected setters and override the virtual hooks.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        private bool isPopup;
        private TimeSpan transitionOnTime = TimeSpan.Zero;
        private TimeSpan transitionOffTime = TimeSpan.Zero;
        private ScreenState screenState;
        private bool isExiting;
        private bool otherScreenHasFocus;

        /// <summary>
        /// 1 means fully off and 0 fully on, so a new screen starts hidden and fades in.
        /// </summary>
        float transitionPosition = 1;

        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }

        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        public byte TransitionAlpha
        {
            // Position 0 gives 255 (opaque) and 1 gives 0. For 0.5 the result is 255 - 127.5,
            // truncated to 127.
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }

        public bool IsActive
        {
            get
            {
                // TransitionOn counts as active, so a screen takes input while still fading in.
                // TransitionOff and Hidden never do.
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn ||
                        screenState == ScreenState.Active);
            }
        }

        private MenuSystemManager screenManager;

        public MenuSystemManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }

        private PlayerIndex? controllingPlayer;

        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        protected bool showGameLogo = false;

        public bool ShowGameLogo
        {
            get { return showGameLogo; }
        }

       
        #endregion

        #region Initialization

      
        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw


        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            // Stored first so IsActive reflects this frame's focus for the rest of this update and
            // the following draw.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away to die, it should transition off, and it is
                // removed once the transition has finished.
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOff;
                else
                    // Transition finished!
                    ScreenState = ScreenState.Hidden;
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOn;
                else
                    // Transition finished!
                    ScreenState = ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the position by one frame's share of the duration. Returns true while moving and
        /// false once the end is reached. Direction +1 heads toward hidden (1) and -1 toward active
        /// (0). A 16.7 ms frame with a 500 ms time moves about 0.033, so about 30 frames.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration gives a delta of 1, which finishes in one frame and avoids dividing
            // by zero.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)
                    (gameTime.ElapsedGameTime.TotalMilliseconds /
                               time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Overshoot such as 1.02 or -0.03 is pulled back into 0..1 so TransitionAlpha
                // stays within 0..255.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }


        public virtual void HandleInput(InputState input) { }

        /// <summary>
        /// Draws the screen. The default implementation does nothing.
        /// </summary>
        public virtual void Draw(GameTime gameTime) { }

        #endregion

        #region Public Methods

     
        /// <summary>
        /// With a zero off-time the screen is removed now. Otherwise IsExiting is set, and Update
        /// hands the screen to RemoveScreen on a later frame.
        /// </summary>
        public void ExitScreen()
        {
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

        /// <summary>
        /// Same rule as ExitScreen, but removal goes through RemovePauseScreen for screens kept by
        /// the manager's pause-screen calls.
        /// </summary>
        public void ExitPauseScreen()
        {
            if (transitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemovePauseScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }
        }
        /// <summary>
        /// Overrides read ScreenManager here rather than in their constructors, where it has not
        /// been assigned yet.
        /// </summary>
        internal virtual void Initialize()
        {
            // do nothing by default
        }

        #endregion

    }
}
