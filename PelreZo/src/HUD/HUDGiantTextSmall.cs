/*
 * Draws text in the large body font with a four-copy black outline painted beneath it. Draw paints
 * the outline copies first and then calls the base draw, so the text lands on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PelreZo.HUD
{
    /// <summary>
    /// HUD element that displays large text with a dark outline.
    /// </summary>
    internal class HUDGiantTextSmall : HUDBaseText
    {
        public HUDGiantTextSmall()
        {
            Initialize();
        }

        public HUDGiantTextSmall(string s)
            : base(s)
        {
            Initialize();
        }

        private void Initialize()
        {
            Font = bodyLargeFont;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
            {
                return;
            }

            // Draw an outline behind the text
            float delta = 1.5f;
            // The outline alpha is the square of the element alpha, so it fades faster than
            // linearly; for example, Alpha 0.5 gives 255 × 0.25 = 63.75, cast to 63.
            Color outLineColor = new Color(Color.Black, (byte)(255 * Alpha * Alpha));
            // Copies at the four diagonal offsets of 1.5 pixels form the outline around the base
            // text.
            hudManager.SpriteBatch.DrawString(Font, Text, GetGlobalPosition() + new Vector2(delta, delta), outLineColor);
            hudManager.SpriteBatch.DrawString(Font, Text, GetGlobalPosition() + new Vector2(-delta, -delta), outLineColor);
            hudManager.SpriteBatch.DrawString(Font, Text, GetGlobalPosition() + new Vector2(-delta, delta), outLineColor);
            hudManager.SpriteBatch.DrawString(Font, Text, GetGlobalPosition() + new Vector2(delta, -delta), outLineColor);
            base.Draw(gameTime);
        }
    }
}
