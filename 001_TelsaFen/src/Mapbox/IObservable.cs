/*
 * Minimal observer pattern: observables let observers subscribe and unsubscribe, and observers
 * receive values through OnNext.
 */
namespace Mapbox
{
    public interface IObserver<T>
    {
        void OnNext(T next);
    }

    public interface IObservable<T>
    {
        void Subscribe(IObserver<T> observer);
        void Unsubscribe(IObserver<T> observer);
    }
}
