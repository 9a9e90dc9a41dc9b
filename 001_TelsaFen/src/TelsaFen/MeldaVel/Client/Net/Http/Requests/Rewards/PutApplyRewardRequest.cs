using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http.Requests.Rewards
{
	/// <summary>
	/// Both placeholders are filled from PathVariables; the server answers with an IntEntity whose
	/// Id the caller reads.
	/// </summary>
	[Path("/v1/reward/{id}/apply/{rankId}")]
	[Emits(typeof(IntEntity))]
	public class PutApplyRewardRequest : PayloadHttpRequest, IEmits<IntEntity>
	{
		private readonly long id;
		private readonly int rankId;

		public PutApplyRewardRequest(long id, int rankId) : base(null)
		{
			this.id = id;
			this.rankId = rankId;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		/// <summary>
		/// Keys must equal {id} and {rankId} in the Path attribute; a missing key leaves a
		/// placeholder unfilled.
		/// </summary>
		protected override Dictionary<string, string> PathVariables
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "id", id.ToString() },
					{ "rankId", rankId.ToString() }
				};
			}
		}
	}
}
