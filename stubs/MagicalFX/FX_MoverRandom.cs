// Stand-in for the MagicalFX pack's FX_MoverRandom: nothing is drawn.
using UnityEngine;

namespace MagicalFX
{
    public class FX_MoverRandom : MonoBehaviour
    {
        public void Init(float time, Transform target)
        {
        }
    }
}
