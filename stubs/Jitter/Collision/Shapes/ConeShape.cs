// Stand-in for Jitter 1 Jitter.Collision.Shapes.ConeShape, made as a Jitter2 ConeShape.
using System.Collections.Generic;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Collision.Shapes
{
    /// <summary>An upright (Y axis, tip up) cone.</summary>
    public class ConeShape : Shape
    {
        private readonly float height;
        private readonly float radius;

        /// <summary>Creates a cone with the given height and base radius.</summary>
        public ConeShape(float height, float radius)
        {
            this.height = height;
            this.radius = radius;
        }

        internal override void CreateShapes(List<J2Shape> shapes)
        {
            // Jitter2 takes the radius first.
            shapes.Add(new Jitter2.Collision.Shapes.ConeShape(this.radius, this.height));
        }
    }
}
