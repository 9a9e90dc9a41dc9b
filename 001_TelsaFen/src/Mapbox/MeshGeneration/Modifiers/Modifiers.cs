/*
 * Declares two enums: modifier stages before or after processing, and three extrusion kinds.
 */
namespace Mapbox.MeshGeneration.Modifiers
{
    public enum ModifierType
    {
        Preprocess,
        Postprocess
    }

    public enum ExtrusionType
    {
        Wall,
        FirstMidFloor,
        FirstMidTopFloor
    }
}
