/*
 * Runs a paged intro story. When enabled, it goes straight to the loading scene if storage says
 * the story was already watched, and otherwise records a story-start event. Each StartPage call
 * moves a page counter forward, stopping at 5, and shows that page's localized text. SwitchPage
 * fires the animator trigger for the current page. OnStoryEnding marks the story as watched,
 * records the end event and loads the loading scene.
 */
using System;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena.Story
{
	public class StoryBehaviour : BaseBehaviour
	{
		private const string HideAnimation = "Hide";

		[SerializeField]
		private Animator animator;
		[SerializeField]
		private Text loreText;


		/// <summary>
		/// Starts at 0, so the first StartPage call shows page 1.
		/// </summary>
		private int currentPage;

		[UsedImplicitly]
		private void Awake()
		{
			// Initialize waits until the message catalog for the current culture emits, so it does
			// not run on the same frame as Awake.
			Messages.Initialize(Locale.CurrentCultureInfo()).Subscribe(
				msg => { Initialize(); });
		}

		[UsedImplicitly]
		private void OnEnable()
		{
			if (Storage.IsMainStoryWatched)
			{
				// Go to loading scene
				HudStateController.LoadScene<Scenes.Loading.LoadingBehaviour>();
			}
			else
			{
				AnalyticsWrapper.TrackStoryStart();
			}
		}

		public void StartPage()
		{
			var catalog = Messages.UnsafeInstance().Catalog;

			// The counter stops at 5, so extra calls, such as a sixth or seventh, keep showing the
			// page-5 text and never leave the switch without a match.
			if (currentPage < 5)
			{
				currentPage++;
			}

			switch (currentPage)
			{
				case 1:
					loreText.text = catalog.GetString("Since the beginning of time magical creatures fight each other in a mystery world called 'Aroland', hidden from our sight."); break;
				case 2:
					loreText.text = catalog.GetString("And every warrior there calls himself an Arosaur!"); break;
				case 3:
					loreText.text = catalog.GetString("But to become a real Arosaur each must endure all the Leagues of Aroland and learn spells from various schools of magic."); break;
				case 4:
					loreText.text = catalog.GetString("But only the bravest and mightiest Arosaur is worthy enough to possess the Great Cup of Aroland, which grants unlimited power and glory."); break;
				case 5:
					loreText.text = catalog.GetString("Now it’s your time to become a great warrior of Aroland."); break;
			}
		}

		public void SwitchPage()
		{
			// The trigger name joins the prefix and the page number: on page 3 it is "Hide3", and
			// before any StartPage call it would be "Hide0".
			animator.SetTrigger(HideAnimation + currentPage);
		}

		public void OnStoryEnding()
		{
			// The watched flag is set before the scene loads, so a later OnEnable on this
			// behaviour skips the story and goes straight to loading.
			Storage.IsMainStoryWatched = true;
			AnalyticsWrapper.TrackStoryEnd();
			// Go to loading scene
			HudStateController.LoadScene<Scenes.Loading.LoadingBehaviour>();
		}
	}
}
