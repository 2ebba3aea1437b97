// Stand-in for the device's and services' configuration: reads settings.json beside the program.
using System;
using System.IO;
using SimpleJson;

namespace StandIns
{
    public static class Settings
    {
        static Settings()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "settings.json");
            JsonObject o = File.Exists(path)
                ? SimpleJson.SimpleJson.DeserializeObject<JsonObject>(File.ReadAllText(path))
                : new JsonObject();
            HttpProxy = o.GetString("httpProxy") ?? "http://127.0.0.1:18080";
            MessageReceiver = o.GetString("messageReceiver") ?? "SDKManager";
            ExternalStorage = o.GetString("externalStorage") ?? "device/sdcard";
            DeviceId = o.GetString("deviceId") ?? "stand-in-device";
            Params = o.GetString("params") ?? "{}";
        }

        /// <summary>URL of the HTTP proxy every web request goes to (the TimeServer).</summary>
        public static string HttpProxy { get; set; }
        /// <summary>Name of the GameObject the ad SDK sends its messages to.</summary>
        public static string MessageReceiver { get; set; }
        /// <summary>The device's external storage folder, relative to AppContext.BaseDirectory.</summary>
        public static string ExternalStorage { get; set; }
        /// <summary>The device id the ad SDK reports.</summary>
        public static string DeviceId { get; set; }
        /// <summary>The ad SDK's config JSON string (abc.params).</summary>
        public static string Params { get; set; }
    }
}
