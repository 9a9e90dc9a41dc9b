/*
 * Turns a horizontal swipe into a rotation about the vertical axis, scaled so that a swipe across
 * the full screen width turns by the configured angle.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Scenes.MapBox
{
    internal class DragShiftCalculator
    {
        /// <summary>
        /// Static, so the angle from the most recently constructed instance applies to every
        /// instance.
        /// </summary>
        private static float angle;

        public DragShiftCalculator(int anglePerFullHorizontalSwipe)
        {
            angle = anglePerFullHorizontalSwipe;
        }

        public Quaternion CalculateSwipeDeltaRotation(Vector3 oldPosition, Vector3 screenPointFrom, Vector3 screenPointTo)
        {
            // The swipe is measured as a fraction of screen width. For example, 540 px on a 1080
            // px screen with 90 degrees gives 45 degrees. Vertical movement and oldPosition play
            // no part.
            var relSwipeX = (screenPointTo.x - screenPointFrom.x) / Screen.width;

            var totalRotatition = relSwipeX * angle;

            return Quaternion.AngleAxis(totalRotatition, Vector3.up);
        }
    }
}
