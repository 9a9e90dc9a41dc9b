/*
 * Polls an IGpsWrapper on the main thread every interval seconds and turns its state into events
 * and server updates. Each tick compares the wrapper's status with the last one. Entering Running
 * seeds the previous sample and raises GpsEnabled. Leaving Running stops everything and raises
 * GpsDisabled. Failed schedules a full restart after one second. Every change raises
 * StatusChanged. While Running, a sample is accepted only once the wrapper's time has moved more
 * than an interval past the last accepted one; it raises PlayerMoves and sends the position to the
 * server.
 */
using System;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.Discovery;
using Mapbox;
using Mapbox.Scripts.Utilities;
using StorageImpl = TelsaFen.MeldaVel.Client.Settings.StorageImpl;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    internal class GpsController
    {
        private readonly IGpsWrapper gps;
        private readonly float interval;

        private IDisposable gpsPollTimer;
        private LocationServiceStatus prevLocationServiceStatus;

        /// <summary>
        /// The last accepted sample, which Location reads.
        /// </summary>
        private Location prevGpsData;

        private double prevGpsDataTime;
        private float prevHeading;

        public GpsController(IGpsWrapper gps, float interval)
        {
            this.gps = gps;
            this.interval = interval;
        }

        public GeoCoordinate Location { get { return new GeoCoordinate(prevGpsData.Lat, prevGpsData.Lng); } }

        public float Heading
        {
            // With the compass off, the heading saved with the last accepted sample is used.
            get { return gps.CompassEnabled ? gps.TrueHeading : prevHeading; }
        }

        public void Start()
        {
            // An immediate tick reports the current status before the timer's first interval,
            // ahead of StartGps.
            OnTimerTick(0);
            gpsPollTimer = Observable
                .Interval(TimeSpan.FromSeconds(interval))
                .ObserveOnMainThread()
                .Subscribe(OnTimerTick);

            gps.StartGps();
            gps.CompassEnabled = true;
        }

        public void Stop()
        {
            gps.StopGps();
            gpsPollTimer.DisposeSafe();
            gps.CompassEnabled = false;

            // Resetting to Stopped makes the next Start treat any other status as a change.
            prevLocationServiceStatus = LocationServiceStatus.Stopped;
        }

        private void OnTimerTick(long nTick)
        {
            var locationServiceStatus = gps.Status;
            if (prevLocationServiceStatus != locationServiceStatus)
            {
                OnGpsStatusChanged(prevLocationServiceStatus, locationServiceStatus);
            }
            // Updated after handling, which also overwrites the reset that Stop makes inside the
            // handler.
            prevLocationServiceStatus = locationServiceStatus;

            if (locationServiceStatus != LocationServiceStatus.Running)
                return;

            UpdateWorkingGps();
        }

        private void UpdateWorkingGps()
        {
            var data = gps.LastData;

            // prevGpsDataTime starts at 0, so the first Running tick always passes the check
            // below.
            var timePassedFromPrevSample = gps.Time - prevGpsDataTime;

            var heading = gps.TrueHeading;

            // Samples closer together than the interval are skipped. With an interval of 5, a
            // sample 3 s after the last accepted one is ignored.
            if (timePassedFromPrevSample > interval)
            {
                var oldCoordinate = new GeoCoordinate(prevGpsData.Lat, prevGpsData.Lng);
                var newCoordinate = new GeoCoordinate(data.Lat, data.Lng);
                var oldMeters = oldCoordinate.AsUnityPosition();
                var newMeters = newCoordinate.AsUnityPosition();

                FirePlayerMovesEvent(oldMeters, newMeters);

                // Sent as visible, so only the visible request goes out, and only while map
                // visibility is stored as on.
                SendPositionToServer(data.Lat, data.Lng, true);

                prevHeading = heading;
                prevGpsData = data;
                prevGpsDataTime = gps.Time;
            }
        }

        public event Action<MovementData> PlayerMoves;

        private void FirePlayerMovesEvent(Vector3 oldMeters, Vector3 newMeters)
        {
            if (PlayerMoves != null)
            {
                var data = new MovementData(oldMeters, newMeters, prevGpsDataTime, gps.Time);
                PlayerMoves(data);
            }
        }

        private void OnGpsStatusChanged(LocationServiceStatus previous, LocationServiceStatus current)
        {
            if (current == LocationServiceStatus.Running)
            {
                prevGpsData = gps.LastData;
                prevHeading = gps.TrueHeading;
                GpsActivated();
            }

            // Leaving Running stops the wrapper and the poll timer. Unless the new status is
            // Failed, nothing here restarts polling.
            if (previous == LocationServiceStatus.Running)
            {
                Stop();
                GpsDeactivated();
            }

            if (current == LocationServiceStatus.Failed)
            {
                gpsPollTimer.DisposeSafe();
                // After one second Start ticks at once, recreates the timer and calls StartGps on
                // the wrapper again.
                Observable.Timer(new TimeSpan(0, 0, 0, 1)).
                    ObserveOnMainThread().
                    Subscribe( r => { Start(); });
            }

            if (StatusChanged != null)
            {
                StatusChanged(current);
            }
        }

        public event Action<LocationServiceStatus> StatusChanged;
        public event Action GpsEnabled;
        public event Action GpsDisabled;

        private void GpsActivated()
        {
            if (GpsEnabled != null)
                GpsEnabled();
        }

        private void GpsDeactivated()
        {
            if (GpsDisabled != null)
                GpsDisabled();
        }


        public void SetVisibleToOthers(bool becameEnabled)
        {
			// Stored before sending so SendPositionToServer sees the new flag.
			StorageImpl.Instance.VisibleOnMap = becameEnabled;

            var lat = Location.Latitude;
            var lng = Location.Longitude;
            SendPositionToServer(lat, lng, becameEnabled);
        }

        /// <summary>
        /// Up to two requests go out: a visible one while the stored flag is set, and a hidden one
        /// when changedToVisible is false. From SetVisibleToOthers(false) only the hidden request
        /// is sent, and from SetVisibleToOthers(true) only the visible one.
        /// </summary>
        private static void SendPositionToServer(double lat, double lng, bool changedToVisible = true)
        {
            if (StorageImpl.Instance.VisibleOnMap)
            {
                Executor.Execute<PlayerMarkerEntity>(new PutLatLngRequest(lat, lng, true), true).FireAndForget();
            }

            if (!changedToVisible)
            {
                Executor.Execute<PlayerMarkerEntity>(new PutLatLngRequest(lat, lng, false), true).FireAndForget();
            }
        }
    }
}
