// Stand-in for Jitter 1 Jitter.Collision.Shapes.TriangleMeshShape: a static Jitter2 triangle mesh.
using System.Collections.Generic;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Collision.Shapes
{
    /// <summary>The triangles of an octree, in body space; for static bodies.</summary>
    public class TriangleMeshShape : Shape
    {
        private readonly JOctree octree;

        /// <summary>Creates the shape from an octree.</summary>
        public TriangleMeshShape(JOctree octree)
        {
            this.octree = octree;
        }

        internal override bool IsMesh
        {
            get { return true; }
        }

        internal override void CreateShapes(List<J2Shape> shapes)
        {
            foreach (Jitter2.Collision.Shapes.TriangleShape triangle in
                Jitter2.Collision.Shapes.TriangleShape.CreateAllShapes(this.octree.Mesh))
            {
                shapes.Add(triangle);
            }
        }
    }
}
