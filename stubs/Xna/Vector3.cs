// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Vector3: real maths, no rendering.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    /// <summary>A three-component vector with public fields (right-handed, Forward is -Z).</summary>
    public struct Vector3
    {
        /// <summary>The X component.</summary>
        public float X;

        /// <summary>The Y component.</summary>
        public float Y;

        /// <summary>The Z component.</summary>
        public float Z;

        /// <summary>Creates a vector from three components.</summary>
        public Vector3(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>Creates a vector with all components set to one value.</summary>
        public Vector3(float value)
        {
            this.X = value;
            this.Y = value;
            this.Z = value;
        }

        /// <summary>(0, 0, 0).</summary>
        public static Vector3 Zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        /// <summary>(1, 1, 1).</summary>
        public static Vector3 One
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        /// <summary>(0, 1, 0).</summary>
        public static Vector3 UnitY
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        /// <summary>(0, 0, 1).</summary>
        public static Vector3 UnitZ
        {
            get { return new Vector3(0f, 0f, 1f); }
        }

        /// <summary>(0, 1, 0).</summary>
        public static Vector3 Up
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        /// <summary>(0, -1, 0).</summary>
        public static Vector3 Down
        {
            get { return new Vector3(0f, -1f, 0f); }
        }

        /// <summary>(1, 0, 0).</summary>
        public static Vector3 Right
        {
            get { return new Vector3(1f, 0f, 0f); }
        }

        /// <summary>(0, 0, -1).</summary>
        public static Vector3 Forward
        {
            get { return new Vector3(0f, 0f, -1f); }
        }

        /// <summary>(0, 0, 1).</summary>
        public static Vector3 Backward
        {
            get { return new Vector3(0f, 0f, 1f); }
        }

        /// <summary>The length of the vector.</summary>
        public float Length()
        {
            return (float)Math.Sqrt(this.LengthSquared());
        }

        /// <summary>The squared length of the vector.</summary>
        public float LengthSquared()
        {
            return this.X * this.X + this.Y * this.Y + this.Z * this.Z;
        }

        /// <summary>Scales this vector to unit length.</summary>
        public void Normalize()
        {
            float length = this.Length();
            this.X /= length;
            this.Y /= length;
            this.Z /= length;
        }

        /// <summary>Returns the vector scaled to unit length.</summary>
        public static Vector3 Normalize(Vector3 v)
        {
            v.Normalize();
            return v;
        }

        /// <summary>The dot product of two vectors.</summary>
        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        /// <summary>The cross product of two vectors.</summary>
        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        /// <summary>The distance between two points.</summary>
        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).Length();
        }

        /// <summary>Linear interpolation from a to b by amount.</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount)
        {
            return a + (b - a) * amount;
        }

        /// <summary>Transforms a position by a matrix (row vector times matrix, w = 1).</summary>
        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            Vector3 result;
            Transform(ref position, ref matrix, out result);
            return result;
        }

        /// <summary>Transforms a position by a matrix (row vector times matrix, w = 1).</summary>
        public static void Transform(ref Vector3 position, ref Matrix matrix, out Vector3 result)
        {
            float x = position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31 + matrix.M41;
            float y = position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32 + matrix.M42;
            float z = position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33 + matrix.M43;
            result = new Vector3(x, y, z);
        }

        /// <summary>Rotates a vector by a quaternion.</summary>
        public static Vector3 Transform(Vector3 value, Quaternion rotation)
        {
            return FromNumerics(System.Numerics.Vector3.Transform(value.ToNumerics(), rotation.ToNumerics()));
        }

        /// <summary>Transforms a direction by a matrix, ignoring its translation.</summary>
        public static Vector3 TransformNormal(Vector3 normal, Matrix matrix)
        {
            float x = normal.X * matrix.M11 + normal.Y * matrix.M21 + normal.Z * matrix.M31;
            float y = normal.X * matrix.M12 + normal.Y * matrix.M22 + normal.Z * matrix.M32;
            float z = normal.X * matrix.M13 + normal.Y * matrix.M23 + normal.Z * matrix.M33;
            return new Vector3(x, y, z);
        }

        /// <summary>Component-wise sum.</summary>
        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        /// <summary>Component-wise difference.</summary>
        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        /// <summary>Negation.</summary>
        public static Vector3 operator -(Vector3 v)
        {
            return new Vector3(-v.X, -v.Y, -v.Z);
        }

        /// <summary>Component-wise product.</summary>
        public static Vector3 operator *(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        }

        /// <summary>Scales a vector.</summary>
        public static Vector3 operator *(Vector3 v, float s)
        {
            return new Vector3(v.X * s, v.Y * s, v.Z * s);
        }

        /// <summary>Scales a vector.</summary>
        public static Vector3 operator *(float s, Vector3 v)
        {
            return new Vector3(v.X * s, v.Y * s, v.Z * s);
        }

        /// <summary>Divides a vector by a scalar.</summary>
        public static Vector3 operator /(Vector3 v, float s)
        {
            return new Vector3(v.X / s, v.Y / s, v.Z / s);
        }

        /// <summary>True if all components are equal.</summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        /// <summary>True if any component differs.</summary>
        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        /// <summary>True if obj is an equal Vector3.</summary>
        public override bool Equals(object obj)
        {
            return obj is Vector3 && this == (Vector3)obj;
        }

        /// <summary>A hash of the components.</summary>
        public override int GetHashCode()
        {
            return this.X.GetHashCode() ^ (this.Y.GetHashCode() * 397) ^ (this.Z.GetHashCode() * 7919);
        }

        /// <summary>Returns "{X:.. Y:.. Z:..}".</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Z:{2}}}", this.X, this.Y, this.Z);
        }

        /// <summary>Converts to the System.Numerics vector.</summary>
        internal System.Numerics.Vector3 ToNumerics()
        {
            return new System.Numerics.Vector3(this.X, this.Y, this.Z);
        }

        /// <summary>Converts from the System.Numerics vector.</summary>
        internal static Vector3 FromNumerics(System.Numerics.Vector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }
    }
}
