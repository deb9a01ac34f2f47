using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Haiku.Engine;

namespace PelreZo
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        private List<MenuEntry> menuEntries = new List<MenuEntry>();


        int selectedEntry = 0;
        protected string menuTitle;


        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        protected int SelectedEntry
        {
            get { return selectedEntry; }
        }

        protected bool canNavigate = true;
        protected bool canCancel = true;
        protected bool drawButtonPrompt = true;

        protected int menuHorizontalOffset = 0;
        /// <summary>
        /// ensures that the last K entries remain down at the bottom 
        /// during scrolling.
        /// </summary>
        protected int droppedEntries = 1;

        # region Positional Members
        protected int titleVerticalOffset = 72;
        protected int menuVerticalOffset = 75;
        protected int menuEntrySpacing = 44;
        #endregion

        #region Buttons members
        protected string[] buttonMessages = new string[] {
            "Navigate", "Modify", "Select", "Cancel"
        };

        protected int[] buttonIcons = new int[] {
            (int)ButtonIcons.DPad, (int)ButtonIcons.RightStick,
            (int)ButtonIcons.A, (int)ButtonIcons.B,
        };
        #endregion



        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(.50);
            TransitionOffTime = TimeSpan.FromSeconds(.50);
        }

        #endregion

        #region Menu Entries

        /// <summary>
        /// Starts the selection on the first available entry, so a menu whose entry 0 is disabled
        /// opens on a usable one. If no entry is available, selection stays at 0; an empty list
        /// also leaves it at 0.
        /// </summary>
        public void FindFirstAvailableEntry()
        {
            selectedEntry = 0;
            if (MenuEntries.Count > 0 && !MenuEntries[selectedEntry].IsAvailable)
            {
                for (int i = 0; i < MenuEntries.Count; i++)
                {
                    if (MenuEntries[i].IsAvailable)
                    {
                        selectedEntry = i;
                        return;
                        
                    }
                }



            }
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            PlayerIndex playerIndex;

            // Move to the previous menu entry
            if (input.IsMenuUp(ControllingPlayer) && MenuEntries.Count > 0)
            {
                SoundManager.Instance.PlayCue("MenuModify");
                // The loop stops when it wraps back to this index, so a menu with no other
                // available entry keeps its current selection instead of spinning forever.
                int oldEntryIndex = selectedEntry;
                do
                {
                    // Wraps from the top to the last entry, e.g. with 4 entries, index 0 moves to
                    // 3.
                    selectedEntry -= 1;
                    if (selectedEntry < 0)
                        selectedEntry = MenuEntries.Count - 1;
                } while (oldEntryIndex != selectedEntry && !MenuEntries[selectedEntry].IsAvailable && MenuEntries.Count > 0);


            }

            // Move to the next menu entry
            else if (input.IsMenuDown(ControllingPlayer) && MenuEntries.Count > 0)
            {
                SoundManager.Instance.PlayCue("MenuModify");
                // Same wrap guard as moving up: returning to the starting index ends the search.
                int oldEntryIndex = selectedEntry;

                do
                {
                    // Wraps past the last entry to 0, e.g. with 4 entries, index 3 moves to 0.
                    selectedEntry += 1;
                    if (selectedEntry >= MenuEntries.Count)
                        selectedEntry = 0;
                } while (oldEntryIndex != selectedEntry && !MenuEntries[selectedEntry].IsAvailable && MenuEntries.Count > 0);
            }
            else if (input.IsChangeLeft(ControllingPlayer, out playerIndex) && MenuEntries.Count > 0)
            {
                OnChangeLeft(selectedEntry, playerIndex);
            }
            else if (input.IsChangeRight(ControllingPlayer, out playerIndex) && MenuEntries.Count > 0)
            {
                OnChangeRight(selectedEntry, playerIndex);
            }

            // Accept or cancel the menu.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex) && MenuEntries.Count > 0)
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Handler for when the user has changed a value on the menu with the left arrow key.
        /// </summary>
        protected virtual void OnChangeLeft(int entryIndex, PlayerIndex playerIndex)
        {
            // The cue sounds only for modifiable entries, but the entry's own handler is always
            // called. The entryIndex parameter is not used; the current selection is.
            if(menuEntries[selectedEntry].CanModify)
                SoundManager.Instance.PlayCue("MenuDecrement");
            menuEntries[selectedEntry].OnChangeLeft(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has changed a value on the menu with the right arrow key.
        /// </summary>
        protected virtual void OnChangeRight(int entryIndex, PlayerIndex playerIndex)
        {
            if(menuEntries[selectedEntry].CanModify)
                SoundManager.Instance.PlayCue("MenuIncrement");
            menuEntries[selectedEntry].OnChangeRight(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // The select cue needs CanSelect, yet the entry's OnSelectEntry still runs either way.
            if(menuEntries[selectedEntry].CanSelect)
                SoundManager.Instance.PlayCue("MenuSelect");
            menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // Guarding on IsExiting stops a repeated cancel during the transition off from exiting
            // twice. With canCancel false only the sound is skipped; ExitScreen still runs.
            if (!IsExiting)
            {
                if(canCancel)
                    SoundManager.Instance.PlayCue("MenuCancel");
                ExitScreen();
            }
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw


        

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only the selected entry on the active screen counts as selected, so entries on a
                // covered or transitioning screen all draw as unselected.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
                
            }
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont buttonPromptFont = ScreenManager.BodyLargeFont;
            SpriteFont titleFont = ScreenManager.TitleFont;

            // Entries are centred horizontally and start below the title: 75 + 72 = 147 pixels
            // from the top by default.
            Vector2 position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 + menuHorizontalOffset, menuVerticalOffset + titleVerticalOffset);
            // Squaring the transition position eases the title slide, e.g. position 0.5 gives 0.25
            // of the full 128 pixel offset.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);


                // The last droppedEntries entries are pinned to the bottom of the screen rather
                // than following the list. With the default of 1, only the last entry is pinned.
                if(i >= menuEntries.Count - droppedEntries)
                {
                    // The last entry sits 146 pixels above the bottom edge and each earlier pinned
                    // entry is 44 above the next; on a 720 line viewport that is 574 for the last
                    // entry.
                    position.Y = ScreenManager.GraphicsDevice.Viewport.Height - 146 - (menuEntries.Count - 1 - i) * 44;
                    // Above 600 lines, the extra 10 pixel gap also used between flowing entries
                    // keeps pinned entries spaced the same way.
                    if (ScreenManager.GraphicsDevice.Viewport.Height > 600)
                        position.Y -= 10 * (menuEntries.Count - 1 - i);
                }
                menuEntry.Draw(this, position, isSelected, gameTime);

                // Flowing entries step by menuEntrySpacing, plus 10 pixels on viewports taller
                // than 600 lines.
                position.Y += menuEntrySpacing;
                if (ScreenManager.GraphicsDevice.Viewport.Height > 600)
                    position.Y += 10;
            }

            // Make sure that the title is in its spot
            Vector2 titleOrigin, titlePosition;
            Color titleColor;
            float titleScale;

            titlePosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, titleVerticalOffset);
            // Half the measured size makes the title origin its centre, so it centres on
            // titlePosition.
            titleOrigin = titleFont.MeasureString(menuTitle) / 2;
            titleColor = new Color(255, 222, 0, TransitionAlpha);
            titleScale = 1.25f;

            if (ScreenState == ScreenState.TransitionOn)
                titlePosition.Y -= transitionOffset * 128;

            // draw the title
            float titleRotation = 0.0f;
            DrawOutlinedString(titleFont, menuTitle, titlePosition, titleColor, titleRotation, titleOrigin, titleScale, 2, Color.Black);




            // draw the button prompt
            if (drawButtonPrompt)
            {
                // The order must match buttonMessages and buttonIcons: navigate, modify, select,
                // cancel. Modify and select follow the selected entry, and read false on an empty
                // menu.
                bool[] areAvailable = new bool[4] {
                    canNavigate,
                    MenuEntries.Count > 0 && MenuEntries[selectedEntry].CanModify, MenuEntries.Count > 0 && MenuEntries[selectedEntry].CanSelect,
                    canCancel
                };


                byte currentAlpha = 255;


                // The four prompts start 280 pixels left of centre; each step is 55 + 85 = 140
                // pixels, so the row spans 560 pixels.
                Vector2 pos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2
                    - 280, ScreenManager.GraphicsDevice.Viewport.Height - 75);

                for (int i = 0; i < 4; i++)
                {
                    if (areAvailable[i])
                        currentAlpha = TransitionAlpha;
                    else
                        currentAlpha = (byte)(TransitionAlpha / 5);

                    spriteBatch.Draw(ScreenManager.buttonIcons[buttonIcons[i]],
                        new Rectangle((int)pos.X, (int)pos.Y - ScreenManager.buttonIcons[buttonIcons[i]].Height / 2 - 2,
                            ScreenManager.buttonIcons[buttonIcons[i]].Width,
                            ScreenManager.buttonIcons[buttonIcons[i]].Height), new Color(Color.White, currentAlpha));
                    pos.X += 55;
                    Color buttonTextColor = Color.WhiteSmoke;
                    buttonTextColor.A = currentAlpha;

                    DrawOutlinedString(buttonPromptFont, buttonMessages[i], pos, buttonTextColor, 0, new Vector2(0, buttonPromptFont.MeasureString(buttonMessages[i]).Y / 2), 1f, 2, Color.Black);
                    pos.X += 85;
                }
            }

            spriteBatch.End();
        }


        #endregion
    }
}
