using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
	/// <summary>
	/// Holds the camera-to-target distance that ArenaArBehaviour measures when the AR arena is
	/// placed on the floor.
	/// </summary>
	public class SlamAdapterBehaviour : MonoBehaviour
	{
		public float DistKoeffModifier { get; set; }
	}
}
