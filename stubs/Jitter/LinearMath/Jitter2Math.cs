// Stand-in helper: converts the Jitter 1 maths types to and from Jitter2's.
using J2Matrix = Jitter2.LinearMath.JMatrix;
using J2Quaternion = Jitter2.LinearMath.JQuaternion;
using J2Vector = Jitter2.LinearMath.JVector;

namespace Jitter.LinearMath
{
    /// <summary>
    /// Conversions to Jitter2. Jitter2 uses column vectors (its matrix columns are the body axes),
    /// so a Jitter 1 matrix (rows are the body axes) is its transpose.
    /// </summary>
    internal static class Jitter2Math
    {
        /// <summary>A Jitter 1 vector as a Jitter2 vector.</summary>
        internal static J2Vector ToJitter2(JVector v)
        {
            return new J2Vector(v.X, v.Y, v.Z);
        }

        /// <summary>A Jitter2 vector as a Jitter 1 vector.</summary>
        internal static JVector ToJitter1(J2Vector v)
        {
            return new JVector(v.X, v.Y, v.Z);
        }

        /// <summary>A Jitter 1 rotation as a Jitter2 matrix (the transpose).</summary>
        internal static J2Matrix ToJitter2(JMatrix m)
        {
            return new J2Matrix(m.M11, m.M21, m.M31, m.M12, m.M22, m.M32, m.M13, m.M23, m.M33);
        }

        /// <summary>A Jitter2 matrix as a Jitter 1 rotation (the transpose).</summary>
        internal static JMatrix ToJitter1(J2Matrix m)
        {
            return new JMatrix(m.M11, m.M21, m.M31, m.M12, m.M22, m.M32, m.M13, m.M23, m.M33);
        }

        /// <summary>A Jitter 1 rotation as a unit quaternion (identity if the matrix is degenerate).</summary>
        internal static J2Quaternion ToQuaternion(JMatrix m)
        {
            J2Matrix m2 = ToJitter2(m);
            J2Quaternion q = J2Quaternion.CreateFromMatrix(m2);
            float length = q.Length();
            if (!(length > 1e-6f) || float.IsInfinity(length))
            {
                return J2Quaternion.Identity;
            }
            return new J2Quaternion(q.X / length, q.Y / length, q.Z / length, q.W / length);
        }

        /// <summary>A unit quaternion as a Jitter 1 rotation.</summary>
        internal static JMatrix FromQuaternion(J2Quaternion q)
        {
            return ToJitter1(J2Matrix.CreateFromQuaternion(q));
        }
    }
}
