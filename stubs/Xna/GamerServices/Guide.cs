// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.Guide: the billing service answers unpaid; no guide UI.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system guide: trial state, sign-in and marketplace.
    /// </summary>
    public static class Guide
    {
        private static bool simulateTrialMode = true;

        /// <summary>Gets or sets whether the game runs as the trial. True by default; only a test sets it false.</summary>
        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        /// <summary>Gets whether the game runs as the trial (unpaid).</summary>
        public static bool IsTrialMode
        {
            get { return simulateTrialMode; }
        }

        /// <summary>Would show the sign-in panes; changes nothing.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>Would show the marketplace offer; changes nothing (the game stays unpaid).</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
