// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Audio.AudioEmitter: keeps its vectors.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Where a 3D sound comes from.
    /// </summary>
    public class AudioEmitter
    {
        private Vector3 position = Vector3.Zero;
        private Vector3 velocity = Vector3.Zero;

        /// <summary>Gets or sets the emitter's position.</summary>
        public Vector3 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>Gets or sets the emitter's velocity.</summary>
        public Vector3 Velocity
        {
            get { return this.velocity; }
            set { this.velocity = value; }
        }
    }
}
