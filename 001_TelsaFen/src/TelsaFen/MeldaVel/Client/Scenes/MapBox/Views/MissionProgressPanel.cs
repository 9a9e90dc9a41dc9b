/*
 * Shows a chest that a creature is currently claiming. Render fills in the reward icon, claimer
 * icon, title, rank and description from the context, then compares the claim's end time with the
 * current time. If time remains, the panel shows a Speed Up button priced in the claimer's
 * Resource2 and starts a countdown. Otherwise, or once the countdown hands off to ShowFinished, it
 * shows the Open button instead. The owner registers a finish callback through DoOnFinish; an Open
 * click invokes it and then locks both buttons until the panel is next enabled.
 */
using System;
using TelsaFen.MeldaVel.Client.ChestInteraction;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.Protocol.Players;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox.Views
{
    public class MissionProgressPanel : ResourceInteractionPanel
    {
        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text noticeText;

        [SerializeField]
        private Image rewardImage;

        [SerializeField]
        private Text descTitleText;

        [SerializeField]
        private Text descNoticeText;

        [SerializeField]
        private Button speedupButton;

        [SerializeField]
        private Text speedupButtonValueText;

        [SerializeField]
        private Button completeButton;

        [SerializeField]
        private RawImage currentClaimerImage;

        [SerializeField]
        private TimerText timeTillFinish;

        /// <summary>
        /// Set through DoOnFinish. Unlike the base class close action, it is kept after being
        /// called.
        /// </summary>
        private Action<MissionProgressPanel> onFinishAction;

        /// <summary>
        /// Re-enables both buttons, because OnFinishMissionClick leaves them disabled. Showing the
        /// panel again therefore makes them clickable once more.
        /// </summary>
        private void OnEnable()
        {
            completeButton.interactable = true;
            speedupButton.interactable = true;
        }

        public override void Render(ChestInteractionContext context)
        {
            var contents = context.Model.RankedContents.BoxContents;

            rewardImage.SetSpriteAsync(Boxes.FetchBoxIconForRank(contents.BoxRankId));
            currentClaimerImage.SetTextureAsync(Creatures.FetchCreatureIcon(context.Model.CurrentClaimer.CharacterType));

            titleText.text = Boxes.TitleForRankId(contents.BoxRankId, Catalog);
            noticeText.text = Catalog.GetString("Reward Chest");

            // The label is localized, and the number appended to it is the player's current
            // collection rank id, not the chest's rank.
            descTitleText.text = Catalog.GetString("Collection Rank") + " " 
                + context.Player.CollectionRank.Current.RankId;
            descNoticeText.text = Boxes.GetBoxDescription(contents, Catalog);

            var claimer = context.Model.CurrentClaimer;
            // EndsAt and RichTime.UnixTime() are both Unix milliseconds; a claimer ending at
            // 100000 seen at 40000 leaves 60 seconds.
            var secondsLeft = claimer.EndsAt - RichTime.UnixTime();
            // A claim that is already at or past its end skips the countdown and shows the Open
            // button straight away.
            if (secondsLeft <= 0)
            {
                ShowFinished();
            }
            else
            {
                ShowPending(context.Player, context.Model);

                // ShowFinished is handed to the countdown, so the panel can switch to the Open
                // state without another Render.
                timeTillFinish.StartCountdown(secondsLeft, ShowFinished);
            }
        }

        /// <summary>
        /// Exactly one of the two buttons is visible at a time: Speed Up here, and Open in
        /// ShowFinished.
        /// </summary>
        private void ShowPending(PlayerEntity player, MarkerEntity marker)
        {
            GameObjects.NotActive(completeButton.gameObject);
            GameObjects.Active(speedupButton.gameObject);
            GameObjects.SetText(speedupButton, Catalog.GetString("Speed Up"));
            
            speedupButtonValueText.text = marker.CurrentClaimer.Resource2.ToString();
            // The price turns red when the player can't cover it. With a price of 50, holding 49
            // shows red and holding 50 shows white.
            speedupButtonValueText.color = player.Resource2 >= marker.CurrentClaimer.Resource2 
                ? Color.white
                : Color.red;
        }

        private void ShowFinished()
        {
            GameObjects.Active(completeButton.gameObject);
            GameObjects.NotActive(speedupButton.gameObject);
            GameObjects.SetText(completeButton, Catalog.GetString("Open"));
        }

        /// <summary>
        /// Returns this so it can be chained after DoOnClose&lt;MissionProgressPanel&gt;. A later
        /// call replaces the earlier callback.
        /// </summary>
        public MissionProgressPanel DoOnFinish(Action<MissionProgressPanel> onFinish)
        {
            onFinishAction = onFinish;
            return this;
        }

        public void OnFinishMissionClick()
        {
            onFinishAction(this);

            // Both buttons stay disabled after the callback runs, until OnEnable restores them, so
            // repeated clicks cannot reach the callback again.
            completeButton.interactable = false;
            speedupButton.interactable = false;
        }

        /// <summary>
        /// Read-only pair of a marker and a box definition, exposed through getters.
        /// </summary>
        public class InnerMarkerDef
        {
            private readonly MarkerEntity marker;
            private readonly Protocol.Meta.BoxDefEntity boxDef;

            public InnerMarkerDef(MarkerEntity marker, Protocol.Meta.BoxDefEntity boxDef)
            {
                this.marker = marker;
                this.boxDef = boxDef;
            }

            public MarkerEntity Marker
            {
                get { return marker; }
            }

            public Protocol.Meta.BoxDefEntity BoxDef
            {
                get { return boxDef; }
            }
        }
    }
}
