// Stand-in for the Google Play Games plugin: PlayGamesPlatform. No sign-in service here; activating it changes nothing and Social stays signed out.
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
        }
    }
}
