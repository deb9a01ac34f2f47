#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Haiku.Engine
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager
    {
        #region Fields

        /// <summary>
        /// Set from the constructor argument and never reassigned; the graphics device and content
        /// manager are both taken from it.
        /// </summary>
        Game game;
        GraphicsDevice graphicsDevice;
        SpriteBatch spriteBatch;

        SpriteFont titleFont, bodyHugeFont, bodyLargeFont, bodyMediumFont, bodySmallFont, bodySmallNumberFont;
        Texture2D blankTexture;

        /// <summary>
        /// Ordered bottom to top: the last entry is the topmost screen. Draw walks it from the
        /// front so the top screen is painted last, and Update walks a copy from the back so the
        /// top screen is updated first.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Per-frame working copy of the screens, so screens can add or remove screens from inside
        /// their own Update without breaking the loop over the master list.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputManager input = InputManager.Instance;

        public Texture2D[] buttonIcons;

        public Texture2D leftArrow, rightArrow;

        bool isInitialized;

        bool traceEnabled;

        #endregion

        #region Properties


        /// <summary>
        /// Gets the current game instance
        /// </summary>
        public Game Game
        {
            get { return this.game; }
        }


        /// <summary>
        /// Gets the current GraphicsDevice.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return this.graphicsDevice; }
        }

        /// <summary>
        /// Gets the SpriteBatch.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return this.spriteBatch; }
        }


        /// <summary>
        /// Gets the title font.
        /// </summary>
        public SpriteFont TitleFont
        {
            get { return this.titleFont; }
        }


        /// <summary>
        /// Gets the font for the giant heading text.
        /// </summary>
        public SpriteFont BodyHugeFont
        {
            get { return this.bodyHugeFont; }
        }

        /// <summary>
        /// Gets the font for the large heading text.
        /// </summary>
        public SpriteFont BodyLargeFont
        {
            get { return this.bodyLargeFont; }
        }

        /// <summary>
        /// Gets the font for the medium text.
        /// </summary>
        public SpriteFont BodyMediumFont
        {
            get { return this.bodyMediumFont; }
        }

        /// <summary>
        /// Gets the font for the small text.
        /// </summary>
        public SpriteFont BodySmallFont
        {
            get { return this.bodySmallFont; }
        }

        /// <summary>
        /// Gets the font for numbers in the small text.
        /// </summary>
        public SpriteFont BodySmallNumberFont
        {
            get { return this.bodySmallNumberFont; }
        }


        /// <summary>
        /// Gets or sets the trace enabled flag. When this is set, the screen
        /// manager collects the names of all screens each frame.
        /// </summary>
        public bool TraceEnabled
        {
            get { return this.traceEnabled; }
            set { this.traceEnabled = value; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
        {
            this.game = game;
            this.graphicsDevice = game.GraphicsDevice;
            this.isInitialized = true;
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public void Initialize()
        {
            this.isInitialized = true;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        public void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = game.Content;

            // Every screen shares this SpriteBatch, so LoadContent must run before any Draw or
            // FadeBackBufferToBlack call.
            this.spriteBatch = new SpriteBatch(this.graphicsDevice);

            this.titleFont = content.Load<SpriteFont>("Fonts/TitleFont");
            this.bodyHugeFont = content.Load<SpriteFont>("Fonts/BodyHugeFont");
            this.bodyLargeFont = content.Load<SpriteFont>("Fonts/BodyLargeFont");
            this.bodyMediumFont = content.Load<SpriteFont>("Fonts/BodyMediumFont");
            this.bodySmallFont = content.Load<SpriteFont>("Fonts/BodySmallFont");
            this.bodySmallNumberFont = content.Load<SpriteFont>("Fonts/BodySmallNumberFont");

            this.blankTexture = content.Load<Texture2D>("Textures/FrontEnd/Blank");

            // The slot order is fixed and callers pick an icon by index: 0-1 bumpers, 2-7 face,
            // back and start buttons, 8-14 d-pad variants, 15-16 sticks, 17-18 triggers. The size
            // must stay 19 to match.
            this.buttonIcons = new Texture2D[19];
            this.buttonIcons[0] = content.Load<Texture2D>("Textures/Buttons/48/bumper_left");
            this.buttonIcons[1] = content.Load<Texture2D>("Textures/Buttons/48/bumper_right");

            this.buttonIcons[2] = content.Load<Texture2D>("Textures/Buttons/48/button_a");
            this.buttonIcons[3] = content.Load<Texture2D>("Textures/Buttons/48/button_b");
            this.buttonIcons[4] = content.Load<Texture2D>("Textures/Buttons/48/button_x");
            this.buttonIcons[5] = content.Load<Texture2D>("Textures/Buttons/48/button_y");
            this.buttonIcons[6] = content.Load<Texture2D>("Textures/Buttons/48/button_back");
            this.buttonIcons[7] = content.Load<Texture2D>("Textures/Buttons/48/button_start");

            this.buttonIcons[8] = content.Load<Texture2D>("Textures/Buttons/48/dpad_up");
            this.buttonIcons[9] = content.Load<Texture2D>("Textures/Buttons/48/dpad_down");
            this.buttonIcons[10] = content.Load<Texture2D>("Textures/Buttons/48/dpad_left");
            this.buttonIcons[11] = content.Load<Texture2D>("Textures/Buttons/48/dpad_right");
            this.buttonIcons[12] = content.Load<Texture2D>("Textures/Buttons/48/dpad_leftright");
            this.buttonIcons[13] = content.Load<Texture2D>("Textures/Buttons/48/dpad_updown");
            this.buttonIcons[14] = content.Load<Texture2D>("Textures/Buttons/48/dpad_all");

            this.buttonIcons[15] = content.Load<Texture2D>("Textures/Buttons/48/stick_left");
            this.buttonIcons[16] = content.Load<Texture2D>("Textures/Buttons/48/stick_right");

            this.buttonIcons[17] = content.Load<Texture2D>("Textures/Buttons/48/trigger_left");
            this.buttonIcons[18] = content.Load<Texture2D>("Textures/Buttons/48/trigger_right");

            this.leftArrow = content.Load<Texture2D>("Textures/FrontEnd/ArrowLeft");
            this.rightArrow = content.Load<Texture2D>("Textures/FrontEnd/ArrowRight");

            // Load content belonging to the screens.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates all screens.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            screensToUpdate.Clear();
            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // When the game window is not active, every screen is told another screen has focus,
            // so no screen handles input this frame.
            bool otherScreenHasFocus = !game.IsActive;
            bool coveredByOtherScreen = false;


            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Taking from the end visits screens from the topmost down.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only screens transitioning on or fully active can take input or cover the
                // screens below; a screen that is transitioning off or hidden lets both through. A
                // popup that is active takes input but does not mark the lower screens as covered.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                        screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen that takes focus,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus && screen.TakesFocus == true)
                    {
                        // At most one screen gets HandleInput per frame: the topmost active screen
                        // with TakesFocus set. Lower screens still update, but with
                        // otherScreenHasFocus true.
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Collects the names of all the screens, for debugging.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
            {
                screenNames.Add(screen.GetType().Name);
            }

        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // Front-to-back order paints the bottom screen first, so popups and overlays end up on
            // top.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Cleared so that a screen added again after exiting is updated as a normal screen.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                // isInitialized is already true from the constructor, so a screen's content is
                // loaded here on every add, before it is placed on the stack.
                screen.LoadContent();
            }

            // Appending makes the new screen the topmost one.
            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also dropped from the working copy, so a screen removed during Update is not updated
            // later in the same frame. List.Remove on an item it does not hold does nothing.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // A copy, so callers can loop over it while screens are added or removed.
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = graphicsDevice.Viewport;

            // Uses the shared SpriteBatch, so this must not be called while a screen has that
            // batch open between Begin and End, or Begin throws.
            spriteBatch.Begin();

            // Alpha 0 leaves the frame unchanged and 255 covers it in solid black. The byte cast
            // is unchecked by default, so out-of-range values wrap: 256 becomes 0 and 300 becomes
            // 44.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (byte)alpha));


            spriteBatch.End();
        }


        #endregion
    }
}
