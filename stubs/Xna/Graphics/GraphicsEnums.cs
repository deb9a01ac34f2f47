// Stand-in for the XNA 3.1 Microsoft.Xna.Framework.Graphics enums the game uses (values kept only).

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Sprite mirroring.</summary>
    public enum SpriteEffects
    {
        /// <summary>No mirroring.</summary>
        None = 0,
    }

    /// <summary>Sprite blending.</summary>
    public enum SpriteBlendMode
    {
        /// <summary>Alpha blending.</summary>
        AlphaBlend,
    }

    /// <summary>Sprite sorting.</summary>
    public enum SpriteSortMode
    {
        /// <summary>Drawn at once.</summary>
        Immediate,
    }

    /// <summary>Whether SpriteBatch saves the device state.</summary>
    public enum SaveStateMode
    {
        /// <summary>State saved and restored.</summary>
        SaveState,
    }

    /// <summary>Blend factors.</summary>
    public enum Blend
    {
        /// <summary>Factor one.</summary>
        One,
    }

    /// <summary>Buffers to clear.</summary>
    public enum ClearOptions
    {
        /// <summary>The depth buffer.</summary>
        DepthBuffer,
    }

    /// <summary>Size of an index.</summary>
    public enum IndexElementSize
    {
        /// <summary>16-bit indices.</summary>
        SixteenBits,
    }

    /// <summary>Multi-sampling.</summary>
    public enum MultiSampleType
    {
        /// <summary>No multi-sampling.</summary>
        None = 0,
        /// <summary>Two samples.</summary>
        TwoSamples = 2,
        /// <summary>Four samples.</summary>
        FourSamples = 4,
    }

    /// <summary>Surface formats.</summary>
    public enum SurfaceFormat
    {
        /// <summary>32-bit colour.</summary>
        Color = 1,
    }

    /// <summary>Depth buffer formats.</summary>
    public enum DepthFormat
    {
        /// <summary>24-bit depth, 8-bit stencil.</summary>
        Depth24Stencil8 = 1,
    }

    /// <summary>Shader profiles.</summary>
    public enum ShaderProfile
    {
        /// <summary>Pixel shader 3.0.</summary>
        PS_3_0 = 1,
        /// <summary>Vertex shader 3.0.</summary>
        VS_3_0 = 2,
    }

    /// <summary>What happens to a render target's contents.</summary>
    public enum RenderTargetUsage
    {
        /// <summary>As the platform does.</summary>
        PlatformContents = 1,
    }
}
