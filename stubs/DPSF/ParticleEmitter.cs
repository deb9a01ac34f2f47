// Stand-in for the DPSF emitter: where particles are emitted from, and how many per second.
using Microsoft.Xna.Framework;

namespace DPSF
{
    /// <summary>
    /// A particle system's emitter: position, orientation and emission rate.
    /// </summary>
    public class ParticleEmitter
    {
        private EmitterPositionData positionData = new EmitterPositionData();
        private EmitterOrientationData orientationData = new EmitterOrientationData();

        internal ParticleEmitter()
        {
        }

        /// <summary>Gets the emitter's position.</summary>
        public EmitterPositionData PositionData
        {
            get { return this.positionData; }
        }

        /// <summary>Gets the emitter's orientation.</summary>
        public EmitterOrientationData OrientationData
        {
            get { return this.orientationData; }
        }

        /// <summary>Gets or sets how many particles are emitted per second.</summary>
        public float ParticlesPerSecond { get; set; }
    }

    /// <summary>
    /// The emitter's position.
    /// </summary>
    public class EmitterPositionData
    {
        internal EmitterPositionData()
        {
        }

        /// <summary>Gets or sets the position.</summary>
        public Vector3 Position { get; set; }
    }

    /// <summary>
    /// The emitter's orientation.
    /// </summary>
    public class EmitterOrientationData
    {
        private Quaternion orientation = Quaternion.Identity;

        internal EmitterOrientationData()
        {
        }

        /// <summary>Gets or sets the orientation.</summary>
        public Quaternion Orientation
        {
            get { return this.orientation; }
            set { this.orientation = value; }
        }
    }
}
