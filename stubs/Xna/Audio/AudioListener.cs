// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.AudioListener: keeps its vectors.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Where the sounds are heard from.
    /// </summary>
    public class AudioListener
    {
        private Vector3 position = Vector3.Zero;
        private Vector3 up = Vector3.Up;
        private Vector3 forward = Vector3.Forward;
        private Vector3 velocity = Vector3.Zero;

        /// <summary>Gets or sets the listener's position.</summary>
        public Vector3 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>Gets or sets the listener's up direction.</summary>
        public Vector3 Up
        {
            get { return this.up; }
            set { this.up = value; }
        }

        /// <summary>Gets or sets the listener's forward direction.</summary>
        public Vector3 Forward
        {
            get { return this.forward; }
            set { this.forward = value; }
        }

        /// <summary>Gets or sets the listener's velocity.</summary>
        public Vector3 Velocity
        {
            get { return this.velocity; }
            set { this.velocity = value; }
        }
    }
}
