// Stand-in for Jitter 1 Jitter.Collision.Shapes.CompoundShape: its parts become Jitter2 TransformedShapes.
using System.Collections.Generic;
using Jitter.LinearMath;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;

namespace Jitter.Collision.Shapes
{
    /// <summary>
    /// Several shapes placed in one body. Unlike stock Jitter 1 the parts are not moved to the
    /// centre of mass: the body's position is the compound's own origin.
    /// </summary>
    public class CompoundShape : Shape
    {
        private readonly TransformedShape[] parts;

        /// <summary>A part of a compound: a shape with its orientation and position in the body.</summary>
        public class TransformedShape
        {
            private readonly Shape shape;
            private readonly JMatrix orientation;
            private readonly JVector position;

            /// <summary>Places a shape with the given orientation and position.</summary>
            public TransformedShape(Shape shape, JMatrix orientation, JVector position)
            {
                this.shape = shape;
                this.orientation = orientation;
                this.position = position;
            }

            internal void CreateShapes(List<J2Shape> shapes)
            {
                List<J2Shape> inner = new List<J2Shape>();
                this.shape.CreateShapes(inner);
                for (int i = 0; i < inner.Count; i++)
                {
                    shapes.Add(new Jitter2.Collision.Shapes.TransformedShape(inner[i],
                        Jitter2Math.ToJitter2(this.position), Jitter2Math.ToJitter2(this.orientation)));
                }
            }
        }

        /// <summary>Creates a compound of the given parts.</summary>
        public CompoundShape(TransformedShape[] shapes)
        {
            this.parts = shapes;
        }

        internal override void CreateShapes(List<J2Shape> shapes)
        {
            for (int i = 0; i < this.parts.Length; i++)
            {
                this.parts[i].CreateShapes(shapes);
            }
        }
    }
}
