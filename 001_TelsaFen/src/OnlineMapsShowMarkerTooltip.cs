/// <summary>
/// A enumeration describes the behavior of the tooltip.
/// </summary>
public enum OnlineMapsShowMarkerTooltip
{
    /// <summary>
    /// Tooltip is displayed when hovering over the marker.
    /// </summary>
    onHover,

    /// <summary>
    /// Tooltip is displayed when you click the marker.
    /// </summary>
    onPress,

    /// <summary>
    /// Always show the tooltips.
    /// </summary>
    always,

    /// <summary>
    /// Never show tooltips.
    /// </summary>
    none
}
