/*
 * Settings screen with two views: a public layer for account linking, progress and errors, and a
 * developer layer opened by tapping the version text seven times. Start and every later re-enable
 * run OnInnerStart. OnInnerStart shows the public layer, takes a player passed through Args as a
 * deep copy, renders it, and re-subscribes to both layers' receivers. The Facebook, Game Center
 * and Google buttons show progress and start authorization. ForceRefresh reloads the player from
 * the server and bypasses the cache.
 */
using Facebook.Unity;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Native;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Auth;
using TelsaFen.MeldaVel.Protocol.Players;
using System;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Settings
{
	public class SettingsBehaviour : BaseBehaviour
	{
		/// <summary>
		/// Args.ObjectArgs key under which a PlayerEntity is handed to this screen; OnInnerStart
		/// reads it once and then clears Args.
		/// </summary>
		public const string PlayerEntityArgsKey = "__player_entity_key";

		[SerializeField]
		private PublicRootLayerBehaviour publicRootLayer;
		[SerializeField]
		private RootLayerBehaviour rootLayer;

		private PlayerEntity currentPlayer;
		private int developerButtonClicks;
		/// <summary>
		/// Stays false until the first OnInnerStart. On the first activation OnEnable runs before
		/// Start, so this flag makes Start the only caller that time. On later re-enables OnEnable
		/// runs it instead.
		/// </summary>
		private bool isAlreadyStarted;
		/// <summary>
		/// Holds the receiver subscriptions made in OnInnerStart so they can be dropped together
		/// before they are re-added.
		/// </summary>
		private readonly CompositeDisposable receiverSubscriptions = new CompositeDisposable();

		private const int DeveloperSettingsUnlockCount = 7;

		private void OnEnable()
		{
			// Initialize runs on every enable, before OnInnerStart on re-enables.
			Initialize();

			if (isAlreadyStarted)
			{
				OnInnerStart();
			}
		}

		private void Start()
		{
			OnInnerStart();
		}

		public void OnBackButtonClick()
		{
			// Clears any arguments still held before the main scene is loaded.
			Args.Clear();

			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			HudStateController.LoadScene<Main.MainBehaviour>();
		}

		public void OnInnerFacebookButtonClick()
		{
			if (!FB.IsInitialized)
			{
				publicRootLayer.RenderError("Facebook is not ready.");
				return;
			}
			// If the user is already logged in, the click does nothing. The progress indicator is
			// hidden only on a successful connection; on failure an error message is rendered
			// instead.
			if (!FB.IsLoggedIn)
			{
				publicRootLayer.RenderProgress(true);

				FacebookConnectProcessor.Auth(currentPlayer, Storage)
					.WhenConnected(_ =>
					{
						publicRootLayer.RenderProgress(false);
						HudStateController.LoadScene<Loading.LoadingBehaviour>();
					})
					.WhenException(ex =>
					{
						var message = Net.Http.HttpException.DefaultMessage(ex, Catalog);
						publicRootLayer.RenderError(message);
					});
			}
		}

		public void OnInnerGameCenterButtonClick()
		{
			publicRootLayer.RenderProgress(true);

			// The Game Center and Google restore buttons both make the same TryAuthorize call with
			// the player id. Nothing in this file turns the progress indicator back off
			// afterwards.
			NativeComponents.TryAuthorize(currentPlayer.PlayerId);
		}

		public void OnInnerTryRestoreGoogleAccount()
		{
			publicRootLayer.RenderProgress(true);

			NativeComponents.TryAuthorize(currentPlayer.PlayerId);
		}

		public void OnVersionTextClick()
		{
			developerButtonClicks++;
			// On the seventh click (7 <= 7) the developer layer replaces the public one. The
			// counter then resets, so seven more clicks are needed the next time.
			if (DeveloperSettingsUnlockCount <= developerButtonClicks)
			{
				GameObjects.NotActive(publicRootLayer.gameObject);
				GameObjects.Active(rootLayer.gameObject);
				developerButtonClicks = 0;
			}
		}

		private void OnInnerStart()
		{
			isAlreadyStarted = true;

			// Show this view.
			GameObjects.Active(publicRootLayer.gameObject);

			// Hide other views
			GameObjects.NotActive(rootLayer.gameObject);

			if (Args.ObjectArgs.ContainsKeySafe(PlayerEntityArgsKey))
			{
				// The cast expects the value stored under this key to be a PlayerEntity.
				var currentPlayerFromOldStack = (PlayerEntity)Args.ObjectArgs[PlayerEntityArgsKey];
				// IMPORTANT BEHAVIOUR!
				// All BackStack operations must be performee safly with "DeepClone".
				// The problem is happended because of memory reference while backstacking behaviours.
				// Old copy of a behaviour's memory caused a tons a problems and wrong behaviour!
				currentPlayer = currentPlayerFromOldStack.DeepClone();
				publicRootLayer.Render(currentPlayer);

				// Clearing Args stops a later re-enable from rendering the same passed player
				// again.
				Args.Clear();
			}

			// These subscriptions are added on every start; the previous ones are released first
			// so each receiver keeps a single handler.
			receiverSubscriptions.Clear();
			publicRootLayer.AlertApplyReceiver.Subscribe(unit =>
			{
				HudStateController.LoadScene<Main.MainBehaviour>();
			}).AddTo(receiverSubscriptions);
			// Leaving the developer layer brings back the public layer.
			rootLayer.BackReceiver.Subscribe(unit =>
			{
				GameObjects.Active(publicRootLayer.gameObject);
				GameObjects.NotActive(rootLayer.gameObject);
			}).AddTo(receiverSubscriptions);
		}

		public void ForceRefresh()
		{
			GameObjects.Active(publicRootLayer.gameObject);
			GameObjects.NotActive(rootLayer.gameObject);

			// With forceRefreshCache set, the player is fetched again rather than taken from
			// cache. On success it is deep-copied and rendered. On any error the screen falls back
			// to the main scene.
			Execute<PlayerEntity>(new GetSelfRequest(), forceRefreshCache: true).Subscribe(p =>
			{
				currentPlayer = p.DeepClone();
				publicRootLayer.Render(currentPlayer);

				Args.Clear();
			}, ex =>
			{
				HudStateController.LoadScene<Main.MainBehaviour>();
			});
		}
	}
}
