/*
 * Builds one line of a HUD panel from an optional icon, a title, a large and a small value text,
 * and a faint one-pixel underline, all added as children of the group. SetArea lays the children
 * out in coordinates relative to the line. It also shortens the title with an ellipsis so that it
 * leaves room at the right end where the values sit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace PelreZo.HUD
{
    class HUDPanelLine : HUDBaseGroup
    {
        // textlines, used to calculate the content inside each HUDPanel
        private HUDIcon icon;
        public HUDIcon Icon
        {
            get
            {
                return this.icon;
            }
        }

        private HUDSmallText title;
        public HUDSmallText Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
            }
        }

        private HUDBodyText valueMajor;
        public HUDBodyText ValueMajor
        {
            get
            {
                return this.valueMajor;
            }

            set
            {
                this.valueMajor = value;
            }
        }

        private HUDSmallText valueMinor;
        public HUDSmallText ValueMinor
        {
            get
            {
                return this.valueMinor;
            }

            set
            {
                this.valueMinor = value;
            }
        }

        private HUDIcon underline;

        public HUDPanelLine()
            : base()
        {
            // The default line is 190 by 40 pixels, with no icon and placeholder texts.
            this.Initialize(new Rectangle(0, 0, 190, 40), null, "Info", "Value", "Type");
        }

        public HUDPanelLine(Rectangle area, Texture2D icon, string title,
                            string majorValue, string minorValue)
            : base()
        {
            this.Initialize(area, icon, title, majorValue, minorValue);
        }

        private void Initialize(Rectangle area, Texture2D icon, string title,
                            string majorValue, string minorValue)
        {
            // create the icon
            if (icon != null)
            {
                this.icon = new HUDIcon(icon);
                AddElement(this.icon);
            }

            // create the title
            this.title = new HUDSmallText(title);
            AddElement(this.title);

            // create the major value
            this.valueMajor = new HUDBodyText(majorValue);
            this.valueMajor.HAlign = HAlignment.Right;
            AddElement(this.valueMajor);

            // create the minor value
            this.valueMinor = new HUDSmallText(minorValue);
            this.valueMinor.HAlign = HAlignment.Right;
            AddElement(this.valueMinor);
            
            // create the decorative underline
            this.underline = new HUDIcon(HUDIcon.colourTextures[1]);
            this.underline.Alpha = 0.5f;
            AddElement(this.underline);

            SetArea(area);
        }

        public static void LoadContent(ContentManager content)
        {
        }


        public override void SetArea(Rectangle area)
        {
            base.SetArea(area);
            this.underline.SetArea(new Rectangle(0, 33, area.Width, 1));
                      
            // move the title
            if (this.icon != null)
            {
                this.icon.SetArea(new Rectangle(0, 30, this.icon.Texture.Width, this.icon.Texture.Height));
                this.icon.VAlign = VAlignment.Bottom;
                // The title starts 4 pixels to the right of the icon and 8 pixels down, so it
                // clears the icon.
                this.title.SetArea(new Rectangle(this.icon.Texture.Width + 4, 8, 0, 0));
            }
            else
            {
                this.title.SetArea(new Rectangle(0, 8, 0, 0));
            }

            // clip the title
            if (area.Width > 0)
            {
                bool bTrimed = false;
                // This keeps 65 pixels clear at the right end, and an icon's width is taken off as
                // well. With the default 190 width and no icon, the title may be 125 pixels wide.
                int line1MaxWidth = area.Width - 65;
                if (this.icon != null)
                {
                    line1MaxWidth -= this.icon.Texture.Width;
                }
                // The title loses one character at a time until it fits, or until it is empty when
                // the limit is below zero.
                while (this.title.TextBuilder.Length > 0 && this.title.Rect.Width > line1MaxWidth)
                {
                    // Each removal is re-measured so the loop condition sees the new width. The
                    // builder is edited directly, and the Text getter reads the builder when
                    // drawing.
                    this.title.TextBuilder.Remove(this.title.Text.Length - 1, 1);
                    this.title.CalculateSize();
                    bTrimed = true;
                }

                if (bTrimed)
                {
                    // The dots are appended without re-measuring, so Rect keeps the width of the
                    // trimmed text alone.
                    this.title.TextBuilder.Append("...");
                }
            }

            // move the second line text
            this.valueMinor.SetArea(new Rectangle(area.Width, 8, 0, 0));
            // The minor value is placed first because the major value's x depends on its measured
            // width. With a minor value 30 pixels wide on a 190-wide line, the major value goes at
            // 190 − 30 − 1 = 159, and both have HAlign set to Right.
            this.valueMajor.SetArea(new Rectangle(area.Width - this.valueMinor.Rect.Width - 1, 0, 0, 0));
        }
    }
}
