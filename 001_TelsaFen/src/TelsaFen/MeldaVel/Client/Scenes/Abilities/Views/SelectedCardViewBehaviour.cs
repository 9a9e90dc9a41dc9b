/*
 * Builds and fills a compact card for one ability. NewInstance loads and instantiates the prefab,
 * then ApplyContent writes the cost text, the upgrade marker and three loaded sprites onto the
 * instance's serialized fields. ApplyContent also stores the entity, which CurrentAbility returns
 * later. Clicks flow out through OnClickReceiver and carry the behaviour itself. AnimateSelection
 * turns the card's Animator on or off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Protocol.Abilities;

using Cube = TelsaFen.MeldaVel.Client.Models.Abilities;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities.Views {

    [Obsolete]
    public class SelectedCardViewBehaviour : MonoBehaviour {

        public const string PrefabPath = "Ui/Prefabs/Cards/SelectedCardPrefab";

        [SerializeField] Image backgroundImage;
        [SerializeField] Image iconImage;
        [SerializeField] Text resourceCostText;
        [SerializeField] Image speedImage;
        [SerializeField] GameObject upgradeGameobject;
        [SerializeField] Animator animator;

        private AbilityEntity currentEntity;

        readonly ISubject<SelectedCardViewBehaviour> onClickSubject = new Subject<SelectedCardViewBehaviour>();

        public static GameObject NewInstance(AbilityEntity entity) {
            var prefab = Resources.Load(PrefabPath) as GameObject;
            if (null != prefab) {
                var layout = Instantiate(prefab,
                    Vector3.zero, Quaternion.identity) as GameObject;
                if (null != layout) {
                    ApplyContent(layout, entity);

                    return layout;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing when the GameObject lacks this component. Enabling the Animator runs its
        /// animation and disabling it stops it.
        /// </summary>
        public static void AnimateSelection(GameObject layout, bool isActive) {
            var behaviour = layout.GetComponent<SelectedCardViewBehaviour>();
            if (null != behaviour) {
                behaviour.Animator.enabled = isActive;
            }
        }

        public static void ApplyContent(GameObject layout, AbilityEntity entity) {
            var behaviour = layout.GetComponent<SelectedCardViewBehaviour>();

            // The entity must be non-null, because its spec is read before the component check
            // below.
            var metaType = entity.Spec.Current.LocalMetaType();
            var resourceCost = entity.Spec.Current.ResourceCost;
            var id = entity.Spec.Current.Id;

            if (null != behaviour) {

                behaviour.currentEntity = entity;

                behaviour.resourceCostText.text = resourceCost.ToString();

                // The marker shows once the owned stack reaches the next rank's required stack.
                // For example, StackSize 5 against NextRank.StackSize 5 shows it, 4 hides it, and
                // a null NextRank hides it.
                if (null != entity.NextRank && entity.StackSize >= entity.NextRank.StackSize) {
                    behaviour.upgradeGameobject.SetActive(true);
                } else {
                    behaviour.upgradeGameobject.SetActive(false);
                }

                // The speed icon is always the Slow variant, whatever the entity.
                Cube.LoadSpeedIcon(Cube.Speed.Slow)
                    .Subscribe(s => { behaviour.speedImage.sprite = s; });

                Cube.LoadSmallBackgroundForType(metaType)
                    .Subscribe(s => { behaviour.backgroundImage.sprite = s; });

                Cube.LoadIcon(id)
                    .Subscribe(s => {
                        // The sprite arrives in a callback, so the Image is checked at that
                        // moment. Unity's null comparison is also true for a destroyed Image.
                        if (null != behaviour.iconImage) {
                            behaviour.iconImage.sprite = s;
                        }
                    });

            }
        }

        public void OnInnerButtonClick() {
            // Emits the behaviour rather than the GameObject, so subscribers can read
            // CurrentAbility directly.
            onClickSubject.OnNext(this);
        }

        public IObservable<SelectedCardViewBehaviour> OnClickReceiver {
            get { return onClickSubject; }
        }

        public AbilityEntity CurrentAbility {
            get { return currentEntity; }
        }

        public Animator Animator {
            get { return animator; }
        }
    }
}
