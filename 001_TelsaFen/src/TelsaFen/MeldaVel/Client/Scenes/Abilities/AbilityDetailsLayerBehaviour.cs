/*
 * Shows a detail card for one ability and lets the player upgrade it or add it to a deck. Render
 * fills every label, picks the rarity and type visuals, sets up the upgrade section and rebuilds
 * the effect rows. Render runs again after each upgrade, resource refresh or request error, so it
 * must give the same result however many times it is called. An upgrade click either opens the
 * buy-gold popup or sends the upgrade request and then replays the card and effect animations.
 * Back and action clicks are sent out through BackReceiver and ActionReceiver, and the tutorial
 * layer is driven from Render and the click handlers.
 */
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Models.Entities;
using TelsaFen.MeldaVel.Client.Scenes.Abilities.Views;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Battle;
using TelsaFen.MeldaVel.Client.Net.Http;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities
	{
	public class AbilityDetailsLayerBehaviour : MonoBehaviour
		{
        /// <summary>
        /// Key in the rank diff maps that applies to every effect. It is checked before the
        /// per-effect key, so when both keys exist the shared one wins.
        /// </summary>
        private const int AnyEffectId = -1;
        /// <summary>
        /// Delay before PlayUpgradeFx shows the upgrade effect. It is waited in real time, so
        /// Time.timeScale does not stretch it.
        /// </summary>
        private const float UpgradeFxDelay = 0.33f;

		/// <summary>
		/// After Render exactly one of the three rarity backgrounds and body layouts is active:
		/// rarity 1, rarity 2, or the third set for any other RarityId.
		/// </summary>
		[SerializeField] private Image r1BgImage;
		[SerializeField] private Image r2BgImage;
		[SerializeField] private Image r3BgImage;
		[SerializeField] private Text resource1Text;
		[SerializeField] private Text resource2Text;
		[SerializeField] private Text titleText;
		[SerializeField] private Text rankTitleText;
		[SerializeField] private Text rankText;
		[SerializeField] private Text upgradeDescText;
		[SerializeField] private Text descText;
		[SerializeField] private Text rarityTitleText;
		[SerializeField] private Text rarityValueText;
		[SerializeField] private Text typeTitleText;
		[SerializeField] private Text typeText;
		[SerializeField] private Text resourceCostText;
		[SerializeField] private Button upgradeButton;
		[SerializeField] private Button actionButton;
		[SerializeField] private Text upgradeButtonNoticeText;
		[SerializeField] private Text upgradePriceText;
		[SerializeField] private GameObject effectsContentLayout;
		[SerializeField] private GameObject cardLayout;
		[SerializeField] private GameObject r1CardBodyLayout;
		[SerializeField] private GameObject r2CardBodyLayout;
		[SerializeField] private GameObject r3CardBodyLayout;
		/// <summary>
		/// Render hides all three effects. The one matching the rarity is kept in
		/// currentUpgradeEffect and replayed by PlayUpgradeFx.
		/// </summary>
		[SerializeField] private GameObject r1UpgradeEffect;
		[SerializeField] private GameObject r2UpgradeEffect;
		[SerializeField] private GameObject r3UpgradeEffect;

		[SerializeField] private GameObject backButton;
		[SerializeField] private Image abilityIconImage;

		[SerializeField] private GameObject attackTypeLayout;
		[SerializeField] private GameObject buffTypeLayout;
		[SerializeField] private GameObject debuffTypeLayout;
		[SerializeField] private GameObject healTypeLayout;

		[SerializeField]
		private Text attackTypeText;

		[SerializeField] private Text buffTypeText;
		[SerializeField] private Text debuffTypeText;
		[SerializeField] private Text healTypeText;

		[SerializeField] private Slider rankSlider;
		[SerializeField] private Text rankSliderText;

		[SerializeField] private Image rankFillImage;
		[SerializeField] private Image rankUpAvailableImage;
		[SerializeField] private Image rankUpNotAvailableImage;

		/// <summary>
		/// OnDisable and the back handler check this for null before using it.
		/// </summary>
		[SerializeField] private TutorialLayerBehaviour tutorialLayerBehaviour;
		[SerializeField] private BuyInstantGoldBehavior buyInstantGoldBehavior;

		/// <summary>
		/// The bool sent on back tells the listener whether the caller should refresh its own data.
		/// </summary>
		private readonly ISubject<bool> onBackClickSubject = new Subject<bool>();
		private readonly ISubject<AbilityEntity> onActionClickSubject = new Subject<AbilityEntity>();

		private bool isUpgrade;
		private bool isInCurrentDeck;
		/// <summary>
		/// Set after a successful upgrade or a resource refresh and cleared in OnEnable. While set,
		/// a back click reports true even outside upgrade mode.
		/// </summary>
		private bool isForcePrentRefresh;
		private bool isInvalidAbility;

		/// <summary>
		/// Balances from the last Render or server reply. The upgrade click compares resource1 with
		/// the next rank's price to choose between the gold popup and the upgrade request.
		/// </summary>
		private int currentResource1;
		private int currentResource2;

		private GameObject currentUpgradeEffect;

		/// <summary>
		/// The ability that was last rendered. After an upgrade it is replaced by the first ability
		/// in the server reply.
		/// </summary>
		private AbilityEntity currentAbility;

		/// <summary>
		/// Localized labels are set once. The rank, rarity and type titles are upper-cased and end
		/// with a colon.
		/// </summary>
		void Start()
			{
			var messages = Messages.UnsafeInstance (null).Catalog;

			attackTypeText.text = messages.GetString ("Attack");
			buffTypeText.text = messages.GetString ("Buff");
			debuffTypeText.text = messages.GetString ("Debuff");
			healTypeText.text = messages.GetString ("Heal");

			rankTitleText.text = messages.GetString ("Rank").ToUpper () + ":";
			rarityTitleText.text = messages.GetString ("Rarity").ToUpper () + ":";
			typeTitleText.text = messages.GetString ("Type").ToUpper () + ":";

			upgradeButtonNoticeText.text = messages.GetString ("Upgrade").ToUpper ();

			actionButton.SetText (messages.GetString ("To Deck"));
			}

		/// <summary>
		/// Clears the flag so that a freshly opened view reports a refresh on back only when it is
		/// in upgrade mode or an upgrade happens.
		/// </summary>
		private void OnEnable()
			{
			isForcePrentRefresh = false;
			}

        private void OnDisable()
            {
            if (null != tutorialLayerBehaviour)
                {
                tutorialLayerBehaviour.CleanRootSteps();
                tutorialLayerBehaviour.HideLayerNoDelay();
                }
            }

		/// <summary>
		/// isNotExistent shows rank 1 with the root skill's cost, hides the progress slider and the
		/// upgrade section, and shows effects from the root skill. isInvalid only hides the action
		/// button. The arguments are cached so the click handlers can render again with the same
		/// flags.
		/// </summary>
		public void Render(AbilityEntity ability,
		                   int resource1,
		                   int resource2,
		                   bool isUpgradeView = false,
		                   bool isInCurrentDeckView = false,
                           bool isNotExistent = false,
						   bool isInvalid = false)
			{
			isUpgrade = isUpgradeView;
			isInCurrentDeck = isInCurrentDeckView;
            isInvalidAbility = isInvalid;

			currentResource1 = resource1;
			currentResource2 = resource2;

			currentAbility = ability;

			// Keeps the rank text still until PlayUpgradeFx turns its animator back on.
			rankText.GetComponent<Animator> ().enabled = false;

			// Copies the stored list, appends this id and writes the whole list back. There is no
			// check for an id that is already in the list.
			var abilitiesOpenedByPlayerIds = StorageImpl.Instance.CurrentAbilitiesIds.ToList();
			abilitiesOpenedByPlayerIds.Add(ability.Id);
			StorageImpl.Instance.CurrentAbilitiesIds = abilitiesOpenedByPlayerIds;

			GameObjects.NotActive(r1UpgradeEffect,
								  r2UpgradeEffect,
								  r3UpgradeEffect);


			var messages = Messages.UnsafeInstance(null).Catalog;
			var rootSkill = ability.Spec.Root;
			// Falls back to the root skill when there is no current-rank skill. The meta type
			// always comes from the root skill.
			var actualSkill = ability.Spec.Current ?? ability.Spec.Root;
			var type = RichSkillEntity.LocalMetaType(rootSkill);

			// Only 1 and 2 are tested, so any other RarityId, 0 included, shows the rarity 3
			// visuals and effect.
			if (ability.RarityId == 1)
				{
				GameObjects.Active (r1BgImage.gameObject,
				                    r1CardBodyLayout.gameObject);

				GameObjects.NotActive (r2BgImage.gameObject,
				                       r3BgImage.gameObject,
				                       r2CardBodyLayout.gameObject,
				                       r3CardBodyLayout.gameObject);

				currentUpgradeEffect = r1UpgradeEffect;
				}
			else if (ability.RarityId == 2)
				{
				GameObjects.Active (r2BgImage.gameObject,
				                    r2CardBodyLayout.gameObject);

				GameObjects.NotActive (r1BgImage.gameObject,
				                       r3BgImage.gameObject,
				                       r1CardBodyLayout.gameObject,
				                       r3CardBodyLayout.gameObject);

				currentUpgradeEffect = r2UpgradeEffect;
				}
			else
				{
				GameObjects.Active (r3BgImage.gameObject,
				                    r3CardBodyLayout.gameObject);

				GameObjects.NotActive (r1BgImage.gameObject,
				                       r2BgImage.gameObject,
				                       r1CardBodyLayout.gameObject,
				                       r2CardBodyLayout.gameObject);

				currentUpgradeEffect = r3UpgradeEffect;
				}

            // A non-existent ability has no rank data to read, so a fixed rank 1 and the root
            // skill's cost are shown.
            if (isNotExistent)
                {
                rankText.text = messages.GetString("Rank") + " 1";
                resourceCostText.text = rootSkill.ResourceCost.ToString();

                GameObjects.NotActive(rankSlider.gameObject, rankSliderText.gameObject);
                }
            else
				{
				rankText.text = messages.GetString ("Rank") + " " + ability.CurrentRank.Rank;
				resourceCostText.text = actualSkill.ResourceCost.ToString();

				GameObjects.Active(rankSlider.gameObject, rankSliderText.gameObject);
				RenderRankProgress (ability);
				}

			titleText.text = ability.Spec.Meta.Title;
			typeText.text = Models.Abilities.TypeTextForType (type, messages);
			rarityValueText.text = Models.Abilities.RarityTextForRarity (ability.RarityId,
			                                                              messages);

			resource1Text.text = resource1.ToString();
			resource2Text.text = resource2.ToString();

			var description = ability.Spec.Meta.Description;
			descText.text = string.IsNullOrEmpty(description) ? messages.GetString("No Description") : description;

			// Exactly one of the four type layouts ends up active. Any type other than Heal, Buff
			// or Debuff shows the attack layout.
			if (type == SkillMetaType.Heal)
				{
				GameObjects.NotActive(attackTypeLayout,
									  buffTypeLayout,
									  debuffTypeLayout);

				GameObjects.Active(healTypeLayout);
				}
			else if (type == SkillMetaType.Buff)
				{
				GameObjects.NotActive(attackTypeLayout,
									  healTypeLayout,
									  debuffTypeLayout);

				GameObjects.Active(buffTypeLayout);
				}
			else if (type == SkillMetaType.Debuff)
				{
				GameObjects.NotActive(attackTypeLayout,
									  buffTypeLayout,
									  healTypeLayout);

				GameObjects.Active(debuffTypeLayout);
				}
			else
				{
				GameObjects.NotActive(healTypeLayout,
									  buffTypeLayout,
									  debuffTypeLayout);

				GameObjects.Active(attackTypeLayout);
				}

			// The upgrade section is shown only in upgrade mode, when a next rank exists and the
			// ability exists. Otherwise the "not available" image replaces it.
			if (isUpgrade && ability.NextRank != null && !isNotExistent)
				{
                GameObjects.Active(upgradeButton.gameObject,
									upgradeDescText.gameObject,
									rankUpAvailableImage.gameObject);

                GameObjects.NotActive(rankUpNotAvailableImage.gameObject);

				var upgradeDescription = messages.GetString("Upgrade: +{0} Collection Points");
				// Shows what this one upgrade adds. For example, a next rate of 30 and a current
				// rate of 20 give "+10 Collection Points".
				var upgradeReward = ability.NextRank.CollectionRate - ability.CurrentRank.CollectionRate;
                
				upgradePriceText.text = ability.NextRank.Resource1Uprank.ToString();
				// The price turns red when the player cannot pay, for example 80 resource1 against
				// a price of 100. The button stays clickable and opens the buy popup instead.
				upgradePriceText.color = currentResource1 < ability.NextRank.Resource1Uprank
					? Color.red : Color.white;
				upgradeDescText.text = string.Format(upgradeDescription, 
				                                     upgradeReward);
				}
			else
				{
                GameObjects.NotActive(upgradeButton.gameObject,
									upgradeDescText.gameObject,
									rankUpAvailableImage.gameObject);
                GameObjects.Active(rankUpNotAvailableImage.gameObject);
				}

			// The sprite arrives through the observable. The callback skips the assignment when
			// rankFillImage is null.
			Models.Abilities.LoadRankSliderImage (isUpgrade)
						   .Subscribe (s =>
				{
				if (null != rankFillImage)
					{
					rankFillImage.sprite = s;
					}
				});

			// Hidden when the ability is already in the deck, does not exist, or is invalid.
			if (isInCurrentDeck || isNotExistent || isInvalid)
				{
				GameObjects.NotActive (actionButton.gameObject);
				}
			else
				{
                GameObjects.Active(actionButton.gameObject);
				}

			// Removes the rows from the previous Render so repeated calls do not stack effect
			// views.
			RichTransform.ClearUnsafe(effectsContentLayout.transform);

            var skillToShow = actualSkill;
            if (isNotExistent)
                {
                skillToShow = rootSkill;
                }

			// skillToShow's effects are read by index together with the root's and the actual
			// skill's effects, so those two lists need at least as many entries.
			if (!skillToShow.Effects.IsNullOrEmpty())
				{
                for (int i = 0; i < skillToShow.Effects.Count; i++)
					{
					// The diff maps key effects by a 1-based position, so the first effect uses
					// key 1.
					var effectId = i + 1;

                    EffectEntity richEffect = skillToShow.Effects[i];
                    EffectEntity effect = rootSkill.Effects[i];
                    EffectEntity nextEffect = actualSkill.Effects[i];

                    // These stay zero outside the upgrade section, so the view gets no diff to
                    // show.
                    var timeDiffForCost = 0.0;
                    var effectTimeDiffForCost = 0.0;
                    var valueDiffForCost = 0;

					if (isUpgrade && ability.NextRank != null && !isNotExistent)
						{
                        // The next rank's time diff is turned into an absolute change against the
                        // shown effect's apply time.
                        if (ability.NextRank.ApplyTimeDiff.ContainsKey(AnyEffectId))
                            {
                            timeDiffForCost = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.NextRank.ApplyTimeDiff[AnyEffectId], 
                                richEffect.ApplyTime);
                            }
                        else if (ability.NextRank.ApplyTimeDiff.ContainsKey(effectId))
                            {
                            timeDiffForCost = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.NextRank.ApplyTimeDiff[effectId], 
                                richEffect.ApplyTime);
                            }

                        if (ability.NextRank.EffectTimeDiff.ContainsKey(AnyEffectId))
                            {
                            effectTimeDiffForCost = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.NextRank.EffectTimeDiff[AnyEffectId], 
                                richEffect.EffectTime);
                            }
                        else if (ability.NextRank.EffectTimeDiff.ContainsKey(effectId))
                            {
                            effectTimeDiffForCost = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.NextRank.EffectTimeDiff[effectId], 
                                richEffect.EffectTime);
                            }

                        // The value diff is the next rank's absolute change minus the current
                        // rank's. For example, 12 and 8 give 4, the gain from this one upgrade.
                        // CurrentRank.ValuesDiff is read with a key that was only checked on
                        // NextRank, so it must hold the same key. The shared-key branch measures
                        // against the root effect's value, the per-effect branch against the
                        // actual skill's.
                        if (ability.NextRank.ValuesDiff.ContainsKey(AnyEffectId))
                            {
                            var oldValueDiffForEffect = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.CurrentRank.ValuesDiff[AnyEffectId], 
                                effect.Value);

                            var newValueDiffForEffect = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.NextRank.ValuesDiff[AnyEffectId],
                                effect.Value);

                            valueDiffForCost = newValueDiffForEffect - oldValueDiffForEffect;
                            }
                        else if (ability.NextRank.ValuesDiff.ContainsKey(effectId))
                            {
                            var oldValueDiffForEffect = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.CurrentRank.ValuesDiff[effectId], 
                                nextEffect.Value);

                            var newValueDiffForEffect = RichAbilityRankValueEntity.ValueDiffAbsolute(
                                ability.NextRank.ValuesDiff[effectId],
                                nextEffect.Value);

                            valueDiffForCost = newValueDiffForEffect - oldValueDiffForEffect;
                            }
                        }

                    var effectView = AbilityEffectViewBehaviour.NewInstance(richEffect,
																		 timeDiffForCost,
																		 effectTimeDiffForCost,
																		 valueDiffForCost);
					// The parent is set keeping the world position. The scale and local z are then
					// reset so the row sits flat at unit size in the layout.
					effectView.transform.SetParent (effectsContentLayout.transform, true);
					effectView.transform.localScale = Vector3.one;

					var posX = effectView.transform.localPosition.x;
					var posY = effectView.transform.localPosition.y;
					effectView.transform.localPosition = new Vector3 (posX, posY, 0);
					}
				}
				
			// The icon is looked up by the root skill id, so it does not change with rank.
			Models.Abilities.LoadIcon (rootSkill.Id)
				.Subscribe (s => abilityIconImage.sprite = s);

            var storage = StorageImpl.Instance;

			// First case: tutorial step 25 is done during the ability-description battle, so the
			// pointer goes to the back button. Second case: the upgrade button is visible during
			// an unfinished tutorial, so the layer is shown with a pointer on the upgrade button
			// and the step is tracked. Otherwise the layer is hidden.
			if (!isNotExistent)
				{
				if (storage.TutorialStepCompleted (25) && 
					TutorialScenarios.BattleIdCurrent == TutorialScenarios.AbilitiesDescriptionBattleId)
					{
					tutorialLayerBehaviour.SetReadyRenderStep (TutorialSteps.BackBeforeTutorialDeckStep);
					tutorialLayerBehaviour.RenderPointer (TutorialSteps.BackBeforeTutorialDeckStep,
					                                      new PointerTargetEntity (TutorialSteps.BackBeforeTutorialDeckStep,
					                                                               backButton.gameObject,
					                                                               isWorldSpace: false,
					                                                               isReversed:false));
					}
				else if (upgradeButton.gameObject.activeSelf &&
					     isUpgrade && 
					     !storage.TutorialComplete &&
					     !storage.TutorialStepCompleted (TutorialSteps.WaitingBeforeUpgradeNextRankStep))
					{
					tutorialLayerBehaviour.Render ();
					tutorialLayerBehaviour.RenderPointer (TutorialSteps.WaitingBeforeUpgradeNextRankStep,
					                                      new PointerTargetEntity (TutorialSteps.WaitingBeforeUpgradeNextRankStep,
					                                                               upgradeButton.gameObject,
					                                                               false,
					                                                               false));

					AnalyticsWrapper.TrackV2TutorialStep (45);
					}
				else
					{
					tutorialLayerBehaviour.HideLayerAnimated ();
					}
				}
			else
				{
				tutorialLayerBehaviour.HideLayerAnimated ();
				}
			}

		/// <summary>
		/// When the tutorial layer is showing, the back step is marked complete before the result
		/// is sent out.
		/// </summary>
		public void OnInnerBackButtonClick()
			{
			if (null != tutorialLayerBehaviour && tutorialLayerBehaviour.gameObject.activeSelf)
				{
				tutorialLayerBehaviour.CleanRootSteps ();
				tutorialLayerBehaviour.HideLayerAnimated ();
				if (!StorageImpl.Instance.TutorialStepCompleted (TutorialSteps.BackBeforeTutorialDeckStep))
					{
					StorageImpl.Instance.CompleteTutorialStep (TutorialSteps.BackBeforeTutorialDeckStep);
					}
				}

			onBackClickSubject.OnNext (isUpgrade || isForcePrentRefresh);
			}

		/// <summary>
		/// The button is disabled at once to block repeated clicks. The popup result, the success
		/// path and HandleException each highlight it again.
		/// </summary>
		public void OnInnerUpgradeButtonClick()
			{
            SelectableButtonBehaviour.ApplyState(upgradeButton, SelectableButtonBehaviour.State.Disabled);

			// Short of gold, for example 80 against 100, so the buy popup opens. When it emits,
			// the balances are fetched again and the view is re-rendered.
			if (currentResource1 < currentAbility.NextRank.Resource1Uprank)
				{
				GameObjects.Active (buyInstantGoldBehavior.gameObject);
				
				buyInstantGoldBehavior.RenderPopup (
					availableGold: currentResource1,
					availablegems: currentResource2,
					cardPrice: currentAbility.NextRank.Resource1Uprank)
					.Subscribe (_ => 
						{
						SelectableButtonBehaviour.ApplyState (upgradeButton, SelectableButtonBehaviour.State.Highlited);
						RefreshResources ();
						});
				}
			else
				{
					Executor.Execute (new PutAbilityRequest (currentAbility.Id), showReconnectPopup: true)
						.Subscribe (r =>
							{
							SelectableButtonBehaviour.ApplyState (upgradeButton, SelectableButtonBehaviour.State.Highlited);

							// The price is subtracted locally rather than read back, so resource1
							// stays an estimate until the next GetSelfRequest.
							currentResource1 -= currentAbility.NextRank.Resource1Uprank;
							isForcePrentRefresh = true;

							// When the reply has no abilities, the old entity is kept and
							// re-rendered with its previous ranks.
							if (r != null &&
								!r.Abilities.IsNullOrEmpty ())
								{
								currentAbility = r.Abilities.First ();
								}
							

							// Upgrade mode stays on only when a next rank exists and the stack
							// size reaches its requirement. For example, a stack of 3 when 5 is
							// needed turns it off.
							var isUpgradeView = !(currentAbility.NextRank == null || currentAbility.StackSize < currentAbility.NextRank.StackSize);

							Render (currentAbility, 
								currentResource1, 
								currentResource2, 
								isUpgradeView, 
								isInCurrentDeck,
								false,
								isInvalidAbility);

							// The rank text is hidden here and shown again by PlayUpgradeFx after
							// the delay, with its animator enabled.
							rankText.gameObject.SetActive (false);

							cardLayout.GetComponent<Animation>().Stop();
							cardLayout.GetComponent<Animation>().Play();

							// The coroutine is stopped and started by name because StopCoroutine
							// with a string only stops coroutines started by that name. This way
							// rapid upgrades restart one pending effect instead of running
							// several.
							StopCoroutine("PlayUpgradeFx");
							StartCoroutine("PlayUpgradeFx", UpgradeFxDelay);

							var storage = StorageImpl.Instance;
							// The first upgrade completes both tutorial steps, tracks the step and
							// hides the layer at once. HideLayerAnimated below still runs in every
							// case.
							if (!storage.TutorialStepCompleted (9))
								{

								storage.CompleteTutorialStep (9);
								storage.CompleteTutorialStep (TutorialSteps.WaitingBeforeUpgradeNextRankStep);

								AnalyticsWrapper.TrackV2TutorialStep (46);

								tutorialLayerBehaviour.HideLayerNoDelay ();
								}

							tutorialLayerBehaviour.HideLayerAnimated ();
							},
							HandleException);
				}
			}

		/// <summary>
		/// Sends out the current ability, which may be the entity returned by the last upgrade.
		/// </summary>
		public void OnInnerActionClick()
			{
			onActionClickSubject.OnNext (currentAbility);
			tutorialLayerBehaviour.HideLayerAnimated ();
			}

		public IObservable<bool> BackReceiver 
			{ 
			get { return onBackClickSubject; } 
			}

		public IObservable<AbilityEntity> ActionReceiver 
			{ 
			get { return onActionClickSubject; } 
			}

		/// <summary>
		/// Turning the effect off and on restarts its components even if it was still active from
		/// an earlier upgrade.
		/// </summary>
		public IEnumerator PlayUpgradeFx(float waitSeconds)
			{
			yield return new WaitForSecondsRealtime(waitSeconds);

			if (null != currentUpgradeEffect)
				{
				rankText.GetComponent<Animator>().enabled = true;

				currentUpgradeEffect.SetActive(false);
				currentUpgradeEffect.SetActive(true);
				rankText.gameObject.SetActive(true);
				}
			}
			
		/// <summary>
		/// Runs after the buy popup. It takes the server's balances, marks that the caller needs a
		/// refresh, and re-renders in forced upgrade mode.
		/// </summary>
		private void RefreshResources()
			{
			Executor.Execute (new GetSelfRequest (), showReconnectPopup: true).Subscribe (r =>
				{
				isForcePrentRefresh = true;

				currentResource1 = r.Resource1;
				currentResource2 = r.Resource2;

				Render (currentAbility, 
						currentResource1, 
						currentResource2, 
						true, 
						isInCurrentDeck,
						false,
						isInvalidAbility);
				});
			}

		/// <summary>
		/// On a request error the view is rendered again in upgrade mode from the cached state. The
		/// button is highlighted again first, since Render does not restore its state and the
		/// upgrade button would stay disabled otherwise.
		/// </summary>
		private void HandleException (Exception obj)
			{
			SelectableButtonBehaviour.ApplyState (upgradeButton, SelectableButtonBehaviour.State.Highlited);
			Render (currentAbility, 
					currentResource1, 
					currentResource2, 
					true, 
					isInCurrentDeck,
					false,
					isInvalidAbility);
			}

		/// <summary>
		/// The slider fills by stack size over the next rank's required size. For example, 3 of 5
		/// gives 0.6 and the text "3/5". With no next rank the bar is full and only the count is
		/// shown.
		/// </summary>
		private void RenderRankProgress(AbilityEntity entity)
			{
			var currentStack = entity.StackSize;
			if (entity.NextRank == null)
				{
				rankSlider.value = 1.0f;
				rankSliderText.text = currentStack.ToString();
				}
			else
				{
				var maxStack = entity.NextRank.StackSize;

				float max = maxStack;
				float current = currentStack;

				rankSlider.value = (current / max);
				rankSliderText.text = currentStack + "/" + maxStack;
				}
			}
		}
	}
