// Stand-in for the MagicalFX pack's FX_MoverRandom: keeps the flight time and target it is given; nothing is drawn.
using UnityEngine;

namespace MagicalFX
{
    public class FX_MoverRandom : MonoBehaviour
    {
        public float FlightTime { get; private set; }
        public Transform Target { get; private set; }

        public void Init(float time, Transform target)
        {
            FlightTime = time;
            Target = target;
        }
    }
}
