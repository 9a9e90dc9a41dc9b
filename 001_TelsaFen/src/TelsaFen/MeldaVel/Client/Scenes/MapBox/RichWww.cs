/*
 * Turns a WWW request into a UniRx observable. A coroutine polls it until it is done and then
 * emits it.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    public static class RichWww
    {
        /// <summary>
        /// Emits the request once it is done, checked each frame, then completes.
        /// </summary>
        public static IObservable<WWW> AsAsyncOperation(this WWW www)
        {
            return Observable.FromCoroutine<WWW>((observer, cancel) => Wait(www, observer, cancel));
        }

        private static IEnumerator Wait(WWW www, IObserver<WWW> observer, CancellationToken cancel)
        {
            // Checked once per frame. A request that is already done skips the wait and emits in
            // the same step.
            while (!www.isDone && !cancel.IsCancellationRequested)
            {
                yield return null;
            }
            // A cancelled wait ends silently, with neither a value nor completion.
            if (cancel.IsCancellationRequested)
            {
                yield break;
            }
            // The request is emitted whether or not it ended with an error, so callers must
            // inspect it themselves.
            observer.OnNext(www);
            observer.OnCompleted();
        }
    }
}
