// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.GraphicsDevice: a 1280x720 display that draws nothing.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The graphics device: keeps its viewport and settings, draws nothing.
    /// </summary>
    public class GraphicsDevice
    {
        private Viewport viewport;
        private DisplayMode displayMode = new DisplayMode(1280);
        private PresentationParameters presentationParameters = new PresentationParameters();

        internal GraphicsDevice()
        {
            this.viewport.Width = 800;
            this.viewport.Height = 600;
        }

        /// <summary>Gets the viewport (the preferred back buffer size once applied).</summary>
        public Viewport Viewport
        {
            get { return this.viewport; }
            internal set { this.viewport = value; }
        }

        /// <summary>Gets the display mode, 1280x720.</summary>
        public DisplayMode DisplayMode
        {
            get { return this.displayMode; }
        }

        /// <summary>Gets the presentation parameters.</summary>
        public PresentationParameters PresentationParameters
        {
            get { return this.presentationParameters; }
        }

        /// <summary>Clears the back buffer (does nothing).</summary>
        public void Clear(Color color)
        {
        }

        /// <summary>Clears the chosen buffers (does nothing).</summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }
    }
}
