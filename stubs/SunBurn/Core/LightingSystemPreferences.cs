// Stand-in for SunBurn SynapseGaming.LightingSystem.Core.LightingSystemPreferences: the settings are kept only.
namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// Rendering quality settings (kept only).
    /// </summary>
    public class LightingSystemPreferences
    {
        /// <summary>Makes preferences with default values.</summary>
        public LightingSystemPreferences()
        {
        }

        /// <summary>Gets or sets the effect detail.</summary>
        public DetailPreference EffectDetail { get; set; }

        /// <summary>Gets or sets the post-processing detail.</summary>
        public DetailPreference PostProcessingDetail { get; set; }

        /// <summary>Gets or sets the shadow detail.</summary>
        public DetailPreference ShadowDetail { get; set; }

        /// <summary>Gets or sets the texture quality.</summary>
        public DetailPreference TextureQuality { get; set; }

        /// <summary>Gets or sets the maximum anisotropy.</summary>
        public int MaxAnisotropy { get; set; }

        /// <summary>Gets or sets the shadow quality.</summary>
        public float ShadowQuality { get; set; }

        /// <summary>Gets or sets the texture filtering.</summary>
        public SamplingPreference TextureSampling { get; set; }
    }
}
