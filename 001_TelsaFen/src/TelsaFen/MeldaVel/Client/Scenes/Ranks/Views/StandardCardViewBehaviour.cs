/*
 * Builds and drives one ability card: a static factory loads the prefab from Resources and fills
 * it from an AbilityEntity. With notExistent set it uses the spec's root skill, and otherwise the
 * current skill. Filling sets the texts, the meta-type icon, the rank progress and the new-in-deck
 * notice. It then starts asynchronous sprite loads whose callbacks write into the images when they
 * arrive. Each instance exposes its ability and a click stream. SetAvailable greys the card with a
 * material held in a static field shared by every instance, and RefreshNewNotice is public so it
 * can be rerun.
 */
using System;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Battle;
using NGettext;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks.Views
{
    public class StandardCardViewBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Loaded by NewInstance. If the prefab lacks this component, ApplyContent fills nothing.
        /// </summary>
        public const string PrefabPath = "Ui/Prefabs/Cards/v2/StandardCardViewPrefab";
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private Image rankImage;
        [SerializeField]
        private Text rankText;
        [SerializeField]
        private Text resouceCostText;
        [SerializeField]
        private Image typeAttackImage;
        [SerializeField]
        private Image typeHealImage;
        [SerializeField]
        private Image typeBuffImage;
        [SerializeField]
        private Image typeDebuffImage;
        [SerializeField]
        private Slider rankSlider;
        [SerializeField]
        private Text rankSliderText;
        [SerializeField]
        private Image rankFillImage;
        [SerializeField]
        private Image upAvailableIconImage;
        [SerializeField]
        private Image upNotAvailableIconImage;
        [SerializeField]
        private Image newNoticeImage;
        [SerializeField]
        private Text newNoticeText;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private Material greyMaterial;

        /// <summary>
        /// Emits this card on each button click; outside code reads it through OnClickReceiver.
        /// </summary>
        private readonly UniRx.ISubject<StandardCardViewBehaviour> onClickSubject = new UniRx.Subject<StandardCardViewBehaviour>();

        /// <summary>
        /// Static, so the first call to SetAvailable on any card fixes the grey material for all
        /// cards.
        /// </summary>
        private static Material inactiveMaterial;

        /// <summary>
        /// Kept from ApplyContent so that RefreshNewNotice never shows the notice on such cards.
        /// </summary>
        private bool isNotExistent;

        /// <summary>
        /// Returns null when the prefab is not found or cannot be instantiated. Otherwise the
        /// instance is already filled when it is returned.
        /// </summary>
        public static GameObject NewInstance(AbilityEntity entity, bool notExistent = false)
        {
            var prefab = Resources.Load(PrefabPath) as GameObject;
            if (null != prefab)
            {
                var instance = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                if (null != instance)
                {
                    ApplyContent(instance, entity, notExistent);
                    return instance;
                }
            }

            return null;
        }

        public static void ApplyContent(GameObject layout, AbilityEntity entity, bool notExistent = false)
        {
            var behaviour = layout.GetComponent<StandardCardViewBehaviour>();
            // Read before the behaviour null check, so entity and its Spec must be non-null even
            // when nothing gets rendered.
            SkillEntity skill = entity.Spec.Current;
            if (notExistent)
            {
                skill = entity.Spec.Root;
            }

            ICatalog catalog = Messages.UnsafeInstance().Catalog;
            SkillMetaType skillMetaType = RichSkillEntity.LocalMetaType(skill);
            int iceCost = skill.ResourceCost;
            int skillId = skill.Id;
            // Set to true below only in the branch where the stack has reached the next rank's
            // StackSize, then passed to LoadRankSliderImage to pick the slider fill sprite.
            bool isNotUpgradable = false;

            if (null != behaviour)
            {
                behaviour.newNoticeText.text = catalog.GetString("New").ToUpper();
                behaviour.CurrentAbility = entity;
                behaviour.resouceCostText.text = iceCost.ToString();
                // Must be set before RefreshNewNotice runs, since that method reads it.
                behaviour.isNotExistent = notExistent;
                // Runs before RefreshNewNotice, because the notice hides every type icon that this
                // call has just shown.
                behaviour.RenderMetaType(skillMetaType);
                if (!notExistent)
                {
                    // Builds e.g. "Rank 3" from the catalog's translation of "Rank" and the
                    // current rank number.
                    behaviour.rankText.text = catalog.GetString("Rank") + " " + entity.CurrentRank.Rank;
                    behaviour.RenderRankProgress(entity);
                    behaviour.RefreshNewNotice();
                }
                else
                {
                    // Such cards always read rank 1, and their slider and count are hidden,
                    // because RenderRankProgress is skipped.
                    behaviour.rankText.text = catalog.GetString("Rank") + " 1";
                    GameObjects.NotActive(behaviour.rankSliderText.gameObject, behaviour.rankSlider.gameObject);
                }

                // тут меняем upNotAvailableIconImage на upAvailableIconImage если стек достаточен для апа на следующий ранг
                if (entity.NextRank != null && entity.StackSize >= entity.NextRank.StackSize)
                {
                    // Reached when NextRank exists and StackSize is at least its StackSize, e.g. 5
                    // of 5. An ability with no NextRank takes the else branch. The check also runs
                    // for notExistent cards.
                    GameObjects.Active(behaviour.upAvailableIconImage.gameObject);
                    GameObjects.NotActive(behaviour.upNotAvailableIconImage.gameObject);
                    isNotUpgradable = true;
                }
                else
                {
                    GameObjects.NotActive(behaviour.upAvailableIconImage.gameObject);
                    GameObjects.Active(behaviour.upNotAvailableIconImage.gameObject);
                }

                // These loads finish later. Each callback re-checks its image, so a sprite that
                // arrives after the image is destroyed is skipped by Unity's null comparison.
                Models.Abilities.LoadRankSliderImage(isNotUpgradable).Subscribe(s =>
                {
                    if (null != behaviour.rankFillImage)
                    {
                        behaviour.rankFillImage.sprite = s;
                    }
                });

                Models.Abilities.LoadRarityBackgroundV2(entity.RarityId).Subscribe(s =>
                {
                    if (null != behaviour.backgroundImage)
                    {
                        behaviour.backgroundImage.sprite = s;
                    }
                });

                Models.Abilities.LoadRankTextOverlayV2(entity.RarityId).Subscribe(s =>
                {
                    if (null != behaviour.rankImage)
                    {
                        behaviour.rankImage.sprite = s;
                    }
                });

                Models.Abilities.LoadIcon(skillId).Subscribe(s =>
                {
                    if (null != behaviour.iconImage)
                    {
                        behaviour.iconImage.sprite = s;
                    }
                });
            }
        }

        public void SetAvailable(bool value)
        {
            // The first caller's greyMaterial becomes the shared one. Setting _EffectAmount
            // changes that material itself, not a copy, so every card greyed with it is affected.
            if (null == inactiveMaterial)
            {
                inactiveMaterial = greyMaterial;
                inactiveMaterial.SetFloat("_EffectAmount", 1.0f);
            }

            if (value)
            {
                // A null material returns each image to Unity's default UI material, undoing the
                // grey.
                iconImage.material = null;
                rankFillImage.material = null;
                backgroundImage.material = null;
                rankImage.material = null;
            }
            else
            {
                iconImage.material = inactiveMaterial;
                rankFillImage.material = inactiveMaterial;
                backgroundImage.material = inactiveMaterial;
                rankImage.material = inactiveMaterial;
            }
        }

        public void ActiveAnimator(bool isActive)
        {
            animator.enabled = isActive;
            // Jumps to a random point of the current state, so cards enabled together do not
            // animate in step.
            animator.ForceStateNormalizedTime(UnityEngine.Random.Range(0.0f, 1.0f));
        }

        private void RenderMetaType(SkillMetaType metaType)
        {
            // Every meta type other than Heal, Buff and Debuff falls through to the attack icon,
            // and exactly one of the four icons stays active.
            if (SkillMetaType.Heal == metaType)
            {
                GameObjects.Active(typeHealImage.gameObject);
                GameObjects.NotActive(typeAttackImage.gameObject, typeBuffImage.gameObject, typeDebuffImage.gameObject);
            }
            else if (SkillMetaType.Buff == metaType)
            {
                GameObjects.Active(typeBuffImage.gameObject);
                GameObjects.NotActive(typeAttackImage.gameObject, typeHealImage.gameObject, typeDebuffImage.gameObject);
            }
            else if (SkillMetaType.Debuff == metaType)
            {
                GameObjects.Active(typeDebuffImage.gameObject);
                GameObjects.NotActive(typeAttackImage.gameObject, typeBuffImage.gameObject, typeHealImage.gameObject);
            }
            else
            {
                GameObjects.Active(typeAttackImage.gameObject);
                GameObjects.NotActive(typeHealImage.gameObject, typeBuffImage.gameObject, typeDebuffImage.gameObject);
            }
        }

        public void OnInnerButtonClick()
        {
            // The step reported and the step stored are fixed numbers. The report happens on each
            // click while BattleIdCurrent is 2, but step 25 is stored only once.
            if (TutorialScenarios.BattleIdCurrent == 2)
            {
                AnalyticsWrapper.TrackV2TutorialStep(17, 0, string.Empty, 0, 0);
            }

            if (!StorageImpl.Instance.TutorialStepCompleted(25))
            {
                StorageImpl.Instance.CompleteTutorialStep(25);
            }

            // Emitted after the tutorial bookkeeping, so subscribers see the step already
            // completed.
            onClickSubject.OnNext(this);
        }

        public IObservable<StandardCardViewBehaviour> OnClickReceiver => onClickSubject;

        public AbilityEntity CurrentAbility { get; private set; }

        private void RenderRankProgress(AbilityEntity entity)
        {
            int stackSize = entity.StackSize;
            if (null == entity.NextRank)
            {
                // With no next rank the slider shows full and the text shows the plain count, e.g.
                // "7".
                rankSlider.value = 1.0f;
                rankSliderText.text = stackSize.ToString();
            }
            else
            {
                int nextRankTreshold = entity.NextRank.StackSize;
                float progressMax = nextRankTreshold;
                float progressCurrent = stackSize;
                // Both operands are floats, so 3 of 5 gives 0.6 and "3/5". Integer division would
                // give 0.
                rankSlider.value = progressCurrent / progressMax;
                rankSliderText.text = stackSize + "/" + nextRankTreshold;
            }
        }

        public bool IsNewInDeck()
        {
            if (null != CurrentAbility)
            {
                var ids = StorageImpl.Instance.CurrentAbilitiesIds;
                // True when no stored id matches this ability. An empty id list therefore marks
                // every card as new.
                return System.Linq.Enumerable.All(ids, id => id != CurrentAbility.Id);
            }

            // A card with no ability never counts as new.
            return false;
        }

        public void RefreshNewNotice()
        {
            if (!isNotExistent)
            {
                if (IsNewInDeck())
                {
                    // The notice takes the place of the meta-type icon, so all four type icons are
                    // hidden while it shows. RenderMetaType brings one back on the next fill.
                    GameObjects.NotActive(typeHealImage.gameObject, typeBuffImage.gameObject, typeDebuffImage.gameObject, typeAttackImage.gameObject);
                    GameObjects.Active(newNoticeImage.gameObject);
                }
                else
                {
                    GameObjects.NotActive(newNoticeImage.gameObject);
                }
            }
        }
    }
}
