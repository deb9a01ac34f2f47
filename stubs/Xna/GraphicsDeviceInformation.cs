// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GraphicsDeviceInformation.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The settings a device is about to take.
    /// </summary>
    public class GraphicsDeviceInformation
    {
        /// <summary>Gets or sets the presentation parameters.</summary>
        public PresentationParameters PresentationParameters { get; set; }
    }
}
