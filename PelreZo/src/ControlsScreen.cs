/*
 * Shows the controller layout picture on the Controls menu screen. LoadContent makes the screen's
 * own content manager once and loads the texture. UnloadContent frees what that manager loaded.
 * Draw renders the base menu first, then the image centred below the title, fading with the screen
 * transition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Haiku.Engine;


namespace PelreZo
{
    /// <summary>
    /// Controls page: shows the controller layout image beneath the menu title and keeps cancel to
    /// go back.
    /// </summary>
    class ControlsScreen : MenuScreen
    {
        #region Fields
        ContentManager content;
        Texture2D controllerTexture;
        #endregion

        public ControlsScreen()
            : base("Controls")
        {
            // No entries are added, so navigation between entries is turned off.
            canNavigate = false;
        }

        #region Content loading
        public override void LoadContent()
        {
            // The manager is created only on the first load, so loading again reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services,
                    PelreZo.ContentRootDirectory);

            controllerTexture = content.Load<Texture2D>("Textures/FrontEnd/ControllerLayout");

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            // The base menu is drawn first, so the image is layered over it.
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            int yOffset = 110;

            // Above 600 lines the image moves down 20 pixels, to 130.
            if (ScreenManager.GraphicsDevice.Viewport.Height > 600)
                yOffset += 20;

            Texture2D textureToDraw = controllerTexture;
            // The origin is the texture's top-centre, so it is centred horizontally. For example,
            // a 400-wide texture on a 1280-wide viewport has its left edge at 640 - 200 = 440.
            spriteBatch.Draw(textureToDraw, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, yOffset), null, new Color(255, 255, 255, TransitionAlpha), 0.0f, new Vector2(textureToDraw.Width / 2, 0), 1.0f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
