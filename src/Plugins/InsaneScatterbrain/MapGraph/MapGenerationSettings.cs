using UnityEngine;

namespace Plugins.InsaneScatterbrain.MapGraph
{
    /// <summary>The settings asset that the global map's graph reads as its "MapGenerationSettings" input (one for the
    /// common locations, one for the castle); its values are the graph's editor data.</summary>
    [CreateAssetMenu(fileName = "MapGenerationSettings", menuName = "Map/Generation Settings")]
    public class MapGenerationSettings : ScriptableObject
    {
    }
}
