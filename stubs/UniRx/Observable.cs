// Stand-in for UniRx's Observable: the factories and operators the client calls, handed on to System.Reactive.
using System;
using System.Collections;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);

        /// <summary>Runs the function on the thread pool, as UniRx does.</summary>
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function, Scheduler.ThreadPool);

        /// <summary>Timer and Interval tick on the main thread, UniRx's default for time-based operators.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Scheduler.MainThread);

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, Scheduler.MainThread);

        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) => Rx.Merge(sources);

        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left,
            IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) => Rx.Zip(left, right, selector);

        /// <summary>Runs the routine as an engine coroutine; disposing the subscription cancels the token.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                EngineLoop.StartCoroutine(coroutine(observer, new CancellationToken(cancel)));
                return cancel;
            });
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) =>
            Rx.Select(source, selector);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            Rx.Where(source, predicate);

        public static IObservable<TResult> ContinueWith<T, TResult>(this IObservable<T> source, IObservable<TResult> other) =>
            ContinueWith(source, _ => other);

        /// <summary>When the source completes, subscribes to the observable made from its last value.</summary>
        public static IObservable<TResult> ContinueWith<T, TResult>(this IObservable<T> source,
            Func<T, IObservable<TResult>> selector) => Rx.SelectMany(Rx.TakeLast(source, 1), selector);

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) =>
            Rx.Do(source, _ => { }, onCompleted);

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) =>
            Rx.Do(source, _ => { }, onError);

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) =>
            Rx.Finally(source, finallyAction);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);

        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler) =>
            Rx.SubscribeOn(source, scheduler);

        /// <summary>Each notification runs in the next frame, in order (Rx's ObserveOn would take one per frame).</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            Rx.Create<T>(o =>
            {
                var live = new BooleanDisposable();
                Action<Action> post = a => EngineLoop.Post(EngineLoop.ThisRun(() => { if (!live.IsDisposed) a(); }));
                return StableCompositeDisposable.Create(live, source.Subscribe(x => post(() => o.OnNext(x)), e => post(() => o.OnError(e)), () => post(o.OnCompleted)));
            });
    }
}
