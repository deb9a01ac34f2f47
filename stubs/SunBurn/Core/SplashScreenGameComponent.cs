// Stand-in for SunBurn SynapseGaming.LightingSystem.Core.SplashScreenGameComponent: shows nothing, completes after its hold time.
using System;
using Microsoft.Xna.Framework;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// The SunBurn logo splash: once drawn while visible for its hold time, DisplayComplete turns true.
    /// </summary>
    public class SplashScreenGameComponent : DrawableGameComponent
    {
        /// <summary>How long the splash is held, in seconds of game time.</summary>
        private const double HoldSeconds = 3.0;

        private static bool displayComplete;

        private double shownSeconds;

        /// <summary>Makes the splash; a new splash has not been shown yet.</summary>
        public SplashScreenGameComponent(Game game, GraphicsDeviceManager graphics)
            : base(game)
        {
            displayComplete = false;
        }

        /// <summary>Gets whether the splash has been shown for its hold time.</summary>
        public static bool DisplayComplete
        {
            get { return displayComplete; }
        }

        /// <summary>Gets or sets whether the splash shows in development builds (kept only).</summary>
        public bool ShowDuringDevelopment { get; set; }

        /// <summary>Counts the time shown while visible (draws nothing).</summary>
        public override void Draw(GameTime gameTime)
        {
            if (!this.Visible)
            {
                return;
            }
            this.shownSeconds += gameTime.ElapsedGameTime.TotalSeconds;
            if (this.shownSeconds >= HoldSeconds)
            {
                displayComplete = true;
            }
        }
    }
}
