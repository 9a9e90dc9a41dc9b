// Stand-in for UniRx's subjects (ISubject, Subject, ReplaySubject) and Unit, handed on to System.Reactive's subjects.
using System;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface ISubject<T> : IObserver<T>, IObservable<T>
    {
    }

    public class Subject<T> : ISubject<T>
    {
        private readonly SubjectBase<T> inner;

        public Subject() : this(new System.Reactive.Subjects.Subject<T>())
        {
        }

        internal Subject(SubjectBase<T> inner)
        {
            this.inner = inner;
        }

        public void OnNext(T value) => inner.OnNext(value);

        public void OnError(Exception error) => inner.OnError(error);

        public void OnCompleted() => inner.OnCompleted();

        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    public class ReplaySubject<T> : Subject<T>
    {
        public ReplaySubject() : base(new System.Reactive.Subjects.ReplaySubject<T>())
        {
        }

        public ReplaySubject(int bufferSize) : base(new System.Reactive.Subjects.ReplaySubject<T>(bufferSize))
        {
        }
    }

    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }
}
