/*
 * Shows the pre-game message, starting as "3", as one giant text element. Its text and scale are
 * copied from HUDUpdateInfo on every Update, and ClearText blanks it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using PelreZo.Gameplay;
using Haiku.Engine;

namespace PelreZo.HUD
{
    class HUDPreGame : HUDBaseGroup
    {
        #region MemberVariables
        private const float SCALE_FACTOR = 4;
        HUDGiantTextBig zoomMessage;
        #endregion

        #region Constructor

        public HUDPreGame()
            : base()
        {
            zoomMessage = new HUDGiantTextBig("3");
            zoomMessage.HAlign = HAlignment.Left;
            zoomMessage.VAlign = VAlignment.Top;
            this.AddElement(zoomMessage);

            HAlign = HAlignment.Centered;
            VAlign = VAlignment.Centered;
            Visible = true;
            this.SetArea(new Rectangle(
                HUDManager.Instance.Graphics.Viewport.Width,
                HUDManager.Instance.Graphics.Viewport.Height,
                HUDManager.Instance.Graphics.Viewport.Width,
                HUDManager.Instance.Graphics.Viewport.Height));
        }

        #endregion
        #region Update/Draw

        public override void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            zoomMessage.Text = updateInfo.preGameMessage;
            // The supplied size is multiplied by SCALE_FACTOR, so a size of 0.5 draws at scale 2.
            zoomMessage.Scale = updateInfo.preGameMessageSize * SCALE_FACTOR;
            base.Update(gameTime, updateInfo);
        }

        #endregion

        public void ClearText()
        {
            // Empties the text until the next Update writes preGameMessage again.
            zoomMessage.Text = "";
        }
    }
}
