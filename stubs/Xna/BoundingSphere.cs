// Stand-in for XNA 3.1 Microsoft.Xna.Framework.BoundingSphere: real maths, no rendering.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>A sphere given by Center and Radius.</summary>
    public struct BoundingSphere
    {
        /// <summary>The centre.</summary>
        public Vector3 Center;

        /// <summary>The radius.</summary>
        public float Radius;

        /// <summary>Creates a sphere.</summary>
        public BoundingSphere(Vector3 center, float radius)
        {
            this.Center = center;
            this.Radius = radius;
        }

        /// <summary>The sphere moved by a matrix; the radius grows by the matrix's largest axis scale.</summary>
        public BoundingSphere Transform(Matrix matrix)
        {
            float scaleX = matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12 + matrix.M13 * matrix.M13;
            float scaleY = matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22 + matrix.M23 * matrix.M23;
            float scaleZ = matrix.M31 * matrix.M31 + matrix.M32 * matrix.M32 + matrix.M33 * matrix.M33;
            float largest = Math.Max(scaleX, Math.Max(scaleY, scaleZ));
            return new BoundingSphere(Vector3.Transform(this.Center, matrix), this.Radius * (float)Math.Sqrt(largest));
        }

        /// <summary>The smallest sphere holding both spheres.</summary>
        public static BoundingSphere CreateMerged(BoundingSphere original, BoundingSphere additional)
        {
            Vector3 offset = additional.Center - original.Center;
            float distance = offset.Length();
            if (distance + additional.Radius <= original.Radius)
            {
                return original;
            }
            if (distance + original.Radius <= additional.Radius)
            {
                return additional;
            }
            float radius = (distance + original.Radius + additional.Radius) * 0.5f;
            Vector3 center = original.Center + offset * ((radius - original.Radius) / distance);
            return new BoundingSphere(center, radius);
        }
    }
}
