// Stand-in for Google Play Games for Unity's BasicApi and Native.PInvoke types that the client names.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            private readonly PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration();

            /// <summary>
            /// The stub drops the rationale; the plugin's builder stores it in the configuration.
            /// </summary>
            public Builder WithPermissionRationale(string rationale)
            {
                return this;
            }

            public Builder RequireGooglePlus()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return configuration;
            }
        }
    }

    public enum CommonStatusCodes
    {
        Success = 0
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
