// Stand-in for SunBurn SynapseGaming.LightingSystem.Lights.LightRig: a content asset with no members used.
namespace SynapseGaming.LightingSystem.Lights
{
    /// <summary>
    /// A set of scene lights, loaded through the ContentManager.
    /// </summary>
    public class LightRig
    {
        /// <summary>Makes an empty light rig.</summary>
        public LightRig()
        {
        }
    }
}
