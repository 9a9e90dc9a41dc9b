// Stand-in for Google Play Games for Unity (PlayGamesPlatform): activated, it hands out the access token of the local test account.
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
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
}
