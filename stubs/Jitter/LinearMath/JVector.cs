// Stand-in for Jitter 1 Jitter.LinearMath.JVector: a plain 3D vector (XNA axis convention).
namespace Jitter.LinearMath
{
    /// <summary>A three-component vector with public fields.</summary>
    public struct JVector
    {
        /// <summary>The X component.</summary>
        public float X;

        /// <summary>The Y component.</summary>
        public float Y;

        /// <summary>The Z component.</summary>
        public float Z;

        /// <summary>(0, 0, 0).</summary>
        public static readonly JVector Zero = new JVector(0f, 0f, 0f);

        /// <summary>(0, 1, 0).</summary>
        public static readonly JVector Up = new JVector(0f, 1f, 0f);

        /// <summary>(0, -1, 0).</summary>
        public static readonly JVector Down = new JVector(0f, -1f, 0f);

        /// <summary>(0, 0, 1).</summary>
        public static readonly JVector Backward = new JVector(0f, 0f, 1f);

        /// <summary>Creates a vector from three components.</summary>
        public JVector(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>The squared length.</summary>
        public float LengthSquared()
        {
            return this.X * this.X + this.Y * this.Y + this.Z * this.Z;
        }

        /// <summary>The cross product of two vectors.</summary>
        public static JVector Cross(JVector vector1, JVector vector2)
        {
            return new JVector(
                vector1.Y * vector2.Z - vector1.Z * vector2.Y,
                vector1.Z * vector2.X - vector1.X * vector2.Z,
                vector1.X * vector2.Y - vector1.Y * vector2.X);
        }

        /// <summary>The sum of two vectors.</summary>
        public static JVector operator +(JVector value1, JVector value2)
        {
            return new JVector(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        }

        /// <summary>The vector scaled by a factor.</summary>
        public static JVector operator *(JVector value, float scale)
        {
            return new JVector(value.X * scale, value.Y * scale, value.Z * scale);
        }
    }
}
