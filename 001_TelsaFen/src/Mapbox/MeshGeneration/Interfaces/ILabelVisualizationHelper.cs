/*
 * Contract for a helper that is initialized from a dictionary of named property values.
 */
using System.Collections.Generic;

namespace Mapbox.MeshGeneration.Interfaces
{
    public interface ILabelVisualizationHelper
    {
        void Initialize(Dictionary<string, object> props);
    }
}
