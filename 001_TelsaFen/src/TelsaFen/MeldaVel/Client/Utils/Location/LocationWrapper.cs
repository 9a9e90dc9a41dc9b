/*
 * A static facade passing location status, latest reading, user permission, and start/stop calls
 * through to InputLocation.
 */
using UniRx;
using UnityEngine;

namespace TelsaFen.Meldavel.Client.Utils.Location
{
    public static class LocationWrapper
    {
        public static LocationServiceStatus Status => InputLocation.Status;
        public static LocationInfo LastData => InputLocation.LastData;

        public static bool IsEnabledByUser => InputLocation.IsEnabledByUser;

        public static void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            InputLocation.Start();
        }
        
        public static void Stop()
        {
            InputLocation.Stop();
        }
    }
}
