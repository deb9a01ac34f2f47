// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.Deferred.DeferredRenderManager: options kept, nothing drawn.
namespace SynapseGaming.LightingSystem.Rendering.Deferred
{
    /// <summary>
    /// The deferred render manager (renders nothing; options are kept only).
    /// </summary>
    public class DeferredRenderManager : BaseRenderManager
    {
        internal DeferredRenderManager()
        {
        }

        /// <summary>Gets or sets whether a depth pre-pass is drawn.</summary>
        public bool DepthFillOptimizationEnabled { get; set; }

        /// <summary>Gets or sets whether occlusion queries are used.</summary>
        public bool OcclusionQueryEnabled { get; set; }

        /// <summary>Gets or sets whether buffers larger than the screen are reported.</summary>
        public bool DetectOverSizedDeferredBuffers { get; set; }
    }
}
