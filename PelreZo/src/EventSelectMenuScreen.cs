using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PelreZo.Gameplay;

namespace PelreZo
{
    // Event selection menu screen
    class EventSelectMenuScreen : MenuScreen
    {
        /// <summary>
        /// The textures are static and shared by every instance. LoadStaticContent must run before
        /// a screen is drawn, and slots 1 and 2 hold either the locked or the full art.
        /// </summary>
        static Texture2D[] eventTextures;
        MenuEntry[] eventMenuEntry;

        static bool staticContentDisposed;
        static bool staticContentIsTrial;

        // keep a reference to the content manager incase the game is no longer 
        // in trial mode and we need to load new content
        static ContentManager backgroundScreenContent;

        public EventSelectMenuScreen()
            : base("Select Event")
        {
            menuEntrySpacing = 80;
            menuVerticalOffset = 90;

            // the event entries are handled separately below
            droppedEntries = 0;

            // The three entries line up by index with eventTextures and with
            // ChallengeManager.ChallengeList.
            eventMenuEntry = new MenuEntry[3];


            for (int i = 0; i < eventMenuEntry.Length; i++)
            {
                eventMenuEntry[i] = new MenuEntry("", true, true, false);
                eventMenuEntry[i].Selected += OnEventSelected;
                MenuEntries.Add(eventMenuEntry[i]);
            }

            // in trial mode the locked challenges can't be selected
            if (Guide.IsTrialMode)
            {
                // Entries 1 and 2 stay in the menu but cannot be picked in trial mode, so the
                // indices still match the textures.
                eventMenuEntry[1].CanSelect = false;
                eventMenuEntry[1].IsAvailable = false;

                eventMenuEntry[2].CanSelect = false;
                eventMenuEntry[2].IsAvailable = false;

            }
            

            // move to the first available entry
            FindFirstAvailableEntry();
        }

        /// <summary>
        /// Loads event textures into memory.
        /// </summary>
        public static void LoadStaticContent(ContentManager content)
        {
            eventTextures = new Texture2D[3];
            eventTextures[0] = content.Load<Texture2D>("Textures/FrontEnd/Events_RingRush");

            // The content manager is kept so that Update can load the full textures if the game is
            // unlocked later.
            backgroundScreenContent = content;

            if (Guide.IsTrialMode == true)
            {
                eventTextures[1] = content.Load<Texture2D>("Textures/FrontEnd/Events_DeliveryDash_Locked");
                eventTextures[2] = content.Load<Texture2D>("Textures/FrontEnd/Events_StarSmash_Locked");
                staticContentIsTrial = true;
            }
            else
            {
                eventTextures[1] = content.Load<Texture2D>("Textures/FrontEnd/Events_DeliveryDash");
                eventTextures[2] = content.Load<Texture2D>("Textures/FrontEnd/Events_StarSmash");
                staticContentIsTrial = false;
            }

            staticContentDisposed = false;

        }

        /// <summary>
        /// Unloads the menu screen layer textures
        /// from memory.
        /// </summary>
        public static void UnloadStaticContent()
        {
            for (int i = 0; i < eventTextures.Length; i++)
            {
                // This throws if LoadStaticContent has not run first, since eventTextures would be
                // null.
                eventTextures[i].Dispose();
                eventTextures[i] = null;
            } // for

            eventTextures = null;

            staticContentDisposed = true;

        } // UnloadStaticContent()

        /// <summary>
        /// Event handler for when an event menu entry is selected.
        /// </summary>
        public void OnEventSelected(object sender, PlayerIndexEventArgs e)
        {
            // SelectedEntry indexes ChallengeList. In trial mode that list has only one entry,
            // which is why entries 1 and 2 must stay unselectable there.
            ScreenManager.AddScreen(new LevelSelectMenuScreen(ChallengeManager.Instance.ChallengeList[SelectedEntry]), e.PlayerIndex);
        } // OnEventSelected()

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // we require a trial check because the game can still be unlocked mid trial
            // while this menu is showing, so the full content and entries are unlocked here
            if (staticContentIsTrial == true && Guide.IsTrialMode == false)
            {
                // After UnloadStaticContent the array is null, so the disposed flag guards the
                // indexing below.
                if (backgroundScreenContent != null && staticContentDisposed == false)
                {
                    // load the full content
                    eventTextures[1] = backgroundScreenContent.Load<Texture2D>("Textures/FrontEnd/Events_DeliveryDash");
                    eventTextures[2] = backgroundScreenContent.Load<Texture2D>("Textures/FrontEnd/Events_StarSmash");

                    eventMenuEntry[1].CanSelect = true;
                   eventMenuEntry[1].IsAvailable = true;

                    eventMenuEntry[2].CanSelect = true;
                    eventMenuEntry[2].IsAvailable = true;

                    // refresh trial mode flag
                    staticContentIsTrial = false; 

                }
            }

            // pass along the update
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        /// <summary>
        /// Draws all the menu entries in the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Once the static textures are unloaded there is nothing to draw the entries with, so
            // the base draw is skipped too.
            if (staticContentDisposed == true)
                return;

            // pass along the draw
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Color tintColor = new Color(255, 255, 255, TransitionAlpha);

            // draw each menu item
            float screenFactor = 1.0f;

            spriteBatch.Begin();

            Vector2 menuLabelLocation = new Vector2();
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            menuLabelLocation = new Vector2(viewport.Width / 2, menuVerticalOffset + titleVerticalOffset);

            for (int i = 0; i < eventTextures.Length; i++)
            {
                // SelectionFade, from 0 to 1, moves the brightness from 128 to 255 and the scale
                // from 0.9 to 1.0. For example, a fade of 0.5 gives a brightness of 191 and a
                // scale of 0.95.
                byte brightness = (byte)(128 + MenuEntries[i].SelectionFade * 127);

                tintColor.R = brightness;
                tintColor.G = brightness;
                tintColor.B = brightness;

                // adjust texture scale depending on whether item is selected
                screenFactor = 0.9f + MenuEntries[i].SelectionFade * 0.1f;

                // Draw the texture, centered on the middle of screen

                spriteBatch.Draw(eventTextures[i],
                                menuLabelLocation,
                                null,
                                tintColor,
                                0,
                                new Vector2(eventTextures[i].Width / 2, eventTextures[i].Height / 2),
                                screenFactor,
                                SpriteEffects.None,
                                0);

                // advance to next location
                menuLabelLocation.Y += menuEntrySpacing;

                // On viewports taller than 600 pixels, each step between entries is 10 pixels
                // larger.
                if (ScreenManager.GraphicsDevice.Viewport.Height > 600)
                    menuLabelLocation.Y += 10;
            }

            spriteBatch.End();

        } // Draw()
    } // class EventSelectMenuScreen : MenuScreen

} // namespace PelreZo
