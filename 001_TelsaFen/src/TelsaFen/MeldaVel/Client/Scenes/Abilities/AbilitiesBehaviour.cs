/*
 * Drives an ability screen built from three layers. Each time the object is enabled, it reads a
 * creature and a player from Args, clears Args and opens the edit layer for that creature. Start
 * subscribes once to the buttons of all three layers. Edit-layer clicks swap to the details layer
 * with flags built from the creature's InvalidSkills and the edit layer's selection. Leaving the
 * details layer either selects the ability, reloads the player through GetSelfRequest, or retries
 * the tutorial. Retry, cancel, and back while a creature is set all load the main scene.
 */
using System;
using System.Linq;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Scenes.Purchases;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Players;
using UnityEngine;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities
{
	public class AbilitiesBehaviour : BaseBehaviour
	{
		public const string CreatureArgsKey = "__mf_creature_key";

		public const string PlayerArgsKey = "__mf_player_key";

		[SerializeField]
		private RootLayerBehaviour rootLayer;
		[SerializeField]
		private EditLayerBehaviour editLayer;
		[SerializeField]
		private AbilityDetailsLayerBehaviour abilityDetailsLayer;

		private CreatureEntity currentCreature;
		private PlayerEntity currentPlayer;

		private void OnEnable()
		{
			// Both values are cast explicitly, so a null stays null, while a stored object of
			// another type throws InvalidCastException.
			currentCreature = (CreatureEntity)Args.ObjectArgs.GetSafe(CreatureArgsKey);
			currentPlayer = (PlayerEntity)Args.ObjectArgs.GetSafe(PlayerArgsKey);
			Args.Clear();
			Initialize();

			GameObjects.Active(editLayer.gameObject);
			// The edit layer is refreshed with currentCreature even when that value is null.
			editLayer.Refresh(currentCreature);
		}

		private void Start()
		{
			rootLayer.RetryReceiver.Subscribe(OnRootLayerRetryClick);
			rootLayer.CancelReceiver.Subscribe(OnRootLayerCancelClick);

			editLayer.BackReceiver.Subscribe(OnEditLayerBackClick);
			editLayer.DetailsReceiver.Subscribe(OnEditLayerDetailsClick);
			editLayer.UpgradeReceiver.Subscribe(OnEditLayerUpgradeClick);

			abilityDetailsLayer.BackReceiver.Subscribe(OnCardDetailsLayerBackClick);
			abilityDetailsLayer.ActionReceiver.Subscribe(OnCardDetailsLayerActionClick);
		}

		/// <summary>
		/// Start does not subscribe this public method; it plays the click sound and loads the
		/// purchases scene.
		/// </summary>
		public void OnInnerDetailsLayerPurchaseClick()
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			HudStateController.LoadScene(typeof(PurchasesBehaviour), null, null, false);
		}

		/// <summary>
		/// Turns the exception into text with HttpException.DefaultMessage and the Catalog, then
		/// shows it on the root layer.
		/// </summary>
		private void HandleException(System.Exception ex)
		{
			var message = HttpException.DefaultMessage(ex, Catalog);

			rootLayer.RenderError(message);
		}

		private void OnEditLayerBackClick(Unit unit)
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");

			// With a creature, back leaves for the main scene; without one, only the edit layer is
			// hidden.
			if (currentCreature != null)
			{
				HudStateController.LoadScene(typeof(MainBehaviour), null, null, false);
			}
			else
			{
				GameObjects.NotActive(editLayer.gameObject);
			}
		}

		private void OnEditLayerDetailsClick(AbilityEntity ability)
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");

			GameObjects.NotActive(editLayer.gameObject);
			GameObjects.Active(abilityDetailsLayer.gameObject);

			var hasCurrentSelection = editLayer.CurrentSelectionContains(ability.Id);
			// Adding is flagged when a NonExistentOpt entry shares the ability's type or the type
			// is in InvalidSkills, so a type in InvalidSkills sets both adding and removing.
			var hasAddingToSelection = editLayer.CurrentAbilities.NonExistentOpt.Any(entity => entity.TypeId == ability.TypeId)
										|| editLayer.CurrentCreature.Spec.Root.InvalidSkills.Any(id => id == ability.TypeId);
			var hasRemovingToSelection = editLayer.CurrentCreature.Spec.Root.InvalidSkills.Any(id => id == ability.TypeId);

			// currentPlayer must be set here, because its Resource1 and Resource2 are read
			// directly.
			abilityDetailsLayer.Render(ability, currentPlayer.Resource1, currentPlayer.Resource2, false, hasCurrentSelection, hasAddingToSelection,
				hasRemovingToSelection);
		}

		private void OnEditLayerUpgradeClick(AbilityEntity ability)
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");

			GameObjects.NotActive(editLayer.gameObject);
			GameObjects.Active(abilityDetailsLayer.gameObject);

			var hasCurrentSelection = editLayer.CurrentSelectionContains(ability.Id);
			var hasRemoving = editLayer.CurrentCreature.Spec.Root.InvalidSkills.Any(id => id == ability.TypeId);

			// The upgrade path passes true for the fourth argument and never flags adding.
			abilityDetailsLayer.Render(ability, currentPlayer.Resource1, currentPlayer.Resource2, true, hasCurrentSelection, false, hasRemoving);
		}

		private void OnCardDetailsLayerBackClick(bool isRefresh)
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");

			GameObjects.Active(editLayer.gameObject);
			GameObjects.NotActive(abilityDetailsLayer.gameObject);

			if (isRefresh)
			{
				rootLayer.RenderProgress(true);

				// On success it hides progress, stores the new player and refreshes the edit
				// layer; errors go to HandleException.
				Execute<PlayerEntity>(new GetSelfRequest(), true)
					.Subscribe(
						response =>
						{
							rootLayer.RenderProgress(false);
							currentPlayer = response;

							editLayer.TryRefreshUnsafe();
						},
						HandleException);
			}
			else
			{
				editLayer.TryInitTutorial();
			}
		}

		/// <summary>
		/// Unlike the other handlers, this one plays no click sound before returning to the edit
		/// layer and selecting the entity.
		/// </summary>
		private void OnCardDetailsLayerActionClick(AbilityEntity entity)
		{
			GameObjects.Active(editLayer.gameObject);
			GameObjects.NotActive(abilityDetailsLayer.gameObject);

			editLayer.Select(entity);
		}

		private void OnRootLayerRetryClick(Unit unit)
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			HudStateController.LoadScene(typeof(MainBehaviour), null, null, false);
		}

		/// <summary>
		/// Cancel does the same as retry: it plays the click and loads the main scene.
		/// </summary>
		private void OnRootLayerCancelClick(Unit unit)
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			HudStateController.LoadScene(typeof(MainBehaviour), null, null, false);
		}
	}
}
