// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.Viewport.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The area drawn to.
    /// </summary>
    public struct Viewport
    {
        private int width;
        private int height;

        /// <summary>Gets or sets the width in pixels.</summary>
        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        /// <summary>Gets or sets the height in pixels.</summary>
        public int Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        /// <summary>Gets Width / Height (0 for an empty viewport).</summary>
        public float AspectRatio
        {
            get { return this.height == 0 ? 0f : (float)this.width / (float)this.height; }
        }
    }
}
