// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.SceneEnvironment: content data (XmlSerializer form).
namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// A scene's environment settings, loaded through the ContentManager.
    /// </summary>
    public class SceneEnvironment
    {
        /// <summary>Makes an environment with default settings.</summary>
        public SceneEnvironment()
        {
        }

        /// <summary>Gets or sets how far the scene can be seen (the camera's far plane).</summary>
        public float VisibleDistance { get; set; }
    }
}
