/*
 * Requests XML for one IP, with the IP placed into the path, and reads the country code out of the
 * reply with ParseCountryCodeOrNull.
 */
using System.Collections.Generic;
using System.Xml;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    /// <summary>
    /// This root is used only when Executor is called with isForceUrl false.
    /// </summary>
    [Root("https://freegeoip.net")]
    [Path(@"xml/{ip}")]
    public class GetCountryRequest : GetHttpRequest
    {
        private readonly string ip;

        public GetCountryRequest(string ip)
        {
            this.ip = ip;
        }

        public static string ParseCountryCodeOrNull(string xml)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // The path is absolute from the document root, so
            // "<Response><CountryCode>FR</CountryCode></Response>" gives "FR", and a missing
            // element gives null.
            var node = doc.DocumentElement.SelectSingleNode("/Response/CountryCode");
            return node != null ? node.InnerText : null;
        }

        protected override Dictionary<string, string> PathVariables
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    {"ip",ip}
                };
            }
        }
    }
}
