// Stand-in for the SunBurn SynapseGaming.LightingSystem.Core enums the game uses (values kept only).
namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>How a scene object is drawn.</summary>
    public enum ObjectVisibility
    {
        /// <summary>Not drawn.</summary>
        None,
        /// <summary>Drawn, casts no shadows.</summary>
        Rendered,
        /// <summary>Drawn and casts shadows.</summary>
        RenderedAndCastShadows,
    }

    /// <summary>Whether a scene object moves.</summary>
    public enum ObjectType
    {
        /// <summary>Never moves.</summary>
        Static,
        /// <summary>May move every frame.</summary>
        Dynamic,
    }

    /// <summary>A quality level.</summary>
    public enum DetailPreference
    {
        /// <summary>Off.</summary>
        Off,
        /// <summary>Low.</summary>
        Low,
        /// <summary>Medium.</summary>
        Medium,
        /// <summary>High.</summary>
        High,
        /// <summary>Maximum.</summary>
        Maximum,
    }

    /// <summary>Texture filtering.</summary>
    public enum SamplingPreference
    {
        /// <summary>Trilinear filtering.</summary>
        Trilinear,
        /// <summary>Anisotropic filtering.</summary>
        Anisotropic,
    }
}
