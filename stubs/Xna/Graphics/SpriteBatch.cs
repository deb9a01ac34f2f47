// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.SpriteBatch: draws nothing, records the text of each frame.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Draws nothing; DrawString adds its text to FrameText, which Game.Tick clears before Draw.
    /// </summary>
    public class SpriteBatch : IDisposable
    {
        private static List<string> frameText = new List<string>();

        /// <summary>Makes a sprite batch for the device.</summary>
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        /// <summary>
        /// The strings drawn with DrawString since the current frame's Draw began, in order.
        /// </summary>
        public static List<string> FrameText
        {
            get { return frameText; }
        }

        /// <summary>Begins a batch.</summary>
        public void Begin()
        {
        }

        /// <summary>Begins a batch with a blend mode.</summary>
        public void Begin(SpriteBlendMode blendMode)
        {
        }

        /// <summary>Begins a batch with a blend mode, sort mode and state mode.</summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        /// <summary>Ends a batch.</summary>
        public void End()
        {
        }

        /// <summary>Draws a texture into a rectangle (nothing drawn).</summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
        }

        /// <summary>Draws part of a texture into a rectangle (nothing drawn).</summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
        }

        /// <summary>Draws part of a texture into a rotated rectangle (nothing drawn).</summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
        }

        /// <summary>Draws part of a texture at a position, rotated and scaled (nothing drawn).</summary>
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
        }

        /// <summary>Draws part of a texture at a position, rotated and scaled per axis (nothing drawn).</summary>
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
        }

        /// <summary>Records the text.</summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Record(text);
        }

        /// <summary>Records the text.</summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Record(text);
        }

        /// <summary>Records the text.</summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            Record(text);
        }

        /// <summary>Releases the batch (nothing to release).</summary>
        public void Dispose()
        {
        }

        private static void Record(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                frameText.Add(text);
            }
        }
    }
}
