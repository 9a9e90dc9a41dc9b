/*
 * Progress overlay with a delayed retry button. When retries are enabled, the button appears two
 * seconds after the overlay is enabled. Clicking it publishes a notification through RetryReceiver
 * and hides the button. Disabling the overlay hides the button and cancels any pending timer.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TelsaFen.MeldaVel.Client.Util;

namespace TelsaFen.MeldaVel.Client.Scenes.Main.Views
{
    public class InfProgressLayerBehaviour : MonoBehaviour
    {
        private readonly TimeSpan retryDelay = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Subject that is exposed to subscribers as RetryReceiver, so they can only observe it.
        /// </summary>
        private readonly ISubject<Unit> retrySubject = new Subject<Unit>();
        [SerializeField] private Button retryButton;
        private IDisposable currentRetry;

        [UsedImplicitly]
        private void Start()
        {
            var c = Messages.UnsafeInstance().Catalog;
            retryButton.SetText(c.GetString("Retry"));
            GameObjects.NotActive(retryButton.gameObject);
        }

        private void OnEnable()
        {
            // RetriesEnabled is read only at enable time, so changing it later takes effect on the
            // next enable.
            if (RetriesEnabled)
            {
                // The timer completes off the main thread, and ObserveOnMainThread moves the
                // button activation back onto Unity's main thread.
                currentRetry = Observable.Timer(retryDelay)
                    .ObserveOnMainThread()
                    .Subscribe(r => { GameObjects.Active(retryButton.gameObject); });
            }
        }

        private void OnDisable()
        {
            GameObjects.NotActive(retryButton.gameObject);
            if (currentRetry != null)
            {
                currentRetry.Dispose();
                currentRetry = null;
            }
        }

        /// <summary>
        /// The button is hidden after notifying, so it shows again only after another disable and
        /// enable cycle.
        /// </summary>
        public void OnInnerRetryClick()
        {
            retrySubject.OnNext(Unit.Default);
            GameObjects.NotActive(retryButton.gameObject);
        }

        public bool RetriesEnabled { get; set; }
        public IObservable<Unit> RetryReceiver
        {
            get { return retrySubject; }
        }
    }
}
