// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Matrix: real maths (System.Numerics underneath), no rendering.

namespace Microsoft.Xna.Framework
{
    /// <summary>A 4x4 row-major matrix for row vectors (v * M), translation in M41..M43.</summary>
    public struct Matrix
    {
        /// <summary>Row 1, column 1.</summary>
        public float M11;
        /// <summary>Row 1, column 2.</summary>
        public float M12;
        /// <summary>Row 1, column 3.</summary>
        public float M13;
        /// <summary>Row 1, column 4.</summary>
        public float M14;
        /// <summary>Row 2, column 1.</summary>
        public float M21;
        /// <summary>Row 2, column 2.</summary>
        public float M22;
        /// <summary>Row 2, column 3.</summary>
        public float M23;
        /// <summary>Row 2, column 4.</summary>
        public float M24;
        /// <summary>Row 3, column 1.</summary>
        public float M31;
        /// <summary>Row 3, column 2.</summary>
        public float M32;
        /// <summary>Row 3, column 3.</summary>
        public float M33;
        /// <summary>Row 3, column 4.</summary>
        public float M34;
        /// <summary>Row 4, column 1.</summary>
        public float M41;
        /// <summary>Row 4, column 2.</summary>
        public float M42;
        /// <summary>Row 4, column 3.</summary>
        public float M43;
        /// <summary>Row 4, column 4.</summary>
        public float M44;

        /// <summary>Creates a matrix from its sixteen elements, row by row.</summary>
        public Matrix(float m11, float m12, float m13, float m14,
                      float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34,
                      float m41, float m42, float m43, float m44)
        {
            this.M11 = m11; this.M12 = m12; this.M13 = m13; this.M14 = m14;
            this.M21 = m21; this.M22 = m22; this.M23 = m23; this.M24 = m24;
            this.M31 = m31; this.M32 = m32; this.M33 = m33; this.M34 = m34;
            this.M41 = m41; this.M42 = m42; this.M43 = m43; this.M44 = m44;
        }

        /// <summary>The identity matrix.</summary>
        public static Matrix Identity
        {
            get { return FromNumerics(System.Numerics.Matrix4x4.Identity); }
        }

        /// <summary>The forward direction, -(M31, M32, M33).</summary>
        public Vector3 Forward
        {
            get { return new Vector3(-this.M31, -this.M32, -this.M33); }
            set
            {
                this.M31 = -value.X;
                this.M32 = -value.Y;
                this.M33 = -value.Z;
            }
        }

        /// <summary>The backward direction, (M31, M32, M33).</summary>
        public Vector3 Backward
        {
            get { return new Vector3(this.M31, this.M32, this.M33); }
        }

        /// <summary>The up direction, (M21, M22, M23).</summary>
        public Vector3 Up
        {
            get { return new Vector3(this.M21, this.M22, this.M23); }
            set
            {
                this.M21 = value.X;
                this.M22 = value.Y;
                this.M23 = value.Z;
            }
        }

        /// <summary>The down direction, -(M21, M22, M23).</summary>
        public Vector3 Down
        {
            get { return new Vector3(-this.M21, -this.M22, -this.M23); }
        }

        /// <summary>The right direction, (M11, M12, M13).</summary>
        public Vector3 Right
        {
            get { return new Vector3(this.M11, this.M12, this.M13); }
            set
            {
                this.M11 = value.X;
                this.M12 = value.Y;
                this.M13 = value.Z;
            }
        }

        /// <summary>The left direction, -(M11, M12, M13).</summary>
        public Vector3 Left
        {
            get { return new Vector3(-this.M11, -this.M12, -this.M13); }
        }

        /// <summary>The translation, (M41, M42, M43).</summary>
        public Vector3 Translation
        {
            get { return new Vector3(this.M41, this.M42, this.M43); }
            set
            {
                this.M41 = value.X;
                this.M42 = value.Y;
                this.M43 = value.Z;
            }
        }

        /// <summary>A uniform scale.</summary>
        public static Matrix CreateScale(float scale)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateScale(scale));
        }

        /// <summary>A scale per axis.</summary>
        public static Matrix CreateScale(float x, float y, float z)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateScale(x, y, z));
        }

        /// <summary>A scale per axis.</summary>
        public static Matrix CreateScale(Vector3 scales)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateScale(scales.ToNumerics()));
        }

        /// <summary>A translation.</summary>
        public static Matrix CreateTranslation(Vector3 position)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateTranslation(position.ToNumerics()));
        }

        /// <summary>A rotation about the X axis (radians).</summary>
        public static Matrix CreateRotationX(float radians)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateRotationX(radians));
        }

        /// <summary>A rotation about the Y axis (radians).</summary>
        public static Matrix CreateRotationY(float radians)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateRotationY(radians));
        }

        /// <summary>A rotation about the Z axis (radians).</summary>
        public static Matrix CreateRotationZ(float radians)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateRotationZ(radians));
        }

        /// <summary>A rotation of roll (Z), then pitch (X), then yaw (Y).</summary>
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        /// <summary>A rotation about a unit axis (radians).</summary>
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateFromAxisAngle(axis.ToNumerics(), angle));
        }

        /// <summary>The rotation a quaternion describes.</summary>
        public static Matrix CreateFromQuaternion(Quaternion quaternion)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateFromQuaternion(quaternion.ToNumerics()));
        }

        /// <summary>A world matrix at position facing forward with the given up.</summary>
        public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateWorld(position.ToNumerics(), forward.ToNumerics(), up.ToNumerics()));
        }

        /// <summary>A right-handed view matrix.</summary>
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(), cameraUpVector.ToNumerics()));
        }

        /// <summary>A right-handed perspective projection (depth 0..1).</summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return FromNumerics(System.Numerics.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        /// <summary>The inverse of a matrix (NaN elements if it has none).</summary>
        public static Matrix Invert(Matrix matrix)
        {
            System.Numerics.Matrix4x4 result;
            System.Numerics.Matrix4x4.Invert(matrix.ToNumerics(), out result);
            return FromNumerics(result);
        }

        /// <summary>The product a * b (a applied first).</summary>
        public static Matrix Multiply(Matrix a, Matrix b)
        {
            return a * b;
        }

        /// <summary>Splits the matrix into scale, rotation and translation; false if it cannot.</summary>
        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            System.Numerics.Vector3 s;
            System.Numerics.Quaternion r;
            System.Numerics.Vector3 t;
            bool ok = System.Numerics.Matrix4x4.Decompose(this.ToNumerics(), out s, out r, out t);
            scale = Vector3.FromNumerics(s);
            rotation = Quaternion.FromNumerics(r);
            translation = Vector3.FromNumerics(t);
            return ok;
        }

        /// <summary>The product a * b (a applied first).</summary>
        public static Matrix operator *(Matrix a, Matrix b)
        {
            return FromNumerics(System.Numerics.Matrix4x4.Multiply(a.ToNumerics(), b.ToNumerics()));
        }

        /// <summary>Converts to the System.Numerics matrix.</summary>
        internal System.Numerics.Matrix4x4 ToNumerics()
        {
            return new System.Numerics.Matrix4x4(
                this.M11, this.M12, this.M13, this.M14,
                this.M21, this.M22, this.M23, this.M24,
                this.M31, this.M32, this.M33, this.M34,
                this.M41, this.M42, this.M43, this.M44);
        }

        /// <summary>Converts from the System.Numerics matrix.</summary>
        internal static Matrix FromNumerics(System.Numerics.Matrix4x4 m)
        {
            return new Matrix(
                m.M11, m.M12, m.M13, m.M14,
                m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34,
                m.M41, m.M42, m.M43, m.M44);
        }
    }
}
