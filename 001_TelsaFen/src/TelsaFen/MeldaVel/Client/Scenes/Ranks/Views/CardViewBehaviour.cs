/*
 * Renders one ability as a rank card in one of four layouts. NewInstance maps the PrefabType to a
 * prefab path, instantiates the prefab and hands it to ApplyContent. ApplyContent stores the
 * entity and type on the component and sets the title, icon, rarity background and meta-type
 * ribbon. It then shows or hides widgets by type: rank text and progress bar for Ranked, details,
 * upgrade and select buttons for Selected, a stripped card for LeaguePreview, and a
 * half-transparent card for NotExistent. Four click handlers wrap the component and its ability in
 * an ItemContents and publish it on the matching subject.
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
using ItemContents = TelsaFen.MeldaVel.Client.Scenes.Ranks.Views.CardViewBehaviour.ItemContents;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks.Views {

    [Obsolete]
    public class CardViewBehaviour : MonoBehaviour {

        public const string RankedPrefabPath = "Ui/Prefabs/Cards/RankedCardPrefab";
        public const string SelectedPrefabPath = "Ui/Prefabs/Cards/RankedCardSelectedPrefab";
        public const string LeaguePrefabPath = "Ui/Prefabs/Cards/LeagueCardPrefab";

        public const string IconPathFmt = "Skills/Icons/{0}";

        /// <summary>
        /// Only the values 1 and 2 are tested in RenderRarity. Every other id falls to the mythic
        /// background.
        /// </summary>
        public const int RarityIdR1 = 1;
        public const int RarityIdR2 = 2;
        public const int RarityIdR3 = 3;

        public enum PrefabType {
            Ranked,
            Selected,
            NotExistent,
            LeaguePreview,
        }

        [SerializeField] Image commonBgImage;
        [SerializeField] Image rareBgImage;
        [SerializeField] Image mythicBgImage;
        [SerializeField] Image unknownBgImage;
        [SerializeField] Image unknownNoticeImage;
        [SerializeField] Image image;
        [SerializeField] Image bgPatternImage;
        [SerializeField] Image metaTypeImage;
        [SerializeField] Text titleText;
        [SerializeField] Text rankText;
        [SerializeField] Slider rankSlider;
        [SerializeField] Text rankSliderText;
        [SerializeField] Image rankSliderFillImage;
        [SerializeField] Button upgradeButton;
        [SerializeField] Text upgradePriceText;
        [SerializeField] GameObject upgradeRunnerEffect;
        [SerializeField] Button detailsButton;
        [SerializeField] Text detailsButtonText;
        [SerializeField] Button actionButton;
        [SerializeField] Text actionButtonText;

        public AbilityEntity Ability { get; private set; }

        readonly ISubject<ItemContents> onClickSubject = new Subject<ItemContents>();
        public IObservable<ItemContents> ClickReceiver {
            get { return onClickSubject; }
        }

        readonly ISubject<ItemContents> onDetailsClickSubject = new Subject<ItemContents>();
        public IObservable<ItemContents> DetailsClickReceiver {
            get { return onDetailsClickSubject; }
        }

        readonly ISubject<ItemContents> onUpgradeClickSubject = new Subject<ItemContents>();
        public IObservable<ItemContents> UpgradeClickReceiver {
            get { return onUpgradeClickSubject; }
        }

        readonly ISubject<ItemContents> onActionClickSubject = new Subject<ItemContents>();
        public IObservable<ItemContents> ActionClickReceiver {
            get { return onActionClickSubject; }
        }

        private PrefabType prefabType;

        public static GameObject NewInstance(AbilityEntity entity, PrefabType type) {
            string path;
            // Ranked and NotExistent share the ranked prefab. Any value other than Selected,
            // LeaguePreview included, uses the league prefab.
            if (PrefabType.Ranked == type || PrefabType.NotExistent == type) {
                path = RankedPrefabPath;
            } else if (PrefabType.Selected == type) {
                path = SelectedPrefabPath;
            } else {
                path = LeaguePrefabPath;
            }
            // The catalog is fetched once here and passed to ApplyContent, which uses it for the
            // localized labels.
            var catalog = Messages.UnsafeInstance(null).Catalog;
            var prefab = Resources.Load(path) as GameObject;
            if (null != prefab) {
                var layout = Instantiate(prefab,
                    Vector3.zero, Quaternion.identity) as GameObject;
                if (null != layout) {
                    ApplyContent(layout, entity, type, catalog);

                    return layout;
                }
            }
            // Null is returned both when the prefab cannot be loaded and when instantiation yields
            // no GameObject.
            return null;
        }

        /// <summary>
        /// Each type branch toggles only its own widgets. Applying a second type to the same
        /// instance therefore keeps the visibility and alpha left by the first call.
        /// </summary>
        public static void ApplyContent(GameObject layout, AbilityEntity entity, PrefabType type, NGettext.ICatalog catalog) {
            var behaviour = layout.GetComponent<CardViewBehaviour>();

            if (null != behaviour) {

                // A null entity is handled only for LeaguePreview, which shows the unknown
                // placeholder and hides the real art. Ability and prefabType stay unset on this
                // path. For any other type, a null entity throws at the title lookup below.
                if (entity == null && type == PrefabType.LeaguePreview){
                    GameObjects.Active(
                        behaviour.unknownBgImage.gameObject,
                        behaviour.unknownNoticeImage.gameObject);
                    GameObjects.NotActive(
                        behaviour.image.gameObject,
                        behaviour.rankText.gameObject,
                        behaviour.commonBgImage.gameObject,
                        behaviour.rareBgImage.gameObject,
                        behaviour.mythicBgImage.gameObject);
                    return;
                }

                // An empty or null meta title is shown as "???".
                var title = string.IsNullOrEmpty(entity.Spec.Meta.Title) ? "???" : entity.Spec.Meta.Title;

                // Ability must be set before LoadIcon, which reads its root spec id to build the
                // icon path.
                behaviour.Ability = entity;
                behaviour.prefabType = type;

                behaviour.titleText.text = title;

                behaviour.LoadIcon();
                behaviour.RenderRarity(entity.RarityId);

                // The ribbon's meta type comes from the Root spec, the same spec the icon path
                // uses.
                var metaType = entity.Spec.Root.LocalMetaType();

                Cube.LoadMetaTypeRibbon(metaType)
                    .Subscribe(s => { behaviour.metaTypeImage.sprite = s; });

                if (PrefabType.Ranked == type) {
                    // Joins the localized "Rank" label with the current rank, for example "Rank
                    // 3".
                    behaviour.rankText.text = string.Concat(
                        catalog.GetString("Rank"), " ", entity.CurrentRank.Rank);

                    behaviour.RenderRankProgress(entity);
                } else if (PrefabType.Selected == type) {

                    behaviour.detailsButtonText.text = catalog.GetString("DETAILS");
                    behaviour.actionButtonText.text = catalog.GetString("SELECT");

                    // When the owned stack reaches the next rank's threshold, the upgrade button
                    // with its price replaces the details button. The select button shows either
                    // way.
                    if (null != entity.NextRank && entity.StackSize >= entity.NextRank.StackSize) {
                        GameObjects.Active(
                            behaviour.upgradeButton.gameObject,
                            behaviour.actionButton.gameObject);
                        GameObjects.NotActive(
                            behaviour.detailsButton.gameObject);
                        behaviour.upgradePriceText.text = entity.NextRank.Resource1Uprank.ToString();
                    } else {
                        GameObjects.Active(
                            behaviour.detailsButton.gameObject,
                            behaviour.actionButton.gameObject);
                        GameObjects.NotActive(
                            behaviour.upgradeButton.gameObject);
                    }
                } else if (PrefabType.LeaguePreview == type) {
                    // Hides the title, rank text and ribbon. The art and rarity background stay
                    // visible.
                    GameObjects.NotActive(
                        behaviour.rankText.gameObject,
                        behaviour.titleText.gameObject,
                        behaviour.metaTypeImage.gameObject);
                } else if (PrefabType.NotExistent == type) {
                    // Drops the rank widgets and sets the alpha of the backgrounds, pattern,
                    // ribbon, title and art to 0.5, so the card reads as dimmed.
                    GameObjects.NotActive(
                        behaviour.rankText.gameObject,
                        behaviour.rankSlider.gameObject);

                    behaviour.commonBgImage.color = behaviour.commonBgImage.color.WithAlpha(.5f);
                    behaviour.rareBgImage.color = behaviour.rareBgImage.color.WithAlpha(.5f);
                    behaviour.mythicBgImage.color = behaviour.mythicBgImage.color.WithAlpha(.5f);
                    behaviour.bgPatternImage.color = behaviour.bgPatternImage.color.WithAlpha(.5f);
                    behaviour.metaTypeImage.color = behaviour.metaTypeImage.color.WithAlpha(.5f);
                    behaviour.titleText.color = behaviour.titleText.color.WithAlpha(.5f);
                    behaviour.image.color = behaviour.image.color.WithAlpha(.5f);
                }
            }
        }

        /// <summary>
        /// Loads the sprite asynchronously from Skills/Icons/&lt;root id&gt;. If nothing loads at
        /// that path, the Image keeps its current sprite. Ability must already be set.
        /// </summary>
        public void LoadIcon() {
            var path = string.Format(IconPathFmt, Ability.Spec.Root.Id);
            Resources.LoadAsync<Sprite>(path)
                .AsObservable()
                .Select(r => r as ResourceRequest)
                .Subscribe(r => {
                    var sprite = r.asset as Sprite;
                    if (null != sprite) {
                        image.sprite = sprite;
                    }
                });
        }

        public static CardViewBehaviour GetBehaviour(GameObject layout) {
            // Returns null when the layout lacks this component.
            return layout.GetComponent<CardViewBehaviour>();
        }

        public void OnItemClick() {
            // GetComponent returns the first CardViewBehaviour on this GameObject. Each handler
            // pairs that component with Ability as it is at click time. Ability is null if
            // ApplyContent took the LeaguePreview placeholder path or never ran.
            onClickSubject.OnNext(new ItemContents(GetComponent<CardViewBehaviour>(), Ability));
        }

        public void OnDetailsClick() {
            onDetailsClickSubject.OnNext(new ItemContents(GetComponent<CardViewBehaviour>(), Ability));
        }

        public void OnUpgradeClick() {
            onUpgradeClickSubject.OnNext(new ItemContents(GetComponent<CardViewBehaviour>(), Ability));
        }

        public void OnActionClick() {
            onActionClickSubject.OnNext(new ItemContents(GetComponent<CardViewBehaviour>(), Ability));
        }

        void RenderRarity(int rarityId) {
            // Exactly one of the three backgrounds stays active: 1 picks common, 2 picks rare, and
            // any other value, 3 included, picks mythic.
            switch (rarityId){
                case RarityIdR1: GameObjects.Active(commonBgImage.gameObject);
                    GameObjects.NotActive(rareBgImage.gameObject, mythicBgImage.gameObject);
                    break;
                case RarityIdR2: GameObjects.Active(rareBgImage.gameObject);
                    GameObjects.NotActive(commonBgImage.gameObject, mythicBgImage.gameObject);
                    break;
                default: GameObjects.Active(mythicBgImage.gameObject);
                    GameObjects.NotActive(rareBgImage.gameObject, commonBgImage.gameObject);
                    break;
            }
        }

        void RenderRankProgress(AbilityEntity entity) {

            var currStack = entity.CurrentRank.StackSize;
            var currCount = entity.StackSize;

            // With no next rank, the bar is drawn full and the text shows only the owned count.
            if (null == entity.NextRank) {
                rankSlider.value = 1f;
                rankSliderText.text = currCount.ToString();
            } else {
                var nextStack = entity.NextRank.StackSize;
                var isFull = currCount >= nextStack;

                // Progress is measured from the current rank's threshold. With current 10, next 30
                // and owned 25, the value is (25-10)/(30-10) = 0.75 and the text reads "25/30".
                // Owning more than the next threshold gives a value above 1, which the Slider
                // clamps to its maximum.
                var rangeValue = (float)(nextStack - currStack);
                var currentValue = (float)(currCount - currStack);

                rankSlider.value = currentValue / rangeValue;
                rankSliderText.text = currCount + "/" + nextStack;

                // 업그레이드 수치 초과시 effect 연출.

                Cube.LoadRankBarSprite(isFull)
                    .Subscribe(s => {
                        if (null != rankSliderFillImage) {
                            rankSliderFillImage.sprite = s;
                        }
                        upgradeRunnerEffect.SetActive(isFull);
                    });
            }
        }

        /// <summary>
        /// Pair sent to click subscribers: the card component and the ability it held when clicked.
        /// Both properties are read-only to outside code.
        /// </summary>
        public class ItemContents {
            public ItemContents(CardViewBehaviour behaviour, AbilityEntity ability) {
                Behaviour = behaviour;
                Ability = ability;
            }
            public CardViewBehaviour Behaviour { get; private set; }
            public AbilityEntity Ability { get; private set; }
        }
    }
}
