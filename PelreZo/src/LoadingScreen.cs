#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Haiku.Engine;

#endregion

namespace PelreZo
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Vertical offsets in pixels from the centred position: the title sits 55 above, and the
        /// two hint lines sit at 0 and 35.
        /// </summary>
        private const float HINT_TITLE_YPOS_OFFSET = -55;
        private const float HINT1_YPOS_OFFSET = 0;
        private const float HINT2_YPOS_OFFSET = 35;

        private const string loadingMessage = "Loading...";


        /// <summary>
        /// When false, nothing is drawn, but the screen still waits for the others to leave before
        /// loading.
        /// </summary>
        bool loadingIsSlow;
        bool otherScreensAreGone;

        string hintTitle;
        string hintMessage1;
        string hintMessage2;
        string tipMessage;

        GameScreen[] screensToLoad;

        #endregion

        #region Initialization


        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, 
                                    bool loadingIsSlow,
                                    string[] hintsAndTips, 
                                    GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            // Blank defaults let Draw measure and draw every string without null checks.
            hintTitle = "";
            hintMessage1 = "";
            hintMessage2 = "";
            tipMessage = "";

            // Expected order is title, first hint line, second hint line, tip. A short array or a
            // null entry leaves that slot blank.
            if (hintsAndTips != null)
            {
                if (hintsAndTips.Length > 0 && hintsAndTips[0] != null)
                {
                    hintTitle = hintsAndTips[0];
                }

                if (hintsAndTips.Length > 1 && hintsAndTips[1] != null)
                {
                    hintMessage1 = hintsAndTips[1];
                }

                if (hintsAndTips.Length > 2 && hintsAndTips[2] != null)
                {
                    hintMessage2 = hintsAndTips[2];
                }

                if (hintsAndTips.Length > 3 && hintsAndTips[3] != null)
                {
                    tipMessage = hintsAndTips[3];
                }
                
            }

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, 
                                bool loadingIsSlow, 
                                string[] hintsAndTips,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            hintsAndTips,
                                                            screensToLoad);

            // Added after every existing screen was told to exit, so this screen fades in while
            // they fade out.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone && IsActive)
            {
                // The loading screen removes itself before adding the targets, so it is gone when
                // they load.
                ScreenManager.RemoveScreen(this);

                // Null entries in screensToLoad are skipped.
                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the  game timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone:in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            // otherScreensAreGone is set above this check, so a fast load still proceeds with
            // nothing drawn.
            if (loadingIsSlow)
            {

                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont titleFont = ScreenManager.TitleFont;
                SpriteFont hintFont = ScreenManager.BodyLargeFont;
                SpriteFont tipsFont = ScreenManager.BodyLargeFont;

                Viewport viewport = ScreenManager.Game.GraphicsDevice.Viewport;
                // The full viewport size, which each position halves or scales. Example:
                // 1280x720.
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                // TransitionAlpha fades the text in and out with the screen.
                Color mainColor = new Color(255, 255, 255, TransitionAlpha);
                Color titleColor = new Color(255, 222, 0, TransitionAlpha);
                
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha);

                spriteBatch.Begin();

                // bottom right loading message

                Vector2 tipsMessageMeasure = tipsFont.MeasureString(loadingMessage);
                Vector2 position = Vector2.Zero;

                // Right-aligned with a margin of 8% of the width. At 1280 wide, X = 1280 - (102.4
                // + text width).
                position.X = viewportSize.X - (viewportSize.X * 0.08f + tipsMessageMeasure.X);
                // Bottom margin of 10% of the height. At 720 high, Y = 720 - text height - 72.
                position.Y = viewportSize.Y - tipsMessageMeasure.Y - viewportSize.Y * 0.1f;
                
                spriteBatch.DrawString(tipsFont, loadingMessage, position, mainColor);

                // hint title and 2 lines

                Vector2 hintMessageMeasure = titleFont.MeasureString(hintTitle);
                // Halving the leftover space centres the text on both axes. The offset then moves
                // it vertically.
                position = (viewportSize - hintMessageMeasure) / 2;
                position.Y += HINT_TITLE_YPOS_OFFSET;

                spriteBatch.DrawString(titleFont, hintTitle, position, titleColor);

                hintMessageMeasure = hintFont.MeasureString(hintMessage1);
                position = (viewportSize - hintMessageMeasure) / 2;
                position.Y += HINT1_YPOS_OFFSET;

                spriteBatch.DrawString(hintFont, hintMessage1, position, mainColor);

                hintMessageMeasure = hintFont.MeasureString(hintMessage2);
                position = (viewportSize - hintMessageMeasure) / 2;
                position.Y += HINT2_YPOS_OFFSET;

                spriteBatch.DrawString(hintFont, hintMessage2, position, mainColor);

                // bottom left tip

                tipsMessageMeasure = tipsFont.MeasureString(tipMessage);
                position = Vector2.Zero;

                // Left margin of 9% of the width, which is 115.2 at 1280.
                position.X += viewportSize.X * 0.09f;
                position.Y = viewportSize.Y - tipsMessageMeasure.Y - viewportSize.Y * 0.1f;

                spriteBatch.DrawString(tipsFont, tipMessage, position, mainColor);

                // The heading sits 40 pixels above the top of the tip text.
                position.Y -= 40;
                
                spriteBatch.DrawString(tipsFont, "Gliding Tips", position, titleColor); 
                
                spriteBatch.End();
            }
            
        }


        #endregion
    }
}
