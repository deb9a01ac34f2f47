// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Rectangle: an integer rectangle.

namespace Microsoft.Xna.Framework
{
    /// <summary>An integer rectangle with public fields.</summary>
    public struct Rectangle
    {
        /// <summary>The left edge.</summary>
        public int X;

        /// <summary>The top edge.</summary>
        public int Y;

        /// <summary>The width.</summary>
        public int Width;

        /// <summary>The height.</summary>
        public int Height;

        /// <summary>Creates a rectangle.</summary>
        public Rectangle(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>X.</summary>
        public int Left
        {
            get { return this.X; }
        }

        /// <summary>X + Width.</summary>
        public int Right
        {
            get { return this.X + this.Width; }
        }

        /// <summary>Y.</summary>
        public int Top
        {
            get { return this.Y; }
        }
    }
}
