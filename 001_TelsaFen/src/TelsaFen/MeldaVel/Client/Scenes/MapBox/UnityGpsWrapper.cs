/*
 * Implements the GPS interface directly on Unity's location and compass services. Start and stop
 * pass straight through. Each read of LastData builds a new Location from the latest fix, plus the
 * compass heading at the time of the read.
 */
using TelsaFen.Discovery;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox {
    internal sealed class UnityGpsWrapper : IGpsWrapper
    {
        public void StartGps() => Input.location.Start();

        public void StopGps() => Input.location.Stop();

        public bool GpsIsEnabledByUser => Input.location.isEnabledByUser;

        public LocationServiceStatus Status => Input.location.status;

        public Location LastData => new Location(
            Input.location.lastData.latitude,
            Input.location.lastData.longitude,
            Input.location.lastData.altitude,
            Input.compass.trueHeading,
            Input.location.lastData.horizontalAccuracy
        );

        public bool CompassEnabled {
            get => Input.compass.enabled;
            set => Input.compass.enabled = value;
        }

        public float TrueHeading => Input.compass.trueHeading;

        public float HeadingAccuracy => Input.compass.headingAccuracy;

        /// <summary>
        /// The fix's own timestamp, not the frame time, so it stays the same until a new fix
        /// arrives.
        /// </summary>
        public double Time => Input.location.lastData.timestamp;
    }
}
