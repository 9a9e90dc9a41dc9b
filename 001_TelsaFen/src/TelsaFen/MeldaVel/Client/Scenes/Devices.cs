using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes
{
    public static class Devices
    {
        /// <summary>
        /// One short vibration of the handheld device.
        /// </summary>
        public static void VibrateCompat()
        {
            Handheld.Vibrate();
        }
    }
}
