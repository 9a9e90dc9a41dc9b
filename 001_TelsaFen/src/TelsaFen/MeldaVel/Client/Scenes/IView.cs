/*
 * Contract for a view that has an Id and can be refreshed from a data object or deleted.
 */
namespace TelsaFen.MeldaVel.Client.Scenes
{
    public interface IView<in T>
    {
        string Id { get; }
        void Refresh(T dataObject);
        void Delete();
    }
}
