/*
 * Shows the reward reveal for an opened chest. Render sets the notice text, puts the chest's
 * FlipBoxViewBehaviour under the reward holder, and starts the opening animation. It also turns
 * the box contents into a queue of reward items, records the acquisition for analytics, and
 * updates the energy row. Each tap on the chest dequeues one item and flips the card to show it. A
 * tap on an empty queue emits on CloseReceiver, hides the card and info view, and destroys the
 * chest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Scenes.Purchases.Views;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol.Abilities;
using TelsaFen.MeldaVel.Protocol.Purchases;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Purchases
{
	public class RewardLayerBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Picks which FlipCardViewBehaviour method shows a queued item.
		/// </summary>
		private enum ContentItemRenderType
		{
			Resource1,
			Resource2,
			Ability,
		}

		[SerializeField] private GameObject root;
		[SerializeField] private GameObject rewardHolder;
		[SerializeField] private GameObject card;
		[SerializeField] private AudioSource audioSource;
		[SerializeField] private AudioClip startClip;
		[SerializeField] private GameObject tapClipPrefab;
		[SerializeField] private GameObject firstOpenClipPrefab;
		[SerializeField] private RewardInfoViewBehaviour rewardInfoViewBehaviour;
		[SerializeField] private GameObject energyLayout;
		[SerializeField] private Text energyDiffText;
		[SerializeField] private Text noticeText;

		private readonly ISubject<Unit> onCloseSubject = new Subject<Unit>();
		private FlipBoxViewBehaviour box;
		/// <summary>
		/// Consumed one item per chest tap and replaced by every Render.
		/// </summary>
		private Queue<ContentItem> contentQueue = new Queue<ContentItem>();
		/// <summary>
		/// Stored so AnimateOpen can still read it after its delay.
		/// </summary>
		private bool renderAr;

		public void Render(PurchaseEntity entity, GameObject chestObject, bool purchased = true, bool arMode = false)
		{
			if (null != noticeText)
			{
				var catalog = Messages.UnsafeInstance().Catalog;
				noticeText.text = catalog.GetString("Tap the chest to get rewards");
			}

			// If chestObject is null or destroyed, box keeps the chest from the previous Render.
			if (chestObject)
			{
				box = chestObject.GetComponent<FlipBoxViewBehaviour>();
				box.SetTransform(rewardHolder.transform);
			}
			
			renderAr = arMode;
			root.SetActive(true);
			StartCoroutine(AnimateOpen());
			
			// For example, contents of Resource1 = 50, Resource2 = 0 and two abilities give a
			// queue of three items: taps one to three show them, and the fourth tap closes.
			contentQueue = MapContents(entity, purchased);

			// The energy row is updated only when a diff text is assigned.
			if (null != energyDiffText)
			{
				energyDiffText.text = entity.EnergyDiff.ToString();

				// The energy row is hidden for a zero diff and shown again for a non-zero diff.
				if (entity.EnergyDiff == 0 && null != energyLayout)
				{
					GameObjects.NotActive(energyLayout);
				}
				else if (null != energyLayout)
				{
					GameObjects.Active(energyLayout);
				}
			}
		}

		private IEnumerator AnimateOpen()
		{
			var preSound = Instantiate(firstOpenClipPrefab, Camera.main.transform.position, Quaternion.identity);
			Destroy(preSound, 3f);
			// The chest's own animation starts 0.8 s after the first sound; each sound object is
			// removed after 3 s.
			yield return new WaitForSeconds(.8f);
			
			box.Render(renderAr);

			var postSound = Instantiate(tapClipPrefab, Camera.main.transform.position, Quaternion.identity);
			Destroy(postSound, 3f);
		}

		public void HideLayer()
		{
			root.SetActive(false);
		}

		public void OnChestClick()
		{
			AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");
			
			// Closing is reached only through a tap after the last item has been shown.
			if (contentQueue.IsNullOrEmpty())
			{
				onCloseSubject.OnNext(Unit.Default);
				card.SetActive(false);
				rewardInfoViewBehaviour.Hide();

				if (null != box)
				{
					box.Destroy();
				}

				return;
			}

			var item = contentQueue.Dequeue();

			if (item.RenderType == ContentItemRenderType.Resource1)
			{
				FlipCardViewBehaviour.ApplyResource1(card, item.Count, rewardInfoViewBehaviour);
			}
			else if (item.RenderType == ContentItemRenderType.Resource2)
			{
				FlipCardViewBehaviour.ApplyResource2(card, item.Count, rewardInfoViewBehaviour);
			}
			else
			{
				FlipCardViewBehaviour.ApplyAbility(card, item.Ability, item.Count, rewardInfoViewBehaviour);
			}

			// Each revealed item also fires the chest's "Tap" animation trigger.
			box.Animator.SetTrigger("Tap");
			
			// Turning the card off and on again re-runs its enable-time behaviour for every item,
			// even when it is already active.
			card.SetActive(false);
			card.SetActive(true);

			var postSound = Instantiate(tapClipPrefab, Camera.main.transform.position, Quaternion.identity);
			Destroy(postSound, 3f);
		}

		private void PlayClip(AudioClip clip)
		{	
			audioSource.Stop();
			audioSource.clip = clip;
			audioSource.Play();
		}

		/// <summary>
		/// Zero resource amounts are skipped; abilities are queued in list order with their counts.
		/// Null contents return an empty queue without an analytics event.
		/// </summary>
		private Queue<ContentItem> MapContents(PurchaseEntity purchase, bool purchased)
		{
			var queue = new Queue<ContentItem>();

			var boxContents = purchase.BoxContents;
			if (null == boxContents)
			{
				return queue;
			}

			if (boxContents.Resource1 != 0)
			{
				queue.Enqueue(new ContentItem(ContentItemRenderType.Resource1, null, boxContents.Resource1));
			}

			if (boxContents.Resource2 != 0)
			{
				queue.Enqueue(new ContentItem(ContentItemRenderType.Resource2, null, boxContents.Resource2));
			}

			if (null != boxContents.Abilities)
			{
				foreach (var boxAbility in boxContents.Abilities)
				{
					queue.Enqueue(new ContentItem(ContentItemRenderType.Ability, boxAbility.Ability, boxAbility.Count));
				}
			}

			// Recorded once per Render, with the purchased flag passed through.
			AnalyticsWrapper.TrackBoxAquire(purchase, purchased);

			return queue;
		}

		/// <summary>
		/// The shop scene listens here to swap back to its root layer.
		/// </summary>
		public IObservable<Unit> CloseReceiver => onCloseSubject;

		public GameObject RewardHolder => rewardHolder;

		/// <summary>
		/// Ability is null for the two resource item types.
		/// </summary>
		private class ContentItem
		{
			public ContentItem(ContentItemRenderType renderType, AbilityEntity ability, int count)
			{
				RenderType = renderType;
				Ability = ability;
				Count = count;
			}

			public ContentItemRenderType RenderType { get; private set; }
			public AbilityEntity Ability { get; private set; }
			public int Count { get; private set; }
		}
	}
}
