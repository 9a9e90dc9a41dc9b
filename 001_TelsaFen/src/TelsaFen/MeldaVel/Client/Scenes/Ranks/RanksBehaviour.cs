/*
 * Drives the ranks scene: each time it is enabled it fetches the player together with either the
 * leagues ranking or the collection ranking, then shows the matching layer and hides the others.
 * Which ranking is fetched depends only on whether the view-mode key is present in Args.BoolArgs.
 * A failed request becomes a message in the root layer's alert. Retry on that alert runs the
 * refresh again, and Cancel returns to the main scene.
 */
using System;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Main;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks
{
	public class RanksBehaviour : BaseBehaviour
	{
		/// <summary>
		/// Args.BoolArgs key whose presence, not its value, selects the leagues view in Refresh.
		/// </summary>
		public const string LeaguesRanksViewModeKey = "__mf_leagues_ranks_view_mode_key";
		
		[SerializeField] private RootLayerBehaviour rootLayer = null;
		[SerializeField] private LeaguesLayerBehaviour leaguesLayer = null;
		[SerializeField] private CollectionRanksLayerBehaviour collectionRanksLayer = null;

		private void OnEnable()
		{
			// Initialize, must forcefully call.
			Initialize();

			// Handle defaults.
			Refresh();
		}

		private void Start()
		{
			// Retry repeats whichever refresh the view-mode key selects, not necessarily the one
			// that failed.
			rootLayer.RetryReceiver.Subscribe(unit =>
			{
				Refresh();
			});
			
			rootLayer.CancelReceiver.Subscribe(unit =>
			{
				OnBackButtonClick();
			});
		}

		private void Refresh()
		{
			if (Args.BoolArgs.ContainsKeySafe(LeaguesRanksViewModeKey))
			{
				RefreshLeaguesRanks();
			}
			else
			{
				RefreshCollectionRanks();
			}
		}

		private void RefreshLeaguesRanks()
		{
			var rLoader = Execute<PlayerEntity>(new GetSelfRequest());
			var eLoader = Execute<RankedLeaguesListEntity>(new GetLeaguesRanksRequest());
			
			// Zip pairs the first value of each request, so the layer renders only after both have
			// arrived; an error from either request goes to HandleException instead.
			Observable.Zip(rLoader, eLoader, (p, l) => new {p, l})
				.Subscribe(r =>
				{
					GameObjects.Active(leaguesLayer.gameObject);
					GameObjects.NotActive(rootLayer.gameObject, collectionRanksLayer.gameObject);
					
					leaguesLayer.Render(r.p, r.l);
				}, HandleException);
		}
		
		private void RefreshCollectionRanks()
		{
			var rLoader = Execute<PlayerEntity>(new GetSelfRequest());
			var eLoader = Execute<RankedCollectionListEntity>(new GetCollectionRanksRequest());
			
			Observable.Zip(rLoader, eLoader, (p, l) => new {p, l})
				.Subscribe(r =>
				{
					GameObjects.Active(collectionRanksLayer.gameObject);
					GameObjects.NotActive(rootLayer.gameObject, leaguesLayer.gameObject);
					
					collectionRanksLayer.Render(r.p, r.l);
				}, HandleException);
		}

		private void HandleException(Exception ex)
		{
			var message = Net.Http.HttpException.DefaultMessage(ex, Catalog);
			rootLayer.RenderError(message);
		}

		public void OnBackButtonClick()
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			
			Args.Clear();
			
			// Load scene.
			HudStateController.LoadScene(typeof(MainBehaviour));	
		}

		/// <summary>
		/// Shows collection ranks regardless of the view-mode key.
		/// </summary>
		public void OnCollectionRanksButtonClick()
		{
			RefreshCollectionRanks();
		}
	}
}
