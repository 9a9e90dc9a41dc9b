using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    /// <summary>
    /// Marks a cast sound prefab that outlives the cast time: CharactersLayerBehaviour does not
    /// destroy a sound carrying it.
    /// </summary>
    public class EffectSound : MonoBehaviour
    {
    }
}
