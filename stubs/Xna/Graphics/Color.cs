// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.Color: a byte RGBA colour, XmlSerializer-friendly.

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A colour of four bytes (non-premultiplied alpha, as in XNA 3.1).</summary>
    public struct Color
    {
        /// <summary>Red.</summary>
        public byte R;

        /// <summary>Green.</summary>
        public byte G;

        /// <summary>Blue.</summary>
        public byte B;

        /// <summary>Alpha.</summary>
        public byte A;

        /// <summary>An opaque colour.</summary>
        public Color(byte r, byte g, byte b)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = 255;
        }

        /// <summary>A colour with alpha.</summary>
        public Color(byte r, byte g, byte b, byte a)
        {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        /// <summary>The RGB of a colour with a new alpha.</summary>
        public Color(Color rgb, byte a)
        {
            this.R = rgb.R;
            this.G = rgb.G;
            this.B = rgb.B;
            this.A = a;
        }

        /// <summary>White (255, 255, 255).</summary>
        public static Color White
        {
            get { return new Color(255, 255, 255); }
        }

        /// <summary>Black (0, 0, 0).</summary>
        public static Color Black
        {
            get { return new Color(0, 0, 0); }
        }

        /// <summary>WhiteSmoke (245, 245, 245).</summary>
        public static Color WhiteSmoke
        {
            get { return new Color(245, 245, 245); }
        }

        /// <summary>Gold (255, 215, 0).</summary>
        public static Color Gold
        {
            get { return new Color(255, 215, 0); }
        }
    }
}
