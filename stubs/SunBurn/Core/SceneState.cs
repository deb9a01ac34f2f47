// Stand-in for SunBurn SynapseGaming.LightingSystem.Core.SceneState: frame brackets only, nothing drawn.
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Rendering;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// A frame's camera and environment (nothing is drawn, so nothing is kept).
    /// </summary>
    public class SceneState
    {
        /// <summary>Makes a scene state.</summary>
        public SceneState()
        {
        }

        /// <summary>Starts a 3D frame (does nothing).</summary>
        public void BeginFrameRendering(Matrix view, Matrix projection, GameTime gameTime,
            SceneEnvironment environment, bool renderingToScreen)
        {
        }

        /// <summary>Starts a 2D frame (does nothing).</summary>
        public void BeginFrameRendering(Vector2 viewPosition, float viewWidth, float aspectRatio, GameTime gameTime,
            SceneEnvironment environment, bool renderingToScreen)
        {
        }

        /// <summary>Ends the frame (does nothing).</summary>
        public void EndFrameRendering()
        {
        }
    }
}
