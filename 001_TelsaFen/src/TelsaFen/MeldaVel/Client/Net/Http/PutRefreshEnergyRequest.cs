/*
 * An authorized PUT request that refreshes energy by an amount; the long amount fills the path, no
 * body is sent, and IntEntity is the declared response type.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	[Path("/v1/player/energy/refresh/amount/{amount}")]
	[Emits(typeof(IntEntity))]
	public class PutRefreshEnergyRequest : PayloadHttpRequest, IEmits<IntEntity>
	{
		/// <summary>
		/// Stored as long even though the declared response type is IntEntity.
		/// </summary>
		private readonly long amount;

		public PutRefreshEnergyRequest(long amount) : base(null)
		{
			this.amount = amount;
		}

		public override bool Authorized { get { return true; } }

		protected override string Method { get { return "PUT"; } }

		protected override Dictionary<string, string> PathVariables
		{
			get { return new Dictionary<string, string> { { "amount", amount.ToString() } }; }
		}
	}
}
