// Stand-in for the Unity engine's player loop: the host-facing API that runs frames on simulated time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Hooks the UI/input (B) and physics (C) stand-ins implement in their own partial files.
    internal static partial class EngineHooks
    {
        static partial void InputBeginFrame();            // B: latch pointer state for this frame
        static partial void InputReset();                 // B
        static partial void TweensUpdate();               // B: advance DOTween tweens (Time.deltaTime)
        static partial void TweensReset();                // B
        static partial void PhysicsStep(float dt);        // C: one fixed step + contact messages
        static partial void PhysicsReset();               // C

        internal static void BeginFrame() { InputBeginFrame(); }
        internal static void Step(float dt) { PhysicsStep(dt); }
        internal static void Tweens() { TweensUpdate(); }
        internal static void Reset()
        {
            Lifecycle.Guard(() => InputReset());
            Lifecycle.Guard(() => TweensReset());
            Lifecycle.Guard(() => PhysicsReset());
        }
    }

    public static class EngineHost
    {
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        static float s_FixedAccum;
        static string s_ResourcesRoot, s_PrefsFile;

        // Resources folder (default <app dir>/Resources)
        public static string ResourcesRoot
        {
            get => s_ResourcesRoot ??= Path.Combine(AppContext.BaseDirectory, "Resources");
            set { s_ResourcesRoot = value; Resources.ClearCache(); }
        }
        // PlayerPrefs JSON file (default: env PLAYERPREFS_FILE, else <app dir>/playerprefs.json)
        public static string PlayerPrefsFile
        {
            get => s_PrefsFile ??= Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string s && s.Length > 0
                ? s : Path.Combine(AppContext.BaseDirectory, "playerprefs.json");
            set { s_PrefsFile = value; PlayerPrefs.Unload(); }
        }
        // screen size in pixels used for root RectTransforms (Screen reads and sets it)
        public static int ScreenWidth { get; set; } = 720;
        public static int ScreenHeight { get; set; } = 1280;
        // write log lines to Console.Out (logMessageReceived is raised either way)
        public static bool LogToConsole { get; set; } = true;
        // set by Application.Quit / Quit()
        public static bool QuitRequested { get; private set; }
        // length of one frame in seconds: 1 / Application.targetFrameRate (60 when <= 0)
        public static float FrameLength => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

        public static IReadOnlyList<GameObject> AllObjects => Lifecycle.Snapshot();

        public static void RegisterScene(string name, Action builder) => SceneManager.Register(name, builder);
        // loads a scene now: old scene objects destroyed (except DontDestroyOnLoad), builder run
        public static void LoadScene(string name)
        {
            if (SceneManager.Has(name)) SceneManager.Activate(name);
            else Debug.LogError("Scene '" + name + "' is not registered");
        }

        // thread-safe: runs on the main thread at the start of the next frame
        public static void Post(Action action) { if (action != null) s_Posted.Enqueue(action); }

        public static void Frame()
        {
            while (s_Posted.TryDequeue(out var a)) Lifecycle.Guard(a);

            float len = FrameLength;
            Time.s_FrameCount++;
            Time.s_UnscaledDelta = len;
            Time.s_UnscaledTime += len;
            Time.s_Delta = len * Time.timeScale;
            Time.s_Time += Time.s_Delta;

            Lifecycle.Guard(EngineHooks.BeginFrame);

            s_FixedAccum += Time.s_Delta;
            float fixedStep = Time.fixedDeltaTime;
            while (fixedStep > 0 && s_FixedAccum >= fixedStep - 1e-6f)
            {
                s_FixedAccum -= fixedStep;
                Time.s_FixedTime += fixedStep;
                Time.s_InFixed = true;
                try
                {
                    Lifecycle.RunFixedUpdate();
                    Lifecycle.Guard(() => EngineHooks.Step(Time.fixedDeltaTime));
                    Coroutines.ResumeFixed();
                }
                finally { Time.s_InFixed = false; }
            }

            Lifecycle.RunStarts();
            Lifecycle.RunUpdate();
            Coroutines.ResumeFrame();
            Invokes.Run();
            Lifecycle.Guard(EngineHooks.Tweens);
            Lifecycle.RunLateUpdate();
            Coroutines.ResumeEndOfFrame();
            Lifecycle.RunPendingDestroys();
            SceneManager.Tick();
            Lifecycle.Compact();
        }

        // frames until that much unscaled time has passed
        public static void Run(float seconds)
        {
            float end = Time.s_UnscaledTime + seconds - 1e-5f;
            while (Time.s_UnscaledTime < end) Frame();
        }

        public static void SendFocus(bool focus)
        {
            Lifecycle.Broadcast(i => i.OnApplicationFocus, new object[] { focus });
        }
        public static void SendPause(bool pause) => Lifecycle.Broadcast(i => i.OnApplicationPause, new object[] { pause });
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Lifecycle.Broadcast(i => i.OnApplicationQuit, null);
        }

        // destroys everything and resets clock, settings, hooks and pending work for a fresh start
        public static void Reset()
        {
            while (s_Posted.TryDequeue(out _)) { }
            Lifecycle.Reset();
            Coroutines.Reset();
            Invokes.Reset();
            SceneManager.Reset();
            EngineHooks.Reset();
            Time.Reset();
            Application.Reset();
            PlayerPrefs.Unload();
            Resources.ClearCache();
            Random.ResetState();
            s_FixedAccum = 0f;
            QuitRequested = false;
            ScreenWidth = 720; ScreenHeight = 1280;
        }
    }
}
