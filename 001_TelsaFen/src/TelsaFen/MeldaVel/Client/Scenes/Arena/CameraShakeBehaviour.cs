using System.Collections;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    /// <summary>
    /// Shakes the camera it sits on for a moment; a bigger hit shakes harder. A new hit restarts
    /// the shake from the resting position.
    /// </summary>
    public class CameraShakeBehaviour : MonoBehaviour
    {
        private const float Duration = 0.3f;
        private const float StrengthPerDamage = 0.002f;

        private Coroutine shake;
        private Vector3 origin;

        public void RenderShake(int damage)
        {
            if (null != shake)
            {
                StopCoroutine(shake);
                transform.localPosition = origin;
            }

            shake = StartCoroutine(Shake(damage * StrengthPerDamage));
        }

        private IEnumerator Shake(float strength)
        {
            origin = transform.localPosition;
            for (var t = 0f; t < Duration; t += Time.deltaTime)
            {
                transform.localPosition = origin + (Vector3) Random.insideUnitCircle * strength;
                yield return null;
            }

            transform.localPosition = origin;
            shake = null;
        }
    }
}
