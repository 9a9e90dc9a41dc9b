/*
 * Leaderboard panel with Weekly, World and Country tabs. Render fills in the player's own summary
 * and opens one tab with the click sound muted. Each tab clears the list, highlights itself,
 * disables the other two, fetches its list bypassing the cache, and sets the other tabs back to
 * Normal when the list arrives. RenderList builds cells in server order and records which row
 * belongs to the current player. SetFocusAtSelected scrolls that row to the middle of the viewport
 * and keeps the ScrollRect disabled for two end-of-frame waits. OnEnable shows either the
 * leaderboard or a locked panel, depending on tutorial progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Top.Views;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Top
{
	public class RootLayerBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Render opens the World or Country tab for those values; any other value, Weekly
		/// included, opens the weekly tab.
		/// </summary>
		public enum RenderType
		{
			Weekly,
			World,
			Country,
		}

		[SerializeField]
		private Text titleText;
		[SerializeField]
		private Text noticeTitleText;
		[SerializeField]
		private Text displayNameText;
		[SerializeField]
		private Text leagueText;
		[SerializeField]
		private Text collectionRankText;
		[SerializeField]
		private Text battleExpText;
		[SerializeField]
		private Button weeklyButton;
		[SerializeField]
		private Button countryButton;
		[SerializeField]
		private Button worldButton;
		[SerializeField]
		private ScrollRect scrollRect;
		[SerializeField]
		private RectTransform scrollViewport;
		[SerializeField]
		private GridLayoutGroup scrollViewContent;
		[SerializeField]
		private GameObject leaderboardPanel;
		[SerializeField]
		private GameObject blockedLeaderboardPanel;
		[SerializeField]
		private Text blockedLeaderboardText;

		private PlayerEntity currentPlayer;
		/// <summary>
		/// True only while Render is choosing a tab, so the programmatic tab selection plays no
		/// click sound.
		/// </summary>
		private bool dontUseClickSound;
		/// <summary>
		/// Row index of the current player in the last rendered list. At -1, SetFocusAtSelected
		/// does nothing.
		/// </summary>
		private int indexOfSelected = -1;

		/// <summary>
		/// Pairs a player with its 1-based position in the server's id order.
		/// </summary>
		private class PlayerEntry
		{
			private readonly int position;
			private readonly PlayerEntity player;

			public PlayerEntry(int position, PlayerEntity player)
			{
				this.position = position;
				this.player = player;
			}

			public int Position
			{
				get { return position; }
			}

			public PlayerEntity Player
			{
				get { return player; }
			}
		}

		[UsedImplicitly]
		void OnEnable()
		{
			// The leaderboard unlocks when either the leaderboard tutorial step or the whole
			// tutorial is complete.
			if (StorageImpl.Instance.TutorialStepCompleted((int)TutorialStep.LeaderboardOpen)
				|| StorageImpl.Instance.TutorialComplete)
			{
				GameObjects.Active(leaderboardPanel);
				GameObjects.NotActive(blockedLeaderboardPanel);
			}
			else
			{
				GameObjects.NotActive(leaderboardPanel);
				GameObjects.Active(blockedLeaderboardPanel);
			}

			// Focus is reapplied on every enable, using the row index left by the previous list.
			SetFocusAtSelected();
		}

		[UsedImplicitly]
		void Start()
		{
			var catalog = Messages.UnsafeInstance().Catalog;

			blockedLeaderboardText.text = catalog.GetString("The Leaderboard will become available after you complete the tutorial.");

			titleText.text = catalog.GetString("Leaderboard");
			noticeTitleText.text = catalog.GetString("You");

			weeklyButton.SetText(catalog.GetString("Weekly"));
			worldButton.SetText(catalog.GetString("World"));
			countryButton.SetText(catalog.GetString("Country"));
		}

		public void Render(PlayerEntity player, RenderType renderType)
		{
			currentPlayer = player;

			var catalog = Messages.UnsafeInstance().Catalog;

			// A null or empty display name is shown as the localized "Unknown".
			var displayName = string.IsNullOrEmpty(player.DisplayName) ? catalog.GetString("Unknown") : player.DisplayName;

			displayNameText.text = displayName;
			leagueText.text = Leagues.FetchTitleById(player.EloRank.Current.LeagueId);
			collectionRankText.text = player.CollectionRank.Current.RankId.ToString();
			battleExpText.text = player.EloRank.CurrentPoints.ToString();

			dontUseClickSound = true;

			if (renderType == RenderType.World)
			{
				OnInnerWorldButtonClick();
			}
			else if (renderType == RenderType.Country)
			{
				OnInnerCountryButtonClick();
			}
			else
			{
				OnInnerWeeklyButtonClick();
			}

			dontUseClickSound = false;
		}

		public void OnInnerWorldButtonClick()
		{
			if (!dontUseClickSound)
			{
				AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			}
			// Old rows are removed before the request, so the list stays empty until the response
			// arrives.
			scrollViewContent.transform.ClearUnsafe();

			worldButton.ApplyState(SelectableButtonBehaviour.State.Highlited);
			countryButton.ApplyState(SelectableButtonBehaviour.State.Disabled);
			// The other tabs stay disabled while the request runs. They return to Normal only
			// inside the success callback.
			weeklyButton.ApplyState(SelectableButtonBehaviour.State.Disabled);

			Net.Http.Executor.Execute<PlayersListEntity>(new GetWorldTopRequest(), forceRefreshCache: true).Subscribe(entity =>
			{
				RenderList(entity);

				countryButton.ApplyState(SelectableButtonBehaviour.State.Normal);
				weeklyButton.ApplyState(SelectableButtonBehaviour.State.Normal);
			});
		}

		public void OnInnerCountryButtonClick()
		{
			// If the current player has a null or empty country code, the click does nothing: no
			// sound, no clearing, and no button state changes.
			if (currentPlayer != null && string.IsNullOrEmpty(currentPlayer.CountryCode))
				return;

			if (!dontUseClickSound)
			{
				AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			}
			scrollViewContent.transform.ClearUnsafe();

			countryButton.ApplyState(SelectableButtonBehaviour.State.Highlited);
			worldButton.ApplyState(SelectableButtonBehaviour.State.Disabled);
			weeklyButton.ApplyState(SelectableButtonBehaviour.State.Disabled);

			var countryCode = currentPlayer.CountryCode;
			Net.Http.Executor.Execute<PlayersListEntity>(new GetCountryTopRequest(countryCode), forceRefreshCache: true).Subscribe(entity =>
			{
				RenderList(entity);

				worldButton.ApplyState(SelectableButtonBehaviour.State.Normal);
				weeklyButton.ApplyState(SelectableButtonBehaviour.State.Normal);
			});
		}

		public void OnInnerWeeklyButtonClick()
		{
			if (!dontUseClickSound)
			{
				AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			}
			scrollViewContent.transform.ClearUnsafe();

			weeklyButton.ApplyState(SelectableButtonBehaviour.State.Highlited);
			countryButton.ApplyState(SelectableButtonBehaviour.State.Disabled);
			worldButton.ApplyState(SelectableButtonBehaviour.State.Disabled);

			Net.Http.Executor.Execute<PlayersListEntity>(new GetWeeklyTopRequest(), forceRefreshCache: true).Subscribe(entity =>
			{
				RenderList(entity);

				countryButton.ApplyState(SelectableButtonBehaviour.State.Normal);
				worldButton.ApplyState(SelectableButtonBehaviour.State.Normal);
			});
		}

		private void RenderList(PlayersListEntity entity)
		{
			// With no entity, ids or players, the list stays empty, because it was already
			// cleared.
			if (entity == null || entity.IdsSeq.IsNullOrEmpty() || entity.Players.IsNullOrEmpty())
			{
				return;
			}
			var index = 1;
			var list = new List<PlayerEntry>();
			// Positions follow IdsSeq: ids [42, 7, 19] become positions 1, 2 and 3. Every id must
			// have an entry in Players, since First throws otherwise.
			foreach (var id in entity.IdsSeq)
			{
				var p = entity.Players.First(pp => pp.Id == id);
				list.Add(new PlayerEntry(index, p));
				index++;
			}

			for (int i = 0; i < list.Count; i++)
			{
				var item = list[i];
				var isCurrentPlayer = item.Player.Id == currentPlayer.Id;
				// The current player's row shows the server's SelfIndex unless it is -1: a player
				// in row 2 with SelfIndex 150 shows 150. Every other row shows its list position.
				var itemPosition = isCurrentPlayer && entity.SelfIndex != -1 ? (int)entity.SelfIndex : item.Position;
				var instance = TopCellViewBehaviour.NewInstance(itemPosition, item.Player, isCurrentPlayer);
				// The cell keeps its world position when parented. Its scale is then reset to one
				// and its z set to 0 so it lies flat in the grid.
				instance.transform.SetParent(scrollViewContent.transform, true);
				instance.transform.localScale = Vector3.one;
				var x = instance.transform.localPosition.x;
				var y = instance.transform.localPosition.y;
				indexOfSelected = isCurrentPlayer ? i : indexOfSelected;
				instance.transform.localPosition = new Vector3(x, y, 0.0f);
			}

			SetFocusAtSelected();
		}

		private void SetFocusAtSelected()
		{
			if (indexOfSelected < 0)
			{
				return;
			}

			var viewportHeight = scrollViewport.rect.height;

			// Update layout group
			scrollViewContent.SetLayoutVertical();

			// The ScrollRect is disabled so it cannot move the content while the new position is
			// set. The coroutine turns it back on.
			scrollRect.enabled = false;
			StartCoroutine(EnableScrollViewOnNextUpdate());

			// Row offset from the top of the content: with index 10, cell height 100, spacing 10
			// and padding 20 top and 20 bottom, top = 1000 + 100 + 40 = 1140. With a viewport of
			// 600 the content y becomes 1140 - 300 = 840.
			var top = indexOfSelected * scrollViewContent.cellSize.y
				+ indexOfSelected * scrollViewContent.spacing.y
				+ scrollViewContent.padding.top
				+ scrollViewContent.padding.bottom;

			var contentTrasnform = (RectTransform)scrollViewContent.transform;
			var pos = contentTrasnform.anchoredPosition;
			pos.y = top - viewportHeight / 2;
			contentTrasnform.anchoredPosition = pos;
		}

		private IEnumerator EnableScrollViewOnNextUpdate()
		{
			// Per one frame only the scroll view item is being created.
			yield return new WaitForEndOfFrame();
			// Wait another frame to update content
			yield return new WaitForEndOfFrame();

			// Re-enabled only after two end-of-frame waits.
			scrollRect.enabled = true;
		}
	}
}
