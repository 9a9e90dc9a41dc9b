/*
 * Authorized GET marked Obsolete; it lacks IEmits, so Execute needs PlayersListEntity given
 * explicitly as T.
 */
using System;
using TelsaFen.MeldaVel.Protocol.Players;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Path("/v1/players/top/weekly")]
    [Emits(typeof(PlayersListEntity))]
    [Obsolete]
    public class GetWeeklyTopRequest : GetHttpRequest
    {
        public override bool Authorized { get { return true; } }
    }
}
