/*
 * Draws a resizable panel from nine textures: four fixed-size corners, four stretched edges and a
 * stretched centre. The static LoadContent must run before any instance is built, because the
 * constructor indexes the shared texture array straight away. After that, SetArea lays out the
 * nine child graphics inside the area it is given.
 */
namespace PelreZo.HUD
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    class HUDPanelBackground : HUDBaseGroup
    {
        /// <summary>
        /// Shared by every panel and filled by LoadContent in this order: top-left, top, top-right,
        /// left, centre, right, bottom-left, bottom, bottom-right. Row-major, so index = row * 3 +
        /// column.
        /// </summary>
        static Texture2D[] panelTextures;

        HUDBaseGraphic[] panelGraphics;

        public HUDPanelBackground()
        {
            Initialize();
        }

        /// <summary>
        /// Builds one child graphic per texture, in the same index order as the array, and adds
        /// each to the group. Every panel is drawn at 75% opacity.
        /// </summary>
        private void Initialize()
        {
            Alpha = 0.75f;
            panelGraphics = new HUDBaseGraphic[9];
            for (int i = 0; i < 9; ++i)
            {
                panelGraphics[i] = new HUDBaseGraphic(panelTextures[i]);
                AddElement(panelGraphics[i]);
            }
        }

        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            panelTextures = new Texture2D[9];
            panelTextures[0] = content.Load<Texture2D>("textures/HUD/panel_tl");
            panelTextures[1] = content.Load<Texture2D>("textures/HUD/panel_t");
            panelTextures[2] = content.Load<Texture2D>("textures/HUD/panel_tr");
            panelTextures[3] = content.Load<Texture2D>("textures/HUD/panel_l");
            panelTextures[4] = content.Load<Texture2D>("textures/HUD/panel_c");
            panelTextures[5] = content.Load<Texture2D>("textures/HUD/panel_r");
            panelTextures[6] = content.Load<Texture2D>("textures/HUD/panel_bl");
            panelTextures[7] = content.Load<Texture2D>("textures/HUD/panel_b");
            panelTextures[8] = content.Load<Texture2D>("textures/HUD/panel_br");
        }

        /// <summary>
        /// Each piece is placed by an anchor point plus an alignment, and every size comes from the
        /// top-left corner's size. For example, with a 200x100 area and 16x16 corners, the top edge
        /// is anchored at x=100, centred, and is 168 wide. The centre piece is 168x68, anchored at
        /// (100, 50).
        /// </summary>
        public override void SetArea(Microsoft.Xna.Framework.Rectangle area)
        {
            base.SetArea(area);
            panelGraphics[0].SetArea(new Rectangle(0, 0, panelTextures[0].Width, panelTextures[0].Height));

            panelGraphics[1].HAlign = HAlignment.Centered;
            panelGraphics[1].SetArea(new Rectangle((area.Width) / 2, 0, area.Width - panelTextures[0].Width*2, panelTextures[0].Height));

            panelGraphics[2].HAlign = HAlignment.Right;
            panelGraphics[2].SetArea(new Rectangle(area.Width, 0, panelTextures[0].Width, panelTextures[0].Height));

            panelGraphics[3].VAlign = VAlignment.Centered;
            panelGraphics[3].SetArea(new Rectangle(0, (area.Height) / 2, panelTextures[0].Width, area.Height - panelTextures[0].Height*2));

            panelGraphics[4].VAlign = VAlignment.Centered;
            panelGraphics[4].HAlign = HAlignment.Centered;
            panelGraphics[4].SetArea(new Rectangle((area.Width) / 2, (area.Height) / 2, area.Width - panelTextures[0].Width * 2, area.Height - panelTextures[0].Height * 2));

            panelGraphics[5].VAlign = VAlignment.Centered;
            panelGraphics[5].HAlign = HAlignment.Right;
            panelGraphics[5].SetArea(new Rectangle(area.Width, area.Height / 2, panelGraphics[0].Texture.Width, area.Height - panelTextures[0].Height * 2));

            panelGraphics[6].VAlign = VAlignment.Bottom;
            panelGraphics[6].SetArea(new Rectangle(0, area.Height, panelTextures[0].Width, panelTextures[0].Height));

            panelGraphics[7].VAlign = VAlignment.Bottom;
            panelGraphics[7].HAlign = HAlignment.Centered;
            panelGraphics[7].SetArea(new Rectangle(area.Width / 2, area.Height, area.Width - panelTextures[0].Width * 2, panelTextures[0].Height));

            panelGraphics[8].VAlign = VAlignment.Bottom;
            panelGraphics[8].HAlign = HAlignment.Right;
            panelGraphics[8].SetArea(new Rectangle(area.Width, area.Height, panelTextures[0].Width, panelTextures[0].Height));
        }
    }
}
