/*
 * Presents a three-entry level picker whose preview images come from a texture table shared by
 * every instance. LoadStaticContent fills that table and UnloadStaticContent releases it. Each
 * entry keeps its own variant index, stepped with left/right and wrapped over the table's second
 * dimension; that index picks both the drawn image and the weather that is passed on. Choosing an
 * entry either starts loading a gameplay screen or, for a single-player event other than Free
 * Flight, pushes a challenge info screen. While the table holds the locked trial images, Update
 * swaps in the full images and unlocks the entries once trial mode ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;
using PelreZo.Gameplay;

namespace PelreZo
{
    /// <summary>
    /// The entry index is also the row in levelTextures, the slot in selectedLevelVariant and the
    /// index into WorldManager.Instance.WorldList, so all of these must describe the levels in the
    /// same order.
    /// </summary>
    class LevelSelectMenuScreen : MenuScreen
    {
        #region Fields

        // Controls level appearance
        private static Texture2D[,] levelTextures;
        /// <summary>
        /// These entries have empty text; a level is shown only through the texture that Draw
        /// paints at the entry's position.
        /// </summary>
        private MenuEntry[] levelMenuEntry;

        // How/will the level be played?
        private int[] selectedLevelVariant = new int[3];

        // Hints and Tips
        private string selectedLevelMessage = "Press Left/Right to change time of day.";

        // Challenge info
        private string eventType = "Free Flight";

        // Avoid menu crashing if taken down
        private static bool staticContentDisposed = false;
        /// <summary>
        /// True while the shared table holds the locked images; Update checks it so it can load the
        /// full images once trial mode has ended.
        /// </summary>
        private static bool staticContentIsTrial = false;
        /// <summary>
        /// Kept from LoadStaticContent so Update can later load the unlocked images without needing
        /// a ContentManager of its own.
        /// </summary>
        private static ContentManager backgroundScreenContent;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LevelSelectMenuScreen(string eventType) : base("Select Level")
        {
            // Compared against "Free Flight" in OnLevelSelected, and also used for the hint lookup
            // and passed to the next screen.
            this.eventType = eventType;

            // Configure a different menu style in this screen
            menuEntrySpacing = 80;
            menuVerticalOffset = 90;
            droppedEntries = 0;

            // Create our menu entries.
            levelMenuEntry = new MenuEntry[3];
            // All entries are subscribed to the same three handlers, which act on SelectedEntry
            // rather than on the sender.
            for (int i = 0; i < levelMenuEntry.Length; i++ )
                levelMenuEntry[i] = new MenuEntry("", true, true, true);
                

            // Hook up menu event handlers.
            for (int i = 0; i < levelMenuEntry.Length; i++)
            {
                levelMenuEntry[i].Selected += OnLevelSelected;
                levelMenuEntry[i].ChangeLeft += OnLevelVariantPrevious;
                levelMenuEntry[i].ChangeRight += OnLevelVariantNext;
                MenuEntries.Add(levelMenuEntry[i]);
            }

            // If in trial mode, disable all but the first level.
            if (Guide.IsTrialMode)
            {
                // Entries 1 and 2 are made both unselectable and unavailable, and
                // FindFirstAvailableEntry then runs with these flags already set.
                levelMenuEntry[1].CanSelect = false;
                levelMenuEntry[1].IsAvailable = false;
                levelMenuEntry[2].CanSelect = false;
                levelMenuEntry[2].IsAvailable = false;
            }
            
            // Jump to the first available entry
            FindFirstAvailableEntry();
        }

        #endregion
        

        #region Loading and Unloading

        /// <summary>
        /// Must run before any instance draws or takes left/right input, because those read
        /// levelTextures with no null check. Columns 0 and 1 are the two variants of each row; in
        /// trial mode both columns of rows 1 and 2 get the same locked image.
        /// </summary>
        public static void LoadStaticContent(ContentManager content)
        {
            // Load textures.
            levelTextures = new Texture2D[3, 2];
            levelTextures[0, 0] = content.Load<Texture2D>("Textures/FrontEnd/Levels_RazorToothCove1");
            levelTextures[0, 1] = content.Load<Texture2D>("Textures/FrontEnd/Levels_RazorToothCove2");

            // The manager is remembered so Update can load the full images into it after trial
            // mode ends.
            backgroundScreenContent = content;

            if (Guide.IsTrialMode)
            {
                levelTextures[1, 0] = content.Load<Texture2D>("Textures/FrontEnd/Levels_Capricorn'sThrone1_Locked");
                levelTextures[1, 1] = content.Load<Texture2D>("Textures/FrontEnd/Levels_Capricorn'sThrone1_Locked");
                levelTextures[2, 0] = content.Load<Texture2D>("Textures/FrontEnd/Levels_ForsakenLagoon1_Locked");
                levelTextures[2, 1] = content.Load<Texture2D>("Textures/FrontEnd/Levels_ForsakenLagoon1_Locked");

                staticContentIsTrial = true;
            }
            else
            {
                levelTextures[1, 0] = content.Load<Texture2D>("Textures/FrontEnd/Levels_Capricorn'sThrone1");
                levelTextures[1, 1] = content.Load<Texture2D>("Textures/FrontEnd/Levels_Capricorn'sThrone2");
                levelTextures[2, 0] = content.Load<Texture2D>("Textures/FrontEnd/Levels_ForsakenLagoon1");
                levelTextures[2, 1] = content.Load<Texture2D>("Textures/FrontEnd/Levels_ForsakenLagoon2");

                staticContentIsTrial = false;
            }

            // Clears the flag so Draw resumes after a reload.
            staticContentDisposed = false;
        }

        /// <summary>
        /// Disposes all six textures and nulls the table; the disposed flag then makes Draw return
        /// early and blocks Update's reload.
        /// </summary>
        public static void UnloadStaticContent()
        {
            for (int i = 0; i < levelTextures.GetLength(0); i++)
            {
                for (int j = 0; j < levelTextures.GetLength(1); j++)
                {
                    levelTextures[i, j].Dispose();
                    levelTextures[i, j] = null;
                }
            }

            levelTextures = null;
            staticContentDisposed = true;
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selection.
        /// </summary>
        void OnLevelVariantPrevious(object sender, PlayerIndexEventArgs e)
        {
            // Steps this entry's variant back, wrapping from 0 to the last column; with two
            // columns it simply toggles between 0 and 1.
            selectedLevelVariant[SelectedEntry]--;
            if (selectedLevelVariant[SelectedEntry] < 0) selectedLevelVariant[SelectedEntry] = levelTextures.GetLength(1) - 1;
        }

        void OnLevelVariantNext(object sender, PlayerIndexEventArgs e)
        {
            // Mirror of OnLevelVariantPrevious: going past the last column wraps back to 0.
            selectedLevelVariant[SelectedEntry]++;
            if (selectedLevelVariant[SelectedEntry] > levelTextures.GetLength(1) - 1) selectedLevelVariant[SelectedEntry] = 0;
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        public void OnLevelSelected(object sender, PlayerIndexEventArgs e)
        {
            // The hints are shown by the loading screen. The chosen variant also indexes
            // WeatherList, so a variant index and a weather index are the same number.
            string[] hintsAndTips = ChallengeManager.Instance.GetHintsAndTips(eventType);
            
            // Free Flight starts gameplay at once for player 0, with its own music cue.
            if (eventType == "Free Flight")
            {
                GamerManager.Instance.CurrentPlayer = 0;
                GameplayScreen gameplayScreen = new GameplayScreen(WorldManager.Instance.WorldList[SelectedEntry], WorldManager.Instance.WeatherList[selectedLevelVariant[SelectedEntry]], eventType, 0, "FreeFlightMusic");
                // Starts loading when the user has chosen a level since you can't start the next while loading is still true.
                LoadingScreen.Load(ScreenManager, true, hintsAndTips, e.PlayerIndex, gameplayScreen);
            }
            else
            {
                // With more than one player, gameplay starts from player 0. A single player
                // instead gets the challenge info screen, which receives the world and weather.
                if (GamerManager.Instance.NumberOfPlayers > 1)
                {
                    GamerManager.Instance.CurrentPlayer = 0;
                    GameplayScreen gameplayScreen = new GameplayScreen(WorldManager.Instance.WorldList[SelectedEntry], WorldManager.Instance.WeatherList[selectedLevelVariant[SelectedEntry]], eventType, 0, "Music_Gameplay1");
                    LoadingScreen.Load(ScreenManager, true, hintsAndTips, e.PlayerIndex, gameplayScreen);
                }
                else
                {
                    ChallengeInfoMenuScreen challengeScreen = new ChallengeInfoMenuScreen(eventType, WorldManager.Instance.WorldList[SelectedEntry], WorldManager.Instance.WeatherList[selectedLevelVariant[SelectedEntry]]);
                    ScreenManager.AddScreen(challengeScreen, e.PlayerIndex);
                
                }
            }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Runs once, when the table still holds trial images but trial mode is over. Clearing
            // staticContentIsTrial stops it repeating; the other checks stop it running with no
            // content manager or after unload.
            if (staticContentIsTrial && !Guide.IsTrialMode && backgroundScreenContent != null && !staticContentDisposed)
            {
                levelTextures[1, 0] = backgroundScreenContent.Load<Texture2D>("Textures/FrontEnd/Levels_Capricorn'sThrone1");
                levelTextures[1, 1] = backgroundScreenContent.Load<Texture2D>("Textures/FrontEnd/Levels_Capricorn'sThrone2");
                levelTextures[2, 0] = backgroundScreenContent.Load<Texture2D>("Textures/FrontEnd/Levels_ForsakenLagoon1");
                levelTextures[2, 1] = backgroundScreenContent.Load<Texture2D>("Textures/FrontEnd/Levels_ForsakenLagoon2");
                levelMenuEntry[1].CanSelect = true;
                levelMenuEntry[1].IsAvailable = true;
                levelMenuEntry[2].CanSelect = true;
                levelMenuEntry[2].IsAvailable = true;
                staticContentIsTrial = false;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Skips all drawing after UnloadStaticContent, because levelTextures is null from then
            // on.
            if (staticContentDisposed) return;

            // Update the menu.
            base.Draw(gameTime);

            // Backgrounds and shadows
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.BodySmallFont;
            Color color = new Color(Color.White, TransitionAlpha);
            float scale = 1.0f;
            
            spriteBatch.Begin();
            // Images are centred horizontally and stacked downward, starting below the title.
            Vector2 position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, menuVerticalOffset + titleVerticalOffset);

            // Draw levels
            for (int i = 0; i < levelTextures.GetLength(0); i++)
            {
                // Brightness follows the entry's selection fade: at fade 0 each channel is 128
                // (grey), and at fade 1 it is 128 + 127 = 255, so the selected level looks
                // brighter.
                byte mult = (byte)(128.0f + MenuEntries[i].SelectionFade * (128.0f - 1.0f));
                color.R = mult;
                color.G = mult;
                color.B = mult;
                // Scale goes from 0.9 at fade 0 to 1.0 at fade 1, slightly enlarging the selected
                // image.
                scale = 0.9f + MenuEntries[i].SelectionFade * (1.0f - 0.9f);
                // The origin is the texture's centre, so position marks the image centre and the
                // scale grows the image evenly around it.
                spriteBatch.Draw(levelTextures[i, selectedLevelVariant[i]], position, null, color, 0, new Vector2(levelTextures[i, selectedLevelVariant[i]].Width / 2, levelTextures[i, selectedLevelVariant[i]].Height / 2), scale, 0, 0);
                position.Y += menuEntrySpacing;
                // Viewports taller than 600 pixels add 10 pixels between images.
                if (this.ScreenManager.GraphicsDevice.Viewport.Height > 600) position.Y += 10;
            }

            // After the loop, position is where a fourth image would be centred; the hint is drawn
            // 15 pixels above it.
            position.Y -= 15.0f;

            // Hints and Tips (may get cut off)
            Vector2 origin = font.MeasureString(selectedLevelMessage) / 2;
            // The message is centred on position through its origin and is not wrapped.
            spriteBatch.DrawString(font, selectedLevelMessage, position, new Color(Color.WhiteSmoke, TransitionAlpha), 0, origin, 1f, 0, 0);

            spriteBatch.End();
        }

        #endregion




    }
}
