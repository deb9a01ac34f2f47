/*
 * Draws a HUD text in the title font with a dark outline: four black copies are drawn offset 1.5
 * pixels along the diagonals, then the base class draws the text itself over them. Both
 * constructors go through Initialize, which only swaps in the title font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Haiku.Engine;

namespace PelreZo.HUD
{
    /// <summary>
    /// Represents a HUD heading text component
    /// </summary>
    class HUDHeadingText : HUDBaseText
    {
        #region Constructor
        /// <summary>
        /// Constructor for objects of type HUDHeadingText
        /// </summary>
        public HUDHeadingText()
        {
            Initialize();
        }
        /// <summary>
        /// Constructor for objects of type HUDHeadingText
        /// </summary>
        /// <param name="s"></param>
        public HUDHeadingText(string s)
            : base (s)
        {
            Initialize();
        }
        /// <summary>
        /// Initializes this HUDHeadingText
        /// </summary>
        void Initialize()
        {
            Font = titleFont;            
        }
        #endregion

        /// <summary>
        /// Draws the text with a dark outline
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // An invisible heading draws neither outline nor text, since base.Draw is skipped too.
            if (!Visible) return;
            
            float outlineSize = 1.5f;

            // Outline alpha is 255 × Alpha², so it fades faster than the text: Alpha 0.5 gives 63.
            Color blackColor = new Color(Color.Black, (byte)(255 * Alpha * Alpha));
            
            Vector2 pos = GetGlobalPosition();
            // Scaled text needs the full overload with fontOrigin and Scale; at scale 1 the short
            // overload is used, which applies no origin.
            if (Scale != 1.0f)
            {
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(outlineSize, outlineSize), blackColor, 0f, fontOrigin, Scale, SpriteEffects.None, 0.1f);
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(-outlineSize, -outlineSize), blackColor, 0f, fontOrigin, Scale, SpriteEffects.None, 0.1f);
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(-outlineSize, outlineSize), blackColor, 0f, fontOrigin, Scale, SpriteEffects.None, 0.1f);
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(outlineSize, -outlineSize), blackColor, 0f, fontOrigin, Scale, SpriteEffects.None, 0.1f);
            }
            else
            {
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(outlineSize, outlineSize), blackColor);
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(-outlineSize, -outlineSize), blackColor);
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(-outlineSize, outlineSize), blackColor);
                hudManager.SpriteBatch.DrawString(Font, Text, pos + new Vector2(outlineSize, -outlineSize), blackColor);
            }
            
            // Drawn last so the text lands over its outline when the batch keeps draw order.
            base.Draw(gameTime);
        }
    }
}
