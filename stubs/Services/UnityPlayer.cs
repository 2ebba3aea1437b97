// Stand-in for the Java side of the engine's Android player (com.unity3d.player.UnityPlayer and its activity).
using UnityEngine;

namespace com.unity3d.player
{
    /// <summary>The app's single activity.</summary>
    public class UnityPlayerActivity
    {
        public override string ToString() { return "UnityPlayerActivity"; }
    }

    public static class UnityPlayer
    {
        public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        /// <summary>Delivers a message to the named GameObject on the main thread, in a later frame.</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Debug.Log("[UnityPlayer] UnitySendMessage " + gameObjectName + " " + methodName + " " + message);
            EngineHost.Post(() =>
            {
                GameObject go = GameObject.Find(gameObjectName);
                if (go != null) go.SendMessage(methodName, message);
                else Debug.Log("[UnityPlayer] no GameObject named " + gameObjectName);
            });
        }
    }
}
