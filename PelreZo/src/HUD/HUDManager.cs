/*
 * Keeps one shared list of HUD elements, updates and draws them each frame in list order inside a
 * single sprite batch, and derives the screen safe-zone margins from the viewport. Initialize must
 * run first, because it fetches the SpriteBatch service and the graphics device that Draw and the
 * safe-zone math use. Other code adds and removes its elements through the singleton Instance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.HUD
{
    class HUDManager
    {
        private static readonly HUDManager instance = new HUDManager();

        // safezone coordinates
        public struct SafeZoneLimits
        {
            public int Left, Right, Top, Bottom;
        };
        private SafeZoneLimits safeZone;
        /// <summary>
        /// These are margin fractions of the viewport width and height. The setters clamp them to
        /// 0.01 through 0.1, and these starting values take effect when Initialize calculates the
        /// zone.
        /// </summary>
        private float safeZoneW = 0.088f;
        private float safeZoneH = 0.088f;

        // the graphics device
        GraphicsDevice graphics;
        SpriteBatch spriteBatch;

        List<HUDBase> hudElements = new List<HUDBase>();

        #region Properties
        public SafeZoneLimits SafeZone
        {
            get
            {
                return safeZone;
            }
            set
            {
                // The value is stored as given; the next change to SafeZoneW or SafeZoneH
                // recalculates and overwrites it.
                safeZone = value;
            }
        }

        public float SafeZoneW
        {
            get
            {
                return this.safeZoneW;
            }

            set
            {
                this.safeZoneW = value;
                if (this.safeZoneW < 0.01f)
                {
                    this.safeZoneW = 0.01f;
                }
                else if (this.safeZoneW > 0.1f)
                {
                    this.safeZoneW = 0.1f;
                }
                // This needs the graphics device from Initialize, so setting the margin before
                // Initialize throws.
                CalculateSafeZone();
            }
        }

        public float SafeZoneH
        {
            get
            {
                return this.safeZoneH;
            }

            set
            {
                this.safeZoneH = value;
                if (this.safeZoneH < 0.01f)
                {
                    this.safeZoneH = 0.01f;
                }
                else if (this.safeZoneH > 0.1f)
                {
                    this.safeZoneH = 0.1f;
                }
                CalculateSafeZone();
            }
        }

        public static HUDManager Instance
        {
            get { return instance; }
        }

        public GraphicsDevice Graphics
        {
            get
            {
                return this.graphics;
            }
        }

        public SpriteBatch SpriteBatch
        {
            get
            {
                return this.spriteBatch;
            }
        }
        #endregion Properties

        private HUDManager()
        {
        }

        public void Initialize(Game game)
        {
            // get the sprite batch from the service
            this.spriteBatch = (SpriteBatch)game.Services.GetService(typeof(SpriteBatch));
            this.graphics = game.GraphicsDevice;

            // first time, calculate the safe zone
            CalculateSafeZone();
        }

        public void UnloadContent()
        {
            this.hudElements.Clear();
        }

        public void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
            // update all elements
            foreach (HUDBase e in this.hudElements)
            {
                // Elements must not add or remove HUD elements while being updated or drawn, since
                // changing the list during the foreach throws.
                e.Update(gameTime, updateInfo);
            }
        }

        public void Draw(GameTime gameTime)
        {
            // Immediate sorting draws each sprite as it is submitted, so later elements in the
            // list appear on top. SaveState restores the device state that the batch changed when
            // End is called.
            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            // draw all elements
            foreach (HUDBase e in this.hudElements)
            {
                e.Draw(gameTime);
            }

            this.spriteBatch.End();
        }

        private void CalculateSafeZone()
        {
            // For example, a 1280-wide viewport with 0.088 gives Left = (int)112.64 = 112 and
            // Right = (int)1167.36 = 1167.
            this.safeZone.Left = (int)(this.graphics.Viewport.Width * this.safeZoneW);
            this.safeZone.Right = (int)(this.graphics.Viewport.Width - this.graphics.Viewport.Width * this.safeZoneW);
            this.safeZone.Top = (int)(this.graphics.Viewport.Height * this.safeZoneH);
            this.safeZone.Bottom = (int)(this.graphics.Viewport.Height - this.graphics.Viewport.Height * this.safeZoneH);
        }

        public void AddElement(HUDBase element)
        {
            // There is no duplicate check, so an element added twice is updated and drawn twice.
            this.hudElements.Add(element);
        }

        public void RemoveElement(HUDBase element)
        {
            // This removes the first match and does nothing if the element is absent, so removing
            // an element that was never added is harmless.
            this.hudElements.Remove(element);
        }
    }
}
