// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.RenderTargetHelper: an off-screen target whose texture is blank.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// Renders the scene into an off-screen target (nothing is drawn; the texture stays blank).
    /// </summary>
    public class RenderTargetHelper
    {
        /// <summary>What the target holds.</summary>
        public enum TargetType
        {
            /// <summary>Colour.</summary>
            Color,
        }

        private LightingSystemPreferences preferences = new LightingSystemPreferences();
        private SceneState sceneState = new SceneState();
        private Texture2D texture;

        /// <summary>Makes a target of the given size.</summary>
        public RenderTargetHelper(GraphicsDeviceManager graphics, TargetType targetType, int width, int height,
            int mipLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality,
            RenderTargetUsage usage)
        {
            this.texture = new Texture2D(graphics.GraphicsDevice, width, height);
        }

        /// <summary>Gets the preferences the target renders with.</summary>
        public LightingSystemPreferences Preferences
        {
            get { return this.preferences; }
        }

        /// <summary>Gets the target's own scene state.</summary>
        public SceneState SceneState
        {
            get { return this.sceneState; }
        }

        /// <summary>Sets the preferences the target renders with.</summary>
        public void ApplyPreferences(LightingSystemPreferences preferences)
        {
            this.preferences = preferences;
        }

        /// <summary>Starts rendering into the target (does nothing).</summary>
        public void BeginFrameRendering(SceneState sceneState)
        {
        }

        /// <summary>Starts rendering the reflection in a plane into the target (does nothing).</summary>
        public void BeginFrameRendering(SceneState sceneState, Plane reflectionPlane)
        {
        }

        /// <summary>Ends rendering into the target (does nothing).</summary>
        public void EndFrameRendering()
        {
        }

        /// <summary>Gets the target's texture (blank, of the target's size).</summary>
        public Texture2D GetTexture()
        {
            return this.texture;
        }

        /// <summary>Releases the target (nothing to release).</summary>
        public void Unload()
        {
        }
    }
}
