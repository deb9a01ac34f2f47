/*
 * Shows a how-to-play screen whose single menu entry pages through the help, one title per page,
 * using left and right. Each page draws three textures stacked down the screen's centre. The
 * textures live in a static array, so LoadStaticContent must run before the first Draw. After
 * UnloadStaticContent, Draw draws nothing until the content is loaded again.
 */
using System;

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
    class HowToPlayMenuScreen : MenuScreen
    {
        #region Static members
        /// <summary>
        /// The number of titles sets both the page count and the first dimension of the texture
        /// array. Each title needs three matching texture assets.
        /// </summary>
        static readonly string[] pageTitles = new string[]
        {
            "Gliding Basics",
            "Thermals",
            "Game Modes",
            "Event Types",
        };

        static Texture2D[,] htpTextures;
        static bool staticContentDisposed = false;
        #endregion

        MenuEntry pageMenuEntry;
        int currentPage;

        public HowToPlayMenuScreen() : base("How To Play")
        {
            // This dims the Navigate prompt. With no dropped entries, the lone entry stays at the
            // top list position instead of being pinned near the bottom.
            canNavigate = false;
            droppedEntries = 0;

            pageMenuEntry = new MenuEntry(String.Empty, true, false, true);
            pageMenuEntry.ChangeLeft += PageMenuEntryPrevious;
            pageMenuEntry.ChangeRight += PageMenuEntryNext;

            MenuEntries.Add(pageMenuEntry);
            SetMenuEntryText();


            FindFirstAvailableEntry();
        }

        #region Static content management
        public static void LoadStaticContent(ContentManager content)
        {
            htpTextures = new Texture2D[pageTitles.Length, 3];

            for (int i = 0; i < pageTitles.Length; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Asset names are 1-based: the first page loads HowToPlay1_1 through
                    // HowToPlay1_3.
                    htpTextures[i, j] = content.Load<Texture2D>("Textures/FrontEnd/HowToPlay/HowToPlay" + (i+1) + "_" + (j+1));
                }
            }

            staticContentDisposed = false;
        }

        public static void UnloadStaticContent()
        {
            for (int i = 0; i < htpTextures.GetLength(0); i++)
            {
                for (int j = 0; j < htpTextures.GetLength(1); j++)
                {
                    // Expects the textures from LoadStaticContent; the array is null before that.
                    htpTextures[i, j].Dispose();
                    htpTextures[i, j] = null;
                }
            }

            htpTextures = null;
            staticContentDisposed = true;
        }
        #endregion


        #region Menu updating and behavior
        void SetMenuEntryText()
        {
            // For example, the second page reads "Thermals (2/4)".
            pageMenuEntry.Text = pageTitles[currentPage] + " (" + 
                (currentPage + 1) + "/" + pageTitles.Length + ")";
        }

        void PageMenuEntryPrevious(object sender, PlayerIndexEventArgs e)
        {
            currentPage--;
            // Paging clamps at the first and last page instead of wrapping.
            if (currentPage < 0)
                currentPage = 0;

            SetMenuEntryText();
        }

        void PageMenuEntryNext(object sender, PlayerIndexEventArgs e)
        {
            currentPage++;
            if (currentPage > pageTitles.Length - 1)
                currentPage = pageTitles.Length - 1;

            SetMenuEntryText();
        }
        #endregion

        #region Drawing
        public override void Draw(GameTime gameTime)
        {
            // Returns before base.Draw, so not even the menu or title is drawn while the textures
            // are gone.
            if (staticContentDisposed) return;
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            int initialVerticalOffset = 175;
            int verticalOffsetDistance = 100;

            // adjust the vertical offset a bit for 720p
            if (ScreenManager.GraphicsDevice.Viewport.Height > 600)
            {
                // Above 600 pixels of height, the rows sit at 190, 305 and 420 instead of 175, 275
                // and 375.
                initialVerticalOffset += 15;
                verticalOffsetDistance += 15;
            }

            for (int i = 0; i < 3; i++)
            {
                // The origin is each texture's top-centre, so the x position centres it
                // horizontally, and TransitionAlpha fades it with the screen.
                spriteBatch.Draw(htpTextures[currentPage, i],
                    new Vector2(
                        ScreenManager.GraphicsDevice.Viewport.Width / 2,
                        initialVerticalOffset + i * verticalOffsetDistance), 
                    null, new Color(255, 255, 255, TransitionAlpha), 0,
                    new Vector2(htpTextures[currentPage, i].Width / 2, 0), 
                    1.0f, SpriteEffects.None, 0);
            }


            spriteBatch.End();
        }
        #endregion
    }
}
