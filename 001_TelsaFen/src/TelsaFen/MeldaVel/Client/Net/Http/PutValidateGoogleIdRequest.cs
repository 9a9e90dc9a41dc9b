/*
 * Authorized PUT with no body that sends googleId as the is_exists query value and decodes the
 * reply as BoolEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    /// <summary>
    /// Same path as PutConnectGoogleRequest; the two differ in body, query and Authorized, not in
    /// URL.
    /// </summary>
    [Path("/v1/auth/connect/google")]
    [Emits(typeof(BoolEntity))]
    public class PutValidateGoogleIdRequest : PayloadHttpRequest, IEmits<BoolEntity>
    {
        private readonly string googleId;

        public PutValidateGoogleIdRequest(string googleId) : base(null)
        {
            this.googleId = googleId;
        }

        protected override string Method
        {
            get { return Methods.Put; }
        }

        public override bool Authorized
        {
            get { return true; }
        }

        /// <summary>
        /// The id is appended to the query without URL encoding.
        /// </summary>
        protected override Dictionary<string, string> QueryVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "is_exists", googleId },
                };
            }
        }
    }
}
