// The components and public calls, each run through the code that owns it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using CommonWorkFlow;
using GameBasic;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises game components and helpers, mostly by building engine objects through reflection
/// inside a fresh GameRun, whose own load context means each engine or game type must be looked up
/// by name. The helpers at the top wrap GameRun's Type, Call, Get and Set so a test can create
/// GameObjects, add components, read positions and bind callbacks. Tests that need no engine, such
/// as the event table and BoolFunc, use the referenced types directly. Timing checks advance the
/// run's frames through EngineHost and assert on positions, activity, and what was logged to
/// run.Output.
/// </summary>
public class ComponentJobTests
{

    // engine objects inside a run, by reflection
    static object New(GameRun run, string name, bool active = true)
    {
        // The type comes from the run's own load context, so the object belongs to that run's
        // engine; a GameObject of the test assembly's UnityEngine would be a different type there.
        object go = Activator.CreateInstance(run.Type("UnityEngine.GameObject"), name);
        // Starting inactive lets a test add components and set their fields before the object is
        // enabled.
        if (!active) run.Call(go, "SetActive", false);
        return go;
    }
    static object Add(GameRun run, object go, string type) => run.Call(go, "AddComponent", run.Type(type));
    static object Tr(GameRun run, object o) => run.Get(o, "transform");
    static object Vec(GameRun run, float x, float y) => Activator.CreateInstance(run.Type("UnityEngine.Vector3"), x, y, 0f);
    static float Y(GameRun run, object o) => (float)run.Get(run.Get(Tr(run, o), "localPosition"), "y");
    static bool Active(GameRun run, object o) => (bool)run.Get(run.Get(o, "gameObject"), "activeSelf");
    static void Run(GameRun run, float s) => run.Call("UnityEngine.EngineHost", "Run", s);
    /// <summary>
    /// Rebinds a test lambda's target and method to a delegate type loaded in the run, since fields
    /// typed in the run's context cannot hold a delegate of the test's own types.
    /// </summary>
    static object Del(Type type, Delegate d) => Delegate.CreateDelegate(type, d.Target, d.Method);
    /// <summary>
    /// With an argument type this closes the one-parameter generic Callback`1 over it, e.g.
    /// Callback&lt;string&gt; for a success callback; without one it gives the plain Callback.
    /// </summary>
    static Type Cb(GameRun run, Type arg = null) =>
        arg == null ? run.Type("CommonWorkFlow.Callback") : run.Type("CommonWorkFlow.Callback`1").MakeGenericType(arg);

    // a public method picked by the types of its arguments (for overloads of equal length)
    static object Inv(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(target, args);

    /// <summary>
    /// Shows that the event table is static: listeners added on one monitor are reached from
    /// another, and each generic CEventMonitor&lt;T&gt; keeps its own table.
    /// </summary>
    [Fact]
    public void EventTableAddsOnceReplacesDispatchesInOrderAndDropsEmptiedKeys()
    {
        var m = new CommonFlowEventMonitor();
        var seen = new List<string>();
        ListenerDel<CEventObj> a = (k, o) => seen.Add("a" + k + o.PlayerID), b = (k, o) => seen.Add("b"), c = (k, o) => seen.Add("c");
        var obj = new CEventObj { PlayerID = 7 };

        m.AddDBEventListener("key", a);
        m.AddDBEventListener("key", b);
        // Adding a second time is ignored, so the dispatch below calls a only once, ahead of b:
        // "a" + key + PlayerID gives akey7.
        m.AddDBEventListener("key", a);
        m.DispatchDBEvent("key", obj);
        Assert.Equal(new[] { "akey7", "b" }, seen);

        seen.Clear();
        m.RemoveDBEventListener("key", a);
        m.InvokeDBEvent("key", obj);
        Assert.Equal(new[] { "b" }, seen);

        seen.Clear();
        // AddDBKeyEventListener replaces the key's list, so b is dropped and only c remains.
        m.AddDBKeyEventListener("key", c);
        // A fresh monitor dispatches to c, which it never registered, because the table is shared
        // by all monitors.
        new CommonFlowEventMonitor().DispatchDBEvent("key", obj);
        Assert.Equal(new[] { "c" }, seen);

        m.RemoveDBEventListener("key", c);
        // Removing the last listener removes the key itself.
        Assert.False(m.HasDBEventListent("key"));
        // Dispatching on an emptied key or a null key, and removing from a missing key, do
        // nothing: seen stays at one entry.
        m.DispatchDBEvent("key", obj);
        m.DispatchDBEvent(null, obj);
        m.RemoveDBEventListener("key", c);
        Assert.Equal(new[] { "c" }, seen);

        m.AddDBEventListener("key", a);
        m.AddDBEventListener("key", b);
        CEventMonitor<int>.AddEventListener("key", (k, n) => seen.Add("int"));
        // Clears the key's whole list; the int table's listener under the same key is untouched.
        m.RemoveDBKeyEventListener("key");
        Assert.False(m.HasDBEventListent("key"));
        Assert.True(CEventMonitor<int>.HasEventListener("key"));
        // Removed here because the static table would otherwise keep it for later tests.
        CEventMonitor<int>.RemoveKeyEventListener("key");
    }

    [Fact]
    public void BoolFuncCombinesLazilyAndConstValueFuncsAnswer()
    {
        Func<bool> t = BoolFunc.TRUE, f = BoolFunc.FALSE;
        // True with no functions answers true; with functions it needs every one to return true.
        Assert.True(BoolFunc.True() && BoolFunc.True(t, t) && !BoolFunc.True(t, f));
        Assert.True(BoolFunc.All(t, t)() && !BoolFunc.All(t, f)());
        // A leading bool is the value to match: All(false, ...) needs every function to return
        // false, Any(false, ...) needs just one.
        Assert.True(BoolFunc.All(false, f, f)() && !BoolFunc.All(false, f, t)());
        Assert.True(BoolFunc.Any(f, t)() && !BoolFunc.Any(f, f)());
        Assert.True(BoolFunc.Any(false, t, f)() && !BoolFunc.Any(false, t, t)());
        Assert.True(BoolFunc.Not(f)() && !BoolFunc.Not(t)());
        // Not with several functions is true only when none of them returns true.
        Assert.True(BoolFunc.Not(f, f, f)() && !BoolFunc.Not(f, f, t)() && !BoolFunc.Not(t, f)());

        bool flag = false;
        // The combined function calls its parts on each call, so it sees flag change afterwards.
        Func<bool> all = BoolFunc.All(t, () => flag);
        Assert.False(all());
        flag = true;
        Assert.True(all());

        Assert.True(ConstValue.TRUE() && !ConstValue.FALSE());
        Assert.Equal(0f, ConstValue.Zero());
        Assert.Equal(Vector2.zero, ConstValue.ZERO2());
        Assert.Equal(Vector3.zero, ConstValue.ZERO());
        Assert.Equal(Vector2.one, ConstValue.ONE2());
        Assert.Equal(Vector3.one, ConstValue.ONE());
        Assert.Equal(Quaternion.identity, ConstValue.IDENTITY());
        int[] fps = { 1, 2, 5, 10, 16, 24, 30 };
        float[] times = { ConstValue.TIME_FPS_1, ConstValue.TIME_FPS_2, ConstValue.TIME_FPS_5, ConstValue.TIME_FPS_10, ConstValue.TIME_FPS_16, ConstValue.TIME_FPS_24, ConstValue.TIME_FPS_30 };
        // Each TIME_FPS_n is one frame's length at n frames per second within 0.001 s, e.g.
        // TIME_FPS_24 near 0.0417.
        for (int i = 0; i < fps.Length; i++) Assert.InRange(times[i], 1f / fps[i] - 0.001f, 1f / fps[i] + 0.001f);
    }

    [Fact]
    public void AnimatorHelperPlaysBacksStopsAndForwardsItsAnimationEvents()
    {
        using var run = new GameRun(offline: true);
        object go = New(run, "Anim");
        object anim = Add(run, go, "UnityEngine.Animator");
        object h = Add(run, go, "AnimatorHelper");
        // PlayingMode is read as its enum name: Stop, PlayForward or PlayBack.
        string Mode() => run.Call(h, "PlayingMode").ToString();
        object State() => Inv(anim, "GetCurrentAnimatorStateInfo", 0);
        Assert.Equal("Stop", Mode());

        // manimationName is the clip AnimationPlay and AnimationPlayBack use when not given a
        // name.
        run.Set(h, "manimationName", "Open");
        run.Call(h, "AnimationPlay");
        Assert.Equal("PlayForward", Mode());
        Assert.True((bool)Inv(State(), "IsName", "Open"));
        run.Call(h, "AnimationPlay", "Close");
        Assert.True((bool)Inv(State(), "IsName", "Close"));
        // Playing back returns to manimationName (Open), not the last clip played, and drives it
        // with the snSpeed parameter at -1.
        run.Call(h, "AnimationPlayBack");
        Assert.Equal("PlayBack", Mode());
        Assert.Equal(-1f, Inv(anim, "GetFloat", "snSpeed"));
        Assert.True((bool)Inv(State(), "IsName", "Open"));
        // Stopping on a name moves the animator to that state and sets the mode to Stop.
        run.Call(h, "AnimatorStop", "Close");
        Assert.Equal("Stop", Mode());
        Assert.True((bool)Inv(State(), "IsName", "Close"));
        run.Call(h, "AnimationPlay");
        run.Call(h, "AnimatorStopALL");
        Assert.Equal("Stop", Mode());
        // From Close at half way, AnimsToBeginStart resets to Open at normalized time 0 and
        // reports PlayBack.
        Inv(anim, "Play", "Close", 0, 0.5f);
        run.Call(h, "AnimsToBeginStart");
        Assert.Equal("PlayBack", Mode());
        Assert.Equal(0f, run.Get(State(), "normalizedTime"));
        Assert.True((bool)Inv(State(), "IsName", "Open"));
        // Only the Animator component is disabled; the GameObject stays active.
        run.Call(h, "AnimatorHiddle");
        Assert.False((bool)run.Get(anim, "enabled"));
        Assert.True(Active(run, go));

        int finished = 0, func1 = 0;
        // With no listeners set, both event methods return without throwing.
        run.Call(h, "OnAnimationClipFinish");
        run.Call(h, "AnimationFunc1");
        Type action = run.Type("UnityEngine.Events.UnityAction");
        // OnAnimationFinish is a UnityAction field of the run's context, hence Del; once it is
        // set, only the finish event counts.
        run.Set(h, "OnAnimationFinish", Del(action, (Action)(() => finished++)));
        run.Call(h, "OnAnimationClipFinish");
        Assert.Equal((1, 0), (finished, func1));
        run.Set(h, "AnimationFunc_1", Del(action, (Action)(() => func1++)));
        run.Call(h, "AnimationFunc1");
        Assert.Equal((1, 1), (finished, func1));
    }

    [Fact]
    public void SoftShadowAndOutlineCopyTheGlyphsAtTheirOffsetsAndFancyTextClearsUv1()
    {
        using var run = new GameRun(offline: true);
        Type vt = run.Type("UnityEngine.UIVertex");
        // A material with this shader marks the text as fancy; the effects then zero uv1.x on the
        // copies they add.
        object fancy = Activator.CreateInstance(run.Type("UnityEngine.Material"), run.Call("UnityEngine.Shader", "Find", "Text Effects/Fancy Text"));
        float P(object v, string axis) => (float)run.Get(run.Get(v, "position"), axis);
        IList Stream(object vh)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(vt));
            run.Call(vh, "GetUIVertexStream", list);
            return list;
        }
        var outline = new[] { (1, -1), (1, 1), (-1, -1), (-1, 1) };
        // Offsets in the order the effect emits its copies: 4 for the outline, 9 for the soft
        // shadow.
        var soft = new[] { (1, -1), (0, -2), (0, -1), (0, 0), (1, -2), (1, 0), (2, -2), (2, -1), (2, 0) };
        foreach (string effect in new[] { "ToJOutline", "SoftShadow" })
            foreach (bool isFancy in new[] { false, true })
            {
                object go = New(run, effect);
                object text = Add(run, go, "UnityEngine.UI.Text");
                // The space adds no quad, leaving 3 glyphs.
                run.Set(text, "text", "AB C");
                if (isFancy) run.Set(text, "material", fancy);
                object fx = Add(run, go, effect);
                // the glyph mesh of the text (3 visible characters, 6 stream verts each), carrying uv1 (1, 1)
                object vh = Activator.CreateInstance(run.Type("UnityEngine.UI.VertexHelper"));
                run.Call(text, "OnPopulateMesh", vh);
                IList glyphs = Stream(vh);
                for (int i = 0; i < glyphs.Count; i++)
                {
                    object v = glyphs[i];
                    vt.GetField("uv1").SetValue(v, Activator.CreateInstance(run.Type("UnityEngine.Vector2"), 1f, 1f));
                    // UIVertex is a struct: SetValue changes the boxed copy v, which must be
                    // stored back into the list.
                    glyphs[i] = v;
                }
                // uv1 (1, 1) on every glyph vertex lets the checks tell the originals from copies
                // whose uv1.x the effect cleared.
                run.Call(vh, "AddUIVertexTriangleStream", glyphs);

                run.Call(fx, "ModifyMesh", vh);
                IList verts = Stream(vh);
                var offsets = effect == "SoftShadow" ? soft : outline;
                int n = glyphs.Count;
                Assert.Equal(18, n);
                // One copy of the 18 glyph vertices per offset, then the originals: 18 × 10 = 180
                // for the soft shadow, 18 × 5 = 90 for the outline.
                Assert.Equal(n * (offsets.Length + 1), verts.Count);
                for (int i = 0; i < verts.Count; i++)
                {
                    object v = verts[i], g = glyphs[i % n];
                    bool shade = i < verts.Count - n;
                    // E.g. soft shadow vertex 40: 40 / 18 = 2 picks offset (0, -1) and 40 % 18 = 4
                    // picks glyph vertex 4; the last 18 vertices are the originals at (0, 0).
                    var (dx, dy) = shade ? offsets[i / n] : (0, 0);
                    Assert.Equal(P(g, "x") + dx, P(v, "x"));
                    Assert.Equal(P(g, "y") + dy, P(v, "y"));
                    // Copies get alpha 32 (soft shadow) or 128 (outline); the originals keep 255.
                    Assert.Equal(shade ? (effect == "SoftShadow" ? 32 : 128) : 255, (byte)run.Get(run.Get(v, "color"), "a"));
                    Assert.Equal(shade && isFancy ? 0f : 1f, (float)run.Get(run.Get(v, "uv1"), "x"));
                }
            }
    }

    [Fact]
    public void TimerCounterWarnsTheMillisecondsSinceItStartedWithItsTag()
    {
        using var run = new GameRun(offline: true);
        object counter = Activator.CreateInstance(run.Type("CProj.TimerCounter"), "tag", 0f);
        double Logged()
        {
            run.Call(counter, "Log");
            var all = Regex.Matches(run.Output, @"\[warning\] Invoke:tag 耗时:([\d.,]+)毫秒");
            // Output keeps every log, so [^1] takes the newest match; the current culture is used
            // so a comma decimal separator is read too.
            return double.Parse(all[^1].Groups[1].Value, CultureInfo.CurrentCulture);
        }
        Thread.Sleep(60);
        double first = Logged();
        // 60 ms were slept; the wide upper bound allows for slow machines.
        Assert.InRange(first, 60, 5000);
        Thread.Sleep(40);
        // The second log still counts from construction, so it is at least 40 ms above the first.
        Assert.InRange(Logged(), first + 40, first + 5000);
    }

    [Fact]
    public void GmtTimeComesFromTheDateHeaderOnlineAndErrsOffline()
    {
        foreach (bool offline in new[] { false, true })
        {
            using var run = new GameRun(offline: offline);
            object web = New(run, "Web");
            run.Call("UnityEngine.Object", "DontDestroyOnLoad", web);
            object monitor = Add(run, web, "CommonWorkFlow.WebRequestMonitor");
            var seen = new List<string>();
            // online, a time server whose clock reads past noon
            var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            server.Start();
            System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:" + ((System.Net.IPEndPoint)server.LocalEndpoint).Port);
            // Offline nothing is accepted: the monitor reports its error before any request.
            if (!offline)
                System.Threading.Tasks.Task.Run(() =>
                {
                    using var client = server.AcceptTcpClient();
                    // the whole request is read, so closing does not reset the answer
                    byte[] buffer = new byte[4096];
                    int got = 0, read;
                    while (!System.Text.Encoding.ASCII.GetString(buffer, 0, got).Contains("\r\n\r\n")
                        && (read = client.GetStream().Read(buffer, got, buffer.Length - got)) > 0)
                        got += read;
                    // Only the Date header matters: its 15:04:05 comes back below as the unpadded
                    // 15/4/5.
                    client.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: Fri, 18 Dec 2026 15:04:05 GMT\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                    // One answer only; stopping also frees the port.
                    server.Stop();
                });
            // Callbacks for start, the time string on success, and error.
            run.Call(monitor, "GetGMTUniversalTime", Del(Cb(run), () => seen.Add("start")),
                Del(Cb(run, typeof(string)), (string s) => seen.Add(s)), Del(Cb(run), () => seen.Add("error")));
            if (offline)
            {
                Assert.Equal(new[] { "start", "error" }, seen);
                Assert.Contains("[error] 该设备无网络连接", run.Output);
                continue;
            }
            // Online, only start has run so far; the time arrives later.
            Assert.Equal(new[] { "start" }, seen);
            // past the device's latency, then the game waits (frames stopped) for the answer to come in
            Run(run, 0.6f);
            object request = run.Get(monitor, "_webRequest");
            // Waits up to 10 s of real time for the request; the following Frame lets the monitor
            // see it done and call the success callback.
            Assert.True(SpinWait.SpinUntil(() => (bool)run.Get(request, "isDone"), 10000));
            run.Call("UnityEngine.EngineHost", "Frame");
            Assert.Equal(new[] { "start", "2026/12/18/15/4/5" }, seen);
        }
    }

    [Fact]
    public void SmallComponentsHideSimulateMoveFallAndAdaptTheCamera()
    {
        using var run = new GameRun(offline: true);
        run.Call("UnityEngine.Screen", "SetResolution", 720, 1520, true);
        run.Do("wait 3");
        // After the tall 720 × 1520 screen, the main camera's orthographic size becomes 6.3.
        Assert.Equal(6.3f, run.Get(run.Get("UnityEngine.Camera", "main"), "orthographicSize"));

        // AutoHide: off hideTime after enable
        object hideGo = New(run, "AutoHideObj", active: false);
        run.Set(Add(run, hideGo, "AutoHide"), "hideTime", 0.5f);
        run.Call(hideGo, "SetActive", true);
        // At 0.4 s the object is still on; by 0.6 s, past hideTime 0.5, it is off.
        Run(run, 0.4f);
        Assert.True(Active(run, hideGo));
        Run(run, 0.2f);
        Assert.False(Active(run, hideGo));

        // Animator_Effect_hide: restarts its animator on every enable, the finish event hides it
        object fxGo = New(run, "EffectHide");
        object anim = Add(run, fxGo, "UnityEngine.Animator");
        Inv(anim, "Play", "Boom", 0, 0.7f);
        // Adding to an active object enables it, and the component restarts the animator at
        // normalized time 0.
        object fxHide = Add(run, fxGo, "Animator_Effect_hide");
        Assert.Equal(0f, run.Get(Inv(anim, "GetCurrentAnimatorStateInfo", 0), "normalizedTime"));
        // The finish event deactivates the object.
        run.Call(fxHide, "OnAnimatonFinish");
        Assert.False(Active(run, fxGo));
        Inv(anim, "Play", "Boom", 0, 0.7f);
        run.Call(fxGo, "SetActive", true);
        Assert.Equal(0f, run.Get(Inv(anim, "GetCurrentAnimatorStateInfo", 0), "normalizedTime"));

        // Effect: particles simulated by unscaled time only while the game is paused
        object psGo = New(run, "Particles");
        object ps = Add(run, psGo, "UnityEngine.ParticleSystem");
        Add(run, psGo, "Effect");
        run.Call("UnityEngine.EngineHost", "Frame");
        // At time scale 1 the Effect does not step the particles.
        Assert.Equal(0f, run.Get(ps, "time"));
        run.Set("UnityEngine.Time", "timeScale", 0f);
        run.Call("UnityEngine.EngineHost", "Frame");
        run.Call("UnityEngine.EngineHost", "Frame");
        run.Set("UnityEngine.Time", "timeScale", 1f);
        // Two paused frames advance the particles by two unscaled frame steps, compared to 4
        // decimals.
        Assert.Equal(2 * (float)run.Get("UnityEngine.Time", "unscaledDeltaTime"), (float)run.Get(ps, "time"), 4);

        // FreePropButtonEvent: pointer down moves Image/ads down 10, up moves it back
        object button = New(run, "FreePropButton", active: false);
        object image = New(run, "Image"), ads = New(run, "ads");
        run.Call(Tr(run, image), "SetParent", Tr(run, button));
        run.Call(Tr(run, ads), "SetParent", Tr(run, image));
        run.Set(Tr(run, ads), "localPosition", Vec(run, 3f, 50f));
        object press = Add(run, button, "FreePropButtonEvent");
        run.Call(button, "SetActive", true);
        // The handlers work with null event data.
        run.Call(press, "OnPointerDown", (object)null);
        Run(run, 0.5f);
        // y 50 - 10 = 40 after the press; the release returns it to 50, and x stays 3.
        Assert.Equal(40f, Y(run, ads));
        run.Call(press, "OnPointerUp", (object)null);
        Run(run, 0.5f);
        Assert.Equal(50f, Y(run, ads));
        Assert.Equal(3f, (float)run.Get(run.Get(Tr(run, ads), "localPosition"), "x"));

        // FallDownObj: falls to the given local y in 1 s with a bounce, then turns off
        object fall = New(run, "Fall");
        run.Set(Tr(run, fall), "localPosition", Vec(run, 0f, 5f));
        // Emite(1f) starts a 1 s fall from y 5 down to local y 1.
        run.Call(Add(run, fall, "FallDownObj"), "Emite", 1f);
        var ys = new List<float>();
        // Active is checked before each frame, so the last sample is from the frame that turned it
        // off; 70 frames caps the loop.
        for (int i = 0; i < 70 && Active(run, fall); i++)
        {
            run.Call("UnityEngine.EngineHost", "Frame");
            ys.Add(Y(run, fall));
        }
        Assert.False(Active(run, fall));
        // 55 to 65 frames for the 1 s fall.
        Assert.InRange(ys.Count, 55, 65);
        Assert.All(ys, y => Assert.InRange(y, 0.999f, 5f));
        int landed = ys.FindIndex(y => y < 1.1f);
        Assert.InRange(landed, 10, 30);
        // After first dropping below 1.1 it rises above 1.5 again: the bounce.
        Assert.True(ys.Skip(landed).Max() > 1.5f, "bounces back up");
        Assert.Equal(1f, ys[^1], 3);
    }

    [Fact]
    public void SdkHelpersHashEncodeWrapAndCountReturnDays()
    {
        string Day(int ago) => DateTime.Now.AddDays(-ago).ToString("yyyyMMdd");
        // birthDay is set before Start so the start's return-day count sees it 3 days old; Day
        // gives the local date as yyyyMMdd.
        using var run = new GameRun(offline: true, beforeStart: r => r.Call("UnityEngine.PlayerPrefs", "SetString", "birthDay", Day(3)));
        run.Do("wait 2");
        object sdk = run.Find("SDKSupervisorDemo");

        // Md5 returns the hash in upper-case hex.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", run.Call(sdk, "Md5", "abc"));
        string json = "{\"deviceId\":\"é-1\",\"n\":2}";
        string b64 = (string)run.Call("CommonWorkFlow.SDKManager.SDKSupervisor", "Base64Encode", json);
        Assert.Equal("YWJj", run.Call("CommonWorkFlow.SDKManager.SDKSupervisor", "Base64Encode", "abc"));
        Assert.Equal(json, run.Call("CommonWorkFlow.SDKManager.SDKSupervisor", "Base64Decode", b64));
        string req = (string)run.Call(sdk, "EnReqStr", json);
        // A request string is two letters followed by the Base64Encode output of the text.
        Assert.Matches("^[a-zA-Z]{2}" + Regex.Escape(b64) + "$", req);
        // DeRespStr reverses EnReqStr, giving back the original text.
        Assert.Equal(json, run.Call(sdk, "DeRespStr", req));
        // With nothing after the two letters it gives null and logs de error with the input;
        // invalid Base64 after them also gives null.
        Assert.Null(run.Call(sdk, "DeRespStr", "ab"));
        Assert.Contains("[error] de error ab", run.Output);
        Assert.Null(run.Call(sdk, "DeRespStr", "ab!!"));

        // the start reported the 3 days since birthDay and marked today counted; again today: nothing
        int Reports() => Regex.Matches(run.Output, @"NewDesignEvent Level_Return_3day:").Count;
        // Counted once at start, and CurrentDay now holds today.
        Assert.Equal(1, Reports());
        Assert.Equal(Day(0), run.Pref("CurrentDay"));
        // The same day again gives no new report.
        run.Call(sdk, "caculatePlayer7Day");
        Assert.Equal(1, Reports());
        // CurrentDay set back a day makes the next call report again and restore today.
        run.Call("UnityEngine.PlayerPrefs", "SetString", "CurrentDay", Day(1));
        run.Call(sdk, "caculatePlayer7Day");
        Assert.Equal(2, Reports());
        Assert.Equal(Day(0), run.Pref("CurrentDay"));

        // born today: no return day is reported or counted
        run.Call("UnityEngine.PlayerPrefs", "SetString", "birthDay", Day(0));
        run.Call("UnityEngine.PlayerPrefs", "SetString", "CurrentDay", Day(1));
        run.Call(sdk, "caculatePlayer7Day");
        // Born today: no day-0 report, and CurrentDay is left at yesterday.
        Assert.DoesNotMatch(@"NewDesignEvent Level_Return_0day", run.Output);
        Assert.Equal(Day(1), run.Pref("CurrentDay"));
    }
}
