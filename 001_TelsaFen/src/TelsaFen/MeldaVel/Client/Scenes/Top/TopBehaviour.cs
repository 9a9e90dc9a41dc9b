/*
 * Leaderboard scene host. It runs Initialize in Awake. On Start, and on each later re-enable, it
 * renders the root layer on the World tab if a player was passed through Args under its key. The
 * flag keeps the first activation from running the start logic twice.
 */
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Top
{
	public class TopBehaviour : BaseBehaviour
	{
		public const string PlayerEntityArgsKey = "__mf_player_entity_key";

		[SerializeField]
		private RootLayerBehaviour rootLayer;

		/// <summary>
		/// Stays false until the first OnInnerStart, so OnEnable skips the first activation and
		/// Start handles it.
		/// </summary>
		private bool isAlreadyStarted;

		private void Awake()
		{
			Initialize();
		}

		private void OnEnable()
		{
			if (isAlreadyStarted)
			{
				OnInnerStart();
			}
		}

		private void Start()
		{
				OnInnerStart();
		}

		public void OnInnerRootBackButtonClick()
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			HudStateController.LoadScene<Main.MainBehaviour>();
		}

		private void OnInnerStart()
		{
			isAlreadyStarted = true;

			// Args is not cleared here, so a player still stored under the key is rendered again
			// on each re-enable.
			if (Args.ObjectArgs.ContainsKeySafe(PlayerEntityArgsKey))
			{
				var player = (PlayerEntity)Args.ObjectArgs[PlayerEntityArgsKey];
				rootLayer.Render(player, RootLayerBehaviour.RenderType.World);
			}
		}
	}
}
