/*
 * Lists the states a tile property can be in: none, loading, loaded or error.
 */
namespace Mapbox.MeshGeneration.Enums
{
    public enum TilePropertyState
    {
        None,
        Loading,
        Loaded,
        Error
    }
}
