// Stand-in for UniRx's Scheduler: the thread pool, and the main thread as the engine stand-in's frame loop.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        public static readonly IScheduler ThreadPool = ThreadPoolScheduler.Instance;

        public static readonly IScheduler MainThread = new MainThreadScheduler();

        /// <summary>
        /// Work runs in the next engine frame; delayed work waits on a thread-pool timer and then
        /// runs in the frame after it is due.
        /// </summary>
        private sealed class MainThreadScheduler : LocalScheduler
        {
            public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime,
                Func<IScheduler, TState, IDisposable> action)
            {
                var work = new SingleAssignmentDisposable();
                Action run = EngineLoop.ThisRun(() =>
                {
                    if (!work.IsDisposed)
                        work.Disposable = action(this, state);
                });
                if (dueTime <= TimeSpan.Zero)
                {
                    EngineLoop.Post(run);
                    return work;
                }
                return StableCompositeDisposable.Create(work, ThreadPool.Schedule(dueTime, () => EngineLoop.Post(run)));
            }
        }
    }
}
