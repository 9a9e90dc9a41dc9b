/*
 * Smooths compass headings with an exponential moving average of each angle's sine and cosine
 * rather than of the raw degrees. Averaging on the unit circle keeps readings of 359 and 1 near 0
 * instead of pulling toward 180.
 */
using System;

namespace TelsaFen.MeldaVel.Client.Sources.Util
{
    public class SmoothCompass
    {
        public const float DefaultSmoothingFactor = 0.75f;
        
        private readonly float factor;

        private float lastSin = 0;
        private float lastCos = 0;

        public SmoothCompass(float smoothingFactor = DefaultSmoothingFactor)
        {
            factor = smoothingFactor;
        }

        public float apply(float angleDegrees)
        {
            var angleRadians = angleDegrees * (float) (Math.PI / 180.0);

            // Starting from zero state with factor 0.75 and input 90, lastSin becomes 0.25 and
            // lastCos 0; Atan2 ignores that shrunken length and returns 90.
            lastSin = (float)(factor * lastSin + (1 - factor) * Math.Sin(angleRadians));
            lastCos = (float)(factor * lastCos + (1 - factor) * Math.Cos(angleRadians));

            // The result lies in the range -180 to 180, so 270 in comes back as -90.
            return (float) Math.Atan2(lastSin, lastCos) * (float) (180.0 / Math.PI);
        }
    }
}
