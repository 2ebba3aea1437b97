/*
 * The host program: does the engine's part for the game (starts the stand-in services, registers
 * the two scenes, loads "Loading", runs frames) and turns a player's typed commands into taps and
 * touches. All state lives in the Host instance or the engine, so tests can drive it in-process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Start reads Offline, PrefsFile, ScreenWidth and ScreenHeight, so ParseArgs or direct field
    /// writes must come before Start. The started and stopped flags make Start and Stop one-shot:
    /// after Stop, a later Start returns at once.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Help, unknown commands and commands that fail their argument check return before this
        /// slice is run, so they advance no game time.
        /// </summary>
        public const float CommandSlice = 0.1f;  // game time run after every command

        public const string Help =
            "commands (one a line; each also runs 0.1 s of game time afterwards so taps take effect):\n" +
            "  tap NAME|PATH   press the active button with that name, path end or label, e.g. a level's number (topmost panel first)\n" +
            "  touch X Y       press the screen at X Y pixels (origin bottom-left)\n" +
            "  drag X Y        move the pressed pointer to X Y\n" +
            "  release         lift the pointer\n" +
            "  wait SECONDS    run the game for that much time\n" +
            "  show            open panels, their buttons and texts, and the game state\n" +
            "  leave / return  the app loses / regains focus\n" +
            "  help, quit      (end of input quits too)";

        /// <summary>
        /// Commands are read line by line from here only in Run; Execute can also be called
        /// directly with a line.
        /// </summary>
        readonly TextReader input;
        /// <summary>
        /// Every reply goes through Say, which prefixes "&gt; " and flushes after each line.
        /// </summary>
        readonly TextWriter output;
        public bool Offline;
        public string PrefsFile;
        /// <summary>
        /// Zero means the resolution is left as it is: Start calls SetResolution only when
        /// ScreenWidth is above zero, and it does not check the height.
        /// </summary>
        public int ScreenWidth, ScreenHeight;
        /// <summary>
        /// Stays null when Offline, so Stop disposes it only when a server was started.
        /// </summary>
        IDisposable timeServer;
        bool started, stopped;

        public Host(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        // options: --screen WxH, --offline, --prefs FILE
        public void ParseArgs(string[] args)
        {
            // --prefs and --screen consume the next argument with ++i. When that value is missing,
            // the guard fails, the option falls to the last else, and ParseArgs throws "unknown
            // option".
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                if (a == "--offline") Offline = true;
                else if (a == "--prefs" && i + 1 < args.Length) PrefsFile = args[++i];
                else if (a == "--screen" && i + 1 < args.Length)
                {
                    // Lowercasing lets "720X1280" pass. "720x1280x2" splits into three parts and
                    // throws, while "-5x100" parses and is then skipped by Start.
                    string[] wh = args[++i].ToLowerInvariant().Split('x');
                    if (wh.Length != 2 || !int.TryParse(wh[0], out ScreenWidth) || !int.TryParse(wh[1], out ScreenHeight))
                        throw new ArgumentException("--screen wants WxH, e.g. 720x1280");
                }
                else throw new ArgumentException("unknown option " + a + " (options: --screen WxH, --offline, --prefs FILE)");
            }
        }

        public void Start()
        {
            if (started) return;
            started = true;
            // The prefs file and the resolution are applied after this reset, not before it.
            EngineHost.Reset();
            if (PrefsFile != null) EngineHost.PlayerPrefsFile = PrefsFile;
            if (ScreenWidth > 0) Screen.SetResolution(ScreenWidth, ScreenHeight, true);
            // every web request goes to the stand-in proxy; offline it is not started and the device has no network
            string proxy = StandIns.Settings.HttpProxy;
            // When offline, no server is started, but a non-empty proxy from the settings is still
            // handed to UseProxy below.
            if (Offline)
                Application.internetReachability = NetworkReachability.NotReachable;
            else
            {
                int port = PortOf(proxy);
                StandIns.TimeServer server = StandIns.TimeServer.Start(port);
                timeServer = server;
                // Only an unusable proxy setting yields port 0. The address is then rebuilt from
                // the port the started server reports.
                if (port == 0) proxy = "http://127.0.0.1:" + server.Port;
            }
            if (!string.IsNullOrEmpty(proxy)) StandIns.Web.UseProxy(proxy);
            // Both scenes are registered before the first LoadScene, under the names it is called
            // with.
            EngineHost.RegisterScene("Loading", GameScenes.Loading);
            EngineHost.RegisterScene("Battle", GameScenes.Battle);
            EngineHost.LoadScene("Loading");
            Say("started" + (Offline ? " (offline)" : "") + "; type help for the commands");
        }

        static int PortOf(string url)
        {
            // Null becomes "" so TryCreate fails, and relative or malformed strings also give 0.
            return Uri.TryCreate(url ?? "", UriKind.Absolute, out Uri uri) ? uri.Port : 0;
        }

        // runs commands until quit or end of input, then quits the way the app does
        public void Run()
        {
            Start();
            string line;
            // ReadLine returns null at end of input. That leaves the loop the same way quit does,
            // so Stop always runs.
            while ((line = input.ReadLine()) != null)
            {
                if (!Execute(line)) break;
            }
            Stop();
        }

        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            // The engine quits before the time server is disposed.
            EngineHost.Quit();
            timeServer?.Dispose();
            Say("quit");
        }

        // one command; false once the player quits
        public bool Execute(string line)
        {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs
            // of blanks. "  tap   Play " gives ["tap", "Play"].
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            // Only the command word is case-insensitive; arguments keep their case.
            string cmd = w[0].ToLowerInvariant();
            // rest keeps inner spaces, so "tap Level 3" targets "Level 3". For wait, extra words
            // make the parse fail ("wait 2 3").
            string rest = line.Trim().Substring(w[0].Length).Trim();
            float x, y;
            switch (cmd)
            {
                case "quit":
                case "exit":
                    // Quit returns before the command slice, so no game time runs.
                    return false;
                case "help":
                    // Say prefixes only the first line, so each embedded newline gets "> " here.
                    Say(Help.Replace("\n", "\n> "));
                    return true;
                case "tap":
                    Tap(rest);
                    break;
                case "touch":
                case "drag":
                    // Words after X and Y are ignored. "touch 10" lacks Y and is refused without
                    // running time.
                    if (w.Length < 3 || !Number(w[1], out x) || !Number(w[2], out y))
                    {
                        Say(cmd + " wants X Y in screen pixels");
                        return true;
                    }
                    if (cmd == "touch") HostInput.PointerDown(x, y); else HostInput.PointerMove(x, y);
                    Say(cmd + " " + x + " " + y);
                    break;
                case "release":
                    HostInput.PointerUp();
                    Say("release");
                    break;
                case "wait":
                    // Zero is accepted and still runs the 0.1 s slice below.
                    if (!Number(rest, out float seconds) || seconds < 0)
                    {
                        Say("wait wants SECONDS");
                        return true;
                    }
                    EngineHost.Run(seconds);
                    // The reported time is taken before the slice, so "wait 1" advances 1.1 s in
                    // all but prints the time after 1 s.
                    Say("waited " + seconds + " s (game time " + Time.time.ToString("0.00") + ")");
                    break;
                case "show":
                    Show();
                    break;
                case "leave":
                    // Leaving sends focus loss before pause; return below sends them in the
                    // reverse order.
                    EngineHost.SendFocus(false);
                    EngineHost.SendPause(true);
                    Say("app left");
                    break;
                case "return":
                    EngineHost.SendPause(false);
                    EngineHost.SendFocus(true);
                    Say("app back");
                    break;
                default:
                    Say("unknown command " + w[0] + "; type help");
                    return true;
            }
            // Every command that reaches here, show and leave included, advances the game by
            // CommandSlice.
            EngineHost.Run(CommandSlice);
            return true;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse on any system locale, while "0,5" fails.
        /// </summary>
        static bool Number(string s, out float v) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);

        void Tap(string target)
        {
            GameObject button = FindButton(target);
            if (button == null)
            {
                Say("nothing to tap matches \"" + target + "\"");
                return;
            }
            // HostInput.Tap reports whether a click happened; the button is named either way.
            bool clicked = HostInput.Tap(button);
            Say("tapped " + PathOf(button.transform) + (clicked ? "" : " (no click: not interactable)"));
        }

        // an active button named so, whose path ends so, or whose label reads so (a level's number); the one in the topmost panel wins
        public GameObject FindButton(string target)
        {
            if (string.IsNullOrEmpty(target)) return null;
            // The leading slash makes a path match start at a name boundary. "Play" gives "/Play",
            // which matches ".../Menu/Play" but not ".../Replay"; "/Menu/Play/" trims to
            // "/Menu/Play".
            string tail = "/" + target.Trim('/');
            GameObject best = null;
            // Any rank, even -1 for a button outside a panel, beats no match, because best == null
            // is also checked.
            int bestRank = int.MinValue;
            foreach (GameObject go in EngineHost.AllObjects)
            {
                // only buttons on a canvas can be seen and pressed (the pooled level rows off the UI cannot)
                if (go == null || !go.activeInHierarchy || go.GetComponent<Button>() == null || go.GetComponentInParent<Canvas>() == null) continue;
                // The label is the first Text found under the button.
                Text label = go.GetComponentInChildren<Text>();
                // The three tests use exact, case-sensitive comparisons.
                if (go.name != target && !PathOf(go.transform).EndsWith(tail, StringComparison.Ordinal) && (label == null || label.text != target)) continue;
                int rank = PanelRank(go);
                // Strict > keeps the first match found in AllObjects order when two buttons share
                // a rank.
                if (best == null || rank > bestRank) { best = go; bestRank = rank; }
            }
            return best;
        }

        // sibling index of the open panel (child of UI_Canvas/UI) that holds go; panels opened later are on top
        static int PanelRank(GameObject go)
        {
            Transform panel = PanelOf(go.transform);
            if (panel == null) return -1;
            Transform ui = panel.parent;
            // With UI children [Main, Levels, Settings], a button in Settings ranks 2 and wins
            // over one in Main at 0.
            for (int i = ui.childCount - 1; i >= 0; i--)
                if (ui.GetChild(i) == panel) return i;
            return -1;
        }

        static Transform PanelOf(Transform t)
        {
            // Climbs until the parent is named "UI" and sits under a PanelManager object, then
            // returns that child of UI. A "UI" parent elsewhere does not stop the climb.
            for (; t != null && t.parent != null; t = t.parent)
                if (t.parent.name == "UI" && t.parent.parent != null && t.parent.parent.GetComponent<PanelManager>() != null)
                    return t;
            return null;
        }

        // path from the root, or from (below) root when given
        static string PathOf(Transform t, Transform root = null)
        {
            // Each parent name is put in front, so the result reads from the top down. With a root
            // given, the path stops below it: "Levels/Grid/Btn" with root Levels gives "Grid/Btn".
            var sb = new StringBuilder(t.name);
            for (Transform p = t.parent; p != null && p != root; p = p.parent)
                sb.Insert(0, p.name + "/");
            return sb.ToString();
        }

        void Show()
        {
            var lines = new List<string>();
            Transform ui = null;
            // The first object that has both a PanelManager and a UI child supplies the panels.
            foreach (GameObject go in EngineHost.AllObjects)
                if (go != null && go.GetComponent<PanelManager>() != null && go.transform.Find("UI") != null) { ui = go.transform.Find("UI"); break; }
            LoadingScene loading = null;
            // The assignment inside the test means loading is non-null only when the loop breaks
            // on an active LoadingScene.
            foreach (GameObject go in EngineHost.AllObjects)
                if (go != null && go.activeInHierarchy && (loading = go.GetComponent<LoadingScene>()) != null) break;
            if (loading != null && loading.mySlider != null)
                lines.Add("loading " + Mathf.RoundToInt(loading.mySlider.value * 100) + " %");
            if (ui == null)
                lines.Add("no UI canvas yet");
            else
            {
                var open = new List<string>();
                for (int i = 0; i < ui.childCount; i++)
                {
                    Transform panel = ui.GetChild(i);
                    if (!panel.gameObject.activeInHierarchy) continue;
                    open.Add(panel.name);
                    lines.Add("panel " + panel.name);
                    foreach (Button b in panel.GetComponentsInChildren<Button>())
                        lines.Add("  button " + PathOf(b.transform, panel) + (b.interactable ? "" : " (not interactable)"));
                    foreach (Text t in panel.GetComponentsInChildren<Text>())
                        if (!string.IsNullOrEmpty(t.text))
                            lines.Add("  text " + PathOf(t.transform, panel) + ": " + t.text.Replace("\n", " "));
                }
                // This line is inserted at the front once all panels are listed, so it also comes
                // above the loading line.
                lines.Insert(0, "open panels: " + (open.Count == 0 ? "none" : string.Join(", ", open)) +
                    (WindowSwitch.instance != null && WindowSwitch.instance.curPanel != null ? " (current " + WindowSwitch.instance.curPanel.name + ")" : ""));
            }

            string props = "";
            foreach (var kv in mGameData.DBPropNums)
                props += (props.Length > 0 ? ", " : "") + (ProportFormPool)int.Parse(kv.Key) + " " + kv.Value;
            int balls = 0;
            MapRoot map = GameController._instance != null ? GameController._instance.mapRoot : null;
            // The ball count stays 0 when any link from the controller to the pool is missing.
            if (map != null && map.shootGun != null && map.shootGun._WorldBallsPool != null) balls = map.shootGun._WorldBallsPool.Count;
            // currentLevel and MaxLevel are shown one-based.
            lines.Add("level " + (mGameData.currentLevel + 1) + " (max reached " + (mGameData.MaxLevel + 1) + "), " +
                (mGameData.OnBattle ? "in battle" : "not in battle") + ", lives " + mGameData.currentLives +
                ", props: " + (props.Length > 0 ? props : "not loaded") + ", balls in play " + balls +
                ", blocks left " + mGameData.currentSquareCount);
            lines.Add("time " + Time.time.ToString("0.00") + " s, timeScale " + Time.timeScale);
            foreach (string l in lines) Say(l);
        }

        void Say(string text)
        {
            output.WriteLine("> " + text);
            // Flushing each line lets a reader on a pipe see every reply as soon as it is written.
            output.Flush();
        }
    }
}
