/*
 * Base for titled HUD panels made of a background, a title with an optional icon, and a stack of
 * equal-height lines. CalculateArea derives the panel height from the title and the line count,
 * then places every child relative to the panel. SetWidth and SetPosition each recompute the
 * global position and then the layout, so subclasses call them after adding lines. ToggleCollapse
 * hides the background and lines, and can also shift the panel so its bottom edge stays put.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Haiku.Engine;

namespace PelreZo.HUD
{
    class HUDPanel : HUDBaseGroup
    {
        private Vector2 position = new Vector2(0.0f, 0.0f);
        private Vector2 size = new Vector2(200.0f, 0.0f);
        /// <summary>
        /// Padding constants in pixels; topSpace is set by subclasses to reserve room above the
        /// first line.
        /// </summary>
        private int topBuffer = 2; // how offset the title text is off the top of the background
        private int bottomBuffer = 6; // how much breathing space the panel has at the bottom
        private int hBuffer = 10;
        private int lineHeight = 35;
        protected int topSpace = 0;
        private int lineSpacing = 0;

        protected List<HUDPanelLine> lines = new List<HUDPanelLine>();

        protected bool flipTitleAlignment = false; // the title text on the right, not left

        private HUDPanelBackground background;

        protected bool collapsed = false;
        protected bool collapseDown = false;

        protected HUDTitleText title;
        protected HUDIcon titleIcon;

        // constructor
        public HUDPanel()
        {
            Initialize();
        }

        void Initialize()
        {
            background = new HUDPanelBackground();
            AddElement(background);

            title = new HUDTitleText("Title");
            AddElement(title);
            titleIcon = new HUDIcon(null); // create with no texture
            AddElement(titleIcon);

        }

        public static void LoadContent(ContentManager content)
        {

        }

        public void ToggleCollapse()
        {
            collapsed = !collapsed;

            background.Visible = !collapsed;
            foreach (HUDPanelLine line in lines)
            {
                line.Visible = !collapsed;
            }

            // With collapseDown, collapsing moves the panel down by its height minus 30 and
            // expanding moves it back up, e.g. y = 100 and height 200 give y = 270 when collapsed;
            // the stored height does not change.
            if (collapseDown)
            {
                if (collapsed)
                    SetArea(new Rectangle(Rect.X, Rect.Y + Rect.Height - 30, Rect.Width, Rect.Height));
                else
                    SetArea(new Rectangle(Rect.X, Rect.Y - Rect.Height + 30, Rect.Width, Rect.Height));
            }

        }

        public void SetWidth(int width)
        {
            size.X = width;

            // Width is clamped to [50, 700] before the layout is recomputed.
            if (size.X < 50)
                size.X = 50;
            if (size.X > 700)
                size.X = 700;

            StaticGlobalPosition = CalculateGlobalPosition();
            CalculateArea();
        }

        public void SetPosition(int x, int y)
        {
            position.X = x;
            position.Y = y;
            StaticGlobalPosition = CalculateGlobalPosition();
            CalculateArea();
        }

        private void CalculateArea()
        {
            size.Y = 0;
            // title
            int titleHeight = 0;
            // The title adds height only when it has text; otherwise lines and background start at
            // y = 0.
            if (title!=null && title.Text.Length > 0)
            {
                titleHeight = title.GetGlobalRectangle().Height;
                size.Y += titleHeight;

                // Flipped: the title is right-aligned at the panel width and the icon sits at the
                // left. Otherwise the icon is right-aligned at the right edge, opposite the title.
                if (flipTitleAlignment)
                {
                    title.HAlign = HAlignment.Right;
                    title.SetArea(new Rectangle((int)size.X, 0, 0,0));
                    if (titleIcon!=null && titleIcon.Texture!=null)
                    {
                        titleIcon.VAlign = VAlignment.Centered;
                        titleIcon.SetArea(new Rectangle(0, titleHeight / 2, titleIcon.Texture.Width, titleIcon.Texture.Height));
                    }
                }
                else
                {
                    if (titleIcon != null && titleIcon.Texture != null)
                    {
                        titleIcon.HAlign = HAlignment.Right;
                        titleIcon.VAlign = VAlignment.Centered;
                        titleIcon.SetArea(new Rectangle((int)size.X, titleHeight / 2, titleIcon.Texture.Width, titleIcon.Texture.Height));
                    }
                }
            }

            // Height below the title is bottom padding + top padding + topSpace + lines × 35 +
            // gaps, e.g. the stars panel: 6 + 2 + 60 + 35 + 0 = 103.
            int bottomPart = bottomBuffer + topBuffer + topSpace + (lines.Count * lineHeight) + ((lines.Count - 1) * lineSpacing);

            size.Y += bottomPart;

            // background
            background.SetArea(new Rectangle(0, titleHeight, (int)size.X, bottomPart));

            // lines
            for (int i = 0; i < lines.Count; ++i)
                lines[i].SetArea(new Rectangle(hBuffer, (titleHeight + (i * lineHeight) + (i * lineSpacing) + topBuffer + topSpace), (int)size.X - hBuffer * 2, lineHeight));

            SetArea(new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y));

            // Line global positions are refreshed after SetArea, so they use the panel's new area.
            for (int i=0;i<lines.Count;++i)
                lines[i].StaticGlobalPosition = lines[i].CalculateGlobalPosition();
        }
    }
}
