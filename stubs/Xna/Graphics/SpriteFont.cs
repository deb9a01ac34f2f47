// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.SpriteFont: a fixed-size font, every glyph 10x24.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A font whose glyphs all measure GlyphWidth by LineSpacing.
    /// </summary>
    public class SpriteFont
    {
        /// <summary>The width of every glyph in pixels.</summary>
        internal const int GlyphWidth = 10;

        /// <summary>The height of every line in pixels.</summary>
        internal const int GlyphHeight = 24;

        internal SpriteFont()
        {
        }

        /// <summary>Gets the height of a line in pixels.</summary>
        public int LineSpacing
        {
            get { return GlyphHeight; }
        }

        /// <summary>
        /// Measures text: the longest line's glyph count times the glyph width, by the line count
        /// times LineSpacing.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                int length = lines[i].TrimEnd('\r').Length;
                if (length > longest)
                {
                    longest = length;
                }
            }
            return new Vector2(longest * GlyphWidth, lines.Length * GlyphHeight);
        }
    }
}
