// Stand-in for Jitter 1 Jitter.Collision.Shapes.BoxShape, made as a Jitter2 BoxShape.
using System.Collections.Generic;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Collision.Shapes
{
    /// <summary>A box centred on the body.</summary>
    public class BoxShape : Shape
    {
        private readonly float length;
        private readonly float height;
        private readonly float width;

        /// <summary>Creates a box with the given full sizes along X, Y and Z.</summary>
        public BoxShape(float length, float height, float width)
        {
            this.length = length;
            this.height = height;
            this.width = width;
        }

        internal override void CreateShapes(List<J2Shape> shapes)
        {
            shapes.Add(new Jitter2.Collision.Shapes.BoxShape(this.length, this.height, this.width));
        }
    }
}
