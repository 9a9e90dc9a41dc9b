/*
 * Toggles a progress layer and, on error, hides it and builds an alert layer carrying the message
 * plus translated Cancel and Retry actions. Clicking either action destroys that alert and pushes
 * a Unit into the matching subject, which callers observe through RetryReceiver and
 * CancelReceiver, so RenderError has to run before any click can emit.
 */
using TelsaFen.MeldaVel.Client.Util;
using UniRx;
using UnityEngine;
using System.Collections.Generic;
using System;
using NGettext;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities
{
    public class RootLayerBehaviour : MonoBehaviour
    {
        [SerializeField]
        private GameObject infProgressLayer;

        /// <summary>
        /// Set by RenderError and read by both click handlers; Unity's overloaded null check makes
        /// it compare as null once the destroyed alert is gone.
        /// </summary>
        private GameObject currentAlertLayer;

        private readonly ISubject<Unit> retrySubject = new Subject<Unit>();
        private readonly ISubject<Unit> cancelSubject = new Subject<Unit>();

        public void RenderProgress(bool isShowing)
        {
            if (isShowing) GameObjects.Active(infProgressLayer);
            else GameObjects.NotActive(infProgressLayer);
        }

        public void RenderError(string message)
        {
            GameObjects.NotActive(infProgressLayer);
            ICatalog catalog = Messages.UnsafeInstance().Catalog;
            // The translated labels are the keys, so they must differ: the initializer uses
            // Dictionary.Add, which throws on a duplicate key.
            Dictionary<string, Action> alertActions = new Dictionary<string, Action>()
    		{
    			{ catalog.GetString("Cancel") , OnAlertCancelClick },
    			{ catalog.GetString("Retry") , OnAlertRetryClick }
    		};
            currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
            AlertLayerBehaviour.ApplyText(currentAlertLayer, message);
            AlertLayerBehaviour.ApplyActions(currentAlertLayer, alertActions);
        }

        public IObservable<Unit> RetryReceiver { get { return retrySubject; } }
        public IObservable<Unit> CancelReceiver { get { return cancelSubject; } }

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
