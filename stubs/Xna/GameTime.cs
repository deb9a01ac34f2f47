// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GameTime: the timing of one fixed step.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A snapshot of the game's timing; every step lasts TargetElapsedTime.
    /// </summary>
    public class GameTime
    {
        private TimeSpan elapsedGameTime;
        private TimeSpan totalGameTime;

        internal GameTime(TimeSpan elapsedGameTime, TimeSpan totalGameTime)
        {
            this.elapsedGameTime = elapsedGameTime;
            this.totalGameTime = totalGameTime;
        }

        /// <summary>Gets the length of this step.</summary>
        public TimeSpan ElapsedGameTime
        {
            get { return this.elapsedGameTime; }
        }

        /// <summary>Gets the game time since the start, this step included.</summary>
        public TimeSpan TotalGameTime
        {
            get { return this.totalGameTime; }
        }

        /// <summary>Gets the running time since the start; it advances by one step each tick.</summary>
        public TimeSpan TotalRealTime
        {
            get { return this.totalGameTime; }
        }
    }
}
