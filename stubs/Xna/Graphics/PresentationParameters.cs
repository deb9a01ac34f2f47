// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Graphics.PresentationParameters: settings that are only kept.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// How the device presents (kept only).
    /// </summary>
    public class PresentationParameters
    {
        /// <summary>Gets or sets the render target usage.</summary>
        public RenderTargetUsage RenderTargetUsage { get; set; }

        /// <summary>Gets or sets the multi-sample quality.</summary>
        public int MultiSampleQuality { get; set; }

        /// <summary>Gets or sets the multi-sample type.</summary>
        public MultiSampleType MultiSampleType { get; set; }
    }
}
