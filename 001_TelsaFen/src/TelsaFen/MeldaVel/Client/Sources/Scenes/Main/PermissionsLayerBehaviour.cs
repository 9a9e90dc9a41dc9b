/*
 * Permission prompt layer: Render records which permission is being asked and fills the localized
 * title, notice and button labels, and the two button handlers log the choice to analytics and
 * then publish it as a PermissionResult through an observable. Callers subscribe to
 * OnResultsSubject to react; the layer itself neither hides nor changes state after a click.
 */
using System;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Sources.Scenes.Main
{
	public class PermissionsLayerBehaviour : MonoBehaviour
	{
		public enum PermissionType
		{
			CAMERA,
			LOCATION,
			NOTIFY
		}

		public class PermissionResult
		{
			public PermissionType Type { get; private set; }

			public bool Granted { get; private set; }

			public PermissionResult(PermissionType type, bool granted)
			{
				Type = type;
				Granted = granted;
			}
		}

		[SerializeField]
		private Text titleText;

		[SerializeField]
		private Text noticeText;

		[SerializeField]
		private Button applyButton;

		[SerializeField]
		private Button declineButton;

		/// <summary>
		/// Read by both click handlers; before any Render it holds the enum's default, CAMERA.
		/// </summary>
		private PermissionType currentType;

		/// <summary>
		/// Emits one result per click; a subscriber added later does not receive earlier results.
		/// </summary>
		private readonly ISubject<PermissionResult> onResultsSubject = new UniRx.Subject<PermissionResult>();

		public void Render(PermissionType type)
		{
			currentType = type;
			ICatalog catalog = Messages.UnsafeInstance().Catalog;
			applyButton.SetText(catalog.GetString("Allow"));
			declineButton.SetText(catalog.GetString("Decline"));
			Localize(type, catalog);
		}

		public IObservable<PermissionResult> OnResultsSubject => onResultsSubject;

		public void OnInnerApplyClick()
		{
			AnalyticsWrapper.TrackPermissionsAction(currentType.ToString(), true);
			onResultsSubject.OnNext(new PermissionResult(currentType, true));
		}

		public void OnInnerDeclineClick()
		{
			AnalyticsWrapper.TrackPermissionsAction(currentType.ToString(), false);
			onResultsSubject.OnNext(new PermissionResult(currentType, false));
		}

		private void Localize(PermissionType type, ICatalog catalog)
		{
			switch (type)
			{
				case PermissionType.CAMERA:
					titleText.text = catalog.GetString("Allow access to camera");
					noticeText.text = catalog.GetString("You will be able to battle and find treasures in augmented reality mode.");
					break;
				case PermissionType.LOCATION:
					titleText.text = catalog.GetString("Enable geolocation");
					noticeText.text = catalog.GetString("Geolocation services must be enabled to find treasures on the map.");
					break;
				// NOTIFY and any other value fall through to the notification text.
				default:
					titleText.text = catalog.GetString("Allow to send notifications");
					noticeText.text = catalog.GetString("You will be able to receive news, messages and battle invites from other players.");
					break;
			}
		}
	}
}
