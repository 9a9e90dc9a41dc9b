/*
 * Places a flip box under a given parent with its local transform reset, and switches its effects
 * between two sets. Render(true) turns the AR effects on and the reward effects off, while
 * Render(false) does the reverse. The animator is exposed for callers, and Destroy removes the
 * whole object.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Purchases.Views
{
    public class FlipBoxViewBehaviour : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private GameObject[] arEffects;
        [SerializeField] private GameObject[] rewardEffects;

        public Animator Animator => animator;

        public void SetTransform(Transform t)
        {
            // Reparenting first and then resetting scale, rotation and position puts the box
            // exactly on the parent's origin, whatever its earlier placement.
            transform.SetParent(t);
            transform.localScale = Vector3.one;
            transform.localEulerAngles = Vector3.zero;
            transform.localPosition = Vector3.zero;
        }

        public void Render(bool arMode)
        {
            if (arMode)
            {
                RenderArEffects();
            }
            else
            {
                RenderRewardEffects();
            }
        }

        private void RenderArEffects()
        {
            // The other set is turned off before this one is turned on, so only one effect set
            // stays active.
            EffectsActive(rewardEffects, false);
            EffectsActive(arEffects, true);
        }

        private void RenderRewardEffects()
        {
            EffectsActive(arEffects, false);
            EffectsActive(rewardEffects, true);
        }

        private void EffectsActive(GameObject[] effects, bool isActive)
        {
            foreach (GameObject e in effects)
            {
                e.SetActive(isActive);
            }
        }

        /// <summary>
        /// Destroys the whole GameObject, not just this component; the inner call resolves to
        /// Unity's Object.Destroy.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }
    }
}
