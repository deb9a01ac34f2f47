// Stand-in for DPSF DPSFHelper: colour blending and points on a sphere.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    /// <summary>
    /// Maths helpers for particle systems.
    /// </summary>
    public static class DPSFHelper
    {
        /// <summary>Blends two colours channel by channel; amount is clamped to 0..1.</summary>
        public static Color LerpColor(Color color1, Color color2, float amount)
        {
            float t = MathHelper.Clamp(amount, 0.0f, 1.0f);
            return new Color(
                LerpByte(color1.R, color2.R, t),
                LerpByte(color1.G, color2.G, t),
                LerpByte(color1.B, color2.B, t),
                LerpByte(color1.A, color2.A, t));
        }

        /// <summary>
        /// Returns the point at an azimuth (around the Y axis) and an elevation (above the XZ plane),
        /// both in radians, on a sphere of the given radius about the origin.
        /// </summary>
        public static Vector3 PointOnSphere(float azimuth, float elevation, float radius)
        {
            float flat = radius * (float)Math.Cos(elevation);
            return new Vector3(
                flat * (float)Math.Cos(azimuth),
                radius * (float)Math.Sin(elevation),
                flat * (float)Math.Sin(azimuth));
        }

        private static byte LerpByte(byte value1, byte value2, float amount)
        {
            return (byte)Math.Round(MathHelper.Lerp(value1, value2, amount));
        }
    }
}
