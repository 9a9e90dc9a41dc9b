/*
 * Creates a view from a model; the view must be an IView of that same model type.
 */
namespace TelsaFen.MeldaVel.Client.Assets.Sources.Scenes.MapBox
{
    internal interface IViewFactory<out TView, in TModel> where TView : TelsaFen.MeldaVel.Client.Scenes.IView<TModel>
    {
        TView Create(TModel model);
    }
}
