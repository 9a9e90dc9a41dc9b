/*
 * Moves and animates the tutorial pointer. Render sets the target and animation, and Update keeps
 * the pointer on the target each frame until the target is gone or Hide runs.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Tutorial {
  public class TutorialPointerLayerBehaviour : MonoBehaviour {
    private const string AnimatorStateName = "State";

    /// <summary>
    /// Each value reaches the Animator as its integer order, TAP 0 through SWIPE_CHARACTER 5, so
    /// reordering members changes the state they select.
    /// </summary>
    public enum PointerAnimation {
      TAP,
      SWIPE_RIGHT,
      DRAG_RIGHT,
      SWIPE_LEFT,
      DRAG_LEFT,
      SWIPE_CHARACTER
    }

    [SerializeField]
    private Transform pointerTransform;

    [SerializeField]
    private Animator animator;

    private PointerTargetEntity currentTarget;

    private bool isWorldSpace;

    public void Render(PointerTargetEntity target, PointerAnimation pointerAnimation = PointerAnimation.TAP) {
      int animationId = (int)pointerAnimation;

      // A null target, or one without an object, keeps the previous target; the state is written
      // only when it differs.
      if (null != target && null != target.SenderGameobject) {
        currentTarget = target;

        if (animator.GetInteger(AnimatorStateName) != animationId) {
          animator.SetInteger(AnimatorStateName, animationId);
        }
      }

      pointerTransform.position = currentTarget.PointerPosition;

      // When the pointer was hidden, the state is set on showing it even if the target was
      // rejected.
      if (!pointerTransform.gameObject.activeSelf) {
        pointerTransform.gameObject.SetActive(true);

        if (animator.GetInteger(AnimatorStateName) != animationId) {
          animator.SetInteger(AnimatorStateName, animationId);
        }
      }
    }

    private void Update() {
      if (null != currentTarget && null != currentTarget.SenderGameobject) {
        pointerTransform.position = currentTarget.PointerPosition;
      }
      else {
        Hide();
      }
    }

    public void Hide() {
      currentTarget = null;

      pointerTransform.gameObject.SetActive(false);
    }
  }
}
