// Stand-in for the namespace UniRx.Triggers, which Settings/RootLayerBehaviour.cs imports without using any of it.
namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
    }
}
