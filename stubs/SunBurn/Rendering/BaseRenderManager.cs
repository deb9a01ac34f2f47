// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.BaseRenderManager: renders nothing.
namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// The base of the render managers; Render draws nothing.
    /// </summary>
    public class BaseRenderManager
    {
        internal BaseRenderManager()
        {
        }

        /// <summary>Gets or sets whether the back buffer is cleared before rendering (kept only).</summary>
        public bool ClearBackBufferEnabled { get; set; }

        /// <summary>Renders the submitted scene (draws nothing).</summary>
        public void Render()
        {
        }
    }
}
