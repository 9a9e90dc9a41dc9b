/*
 * Declares a GET request for the compatibility endpoint that sends the chosen version as the
 * "version" query value and declares CompatibilityEntity as its response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Auth;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/compatibility")]
	[Emits(typeof(CompatibilityEntity))]
	public class GetCompatibilityRequest : GetHttpRequest, IEmits<CompatibilityEntity>
	{
		private readonly int version;
		public GetCompatibilityRequest(int version)
		{
			this.version = version;
		}

		/// <summary>
		/// The parameterless constructor chains to version 19, so the query becomes version=19.
		/// </summary>
		public GetCompatibilityRequest() : this(19)
		{
		}

		protected override Dictionary<string, string> QueryVariables
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "version", version.ToString() }
				};
			}
		}
	}
}
