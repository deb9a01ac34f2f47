// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.RenderState: values kept only.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The device's render state (kept only).
    /// </summary>
    public class RenderState
    {
        /// <summary>Gets or sets the destination blend factor.</summary>
        public Blend DestinationBlend { get; set; }
    }
}
