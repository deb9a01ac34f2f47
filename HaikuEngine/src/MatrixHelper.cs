/*
 * Two static rotation helpers. ToYawPitchRoll recovers three Euler angles from a matrix's axes,
 * and VectorSlerp turns one direction toward another by a fraction of the angle between them.
 */
using System;
using Microsoft.Xna.Framework;

namespace Haiku.Engine
{
    public class MatrixHelper
    {
        public static void ToYawPitchRoll(Matrix src, out float yaw, out float pitch, out float roll)
        {
            Vector3 zaxis;
            Vector3 xaxis;
            Vector3 yaxis = Vector3.Zero; 

            zaxis = -src.Forward;
            xaxis = -src.Left;
            yaxis = src.Up;
            
            // This is the length of the backward axis projected onto the XZ plane. Near zero, the
            // axis points almost straight up or down, so yaw and roll can't be told apart.
            float length = (float)Math.Sqrt(zaxis.Z * zaxis.Z + zaxis.X * zaxis.X);

            if (length > 0.001f)
            {
                yaw = (float)Math.Atan2(zaxis.X, zaxis.Z);
                pitch = (float)Math.Atan2(-zaxis.Y, length);
                roll = (float)Math.Atan2(xaxis.Y, yaxis.Y);

            }
            else
            {
                // In that case yaw is read from the side axis instead and all of the remaining
                // turn is given to yaw, leaving roll at zero.
                yaw = (float)Math.Atan2(-xaxis.Z, xaxis.X);
                pitch = (float)Math.Atan2(-zaxis.Y, length);
                roll = 0.0f;
            }
        }

        public static Vector3 VectorSlerp(Vector3 v0, Vector3 v1, float t)
        {
            float dot = Vector3.Dot(v0, v1);

            // Nearly parallel inputs fall back to a normalized linear blend, where acos would lose
            // precision. Otherwise unit inputs are assumed: with X and Y at t 0.5, the angle is
            // pi/2 and the result is cos and sin of pi/4, about (0.707, 0.707, 0).
            if (dot > 0.9995f)
            {
                Vector3 v = v0 + ((v1 - v0) * t);
                v.Normalize();

                return v;
            }

            dot = MathHelper.Clamp(dot, -1.0f, 1.0f);
            float angle = (float)Math.Acos(dot);
            float angleNorm = angle * t;
            Vector3 vec = (v1 - (v0 * dot));
            // Opposite vectors leave no perpendicular part, so any axis at right angles to v0 is
            // taken.
            if (vec.LengthSquared() < 1e-6f)
            {
                vec = Vector3.Cross(v0, Math.Abs(v0.X) < 0.9f ? Vector3.Right : Vector3.Up);
            }

            vec.Normalize();

            return ((v0 * (float)Math.Cos(angleNorm)) + (vec * (float)Math.Sin(angleNorm)));
        }
    }
}
