// Stand-in for Jitter 1 Jitter.Collision.JOctree: holds a triangle list that becomes a Jitter2 TriangleMesh.
using System.Collections.Generic;
using Jitter.LinearMath;
using J2Vector = Jitter2.LinearMath.JVector;

namespace Jitter.Collision
{
    /// <summary>The vertices and triangles of a static mesh.</summary>
    public class JOctree
    {
        private readonly Jitter2.Collision.Shapes.TriangleMesh mesh;

        /// <summary>The three vertex indices of one triangle.</summary>
        public struct TriangleVertexIndices
        {
            /// <summary>The first vertex index.</summary>
            public int I0;
            /// <summary>The second vertex index.</summary>
            public int I1;
            /// <summary>The third vertex index.</summary>
            public int I2;
        }

        /// <summary>Builds the mesh from positions and triangles (degenerate triangles are dropped).</summary>
        public JOctree(List<JVector> positions, List<TriangleVertexIndices> tris)
        {
            J2Vector[] vertices = new J2Vector[positions.Count];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = Jitter2Math.ToJitter2(positions[i]);
            }
            int[] indices = new int[tris.Count * 3];
            for (int i = 0; i < tris.Count; i++)
            {
                indices[i * 3] = tris[i].I0;
                indices[i * 3 + 1] = tris[i].I1;
                indices[i * 3 + 2] = tris[i].I2;
            }
            this.mesh = new Jitter2.Collision.Shapes.TriangleMesh(vertices, indices, true);
        }

        /// <summary>The Jitter2 mesh.</summary>
        internal Jitter2.Collision.Shapes.TriangleMesh Mesh
        {
            get { return this.mesh; }
        }
    }
}
