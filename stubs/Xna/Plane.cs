// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Plane: real maths, no rendering.

namespace Microsoft.Xna.Framework
{
    /// <summary>A plane: points p with Dot(Normal, p) + D = 0.</summary>
    public struct Plane
    {
        /// <summary>The plane's normal.</summary>
        public Vector3 Normal;

        /// <summary>The plane's distance term.</summary>
        public float D;

        /// <summary>Creates a plane from a normal and a distance term.</summary>
        public Plane(Vector3 normal, float d)
        {
            this.Normal = normal;
            this.D = d;
        }

        /// <summary>Creates the plane through three points; the normal is Normalize(Cross(b - a, c - a)).</summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            this.Normal = Vector3.Normalize(Vector3.Cross(point2 - point1, point3 - point1));
            this.D = -Vector3.Dot(this.Normal, point1);
        }

        /// <summary>Dot(Normal, point) + D: the signed distance of a point when Normal is unit length.</summary>
        public float DotCoordinate(Vector3 value)
        {
            return Vector3.Dot(this.Normal, value) + this.D;
        }
    }
}
