// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Quaternion: real maths (System.Numerics underneath).

namespace Microsoft.Xna.Framework
{
    /// <summary>A rotation quaternion with public fields.</summary>
    public struct Quaternion
    {
        /// <summary>The X component.</summary>
        public float X;

        /// <summary>The Y component.</summary>
        public float Y;

        /// <summary>The Z component.</summary>
        public float Z;

        /// <summary>The W component.</summary>
        public float W;

        /// <summary>Creates a quaternion from four components.</summary>
        public Quaternion(float x, float y, float z, float w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }

        /// <summary>The identity rotation (0, 0, 0, 1).</summary>
        public static Quaternion Identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>A rotation about a unit axis (radians).</summary>
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return FromNumerics(System.Numerics.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), angle));
        }

        /// <summary>A rotation of roll (Z), then pitch (X), then yaw (Y).</summary>
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return FromNumerics(System.Numerics.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        /// <summary>Converts to the System.Numerics quaternion.</summary>
        internal System.Numerics.Quaternion ToNumerics()
        {
            return new System.Numerics.Quaternion(this.X, this.Y, this.Z, this.W);
        }

        /// <summary>Converts from the System.Numerics quaternion.</summary>
        internal static Quaternion FromNumerics(System.Numerics.Quaternion q)
        {
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }
    }
}
