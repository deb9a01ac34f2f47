// Stand-in for XNA 3.1 Microsoft.Xna.Framework.BoundingFrustum: real culling against a view * projection matrix.

namespace Microsoft.Xna.Framework
{
    /// <summary>The view volume of a view * projection matrix (clip space -w..w in x and y, 0..w in z).</summary>
    public class BoundingFrustum
    {
        private Matrix matrix;

        /// <summary>The six planes, normals pointing inward: left, right, bottom, top, near, far.</summary>
        private Plane[] planes = new Plane[6];

        /// <summary>Creates the frustum of a view * projection matrix.</summary>
        public BoundingFrustum(Matrix value)
        {
            this.Matrix = value;
        }

        /// <summary>The view * projection matrix; setting it recomputes the planes.</summary>
        public Matrix Matrix
        {
            get { return this.matrix; }
            set
            {
                this.matrix = value;
                Matrix m = value;
                this.planes[0] = MakePlane(m.M14 + m.M11, m.M24 + m.M21, m.M34 + m.M31, m.M44 + m.M41);
                this.planes[1] = MakePlane(m.M14 - m.M11, m.M24 - m.M21, m.M34 - m.M31, m.M44 - m.M41);
                this.planes[2] = MakePlane(m.M14 + m.M12, m.M24 + m.M22, m.M34 + m.M32, m.M44 + m.M42);
                this.planes[3] = MakePlane(m.M14 - m.M12, m.M24 - m.M22, m.M34 - m.M32, m.M44 - m.M42);
                this.planes[4] = MakePlane(m.M13, m.M23, m.M33, m.M43);
                this.planes[5] = MakePlane(m.M14 - m.M13, m.M24 - m.M23, m.M34 - m.M33, m.M44 - m.M43);
            }
        }

        /// <summary>False only if the box lies wholly outside one of the six planes.</summary>
        public bool Intersects(BoundingBox box)
        {
            for (int i = 0; i < this.planes.Length; i++)
            {
                Vector3 n = this.planes[i].Normal;
                // The box corner furthest along the inward normal.
                Vector3 corner = new Vector3(
                    n.X >= 0f ? box.Max.X : box.Min.X,
                    n.Y >= 0f ? box.Max.Y : box.Min.Y,
                    n.Z >= 0f ? box.Max.Z : box.Min.Z);
                if (this.planes[i].DotCoordinate(corner) < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>A plane with a unit normal from unnormalised coefficients.</summary>
        private static Plane MakePlane(float a, float b, float c, float d)
        {
            float length = new Vector3(a, b, c).Length();
            return new Plane(new Vector3(a / length, b / length, c / length), d / length);
        }
    }
}
