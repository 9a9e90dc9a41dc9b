/*
 * Holds the four phase durations of a looped animation and fits them to a target duration. The *
 * and / operators scale all four fields by the same factor. AnimationSpeedCalculator rounds the
 * looping middle to a whole number of loops and returns the ratio of that natural length to the
 * wanted time.
 */
using System;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Models {
    [Serializable]
    public struct AnimationTimings {
        public float Begin;
        public float Loop;
        public float Release;
        public float ToIdle;

        public override string ToString() {
            return string.Format("Loop: {0}, Release: {1}, ToIdle: {2}, Begin: {3}", Loop, Release, ToIdle, Begin);
        }

        public static AnimationTimings operator *(AnimationTimings source, float value) {
            return new AnimationTimings() {
                Begin = source.Begin * value,
                Loop = source.Loop * value,
                Release = source.Release * value,
                ToIdle = source.ToIdle * value
            };
        }

        public static AnimationTimings operator /(AnimationTimings source, float value) {
            return new AnimationTimings() {
                Begin = source.Begin / value,
                Loop = source.Loop / value,
                Release = source.Release / value,
                ToIdle = source.ToIdle / value
            };
        }
    }

    public class AnimationSpeedCalculator {

        /// <summary>
        /// Example: Begin 0.2, Loop 0.5, Release 0.3 and desiredTime 1.8 give (1.8−0.5)/0.5 = 2.6,
        /// which rounds to 3 loops. The natural length is then 2.0, and the result is 2.0/1.8 ≈
        /// 1.11. When desiredTime is shorter than Begin+Release the count is negative and is
        /// clamped to 0 loops. ToIdle plays no part in the fit.
        /// </summary>
        public static float Calculate(AnimationTimings timings, float desiredTime) {
            var fullLoopsCount = (desiredTime - timings.Begin - timings.Release)/timings.Loop;
            int loopsCount = Mathf.Max(0, Mathf.RoundToInt(fullLoopsCount));
            var roundedTime = timings.Begin + timings.Loop*loopsCount + timings.Release;
            return roundedTime / desiredTime;
        }
    }
}
