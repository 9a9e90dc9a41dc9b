// Stand-in for the Flurry analytics plugin (the Flurry class of the Analytics namespace; its enums are in the client's src/Analytics/Analytics.cs): session starts are recorded.
using System.Collections.Generic;

namespace Analytics
{
    public sealed class Flurry
    {
        public static Flurry Instance { get; } = new Flurry();

        /// <summary>
        /// The pair of api keys of each started session.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> Sessions = new List<KeyValuePair<string, string>>();

        public void StartSession(string apiKeyIos, string apiKeyAndroid)
        {
            Sessions.Add(new KeyValuePair<string, string>(apiKeyIos, apiKeyAndroid));
        }
    }
}
