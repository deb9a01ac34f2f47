/*
 * Draws title text in the medium body font with a black outline made of four shadow copies offset
 * diagonally by 1.5 pixels, and then calls the base draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using PelreZo;

namespace PelreZo.HUD
{
    class HUDTitleText : HUDBaseText
    {
        public HUDTitleText()
        {
            Initialize();
        }

        public HUDTitleText(string s)
            : base(s)
        {
            Initialize();
        }

        private void Initialize()
        {
            Font = bodyMediumFont;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible) return;

            float shadowSize = 1.5f;
            // Alpha is applied twice, so the shadow fades faster than the text. For example, Alpha
            // 0.5 gives 255 × 0.25 = 63.75, which the cast truncates to 63.
            Color shadowColor = new Color(Color.Black, (byte)((255f * Alpha) * Alpha));

            Vector2 position = GetGlobalPosition();

            hudManager.SpriteBatch.DrawString(Font, Text, position + new Vector2(shadowSize, shadowSize), shadowColor);
            hudManager.SpriteBatch.DrawString(Font, Text, position + new Vector2(-shadowSize, -shadowSize), shadowColor);
            hudManager.SpriteBatch.DrawString(Font, Text, position + new Vector2(-shadowSize, shadowSize), shadowColor);
            hudManager.SpriteBatch.DrawString(Font, Text, position + new Vector2(shadowSize, -shadowSize), shadowColor);            

            // This runs after the four shadow draws, so whatever the base draws lands on top of
            // them.
            base.Draw(gameTime);
        }
    }
}
