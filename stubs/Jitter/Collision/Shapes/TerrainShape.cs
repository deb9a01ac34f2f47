// Stand-in for Jitter 1 Jitter.Collision.Shapes.TerrainShape: a heightfield made as a static Jitter2 triangle mesh.
using System.Collections.Generic;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;
using J2Vector = Jitter2.LinearMath.JVector;

namespace Jitter.Collision.Shapes
{
    /// <summary>
    /// A heightfield in body space: sample [x, z] sits at (x * scaleX, height, z * scaleZ).
    /// Two upward-facing triangles per cell; for static bodies.
    /// </summary>
    public class TerrainShape : Shape
    {
        private readonly Jitter2.Collision.Shapes.TriangleMesh mesh;

        /// <summary>Creates the terrain from heights indexed [x, z] and the cell sizes.</summary>
        public TerrainShape(float[,] heights, float scaleX, float scaleZ)
        {
            int xLength = heights.GetLength(0);
            int zLength = heights.GetLength(1);
            J2Vector[] vertices = new J2Vector[xLength * zLength];
            for (int x = 0; x < xLength; x++)
            {
                for (int z = 0; z < zLength; z++)
                {
                    vertices[x * zLength + z] = new J2Vector(x * scaleX, heights[x, z], z * scaleZ);
                }
            }

            int cells = System.Math.Max(0, xLength - 1) * System.Math.Max(0, zLength - 1);
            int[] indices = new int[cells * 6];
            int n = 0;
            for (int x = 0; x + 1 < xLength; x++)
            {
                for (int z = 0; z + 1 < zLength; z++)
                {
                    int i00 = x * zLength + z;
                    int i01 = i00 + 1;
                    int i10 = i00 + zLength;
                    int i11 = i10 + 1;
                    // Wound so that each triangle's normal points up (+Y).
                    indices[n++] = i00;
                    indices[n++] = i01;
                    indices[n++] = i10;
                    indices[n++] = i10;
                    indices[n++] = i01;
                    indices[n++] = i11;
                }
            }
            this.mesh = new Jitter2.Collision.Shapes.TriangleMesh(vertices, indices, true);
        }

        internal override bool IsMesh
        {
            get { return true; }
        }

        internal override void CreateShapes(List<J2Shape> shapes)
        {
            foreach (Jitter2.Collision.Shapes.TriangleShape triangle in
                Jitter2.Collision.Shapes.TriangleShape.CreateAllShapes(this.mesh))
            {
                shapes.Add(triangle);
            }
        }
    }
}
