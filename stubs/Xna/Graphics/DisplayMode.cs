// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.DisplayMode.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The display's mode.
    /// </summary>
    public class DisplayMode
    {
        private int width;

        internal DisplayMode(int width)
        {
            this.width = width;
        }

        /// <summary>Gets the display width in pixels.</summary>
        public int Width
        {
            get { return this.width; }
        }
    }
}
