using System.Collections.Generic;
using System.Globalization;
using TelsaFen.MeldaVel.Protocol.Markers;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	/// <summary>
	/// Sends no body; coordinates and visibility go in the query string.
	/// </summary>
	[Path("/v1/player/point/self")]
	[Emits(typeof(PlayerMarkerEntity))]
	public class PutLatLngRequest : PayloadHttpRequest, IEmits<PlayerMarkerEntity>
	{
		private readonly double lat;
		private readonly double lng;
		private readonly bool isVisible;

		public PutLatLngRequest(double lat, double lng, bool isVisible) : base(null)
		{
			this.lat = lat;
			this.lng = lng;
			this.isVisible = isVisible;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		/// <summary>
		/// ToString uses the invariant culture, so the lat and lng text does not depend on the device locale.
		/// is_visible is always the literal "true" or "false".
		/// </summary>
		protected override Dictionary<string, string> QueryVariables
		{
			get { return new Dictionary<string, string> { { "lat", lat.ToString(CultureInfo.InvariantCulture) }, { "lng", lng.ToString(CultureInfo.InvariantCulture) }, { "is_visible", isVisible ? "true" : "false" } }; }
		}
	}
}
