/*
 * A marker entity that also carries a tutorial step id.
 */
using TelsaFen.MeldaVel.Protocol.Markers;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox {
	internal class TutorialMarkerEntity : MarkerEntity
	{
		public int StepId;
	}
}
