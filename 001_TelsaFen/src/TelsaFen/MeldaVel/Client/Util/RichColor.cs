/*
 * Returns a new color with the same RGB and the given alpha, half-opaque by default.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichColor
    {
        public static Color WithAlpha(this Color color, float alpha = 0.5f)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
    }
}
