/// <summary>
/// An enumeration describes the ways of tiles visualization.
/// </summary>
public enum OnlineMapsTilesetDrawingMode
{
    /// <summary>
    /// Using the texture of the tile as the main material.
    /// </summary>
    meshes,

    /// <summary>
    /// Using the texture of the tile to overlay material.
    /// </summary>
    overlay
}
