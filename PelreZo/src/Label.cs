using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace PelreZo
{
    // Label class is used to display text and images on screen.
    class Label
    {
        #region Enums

        public enum Alignment
        {
            Left,
            Centered,
            Right
        }

        #endregion

        #region Fields

        bool enabled;

        Vector2 position;
        Vector2 origin;
        float rotation;
        Vector2 scale;
        float depth;

        byte alpha;

        string text;
        Color textColour;
        Color textBackColour;
        Color restoreTextColour;
        Vector2 size;
        Alignment alignment;

        Texture2D image;
        Color imageColour;
        
        SpriteFont font;

        // text dropshadow
        public bool DrawDropShadow
        {
            get { return drawDropShadow; }
            set { drawDropShadow = value; }
        }
        private bool drawDropShadow = true;

        bool visible;


        // use disabled text colours when disabling the label.
        static Color disabledTextColor = new Color(120, 120, 120, 255);
        static Color disabledBackTextColor = new Color(48, 48, 48, 255);

        // drop shadow offset
        static readonly Vector2 dropShadowOffset = new Vector2(2, 2);

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets whether the label is currently visible.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Gets or sets whether the label is currently enabled for updates.
        /// Changing this value will change the colour of the label text in the 
        /// same manner as MenuEntry objects.
        /// </summary>
        public virtual bool Enabled
        {
            get { return enabled; }

            set
            {
                // Disabling saves the current text colour and swaps in the grey pair; enabling
                // puts the saved colour back. Checking the old state first keeps a repeated
                // assignment of the same value from overwriting the saved colour with the grey
                // one.
                if (!value && enabled)
                {
                    restoreTextColour = textColour;

                    textColour = disabledTextColor;
                    textBackColour = disabledBackTextColor;
                }
                else if (value && !enabled)
                {
                    textColour = restoreTextColour;
                    // Re-enabling always resets the back colour to opaque black, so any alpha set
                    // through Alpha while disabled is lost for the shadow until Alpha is set
                    // again.
                    textBackColour = Color.Black;
                }

                enabled = value;
            }
        }

        /// <summary>
        /// Gets the size of the text and image that comprise this Label.
        /// If both image and text are present, the size is the maximum of their widths
        /// and maximum of their heights.
        /// </summary>
        public Vector2 Size
        {
            get { return size; }
        }

        /// <summary>
        /// Gets and sets the text colour. Note that this value and the Alpha value are 
        /// component values only and do not include any object tinting.
        /// </summary>
        public Color TextColour
        {
            get { return textColour; }

            set
            {
                // Both the live and the restore colour take the new value, so a later enable shows
                // this colour and not an older one.
                textColour = value;
                restoreTextColour = value;

                // While disabled, the colour given here is only stored for restoring and the grey
                // colour stays on screen.
                if (enabled)
                    textBackColour = Color.Black;
                else
                {
                    // take account for the item being disabled
                    textColour = Label.disabledTextColor;
                    textBackColour = Label.disabledBackTextColor;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used when rendering the sprite.
        /// Note that this value and the Alpha value are component values 
        /// only and do not include any object tinting.
        /// </summary>
        public Color ImageColour
        {
            get { return imageColour; }
            set { imageColour = value; }
        }

        /// <summary>
        /// Gets or sets the alpha value.
        /// </summary>
        public byte Alpha
        {
            get { return alpha; }

            set
            {
                // Alpha is written into every colour, including the saved restore colour, so a
                // disable and enable cycle keeps the fade. The back colour set by Enabled or
                // TextColour replaces this alpha until Alpha is set again.
                alpha = value;
                textColour.A = alpha;
                imageColour.A = alpha;
                restoreTextColour.A = alpha;
                this.textBackColour.A = alpha;
            }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Gets or sets the origin.
        /// </summary>
        public Vector2 Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Gets or sets the scale.
        /// </summary>
        public Vector2 Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// Gets or sets the render depth.
        /// </summary>
        public float Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        /// <summary>
        /// Gets or sets the text string.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                // Size and origin depend on the text, alignment and font, so each of these setters
                // recalculates them.
                CalculateSize();
            }
        }

        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        public Alignment Align
        {
            get { return alignment; }

            set
            {
                alignment = value;
                CalculateSize();
            }
        }

        /// <summary>
        /// Gets or sets the font the text is displayed in.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
            set
            {
                font = value;
                CalculateSize();
            }
        }

#endregion

#region Constructors

        /// <summary>
        /// Constructor aggregates an image and a string, but either can be specified
        /// as null to not use it.
        /// </summary>
        /// <param name="text">Text string to display (specify null for no string).</param>
        /// <param name="image">Image to display (specify null for no image).</param>
        /// <param name="position">Position onscreen to display the label.</param>
        /// <param name="font">SpriteFont used for the text label.</param>
        /// <param name="colour">The text and image colour (including alpha).</param>
        public  Label(string text, Texture2D image, Vector2 position,
                         SpriteFont font, Color colour)
        {
            // initialize variables
            this.text = text;
            this.image = image;
            scale = new Vector2(1.0f);
            depth = 1.0f;
            rotation = 0.0f;
            this.position = position;
            origin = Vector2.Zero;
            textColour = colour;
            alignment = Alignment.Left;
            this.font = font;
            imageColour = Color.White;
            textBackColour = Color.Black;
            restoreTextColour = textColour;
            visible = true;

            enabled = true;

            // Computes size and, from the alignment, the origin. With text present the font must
            // not be null, because MeasureString is called on it.
            CalculateSize();
        } // Label()

#endregion

#region General methods

        /// <summary>
        /// Draws the Label on the screen.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // A hidden label draws nothing, but Update is still separate and unaffected.
            if (this.visible == false)
                return;

            // draw the image
            if (image != null)
                spriteBatch.Draw(image, position, null, imageColour, rotation,
                                 origin, scale, SpriteEffects.None, depth);
            
            // draw the text
            if (text != null && text != "")
            {
                // draw the drop-shadowy bit
                if (drawDropShadow == true)
                {
                    // The outline is drawn as eight copies offset 1.5 pixels in each direction
                    // around the text, before the main text so that the text sits on top. For
                    // example, at position (100, 50) the copies land from (98.5, 48.5) to (101.5,
                    // 51.5).
                    float offset = 1.5f;
                    spriteBatch.DrawString(font, text, position + new Vector2(offset, 0),textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                    spriteBatch.DrawString(font, text, position + new Vector2(-offset, 0), textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                    spriteBatch.DrawString(font, text, position + new Vector2(0, offset), textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                    spriteBatch.DrawString(font, text, position + new Vector2(0, -offset), textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                    spriteBatch.DrawString(font, text, position + new Vector2(offset, offset), textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                    spriteBatch.DrawString(font, text, position + new Vector2(-offset, -offset), textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                    spriteBatch.DrawString(font, text, position + new Vector2(-offset, offset), textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                    spriteBatch.DrawString(font, text, position + new Vector2(offset, -offset), textBackColour, rotation,
                                           origin, this.scale, SpriteEffects.None, depth);
                }

                // The main text uses the same origin, rotation, scale and depth as the shadow
                // copies so that they stay aligned.
                spriteBatch.DrawString(font, text, position, textColour,
                                       rotation, origin, scale, SpriteEffects.None, depth);
            } // if
        } // Draw()


        /// <summary>
        /// Determines the correct size on the label based on the text and image present.
        /// </summary>
        public void CalculateSize()
        {
            // Size is the larger width and the larger height of the image and the measured text,
            // taken separately. For example, a 64x32 image with 100x20 text gives 100x32.
            size = Vector2.Zero;

            // Determine maximum height/width between image and sprite
            if (image != null)
            {
                size = new Vector2(image.Width, image.Height);
            }

            // Unlike Draw, this also measures an empty string.
            if (text != null)
            {
                Vector2 stringSize = font.MeasureString(text);
                size.X = Math.Max(stringSize.X, size.X);
                size.Y = Math.Max(stringSize.Y, size.Y);
            }

            // Adjust origin according to label size and alignment
            switch (alignment)
            {
                case Label.Alignment.Left:
                    origin = Vector2.Zero;
                    break;

                case Alignment.Right:
                    // The origin is in unscaled pixels. Right alignment places the right edge of
                    // the text at Position, and Centered places its middle there. The vertical
                    // origin is always the top.
                    origin = new Vector2(Size.X, 0);
                    break;

                case Alignment.Centered:
                    origin = new Vector2(Size.X / 2, 0);
                    break;
            } // switch

        }

        /// <summary>
        /// Updates the label. Does nothing by default.
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
        }

        #endregion
        
    } // class Label
} // namespace
