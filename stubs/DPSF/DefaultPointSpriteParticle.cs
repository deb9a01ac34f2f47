// Stand-in for DPSF DefaultPointSpriteParticle: one simulated particle's state.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// A point-sprite particle: motion, size, rotation and colour, and its age.
    /// </summary>
    public class DefaultPointSpriteParticle
    {
        /// <summary>The position.</summary>
        public Vector3 Position;

        /// <summary>The velocity, per second.</summary>
        public Vector3 Velocity;

        /// <summary>The acceleration, per second squared.</summary>
        public Vector3 Acceleration;

        /// <summary>The current size.</summary>
        public float Size;

        /// <summary>The size at birth.</summary>
        public float StartSize;

        /// <summary>The size at death.</summary>
        public float EndSize;

        /// <summary>The rotation, in radians.</summary>
        public float Rotation;

        /// <summary>The rotational velocity, in radians per second.</summary>
        public float RotationalVelocity;

        /// <summary>The current colour.</summary>
        public Color Color;

        /// <summary>The colour at birth.</summary>
        public Color StartColor;

        /// <summary>The colour at death.</summary>
        public Color EndColor;

        private float lifetime;
        private float elapsedTime;

        /// <summary>Gets or sets how long the particle lives, in seconds.</summary>
        public float Lifetime
        {
            get { return this.lifetime; }
            set { this.lifetime = value; }
        }

        /// <summary>Gets how far through its life the particle is, from 0 (born) to 1 (dead).</summary>
        public float NormalizedElapsedTime
        {
            get
            {
                if (this.lifetime <= 0.0f || this.elapsedTime >= this.lifetime)
                {
                    return 1.0f;
                }
                return this.elapsedTime / this.lifetime;
            }
        }

        /// <summary>Gets or sets the particle's age in seconds.</summary>
        internal float ElapsedTime
        {
            get { return this.elapsedTime; }
            set { this.elapsedTime = value; }
        }
    }
}
