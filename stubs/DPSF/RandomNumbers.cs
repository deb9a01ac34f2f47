// Stand-in for the DPSF random number helper.
using System;

namespace DPSF
{
    /// <summary>
    /// Random numbers for particle set-up.
    /// </summary>
    public class RandomNumbers
    {
        private Random random = new Random();

        internal RandomNumbers()
        {
        }

        /// <summary>Returns a float from min to max.</summary>
        public float Between(float min, float max)
        {
            return min + (max - min) * this.NextFloat();
        }

        /// <summary>Returns an int from min up to, but not including, max.</summary>
        public int Next(int min, int max)
        {
            return this.random.Next(min, max);
        }

        /// <summary>Returns a float from 0 up to 1.</summary>
        public float NextFloat()
        {
            return (float)this.random.NextDouble();
        }
    }
}
