/// <summary>
/// Where a map renders: onto a single texture or a tileset.
/// </summary>
public enum OnlineMapsTarget
{
    texture,
    tileset
}
