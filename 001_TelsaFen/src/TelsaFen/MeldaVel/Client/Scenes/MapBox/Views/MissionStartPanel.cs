/*
 * Shows a chest that can be claimed by sending a creature. Each time the panel is enabled, it
 * disables the button with a Checking label, hides the creature icon and requests the player's
 * creatures. When the list arrives, the button becomes Send with the last selected creature's icon
 * if any creature has no current claim; otherwise it stays disabled as Nobody to send. Render
 * fills in the reward icon, texts, claim duration and energy figure from the context. The owner
 * supplies the send callback through DoOnSend, and a Send click disables the button before calling
 * it.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.ChestInteraction;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Creatures;
using TelsaFen.MeldaVel.Protocol.Markers;
using TelsaFen.MeldaVel.UI.Components;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Boxes = TelsaFen.MeldaVel.Client.Models.Boxes;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox.Views
{
    public class MissionStartPanel : ResourceInteractionPanel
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
        private Button claimButton;

        [SerializeField]
        private Text claimButtonValueText;

        [SerializeField]
        private RawImage claimButtonCreatureImage;

        [SerializeField]
        private Text claimTimeNoticeText;

        [SerializeField]
        private Text claimTimeValueText;

        /// <summary>
        /// Set through DoOnSend and kept after use, unlike the base class close action.
        /// </summary>
        private Action<MissionStartPanel> onSendAction;

        [UsedImplicitly]
        private void Start()
        {
            // Set once in Start; unlike the other texts, it does not change with the rendered
            // marker.
            claimTimeNoticeText.text = Catalog.GetString("Time to find chest").ToUpper();
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // The creature list arrives later through the UniRx subscription; until then the
            // button keeps the Checking state set below.
            Executor.Execute(new GetSelfCreaturesRequest())
                .Subscribe(OnCreaturesUsageRefreshed);

            claimButton.interactable = false;
            GameObjects.SetText(claimButton, Catalog.GetString("Checking"));
            // Hides the creature icon at once: target alpha 0 over 0 seconds, ignoring the time
            // scale.
            claimButtonCreatureImage.CrossFadeAlpha(0f, 0f, true);
        }

        public override void Render(ChestInteractionContext context)
        {
            MarkerEntity model = context.Model;
            var contents = model.RankedContents.BoxContents;
            var energyMissing = model.RankedContents.BoxContents.EnergyDiff;

            rewardImage.SetSpriteAsync(Boxes.FetchBoxIconForRank(contents.BoxRankId));

            titleText.text = Boxes.TitleForRankId(contents.BoxRankId, Catalog);
            noticeText.text = Catalog.GetString("Reward Chest");

            descTitleText.text = Catalog.GetString("Collection Rank") + " " 
                + context.Player.CollectionRank.Current.RankId;
            descNoticeText.text = Boxes.GetBoxDescription(contents, Catalog);
            
            // The format comes from the catalog, so translations can relabel it. D2 pads each part
            // to two digits.
            var claimTime = Catalog.GetString("{0:D2}h:{1:D2}m");
            // ClaimsInMunutes of 95 gives a span of 1 h 35 m, shown as "01h:35m".
            var span = TimeSpan.FromMinutes(contents.ClaimsInMunutes);
            claimTimeValueText.text = string.Format(claimTime, span.Hours, span.Minutes);
            
            // The number shown is the contents' EnergyDiff, while the colour comes from
            // context.EnergyMissing. With EnergyMissing 5 the text is red; with 0 or less it is
            // white.
            claimButtonValueText.text = energyMissing.ToString();
            claimButtonValueText.color = context.EnergyMissing > 0 
                ? Color.red 
                : Color.white;
        }

        private void OnCreaturesUsageRefreshed(CreaturesListEntity creatures)
        {
            // A creature counts as usable only when it has no current claim.
            var usableCreatures = creatures.Creatures.Where(c => c.CurrentClaim == null).ToList();
            // With no usable creature, the button stays disabled and the icon stays hidden.
            if (usableCreatures.Count <= 0)
            {
                claimButton.interactable = false;
                GameObjects.SetText(claimButton, Catalog.GetString("Nobody to send"));
                return;
            }

            // The icon comes from the stored last-selected creature type rather than from this
            // list.
            claimButtonCreatureImage.SetTextureAsync(
                Creatures.FetchCreatureIcon(StorageImpl.Instance.LastSelectedCreatureTypeId));
            claimButton.interactable = true;
            GameObjects.SetText(claimButton, Catalog.GetString("Send"));
        }

        public void OnStartMissionClick()
        {
            // The button is disabled before the callback so a second tap can't send again.
            // OnEnable keeps it disabled again until the creature check passes.
            claimButton.interactable = false;

            onSendAction(this);
        }

        /// <summary>
        /// Returns this for chaining; a later call replaces the callback.
        /// </summary>
        public MissionStartPanel DoOnSend(Action<MissionStartPanel> onSend)
        {
            onSendAction = onSend;
            return this;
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
