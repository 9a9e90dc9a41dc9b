// Stand-in for UniRx's CompositeDisposable and AddTo, handed on to System.Reactive's CompositeDisposable.
using System;

namespace UniRx
{
    public sealed class CompositeDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable item) => inner.Add(item);

        /// <summary>Disposes the held items and empties the container, which stays usable.</summary>
        public void Clear() => inner.Clear();
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }
}
