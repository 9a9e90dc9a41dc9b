/// <summary>
/// The six orderings of the x, y and z axes.
/// </summary>
public enum Axises
{
    xyz, xzy, zxy, zyx, yzx, yxz
}
