/*
 * Unity screen for editing which abilities a creature has equipped. A top row shows the selected
 * abilities plus empty slots up to the creature's maximum, and a collection below shows the rest.
 * Refresh loads player resources and the creature's saved selection, shows a spinner, then fetches
 * the abilities and hands them to Render to build both rows. Card clicks go through
 * OnAbilityClick. While an ability is held from Select, clicking an empty slot or a deck card
 * swaps it into the deck, then Deselect rebuilds only the collection and saves quietly. Back saves
 * with feedback, and the parent learns of back, details and upgrade through the three observables.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UniRx;

using UnityEngine;
using UnityEngine.UI;

using NGettext;

using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Purchases;
using TelsaFen.MeldaVel.Client.Scenes.Abilities.Views;
using TelsaFen.MeldaVel.Client.Scenes.Ranks.Views;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Players;


namespace TelsaFen.MeldaVel.Client.Scenes.Abilities
{
    public class EditLayerBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Padding value from CompleteAsUnselected; RenderSelected draws an empty, clickable slot
        /// for every entry equal to it.
        /// </summary>
        private const long UnselectedAbilityId = -1;
        /// <summary>
        /// Each subject is exposed read-only through the matching Receiver property, so only this
        /// class can push events.
        /// </summary>
        private readonly ISubject<Unit>                        onBackSubject = new Subject<Unit>();
        private readonly ISubject<AbilityEntity>               onDetailsSubject = new Subject<AbilityEntity>();
        private readonly ISubject<AbilityEntity>               onUpgradeSubject = new Subject<AbilityEntity>();
        [SerializeField] private Text                         deckNameText;
        [SerializeField] private GameObject                   currentDeckLayout;
        [SerializeField] private Image                        collectionDeckNoticeBg;
        [SerializeField] private Text                         collectionDeckNoticeText;
        [SerializeField] private GameObject                   collectionDeckLayout;
        [SerializeField] private GameObject                   contentScrollViewLayout;
        [SerializeField] private GameObject                   innerContentScrollViewLayout;
        [SerializeField] private StandardCardViewBehaviour    preSelectedCardBehaviour;
        [SerializeField] private GameObject                   infProgressLayout;
        [SerializeField] private TutorialLayerBehaviour       tutorialLayerbehaviour; 
        [SerializeField] private Text                         resource1Text;
        [SerializeField] private Text                         resource2Text;
        /// <summary>
        /// Ability ids in the deck, drawn by RenderSelected in list order; Refresh replaces it from
        /// the creature, and TrySaveCurrentSelection sends it to the server.
        /// </summary>
        private List<long>                                    currentSelection = new List<long>();
        /// <summary>
        /// Select sets this and currentSelectedAbility together, and Deselect clears both; the
        /// click handlers need both before they swap a card into the deck.
        /// </summary>
        private bool                                          isSelectView = false;
        private AbilityEntity                                 currentSelectedAbility = null;
        private CreatureEntity                                currentCreature = null;
        /// <summary>
        /// Deep copy of the last fetched list, so Deselect can rebuild the collection with no
        /// network call.
        /// </summary>
        private AbilitiesListEntity                           currentAbilities = null;
        /// <summary>
        /// Set by RenderError; the Cancel and Retry handlers do nothing once it is null.
        /// </summary>
        private GameObject                                    currentAlertLayer;
        /// <summary>
        /// Slot count taken from the creature's spec in Refresh; CompleteAsUnselected pads the deck
        /// up to it.
        /// </summary>
        private int                                           maxAbilities;


        private void OnEnable()
        {
            // Runs each time the layer is shown, so the heading follows the current language
            // catalog; cards that already exist get their new-badges refreshed.
            var catalog = Messages.UnsafeInstance().Catalog;
            collectionDeckNoticeText.text = catalog.GetString("Your Collection").ToUpper();
            RefreshDeckNewNotices();
        }


        private void OnDisable()
        {
            // The tutorial layer is optional in the scene, so it is cleared only when it is
            // assigned.
            if (null != tutorialLayerbehaviour)
            {
                tutorialLayerbehaviour.CleanRootSteps();
                tutorialLayerbehaviour.HideLayerNoDelay();
            }
        }


        public IObservable<Unit> BackReceiver { get { return onBackSubject; } }
        public IObservable<AbilityEntity> DetailsReceiver { get { return onDetailsSubject; } }
        public IObservable<AbilityEntity> UpgradeReceiver { get { return onUpgradeSubject; } }


        /// <summary>
        /// Non-silent save: a spinner shows, BackReceiver fires only after the server accepts, and
        /// a failure opens the error alert instead.
        /// </summary>
        public void OnBackButtonClick()
        {
            TrySaveCurrentSelection(false);
        }


        public void OnAddResourcesClick()
        {
            HudStateController.LoadScene(typeof(PurchasesBehaviour));
        }


        private void OnEmptySlotCardItemClick(GameObject cell)
        {
            // Acts only while an ability is held and that ability is not in the deck yet, so an
            // ability never fills two slots.
            if (isSelectView && null != currentSelectedAbility)
            {
                if (!currentSelection.Contains(currentSelectedAbility.Id))
                {
                    // The slot index is read before the cell is destroyed so the new card takes
                    // the empty slot's place in the row.
                    var selectedCellIndex = cell.transform.GetSiblingIndex();
                    UnityEngine.Object.Destroy(cell);
                    var selectedCell = StandardCardViewBehaviour.NewInstance(currentSelectedAbility, false);
                    selectedCell.transform.SetParent(this.currentDeckLayout.transform, true);
                    selectedCell.transform.localScale = Vector3.one;
                    selectedCell.transform.SetSiblingIndex(selectedCellIndex);
                    var selectedCardPosition = selectedCell.transform.localPosition;
                    // Z is reset to zero so the reparented card sits flat on the layout plane.
                    selectedCell.transform.localPosition = new Vector3(selectedCardPosition.x, selectedCardPosition.y, 0);
                    var selectedCardBehaviour = selectedCell.GetComponent<StandardCardViewBehaviour>();
                    if (null != selectedCardBehaviour)
                    {
                        // The new deck card is wired like every other card, so it can be swapped
                        // out or opened again later.
                        selectedCardBehaviour.OnClickReceiver.Subscribe(OnAbilityClick);
                    }
                    this.currentSelection.Add(currentSelectedAbility.Id);
                    // Leaves select mode, rebuilds the collection without the placed ability, and
                    // saves the new deck silently.
                    this.Deselect();
                }
            }
        }


        public void TryRefreshUnsafe()
        {
            // With a known creature, the whole creature list is fetched again and matched by id.
            // If the creature is no longer there, FirstOrDefault yields null and Refresh keeps the
            // old creature and selection.
            if (null != currentCreature)
            {
                Executor.Execute<CreaturesListEntity>(new GetSelfCreaturesRequest(), true).Subscribe(
                    r =>
                    {
                        var creature = r.Creatures.FirstOrDefault(c => c.Id == currentCreature.Id);
                        Refresh(creature);
                    },
                    HandleException);
            }
            else
            {
                Refresh(currentCreature);
            }
        }

        /// <summary>
        /// Issues two separate requests: player resources fill the two counters, and the ability
        /// list goes to Render once it arrives. The creature and the spinner are set in between, so
        /// currentCreature and maxAbilities are ready before Render runs.
        /// </summary>
        public void Refresh(CreatureEntity creature)
        {
            Executor.Execute<PlayerEntity>(new GetSelfRequest(), true).Subscribe(
                r =>
                {
                    resource1Text.text = r.Resource1.ToString();
                    resource2Text.text = r.Resource2.ToString();
                },
                HandleException);

            var storageImpl = StorageImpl.Instance;
            // The tutorial overlay is hidden while the optimize step is still open.
            if (!storageImpl.TutorialStepCompleted(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_OPTIMIZE))
            {
                tutorialLayerbehaviour.HideLayerNoDelay();
            }

            if (null != creature)
            {
                currentCreature = creature;
                maxAbilities = creature.Spec.Root.MaxSkills;
                deckNameText.text = Creatures.FetchNameByTypeId(creature.TypeId).ToUpper();
                // A creature with no active abilities leaves the earlier selection as it was,
                // instead of clearing it.
                if (!creature.ActiveAbilities.IsNullOrEmpty())
                {
                    currentSelection = new List<long>(creature.ActiveAbilities);
                }
            }
            RenderProgress();
            Executor.Execute<AbilitiesListEntity>(new GetSelfAbilitiesRequest(), true).Subscribe(
                ax =>
                {
                    Render(ax);
                },
                HandleException);
        }


        public void RenderProgress()
        {
            // Spinner on, content hidden; Render reverses both once data arrives.
            new[] { infProgressLayout }.Active();
            new[] { contentScrollViewLayout }.NotActive();
        }


        public void RenderError(string message)
        {
            new[] { infProgressLayout, contentScrollViewLayout }.NotActive();
            var catalog = Messages.UnsafeInstance().Catalog;
            // Cancel closes the alert and leaves the screen through BackReceiver; Retry closes it
            // and runs Refresh again with the same creature.
            var alertActions = new Dictionary<string, Action>() { { catalog.GetString("Cancel"), OnAlertCancelClick }, { catalog.GetString("Retry"), OnAlertRetryClick } };
            currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
            AlertLayerBehaviour.ApplyText(currentAlertLayer, message);
            AlertLayerBehaviour.ApplyActions(currentAlertLayer, alertActions);
        }


        /// <summary>
        /// Enters select mode. The collection and its notice are hidden, the chosen ability is
        /// shown on the pre-selected card, and deck cards start their animation as drop targets.
        /// </summary>
        public void Select(AbilityEntity entity)
        {
            this.isSelectView = true;
            this.currentSelectedAbility = entity;
            new[] { this.collectionDeckLayout, this.collectionDeckNoticeText.gameObject, this.collectionDeckNoticeBg.gameObject }.NotActive();
            new[] { this.preSelectedCardBehaviour.gameObject }.Active();
            CurrentDeckAnimationActive(true);
            StandardCardViewBehaviour.ApplyContent(this.preSelectedCardBehaviour.gameObject, entity, false);

            // The pre-selected card itself stays still; only the deck cards animate.
            preSelectedCardBehaviour.ActiveAnimator(false);

            // Puts the scroll content's vertical position back to zero and keeps x, so the deck
            // row is in view while choosing a slot.
            var innerRect = innerContentScrollViewLayout.GetComponent<RectTransform>();
            if (null != innerRect)
            {
                var x = innerRect.transform.localPosition.x;
                innerRect.transform.localPosition = new Vector3(x, 0, 0);
            }
        }


        /// <summary>
        /// Render runs as a local refresh: the deck row keeps its cells, including any card just
        /// swapped in, and only the collection is rebuilt. The silent save that follows neither
        /// shows errors nor leaves the screen.
        /// </summary>
        public void Deselect()
        {
            this.isSelectView = false;
            this.currentSelectedAbility = null;
            new[] { this.collectionDeckLayout, this.collectionDeckNoticeText.gameObject, this.collectionDeckNoticeBg.gameObject }.Active();
            new[] { this.preSelectedCardBehaviour.gameObject }.NotActive();
            Render(currentAbilities, true);
            TrySaveCurrentSelection(true);
        }


        /// <summary>
        /// Called by name through Invoke shortly after Render, and only while the tutorial as a
        /// whole is unfinished.
        /// </summary>
        public void TryInitTutorial()
        {
            var storageImpl = StorageImpl.Instance;
            if (!storageImpl.TutorialComplete)
            {
                tutorialLayerbehaviour.InitializeRootSteps(TutorialScenarios.DeckTutorialSteps());
                TryUpdateDeck1Tutorial(CurrentAbilities);
                tutorialLayerbehaviour.Render();
            }
        }


        public bool CurrentSelectionContains(long abilityId)
        {
            return currentSelection.Contains(abilityId);
        }


        public AbilitiesListEntity CurrentAbilities { get { return currentAbilities; } }


        public CreatureEntity CurrentCreature { get { return currentCreature; } }


        /// <summary>
        /// Called repeatedly by name through InvokeRepeating from Render.
        /// </summary>
        private void FitContentByHeight()
        {
            RichTransform.FitContentByHeight(innerContentScrollViewLayout.transform as RectTransform);
        }


        /// <summary>
        /// Works on a deep clone, so sorting does not reorder the caller's list. The collection is
        /// built in three passes, each sorted by Id. First come usable abilities that are not in
        /// the deck and whose type is allowed. Then come abilities of a disallowed type, marked
        /// unavailable. Last come NonExistentOpt entries, made with the flag set to true and also
        /// unavailable. Example: abilities 5, 2 and 9, deck [9], type of 2 disallowed: the
        /// collection shows 5, then 2 greyed out.
        /// </summary>
        private void Render(AbilitiesListEntity abilities, bool isLocalRefresh = false)
        {
            currentAbilities = abilities.DeepClone();

            new[] { infProgressLayout, preSelectedCardBehaviour.gameObject }.NotActive();
            new[] { contentScrollViewLayout, collectionDeckLayout, collectionDeckNoticeText.gameObject }.Active();

            if (!isLocalRefresh)
            {
                // A full render wipes the deck row because RenderSelected redraws it; a local
                // refresh keeps it.
                currentDeckLayout.transform.ClearUnsafe();
            }
            collectionDeckLayout.transform.ClearUnsafe();

            // Matched against each ability's TypeId, not its Id.
            var invalidSkillIds = currentCreature.Spec.Root.InvalidSkills;
            int availableAbilityCount = 0;

            if (!currentAbilities.Abilities.IsNullOrEmpty())
            {
                currentAbilities.Abilities.Sort((a, b) => a.Id.CompareTo(b.Id));
                foreach (var it in currentAbilities.Abilities)
                {
                    if (!currentSelection.Contains(it.Id) && !invalidSkillIds.Contains(it.TypeId))
                    {
                        var cell = StandardCardViewBehaviour.NewInstance(it, false);
                        cell.transform.SetParent(this.collectionDeckLayout.transform, true);
                        cell.transform.localScale = Vector3.one;
                        var cellPosition = cell.transform.localPosition;
                        cell.transform.localPosition = new Vector3(cellPosition.x, cellPosition.y, 0);
                        // Counted in all three passes, so the collection hides only when no card
                        // of any kind was added.
                        availableAbilityCount++;
                        var cardView = cell.GetComponent<StandardCardViewBehaviour>();
                        if (null != cardView)
                        {
                            cardView.OnClickReceiver.Subscribe(OnAbilityClick);
                        }
                    }
                }
                foreach (var it in currentAbilities.Abilities)
                {
                    if (!currentSelection.Contains(it.Id) && invalidSkillIds.Contains(it.TypeId))
                    {
                        var cell = StandardCardViewBehaviour.NewInstance(it, false);
                        cell.transform.SetParent(this.collectionDeckLayout.transform, true);
                        cell.transform.localScale = Vector3.one;
                        var cellPosition = cell.transform.localPosition;
                        cell.transform.localPosition = new Vector3(cellPosition.x, cellPosition.y, 0);
                        availableAbilityCount++;
                        var cardView = cell.GetComponent<StandardCardViewBehaviour>();
                        if (null != cardView)
                        {
                            cardView.OnClickReceiver.Subscribe(OnAbilityClick);
                            cardView.SetAvailable(false);
                        }
                    }
                }
                // Sits inside the Abilities check, so these entries appear only when Abilities has
                // at least one item.
                if (!currentAbilities.NonExistentOpt.IsNullOrEmpty())
                {
                    currentAbilities.NonExistentOpt.Sort((a, b) => a.Id.CompareTo(b.Id));
                    foreach (var it in currentAbilities.NonExistentOpt)
                    {
                        if (!currentSelection.Contains(it.Id) && !invalidSkillIds.Contains(it.TypeId))
                        {
                            var cell = StandardCardViewBehaviour.NewInstance(it, true);
                            cell.transform.SetParent(this.collectionDeckLayout.transform, true);
                            cell.transform.localScale = Vector3.one;
                            var cellPosition = cell.transform.localPosition;
                            cell.transform.localPosition = new Vector3(cellPosition.x, cellPosition.y, 0);
                            availableAbilityCount++;
                            var cardView = cell.GetComponent<StandardCardViewBehaviour>();
                            if (null != cardView)
                            {
                                cardView.OnClickReceiver.Subscribe(OnAbilityClick);
                                cardView.SetAvailable(false);
                            }
                        }
                    }
                }
                if (availableAbilityCount == 0)
                {
                    new[] { collectionDeckLayout, collectionDeckNoticeText.gameObject, collectionDeckNoticeBg.gameObject }.NotActive();
                }

                // A full render draws the deck row; a local refresh only stops the drop-target
                // animation started by Select.
                if (!isLocalRefresh)
                    RenderSelected(currentSelection, currentAbilities.Abilities);
                else
                    CurrentDeckAnimationActive(false);

                // Invoke and InvokeRepeating find methods by their string names, so these strings
                // must match if the methods are renamed.
                Invoke("TryInitTutorial", 0.1f);
            }
            // Starts a repeating fit of the scroll content's height every 0.1 s after a 1 s delay,
            // even when there were no abilities to show.
            InvokeRepeating("FitContentByHeight", 1.0f, 0.1f);
        }


        /// <summary>
        /// Pads the selection to maxAbilities, then draws a card or an empty slot for each entry in
        /// order. Example: max 4 and selection [7, 3] give [7, 3, -1, -1], so two cards then two
        /// empty slots. A selection longer than max is drawn in full.
        /// </summary>
        private void RenderSelected(List<long> current, List<AbilityEntity> abilities)
        {
            var complete = CompleteAsUnselected(current, maxAbilities);
            foreach (var it in complete)
            {
                if (it == UnselectedAbilityId)
                {
                    var cell = EmptyCardViewBehaviour.NewInstance();
                    cell.transform.SetParent(this.currentDeckLayout.transform);
                    cell.transform.localScale = Vector3.one;
                    var cellPosition = cell.transform.localPosition;
                    cell.transform.localPosition = new Vector3(cellPosition.x, cellPosition.y, 0);
                    var cardView = cell.GetComponent<EmptyCardViewBehaviour>();
                    if (null != cardView)
                    {
                        cardView.OnClickReceiver.Subscribe(OnEmptySlotCardItemClick);
                    }
                }
                else
                {
                    // Every selected id must be present in abilities, because First throws when
                    // nothing matches.
                    var findOpt = abilities.First(a => a.Id == it);
                    var cell = StandardCardViewBehaviour.NewInstance(findOpt, false);
                    cell.transform.SetParent(this.currentDeckLayout.transform);
                    cell.transform.localScale = Vector3.one;
                    var cellPosition = cell.transform.localPosition;
                    cell.transform.localPosition = new Vector3(cellPosition.x, cellPosition.y, 0);
                    var cardView = cell.GetComponent<StandardCardViewBehaviour>();
                    if (null != cardView)
                    {
                        cardView.OnClickReceiver.Subscribe(OnAbilityClick);
                    }
                }
            }
        }


        /// <summary>
        /// For each ability, the pointer for the upgrade step goes to the card of an ability whose
        /// id is missing from the stored CurrentAbilitiesIds. Then the optimize pointer goes to the
        /// first ability that can be upgraded; the loop stops there after logging the analytics
        /// step.
        /// </summary>
        private void TryUpdateDeck1Tutorial(AbilitiesListEntity abilities)
        {
            foreach (var ab in abilities.Abilities)
            {
                // The card list is collected again on every pass, from both rows under the scroll
                // content.
                var abilityCards = contentScrollViewLayout.transform.GetComponentsInChildren<StandardCardViewBehaviour>().ToList<StandardCardViewBehaviour>();
                // True once stack size has reached the next rank's. Example: next rank needs 3;
                // stack 3 qualifies, stack 2 does not.
                var canUpgrade = (null != ab.NextRank) && !(ab.StackSize < ab.NextRank.StackSize);

                if (!StorageImpl.Instance.TutorialStepCompleted(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_UPGRADE))
                {
                    var isNew = !StorageImpl.Instance.CurrentAbilitiesIds.Contains(ab.Id);
                    // isNew is fixed for this ability, so Find returns null for any ability that
                    // is already stored.
                    var newAbilityCard = abilityCards.Find(o => null != o.CurrentAbility && isNew && o.CurrentAbility.Id == ab.Id);
                    if (newAbilityCard != null)
                    {
                        tutorialLayerbehaviour.SetReadyRenderStep(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_UPGRADE);
                        tutorialLayerbehaviour.RenderPointer(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_UPGRADE, new PointerTargetEntity(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_UPGRADE, newAbilityCard.gameObject));
                    }
                }
                else if (StorageImpl.Instance.TutorialStepCompleted(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_UPGRADE) && TutorialScenarios.BattleIdCurrent == 2)
                {
                    tutorialLayerbehaviour.HideLayerNoDelay();
                    tutorialLayerbehaviour.HidePointer();
                }

                if (canUpgrade)
                {
                    // Matched by the current spec id, so it points at the first card sharing that
                    // spec, not necessarily this ability's own card.
                    var availableOptimizeCard = abilityCards.Find(o => null != o.CurrentAbility && o.CurrentAbility.Spec.Current.Id == ab.Spec.Current.Id);
                    tutorialLayerbehaviour.SetReadyRenderStep(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_OPTIMIZE);
                    tutorialLayerbehaviour.RenderPointer(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_OPTIMIZE, new PointerTargetEntity(TutorialStepIds.TUTORIAL_STEP_AVAILABLE_ABILITY_OPTIMIZE, availableOptimizeCard.gameObject));
                    AnalyticsWrapper.TrackV2TutorialStep(TutorialStepV2.TUTORIAL_STEP_V2_SKILLS_IN_SQUAD_PAGE_COMPLETION);
                    break;
                }
            }
        }


        private void RefreshDeckNewNotices()
        {
            // Empty slots have no StandardCardViewBehaviour and are skipped by the null checks
            // below.
            var currentDeckChildren = currentDeckLayout.transform.GetChildren();
            var collectionDeckChildren = collectionDeckLayout.transform.GetChildren();
            foreach (var childGo in currentDeckChildren)
            {
                var cardBehaviour = childGo.GetComponent<StandardCardViewBehaviour>();
                if (null != cardBehaviour)
                {
                    cardBehaviour.RefreshNewNotice();
                }
            }
            foreach (var childGo in collectionDeckChildren)
            {
                var cardBehaviour = childGo.GetComponent<StandardCardViewBehaviour>();
                if (null != cardBehaviour)
                {
                    cardBehaviour.RefreshNewNotice();
                }
            }
        }


        /// <summary>
        /// Checked in order. Clicking the held ability again cancels select mode. In select mode,
        /// clicking a card that is already in the deck replaces it with the held ability. Otherwise
        /// an upgradable card goes to UpgradeReceiver and any other card to DetailsReceiver.
        /// </summary>
        private void OnAbilityClick(StandardCardViewBehaviour behaviour)
        {
            var ability = behaviour.CurrentAbility;
            var canUpgrade = (null != ability.NextRank) && (!(ability.StackSize < ability.NextRank.StackSize));
            var isCurrent = (null != currentSelectedAbility) && (ability.Id == currentSelectedAbility.Id);
            var isSelected = currentSelection.Contains(ability.Id);
            if (isCurrent)
            {
                Deselect();
            }
            else if (isSelected && isSelectView && null != currentSelectedAbility)
            {
                // The swap happens only if the held ability is not already in the deck, so no id
                // appears twice in currentSelection.
                if (!currentSelection.Contains(currentSelectedAbility.Id))
                {
                    var selectedCardIndex = behaviour.gameObject.transform.GetSiblingIndex();
                    // The replaced id is taken out of the selection before the new one is added,
                    // so the deck size stays the same.
                    currentSelection.Remove(behaviour.CurrentAbility.Id);
                    UnityEngine.Object.Destroy(behaviour.gameObject);
                    var selectedCell = StandardCardViewBehaviour.NewInstance(currentSelectedAbility, false);
                    selectedCell.transform.SetParent(this.currentDeckLayout.transform, true);
                    selectedCell.transform.localScale = Vector3.one;
                    selectedCell.transform.SetSiblingIndex(selectedCardIndex);
                    var selectedCardPosition = selectedCell.transform.localPosition;
                    selectedCell.transform.localPosition = new Vector3(selectedCardPosition.x, selectedCardPosition.y, 0);
                    var selectedCardBehaviour = selectedCell.GetComponent<StandardCardViewBehaviour>();
                    if (null != selectedCardBehaviour)
                    {
                        selectedCardBehaviour.OnClickReceiver.Subscribe(OnAbilityClick);
                    }
                    this.currentSelection.Add(currentSelectedAbility.Id);
                    this.Deselect();
                }
            }
            else if (canUpgrade)
            {
                // The tutorial moves to its next tip before the parent is told to open another
                // view.
                tutorialLayerbehaviour.RenderNexTip();
                onUpgradeSubject.OnNext(ability);
            }
            else
            {
                tutorialLayerbehaviour.RenderNexTip();
                onDetailsSubject.OnNext(ability);
            }
        }


        private void OnAlertCancelClick()
        {
            // The check stops a second click from re-emitting back after the alert has already
            // been removed.
            if (null != currentAlertLayer)
            {
                UnityEngine.Object.Destroy(currentAlertLayer);
                onBackSubject.OnNext(Unit.Default);
            }
        }


        private void OnAlertRetryClick()
        {
            if (null != currentAlertLayer)
            {
                UnityEngine.Object.Destroy(currentAlertLayer);
                // Reloads with the same creature, which may be null before the first load.
                Refresh(currentCreature);
            }
        }


        /// <summary>
        /// Starts or stops the animation of every real card in the deck row; empty slots are
        /// skipped.
        /// </summary>
        private void CurrentDeckAnimationActive(bool isActive)
        {
            var currentDeckChildren = currentDeckLayout.transform.GetChildren();
            if (!currentDeckChildren.IsNullOrEmpty())
            {
                foreach (var childGo in currentDeckChildren)
                {
                    var cardBehaviour = childGo.GetComponent<StandardCardViewBehaviour>();
                    if (null != cardBehaviour)
                    {
                        cardBehaviour.ActiveAnimator(isActive);
                        // Stopped cards are reset to no rotation, so they do not stay at the angle
                        // where the animation left them.
                        if(!isActive)
                            cardBehaviour.gameObject.transform.localRotation = Quaternion.identity;
                    }
                }
            }
        }


        /// <summary>
        /// Returns a new list, so the caller's selection is never padded. When the selection
        /// already holds max or more ids, difference is zero or negative and nothing is added.
        /// </summary>
        private List<long> CompleteAsUnselected(List<long> selection, int max)
        {
            var result = new List<long>(selection);
            var difference = max - result.CountSafe();
            if (difference > 0)
            {
                for (var i = 0; i < difference; i++)
                {
                    result.Add(UnselectedAbilityId);
                }
            }
            return result;
        }


        private void TrySaveCurrentSelection(bool isSilent)
        {
            if (!isSilent)
            {
                RenderProgress();
            }
            // The edit goes on a deep clone, so currentCreature is unchanged whether the request
            // succeeds or fails.
            var creature = currentCreature.DeepClone();
            creature.ActiveAbilities = new List<long>(currentSelection);
            Executor.Execute<CreatureEntity>(new PutCreatureRequest(creature.Id, creature), true).Subscribe(
                r =>
                {
                    // Silent saves come from Deselect and neither leave the screen nor report
                    // errors; non-silent saves come from the back button.
                    if (!isSilent)
                    {
                        onBackSubject.OnNext(Unit.Default);
                    }
                },
                ex =>
                {
                    if (!isSilent)
                    {
                        HandleException(ex);
                    }
                });
        }


        private void HandleException(Exception ex)
        {
            // Every failed request on this screen ends here and opens the alert with Cancel and
            // Retry.
            RenderError(HttpException.DefaultMessage(ex, Messages.UnsafeInstance().Catalog));
        }
    }
}
