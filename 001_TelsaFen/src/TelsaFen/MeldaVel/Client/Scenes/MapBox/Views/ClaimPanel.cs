/*
 * Fills a chest claim panel from an interaction context. It shows the rank icon fading in once it
 * loads, the title and description texts, the player's collection rank and the energy cost. Each
 * enable makes the open button clickable again, and a click disables it before calling the action
 * set through DoOnClaim. This lets one click per showing reach the action.
 */
using System;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.ChestInteraction;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Meta;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox.Views
{
	public class ClaimPanel : Map.Views.ResourceInteractionPanel
	{
		private const float FadeInDuration = 1.0f;

		[SerializeField] private Text titleText;
		[SerializeField] private Text noticeText;
		[SerializeField] private Image rewardImage;
		[SerializeField] private Text descTitleText;
		[SerializeField] private Text descNoticeText;
		[SerializeField] private Text energyDiffText;
		[SerializeField] private GameObject energyLayout;
		[SerializeField] private Button openButton;
		
		private Action<ClaimPanel> onOpenAction;

		private void OnEnable()
		{
			openButton.interactable = true;
		}

		/// <summary>
		/// Returns the panel for chaining; a later call replaces the earlier action.
		/// </summary>
		public ClaimPanel DoOnClaim(Action<ClaimPanel> onOpen)
		{
			onOpenAction = onOpen;
			return this;
		}

		[UsedImplicitly]
		public void OnClaimReward()
		{
			openButton.interactable = false;
			
			// There is no null check, so DoOnClaim must be called before the button can be
			// clicked.
			onOpenAction(this);
		}

		public override void Render(ChestInteractionContext context)
		{
			BoxDefEntity box = context.Model.RankedContents.BoxContents;

			// Starts fully transparent, so the old sprite is not seen before the new icon fades in
			// over one second.
			rewardImage.GetComponent<CanvasRenderer>().SetAlpha(0);
			Boxes.FetchBoxIconForRank(box.BoxRankId).Subscribe(s =>
			{
				rewardImage.sprite = s;
				rewardImage.CrossFadeAlpha(1.0f, FadeInDuration, true);
			});

			titleText.text = Boxes.TitleForRankId(box.BoxRankId, Catalog);
			noticeText.text = Catalog.GetString("Reward Chest");
			
			descTitleText.text = Catalog.GetString("Collection Rank") + " " + context.Player.CollectionRank.Current.RankId;
			descNoticeText.text = Boxes.GetBoxDescription(box, Catalog);

			openButton.SetText(Catalog.GetString("Find"));

			// An EnergyDiff of 3 shows "-3"; a value of 0 hides the layout, although its text is
			// still set.
			energyLayout.SetActive(box.EnergyDiff != 0);
			energyDiffText.text = "-" + box.EnergyDiff;
		}
	}
}
