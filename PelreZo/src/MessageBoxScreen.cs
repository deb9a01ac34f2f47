using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Haiku.Engine;

namespace PelreZo
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;

        // Background texture
        Texture2D backgroundTexture; //background HUD
        /// <summary>
        /// When false, only an "OK" button is drawn, but pressing cancel still closes the box and
        /// raises Cancelled.
        /// </summary>
        bool showCancel;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// The single-argument form always shows both Confirm and Cancel.
        /// </summary>
        public MessageBoxScreen(string message) : this(message, true)
        {
        }

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool showCancel)
        {
            this.message = message;
            this.showCancel = showCancel;

            // As a popup, the screens beneath keep drawing and are darkened in Draw.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Loads graphics content for this message box
        /// </summary>
        public override void LoadContent()
        {
            ContentManager Content = ScreenManager.Game.Content;

            backgroundTexture = Content.Load<Texture2D>("Textures/FrontEnd/MessageBox_400x150");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputManager input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to 
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputManager will accept input from any player.
            if ((!this.IsExiting) && input.IsMenuSelect(this.ControllingPlayer, out playerIndex))
            {
                // Accepted is raised before ExitScreen so handlers can still use ScreenManager
                // while this screen is on the stack.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                // The IsExiting checks above stop a second press during the fade-out from raising
                // the events twice.
                this.ExitScreen();
            }
            else if ((!this.IsExiting) && input.IsMenuCancel(this.ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                this.ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.BodyLargeFont;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;
            // Text is raised 25 pixels above centre to leave room for the button prompts drawn at
            // centre + 5.
            textPosition.Y = textPosition.Y - 25;
            
            // The background includes a border somewhat larger than the text itself.
            const int hPad = 32;
            const int vPad = 16;
            Rectangle textBoxPosition = new Rectangle((int)textPosition.X - hPad,
                                                      (int)textPosition.Y - vPad,
                                                      (int)textSize.X + hPad * 2,
                                                      (int)textSize.Y + vPad * 2);
            // The box never starts right of the centred texture's left edge, so short messages
            // still fill the whole background image.
            textBoxPosition.X = (int)Math.Min(textBoxPosition.X, viewportSize.X / 2 - backgroundTexture.Width / 2);
            // Vertical position always centres the texture, ignoring the text-based Y computed
            // above.
            textBoxPosition.Y = (int)viewportSize.Y / 2 - backgroundTexture.Height / 2;
            // The box is at least the texture size; longer text widens it. For example, 600-pixel
            // text gives a width of 600 + 64 = 664.
            textBoxPosition.Width = Math.Max(textBoxPosition.Width, backgroundTexture.Width);
            textBoxPosition.Height = Math.Max(textBoxPosition.Height, backgroundTexture.Height);

            // Fade the popup alpha during transitions.
            Color color = new Color(Color.White, TransitionAlpha);


            spriteBatch.Begin();

            // Draw background texture
            spriteBatch.Draw(backgroundTexture, textBoxPosition, color);

            // Draw the message box text.
            DrawOutlinedString(font, message, textPosition, new Color(Color.WhiteSmoke, this.TransitionAlpha),
                0, new Vector2(0, 0), 1.0f, 2, Color.Black);

            // With both buttons shown, Confirm's icon sits 130 pixels left of centre and Cancel's
            // sits 10 pixels right of centre.
            int iconPNGPosition = (int)(viewportSize.X / 2) - 130;
            string confirmString = "Confirm";
            if (!showCancel)
            {
                // Without Cancel, the single icon is centred horizontally.
                iconPNGPosition = (int)(viewportSize.X / 2) - ScreenManager.buttonIcons[(int)ButtonIcons.A].Width / 2;
                confirmString = "OK";
            }

            // The ButtonIcons.A icon is the confirm button and ButtonIcons.B the cancel button. Each
            // label is drawn 50 pixels to the right of its icon.
            spriteBatch.Draw(ScreenManager.buttonIcons[(int)ButtonIcons.A],
                        new Rectangle(iconPNGPosition,
                                      (int)(viewportSize.Y / 2) + 5,
                                      ScreenManager.buttonIcons[(int)ButtonIcons.A].Width,
                                      ScreenManager.buttonIcons[(int)ButtonIcons.A].Height),
                        color);

            if (showCancel)
            {
                spriteBatch.Draw(ScreenManager.buttonIcons[(int)ButtonIcons.B],
                        new Rectangle((int)(viewportSize.X / 2) + 10,
                                      (int)(viewportSize.Y / 2) + 5,
                                      ScreenManager.buttonIcons[(int)ButtonIcons.B].Width,
                                      ScreenManager.buttonIcons[(int)ButtonIcons.B].Height),
                        color);
                this.DrawOutlinedString(font, "Cancel", 
                    new Vector2((int)(viewportSize.X / 2) + 60,
                                      (int)(viewportSize.Y / 2) + 15),
                                      new Color(Color.WhiteSmoke, this.TransitionAlpha),
                0, new Vector2(0, 0), 1.0f, 2, Color.Black);
            }

            this.DrawOutlinedString(font, confirmString, 
                new Vector2(iconPNGPosition + 50,
                                      (int)(viewportSize.Y / 2) + 15),
                                      new Color(Color.WhiteSmoke, this.TransitionAlpha),
                0, new Vector2(0, 0), 1.0f, 2, Color.Black);

            spriteBatch.End();
        }
        #endregion
    }
}
