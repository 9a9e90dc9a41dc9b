// Stand-in for UniRx's AsyncOperationExtensions and CancellationToken: an engine AsyncOperation as an observable.
using System;
using System.Collections;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    public static class AsyncOperationExtensions
    {
        /// <summary>Emits the operation and completes once it is done, checked each frame.</summary>
        public static IObservable<T> AsObservable<T>(this T asyncOperation) where T : AsyncOperation
        {
            // No progress argument is taken, unlike UniRx, which can report the operation's
            // progress each frame.
            return Observable.FromCoroutine<T>((observer, cancel) => AsObservableCore(asyncOperation, observer, cancel));
        }

        private static IEnumerator AsObservableCore<T>(T asyncOperation, IObserver<T> observer, CancellationToken cancel)
            where T : AsyncOperation
        {
            while (!asyncOperation.isDone && !cancel.IsCancellationRequested)
                yield return null;
            if (cancel.IsCancellationRequested)
                yield break;
            observer.OnNext(asyncOperation);
            observer.OnCompleted();
        }
    }

    public struct CancellationToken
    {
        private readonly ICancelable source;

        internal CancellationToken(ICancelable source)
        {
            this.source = source;
        }

        public bool IsCancellationRequested => source != null && source.IsDisposed;
    }
}
