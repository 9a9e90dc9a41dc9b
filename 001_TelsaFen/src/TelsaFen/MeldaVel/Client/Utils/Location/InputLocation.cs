/*
 * Passes straight through to Unity's Input.location: the service status, its last reading, whether
 * the user has enabled location, and Start and Stop of the service, with no state kept here.
 */
using UnityEngine;

namespace TelsaFen.Meldavel.Client.Utils.Location
{
    /// <summary>
    /// The device location service, as LocationWrapper reads it.
    /// </summary>
    public static class InputLocation
    {
        public static LocationServiceStatus Status => Input.location.status;
        public static LocationInfo LastData => Input.location.lastData;

        public static bool IsEnabledByUser => Input.location.isEnabledByUser;

        public static void Start()
        {
            Input.location.Start();
        }

        public static void Stop()
        {
            Input.location.Stop();
        }
    }
}
