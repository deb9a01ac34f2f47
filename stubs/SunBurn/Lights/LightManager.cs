// Stand-in for the SunBurn light manager behind SceneInterface.LightManager: keeps what is submitted.
using System.Collections.Generic;

namespace SynapseGaming.LightingSystem.Lights
{
    /// <summary>
    /// Keeps the light rigs submitted to the scene.
    /// </summary>
    public class LightManager
    {
        private List<LightRig> lightRigs = new List<LightRig>();

        internal LightManager()
        {
        }

        /// <summary>Adds a light rig.</summary>
        public void Submit(LightRig lightRig)
        {
            this.lightRigs.Add(lightRig);
        }

        /// <summary>Removes a light rig.</summary>
        public void Remove(LightRig lightRig)
        {
            this.lightRigs.Remove(lightRig);
        }

        /// <summary>Removes everything.</summary>
        internal void Clear()
        {
            this.lightRigs.Clear();
        }
    }
}
