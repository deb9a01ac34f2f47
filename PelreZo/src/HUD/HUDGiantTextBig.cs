/*
 * Draws text in the huge body font with a black outline: four copies shifted 1.5 pixels diagonally
 * are drawn first, then the base draw puts the colored text on top of them. Both constructors set
 * the font after the base constructor has stored the text, so the size is measured with the right
 * font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelreZo.HUD
{
    class HUDGiantTextBig : HUDBaseText
    {

        public HUDGiantTextBig()
            : base()
        {
            this.Initialize();
        }

        public HUDGiantTextBig(string s)
            : base(s)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            // The Font setter re-measures the text. The fonts must already be loaded by
            // HUDBaseText.LoadContent; if the font is null, the measured size stays zero.
            this.Font = bodyHugeFont;
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
            {
                return;
            }

            float offset = 1.5f;
            // The outline fades faster than the text because Alpha is squared: an Alpha of 0.5
            // gives 255 × 0.25 = 63.75, which the cast cuts to 63.
            Color c = new Color(Color.Black, (byte)(255.0f * this.Alpha * this.Alpha));
            Vector2 pos = this.GetGlobalPosition();

            // get the real position that the text will be drawn at
            if (this.Scale != 1.0f)
            {
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(offset, offset), c,
                    0f, this.fontOrigin, this.Scale, SpriteEffects.None, 0.1f);
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(-offset, -offset), c,
                    0f, this.fontOrigin, this.Scale, SpriteEffects.None, 0.1f);
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(-offset, offset), c,
                    0f, this.fontOrigin, this.Scale, SpriteEffects.None, 0.1f);
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(offset, -offset), c,
                    0f, this.fontOrigin, this.Scale, SpriteEffects.None, 0.1f);
            }
            else
            {
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(offset, offset), c);
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(-offset, -offset), c);
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(-offset, offset), c);
                this.hudManager.SpriteBatch.DrawString(this.Font, this.Text, pos + new Vector2(offset, -offset), c);
            }

            // This runs after the outline copies, so the colored text is drawn over them.
            base.Draw(gameTime);
        }

    }
}
