// Stand-in for the Unity engine's Time, Debug and Application (simulated clock, console logging, app info).
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_Delta, s_UnscaledTime, s_UnscaledDelta, s_FixedTime;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time => s_InFixed ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float unscaledTime => s_UnscaledTime;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => s_FrameCount;
        public static float timeScale
        {
            get => s_TimeScale;
            set { if (value < 0 || float.IsNaN(value)) Debug.LogError("Time.timeScale is out of range."); else s_TimeScale = value; }
        }

        internal static void Reset()
        {
            s_Time = s_Delta = s_UnscaledTime = s_UnscaledDelta = s_FixedTime = 0f;
            s_FrameCount = 0; s_InFixed = false; s_TimeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    /// <summary>
    /// Unity's LogType also has Assert = 1; this enum lacks it.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) => Write(LogType.Log, Str(message), "");
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), "");
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Str(message), "");
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        /// <summary>
        /// Drops the context, which Unity uses to link the console entry to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// Color, duration and depthTest are ignored and the ray becomes a console line; Unity
        /// draws it in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) => DrawLine(start, start + dir);
        public static void DrawLine(Vector3 start, Vector3 end) => Console("[draw] " + start + " -> " + end);

        static string Str(object m) => m == null ? "Null" : (m is Object o && Object.IsNull(o) && !ReferenceEquals(o, null)) ? "null" : m.ToString();

        static void Console(string line)
        {
            if (!EngineHost.LogToConsole) return;
            lock (s_Lock) System.Console.Out.WriteLine(line);
        }

        internal static void Write(LogType type, string message, string stack)
        {
            string prefix = type switch { LogType.Log => "", LogType.Warning => "[warning] ", LogType.Exception => "[exception] ", _ => "[error] " };
            lock (s_Lock)
            {
                if (EngineHost.LogToConsole)
                {
                    System.Console.Out.WriteLine(prefix + message);
                    if (type == LogType.Exception && stack.Length > 0) System.Console.Out.WriteLine(stack);
                }
                Application.Raise(message, stack, type);
            }
        }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static int targetFrameRate { get; set; } = -1;
        public static string identifier { get; set; } = "com.stand.in.brickbreaker";
        public static string productName { get; set; } = "BrickBreaker";
        /// <summary>
        /// Settable and fixed at LAN here; Unity's is read-only and reports the real connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only logs; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        internal static void Raise(string message, string stack, LogType type)
        {
            try { logMessageReceivedThreaded?.Invoke(message, stack, type); } catch { }
            try { logMessageReceived?.Invoke(message, stack, type); } catch { }
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

}
