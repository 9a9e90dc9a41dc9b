/*
 * Inspector-driven IGpsWrapper for running without a device. Status, accuracy and coordinates are
 * public fields, and the keyboard moves the simulated position each frame. W, A and S each add two
 * units and D adds one. E and Q turn the heading at 90 degrees per second. The move is rotated by
 * the heading, converted from meters and added to the latitude and longitude. Until StartGps sets
 * started, Status reports Stopped and LastData reports zero coordinates.
 */
using TelsaFen.MeldaVel.Client.Util;
using Mapbox;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    internal sealed class EditorGpsWrapper : MonoBehaviour, IGpsWrapper
    {
        [Header("GPS")]
        public bool gpsIsEnabledByUser;
        public LocationServiceStatus gpsStatus;
        [Header("GPS-LOCATIONINFO")]
        public double Timestamp;
        public float Latitude;
        public float Longitude;
        public float Altitude;
        public float HorizontalAccuracy;
        public float VerticalAccuracy;
        public float Spread;

        public bool started;

        [Header("COMPASS")]
        public bool compassEnabled;
        public float headingAccuracy;
        public float trueHeading;

        private Vector2 move;
        public float SpeedKmh = 6;
        private const float KmhtoMs = 0.2777778f;

        public bool CompassEnabled
        {
            get { return compassEnabled; }
            set { compassEnabled = value; }
        }

        public bool GpsIsEnabledByUser
        {
            get { return gpsIsEnabledByUser; }
        }

        public Discovery.Location LastData
        {
            get
            {
                // The heading is reported even while stopped; only position and accuracy are
                // zeroed.
                return new Discovery.Location(
                    started ? Latitude : 0,
                    started ? Longitude : 0,
                    started ? Altitude : 0,
                    trueHeading,
                    started ? HorizontalAccuracy : 0
                    );
            }
        }

        public LocationServiceStatus Status
        {
            get { return started ? gpsStatus : LocationServiceStatus.Stopped; }
        }

        public float TrueHeading
        {
            get { return trueHeading; }
        }

        public float HeadingAccuracy
        {
            get { return headingAccuracy; }
        }

        public double Time
        {
            // Always the current clock, so every poll sees the sample as new.
            get { return RichTime.UnixTimeSeconds(); }
        }


        public void StartGps()
        {
            started = true;
        }
        public void StopGps()
        {
            started = false;
        }
        

        private void Update()
        {
            var v = Vector2.zero;
            if (Input.GetKey(KeyCode.W)) v += Vector2.up;
            if (Input.GetKey(KeyCode.W)) v += Vector2.up;
            if (Input.GetKey(KeyCode.A)) v += Vector2.left*2;
            if (Input.GetKey(KeyCode.S)) v += Vector2.down*2;
            if (Input.GetKey(KeyCode.D)) v += Vector2.right;

            var rotation = 0f;
            if (Input.GetKey(KeyCode.E)) rotation += 90f*UnityEngine.Time.deltaTime;
            if (Input.GetKey(KeyCode.Q)) rotation -= 90f*UnityEngine.Time.deltaTime;

            trueHeading += rotation;

            // 6 km/h times 0.2777778 is about 1.67 m/s. Scaled by the frame time this gives meters
            // for this frame, and with two units of input it gives 3.33 m/s.
            var moveVector = SpeedKmh*KmhtoMs*v*UnityEngine.Time.deltaTime;
            var radians = -trueHeading*Mathf.Deg2Rad;

            // The variable named sin holds the cosine and cos holds the sine. With them the next
            // line rotates by minus the heading, so at heading 90 a forward move (0,1) becomes
            // east (1,0).
            var sin = Mathf.Cos(radians);
            var cos = Mathf.Sin(radians);

            var rotatedMove = new Vector2(moveVector.x*sin - moveVector.y*cos, moveVector.x*cos + moveVector.y*sin);
            move += rotatedMove;

            // The result is added as an offset, and move is cleared so it only ever carries this
            // frame's displacement.
            var coord = Conversions.MetersToLatLon(move);
            
            Latitude += (float)coord.Latitude;
            Longitude += (float)coord.Longitude;
            move = Vector2.zero;
        }
    }
}
