using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;


namespace PelreZo
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display
    /// menu entries in different ways. This also provides an event that will be
    /// raised when the menu entry is selected.
    /// </summary>
    class MenuEntry
    {
        #region Fields

        string text;
        float selectionFade;
        bool isAvailable;
        private bool canSelect;
        private bool canModify;

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Gets or sets if this menu entry is available.
        /// </summary>
        public bool IsAvailable
        {
            get { return isAvailable; }
            set { isAvailable = value; }
        }
        /// <summary>
        /// Gets or sets if this menu entry can be selected.
        /// </summary>
        public bool CanSelect
        {
            get { return canSelect; }
            set { canSelect = value; }
        }
        /// <summary>
        /// Gets or sets if this menu entry can be modified.
        /// </summary>
        public bool CanModify
        {
            get { return canModify; }
            set { canModify = value; }
        }

        /// <summary>
        /// Gets the current menu selection transition fade.
        /// </summary>
        public float SelectionFade
        {
            get { return selectionFade; }
        }
        /// <summary>
        /// Gets or sets if this menu entry is visible.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        #endregion

        #region Events


        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;


        /// <summary>
        /// Event raised when the menu entry is ChangeLeft.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> ChangeLeft;


        /// <summary>
        /// Event raised when the menu entry is ChangeRight.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> ChangeRight;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }


        /// <summary>
        /// Method for raising the ChangeLeft event.
        /// </summary>
        protected internal virtual void OnChangeLeft(PlayerIndex playerIndex)
        {
            if (ChangeLeft != null)
                ChangeLeft(this, new PlayerIndexEventArgs(playerIndex));
        }


        /// <summary>
        /// Method for raising the ChangeRight event.
        /// </summary>
        protected internal virtual void OnChangeRight(PlayerIndex playerIndex)
        {
            if (ChangeRight != null)
                ChangeRight(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        /// <summary>
        /// Entries start visible unless the Visible property is set to false.
        /// </summary>
        bool visible = true;
        #region Initialization


        /// <summary>
        /// Constructs a new menu MenuEntry.
        /// </summary>
        public MenuEntry(string text, bool isAvailable, bool canSelect, bool canModify)
        {
            this.text = text;
            this.isAvailable = isAvailable;
            this.canSelect = canSelect;
            this.canModify = canModify;
        }


        /// <summary>
        /// Constructs a new menu MenuEntry that is available and can be selected.
        /// </summary>
        public MenuEntry(string text)
            : this(text, true, true, false)
        {
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 5;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1f);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            if (!visible)
            {
                return;
            }
            // Draw the selected entry in blue, otherwise white
            Color color = isSelected ? new Color(90, 160, 230) : Color.WhiteSmoke;
            // An unavailable entry is drawn grey whatever its selection state, but its alpha is
            // still replaced by the transition alpha below.
            if (!IsAvailable)
            {
                color = new Color(128, 128, 128, 64);
            }

            // Pulsate the size of the selected menu entry
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 8);

            // zoom gently
            float scale = 1 + (0.4f + pulsate * 0.03f) * selectionFade;
            float rotation = 0f;
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            ScreenManager sm = screen.ScreenManager;
            SpriteBatch spriteBatch = sm.SpriteBatch;
            SpriteFont font = sm.BodyLargeFont;

            // Center the text
            Vector2 origin = font.MeasureString(text) / 2;
            DrawOutlinedString(screen, font, text, position, color, rotation, origin, scale, 2f, Color.Black);

            if (isSelected && canModify)
            {
                // Draw arrows on either side of the text
                int greenLeftX = sm.GraphicsDevice.Viewport.Width / 2 - 235;
                int greenRightX = sm.GraphicsDevice.Viewport.Width / 2 + 235;
                // An entry off centre moves the opposite arrow twice as far, so the arrow gap
                // stays centred on the text: at +50 pixels the left arrow moves in by 100.
                int positionCenter = (int)position.X - sm.GraphicsDevice.Viewport.Width / 2;
                if (positionCenter > 0)
                {
                    greenLeftX += positionCenter * 2;
                }
                else if (positionCenter < 0)
                {
                    greenRightX += positionCenter * 2;
                }
                spriteBatch.Draw(sm.leftArrow, new Vector2(greenLeftX, (int)position.Y), null, new Color(Color.White, screen.TransitionAlpha), 0, new Vector2(sm.leftArrow.Width / 2, sm.leftArrow.Height / 2), 0.375f + pulsate * 0.03f, SpriteEffects.None, 0);
                spriteBatch.Draw(sm.rightArrow, new Vector2(greenRightX, (int)position.Y), null, new Color(Color.White, screen.TransitionAlpha), 0, new Vector2(sm.rightArrow.Width / 2, sm.rightArrow.Height / 2), 0.375f + pulsate * 0.03f, SpriteEffects.None, 0);

            }
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.BodyLargeFont.LineSpacing;
        }

        void DrawOutlinedString(MenuScreen screen, SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, float border, Color borderColor)
        {
            // The border alpha is 255 * (A / 255 / 1.1) to the fourth power, so at full alpha it
            // is about 174 and it falls away quickly as the entry fades.
            double linearColor = Math.Pow(0.003921569f * (color.A / 1.1f), 4);
            byte alpha = (byte)(linearColor * 255.0);
            borderColor.A = alpha;

            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

            // Empty or null text draws nothing, so the font is never asked to draw an empty
            // string.
            if (text != null && text != "")
            {
                if (border > 0)
                {
                    // Eight offset copies, on the sides and the diagonals, make the outline, and
                    // the main text is drawn last on top.
                    spriteBatch.DrawString(font, text, position + new Vector2(border, 0), borderColor, rotation, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, text, position + new Vector2(-border, 0), borderColor, rotation, origin, scale, SpriteEffects.None, 0);

                    spriteBatch.DrawString(font, text, position + new Vector2(0, border), borderColor, rotation, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, text, position + new Vector2(0, -border), borderColor, rotation, origin, scale, SpriteEffects.None, 0);

                    spriteBatch.DrawString(font, text, position + new Vector2(border, border), borderColor, rotation, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, text, position + new Vector2(-border, -border), borderColor, rotation, origin, scale, SpriteEffects.None, 0);

                    spriteBatch.DrawString(font, text, position + new Vector2(-border, border), borderColor, rotation, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, text, position + new Vector2(border, -border), borderColor, rotation, origin, scale, SpriteEffects.None, 0);
                }

                spriteBatch.DrawString(font, text, position, color, rotation, origin, scale, SpriteEffects.None, 0);
            }
        }
    }


    #endregion
}
