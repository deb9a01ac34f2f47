namespace HeightMapShared
{
    /// <summary>
    /// A terrain heightfield, stored in a terrain or prop model's Tag (read from XML by the
    /// content loader, hence public fields and a parameterless constructor).
    /// </summary>
    public class HeightMap
    {
        /// <summary>
        /// Number of samples along X.
        /// </summary>
        public int xLength;

        /// <summary>
        /// Number of samples along Z.
        /// </summary>
        public int zLength;

        /// <summary>
        /// The heights, row by row: the sample at (x, z) is heights[z * xLength + x].
        /// </summary>
        public float[] heights;

        /// <summary>
        /// World X of sample (0, 0).
        /// </summary>
        public float xOffset;

        /// <summary>
        /// World Z of sample (0, 0).
        /// </summary>
        public float zOffset;

        /// <summary>
        /// World units between samples along X.
        /// </summary>
        public float xScale;

        /// <summary>
        /// World units between samples along Z.
        /// </summary>
        public float zScale;
    }
}
