// Stand-in for the ad SDK's Java class (com.f.a.b.c.abc): ads "play" at once and report back through UnityPlayer.UnitySendMessage.
using com.unity3d.player;
using SimpleJson;
using StandIns;
using UnityEngine;

namespace com.f.a.b.c
{
    public class abc
    {
        static abc _instance;

        /// <summary>The SDK's config JSON string (setting "params").</summary>
        public string @params = Settings.Params;

        abc()
        {
            for (int adType = 0; adType <= 2; adType++) Report(0, adType, "hasAd", 1);
        }

        /// <summary>The SDK's single object; made (and reporting every ad type available) on first use.</summary>
        public static abc aa(object activity)
        {
            if (_instance == null)
            {
                Debug.Log("[AdSDK] aa " + activity);
                _instance = new abc();
            }
            return _instance;
        }

        /// <summary>Shows an ad: {"adType":0 banner / 1 interstitial / 2 video,"adPlace":n}.</summary>
        public void cc(string json)
        {
            Debug.Log("[AdSDK] cc " + json);
            int adType = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(json).GetInt("adType");
            if (adType == 2) Report(1, 2, "reward", 1);
            if (adType == 1 || adType == 2) Report(2, adType, "adPlayStatus", 0);
            if (adType == 0) Debug.Log("[AdSDK] banner shown");
            Report(0, adType, "hasAd", 1);
        }

        public void dd(string json) { Debug.Log("[AdSDK] dd " + json + " banner removed"); }
        public void ff(string level) { Debug.Log("[AdSDK] ff " + level); }
        public void hh(string json) { Debug.Log("[AdSDK] hh " + json); }
        public void showConsent() { Debug.Log("[AdSDK] showConsent"); }
        public void jj() { Debug.Log("[AdSDK] jj"); }
        public void ii() { Debug.Log("[AdSDK] ii"); }
        public int nh() { Debug.Log("[AdSDK] nh"); return 0; }
        public string ce() { Debug.Log("[AdSDK] ce"); return "{}"; }
        public string de() { Debug.Log("[AdSDK] de"); return Settings.DeviceId; }

        static void Report(int msgType, int adType, string key, int value)
        {
            JsonObject msg = new JsonObject();
            msg.Add("function", "receivedAdMsg");
            msg.Add("msgType", msgType);
            msg.Add("adType", adType);
            msg.Add(key, value);
            UnityPlayer.UnitySendMessage(Settings.MessageReceiver, "ReceiveMessage", msg.ToString());
        }
    }
}
