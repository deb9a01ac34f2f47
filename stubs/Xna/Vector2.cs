// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Vector2: real maths, no rendering.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>A two-component vector with public fields.</summary>
    public struct Vector2
    {
        /// <summary>The X component.</summary>
        public float X;

        /// <summary>The Y component.</summary>
        public float Y;

        /// <summary>Creates a vector from two components.</summary>
        public Vector2(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>Creates a vector with both components set to one value.</summary>
        public Vector2(float value)
        {
            this.X = value;
            this.Y = value;
        }

        /// <summary>(0, 0).</summary>
        public static Vector2 Zero
        {
            get { return new Vector2(0f, 0f); }
        }

        /// <summary>(0, 1).</summary>
        public static Vector2 UnitY
        {
            get { return new Vector2(0f, 1f); }
        }

        /// <summary>The length of the vector.</summary>
        public float Length()
        {
            return (float)Math.Sqrt(this.X * this.X + this.Y * this.Y);
        }

        /// <summary>The squared length of the vector.</summary>
        public float LengthSquared()
        {
            return this.X * this.X + this.Y * this.Y;
        }

        /// <summary>Scales this vector to unit length.</summary>
        public void Normalize()
        {
            float length = this.Length();
            this.X /= length;
            this.Y /= length;
        }

        /// <summary>The dot product of two vectors.</summary>
        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        /// <summary>Linear interpolation from a to b by amount.</summary>
        public static Vector2 Lerp(Vector2 a, Vector2 b, float amount)
        {
            return new Vector2(a.X + (b.X - a.X) * amount, a.Y + (b.Y - a.Y) * amount);
        }

        /// <summary>Component-wise sum.</summary>
        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        /// <summary>Component-wise difference.</summary>
        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>Scales a vector.</summary>
        public static Vector2 operator *(Vector2 v, float s)
        {
            return new Vector2(v.X * s, v.Y * s);
        }

        /// <summary>Divides a vector by a scalar.</summary>
        public static Vector2 operator /(Vector2 v, float s)
        {
            return new Vector2(v.X / s, v.Y / s);
        }
    }
}
