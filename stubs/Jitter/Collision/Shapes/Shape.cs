// Stand-in for Jitter 1 Jitter.Collision.Shapes.Shape: describes a collision shape that Jitter2 builds.
using System.Collections.Generic;
using J2Shape = Jitter2.Collision.Shapes.RigidBodyShape;
using J2SymmetricMatrix = Jitter2.LinearMath.JSymmetricMatrix;
using J2Vector = Jitter2.LinearMath.JVector;

namespace Jitter.Collision.Shapes
{
    /// <summary>
    /// The base of every shape. A shape only describes itself; the Jitter2 shapes are made fresh
    /// each time its body enters a world.
    /// </summary>
    public abstract class Shape
    {
        /// <summary>Adds new Jitter2 shapes for this shape, in body space.</summary>
        internal abstract void CreateShapes(List<J2Shape> shapes);

        /// <summary>True for static triangle geometry (no mass of its own).</summary>
        internal virtual bool IsMesh
        {
            get { return false; }
        }

        /// <summary>The mass at unit density (1 for triangle geometry).</summary>
        internal float ComputeMass()
        {
            if (this.IsMesh)
            {
                return 1f;
            }
            List<J2Shape> shapes = new List<J2Shape>();
            CreateShapes(shapes);
            float total = 0f;
            for (int i = 0; i < shapes.Count; i++)
            {
                J2SymmetricMatrix inertia;
                J2Vector centre;
                float mass;
                shapes[i].CalculateMassInertia(out inertia, out centre, out mass);
                total += mass;
            }
            return total > 0f ? total : 1f;
        }
    }
}
