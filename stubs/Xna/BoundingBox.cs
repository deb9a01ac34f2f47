// Stand-in for XNA 3.1 Microsoft.Xna.Framework.BoundingBox: an axis-aligned box.

namespace Microsoft.Xna.Framework
{
    /// <summary>An axis-aligned box between Min and Max.</summary>
    public struct BoundingBox
    {
        /// <summary>The smallest corner.</summary>
        public Vector3 Min;

        /// <summary>The largest corner.</summary>
        public Vector3 Max;

        /// <summary>Creates a box from its two corners.</summary>
        public BoundingBox(Vector3 min, Vector3 max)
        {
            this.Min = min;
            this.Max = max;
        }
    }
}
