// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.Texture2D: a blank texture with a size, no pixels.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A blank 2D texture.
    /// </summary>
    public class Texture2D : Texture, IDisposable
    {
        private int width;
        private int height;

        /// <summary>Makes a blank texture of the given size.</summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Gets the width in pixels.</summary>
        public int Width
        {
            get { return this.width; }
        }

        /// <summary>Gets the height in pixels.</summary>
        public int Height
        {
            get { return this.height; }
        }

        /// <summary>Releases the texture (nothing to release).</summary>
        public void Dispose()
        {
        }
    }
}
