/*
 * Wraps Unity's location service and compass in a single shared object. Initialize must supply
 * Settings before StartUpdates, because the poll timer is built from Settings.Interval.
 * StartUpdates starts the service and subscribes a timer. Each tick calls Poll, which raises
 * OnLocationUpdate only while the service is Running. StopUpdates disposes that timer and stops
 * the service. The permission and status queries only report Input.location.isEnabledByUser
 * through their events.
 */
using System;
using UniRx;
using UnityEngine;

namespace TelsaFen.Discovery
{
    /// <summary>
    /// Shared location source over the device's location service: after StartUpdates it reports
    /// the last fix every Settings interval while the service is running.
    /// </summary>
    public class Discovery
    {
        /// <summary>
        /// The instance is created eagerly and shared by every caller through Instance.
        /// </summary>
        private static readonly Discovery instance = new Discovery();

        /// <summary>
        /// Stays null until Initialize is called, and IsInitialized tests exactly that.
        /// </summary>
        private Settings settings;
        /// <summary>
        /// The timer subscription; non-null means started. It stays null when the service reports
        /// Failed.
        /// </summary>
        private IDisposable updates;

        public static Discovery Instance
        {
            get { return instance; }
        }

        public event Action<Location> OnLocationUpdate;
        public event Action<string> OnLocationError;
        public event Action<bool> OnLocationStatusUpdate;
        public event Action<bool> OnLocationPermissionsUpdate;

        public bool IsInitialized()
        {
            return null != settings;
        }

        public void Initialize(Settings settings)
        {
            this.settings = settings;
        }

        public bool IsStarted()
        {
            return null != updates;
        }

        public void StartUpdates()
        {
            Input.location.Start();
            // The status is read right after Start. On Failed the error event fires and no timer
            // is created, so IsStarted stays false.
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                OnLocationError?.Invoke("Location service failed");
                return;
            }

            // The interval is in milliseconds. For example, Interval 1000 gives one Poll per
            // second on UniRx's default timer scheduler.
            updates = Observable.Interval(TimeSpan.FromMilliseconds(settings.Interval)).Subscribe(_ => Poll());
        }

        public void StopUpdates()
        {
            // Clearing the field lets IsStarted report false and lets StartUpdates subscribe
            // again. The service is stopped even if no timer was ever made.
            if (null != updates)
            {
                updates.Dispose();
                updates = null;
            }
            Input.location.Stop();
        }

        public bool HasLocationPermissions()
        {
            return Input.location.isEnabledByUser;
        }

        public void RequestLocationPermissions()
        {
            // No prompt is shown. The event just carries the current user setting, the same value
            // HasLocationPermissions returns.
            OnLocationPermissionsUpdate?.Invoke(Input.location.isEnabledByUser);
        }

        public void QueryLocationServicesEnabled()
        {
            OnLocationStatusUpdate?.Invoke(Input.location.isEnabledByUser);
        }

        private void Poll()
        {
            // Ticks that arrive while the service is not yet Running, for example while it is
            // initializing, emit nothing. The same lastData can be emitted on several ticks.
            if (Input.location.status == LocationServiceStatus.Running)
            {
                var data = Input.location.lastData;
                // The bearing comes from the compass true heading and the accuracy is
                // horizontalAccuracy. Location keeps only Lat and Lng of these.
                OnLocationUpdate?.Invoke(new Location(data.latitude, data.longitude, data.altitude,
                    Input.compass.trueHeading, data.horizontalAccuracy));
            }
        }
    }
}
