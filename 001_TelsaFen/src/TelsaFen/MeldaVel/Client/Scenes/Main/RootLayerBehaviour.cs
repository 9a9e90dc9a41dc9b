/*
 * Drives the main hub screen: shows the player's resources, league and collection progress, a
 * pager of creatures, and either the full menu, a tutorial-step layout or an error alert. Render
 * is the entry point. It stores the player, builds the ordered pager cells with SortCreatures,
 * re-subscribes to pager position changes, starts two background badge requests, and then picks
 * the layout. OnViewPagerPositionChange runs on each pager move. It switches the buttons between
 * owned and locked creatures, saves the selection, loads models on demand and publishes the
 * creature type id. Render must run before any pager event, because it sets currentPlayer and
 * viewPagersCells, which that handler reads.
 */
using TelsaFen.Models;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Client.Net;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards;
using TelsaFen.MeldaVel.Client.Scenes.Abilities.Views;
using TelsaFen.MeldaVel.Client.Scenes.Arena;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Sources.Scenes.Main;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Rewards;
using Facebook.Unity;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Thrift;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    /// <summary>
    /// Serialized fields are assigned in the scene. Public methods and receiver properties are the
    /// surface other main-scene code uses to drive this layer and react to it.
    /// </summary>
    public class RootLayerBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Canvas layerCanvas;
        [SerializeField]
        private Views.BackgroundLayerBehaviour backgroundLayerBehaviour;
        /// <summary>
        /// Loading indicator. Only RenderProgress shows it; Render, RenderError and RenderFullState
        /// hide it.
        /// </summary>
        [SerializeField]
        private GameObject infProgressLayer;
        [SerializeField]
        private Button settingsButton;
        /// <summary>
        /// Settings notice, shown only to guest players who have finished the tutorial.
        /// </summary>
        [SerializeField]
        private GameObject notifySettingsLayout;
        [SerializeField]
        private GameObject resource1Layout;
        [SerializeField]
        private GameObject resource2Layout;
        [SerializeField]
        private Text resource1Text;
        [SerializeField]
        private Text resource2Text;
        [SerializeField]
        private GameObject collectionAndLeaguesLayout;
        /// <summary>
        /// Text and slider for league progress, filled through
        /// LevellingProgressCalculator.ForLeague in Render.
        /// </summary>
        [SerializeField]
        private Text eloProgressBarText;
        [SerializeField]
        private Slider eloProgressBarSlider;
        [SerializeField]
        private GameObject tutorialLayer;
        /// <summary>
        /// Tutorial-only header. RenderStep shows it; RenderFullState and RenderProgress hide it.
        /// </summary>
        [SerializeField]
        private GameObject tutorialLeagueLayout;
        [SerializeField]
        private Text tutorialLeagueName;
        /// <summary>
        /// Tutorial progress text and slider, written by RenderTutorialProgress.
        /// </summary>
        [SerializeField]
        private Text tutorialProgressBarText;
        [SerializeField]
        private Slider tutorialProgressBarSlider;
        [SerializeField]
        private Text collectionProgressBarText;
        [SerializeField]
        private Slider collectionProgressBarSlider;
        [SerializeField]
        private Text playerDisplayNameText;
        [SerializeField]
        private Text playerLeagueNameText;
        [SerializeField]
        private Text collectionRankText;
        [SerializeField]
        private Text creatureTypeText;
        /// <summary>
        /// The previous and next arrows. OnViewPagerPositionChange sets their visibility from the
        /// pager index, and RenderStep hides both during the tutorial.
        /// </summary>
        [SerializeField]
        private Image prevCharacterImage;
        [SerializeField]
        private Image nextCharacterImage;
        [SerializeField]
        private GameObject menuPanelLayout;
        [SerializeField]
        private Button battleButton;
        /// <summary>
        /// Battle button used during the tutorial, separate from battleButton. RenderStep sets
        /// whether it can be clicked for each step.
        /// </summary>
        [SerializeField]
        private Button tutorialBattleButton;
        /// <summary>
        /// Reflects storage.ArBattleOn; OnArToggleClick writes its state back and marks the
        /// tutorial complete.
        /// </summary>
        [SerializeField]
        private Toggle arToggle;
        [SerializeField]
        private Button unlockButton;
        /// <summary>
        /// Unlock price of a locked creature, coloured white or red by whether the player's
        /// Resource2 covers it.
        /// </summary>
        [SerializeField]
        private Text unlockResource2Text;
        [SerializeField]
        private Button mapButton;
        [SerializeField]
        private Button editCurrentDeckButton;
        /// <summary>
        /// Badge on the edit-deck button showing how many server abilities are not in the stored
        /// current deck.
        /// </summary>
        [SerializeField]
        private GameObject editDeckNotifyLayout;
        [SerializeField]
        private Text editDeckNotifyText;
        [SerializeField]
        private ViewPagerBehaviour viewPagerLayout;
        [SerializeField]
        private Image notifyBadgeImage;
        [SerializeField]
        private Button addResource1Button;
        [SerializeField]
        private Button addResource2Button;
        [SerializeField]
        private Button claimButton;
        /// <summary>
        /// Either shows "Ready" or counts down to the current claim's end time.
        /// </summary>
        [SerializeField]
        private TimerText claimDetailsText;
        /// <summary>
        /// Badge with the number of collectable rewards, filled by TryUpdateRewardsNotify.
        /// </summary>
        [SerializeField]
        private GameObject notifyRewardsLayout;
        [SerializeField]
        private Text notifyRewardsCountText;
        [SerializeField]
        private Tutorial.TutorialLayerBehaviour tutorialLayerBehaviour;
        [SerializeField]
        private LeagueUnlockLayerBehaviour leagueUnlockLayerBehavior;
        [SerializeField]
        private CollectionRankLvlUpLayerBehaviour collectionRankLevelupBehavior;
        /// <summary>
        /// Start subscribes to its close and no-resource receivers; its claim receivers are passed
        /// on through OpenClaimReceiver and InstantClaimReceiver.
        /// </summary>
        [SerializeField]
        private RankedRewardLayerBehaviour rankedRewardLayerBehaviour;
        /// <summary>
        /// Permission layers are not driven here; they are only exposed through properties.
        /// </summary>
        [SerializeField]
        private PermissionsLayerBehaviour locationPermissionsLayerBehaviour;
        [SerializeField]
        private PermissionsLayerBehaviour notifyPermissionsLayerBehaviour;
        [SerializeField]
        private PermissionsLayerBehaviour cameraPermissionsLayerBehaviour;

        /// <summary>
        /// Emits once each time Retry is clicked on an alert created by RenderError; exposed as
        /// RetryReceiver.
        /// </summary>
        private readonly ISubject<Unit> retrySubject = new Subject<Unit>();
        /// <summary>
        /// Emits the creature type id each time the pager settles on a non-null cell; exposed as
        /// ChangeCreatureReceiver.
        /// </summary>
        private readonly ISubject<int> onCurrentCreatureChanged = new Subject<int>();

        /// <summary>
        /// Set by Render. OnViewPagerPositionChange reads its Resource2 to decide whether a locked
        /// creature is affordable.
        /// </summary>
        private PlayerEntity currentPlayer;
        /// <summary>
        /// Alert created by RenderError. The null check in OnAlertRetryClick uses Unity's
        /// overloaded comparison, under which a destroyed object counts as null.
        /// </summary>
        private GameObject currentAlertLayer;
        /// <summary>
        /// Kept in the same order as the type-id sequence passed to viewPagerLayout.Sort, so a
        /// pager index is also an index into this list.
        /// </summary>
        private List<CreatureViewPagerCell> viewPagersCells;
        /// <summary>
        /// Pager-change subscription. Render disposes it before subscribing again, so repeated
        /// Render calls do not stack handlers.
        /// </summary>
        private IDisposable changeReceiver;

        /// <summary>
        /// Unity calls this once before the first frame. It sets the localized button labels and
        /// hooks the reward layer's close and no-resource events. These subscriptions live as long
        /// as the reward layer's subjects.
        /// </summary>
        [UsedImplicitly]
        void Start()
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            battleButton.SetText(catalog.GetString("Battle"));
            tutorialBattleButton.SetText(catalog.GetString("Battle"));
            unlockButton.SetText(catalog.GetString("Unlock"));
            claimButton.SetText(catalog.GetString("Mission"));

            rankedRewardLayerBehaviour.CloseReceiver.Subscribe(OnRankedRewardCloseClick);
            rankedRewardLayerBehaviour.ClaimNoResource2Receiver.Subscribe(OnRankedRewardNoResource2Click);
        }

        /// <summary>
        /// Layout is chosen in this order: a null player gives the error alert. A finished
        /// tutorial, or an unfinished one with step 13 already done, gives the full state.
        /// Otherwise the tutorial step is chosen from TutorialScenarios.BattleIdCurrent.
        /// </summary>
        public void Render(PlayerEntity player, CreaturesListEntity creatures, 
            CreaturesTypesListEntity types)
        {
            currentPlayer = player;
            // SortCreatures also reorders the pager, so it must run before
            // RenderCreaturesViewPager below.
            viewPagersCells = SortCreatures(creatures, types);
            AnalyticsWrapper.TrackRenderMainBehaviour();

            if (null != changeReceiver)
            {
                changeReceiver.Dispose();
                changeReceiver = null;
            }
            changeReceiver = viewPagerLayout
                .OnChangeReceiver
                .Subscribe(OnViewPagerPositionChange);

            layerCanvas.gameObject.Active();
            // Both requests run in the background and fill their badges when they answer, possibly
            // after the layout below has changed.
            TryUpdateCollectionNotify();
            TryUpdateRewardsNotify();

            var storage = StorageImpl.Instance;
            var catalog = Messages.UnsafeInstance().Catalog;
            if (null != player)
            {
                // The guest check and the tutorial flag must both hold for the notice to show.
                if (RichPlayerEntity.IsGuest(player) && storage.TutorialComplete)
                {
                    notifySettingsLayout.Active();
                }
                else
                {
                    notifySettingsLayout.NotActive();
                }

                infProgressLayer.NotActive();
                resource1Layout.Active();
                resource2Layout.Active();
                collectionAndLeaguesLayout.Active();
                menuPanelLayout.Active();
                viewPagerLayout.gameObject.Active();
                creatureTypeText.gameObject.Active();
                settingsButton.gameObject.Active();
                // An empty or null display name falls back to the localized "Unknown".
                var displayName = string.IsNullOrEmpty(player.DisplayName) ?
                    catalog.GetString("Unknown") : player.DisplayName;
                resource1Text.text = player.Resource1.ToString();
                resource2Text.text = player.Resource2.ToString();
                playerDisplayNameText.text = displayName;
                playerLeagueNameText.text = Leagues.FetchShortTitleById(player.EloRank.Current.LeagueId);
                collectionRankText.text = player.CollectionRank.Current.RankId.ToString();
                LevellingProgressCalculator.ForLeague(player.EloRank)
                    .Display(eloProgressBarText, eloProgressBarSlider);
                LevellingProgressCalculator.ForCollection(player.CollectionRank)
                     .Display(collectionProgressBarText, collectionProgressBarSlider);

                // Jumps to index 0. SortCreatures places the last selected creature there when the
                // player still owns it.
                RenderCreaturesViewPager();
                arToggle.isOn = storage.ArBattleOn;

                // Tutorial path: draw the progress bar, load the main scenario steps, and then
                // either render the step for the current battle or the full state once step 13 is
                // done.
                if (!storage.TutorialComplete)
                {
                    RenderTutorialProgress();
                    if (!storage.TutorialComplete)
                    {
                        // The label is only rewritten when its object is already active.
                        if (tutorialLeagueName.gameObject.activeSelf)
                        {
                            tutorialLeagueName.text = catalog.GetString("Training");
                        }
                        tutorialLayerBehaviour.InitializeRootSteps(TutorialScenarios.MainTutorialSteps());
                        tutorialLayerBehaviour.Render();
                        // Battle ids 0 and 1 both map to step 1. RenderStep has no case for 1, so
                        // only its shared hiding runs. Any id above 5 leaves the layout as Render
                        // set it.
                        if (!storage.TutorialStepCompleted(13))
                        {
                            switch (TutorialScenarios.BattleIdCurrent)
                            {
                                case 0:
                                case 1:
                                    RenderStep(1);
                                    break;
                                case 2:
                                    RenderStep(2);
                                    break;
                                case 3:
                                    RenderStep(3);
                                    break;
                                case 4:
                                    RenderStep(4);
                                    break;
                                case 5:
                                    RenderStep(5);
                                    break;
                            }
                        }
                        else
                        {
                            // Step 13 counts as done even while the tutorial flag is still false,
                            // so the full menu is shown.
                            RenderFullState();
                        }
                    }
                }
                else
                {
                    RenderFullState();
                }
            }
            else
            {
                // Without a player profile, the main layout is hidden and a Retry alert is shown
                // instead.
                RenderError(catalog.GetString("Can't load player profile"));
            }
        }

        /// <summary>
        /// Hides the main layout and opens an alert with one Retry action. Tutorial layouts and the
        /// claim button are left as they were, unlike in RenderProgress.
        /// </summary>
        public void RenderError(string message)
        {
            infProgressLayer.NotActive();
            resource1Layout.NotActive();
            resource2Layout.NotActive();
            collectionAndLeaguesLayout.NotActive();
            viewPagerLayout.gameObject.NotActive();
            menuPanelLayout.NotActive();
            creatureTypeText.gameObject.NotActive();
            settingsButton.gameObject.NotActive();

            var catalog = Messages.UnsafeInstance().Catalog;
            // Maps each localized button label to its handler. Retry leads to OnAlertRetryClick,
            // which destroys the alert and emits on RetryReceiver.
            Dictionary<string, Action> actions = new Dictionary<string, Action>();
            actions[catalog.GetString("Retry")] = OnAlertRetryClick;
            currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
            AlertLayerBehaviour.ApplyText(currentAlertLayer, message);
            AlertLayerBehaviour.ApplyActions(currentAlertLayer, actions);
        }

        /// <summary>
        /// Loading state. It hides everything except the progress indicator, including the tutorial
        /// layouts and the claim button. Render or RenderFullState brings the layout back.
        /// </summary>
        public void RenderProgress()
        {
            infProgressLayer.Active();
            resource1Layout.NotActive();
            resource2Layout.NotActive();
            collectionAndLeaguesLayout.NotActive();
            tutorialLeagueLayout.NotActive();
            tutorialLayer.NotActive();
            viewPagerLayout.gameObject.NotActive();
            menuPanelLayout.NotActive();
            creatureTypeText.gameObject.NotActive();
            settingsButton.gameObject.NotActive();
            claimButton.gameObject.NotActive();
        }

        /// <summary>
        /// Shows the reward layer for the box inside the marker's ranked contents; the flags are
        /// passed through unchanged.
        /// </summary>
        public void RenderReward(PlayerEntity player, MarkerEntity marker)
        {
            BoxDefEntity defBox = marker.RankedContents.BoxContents;
            rankedRewardLayerBehaviour.RenderBox(player, defBox, false, false, true, marker);
            rankedRewardLayerBehaviour.gameObject.Active();
        }

        /// <summary>
        /// Does nothing when no badge image is assigned.
        /// </summary>
        public void NotifyBadgeActive(bool isActive)
        {
            if(null != notifyBadgeImage)
            {

                if(isActive)
                {
                    notifyBadgeImage.gameObject.Active();
                }
                else
                {
                    notifyBadgeImage.gameObject.NotActive();
                }
            }
        }

        /// <summary>
        /// Non-tutorial layout. It turns pager swiping back on after RenderStep turned it off,
        /// hides the tutorial battle button, and points tutorial pointer 11 at the next-creature
        /// arrow.
        /// </summary>
        public void RenderFullState()
        {
            viewPagerLayout.enabled = true;
            resource1Layout.ActiveHirarchy();
            resource2Layout.ActiveHirarchy();
            infProgressLayer.NotActive();
            collectionAndLeaguesLayout.Active();
            tutorialLeagueLayout.NotActive();
            menuPanelLayout.Active();
            viewPagerLayout.gameObject.Active();
            creatureTypeText.gameObject.Active();
            settingsButton.gameObject.Active();
            tutorialBattleButton.gameObject.NotActive();
            tutorialLayerBehaviour.RenderPointer(11, new PointerTargetEntity(11, nextCharacterImage.gameObject));
            AnalyticsWrapper.TrackV2TutorialStep(65, 0, string.Empty, 0, 0);
        }

        /// <summary>
        /// First turns off swiping and hides every menu control. Each case then shows again only
        /// what that battle's tutorial step allows, based on which steps storage marks as
        /// completed.
        /// </summary>
        private void RenderStep(int stepId)
        {
            viewPagerLayout.enabled = false;
            var storage = StorageImpl.Instance;
            collectionAndLeaguesLayout.NotActive();
            addResource1Button.gameObject.NotActive();
            addResource2Button.gameObject.NotActive();
            battleButton.gameObject.NotActive();
            mapButton.gameObject.NotActive();
            editCurrentDeckButton.gameObject.NotActive();
            prevCharacterImage.gameObject.NotActive();
            nextCharacterImage.gameObject.NotActive();
            switch (stepId)
            {
                // Example: with steps 5 and 6 done and step 0 not done, the else branch points at
                // the edit-deck button. The check below then redraws the pointer on the tutorial
                // battle button.
                case 2:
                    if (!storage.TutorialStepCompleted(5))
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = false;
                        mapButton.gameObject.Active();
                        tutorialLayerBehaviour.RenderPointer(5, new PointerTargetEntity(5, mapButton.gameObject));
                        AnalyticsWrapper.TrackV2TutorialStep(6, 0, string.Empty, 0, 0);
                    }
                    else
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = true;
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayerBehaviour.RenderPointer(6, new PointerTargetEntity(6, editCurrentDeckButton.gameObject));
                        AnalyticsWrapper.TrackV2TutorialStep(15, 0, string.Empty, 0, 0);
                    }
                    if (storage.TutorialStepCompleted(6) && !storage.TutorialStepCompleted(0))
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = true;
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayerBehaviour.RenderPointer(0, new PointerTargetEntity(5, tutorialBattleButton.gameObject));
                    }
                break;
                case 3:
                    // Until step 7 is done, battle is disabled and the pointer targets the map.
                    // After that, the tutorial layer is hidden and battle is enabled with no
                    // pointer.
                    if (!storage.TutorialStepCompleted(7))
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = false;
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayerBehaviour.RenderPointer(7, new PointerTargetEntity(7, mapButton.gameObject));
                        AnalyticsWrapper.TrackV2TutorialStep(22, 0, string.Empty, 0, 0);
                    }
                    else
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayer.NotActive();
                        tutorialBattleButton.interactable = true;
                        AnalyticsWrapper.TrackV2TutorialStep(30, 0, string.Empty, 0, 0);
                    }
                    break;
                case 4:
                    // Until step 8 is done, the pointer targets the map; after that, it targets
                    // edit-deck with battle still disabled. Only when steps 8 and 9 are both done
                    // does the block below hide the tutorial layer and enable battle.
                    if (!storage.TutorialStepCompleted(8))
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = false;
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayerBehaviour.RenderPointer(8, new PointerTargetEntity(8, mapButton.gameObject));
                        AnalyticsWrapper.TrackV2TutorialStep(35, 0, string.Empty, 0, 0);
                    }
                    else
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = false;
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayerBehaviour.RenderPointer(9, new PointerTargetEntity(9, editCurrentDeckButton.gameObject));
                        AnalyticsWrapper.TrackV2TutorialStep(43, 0, string.Empty, 0, 0);
                    }
                    if(storage.TutorialStepCompleted(9) && storage.TutorialStepCompleted(8))
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = true;
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayer.NotActive();
                        AnalyticsWrapper.TrackV2TutorialStep(47, 0, string.Empty, 0, 0);
                    }
                    break;
                 case 5:
                    // Same pattern as case 3, keyed on step 10: pointer at the map first, then the
                    // tutorial layer hidden and battle enabled.
                    if (!storage.TutorialStepCompleted(10))
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        tutorialBattleButton.interactable = false;
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayerBehaviour.RenderPointer(10, new PointerTargetEntity(10, mapButton.gameObject));
                        AnalyticsWrapper.TrackV2TutorialStep(53, 0, string.Empty, 0, 0);
                    }
                    else
                    {
                        tutorialLeagueLayout.Active();
                        tutorialBattleButton.gameObject.Active();
                        mapButton.gameObject.Active();
                        editCurrentDeckButton.gameObject.Active();
                        tutorialLayer.NotActive();
                        tutorialBattleButton.interactable = true;
                        AnalyticsWrapper.TrackV2TutorialStep(61, 0, string.Empty, 0, 0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Passes the step id straight to the tutorial layer.
        /// </summary>
        public void SetReadyRenderStep(int stepId)
        {
            tutorialLayerBehaviour.SetReadyRenderStep(stepId);
        }

        /// <summary>
        /// Shows the league popup and hides it on each emission of the popup's receiver. It returns
        /// that same receiver so the caller can chain on the close.
        /// </summary>
        public IObservable<Unit> RenderLeagueUnkockLayer(PlayerEntity player,
            RankedLeagueEntity entity)
        {
            leagueUnlockLayerBehavior.gameObject.Active();

            var receiver = leagueUnlockLayerBehavior.RenderPopup(player, entity);
            receiver.Subscribe(_ => { 
                leagueUnlockLayerBehavior.gameObject.NotActive();
            });

            return receiver;
        }

        /// <summary>
        /// Sends a rank-up event with the new current rank id, shows the level-up popup, and hides
        /// it on each emission of the returned receiver.
        /// </summary>
        public IObservable<Unit> RenderCollectionUnkockLayer(CollectionRankEntity current, 
            RankedCollectionEntity oldRank, RankedCollectionEntity newRank)
        {
            collectionRankLevelupBehavior.gameObject.Active();
            AnalyticsWrapper.TrackRankUp(current.Current.RankId);

            var receiver = collectionRankLevelupBehavior.RenderPopup(current, 
                oldRank, newRank);

            receiver.Subscribe(_ => { 
                collectionRankLevelupBehavior.gameObject.NotActive();
            });

            return receiver;
        }

        /// <summary>
        /// Completes step 12 before the tutorial layer re-renders, so the render sees it. The first
        /// click also sets the tutorial flag and sends the completion event once. The toggle state
        /// is saved each time.
        /// </summary>
        public void OnArToggleClick()
        {
            var storage = StorageImpl.Instance;
            storage.CompleteTutorialStep(12);
            tutorialLayerBehaviour.Render();
            if (!storage.TutorialComplete)
            {
                storage.TutorialComplete = true;
                AnalyticsWrapper.TrackTutorialComplete();
            }
            storage.ArBattleOn = arToggle.isOn;
        }

        /// <summary>
        /// Shows or hides the whole root canvas.
        /// </summary>
        public void CanvasActive(bool isActive)
        {
            if(isActive)
            {
                layerCanvas.gameObject.Active();
            }
            else
            {
                layerCanvas.gameObject.NotActive();
            }
        }

        /// <summary>
        /// Expects the pager's current cell to carry a CharacterPrefabBehaviour and plays its tap
        /// action.
        /// </summary>
        public void RenderCreatureAction()
        {
            var character = viewPagerLayout.CurrentCell;
            var charBeh = character.GetComponent<CharacterPrefabBehaviour>();
            charBeh.RenderTapAction();
        }

        public Canvas RootCanvas 
        { 
            get
            {
                return layerCanvas;
            }
        }
        
        /// <summary>
        /// Emits Unit after the user taps Retry on the error alert.
        /// </summary>
        public IObservable<Unit> RetryReceiver
        {
            get
            {
                return retrySubject;
            }
        }

        /// <summary>
        /// Emits the creature type id shown after each pager change.
        /// </summary>
        public IObservable<int> ChangeCreatureReceiver
        {
            get 
            {
                return onCurrentCreatureChanged;
            }
        }
        
        /// <summary>
        /// Passed through from the ranked reward layer.
        /// </summary>
        public IObservable<MarkerEntity> OpenClaimReceiver
        {
            get
            {
                return rankedRewardLayerBehaviour.OpenClaimReceiver;
            }
        }

        public IObservable<MarkerEntity> InstantClaimReceiver
        {
            get
            {
                return rankedRewardLayerBehaviour.InstantClaimReceiver;
            }
        }

        /// <summary>
        /// Type id of the cell last handled by OnViewPagerPositionChange, set just before
        /// ChangeCreatureReceiver emits.
        /// </summary>
        public int CurrentCreatureTypeId { get; private set; }

        /// <summary>
        /// Updated only when the pager lands on a locked cell. While an owned cell is shown, it
        /// keeps the value from the last locked cell.
        /// </summary>
        public bool EnoughResource2ForCurrentTypeId { get; private set; }

        /// <summary>
        /// 0 for an owned creature, the unlock price for a locked one.
        /// </summary>
        public int CurrentCreatureResource2Cost { get; private set; }

        /// <summary>
        /// Lets callers reach the reward layer directly.
        /// </summary>
        public RankedRewardLayerBehaviour RankedRewardLayer
        {
            get
            {
                return rankedRewardLayerBehaviour;
            }
        }

        /// <summary>
        /// Permission layers are exposed for other code to show; nothing here drives them.
        /// </summary>
        public PermissionsLayerBehaviour LocationPermissionsLayerBehaviour
        {
            get
            {
                return locationPermissionsLayerBehaviour;
            }
        }

        public PermissionsLayerBehaviour NotifyPermissionsLayerBehaviour
        {
            get
            {
                return notifyPermissionsLayerBehaviour;
            }
        }

        public PermissionsLayerBehaviour CameraPermissionsLayerBehaviour
        {
            get
            {
                return cameraPermissionsLayerBehaviour;
            }
        }

        /// <summary>
        /// Shows or hides the pager without touching its cells.
        /// </summary>
        public void ViewPagerActive(bool isActive)
        {
            if(isActive)
            {
                viewPagerLayout.gameObject.Active();
            }
            else
            {
                viewPagerLayout.gameObject.NotActive();
            }
        }

        /// <summary>
        /// Arrow handlers. The pager moves, and the cell updates only if the pager reports the move
        /// through OnChangeReceiver.
        /// </summary>
        public void OnNextCreatureClick()
        {
            viewPagerLayout.MoveNext();
        }

        public void OnPrevCreatureClick()
        {
            viewPagerLayout.MovePrevious();
        }

        /// <summary>
        /// Shows one less than BattleIdCurrent out of five. For example, battle 3 gives "2 / 5" and
        /// a slider at 0.4. Unity's Slider clamps values outside its range.
        /// </summary>
        void RenderTutorialProgress()
        {
            var value = TutorialScenarios.BattleIdCurrent - 1;
            tutorialProgressBarText.text = value + " / 5";
            tutorialProgressBarSlider.value = value / 5.0f;
        }

        /// <summary>
        /// Index 0 holds the last selected creature when the player still owns it.
        /// </summary>
        private void RenderCreaturesViewPager()
        {
            OnViewPagerPositionChange(0);
        }

        /// <summary>
        /// Runs on every pager move and on the first render. It sets the arrows, then the buttons
        /// for an owned or locked cell, loads the model if the slot is empty, and publishes the
        /// type id last.
        /// </summary>
        private void OnViewPagerPositionChange(int index)
        {
            // Snaps without animation so the shown position matches the cell handled below.
            viewPagerLayout.SwitchToElementInstant(index);
            var cell = viewPagersCells[index];
            var maxIndex = viewPagersCells.Count - 1;

            // The first index shows only the next arrow, the last shows only the previous arrow,
            // and any index between shows both.
            if (0 == index)
            {
                nextCharacterImage.gameObject.Active();
                prevCharacterImage.gameObject.NotActive();
            } 
            else if (maxIndex == index)
            {
                prevCharacterImage.gameObject.Active();
                nextCharacterImage.gameObject.NotActive();
            }
            else
            {
                prevCharacterImage.gameObject.Active();
                nextCharacterImage.gameObject.Active();
            }

            if (null != cell)
            {
                int cellTypeId;
                // Owned creature: battle, map and edit-deck are shown, and the selection is saved
                // both on the server and in local storage.
                if (true == cell.IsExistent())
                {
                    battleButton.gameObject.Active();
                    mapButton.gameObject.Active();
                    editCurrentDeckButton.gameObject.Active();
                    var existent = cell.Existent;
                    var storage = StorageImpl.Instance;
                    // Sent fire-and-forget on a forced thread; the outcome is not awaited, so the
                    // UI goes on at once.
                    RichRx.FireAndForget(Executor.Execute(new PutLscRequest(existent.Id), 
                        forceThread: true));
                    // SortCreatures reads these ids on the next Render to put this creature first.
                    storage.LastSelectedCreatureId = existent.Id;
                    storage.LastSelectedCreatureTypeId = existent.TypeId;

                    cellTypeId = existent.TypeId;
                    CurrentCreatureResource2Cost = 0;
                    // Without a running claim, battle stays visible. With one, battle is replaced
                    // by the claim button.
                    if (null == existent.CurrentClaim)
                    {
                        unlockButton.gameObject.NotActive();
                        claimButton.gameObject.NotActive();
                    }
                    else
                    {
                        battleButton.gameObject.NotActive();
                        unlockButton.gameObject.NotActive();
                        claimButton.gameObject.Active();

                        var catalog = Messages.UnsafeInstance().Catalog;
                        // End time minus now, in RichTime's units. For example, EndsAt 1000 and
                        // now 940 gives a countdown of 60; now 1000 or later shows "Ready".
                        var delta = existent.CurrentClaim.EndsAt - RichTime.UnixTime();
                        var isReady = (0 >= delta);
                        if (isReady)
                        {
                            claimDetailsText.text = catalog.GetString("Ready");
                        }
                        else
                        {
                            claimDetailsText.StartCountdown(delta, "Ready");
                        }
                    }

                    // Once step 11 is done, landing on an owned creature points the tutorial at
                    // the AR toggle.
                    if (storage.TutorialStepCompleted(11))
                    {
                        tutorialLayerBehaviour.Render();
                        tutorialLayerBehaviour.RenderPointer(12, new PointerTargetEntity(12, arToggle.gameObject));
                        AnalyticsWrapper.TrackV2TutorialStep(66, 0, string.Empty, 0, 0);
                    }
                }
                else
                {
                    // Locked creature: owner-only buttons and the deck badge are hidden, and the
                    // unlock button shows the price.
                    battleButton.gameObject.NotActive();
                    mapButton.gameObject.NotActive();
                    editCurrentDeckButton.gameObject.NotActive();
                    claimButton.gameObject.NotActive();
                    editDeckNotifyLayout.NotActive();
                    unlockButton.gameObject.Active();
                    var non = cell.NonExistent;
                    var res2Cost = non.Resource2Cost;
                    cellTypeId = non.TypeId;

                    CurrentCreatureResource2Cost = res2Cost;
                    var catalog = Messages.UnsafeInstance().Catalog;
                    unlockButton.SetText(catalog.GetString("Unlock"));
                    unlockResource2Text.text = res2Cost.ToString();
                    // For example, Resource2 of 150 against a cost of 200 makes the price red and
                    // sets EnoughResource2ForCurrentTypeId to false.
                    unlockResource2Text.color = currentPlayer.Resource2 >= res2Cost ? 
                        Color.white : Color.red;

                    EnoughResource2ForCurrentTypeId = currentPlayer.Resource2 >= res2Cost;
                    var storage = StorageImpl.Instance;
                    // The first time a locked cell is reached, step 11 is completed.
                    if (false == storage.TutorialStepCompleted(11))
                    {
                        storage.CompleteTutorialStep(11);
                        tutorialLayerBehaviour.HideLayerAnimated();
                        tutorialLayerBehaviour.HidePointer();
                    }
                    else
                    {
                        // On later visits the tutorial layer is hidden at once, without the
                        // animation.
                        tutorialLayerBehaviour.HideLayerNoDelay();
                    }
                }
                
                // Models are created only when the pager slot is empty. The fetch is asynchronous,
                // and PlaceAt uses the captured index even if the user has swiped away since.
                if (true == viewPagerLayout.IsEmptyAt(index))
                {
                    var creaTypeId = cellTypeId;
                    Creatures.FetchCreatureModelById(creaTypeId)
                        .Subscribe((resource) => {
                        var model = resource;
                        viewPagerLayout.PlaceAt(Instantiate(model), index);
                    });
                }

                // Upper-cased type name of the shown creature.
                creatureTypeText.text = Creatures.FetchNameByTypeId(cellTypeId).ToUpper();
                CurrentCreatureTypeId = cellTypeId;
                // Emitted after CurrentCreatureTypeId is set, so subscribers that read the
                // property see the new value.
                onCurrentCreatureChanged.OnNext(cellTypeId);
            }
        }

        /// <summary>
        /// Order: the last selected owned creature first (when its id is nonzero and still owned),
        /// then the other owned creatures in list order, then types the player owns none of.
        /// Example: owned 4 (type A), 7 (type B) and 9 (type A) with last selected 9, and types A,
        /// B, C, give cells 9, 4, 7, C.
        /// </summary>
        private List<CreatureViewPagerCell> SortCreatures(CreaturesListEntity creatures,
            CreaturesTypesListEntity types)
        {
            var storage = StorageImpl.Instance;
            var lastSelcted = storage.LastSelectedCreatureId;
            var pagersCells = new List<CreatureViewPagerCell>();
            // A stored id of 0 means no creature was saved, so the plain order below is used.
            if (0 != lastSelcted && true == creatures.Creatures.Exists(c => {
                    return c.Id == lastSelcted;
                }))
            {
                var lastSelectedCreature = creatures.Creatures.First(
                    c => c.Id == lastSelcted);
                var sortedCreatures = creatures.Creatures
                    .Where(c => false == (c.Id == lastSelcted))
                    .ToArray();
                pagersCells.Add(new CreatureViewPagerCell(lastSelectedCreature, null));
                if (false == sortedCreatures.IsNullOrEmpty())
                {
                    foreach (var creature in sortedCreatures)
                    {
                        pagersCells.Add(new CreatureViewPagerCell(creature, null));
                    }
                }
            }
            else
            {
                foreach (var creature in creatures.Creatures)
                {
                    pagersCells.Add(new CreatureViewPagerCell(creature, null));
                }
            } 

            // Every cell so far is an owned one, so Existent is non-null here. ToArray fixes the
            // result before the locked cells are added.
            var others = types.CreaturesTypes.Where(
                    t => false == pagersCells.Exists(c => 
                        c.Existent.TypeId == t.TypeId)
                ).ToArray();
            foreach (var other in others)
            {
                pagersCells.Add(new CreatureViewPagerCell(null, other));
            }

            // Passes the type ids in cell order to the pager, so pager positions line up with
            // viewPagersCells indexes.
            var sequence = pagersCells.Select(item => 
                null != item.Existent ? 
                item.Existent.TypeId :
                item.NonExistent.TypeId
            ).ToArray();
            viewPagerLayout.Sort(sequence);

            return pagersCells;
        }

        /// <summary>
        /// Hides the deck badge, then asks the server for the player's abilities and counts ids
        /// missing from the stored current deck. For example, stored {1, 2} against server {1, 2,
        /// 3, 5} shows "2".
        /// </summary>
        void TryUpdateCollectionNotify()
        {
            editDeckNotifyLayout.NotActive();
            var request = new GetSelfAbilitiesRequest();
            var storage = StorageImpl.Instance;

            Executor.Execute(request, forceThread: true)
                .Subscribe(ax => {
                    var currentIds = storage.CurrentAbilitiesIds;
                    var otherIds = ax.Abilities.Select(a => a.Id);
                    var diff = otherIds.Where(x => false == currentIds.Contains(x)).ToList();
                    // The badge appears only if the edit-deck button is active when the response
                    // arrives; a zero difference keeps it hidden.
                    if(editCurrentDeckButton.gameObject.activeSelf && 0 < diff.CountSafe())
                    {
                        editDeckNotifyLayout.Active();
                        editDeckNotifyText.text = diff.CountSafe().ToString();
                    }
                },
                ex => {
                    // Suppress error:
                    // can't load abilities
                });
        }

        /// <summary>
        /// Hides the rewards badge, then shows the collectable count when the server answer has
        /// any; a count of 0 or an error keeps it hidden.
        /// </summary>
        void TryUpdateRewardsNotify()
        {
            notifyRewardsLayout.NotActive();
            var request = new GetSelfRewardsRequest();
            Executor.Execute(request, forceThread: true)
                .Subscribe(rx => 
                {
                    var available = RichRewardsListEntity.CountCollectable(rx);
                    if (0 != available)
                    {
                        notifyRewardsLayout.Active();
                        notifyRewardsCountText.text = available.ToStringNullOk();
                    }
                },
                ex => 
                {
                    // Suppress error:
                    // can't load rewards
                }
            );
        }
        /// <summary>
        /// Passes the refresh on to the background layer.
        /// </summary>
        public void RefreshBackground()
        {
            backgroundLayerBehaviour.Refresh();
        }
        /// <summary>
        /// Emits a retry only while an alert created by RenderError still exists, then destroys
        /// that alert.
        /// </summary>
        void OnAlertRetryClick()
        {
            if(null != currentAlertLayer)
            {
                Destroy(currentAlertLayer);
                retrySubject.OnNext(Unit.Default);
            }
        }

        void OnRankedRewardCloseClick(Unit unit)
        {
            rankedRewardLayerBehaviour.gameObject.NotActive();
        }

        /// <summary>
        /// Closes the reward layer and loads the purchases scene when the layer emits on
        /// ClaimNoResource2Receiver.
        /// </summary>
        void OnRankedRewardNoResource2Click(RankedRewardLayerBehaviour.InnerMarkerDef markerDef)
        {
            rankedRewardLayerBehaviour.gameObject.NotActive();
            HudStateController.LoadScene(typeof(Purchases.PurchasesBehaviour));
        }

        /// <summary>
        /// Pager cell holding either an owned creature or a creature type. SortCreatures sets
        /// exactly one of the two each time.
        /// </summary>
        public class CreatureViewPagerCell
        {
            private readonly CreatureEntity existent;
            private readonly CreatureTypeEntity nonExistent;

            public CreatureViewPagerCell(CreatureEntity existent,
                CreatureTypeEntity nonExistent)
            {
                this.existent = existent;
                this.nonExistent = nonExistent;
            }

            public CreatureEntity Existent
            {
                get
                {
                    return existent;
                }
            }

            public CreatureTypeEntity NonExistent
            {
                get
                {
                    return nonExistent;
                }
            }
            
            public bool IsExistent()
            {
                // The cast to object forces a reference comparison, bypassing any == overload on
                // CreatureEntity.
                return null != (object)existent;
            }
        }
    }
}
