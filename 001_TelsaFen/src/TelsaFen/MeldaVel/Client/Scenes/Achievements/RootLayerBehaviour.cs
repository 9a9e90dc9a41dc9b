/*
 * Renders the achievements screen: a progress view, an error placeholder, the two resource counts,
 * and a scrollable list of reward cells. AchievementsBehaviour.Refresh calls RenderProgress and
 * then Render or RenderError. Render stores the player so each cell is built with it, then
 * rebuilds the list. A collect click on a cell shows progress and sends a put request for the
 * reward's next received state. On success it pushes the returned id through
 * RequireRefreshReceiver, and the owning behaviour answers that by calling Refresh again.
 */
using System;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Rewards;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Achievements
{
    public class RootLayerBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Text resource1Text;
        [SerializeField]
        private Text resource2Text;
        [SerializeField]
        private Text placeholderText;
        [SerializeField]
        private Transform scrollViewContent;
        [SerializeField]
        private GameObject infProgressLayout;
        [SerializeField]
        private GameObject cellPrefab;

        /// <summary>
        /// Pushes the Id of each successful apply-reward response to subscribers of
        /// RequireRefreshReceiver.
        /// </summary>
        private readonly UniRx.ISubject<int> onRequireRefreshSubject = new UniRx.Subject<int>();

        /// <summary>
        /// Set by Render before the list is rebuilt, because RenderRewardCell passes it to every
        /// cell it builds.
        /// </summary>
        private PlayerEntity currentPlayer;
        private RewardsListEntity currentRewards;

        public void Render(PlayerEntity player, RewardsListEntity rewards)
        {
            currentPlayer = player;
            currentRewards = rewards;
            resource1Text.text = player.Resource1.ToString();
            resource2Text.text = player.Resource2.ToString();
            GameObjects.Active(resource1Text.gameObject, resource2Text.gameObject);
            RenderRewardsList(rewards);
        }

        public void RenderProgress(bool isEnabled)
        {
            if (isEnabled)
            {
                GameObjects.NotActive(scrollViewContent.gameObject, resource1Text.gameObject, resource2Text.gameObject);
                GameObjects.Active(infProgressLayout);
            }
            else
            {
                GameObjects.Active(scrollViewContent.gameObject, resource1Text.gameObject, resource2Text.gameObject);
                GameObjects.NotActive(infProgressLayout);
            }
        }

        public void RenderError(string message)
        {
            GameObjects.NotActive(infProgressLayout, scrollViewContent.gameObject);
            GameObjects.Active(placeholderText.gameObject);
            placeholderText.text = message;
        }

        public IObservable<int> RequireRefreshReceiver => onRequireRefreshSubject;

        private void RenderRewardsList(RewardsListEntity rewards)
        {
            // The list is emptied and the content shown before cells are added, so a re-render
            // replaces the old cells.
            scrollViewContent.ClearUnsafe();
            RenderProgress(false);

            var gt = Messages.UnsafeInstance().Catalog;
            if (null != rewards && !rewards.Current.IsNullOrEmpty())
            {
                // Rewards already in progress come first, each with its own spec. The cells for
                // bare specs follow with a null reward.
                foreach (var reward in rewards.Current)
                {
                    RenderRewardCell(reward, reward.Spec);
                }
            }

            if (null != rewards && !rewards.Specs.IsNullOrEmpty())
            {
                foreach (var spec in rewards.Specs)
                {
                    RenderRewardCell(null, spec);
                }
            }
            else if (null == rewards || rewards.Current.IsNullOrEmpty())
            {
                // The placeholder shows only when neither list has a reward.
                RenderError(gt.GetString("No Achievments."));
            }
        }

        private void RenderRewardCell(RewardEntity reward, RewardSpecEntity spec)
        {
            var layout = AchievementCellBehaviour.NewInstance(cellPrefab, currentPlayer, reward, spec);
            // The cell keeps its world position when parented. Its scale is then reset to one and
            // its local z set to zero, so it lies flat in the content plane.
            layout.transform.SetParent(scrollViewContent, true);
            layout.transform.localScale = Vector3.one;
            var x = layout.transform.localPosition.x;
            var y = layout.transform.localPosition.y;
            layout.transform.localPosition = new Vector3(x, y, 0.0f);

            var behaviour = layout.GetComponent<AchievementCellBehaviour>();
            if (null != behaviour)
            {
                // Each built cell reports its collect click here with itself as the argument.
                behaviour.CollectReceiver.Subscribe(OnRewardCellCollectClick);
            }
        }

        private void OnRewardCellCollectClick(AchievementCellBehaviour behaviour)
        {
            RenderProgress(true);
            var gt = Messages.UnsafeInstance().Catalog;
            var rewardId = behaviour.RewardEntity.Id;
            // Requests the state one past what has been received, e.g. ReceivedCurrent 2 sends 3.
            var rewardState = behaviour.RewardEntity.ReceivedCurrent + 1;
            Executor.Execute<IntEntity>(new PutApplyRewardRequest(rewardId, rewardState), true).Subscribe(r =>
            {
                // The screen is not redrawn here: AchievementsBehaviour subscribes to this stream
                // and runs Refresh, which fetches fresh data and calls Render.
                onRequireRefreshSubject.OnNext(r.Id);
            }, ex => {
                RenderError(HttpException.DefaultMessage(ex, gt));
            });
        }

    }
}
