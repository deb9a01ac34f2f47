/*
 * Lays out HUD elements in a tree: each element's rect holds an offset that is anchored by its
 * alignment and then added to its parent's global position. Visibility and alpha also combine down
 * the parent chain, so hiding or fading a parent affects every descendant. Changing Parent, Rect,
 * Origin or either alignment refreshes a cached global position, which GetGlobalPosition returns
 * while StaticPosition is true. When StaticPosition is false, the position is recomputed on every
 * call. Static helpers fill a fixed-width array of text digits, right-aligning the number and
 * dimming the leading zeros.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Haiku.Engine;

namespace PelreZo.HUD
{
    internal class HUDBase
    {
        #region Colors
        // Setup some colors to use between all HUDs
        protected static readonly float inactiveAlpha = 0.1f;
        protected static readonly Color inactiveColor = Color.White;
        protected static readonly Color dangerColor = new Color(255, 96, 96);
        #endregion
        #region Member variables
        protected HUDManager hudManager = HUDManager.Instance;

        /// <summary>
        /// Null makes this a top-level element, so its rect offset, visibility and alpha are
        /// measured against the screen alone.
        /// </summary>
        private HUDBase parent = null;
        private bool visible = true;
        private float alpha = 1.0f;

        /// <summary>
        /// X and Y are the offset from the parent's global position. Width and height feed the
        /// alignment shift and GetGlobalRectangle.
        /// </summary>
        private Rectangle rect = new Rectangle(0, 0, 0, 0);
        private Vector2 origin = new Vector2(0, 0);

        // Important for speed...is the element's location bound to that of its parent? (for static HUD elements)
        private bool staticPosition = true;

        #region Enumerations
        // Enumerations to specify what type of alignment is applied to a rect
        public enum HAlignment
        {
            Left,
            Centered,
            Right,
        }
        public enum VAlignment
        {
            Top,
            Centered,
            Bottom,
        }

        /// <summary>
        /// Both alignments default to the first enum value (Left and Top), so by default the rect's
        /// X and Y mark its top-left corner.
        /// </summary>
        private HAlignment hAlign;
        private VAlignment vAlign;
        #endregion

        // Specific global position that this element resides at, from the top left corner of the screen
        // Used only if it's a static element.
        Vector2 staticGlobalPosition;
        #endregion

        #region Properties
        public HUDBase Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                // This refreshes only this element's cache. The cache stays current after the
                // parent moves only when the parent's CalculateGlobalPosition also refreshes its
                // children, as HUDBaseGroup's override does.
                staticGlobalPosition = CalculateGlobalPosition();
            }
        }

        public bool Visible
        {
            get
            {
                // Any hidden ancestor hides this element, whatever its own flag says.
                if (parent == null)
                    return visible;
                else
                    return visible && parent.Visible;
            }
            set
            {
                visible = value;
            }
        }

        public float Alpha
        {
            get
            {
                // Alphas multiply down the chain; a parent at 0.5 and a child at 0.4 draw the
                // child at 0.2.
                if (parent == null)
                    return alpha;
                else
                    return alpha * parent.Alpha;
            }
            set
            {
                alpha = value;
            }
        }

        public Rectangle Rect
        {
            get
            {
                return rect;
            }
            set
            {
                rect = value;
                staticGlobalPosition = CalculateGlobalPosition();

            }
        }

        public Vector2 Origin
        {
            get
            {
                return origin;
            }
            set
            {
                origin = value;
                staticGlobalPosition = CalculateGlobalPosition();
            }
        }

        public HAlignment HAlign
        {
            get
            {
                return hAlign;
            }
            set
            {
                hAlign = value;
                staticGlobalPosition = CalculateGlobalPosition();
            }
        }

        public VAlignment VAlign
        {
            get
            {
                return vAlign;
            }
            set
            {
                vAlign = value;
                staticGlobalPosition = CalculateGlobalPosition();
            }
        }

        /// <summary>
        /// True returns the cached StaticGlobalPosition. False walks the parent chain on every
        /// GetGlobalPosition call.
        /// </summary>
        public bool StaticPosition
        {
            get
            {
                return staticPosition;
            }
            set
            {
                staticPosition = value;
            }
        }

        public Vector2 StaticGlobalPosition
        {
            get
            {
                return staticGlobalPosition;
            }
            // The setter is public so HUDBaseGroup can write each child's cache when it
            // recomputes.
            set
            {
                staticGlobalPosition = value;
            }
        }
        #endregion

        protected HUDBase()
        {
            // With an empty rect and no parent, the base calculation caches (0,0).
            Initialize();
        }

        // For the sake of constructor chaining by derived HUD classes
        private void Initialize()
        {
            // No need to call this with HUDs that will never be moved
            // Its main purpose is to increase the speed of drawing these things
            staticGlobalPosition = CalculateGlobalPosition();
        }

        // Methods to be overridden by whatever we update
        public virtual void Update(GameTime gameTime, HUDUpdateInfo updateInfo)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {

        }

        #region Helper functions
        /// <summary>
        /// val indexes StringManager's cached IntStrings, so it must be a valid, non-negative index
        /// there.
        /// </summary>
        protected static void IntegerToDigits(HUDBaseText[] digits, int val, Color currentActiveColor, float activeAlpha)
        {
            string numStr = StringManager.Instance.IntStrings[val];
            StringToDigits(digits, numStr, currentActiveColor, activeAlpha);
        }

        /// <summary>
        /// Right-aligns str into digits. For four digits and "57", slots 0 and 1 become dim "0" and
        /// slots 2 and 3 become "5" and "7" in the active color.
        /// </summary>
        protected static void StringToDigits(HUDBaseText[] digits, string str, Color currentActiveColor, float activeAlpha)
        {
            int i = 0;
            // The loop leaves i at the slot where the first character of str goes.
            for (; i < digits.Length - str.Length; i++)
            {
                digits[i].Text = "0";
                digits[i].Alpha = inactiveAlpha;
                digits[i].Color = inactiveColor;
            }

            // optimization with " 0 " values
            if (str.Length == 1 && str[0] == '0')
            {
                // A value of zero shows as a dim "0" in the last slot too, so all four slots of a
                // four-digit display are dimmed.
                digits[digits.Length - 1].Text = "0";
                digits[digits.Length - 1].Alpha = inactiveAlpha;
                digits[digits.Length - 1].Color = inactiveColor;
            }
            else
            {
                for (int j = 0; j < str.Length; j++)
                {
                    // str[j] - '0' turns each character into its digit value to reuse a cached
                    // one-character string, so str must contain only '0' to '9'.
                    digits[i + j].Text = StringManager.Instance.IntStrings[(str[j] - '0')];
                    digits[i + j].Alpha = activeAlpha;
                    digits[i + j].Color = currentActiveColor;
                }
            }
        }
        #endregion

        public virtual void SetArea(Rectangle area)
        {
            // Assigning through the Rect property, not the field, keeps the cached global position
            // in step.
            Rect = area;
        }

        public Rectangle GetGlobalRectangle()
        {
            Vector2 globalPosition = GetGlobalPosition();

            // Truncates the global position to whole pixels and keeps the rect's size.
            return new Rectangle((int)globalPosition.X, (int)globalPosition.Y, Rect.Width, Rect.Height);
        }

        public Vector2 GetGlobalPosition()
        {
            if (StaticPosition)
                return StaticGlobalPosition;
            else
                return CalculateGlobalPosition();
        }

        /// <summary>
        /// Example: rect (100,50,40,20) with Centered and Bottom gives (80,30). With a parent at
        /// (10,10), the result is (90,40).
        /// </summary>
        public virtual Vector2 CalculateGlobalPosition()
        {
            Vector2 globalPosition = new Vector2(rect.X, rect.Y);

            // Adjust based on the orientation of the parent space
            switch (HAlign)
            {
                case HAlignment.Centered:
                    // This is integer division, so a width of 41 shifts the position left by 20.
                    globalPosition.X -= (Rect.Width / 2);
                    break;
                case HAlignment.Right:
                    globalPosition.X -= Rect.Width;
                    break;
                case HAlignment.Left:
                    break;
            }
            switch (VAlign)
            {
                case VAlignment.Centered:
                    globalPosition.Y -= (Rect.Height / 2);
                    break;
                case VAlignment.Bottom:
                    globalPosition.Y -= Rect.Height;
                    break;
                case VAlignment.Top:
                    break;
            }

            // The parent answers through GetGlobalPosition, so a static parent adds its cached
            // value and a moving one recurses further up.
            if (parent != null)
            {
                // Adjust for the position of the parent
                globalPosition += parent.GetGlobalPosition();
            }

            return globalPosition;
        }
    }
}
