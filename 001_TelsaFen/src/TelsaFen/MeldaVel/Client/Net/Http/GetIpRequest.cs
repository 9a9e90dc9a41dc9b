/*
 * GET on its own root with no path and the query format=text; the reply is not Thrift, and this
 * root applies only with isForceUrl false.
 */
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [Root("https://api.ipify.org")]
    public class GetIpRequest : GetHttpRequest
    {
        protected override Dictionary<string, string> QueryVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "format", "text" },
                };
            }
        }
    }
}
