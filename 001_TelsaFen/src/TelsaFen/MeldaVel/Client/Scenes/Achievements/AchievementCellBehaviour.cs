/*
 * Fills one achievement list cell from a player, an optional reward-progress record and the
 * achievement spec, and decides which parts are visible: the reward preview, the collect button,
 * the progress bar, the completion notice and the rank stars. NewInstance clones a prefab and
 * calls ApplyContent. ApplyContent stores the three entities, writes the texts, starts an
 * asynchronous icon load and sets the stars last. A null reward means no progress yet, and a
 * non-zero CompletedAt means the achievement is finished. Otherwise, for a single-rank spec the
 * collect state decides the view, and for a multi-rank spec the next unreceived rank does.
 * Subscribers to CollectReceiver get the cell back when InnerOnCollectReceiver is invoked.
 */
using System;
using System.Linq;
using NGettext;
using Facebook.Unity;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Rewards;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Scenes.Achievements
{
	public class AchievementCellBehaviour : MonoBehaviour
	{
		private const string IconPathFmt = "Ui/Scenes/Achievements/Icons/{0}";
		private const string SummaryReplaceKey = "%current";

		#pragma warning disable 649
		[SerializeField] private Text titleText;
		[SerializeField] private Text descriptionText;
		[SerializeField] private Image iconImage;
		// energy reward layout
		[SerializeField] private Text resourceNoticeText;
		[SerializeField] private GameObject resource2Layout;
		[SerializeField] private Text resource2Text;
		[SerializeField] private Button applyButton;
		// progress layout
		[SerializeField] private GameObject progressLayout;
		[SerializeField] private Slider progressSlider;
		[SerializeField] private Text progressText;
		// achievement was completed
		[SerializeField] private Text completionNoticeText;		
		[SerializeField] private RankStarViewBehaviour rankOneLayout;
		[SerializeField] private GameObject rankThreeLayout;
		[SerializeField] private RankStarViewBehaviour[] rankThreeItems;
		#pragma warning restore 649

		/// <summary>
		/// Pushes this cell to CollectReceiver subscribers, who can then read PlayerEntity,
		/// RewardEntity and RewardSpecEntity from it.
		/// </summary>
		private readonly ISubject<AchievementCellBehaviour> onCollectSubject = new Subject<AchievementCellBehaviour>();

		/// <summary>
		/// PlayerEntity が設定された状態で戻るよ
		/// </summary>
		/// <returns>The instance.</returns>
		public static GameObject NewInstance(GameObject prefab, PlayerEntity player, RewardEntity reward, RewardSpecEntity spec)
		{			
			var layout = Instantiate (prefab, Vector3.zero, Quaternion.identity);
			var behaviour = layout.GetComponent<AchievementCellBehaviour> ();
			// Content is applied only when the component sits on the clone's root object;
			// otherwise the clone is returned unfilled.
			if (null != behaviour) {
				behaviour.ApplyContent (player, reward, spec);
			}	
			return layout;
		}

		public void ApplyContent(PlayerEntity player, RewardEntity reward, RewardSpecEntity spec)
		{
			var catalog = Util.Messages.UnsafeInstance(null).Catalog;
			this.PlayerEntity = player;
			this.RewardEntity = reward;
			this.RewardSpecEntity = spec;
			resourceNoticeText.text = catalog.GetString("Reward") + ":";
			titleText.text = spec.Title;
			// By default the first rank's threshold replaces %current; the multi-rank branch below
			// overwrites this with the target of the rank being worked on.
			descriptionText.text = spec.Summary.Replace (SummaryReplaceKey, spec.Ranks [0].ToStringNullOk ());
			applyButton.SetText (catalog.GetString ("Collect"));
			completionNoticeText.text = catalog.GetString ("Achievement Completed");
			// By default the first Resource2 entry is shown as the reward; the multi-rank branch
			// below replaces it with the entry for the current rank.
			resource2Text.text = spec.Resource2.First().ToStringNullOk ();
			LoadIcon (spec.Id);

			if (null == reward) {
				GameObjects.NotActive (applyButton.gameObject, progressLayout.gameObject, completionNoticeText.gameObject);
				GameObjects.Active (resourceNoticeText.gameObject, resource2Layout);				
			} else {
				// CompletedAt is checked before the rank count, so a finished achievement shows
				// only the completion notice, however many ranks it has.
				if (reward.CompletedAt != 0) {
					// 完了 : 報酬受け取りも終わっている
					GameObjects.NotActive (resourceNoticeText.gameObject, resource2Layout, applyButton.gameObject, progressLayout);
					GameObjects.Active (completionNoticeText.gameObject);
				} else if (spec.Ranks.CountSafe () <= 1) {
					// ランクがなく、まだ報酬が受けとれていない状況
					GameObjects.NotActive (progressLayout);
					// With a single rank, a ReceivedCurrent of zero means the reward has not been
					// collected yet, so the collect button is shown.
					if (reward.ReceivedCurrent == 0) {
						GameObjects.Active (applyButton.gameObject);
					}
				} else {					
					// 現在のReceivedRankの1つ次のランクを今回の選定とする
					var receivedCurrent = reward.ReceivedCurrent;
					// ReceivedCurrent indexes the rank being worked toward; its window runs from
					// the previous rank's threshold (or 0 for the first rank) up to this rank's
					// threshold.
					var prevRankValue = receivedCurrent > 0 ? spec.Ranks [receivedCurrent-1] : 0;
					var rankRangeLength = spec.Ranks [receivedCurrent] - prevRankValue;
					var v = reward.Current - prevRankValue;
					var currValue = reward.Current;
					var maxValue = spec.Ranks [receivedCurrent];
					resource2Text.text = spec.Resource2 [receivedCurrent].ToStringNullOk ();
					// 上記にそった表示への反映
					progressSlider.value = (float) currValue / maxValue;
					progressText.text = currValue + "/" + maxValue;
					descriptionText.text = spec.Summary.Replace (SummaryReplaceKey, maxValue.ToStringNullOk ());
					// Example: with Ranks [10, 50, 100], ReceivedCurrent 1 and Current 30,
					// prevRankValue is 10, rankRangeLength is 40, v is 20 and the text reads
					// "30/50", so the bar stays. At Current 50, v reaches 40 and the collect
					// button replaces the bar. The test is the same as Current >=
					// Ranks[ReceivedCurrent].
					if (v >= rankRangeLength) {
						// 今回の報酬引き渡しがとれた
						GameObjects.NotActive (progressLayout);
						GameObjects.Active (applyButton.gameObject);
					}
				}
			}

			RenderRankStarsLayout (reward, spec);
		}	

		public PlayerEntity PlayerEntity { get; private set; }
		public RewardEntity RewardEntity { get; private set; }
		public RewardSpecEntity RewardSpecEntity { get; private set; }

		public IObservable<AchievementCellBehaviour> CollectReceiver {
			get { return onCollectSubject; }
		}

		public void InnerOnCollectReceiver ()
		{
			onCollectSubject.OnNext (this);
		}

		// -----------------------------------
		// internal impl
		// -----------------------------------
		private void RenderRankStarsLayout (RewardEntity reward, RewardSpecEntity spec)
		{
			// Single-rank specs use the one-star view and multi-rank specs use the three-star row;
			// the reward states differ only in how many stars are lit.
			if (null == reward) {
				// 未達成で、報酬は表示しない
				if (spec.Ranks.CountSafe () <= 1) {
					GameObjects.NotActive (rankThreeLayout);
					GameObjects.Active (rankOneLayout.gameObject);
					rankOneLayout.StarActive (false);
				} else {
					GameObjects.Active (rankThreeLayout);
					GameObjects.NotActive (rankOneLayout.gameObject);
					RankStarViewBehaviour.EnableArray (rankThreeItems, 0);
				}
				return;
			}

			if (reward.CompletedAt != 0) {
				// 完了 : 報酬受け取りも終わっている
				if (spec.Ranks.CountSafe () <= 1) {
					GameObjects.NotActive (rankThreeLayout);
					GameObjects.Active (rankOneLayout.gameObject);
					// The single star is lit only once the achievement is completed.
					rankOneLayout.StarActive (true);
				} else {					
					GameObjects.Active (rankThreeLayout);
					GameObjects.NotActive (rankOneLayout.gameObject);
					// Lights as many leading stars as there are ranks already received.
					RankStarViewBehaviour.EnableArray (rankThreeItems, reward.ReceivedCurrent);
				}
			} else {
				// 獲得済み（いくつか）
				if (spec.Ranks.CountSafe () <= 1) {
					GameObjects.NotActive (rankThreeLayout);
					GameObjects.Active (rankOneLayout.gameObject);
					rankOneLayout.StarActive (false);
				} else {					
					GameObjects.Active (rankThreeLayout);
					GameObjects.NotActive (rankOneLayout.gameObject);
					RankStarViewBehaviour.EnableArray (rankThreeItems, reward.ReceivedCurrent);
				}
			}
		}

		private void LoadIcon(int rewardTypeId)
		{
			// The icon is looked up by spec id in the Icons resource folder; the image is
			// activated only when a sprite actually loads, so a missing asset leaves the icon as
			// the prefab had it.
			var path = string.Format (IconPathFmt, rewardTypeId);

			Resources.LoadAsync<Sprite>(path)
				.AsObservable()
				.Subscribe (r => {
					var rr = r as ResourceRequest;
					if (null != rr && null != rr.asset) {
						iconImage.sprite = rr.asset as Sprite;
						GameObjects.Active(iconImage.gameObject);
					}
				});
		}						
	}
}
