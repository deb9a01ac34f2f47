using System;

namespace Haiku.Engine
{
    /// <summary>
    /// The game's one source of random numbers.
    /// </summary>
    public static class PseudoRandom
    {
        static readonly Random random = new Random();

        /// <summary>
        /// A double from 0 (inclusive) to 1 (exclusive).
        /// </summary>
        public static double NextDouble()
        {
            return random.NextDouble();
        }

        /// <summary>
        /// An int from 0 (inclusive) to maxValue (exclusive).
        /// </summary>
        public static int Next(int maxValue)
        {
            return random.Next(maxValue);
        }

        /// <summary>
        /// An int from minValue (inclusive) to maxValue (exclusive).
        /// </summary>
        public static int Next(int minValue, int maxValue)
        {
            return random.Next(minValue, maxValue);
        }

        /// <summary>
        /// A float from minValue to maxValue.
        /// </summary>
        public static float Next(float minValue, float maxValue)
        {
            return minValue + (float)random.NextDouble() * (maxValue - minValue);
        }
    }
}
