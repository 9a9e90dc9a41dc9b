/*
 * Shows a request error as an alert with localized Cancel and Retry actions, after hiding the
 * progress layout. It reports which action was clicked through two observables that the ranks
 * scene subscribes to.
 */
using System;
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Scenes.Ranks
{
	public class RootLayerBehaviour : MonoBehaviour
	{
		[SerializeField] private GameObject infProgressLayout = null;
		private GameObject currentAlertLayer = null;

		private readonly ISubject<Unit> retrySubject = new Subject<Unit>();
		private readonly ISubject<Unit> cancelSubject = new Subject<Unit>();
		
		public void RenderError(string message)
		{
			GameObjects.NotActive(infProgressLayout);

			var catalog = Messages.UnsafeInstance().Catalog;
			var actions = new Dictionary<string, System.Action>
			{
				{catalog.GetString("Cancel"), OnAlertCancelClick},
				{catalog.GetString("Retry"), OnAlertRetryClick}
			};
			
			currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
			AlertLayerBehaviour.ApplyText(currentAlertLayer, message);
			AlertLayerBehaviour.ApplyActions(currentAlertLayer, actions);
		}
		
		public IObservable<Unit> RetryReceiver => retrySubject;
		public IObservable<Unit> CancelReceiver => cancelSubject;

		/// <summary>
		/// Cancel and Retry each destroy the alert before notifying. The null check uses Unity's
		/// overloaded equality, which treats a destroyed alert as null.
		/// </summary>
		private void OnAlertCancelClick()
		{
			if (null != currentAlertLayer)
			{
				Destroy(currentAlertLayer);
				cancelSubject.OnNext(Unit.Default);
			}
		}
		
		private void OnAlertRetryClick()
		{
			if (null != currentAlertLayer)
			{
				Destroy(currentAlertLayer);
				retrySubject.OnNext(Unit.Default);
			}
		}
	}
}
