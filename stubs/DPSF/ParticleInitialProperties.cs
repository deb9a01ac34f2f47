// Stand-in for the DPSF initial properties: ranges that InitializeParticleUsingInitialProperties picks from.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// The ranges a new particle's properties are picked from.
    /// </summary>
    public class ParticleInitialProperties
    {
        internal ParticleInitialProperties()
        {
            this.LifetimeMin = 1.0f;
            this.LifetimeMax = 1.0f;
            this.StartColorMin = Color.White;
            this.StartColorMax = Color.White;
            this.EndColorMin = Color.White;
            this.EndColorMax = Color.White;
        }

        /// <summary>Gets or sets the shortest lifetime, in seconds.</summary>
        public float LifetimeMin { get; set; }

        /// <summary>Gets or sets the longest lifetime, in seconds.</summary>
        public float LifetimeMax { get; set; }

        /// <summary>Gets or sets the smallest offset from the emitter.</summary>
        public Vector3 PositionMin { get; set; }

        /// <summary>Gets or sets the largest offset from the emitter.</summary>
        public Vector3 PositionMax { get; set; }

        /// <summary>Gets or sets the smallest velocity.</summary>
        public Vector3 VelocityMin { get; set; }

        /// <summary>Gets or sets the largest velocity.</summary>
        public Vector3 VelocityMax { get; set; }

        /// <summary>Gets or sets the smallest acceleration.</summary>
        public Vector3 AccelerationMin { get; set; }

        /// <summary>Gets or sets the largest acceleration.</summary>
        public Vector3 AccelerationMax { get; set; }

        /// <summary>Gets or sets the smallest start size.</summary>
        public float StartSizeMin { get; set; }

        /// <summary>Gets or sets the largest start size.</summary>
        public float StartSizeMax { get; set; }

        /// <summary>Gets or sets the smallest end size.</summary>
        public float EndSizeMin { get; set; }

        /// <summary>Gets or sets the largest end size.</summary>
        public float EndSizeMax { get; set; }

        /// <summary>Gets or sets the first start colour.</summary>
        public Color StartColorMin { get; set; }

        /// <summary>Gets or sets the second start colour.</summary>
        public Color StartColorMax { get; set; }

        /// <summary>Gets or sets the first end colour.</summary>
        public Color EndColorMin { get; set; }

        /// <summary>Gets or sets the second end colour.</summary>
        public Color EndColorMax { get; set; }

        /// <summary>
        /// Gets or sets whether a colour is a blend of the two (true) or each channel is picked on its own (false).
        /// </summary>
        public bool InterpolateBetweenMinAndMaxColors { get; set; }

        /// <summary>Gets or sets the smallest rotation, in radians.</summary>
        public float RotationMin { get; set; }

        /// <summary>Gets or sets the largest rotation, in radians.</summary>
        public float RotationMax { get; set; }

        /// <summary>Gets or sets the smallest rotational velocity, in radians per second.</summary>
        public float RotationalVelocityMin { get; set; }

        /// <summary>Gets or sets the largest rotational velocity, in radians per second.</summary>
        public float RotationalVelocityMax { get; set; }
    }
}
