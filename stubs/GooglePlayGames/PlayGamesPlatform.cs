// Stand-in for Google Play Games for Unity (PlayGamesPlatform): activated, it hands out the access token of one local test account.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        /// <summary>
        /// The local test account: id "local-test-user", name "Local Test User".
        /// </summary>
        public ILocalUser localUser { get; } = new PlayGamesLocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform { Configuration = configuration };
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
            {
                InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
            }

            return Instance;
        }

        public string GetAccessToken()
        {
            return "local-test-token";
        }
    }

    internal class PlayGamesLocalUser : ILocalUser
    {
        public string userName { get { return "Local Test User"; } }
        public string id { get { return "local-test-user"; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}
