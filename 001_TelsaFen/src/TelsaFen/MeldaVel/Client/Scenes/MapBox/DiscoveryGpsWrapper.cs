/*
 * Adapts the shared Discovery location instance to IGpsWrapper. StartGps takes one of three paths.
 * If location usage is denied in storage, it reports a default location as running without using
 * the service. If permissions are held, it asks whether location services are enabled. Otherwise
 * it requests permissions first and asks afterwards. When that answer arrives, DoStart subscribes
 * to permission, status and location events and starts updates. StopGps removes those
 * subscriptions and stops updates.
 */
using System;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using TelsaFen.Discovery;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    internal sealed class DiscoveryGpsWrapper : IGpsWrapper
    {
        private readonly Discovery.Discovery discovery;

        public DiscoveryGpsWrapper()
        {
            discovery = Discovery.Discovery.Instance;
            // The shared instance is initialized only once, and later wrappers reuse its settings.
            if (!discovery.IsInitialized())
            {
                discovery.Initialize( LocationSettings.Default() );
            }

            // Starts true and is lowered only by a refused permission or a disabled service.
            GpsIsEnabledByUser = true;
        }

        public event Action<Location> LocationUpdated;

        public void StartGps()
        {
            Status = LocationServiceStatus.Initializing;

            discovery.OnLocationError += OnLocationError;

            // Denied usage reports Running with Location.Default() and the current time, so
            // pollers see a working GPS at the default location.
            if (StorageImpl.Instance.IsDenyLocationUsage)
            {
                LastData = Location.Default();
                Time = RichTime.UnixTimeSeconds();
                Status = LocationServiceStatus.Running;
            }
            else if (discovery.HasLocationPermissions())
            {
                discovery.OnLocationStatusUpdate += AwaitServiceEnabled;
                discovery.QueryLocationServicesEnabled();
            }
            else
            {
                discovery.OnLocationPermissionsUpdate += AwaitPermissionGranted;
                discovery.RequestLocationPermissions();
            }
        }

        private void OnLocationError(string error)
        {
            Debug.LogError(error);
            // Pollers reading Status see Failed after any location error.
            Status = LocationServiceStatus.Failed;

            discovery.StopUpdates();
        }

        private void AwaitPermissionGranted(bool isallowed)
        {
            // Each one-shot handler unsubscribes itself first so its answer is handled once.
            discovery.OnLocationPermissionsUpdate -= AwaitPermissionGranted;

            if (isallowed)
            {
                discovery.OnLocationStatusUpdate += AwaitServiceEnabled;
                discovery.QueryLocationServicesEnabled();
            }
            else
            {
                Debug.LogError("PERMISSIONS NOT GRANTED");
                // On refusal nothing is started and Status stays Initializing.
                GpsIsEnabledByUser = false;
            }
        }

        private void AwaitServiceEnabled(bool isallowed)
        {
            discovery.OnLocationStatusUpdate -= AwaitServiceEnabled;
            GpsIsEnabledByUser = isallowed;
            // Updates already running from an earlier start are stopped first, so DoStart does not
            // attach its handlers twice. DoStart runs even when the service is reported disabled.
            if (discovery.IsStarted())
            {
                StopGps();
            }
            DoStart();
        }

        private void DoStart()
        {
            discovery.OnLocationPermissionsUpdate += PermissionChanged;
            discovery.OnLocationStatusUpdate += StatusChanged;
            discovery.OnLocationUpdate += LocationUpdate;
            discovery.StartUpdates();
        }

        private void LocationUpdate(Location location)
        {
            LastData = location;
            Time = RichTime.UnixTimeSeconds();
            Status = LocationServiceStatus.Running;

            if (LocationUpdated != null)
            {
                LocationUpdated(location);
            }
        }

        private void StatusChanged(bool isenabled)
        {
            if (!isenabled)
            {
                StopGps();
            }
            GpsIsEnabledByUser = isenabled;
        }

        private void PermissionChanged(bool isallowed)
        {
            if (!isallowed)
            {
                StopGps();
            }
            // A grant never raises the flag again; only a later status update can set it back to
            // true.
            GpsIsEnabledByUser = GpsIsEnabledByUser && isallowed;
        }

        public void StopGps()
        {
            discovery.OnLocationPermissionsUpdate -= PermissionChanged;
            discovery.OnLocationStatusUpdate -= StatusChanged;
            discovery.OnLocationUpdate -= LocationUpdate;

            discovery.StopUpdates();
            Status = LocationServiceStatus.Stopped;
        }

        public bool GpsIsEnabledByUser { get; private set; }

        public LocationServiceStatus Status { get; private set; }

        public Location LastData { get; private set; }

        public bool CompassEnabled
        {
            set { Input.compass.enabled = value; }

            get { return Input.compass.enabled; }
        }

        public float TrueHeading
        {
            get { return Input.compass.trueHeading; }
        }

        public float HeadingAccuracy // degrees
        {
            get { return Input.compass.headingAccuracy; }
        }

        public double Time { get; private set; }
    }
}
