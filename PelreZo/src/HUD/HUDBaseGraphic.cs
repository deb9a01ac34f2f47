/*
 * A HUD element that draws one texture stretched over its global rectangle, tinted white with the
 * element's alpha and rotated about its Origin; with no texture it draws nothing of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelreZo.HUD
{
    class HUDBaseGraphic : HUDBase
    {
        #region Variables
        Texture2D texture;
        float rotation;

        public Texture2D Texture { get { return texture; } set { texture = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        #endregion

        #region Initialization
        public HUDBaseGraphic()
            : base()
        {
            Initialize();
        }

        public HUDBaseGraphic(Texture2D tex)
            : base()
        {
            Texture = tex;
            Initialize();
        }

        protected void Initialize()
        {
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            if (Visible == false) return;

            if (Texture != null)
            {
                // Alpha in 0..1 becomes a byte: 0.75 gives 191. A hidden element returns earlier
                // and skips base.Draw too.
                hudManager.SpriteBatch.Draw(Texture, GetGlobalRectangle(), null, new Color(Color.White, (byte)(255.0f * Alpha)), Rotation, Origin, SpriteEffects.None, 1.0f);
            }

            base.Draw(gameTime);
        }
    }
}
