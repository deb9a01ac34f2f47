// Stand-in for XNA 3.1 Microsoft.Xna.Framework.MathHelper: real maths.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>Common float constants and helpers.</summary>
    public static class MathHelper
    {
        /// <summary>Pi.</summary>
        public const float Pi = (float)Math.PI;

        /// <summary>Pi / 2.</summary>
        public const float PiOver2 = (float)(Math.PI / 2.0);

        /// <summary>Pi / 4.</summary>
        public const float PiOver4 = (float)(Math.PI / 4.0);

        /// <summary>2 Pi.</summary>
        public const float TwoPi = (float)(Math.PI * 2.0);

        /// <summary>The value limited to min..max.</summary>
        public static float Clamp(float value, float min, float max)
        {
            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }
            return value;
        }

        /// <summary>Linear interpolation from value1 to value2 by amount.</summary>
        public static float Lerp(float value1, float value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        /// <summary>Degrees to radians.</summary>
        public static float ToRadians(float degrees)
        {
            return (float)(degrees * (Math.PI / 180.0));
        }

        /// <summary>The angle reduced to -Pi..Pi.</summary>
        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, Math.PI * 2.0);
            if (angle <= -Pi)
            {
                angle += TwoPi;
            }
            else if (angle > Pi)
            {
                angle -= TwoPi;
            }
            return angle;
        }
    }
}
