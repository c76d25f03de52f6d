// Stand-in for the Umeng analytics SDK: accepts the start call and sends nothing.
namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
        }
    }
}
