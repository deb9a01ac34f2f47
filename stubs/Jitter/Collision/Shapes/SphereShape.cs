// Stand-in for Jitter 1 Jitter.Collision.Shapes.SphereShape, made as a Jitter2 SphereShape.
using System.Collections.Generic;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Collision.Shapes
{
    /// <summary>A sphere centred on the body.</summary>
    public class SphereShape : Shape
    {
        private readonly float radius;

        /// <summary>Creates a sphere with the given radius.</summary>
        public SphereShape(float radius)
        {
            this.radius = radius;
        }

        internal override void CreateShapes(List<J2Shape> shapes)
        {
            shapes.Add(new Jitter2.Collision.Shapes.SphereShape(this.radius));
        }
    }
}
