/*
 * UniRx helpers: subscribing to an observable only for its side effects, and turning a Unity
 * AsyncOperation into an observable. The tracked version runs a coroutine that polls the operation
 * once per frame, reports progress while waiting, and then emits the operation and completes.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichRx
    {
        /// <summary>
        /// Values are discarded; the handler, when supplied, receives errors. The returned
        /// IDisposable cancels the subscription.
        /// </summary>
        public static IDisposable FireAndForget<T>(this IObservable<T> source, Action<Exception> handleException = null)
        {
            return handleException == null
                ? source.Subscribe(_ => { })
                : source.Subscribe(_ => { }, handleException);
        }

        public static IObservable<T> AsAsyncOperationTracked<T>
            (this T asyncOperation, IProgress<float> progress = null) 
            where T : AsyncOperation
        {
            return Observable.FromCoroutine<T>((observer, cancellation) =>
                ObservableRoutine(asyncOperation, observer, progress, cancellation));
        }

        private static IEnumerator ObservableRoutine<T>
            (T asyncOperation, IObserver<T> observer, IProgress<float> reportProgress, CancellationToken cancel)
            where T : AsyncOperation
        {
            // Progress is reported before each end-of-frame wait, so an operation already done on
            // entry reports nothing.
            while (!cancel.IsCancellationRequested && !asyncOperation.isDone)
            {
                reportProgress?.Report(asyncOperation.progress);
                yield return new WaitForEndOfFrame();
            }

            // When cancellation stops the loop, the operation is still emitted and completed even
            // if isDone is false.
            observer.OnNext(asyncOperation);
            observer.OnCompleted();
        }
    }
}
