using Microsoft.Xna.Framework;
using Jitter.LinearMath;

namespace Haiku.Engine
{
    /// <summary>
    /// Converts vectors and rotations between XNA and Jitter. Both use row vectors, so a Jitter
    /// rotation is the upper 3x3 of the XNA matrix, entry for entry.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// An XNA vector as a Jitter vector.
        /// </summary>
        public static JVector ToJitterVector(Vector3 vector)
        {
            return new JVector(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// A Jitter vector as an XNA vector.
        /// </summary>
        public static Vector3 ToXNAVector(JVector vector)
        {
            return new Vector3(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// The rotation part (upper 3x3) of an XNA matrix; translation is dropped.
        /// </summary>
        public static JMatrix ToJitterMatrix(Matrix matrix)
        {
            JMatrix result = JMatrix.Identity;
            result.M11 = matrix.M11;
            result.M12 = matrix.M12;
            result.M13 = matrix.M13;
            result.M21 = matrix.M21;
            result.M22 = matrix.M22;
            result.M23 = matrix.M23;
            result.M31 = matrix.M31;
            result.M32 = matrix.M32;
            result.M33 = matrix.M33;
            return result;
        }

        /// <summary>
        /// A Jitter rotation as an XNA matrix with zero translation (M44 = 1), so callers can set
        /// its Translation afterwards.
        /// </summary>
        public static Matrix ToXNAMatrix(JMatrix matrix)
        {
            Matrix result = Matrix.Identity;
            result.M11 = matrix.M11;
            result.M12 = matrix.M12;
            result.M13 = matrix.M13;
            result.M21 = matrix.M21;
            result.M22 = matrix.M22;
            result.M23 = matrix.M23;
            result.M31 = matrix.M31;
            result.M32 = matrix.M32;
            result.M33 = matrix.M33;
            return result;
        }
    }
}
