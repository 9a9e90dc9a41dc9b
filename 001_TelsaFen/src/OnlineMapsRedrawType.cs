/// <summary>
/// Redraw types
/// </summary>
public enum OnlineMapsRedrawType
{
    /// <summary>
    /// Redraw all the map.
    /// </summary>
    full,

    /// <summary>
    /// Redraw visible tiles.
    /// </summary>
    area,

    /// <summary>
    /// Do not redraw tilesets, but redraws the map overlay (markers, lines, polygons, etc.).
    /// </summary>
    move,

    /// <summary>
    /// Don't redraw any.
    /// </summary>
    none
}
