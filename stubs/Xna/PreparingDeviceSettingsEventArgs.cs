// Stand-in for XNA 3.1 Microsoft.Xna.Framework.PreparingDeviceSettingsEventArgs.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The arguments of GraphicsDeviceManager.PreparingDeviceSettings.
    /// </summary>
    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        private GraphicsDeviceInformation graphicsDeviceInformation;

        /// <summary>Wraps the settings about to be applied.</summary>
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            this.graphicsDeviceInformation = graphicsDeviceInformation;
        }

        /// <summary>Gets the settings about to be applied.</summary>
        public GraphicsDeviceInformation GraphicsDeviceInformation
        {
            get { return this.graphicsDeviceInformation; }
        }
    }
}
