/*
 * Turns sparse position fixes into a continuous position and heading for per-frame display.
 * SetMovementData starts a timed segment from each new fix, extrapolating ahead by an averaged
 * speed. Update, called every frame, blends from where the object was drawn toward that moving
 * target and feeds a rolling heading average. TeleporToPosition ends any segment, so the object
 * holds the given point.
 */
using System.Linq;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{    
    /// <summary>
    /// Used to calculate smooth movement transition from one place to another.
    /// Often it is a target player's position.
    /// Prevent object's blinking on high distance transition.
    /// </summary>
    internal class SmoothMovementCalculator
    {
        /// <summary>
        /// Actual time to complete movement. Value extrapolated to calculate heading speed.
        /// </summary>
        private float segmentEndTime, segmentStartTime;

        // Position updated at some third-party event and updated by fixed time
        public Vector3 Position { get; private set; }

        private Vector3 lastCorrectPosition, estimatedPosition, correctPosition, lastActualPosition;

        private readonly int smoothSteps;
        private readonly int smoothHeadingSteps;

        private readonly float[] speedValues;
        private int currentSpeedIndex;
        private Vector3 averageSpeed;

        // Heading updated at some third-party event and calculated by fixed time

        private readonly Vector2[] headingDeltaVectors;
        private int currentHeadingindex;

        public float AvgSpeed => averageSpeed.magnitude;

        /// <summary>
        /// smoothSteps sizes the speed ring buffer and must be at least 1, since it is used as a
        /// modulus; the heading buffer is fixed at 20 entries.
        /// </summary>
        public SmoothMovementCalculator(int smoothSteps)
        {
            this.smoothSteps = smoothSteps;
            smoothHeadingSteps = 20;

            speedValues = new float[this.smoothSteps];
            headingDeltaVectors = new Vector2[smoothHeadingSteps];
        }

        public float SmoothedHeading { get; private set; }

        public void SetMovementData(MovementData data, Vector3 currentPosition)
        {
            float dt = (float)(data.NewTime - data.OldTime);

            // invalid movement
            if (dt < Time.deltaTime)
            {
                return;
            }

            float now = Time.time;
            segmentStartTime = now;

            // The segment lasts twice the fix interval, capped at 2 seconds: dt 0.5 gives 1, and
            // dt 1.5 gives 2.
            float allowedTime = Mathf.Clamp(dt * 2, dt, 2);

            segmentEndTime = segmentStartTime + allowedTime;

            UpdateSmoothSpeed(data, dt);

            lastCorrectPosition = data.NewPos;
            estimatedPosition = lastCorrectPosition + averageSpeed * allowedTime;
            lastActualPosition = Position;
        }

        /// <summary>
        /// Keeps a ring of recent speed magnitudes, and the result points along the latest step
        /// with the ring's mean as its length. Empty slots count as zero until the ring fills, so
        /// with 4 slots a first speed of 8 gives length 2. Steps under 0.1 units per second stop
        /// the extrapolation.
        /// </summary>
        private void UpdateSmoothSpeed(MovementData data, float dt)
        {
            Vector3 vSpeed = (data.NewPos - data.OldPos) / dt;
            float eSpeed = vSpeed.magnitude;

            speedValues[currentSpeedIndex] = eSpeed;
            currentSpeedIndex = (currentSpeedIndex + 1) % smoothSteps;

            if (eSpeed < 0.1f)
            {
                averageSpeed = Vector3.zero;
                return;
            }

            averageSpeed = vSpeed * speedValues.Average() / eSpeed;
        }

        public void TeleporToPosition(Vector3 position)
        {
            Position = correctPosition = position;
            segmentEndTime = segmentStartTime = Time.time;
        }

        public void Update(double unixTimeSeconds, float momentalTrueHeading)
        {
            if (segmentEndTime > Time.time)
            {
                // The same percentage drives both blends, so Position reaches correctPosition, and
                // correctPosition reaches estimatedPosition, when the segment ends.
                float percentage = (Time.time - segmentStartTime) / (segmentEndTime - segmentStartTime);

                correctPosition = Vector3.Lerp(lastCorrectPosition, estimatedPosition, percentage);
                Position = Vector3.Lerp(lastActualPosition, correctPosition, percentage);

                var dC = estimatedPosition - lastActualPosition;
                // Atan2(x, z) gives the bearing of the target measured from the +z axis toward +x,
                // in radians.
                float dirInRad = Mathf.Atan2(dC.x, dC.z);

                UpdateSmoothRotation(dirInRad * Mathf.Rad2Deg);
            } 
            else
            {
                Position = correctPosition;
                UpdateSmoothRotation(momentalTrueHeading);
            }
            
        }

        /// <summary>
        /// Averages unit vectors rather than angles, so headings on either side of the wrap mix
        /// correctly: 350 and 10 average to 0, not 180. The result lies between -180 and 180.
        /// </summary>
        private void UpdateSmoothRotation(float newTrueHeading)
        {
            Vector2 delta = new Vector2(Mathf.Cos(newTrueHeading * Mathf.Deg2Rad), Mathf.Sin(newTrueHeading * Mathf.Deg2Rad));

            headingDeltaVectors[currentHeadingindex] = delta;
            currentHeadingindex = (currentHeadingindex + 1) % smoothHeadingSteps;

            Vector2 avgDelta = headingDeltaVectors.Aggregate((accum, item) => accum + item);
            SmoothedHeading = Mathf.Atan2(avgDelta.y, avgDelta.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Exponential smoothing moves each output 15% of the way to its input, so 0 toward 10
        /// becomes 1.5. With no output array, the input is returned as is.
        /// </summary>
        protected float[] lowPass(float[] input, float[] output)
        {
            if (output == null) return input;
            for (int i = 0; i < input.Length; i++)
            {
                output[i] = output[i] + 0.15f * (input[i] - output[i]);
            }

            return output;
        }
    }
}
