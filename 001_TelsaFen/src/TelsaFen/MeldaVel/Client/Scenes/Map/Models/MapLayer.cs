using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map.Models
{
  /// <summary>
  /// Map layer types
  /// Order is important for user interaction
  /// </summary>
  public enum MapLayer
  {
    /// <summary>
    /// Player layer
    /// </summary>
    Player,
    /// <summary>
    /// Chest layer
    /// </summary>
    Chest,
    /// <summary>
    /// Other players layer
    /// </summary>
    Otherplayer
  }
}
