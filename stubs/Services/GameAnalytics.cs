// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): each call is written to the log.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize(string gameKey, string secretKey)
        {
            Debug.Log("[GameAnalytics] Initialize " + gameKey + " " + secretKey);
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("[GameAnalytics] NewDesignEvent " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("[GameAnalytics] NewDesignEvent " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetCustomDimension01(string dimension)
        {
            Debug.Log("[GameAnalytics] SetCustomDimension01 " + dimension);
        }
    }
}
