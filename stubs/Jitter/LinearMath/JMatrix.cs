// Stand-in for Jitter 1 Jitter.LinearMath.JMatrix: a 3x3 rotation, rows are the body axes (as XNA's Matrix).
namespace Jitter.LinearMath
{
    /// <summary>
    /// A 3x3 matrix with public fields. Row vectors: row 1 is the body's right axis, row 2 its up
    /// axis, row 3 its backward axis, the same layout as the upper 3x3 of XNA's Matrix.
    /// </summary>
    public struct JMatrix
    {
        /// <summary>Row 1, column 1.</summary>
        public float M11;
        /// <summary>Row 1, column 2.</summary>
        public float M12;
        /// <summary>Row 1, column 3.</summary>
        public float M13;
        /// <summary>Row 2, column 1.</summary>
        public float M21;
        /// <summary>Row 2, column 2.</summary>
        public float M22;
        /// <summary>Row 2, column 3.</summary>
        public float M23;
        /// <summary>Row 3, column 1.</summary>
        public float M31;
        /// <summary>Row 3, column 2.</summary>
        public float M32;
        /// <summary>Row 3, column 3.</summary>
        public float M33;

        /// <summary>The identity rotation.</summary>
        public static readonly JMatrix Identity = new JMatrix(1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f);

        /// <summary>Creates a matrix from its nine entries, row by row.</summary>
        internal JMatrix(float m11, float m12, float m13, float m21, float m22, float m23,
            float m31, float m32, float m33)
        {
            this.M11 = m11;
            this.M12 = m12;
            this.M13 = m13;
            this.M21 = m21;
            this.M22 = m22;
            this.M23 = m23;
            this.M31 = m31;
            this.M32 = m32;
            this.M33 = m33;
        }
    }
}
