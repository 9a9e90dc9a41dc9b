/*
 * Exposes a pop-up's canvas object and fires named triggers on its animator. Each string must
 * match a trigger defined in that animator's controller.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class PopUp3DViewBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject canvas;
        [SerializeField] private Animator animator;

        public void SetAnimation(string animation)
        {
            animator.SetTrigger(animation);
        }

        public GameObject CanvasObject
        {
            get { return canvas; }
        }
    }
}
