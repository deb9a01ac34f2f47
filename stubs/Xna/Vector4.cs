// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Vector4: real maths, no rendering.

namespace Microsoft.Xna.Framework
{
    /// <summary>A four-component vector with public fields.</summary>
    public struct Vector4
    {
        /// <summary>The X component.</summary>
        public float X;

        /// <summary>The Y component.</summary>
        public float Y;

        /// <summary>The Z component.</summary>
        public float Z;

        /// <summary>The W component.</summary>
        public float W;

        /// <summary>Creates a vector from four components.</summary>
        public Vector4(float x, float y, float z, float w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }

        /// <summary>Creates a vector from a Vector3 and a W component.</summary>
        public Vector4(Vector3 value, float w)
        {
            this.X = value.X;
            this.Y = value.Y;
            this.Z = value.Z;
            this.W = w;
        }

        /// <summary>Transforms a vector by a matrix (row vector times matrix).</summary>
        public static Vector4 Transform(Vector4 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44);
        }

        /// <summary>Divides a vector by a scalar.</summary>
        public static Vector4 operator /(Vector4 v, float s)
        {
            return new Vector4(v.X / s, v.Y / s, v.Z / s, v.W / s);
        }
    }
}
