/*
 * Unity component for a character shown in a catalog. It fires a tap animation trigger and
 * restarts an optional tap effect object. When set up for the catalog it hides configured
 * view-pager items. It also exposes a view-pager position and scale that are set in the inspector.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    public class CharacterCatalogBehaviour : MonoBehaviour
    {
        [SerializeField] private Animator runtimeAnimator;
        [SerializeField] private List<GameObject> viewPagerItemsToHide;
        [SerializeField] private GameObject tapGameObject;
        [SerializeField] private float viewpagerVerticalPosition;
        [SerializeField] private float viewPagerScale = 1.0f;

        private const string TapAnimationKey = "Tap";

        [UsedImplicitly]
        private void Awake()
        {
        }

        /// <summary>
        /// The context menu entry lets the tap be triggered from the inspector while testing.
        /// </summary>
        [ContextMenu("SIMULATE TAP")]
        public void RenderTapAction()
        {
            runtimeAnimator.SetTrigger(TapAnimationKey);
            if (null != tapGameObject)
            {
                // Switching off and then on again restarts the object even if it was already
                // active, so its enable logic and animations run again.
                tapGameObject.SetActive(false);
                tapGameObject.SetActive(true);
            }
        }

        public void InitForCatalog()
        {
            // A null list means there is nothing to hide.
            if (null != viewPagerItemsToHide)
            {
                foreach (var item in viewPagerItemsToHide)
                {
                    item.SetActive(false);
                }
            }
        }

        public float ViewpagerVerticalPosition
        {
            get { return viewpagerVerticalPosition; }
        }

        public float ViewpagerScale
        {
            get { return viewPagerScale; }
        }
    }
}
