/*
 * Floating-point comparisons within an absolute tolerance, inclusive at its boundary.
 */
using System;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichNumber
    {
        /// <summary>
        /// With the default tolerance, 1.0 and 1.0000005 compare equal, and 1.0 and 1.00001 do not.
        /// </summary>
        public static bool IsEqualsDouble(double x, double y, double p = 0.000001)
        {
            return Math.Abs(x - y) <= p;
        }

        public static bool IsEqualsFloat(float x, float y, float p = 0.000001f)
        {
            return Math.Abs(x - y) <= p;
        }

        public static bool IsZeroDouble(double x)
        {
            // The float literal 0.0f widens exactly to 0.0, so this checks |x| <= 0.000001.
            return IsEqualsDouble(0.0f, x, 0.000001);
        }

        public static bool IsZeroFloat(float x)
        {
            return IsEqualsFloat(0.0f, x, 0.000001f);
        }
    }
}
