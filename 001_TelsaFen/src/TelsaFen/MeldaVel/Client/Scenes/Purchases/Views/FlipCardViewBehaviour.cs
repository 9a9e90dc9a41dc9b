/*
 * Fills a flip-card reward view for one of three rewards: the first resource (Gold), the second
 * resource (Gems), or an ability. Each static Apply method looks up the FlipCardViewBehaviour on
 * the given GameObject and does nothing if it is absent. Otherwise it switches on one background
 * layout and hides the other four, sets the title and an "x"+count label, and picks a ribbon
 * sprite through RenderMetaType. It then loads the icon and passes the same reward to the
 * RewardInfoViewBehaviour. Icon and ribbon sprites load asynchronously from Resources, so they
 * appear after the Apply call has returned.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.Purchases.Views
{
    using System;
    using TelsaFen.MeldaVel.Client.Models;
    using TelsaFen.MeldaVel.Client.Models.Entities;
    using TelsaFen.MeldaVel.Client.Util;
    using TelsaFen.MeldaVel.Protocol.Abilities;
    using TelsaFen.MeldaVel.Protocol.Battle;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    public class FlipCardViewBehaviour : MonoBehaviour
    {
        [SerializeField] private Text countText;
        [SerializeField] private Text titleText;
        [SerializeField] private Image iconImage;
        [SerializeField] private Image typeImage;
        [SerializeField] private GameObject r1BgLayout;
        [SerializeField] private GameObject r2BgLayout;
        [SerializeField] private GameObject r3BgLayout;
        [SerializeField] private GameObject resource1BgLayout;
        [SerializeField] private GameObject resource2BgLayout;

        public static void ApplyResource1(GameObject layout, int count, RewardInfoViewBehaviour rewardInfoViewBehaviour)
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;
            
            var behaviour = layout.GetComponent<FlipCardViewBehaviour>();

            if (null != behaviour) {
                // The resource backgrounds are toggled here directly, because RenderRarity only
                // handles abilities.
                GameObjects.Active(behaviour.resource1BgLayout);
                GameObjects.NotActive(
                    behaviour.r1BgLayout,
                    behaviour.r2BgLayout,
                    behaviour.r3BgLayout,
                    behaviour.resource2BgLayout);
                
                behaviour.titleText.text = catalog.GetString("Gold");
                behaviour.countText.text = "x" + count;

                // Passing a null entity is allowed only because isResource1 is true, so
                // RenderMetaType never reads the entity.
                behaviour.RenderMetaType(null, true, false);

                behaviour.LoadIcon(Resource1IconPath);

                // The info panel is updated only when the card component exists, so the card and
                // the panel stay in step.
                rewardInfoViewBehaviour.ApplyResource1(count);
            }
        }

        public static void ApplyResource2(GameObject layout, int count, RewardInfoViewBehaviour rewardInfoViewBehaviour)
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;

            var behaviour = layout.GetComponent<FlipCardViewBehaviour>();

            if (null != behaviour) {
                GameObjects.Active(behaviour.resource2BgLayout);
                GameObjects.NotActive(
                    behaviour.r1BgLayout,
                    behaviour.r2BgLayout,
                    behaviour.r3BgLayout,
                    behaviour.resource1BgLayout);
                
                behaviour.titleText.text = catalog.GetString("Gems");
                behaviour.countText.text = "x" + count;

                // The second flag selects the orange ribbon, and the null entity is again never
                // read.
                behaviour.RenderMetaType(null, false, true);

                behaviour.LoadIcon(Resource2IconPath);

                rewardInfoViewBehaviour.ApplyResource2(count);
            }
        }

        public static void ApplyAbility(
            GameObject layout,
            AbilityEntity ability,
            int count,
            RewardInfoViewBehaviour rewardInfoViewBehaviour)
        {
            var behaviour = layout.GetComponent<FlipCardViewBehaviour>();

            if (null != behaviour) {
                // A null or empty title falls back to "???", and the info panel applies the same
                // fallback.
                var title = string.IsNullOrEmpty(ability.Spec.Meta.Title)
                    ? "???"
                    : ability.Spec.Meta.Title;

                // RenderRarity also hides both resource backgrounds, which clears a card that
                // earlier showed Gold or Gems.
                behaviour.RenderRarity(ability);
                behaviour.titleText.text = title;
                behaviour.countText.text = "x" + count;

                behaviour.RenderMetaType(ability);

                // The icon path is built from the ability's TypeId; for example, TypeId 12 gives
                // "Skills/Icons/12".
                behaviour.LoadIcon(string.Format("Skills/Icons/{0}", ability.TypeId));

                rewardInfoViewBehaviour.ApplyAbility(ability, count);
            }
        }

        private const string Resource1IconPath = "Ui/Scenes/Purchases/Resource1/1";
        private const string Resource2IconPath = "Ui/Scenes/Purchases/Resource2/1";

        /// <summary>
        /// Starts an asynchronous Resources load and assigns iconImage when it completes. A path
        /// that is missing, or an asset that is not a Texture2D, leaves the previous sprite in
        /// place. If the card is applied again before an earlier load finishes, the request that
        /// completes last sets the sprite.
        /// </summary>
        private void LoadIcon(string path)
        {
            var r = Resources.LoadAsync(path);

            r.AsObservable().Subscribe(
                rr => {
                    // The observable emits the finished AsyncOperation, so it must be cast back to
                    // ResourceRequest to read the asset.
                    if (rr is ResourceRequest rrr) {
                        if (rrr.asset is Texture2D texture) {
                            if (null != texture) {
                                // The sprite covers the whole texture with a centred pivot; for
                                // example, a 256x128 texture gives Rect(0, 0, 256, 128).
                                var rect = new Rect(0, 0, texture.width, texture.height);
                                var pivot = new Vector2(0.5f, 0.5f);
                                var sprite = Sprite.Create(texture, rect, pivot);
                                if (null != sprite) {
                                    this.iconImage.sprite = sprite;
                                }
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Shows the background for RarityId 1 or 2, and shows the third background for every other
        /// value, including 0 and unknown ids. The other four layouts are always hidden.
        /// </summary>
        private void RenderRarity(AbilityEntity entity)
        {
            switch (entity.RarityId) {
                case 1:
                    GameObjects.Active(r1BgLayout.gameObject);
                    GameObjects.NotActive(
                        r2BgLayout.gameObject,
                        r3BgLayout.gameObject,
                        resource1BgLayout.gameObject,
                        resource2BgLayout.gameObject);
                    break;
                case 2:
                    GameObjects.Active(r2BgLayout.gameObject);
                    GameObjects.NotActive(
                        r1BgLayout.gameObject,
                        r3BgLayout.gameObject,
                        resource1BgLayout.gameObject,
                        resource2BgLayout.gameObject);
                    break;
                default:
                    GameObjects.Active(r3BgLayout.gameObject);
                    GameObjects.NotActive(
                        r2BgLayout.gameObject,
                        r1BgLayout.gameObject,
                        resource1BgLayout.gameObject,
                        resource2BgLayout.gameObject);
                    break;
            }
        }

        /// <summary>
        /// The resource flags are checked first and take precedence over the entity. The entity's
        /// Spec is read only when both flags are false, so ability cards must pass a non-null
        /// entity. Both flags set together gives the green ribbon, because isResource1 is checked
        /// first.
        /// </summary>
        private void RenderMetaType(AbilityEntity entity, bool isResource1 = false, bool isResource2 = false)
        {
            string imagePath;

            if (isResource1) {
                imagePath = "Ui/Commons/Card/Big/RibbonGreen";
            }
            else if (isResource2) {
                imagePath = "Ui/Commons/Card/Big/RibbonOrange";
            }
            else {
                // The skill's meta type decides the ribbon colour, and any type without a case
                // gets purple. The Heal ribbon matches the Gold ribbon, and the Debuff ribbon
                // matches the Gems ribbon.
                switch (RichSkillEntity.LocalMetaType(entity.Spec.Root)) {
                    case SkillMetaType.Attack:
                        imagePath = "Ui/Commons/Card/Big/RibbonRed";
                        break;
                    case SkillMetaType.Heal:
                        imagePath = "Ui/Commons/Card/Big/RibbonGreen";
                        break;
                    case SkillMetaType.Buff:
                        imagePath = "Ui/Commons/Card/Big/RibbonBlue";
                        break;
                    case SkillMetaType.Debuff:
                        imagePath = "Ui/Commons/Card/Big/RibbonOrange";
                        break;
                    default:
                        imagePath = "Ui/Commons/Card/Big/RibbonPurple";
                        break;
                }
            }
            
            // Uses the same asynchronous sprite pattern as LoadIcon, but writes into typeImage.
            var r = Resources.LoadAsync(imagePath);

            r.AsObservable().Subscribe(
                rr => {
                    if (rr is ResourceRequest rrr) {
                        if (rrr.asset is Texture2D texture) {
                            if (null != texture) {
                                var rect = new Rect(0, 0, texture.width, texture.height);
                                var pivot = new Vector2(0.5f, 0.5f);
                                var sprite = Sprite.Create(texture, rect, pivot);
                                if (null != sprite) {
                                    this.typeImage.sprite = sprite;
                                }
                            }
                        }
                    }
                });
        }
    }
}
