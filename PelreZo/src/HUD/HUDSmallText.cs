/*
 * A text element that starts in the tiny body font; Initialize sets the font after the base
 * constructor stores the text, so the Font setter re-measures it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelreZo.HUD
{
    class HUDSmallText : HUDBaseText
    {

        public HUDSmallText()
            : base()
        {
            this.Initialize();
        }

        public HUDSmallText(string s)
            : base(s)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.Font = bodyTinyFont;
        }

    }
}
