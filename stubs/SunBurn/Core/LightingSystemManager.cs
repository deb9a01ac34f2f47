// Stand-in for SunBurn SynapseGaming.LightingSystem.Core.LightingSystemManager: holds nothing.
using System;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// The lighting system's root object (nothing to set up).
    /// </summary>
    public class LightingSystemManager
    {
        /// <summary>Makes the manager for a game's services.</summary>
        public LightingSystemManager(IServiceProvider services)
        {
        }

        /// <summary>Releases the lighting system's resources (there are none).</summary>
        public void Unload()
        {
        }
    }
}
