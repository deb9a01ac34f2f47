// Stand-in for SunBurn SynapseGaming.LightingSystem.Shadows.Deferred.DeferredShadowMapManager: settings kept, no shadow maps.
namespace SynapseGaming.LightingSystem.Shadows.Deferred
{
    /// <summary>
    /// The deferred shadow map manager (draws no shadow maps; settings are kept only).
    /// </summary>
    public class DeferredShadowMapManager
    {
        private float[] shadowLODRangeHints = new float[3];

        internal DeferredShadowMapManager()
        {
        }

        /// <summary>Gets the three shadow level-of-detail ranges, as fractions of the shadow distance.</summary>
        public float[] ShadowLODRangeHints
        {
            get { return this.shadowLODRangeHints; }
        }

        /// <summary>Gets or sets the shadow map page size in pixels.</summary>
        public int PageSize { get; set; }
    }
}
