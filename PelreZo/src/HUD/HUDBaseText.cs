using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace PelreZo.HUD
{
    class HUDBaseText : HUDBase
    {
        //BaseText contains a string to render, and the fonts used to render it.
        protected static SpriteFont bodyHugeFont;
        public static SpriteFont bodyLargeFont;
        //BodyMediumFont is the font used for the text in the settings menu and so on.
        protected static SpriteFont bodyMediumFont;
        protected static SpriteFont bodyMediumNumberFont;
        public static SpriteFont bodySmallFont;
        protected static SpriteFont bodySmallNumberFont;
        protected static SpriteFont bodyTinyFont;
        //TitleFont is used for many of the menus headers, such as the pause menu, instructions menu, settings, and high score.
        protected static SpriteFont titleFont;

        //Font storage for use on construction:
        private SpriteFont font = null;

        //The text that is drawn: the builder's text (this runtime's StringBuilder has no shared string to read).
        private string text
        {
            get { return this.textBuilder.ToString(); }
        }

        //A StringBuilder holding the text, also used to measure its size.
        protected StringBuilder textBuilder = new StringBuilder(80);
        //Font used to draw the object.
        public SpriteFont Font
        {
            get
            {
                return this.font;
            }

            set
            {
                this.font = value;
                CalculateSize();
            }
        }

        public StringBuilder TextBuilder
        {
            get
            {
                return this.textBuilder;
            }
        }

        //Text to be drawn.
        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                textBuilder.Remove(0, this.textBuilder.Length);
                textBuilder.Append(value);
                CalculateSize();
            }
        }

        //Color to be applied to the text for Text operations.
        private Color color = Color.White;
        public Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                this.color = value;
            }
        }

        //Scale of the text being drawn relative to its original size.
        private float scale = 1.0f;
        public float Scale
        {
            get
            {
                return this.scale;
            }

            set
            {
                this.scale = value;
                CalculateSize();
            }
        }

        //Vector for the origin of the font being drawn.
        protected Vector2 fontOrigin = new Vector2(0.5f, 0.5f);

        //Two constructors to assign a string or StringBuilder to the text being drawn.
        protected HUDBaseText()
        {
            Text = "";

            // This Initialize is private, so it runs only for this class; subclasses run their own
            // afterwards.
            Initialize();
        }

        protected HUDBaseText(string s)
        {
            Text = s;

            CalculateSize();

            Initialize();
        }

        //The Initialize method is called by both constructors.
        private void Initialize()
        {
        }

        public static void LoadContent(ContentManager content)
        {
            titleFont = content.Load<SpriteFont>("Fonts/TitleFont");
            bodyTinyFont = content.Load<SpriteFont>("Fonts/BodyTinyFont");
            bodySmallFont = content.Load<SpriteFont>("Fonts/BodySmallFont");
            bodySmallNumberFont = content.Load<SpriteFont>("Fonts/BodySmallNumberFont");
            bodyMediumNumberFont = content.Load<SpriteFont>("Fonts/BodyMediumNumberFont");
            bodyMediumFont = content.Load<SpriteFont>("Fonts/BodyMediumFont");
            bodyLargeFont = content.Load<SpriteFont>("Fonts/BodyLargeFont");
            bodyHugeFont = content.Load<SpriteFont>("Fonts/BodyHugeFont");
        }
        
        /// <summary>
        /// When the scale is not 1 the origin is the text's centre, set by CalculateSize, so scaled
        /// text is drawn centred on its position.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
            {
                return;
            }
            // get the real position that the text will be drawn at
            if (this.Scale != 1.0f)
            {
                this.hudManager.SpriteBatch.DrawString(this.font, this.text, this.GetGlobalPosition(),
                    new Color(this.Color, (byte)(255.0f * this.Alpha)), 0f, this.fontOrigin, this.Scale, 
                    SpriteEffects.None, 0f);
            }
            else
            {
                this.hudManager.SpriteBatch.DrawString(this.font, this.text, GetGlobalPosition(),
                new Color(Color, (byte)(255.0f * Alpha))); 
            }
     
            base.Draw(gameTime);
        }

        public override void SetArea(Rectangle area)
        {
            base.SetArea(area);
            CalculateSize();
        }

        public void CalculateSize()
        {
            Vector2 area = new Vector2(0, 0);

            if (this.text != null && this.font != null) // if we have some text
            {
                // The size is that of the unscaled text, even when Scale is not 1.
                Vector2 strArea = this.Font.MeasureString(this.text); // get the needed with and height
                area.X = (float)Math.Max((double)strArea.X, (double)area.X);
                area.Y = (float)Math.Max((double)strArea.Y, (double)area.Y);
                    
                if (this.Scale != 1.0f) // and the origin when we scale down or up
                {
                    this.fontOrigin = strArea / 2.0f;
                }
                else
                {
                    this.fontOrigin = new Vector2(0.5f, 0.5f);
                }
            }
            //We want the HUD item to align in a specific way, therefore the changes made above to fontOrigin.

            Rect = new Rectangle(this.Rect.X, this.Rect.Y, (int)area.X, (int)area.Y);
        }
    }
}
