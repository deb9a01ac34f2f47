// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GraphicsDeviceManager: makes a device at once, shows nothing.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Makes the game's graphics device (a 1280x720 display) and keeps the preferred settings.
    /// </summary>
    public class GraphicsDeviceManager
    {
        private GraphicsDevice graphicsDevice = new GraphicsDevice();
        private int preferredBackBufferWidth = 800;
        private int preferredBackBufferHeight = 600;

        /// <summary>
        /// Makes the device and becomes the game's device manager.
        /// </summary>
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsDeviceManager = this;
        }

        /// <summary>Raised by ApplyChanges before the device takes the settings.</summary>
        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        /// <summary>Gets the graphics device.</summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return this.graphicsDevice; }
        }

        /// <summary>Gets or sets the back buffer width that ApplyChanges gives the viewport.</summary>
        public int PreferredBackBufferWidth
        {
            get { return this.preferredBackBufferWidth; }
            set { this.preferredBackBufferWidth = value; }
        }

        /// <summary>Gets or sets the back buffer height that ApplyChanges gives the viewport.</summary>
        public int PreferredBackBufferHeight
        {
            get { return this.preferredBackBufferHeight; }
            set { this.preferredBackBufferHeight = value; }
        }

        /// <summary>Gets or sets whether multi-sampling is preferred (kept only).</summary>
        public bool PreferMultiSampling { get; set; }

        /// <summary>Gets or sets whether full screen is wanted (kept only).</summary>
        public bool IsFullScreen { get; set; }

        /// <summary>Gets or sets whether to wait for the vertical retrace (kept only).</summary>
        public bool SynchronizeWithVerticalRetrace { get; set; }

        /// <summary>Gets or sets the depth-stencil format (kept only).</summary>
        public DepthFormat PreferredDepthStencilFormat { get; set; }

        /// <summary>Gets or sets the minimum pixel shader profile (kept only).</summary>
        public ShaderProfile MinimumPixelShaderProfile { get; set; }

        /// <summary>Gets or sets the minimum vertex shader profile (kept only).</summary>
        public ShaderProfile MinimumVertexShaderProfile { get; set; }

        /// <summary>
        /// Raises PreparingDeviceSettings, then sizes the viewport to the preferred back buffer.
        /// </summary>
        public void ApplyChanges()
        {
            if (this.PreparingDeviceSettings != null)
            {
                GraphicsDeviceInformation information = new GraphicsDeviceInformation();
                information.PresentationParameters = this.graphicsDevice.PresentationParameters;
                this.PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(information));
            }
            Viewport viewport = new Viewport();
            viewport.Width = this.preferredBackBufferWidth;
            viewport.Height = this.preferredBackBufferHeight;
            this.graphicsDevice.Viewport = viewport;
        }
    }
}
