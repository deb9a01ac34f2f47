// Stand-in for SunBurn SynapseGaming.LightingSystem.Rendering.SpriteManager and SpriteContainer: 2D sprites, nothing drawn.
using Microsoft.Xna.Framework;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// The scene's 2D sprite manager (nothing drawn).
    /// </summary>
    public class SpriteManager
    {
        /// <summary>Makes a sprite manager.</summary>
        public SpriteManager(GraphicsDeviceManager graphics)
        {
        }
    }

    /// <summary>
    /// A set of 2D sprites submitted to the scene.
    /// </summary>
    public class SpriteContainer
    {
        internal SpriteContainer()
        {
        }
    }
}
