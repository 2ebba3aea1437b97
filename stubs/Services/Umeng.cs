// Stand-in for the Umeng analytics SDK (Umeng.GA, Umeng.Analytics): each call is written to the log.
using UnityEngine;

namespace Umeng
{
    /// <summary>
    /// Each call here only writes a log line; nothing reaches Umeng's service.
    /// </summary>
    public static class GA
    {
        public static void FinishLevel(string level) { Debug.Log("[Umeng] FinishLevel " + level); }
        public static void FailLevel(string level) { Debug.Log("[Umeng] FailLevel " + level); }
    }

    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Debug.Log("[Umeng] StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }

        public static void onPause() { Debug.Log("[Umeng] onPause"); }
        public static void onResume() { Debug.Log("[Umeng] onResume"); }
        public static void onKillProcess() { Debug.Log("[Umeng] onKillProcess"); }
    }
}
