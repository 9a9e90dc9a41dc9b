// Stand-in for the Kudan AR SDK (Kudan.AR): no camera; the floor is tracked only once ArbiTrackStart asks for it.
using UnityEngine;

namespace Kudan.AR
{
    public class TrackingMethodMarkerless : MonoBehaviour
    {
    }

    public class KudanTracker : MonoBehaviour
    {
        public TrackingMethodMarkerless CurrentTrackingMethod { get; private set; }

        public bool IsTracking { get; private set; }

        public void ChangeTrackingMethod(TrackingMethodMarkerless method)
        {
            CurrentTrackingMethod = method;
        }

        /// <summary>
        /// The floor under the device: the origin, upright.
        /// </summary>
        public void FloorPlaceGetPose(out Vector3 position, out Quaternion rotation)
        {
            position = Vector3.zero;
            rotation = Quaternion.identity;
        }

        public void ArbiTrackStart(Vector3 position, Quaternion rotation)
        {
            IsTracking = true;
        }

        public void StopTracking()
        {
            IsTracking = false;
        }
    }
}
