/*
 * Authorized GET for the encounter of one arena; the reply decodes as EncounterEntity.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Protocol.Encounters;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/encounter/{arenaId}")]
    [Emits(typeof(EncounterEntity))]
    public class GetEncounterRequest : GetHttpRequest, IEmits<EncounterEntity>
    {
        private readonly string arenaId;

        public GetEncounterRequest(string arenaId)
        {
            this.arenaId = arenaId;
        }

        public override bool Authorized { get { return true; } }

        /// <summary>
        /// The arenaId replaces {arenaId} as given, without escaping, so "a1" gives
        /// "/v1/encounter/a1"; no other values reach the server.
        /// </summary>
        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"arenaId",arenaId}
                };
            }
        }
    }
}
