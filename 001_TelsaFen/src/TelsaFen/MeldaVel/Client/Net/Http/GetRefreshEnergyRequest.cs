/*
 * Authorized GET carrying an amount in the path, with the reply decoded as IntEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/player/energy/refresh/amount/{amount}")]
    [Emits(typeof(IntEntity))]
    public class GetRefreshEnergyRequest : GetHttpRequest, IEmits<IntEntity>
    {
        /// <summary>
        /// Not range-checked; zero or a negative amount is sent as written.
        /// </summary>
        private readonly long amount;

        public GetRefreshEnergyRequest(long amount)
        {
            this.amount = amount;
        }

        public override bool Authorized { get { return true; } }

        /// <summary>
        /// The amount is formatted with long.ToString, so 5 gives
        /// "/v1/player/energy/refresh/amount/5".
        /// </summary>
        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"amount",amount.ToString()}
                };
            }
        }
    }
}
