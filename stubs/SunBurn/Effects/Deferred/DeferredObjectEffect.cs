// Stand-in for SunBurn SynapseGaming.LightingSystem.Effects.Deferred.DeferredObjectEffect: a model material, nothing drawn.
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Effects.Deferred
{
    /// <summary>
    /// SunBurn's deferred material; a model's data names it as a mesh effect, and Clone keeps the type.
    /// </summary>
    public class DeferredObjectEffect : Effect
    {
        /// <summary>Makes the effect (content makes it by reflection).</summary>
        public DeferredObjectEffect()
        {
        }

        /// <summary>Gets or sets whether the effect skins its vertices with a bone palette.</summary>
        public bool Skinned { get; set; }
    }
}
