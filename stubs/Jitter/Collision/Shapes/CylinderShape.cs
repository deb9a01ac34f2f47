// Stand-in for Jitter 1 Jitter.Collision.Shapes.CylinderShape, made as a Jitter2 CylinderShape.
using System.Collections.Generic;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Collision.Shapes
{
    /// <summary>An upright (Y axis) cylinder centred on the body.</summary>
    public class CylinderShape : Shape
    {
        private readonly float height;
        private readonly float radius;

        /// <summary>Creates a cylinder with the given height and radius.</summary>
        public CylinderShape(float height, float radius)
        {
            this.height = height;
            this.radius = radius;
        }

        internal override void CreateShapes(List<J2Shape> shapes)
        {
            shapes.Add(new Jitter2.Collision.Shapes.CylinderShape(this.height, this.radius));
        }
    }
}
