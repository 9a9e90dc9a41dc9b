using UnityEngine;

namespace PlaygroundSplines {
    /// <summary>
    /// Aligned is declared first, so it is the default mode.
    /// </summary>
    public enum BezierControlPointMode {
        Aligned, Mirrored, Free
    }

    /// <summary>
    /// Method used when using splines for defining SplineTarget
    /// </summary>
    public enum SplineMode { Vector3, Transform };
}
