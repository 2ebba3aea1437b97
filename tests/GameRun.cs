// Runs one game through the example's Host in an assembly load context of its own, so every test
// starts from a clean engine and clean game statics. Output (host lines and the game's log) is kept.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    sealed class Context : AssemblyLoadContext
    {
        public Context() : base(isCollectible: true) { }
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name is "Game" or "UnityEngine" or "Services" or "GameHost" or "Aether.Physics2D" && File.Exists(path)
                ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly Context context = new Context();
    readonly StringWriter log = new StringWriter();
    readonly TextWriter writer;     // the log, locked: the game's SDK timer logs from another thread
    readonly TextWriter console = Console.Out;
    readonly object host;
    public readonly string PrefsFile;

    // a new game; prefs is the saved-data file (a new temporary one when null)
    public GameRun(bool offline = false, string prefs = null, Action<GameRun> beforeStart = null)
    {
        PrefsFile = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        writer = TextWriter.Synchronized(log);
        Console.SetOut(writer);
        Set("StandIns.Settings", "HttpProxy", "http://127.0.0.1:0");
        Set("UnityEngine.EngineHost", "LogToConsole", true);
        Set("UnityEngine.EngineHost", "PlayerPrefsFile", PrefsFile);
        Call("UnityEngine.Random", "InitState", 7);
        host = Activator.CreateInstance(Type("GameHost.Host"), TextReader.Null, writer);
        host.GetType().GetField("Offline").SetValue(host, offline);
        host.GetType().GetField("PrefsFile").SetValue(host, PrefsFile);
        beforeStart?.Invoke(this);
        host.GetType().GetMethod("Start").Invoke(host, null);
    }

    public string Output { get { lock (writer) return log.ToString(); } }

    // runs player commands; returns what they printed
    public string Do(params string[] commands)
    {
        int from = Output.Length;
        foreach (string c in commands) host.GetType().GetMethod("Execute").Invoke(host, new object[] { c });
        return Output.Substring(from);
    }

    // loads to the main menu: loading bar, battle scene, saved data, level select opened and closed
    public GameRun ToMainMenu() { Do("wait 5"); return this; }

    public Type Type(string name) =>
        context.Assemblies.Concat(new[] { "Game", "UnityEngine", "Services", "GameHost" }.Select(n => context.LoadFromAssemblyName(new AssemblyName(n))))
            .Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ?? throw new ArgumentException(name);

    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

    public object Get(string type, string member) => Member(Type(type), null, member);
    public object Get(object target, string member) => Member(target.GetType(), target, member);
    static object Member(Type t, object target, string member)
    {
        for (; t != null; t = t.BaseType)
        {
            if (t.GetField(member, Any) is FieldInfo f) return f.GetValue(target);
            if (t.GetProperty(member, Any) is PropertyInfo p) return p.GetValue(target);
        }
        throw new ArgumentException(member);
    }

    public void Set(string type, string member, object value)
    {
        Type t = Type(type);
        if (t.GetField(member, Any) is FieldInfo f) f.SetValue(null, value);
        else t.GetProperty(member, Any).SetValue(null, value);
    }

    // sets an instance field or property of the target (of its type or a base)
    public void Set(object target, string member, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            if (t.GetField(member, Any | BindingFlags.DeclaredOnly) is FieldInfo f) { f.SetValue(target, value); return; }
            if (t.GetProperty(member, Any | BindingFlags.DeclaredOnly) is PropertyInfo p && p.CanWrite) { p.SetValue(target, value); return; }
        }
        throw new ArgumentException(member);
    }

    public object Call(string type, string method, params object[] args) =>
        Type(type).GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);
    public object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

    // the live component of that type on the active object with that name (or the first one when name is null)
    public object Find(string componentType, string name = null)
    {
        Type t = Type(componentType);
        foreach (object go in (System.Collections.IEnumerable)Get("UnityEngine.EngineHost", "AllObjects"))
        {
            if (name != null && (string)Get(go, "name") != name) continue;
            object c = Call(go, "GetComponent", t);
            if (c != null && !c.Equals(null)) return c;
        }
        return null;
    }

    public object Map => Get(Get("GameController", "_instance"), "mapRoot");
    public System.Collections.IList Balls => (System.Collections.IList)Get(Get(Map, "shootGun"), "_WorldBallsPool");

    // the gift day as UIMain keeps it: GMT year, month and day without padding
    public static string Today { get { DateTime d = DateTime.UtcNow; return d.Year + "/" + d.Month + "/" + d.Day; } }

    // saved data of a player who reached level maxLevel + 1 (every level known) and took the gift on giftTime (today)
    public static Action<GameRun> Saved(int maxLevel, string giftTime = null, int props = 2, bool access = false, Action<GameRun> more = null) => r =>
    {
        r.Call("UnityEngine.PlayerPrefs", "SetString", "PlayerData", "{\"MaxLevel\":" + maxLevel + ",\"GiftTime\":\"" + (giftTime ?? Today) +
            "\",\"aldreadyAccess\":" + (access ? "true" : "false") + ",\"aldreadySign\":true,\"PropDB\":{\"0\":" + props + ",\"1\":" + props + "}}");
        r.Call("UnityEngine.PlayerPrefs", "SetString", "JdataStar", "{" + string.Join(",", Enumerable.Range(0, 20).Select(i => "\"" + i + "\":{\"ID\":" + i + "}")) + "}");
        more?.Invoke(r);
    };

    public int Lives => (int)Get("mGameData", "currentLives");
    public int Prop(int id) => ((System.Collections.Generic.Dictionary<string, int>)Get("mGameData", "DBPropNums"))[id.ToString()];
    // taps the button while another ad plays, then lets that ad end; what the tap showed
    public string TapWhileAnAdPlays(string button, string wait)
    {
        object sdk = Get("SDKSupervisorDemo", "_ins");
        Set(sdk, "ADSPlaying", true);
        string shown = Do("tap " + button, wait, "show");
        Set(sdk, "ADSPlaying", false);
        return shown;
    }
    public string Pref(string key) => (string)Call("UnityEngine.PlayerPrefs", "GetString", key);

    public void Dispose()
    {
        try { host.GetType().GetMethod("Stop").Invoke(host, null); }
        finally
        {
            Console.SetOut(console);
            context.Unload();
        }
    }
}
