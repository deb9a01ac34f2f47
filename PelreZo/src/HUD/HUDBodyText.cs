using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelreZo.HUD
{
    /// <summary>
    /// Body text HUD element that always starts in the medium number font, whichever constructor is
    /// used.
    /// </summary>
    class HUDBodyText : HUDBaseText
    {
        #region Constructor

        /// <summary>
        /// Class constructor
        /// </summary>
        public HUDBodyText()
        {
            Initialize();
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public HUDBodyText(string s)
            : base(s)
        {
            Initialize();
        }

        /// <summary>
        /// Called from constructor to use as part of the initialization.
        /// </summary>
        private void Initialize()
        {
            // Set after the base constructor runs, so it overrides any font the base chose.
            Font = bodyMediumNumberFont;
        }

        #endregion

    }
}
