/*
 * Abstracts the device location service: starting and stopping GPS, its status and user-enabled
 * flag, the last location reading, compass heading and accuracy, and a time value.
 */
using Location = TelsaFen.Discovery.Location;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    interface IGpsWrapper
    {
        void StartGps();
        void StopGps();
        bool GpsIsEnabledByUser { get; }
        UnityEngine.LocationServiceStatus Status { get; }
        Location LastData { get; }
        bool CompassEnabled { get; set; }
        float TrueHeading { get; }
        float HeadingAccuracy { get; }
        double Time { get; }
    }
}
