using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Haiku.Engine
{
    /// <summary>
    /// Represents the state of the onscreen instance.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }

    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// For instance the main menu, the options menu, the "are you sure you
    /// want to quit" message box, and the main game itself are all implemented
    /// as screens.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

    private bool isPopup = false;

    public bool IsPopup
    {
        get { return isPopup; }
        protected set { isPopup = value; }
    }

    private bool takesFocus = true;

    public bool TakesFocus
    {
        get { return takesFocus; }
        protected set { takesFocus = value; }
    }

    private TimeSpan transitionOnTime = TimeSpan.Zero;

    public TimeSpan TransitionOnTime
    {
        get { return transitionOnTime; }
        protected set { transitionOnTime = value; }
    }

    private TimeSpan transitionOffTime = TimeSpan.Zero;

    public TimeSpan TransitionOffTime
    {
        get { return transitionOffTime; }
        protected set { transitionOffTime = value; }
    }

    /// <summary>
    /// A new screen starts fully off (1) in TransitionOn, so it fades in on its first updates.
    /// </summary>
    private float transitionPosition = 1;

    public float TransitionPosition
    {
        get { return transitionPosition; }
        protected set { transitionPosition = value; }
    }

    public byte TransitionAlpha
    {
        // 0 means fully on and 1 means fully off. For example, a position of 0.5 gives 255 -
        // 127.5, which truncates to 127.
        get { return (byte)(255 - (TransitionPosition * 255)); }
    }

    private ScreenState screenState = ScreenState.TransitionOn;

    public ScreenState ScreenState
    {
        get { return screenState; }
        protected set { screenState = value; }
    }

    private bool isExiting = false;

    public bool IsExiting
    {
        get { return isExiting; }
        protected internal set { isExiting = value; }
    }

    private bool otherScreenHasFocus;

    public bool IsActive
    {
        get
        {
            // A screen that is still fading in counts as active and can take input.
            return !otherScreenHasFocus &&
                   (screenState == ScreenState.TransitionOn ||
                    screenState == ScreenState.Active);
        }
    }

    private ScreenManager screenManager;

    public ScreenManager ScreenManager
    {
        get { return screenManager; }
        internal set { screenManager = value; }
    }

    PlayerIndex? controllingPlayer;

    public PlayerIndex? ControllingPlayer
    {
        get { return controllingPlayer; }
        set { controllingPlayer = value; }
    }
        #endregion

        #region Initialization

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public virtual void LoadContent() { }


        /// <summary>
        /// Unload content for the screen.
        /// </summary>
        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is called regardless of whether the screen
        /// is active, hidden, or in the middle of a transition.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Stored every update because IsActive reads it between updates.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away, to die.
                screenState = ScreenState.TransitionOff;
                // An exiting screen is removed only once its position reaches 1, meaning fully
                // faded out.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;
                }
            }
        }


        /// <summary>
        /// Helper for updating the screen transition position.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration finishes the transition in one update and avoids dividing by zero.
            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                // For example, a 16.7 ms frame with a 500 ms transition moves about 0.033 per
                // update, so the transition takes about 30 updates.
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                         time.TotalMilliseconds);
            }

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // The overshoot is clamped so the position stays within 0..1 and TransitionAlpha
                // within 0..255.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }


        /// <summary>
        /// Allows the screen to handle user input. Unlike Update, this method
        /// is only called when the screen is active, and not when some other
        /// screen has taken the focus.
        /// </summary>
        public virtual void HandleInput(InputManager input){}


        /// <summary>
        /// This is called when the screen should draw itself.
        /// </summary>
        public virtual void Draw(GameTime gameTime){}

        #endregion


        #region Helper Methods

        /// <summary>
        /// Helper draws a string with an outline.
        /// </summary>
        protected void DrawOutlinedString(SpriteFont font, string text,
                                              Vector2 position, Color color,
                                              float rotation, Vector2 origin,
                                              float scale, float border,
                                              Color borderColor)
        {
            // The outline fades out faster than the text itself.
            borderColor.A = (byte) (Math.Pow(((1f / 255f) * color.A * .8f), 4) * 255);
            // The outline alpha above is (0.8 * A / 255)^4 * 255. A = 255 gives 104, and A = 128
            // gives only 6.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            
            // Null or empty text draws nothing, not even the outline.
            if (text != null && text!="")
            {
                // Eight offset copies are drawn first so the main text drawn last sits on top. A
                // border of zero or less skips them.
                if (border > 0)
                {
                    spriteBatch.DrawString(font, text, position + new Vector2(border, 0),
                                           borderColor, rotation, origin, scale,
                                           SpriteEffects.None, 0f);
                    spriteBatch.DrawString(font, text, position + new Vector2(-border, 0),
                                           borderColor, rotation, origin, scale,
                                           SpriteEffects.None, 0f);
                    spriteBatch.DrawString(font, text, position + new Vector2(0, border),
                                           borderColor, rotation, origin, scale,
                                           SpriteEffects.None, 0f);
                    spriteBatch.DrawString(font, text, position + new Vector2(0, -border),
                                          borderColor, rotation, origin, scale,
                                          SpriteEffects.None, 0f);

                    spriteBatch.DrawString(font, text, position + new Vector2(border, border),
                                           borderColor, rotation, origin, scale,
                                           SpriteEffects.None, 0f);
                    spriteBatch.DrawString(font, text, position + new Vector2(-border, -border),
                                          borderColor, rotation, origin, scale,
                                          SpriteEffects.None, 0f);
                    spriteBatch.DrawString(font, text, position + new Vector2(-border, border),
                        borderColor, rotation, origin, scale,
                        SpriteEffects.None, 0f);
                    spriteBatch.DrawString(font, text, position + new Vector2(border, -border),
                               borderColor, rotation, origin, scale,
                               SpriteEffects.None, 0f);

                }

                spriteBatch.DrawString(font, text, position, color, rotation, origin, scale,
                                       SpriteEffects.None, 0f);
            }
            
        }

        #endregion

        /// <summary>
        /// Tells the screen to go away. Unlike ScreenManager.RemoveScreen, which
        /// instantly kills the screen, this method respects the transition timings
        /// and will give the screen a chance to gradually transition off.
        /// </summary>
        public void ExitScreen()
        {
            // This skips even the single update a zero-length transition would otherwise spend.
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
    }
}
