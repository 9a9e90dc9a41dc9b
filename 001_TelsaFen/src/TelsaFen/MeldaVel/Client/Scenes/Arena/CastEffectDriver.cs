using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    /// <summary>
    /// Sits on a cast effect prefab. The effect is placed InstanceDelta away from the damage point
    /// and then keeps that offset to Traget, the caster's cast point, while the caster moves.
    /// </summary>
    public class CastEffectDriver : MonoBehaviour
    {
        public Vector3 InstanceDelta;
        public Transform Traget;

        private Vector3 offset;

        private void Start()
        {
            if (null != Traget)
            {
                offset = transform.position - Traget.position;
            }
        }

        private void LateUpdate()
        {
            if (null != Traget)
            {
                transform.position = Traget.position + offset;
            }
        }
    }
}
