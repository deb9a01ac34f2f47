// Stand-in for the SunBurn resource manager behind SceneInterface.ResourceManager: keeps what it is given.
using System.Collections.Generic;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// Keeps the resources whose lifetime the scene interface owns.
    /// </summary>
    public class ResourceManager
    {
        private List<object> resources = new List<object>();

        internal ResourceManager()
        {
        }

        /// <summary>Hands a resource to the scene interface until it unloads.</summary>
        public void AssignOwnership(object resource)
        {
            this.resources.Add(resource);
        }

        /// <summary>Forgets every owned resource.</summary>
        internal void Unload()
        {
            this.resources.Clear();
        }
    }
}
