// The rules, branches and error paths the game rests on; related cases grouped, one test a group.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Checks the rules the game rests on by reaching into its own types through GameRun: the logic
/// scheduler, the panel stack, loading saved data, prop drops and caps, losing rounds, ball
/// bounces, the tile kinds, the SDK's ad messages and design-event gate, and the time request. Most
/// tests set state directly with Set and Call, or by replacing level data, and step the engine
/// frame by frame with Frames, so results do not rest on real-time timing. The game's types live in
/// the loaded game assembly, so helpers such as V2, V3, Json and Cb build them through reflection.
/// </summary>
public class RuleTests
{

    /// <summary>
    /// The GameController singleton, which holds mLogicScheduler and the Open* methods.
    /// </summary>
    static object Gc(GameRun r) => r.Get("GameController", "_instance");
    static object Gun(GameRun r) => r.Get(r.Map, "shootGun");
    /// <summary>
    /// Each call advances the engine host by one frame. The scheduler counts 60 logic frames a
    /// second, so 0.1 s is 6 frames.
    /// </summary>
    static void Frames(GameRun r, int n) { for (int i = 0; i < n; i++) r.Call("UnityEngine.EngineHost", "Frame"); }
    static bool FramesUntil(GameRun r, Func<bool> done, int max = 90)
    {
        // Steps at most max frames and then returns done() once more, so callers can assert the
        // result.
        for (int i = 0; i < max && !done(); i++) Frames(r, 1);
        return done();
    }
    /// <summary>
    /// Built with Activator because the vector types come from the game's assembly. V3 always sets
    /// z to 0.
    /// </summary>
    static object V2(GameRun r, float x, float y) => Activator.CreateInstance(r.Type("UnityEngine.Vector2"), x, y);
    static object V3(GameRun r, float x, float y) => Activator.CreateInstance(r.Type("UnityEngine.Vector3"), x, y, 0f);
    static float F(GameRun r, object v, string c) => (float)r.Get(v, c);
    /// <summary>
    /// Binds Action.Invoke with the test's action as its target, creating the game's
    /// CommonWorkFlow.Callback delegate type so the game can store and call it.
    /// </summary>
    static Delegate Cb(GameRun r, Action a) =>
        Delegate.CreateDelegate(r.Type("CommonWorkFlow.Callback"), a, typeof(Action).GetMethod("Invoke"));
    /// <summary>
    /// Looks a panel up by name under the PanelManager's UI transform, and gives null when that
    /// transform is null.
    /// </summary>
    static object Panel(GameRun r, string name) => r.Call(r.Get("PanelManager", "instance"), "get_UITransform") is object ui ? r.Call(ui, "Find", name) : null;
    /// <summary>
    /// False both for a panel never created and for one that is inactive.
    /// </summary>
    static bool Shown(GameRun r, string name) => Panel(r, name) is object p && (bool)r.Get(r.Get(p, "gameObject"), "activeSelf");
    /// <summary>
    /// Null when WindowSwitch has no current panel, as after closing an Open_Single panel.
    /// </summary>
    static string Cur(GameRun r) => r.Get(r.Get("WindowSwitch", "instance"), "curPanel") is object c ? (string)r.Get(c, "name") : null;
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    // a JsonObject of the game's context built from string pairs
    static object Json(GameRun r, params string[] kv)
    {
        // JsonObject is used through IDictionary<string, object>. All values go in as strings, so
        // a weight such as "1" is stored as text, and Add throws on a repeated key.
        object o = Activator.CreateInstance(r.Type("SimpleJson.JsonObject"));
        for (int i = 0; i < kv.Length; i += 2) ((IDictionary<string, object>)o).Add(kv[i], kv[i + 1]);
        return o;
    }

    /// <summary>
    /// beforeTap runs at the main menu before Start is tapped, for example to replace level data.
    /// The run is disposed if setup fails, and otherwise the caller owns it. A new GameRun has
    /// MaxLevel 0, so the battle is level 1.
    /// </summary>
    static GameRun Battle(Action<GameRun> beforeTap = null)
    {
        var run = new GameRun();
        try
        {
            run.ToMainMenu();
            beforeTap?.Invoke(run);
            run.Do("tap StartButton", "wait 0.4");
            Assert.True((bool)run.Get("mGameData", "OnBattle"));
            return run;
        }
        catch { run.Dispose(); throw; }
    }

    /// <summary>
    /// Schedule is called before logic frame 1 with a delay of 0.1 s, or 6 frames, so the actions
    /// fire at frame 6 and not before. They run in the order scheduled, and one that throws does
    /// not stop the rest.
    /// </summary>
    [Fact]
    public void LogicScheduler_KeysReplaceUnscheduleDropsSelfRescheduleAndTimeScaleZero()
    {
        var s = new CProj.LogicScheduler();
        var ran = new List<string>();
        s.Schedule(() => ran.Add("a"), 0.1f, "k");
        s.Schedule(() => ran.Add("b"), 0.1f, "k");      // replaces a
        s.Schedule(() => ran.Add("c"), 0.1f, "d");
        s.UnSchedule("d");
        s.Schedule(() => ran.Add("e"), 0.1f);            // no key: both kept
        s.Schedule(() => ran.Add("f"), 0.1f);
        s.Schedule(() => throw new InvalidOperationException("x"), 0.1f);
        s.Schedule(() => ran.Add("g"), 0.1f);            // runs after the one that threw
        for (int i = 1; i <= 5; i++) s.OnLogicLoop(i);
        Assert.Empty(ran);                               // 0.1 s is 6 logic frames
        s.OnLogicLoop(6);
        Assert.Equal(new[] { "b", "e", "f", "g" }, ran);

        // due in the same frame: the first one unschedules the second
        ran.Clear();
        // A delay of 0.01 s is under one frame, so both actions are due at the next loop, frame 7.
        s.Schedule(() => { ran.Add("x"); s.UnSchedule("y"); }, 0.01f, "x");
        s.Schedule(() => ran.Add("y"), 0.01f, "y");
        s.OnLogicLoop(7);
        Assert.Equal(new[] { "x" }, ran);

        // an action that reschedules itself under its key runs once a frame until unscheduled
        int n = 0;
        CommonWorkFlow.Callback loop = null;
        // Each run schedules the same key again for 1/60 s, so it fires once a frame: 3 times in
        // frames 8 to 10, and not at 11 after UnSchedule.
        loop = () => { n++; s.Schedule(loop, 1f / 60, "loop"); };
        s.Schedule(loop, 1f / 60, "loop");
        for (int i = 8; i <= 10; i++) s.OnLogicLoop(i);
        Assert.Equal(3, n);
        s.UnSchedule("loop");
        s.OnLogicLoop(11);
        Assert.Equal(3, n);

        // in the game the logic frames go on while Time.timeScale is 0
        using var run = new GameRun();
        run.ToMainMenu();
        // With timeScale 0, Time.time stays the same through the 0.3 s wait, yet the 0.2 s
        // scheduled action still fires once.
        run.Set("UnityEngine.Time", "timeScale", 0f);
        float t = (float)run.Get("UnityEngine.Time", "time");
        int hits = 0;
        run.Call(run.Get(Gc(run), "mLogicScheduler"), "Schedule", Cb(run, () => hits++), 0.2f, "");
        run.Do("wait 0.3");
        Assert.Equal(1, hits);
        Assert.Equal(t, (float)run.Get("UnityEngine.Time", "time"));
    }

    /// <summary>
    /// Pushes and pops the panel stack under each open type and checks which panel is current and
    /// which are shown.
    /// </summary>
    [Fact]
    public void WindowSwitch_StackForEachOpenType()
    {
        using var run = new GameRun();
        run.ToMainMenu();
        object gc = Gc(run), pm = run.Get("PanelManager", "instance");
        Assert.Equal("UIMain", Cur(run));

        run.Call(gc, "OpenUIOperation");                 // Open_NotDisable: the main menu stays shown
        Assert.Equal("UIOperation", Cur(run));
        Assert.True(Shown(run, "UIMain") && Shown(run, "UIOperation"));
        run.Call(pm, "CloseCurrentPanel");               // back to the previous one
        Assert.Equal("UIMain", Cur(run));
        Assert.True(Shown(run, "UIMain"));
        Assert.False(Shown(run, "UIOperation"));

        run.Call(gc, "OpenLevelSelect");                 // Open_Mul hides the previous panel
        Assert.False(Shown(run, "UIMain"));
        Assert.True(Shown(run, "UILevelSelect"));
        run.Call(gc, "OpenLevelSelect");                 // reopening the current one does not push
        run.Call(pm, "CloseCurrentPanel");
        Assert.Equal("UIMain", Cur(run));
        Assert.True(Shown(run, "UIMain"));
        Assert.False(Shown(run, "UILevelSelect"));

        // Open_Single hides the previous one and forgets the history: closing leaves no panel
        run.Call(gc, "OpenLevelSelect");
        // The exact parameter types pick the six-argument OpenWindow overload. MakeGenericMethod
        // binds it to UIOperation, so the panel can be opened as Open_Single, which no
        // GameController method does.
        MethodInfo open = run.Type("WindowSwitch").GetMethod("OpenWindow", new[] { typeof(string), typeof(string),
            run.Type("OpenPanelType"), typeof(bool), run.Type("UnityEngine.Transform"), typeof(bool) }).MakeGenericMethod(run.Type("UIOperation"));
        open.Invoke(run.Get("WindowSwitch", "instance"), new object[] { "UIOperation", "Prefab/UI/UIOperation",
            Enum.Parse(run.Type("OpenPanelType"), "Open_Single"), true, null, false });
        Assert.False(Shown(run, "UILevelSelect"));
        run.Call(pm, "CloseCurrentPanel");
        Assert.Null(Cur(run));
        Assert.False(Shown(run, "UIOperation") || Shown(run, "UILevelSelect") || Shown(run, "UIMain"));
    }

    /// <summary>
    /// The first run writes defaults: MaxLevel 0, 2 of each prop, 20 level items with only the
    /// first unlocked, and the star data. It logs no ad-unlock line. The second run reuses that
    /// prefs file with new values written before start.
    /// </summary>
    [Fact]
    public void DataManager_FirstRunDefaultsThenReloadUnlocksAndFillsMissingProps()
    {
        string prefs;
        using (var run = new GameRun())
        {
            run.ToMainMenu();
            prefs = run.PrefsFile;
            Assert.Equal(2, run.Prop(0));
            Assert.Equal(2, run.Prop(1));
            string saved = run.Pref("PlayerData");
            Assert.Contains("\"MaxLevel\":0", saved);
            Assert.Contains("\"PropDB\":{\"0\":2,\"1\":2}", saved);
            IList items = (IList)run.Get("DataManager", "_LevelItems");
            Assert.Equal(20, items.Count);
            for (int i = 0; i < items.Count; i++) Assert.Equal(i != 0, (bool)run.Get(items[i], "islock"));
            Assert.NotEmpty(run.Pref("JdataStar"));
            Assert.DoesNotContain("[AdSDK] ff", run.Output);
        }

        // a restart with a later level reached, one prop count missing and three videos watched today
        using (var run = new GameRun(prefs: prefs, beforeStart: r =>
        {
            // PropDB lacks key "1", so loading must fill it in. The saved data records it as 0.
            r.Call("UnityEngine.PlayerPrefs", "SetString", "PlayerData",
                "{\"MaxLevel\":12,\"GiftTime\":\"x\",\"aldreadyAccess\":false,\"aldreadySign\":true,\"PropDB\":{\"0\":5}}");
            // gameTime is today, so the saved watch count of 3 is kept as watchADSTimes.
            r.Call("UnityEngine.PlayerPrefs", "SetString", "gameTime", DateTime.Today.ToString("yyyy/MM/dd"));
            r.Call("UnityEngine.PlayerPrefs", "SetString", "watchTimes", "3");
        }))
        {
            run.ToMainMenu();
            Assert.Equal(12, (int)run.Get("mGameData", "MaxLevel"));
            Assert.Equal(5, run.Prop(0));
            Assert.Equal(0, run.Prop(1));
            Assert.Equal(3, (int)run.Get("mGameData", "watchADSTimes"));
            Assert.Contains("\"PropDB\":{\"0\":5,\"1\":0}", run.Pref("PlayerData"));
            IList items = (IList)run.Get("DataManager", "_LevelItems");
            // MaxLevel 12 unlocks items 0 to 12, which is 13 levels.
            for (int i = 0; i < items.Count; i++) Assert.Equal(i > 12, (bool)run.Get(items[i], "islock"));
            Assert.Contains("[AdSDK] ff 0", run.Output);  // level 12 reached: ads unlocked
        }
    }

    /// <summary>
    /// Drives prop drops with chosen weights, the lives cap of 99, scattering and splitting, the
    /// ball cap of 210, and lost rounds ending in failure. Every block gets a score of 100 first,
    /// so only the test's own 100-damage hits break them.
    /// </summary>
    [Fact]
    public void MapRoot_PropWeightsHeartCapScatterSplitCapLostRoundsAndFail()
    {
        using var run = Battle();
        object map = run.Map, gun = Gun(run);
        IList blocks = (IList)run.Get(map, "BaseColliders");
        foreach (object b in blocks) run.Call(b, "initChunk", 100);   // stray balls cannot break them
        object paddle = run.Get(gun, "MovingColliderTrans");
        // The weight list itself, so any change the game makes is seen here.
        var weights = (List<float>)run.Get(map, "PropWeihgts");
        int next = 0;
        object Break(params string[] w)
        {
            // Sets the four drop weights in the order heart, scattering, splitting, none, then
            // hits the next block in list order with 100 damage. The count must fall by one. Break
            // returns CurrentSequence: 0 when nothing drops and 1 for the heart.
            run.Call(map, "initPropCreate", Json(run, "AddHeard", w[0], "scattering", w[1], "Spliting", w[2], "Null", w[3]));
            run.Set(map, "PrpoCanCreate", false);
            int before = (int)run.Get("mGameData", "currentSquareCount");
            run.Call(blocks[next++], "OnRaycast", 100);
            Assert.Equal(before - 1, (int)run.Get("mGameData", "currentSquareCount"));
            return run.Get(map, "CurrentSequence");
        }
        object Caught(string list)
        {
            // Moves the newest prop of the given list onto the paddle and runs 6 frames so that it
            // is picked up.
            IList l = (IList)run.Get(map, list);
            object prop = l[l.Count - 1];
            run.Call(run.Get(prop, "transform"), "set_position", run.Get(paddle, "position"));
            Frames(run, 6);
            return prop;
        }

        Assert.Equal(0, Break("0", "0", "0", "1"));      // "Null" only: nothing drops
        Assert.Empty((IList)run.Get(map, "propAddtionList"));
        // 98 plus one heart is 99, and a second heart leaves 99.
        run.Set("mGameData", "currentLives", 98);
        Assert.Equal(1, Break("1", "0", "0", "0"));      // only the heart possible
        Caught("propAddtionList");
        Assert.Equal(99, run.Lives);
        Break("1", "0", "0", "0");
        Caught("propAddtionList");
        Assert.Equal(99, run.Lives);                     // capped at 99
        Assert.Contains("LifeInfo/Text: X99", run.Do("show"));

        Assert.Single(run.Balls);
        Break("0", "1", "0", "0");
        Caught("propScatteringList");
        // From 1 ball to 4. Splitting then turns 4 into 4 * 3 = 12.
        Assert.Equal(4, run.Balls.Count);               // scattering: three more balls
        Break("0", "0", "1", "0");
        Caught("propSplitingList");
        Assert.Equal(12, run.Balls.Count);              // splitting: two more for every ball

        // at 210 balls splitting raises the weights instead (the Clone button spends a prop on it)
        IList pool = run.Balls;
        while (pool.Count < 210) pool.Add(pool[0]);
        // The test treats Balls as the game's live list, so padding it with copies of the first
        // ball raises the count the game sees to 210 without new balls. A tap on Clone there
        // spends one prop (2 to 1), adds no balls, and raises weights 1 and 3 by 200 and 1000.
        float w1 = weights[1], w3 = weights[3];
        run.Do("tap Clone");
        Assert.Equal(1, run.Prop(1));
        Assert.Equal(210, run.Balls.Count);
        Assert.Equal(w1 + 200, weights[1]);
        Assert.Equal(w3 + 1000, weights[3]);
        while (pool.Count > 12) pool.RemoveAt(pool.Count - 1);

        // a lost round (every ball through the bottom) costs a life and gives a new ball
        run.Set("mGameData", "currentLives", 1);
        void LoseRound()
        {
            // Launches, then puts every ball at (0.5, 1.45) moving down at 6, so all of them leave
            // through the bottom within the 0.3 s wait.
            run.Do("touch 360 300", "release", "wait 0.2");
            foreach (object b in run.Balls)
            {
                object rb = run.Get(b, "_rigidbody");
                run.Set(rb, "position", V2(run, 0.5f, 1.45f));
                run.Set(rb, "velocity", V2(run, 0, -6));
            }
            run.Do("wait 0.3");
        }
        // With 1 life the loss leaves 0 lives, one new ball, and the battle on with the gun not
        // shooting. A loss at 0 lives ends the battle, and the fail panel shows after 0.5 s.
        LoseRound();
        Assert.Equal(0, run.Lives);
        Assert.Single(run.Balls);
        Assert.True((bool)run.Get("mGameData", "OnBattle"));
        Assert.False((bool)run.Get(gun, "isShooting"));
        Assert.Contains("LifeInfo/Text: X0", run.Do("show"));
        LoseRound();                                     // no lives left: the fail panel
        Assert.False((bool)run.Get("mGameData", "OnBattle"));
        run.Do("wait 0.5");
        Assert.True(Shown(run, "UISettelment"));
        Assert.Contains("FreePropButton", run.Do("show"));
        Assert.Contains("[Umeng] FailLevel Level-1", run.Output);
    }

    /// <summary>
    /// Fires single balls at the paddle, the side walls and the floor, and reads the velocity after
    /// the first change. The bounced speed stays 6. Each ball is destroyed so it does not meet the
    /// next shot.
    /// </summary>
    [Fact]
    public void RigdiBall_PaddleAnglesAndWallNudges()
    {
        using var run = new GameRun();
        // Outside a battle WallButtom acts as the floor, so these shots at the floor need no
        // battle.
        run.ToMainMenu();                                // WallButtom is the floor outside battle
        object gun = Gun(run), paddle = run.Get(gun, "MovingColliderTrans");
        run.Call(run.Get(paddle, "gameObject"), "SetActive", true);   // at (2.5, 1.9)
        (float x, float y) Bounce(float x, float y, float dx, float dy)
        {
            // NewBall places the ball, SetDirectionVec2 aims it and Moving starts it. Bounce then
            // waits up to 30 frames for the velocity to change.
            object ball = run.Call(gun, "NewBall", Activator.CreateInstance(run.Type("UnityEngine.Vector3"), x, y, 0f));
            run.Call(ball, "SetDirectionVec2", V2(run, dx, dy));
            run.Call(ball, "Moving");
            object rb = run.Get(ball, "_rigidbody");
            object v0 = run.Get(rb, "velocity");
            Assert.True(FramesUntil(run, () => !run.Get(rb, "velocity").Equals(v0), 30));
            object v = run.Get(rb, "velocity");
            run.Call("UnityEngine.Object", "Destroy", run.Get(ball, "gameObject"));
            return (F(run, v, "x"), F(run, v, "y"));
        }
        void Speed((float x, float y) v) => Assert.Equal(6, Math.Sqrt(v.x * v.x + v.y * v.y), 2);

        // At x 2.2 the ball lands 0.3 left of the paddle's centre at 2.5 and leaves to the left.
        // At x 2.4, only 0.1 off, it leaves steeper, with a smaller x.
        var upLeft = Bounce(2.2f, 2.1f, 0, -1);          // above y 1.99, left of centre: up and left
        Assert.True(upLeft.x < 0 && upLeft.y > 0);
        Speed(upLeft);
        var upRight = Bounce(2.8f, 2.1f, 0, -1);
        Assert.True(upRight.x > 0 && upRight.y > 0);
        Speed(upRight);
        var near = Bounce(2.4f, 2.1f, 0, -1);            // nearer the centre: steeper
        Assert.True(near.x < 0 && -near.x < -upLeft.x);
        var downLeft = Bounce(2.2f, 1.7f, 0, 1);         // from below (contact under 1.99): down, away from the side struck
        Assert.True(downLeft.x > 0 && downLeft.y < 0);
        Speed(downLeft);
        var downRight = Bounce(2.8f, 1.7f, 0, 1);
        Assert.True(downRight.x < 0 && downRight.y < 0);

        // near-vertical off the side walls: pushed 0.3 (of the speed 6) away from the wall
        var left = Bounce(-0.11f, 4f, -0.05f, 1);
        Assert.Equal((0.05 + 0.3) * 6, left.x, 1);
        var right = Bounce(5.11f, 4f, 0.05f, 1);
        Assert.Equal(-(0.05 + 0.3) * 6, right.x, 1);
        // near-flat off the floor: 0.3 down; a steep bounce keeps the engine's velocity
        var flat = Bounce(1f, 1.69f, 1, -0.05f);
        Assert.Equal((0.05 - 0.3) * 6, flat.y, 1);
        Assert.Equal(6, flat.x, 1);
        var steep = Bounce(-0.11f, 4f, -1, 1);
        Assert.Equal(6 / Math.Sqrt(2), steep.x, 1);
        Assert.Equal(6 / Math.Sqrt(2), steep.y, 1);
    }

    /// <summary>
    /// Replaces level 1's data with one tile of each kind, following the format in the existing
    /// comment. The 12 scored entries become BaseColliders in entry order, and the list indexes
    /// below follow that order. The fixed block leaves 11 to count.
    /// </summary>
    [Fact]
    public void Tiles_BreakFixedSwitchBoomBarDoubleBallAndVictory()
    {
        // level 1 replaced by one tile of each kind (local x, y, kind, score); around the boom at (2,9):
        // fix, switch, a block and a second boom at (3,8) with a block of its own; (0,8) two cells away
        using var run = Battle(r =>
        {
            object builder = r.Get(r.Map, "levelBuilder");
            ((IList)r.Get(builder, "LevelDBPlist"))[0] = "Rules%{}%0,10,0,3;1,10,1;2,10,2,2;2,9,3,1;3,10,0,2;3,8,3,1;4,7,0,2;0,8,0,2;" +
                "8,10,0,2;8,9,0,2;7,9,0,2;5,4,0,2;8,4,4;8,1,5";
        });
        object gun = Gun(run);
        IList blocks = (IList)run.Get(run.Map, "BaseColliders");
        Assert.Equal(12, blocks.Count);
        object a = blocks[0], fix = blocks[1], sw = blocks[2], boom = blocks[3], far = blocks[7], c1 = blocks[8], c2 = blocks[9], c3 = blocks[10], row = blocks[11];
        int Left() => (int)run.Get("mGameData", "currentSquareCount");
        int Score(object b) => (int)run.Get(b, "Score");
        bool Hidden(object b) => !(bool)run.Get(run.Get(b, "mSprite"), "enabled") && !(bool)run.Get(run.Get(b, "mboxCollier"), "enabled");
        Assert.Equal(11, Left());                        // the fixed block does not count
        // Fires a new ball from the gun at a world point and direction. Park stops it and moves it
        // off the field at (-50, -50) so that it hits nothing more.
        object Shoot(float x, float y, float dx, float dy) =>
            run.Call(gun, "CreateABall2PosByDir", V3(run, x, y), V3(run, dx, dy));
        void Park(object ball)
        {
            run.Call(ball, "StopMoving");
            run.Call(run.Get(ball, "transform"), "set_position", V3(run, -50, -50));
        }

        // a ball knocks the score down; at 0 the block hides and the count falls, once
        object ball = Shoot(0.25f, 8.6f, 0, 1);
        Assert.True(FramesUntil(run, () => Score(a) == 2));
        Park(ball);
        run.Call(a, "OnRaycast", 1);
        Assert.False(Hidden(a));
        run.Call(a, "OnRaycast", 1);
        Assert.True(Hidden(a) && (bool)run.Get(a, "isDestory"));
        Assert.Equal(10, Left());
        run.Call(a, "OnRaycast", 1);
        Assert.Equal(10, Left());

        // the fixed block stays
        ball = Shoot(0.75f, 8.6f, 0, 1);
        Assert.True(FramesUntil(run, () => F(run, run.Get(run.Get(ball, "_rigidbody"), "velocity"), "y") < 0));
        Park(ball);
        Assert.False(Hidden(fix));
        Assert.Equal(10, Left());

        // a closed switch ignores hits; open it takes them
        run.Call(sw, "SetClose");
        run.Call(sw, "OnRaycast", 1);
        Assert.Equal(2, Score(sw));
        run.Call(sw, "SetClose");
        run.Call(sw, "OnRaycast", 1);
        Assert.Equal(1, Score(sw));

        // the boom breaks all around it, the closed switch and the fixed block too, and sets off the second boom
        run.Call(sw, "SetClose");
        run.Call(boom, "OnRaycast", 1);
        for (int i = 1; i < 7; i++) Assert.True(Hidden(blocks[i]));
        Assert.Equal(2, Score(far));
        Assert.Equal(5, Left());

        // the bar hits every block in its column; turned (Direction) every block in its row
        ball = Shoot(3.5f, 5.94f, 1, 0);
        Assert.True(FramesUntil(run, () => Score(c1) == 1));
        Park(ball);
        Assert.Equal(new[] { 1, 1, 2, 2 }, new[] { Score(c1), Score(c2), Score(c3), Score(row) });
        run.Set(run.Find("BarCollider"), "Direction", true);
        ball = Shoot(3.5f, 5.94f, 1, 0);
        Assert.True(FramesUntil(run, () => Score(row) == 1));
        Park(ball);
        Assert.Equal(new[] { 1, 1, 2, 1 }, new[] { Score(c1), Score(c2), Score(c3), Score(row) });

        // the double-ball tile buffs a passing ball once
        ball = Shoot(3.5f, 4.44f, 1, 0);
        Assert.True(FramesUntil(run, () => (bool)run.Get(ball, "IsHasDoubleBuff")));
        object sprite = run.Get(ball, "sprite");
        Assert.Equal(216 / 255f, F(run, run.Get(sprite, "color"), "g"), 3);
        Assert.Equal(2, (int)run.Get(ball, "Attack"));
        Park(ball);
        run.Set(sprite, "color", Activator.CreateInstance(run.Type("UnityEngine.Color"), 1f, 1f, 1f, 1f));
        run.Call(run.Get(ball, "transform"), "set_position", V3(run, 3.5f, 4.44f));
        run.Call(ball, "SetDirectionVec2", V2(run, 1, 0));
        run.Call(ball, "Moving");
        Assert.True(FramesUntil(run, () => F(run, run.Call(run.Get(ball, "transform"), "get_position"), "x") > 4.7f));
        Park(ball);
        Assert.Equal(1f, F(run, run.Get(sprite, "color"), "g"));
        // a new round's ball (BBGun.InitBallList) loses the buff
        run.Call(ball, "RemoveDoubleBuff");
        Assert.False((bool)run.Get(ball, "IsHasDoubleBuff"));
        Assert.Equal(1, (int)run.Get(ball, "Attack"));
        Assert.Equal(1f, F(run, run.Get(run.Get(sprite, "transform"), "localScale"), "x"));

        // the last block broken: victory
        foreach (object b in new[] { far, c1, c2, c3, row }) run.Call(b, "OnRaycast", 9);
        Assert.Equal(0, Left());
        Assert.False((bool)run.Get("mGameData", "OnBattle"));
        run.Do("wait 0.6");
        Assert.True(Shown(run, "UISettelment"));
        Assert.Contains("[audio] Victory", run.Output);
    }

    /// <summary>
    /// Checks ad availability per type, the finish callback on reward and close, the five-video
    /// limit, the interstitial cooldown, and the level gate for design events.
    /// </summary>
    [Fact]
    public void SDKSupervisor_AdMessagesCooldownFiveVideosAndDesignEventGate()
    {
        using var run = new GameRun();
        run.ToMainMenu();
        object sdk = run.Get("SDKSupervisorDemo", "_ins");
        void Msg(string json)
        {
            // Sends the message through the host's native entry point, then runs one frame so the
            // SDK handles it before the check.
            run.Call("com.unity3d.player.UnityPlayer", "UnitySendMessage", "SDKManager", "ReceiveMessage",
                "{\"function\":\"receivedAdMsg\"," + json + "}");
            Frames(run, 1);
        }
        bool Has(string kind) => (bool)run.Get(sdk, "Has" + kind);
        Assert.True(Has("Banner") && Has("ScreenADS") && Has("VideoADS"));

        // availability per type
        Msg("\"msgType\":0,\"adType\":2,\"hasAd\":0");
        Assert.False(Has("VideoADS"));
        Assert.True(Has("Banner") && Has("ScreenADS"));
        Msg("\"msgType\":0,\"adType\":0,\"hasAd\":0");
        Msg("\"msgType\":0,\"adType\":1,\"hasAd\":0");
        Assert.False(Has("Banner") || Has("ScreenADS"));
        Msg("\"msgType\":0,\"adType\":2,\"hasAd\":1");
        Assert.True(Has("VideoADS"));

        // a reward calls the finish callback; closing calls it for an interstitial only
        int done = 0;
        run.Set(sdk, "_isfinish", Cb(run, () => done++));
        run.Set(sdk, "ADSPlaying", true);
        // A reward message calls the callback and clears ADSPlaying only when reward is 1. A close
        // with status 0 clears ADSPlaying, but it calls the callback for the interstitial alone
        // (done 1 to 2).
        Msg("\"msgType\":1,\"adType\":2,\"reward\":0");
        Assert.Equal(0, done);
        Assert.True((bool)run.Get(sdk, "ADSPlaying"));
        Msg("\"msgType\":1,\"adType\":2,\"reward\":1");
        Assert.Equal(1, done);
        Assert.False((bool)run.Get(sdk, "ADSPlaying"));
        run.Set(sdk, "ADSPlaying", true);
        Msg("\"msgType\":2,\"adType\":2,\"adPlayStatus\":1");
        Assert.True((bool)run.Get(sdk, "ADSPlaying"));
        Msg("\"msgType\":2,\"adType\":2,\"adPlayStatus\":0");
        Assert.Equal(1, done);
        Assert.False((bool)run.Get(sdk, "ADSPlaying"));
        Msg("\"msgType\":2,\"adType\":1,\"adPlayStatus\":0");
        Assert.Equal(2, done);

        // five videos watched today: no banner, no interstitial; videos still play
        string Shows(Action act)
        {
            // Returns only the log written during act and the two frames after it.
            int from = run.Output.Length;
            act();
            Frames(run, 2);
            return run.Output.Substring(from);
        }
        const string Cc = "[AdSDK] cc {\"adType\":";
        // At 5 watches a banner or interstitial is refused without clearing its availability or
        // setting ADSPlaying, and a video still shows.
        run.Set("mGameData", "watchADSTimes", 5);
        Assert.Equal(0, Count(Shows(() => run.Call(sdk, "ShowADS", 0, 0)), Cc + "0"));
        Assert.False(Has("Banner"));
        Assert.Equal(0, Count(Shows(() => run.Call(sdk, "ShowADS", 1, 0)), Cc + "1"));
        Assert.True(Has("ScreenADS"));
        Assert.False((bool)run.Get(sdk, "ADSPlaying"));
        Assert.Equal(1, Count(Shows(() => run.Call(sdk, "ShowADS", 2, 0)), Cc + "2"));

        // an interstitial, then a second within the cooldown is not shown; a video still is
        run.Set("mGameData", "watchADSTimes", 0);
        Assert.Equal(1, Count(Shows(() => run.Call(sdk, "ShowADS", 1, 0)), Cc + "1"));
        // 5 s is still within the cooldown after the first interstitial.
        run.Do("wait 5");
        Assert.Equal(0, Count(Shows(() => run.Call(sdk, "ShowADS", 1, 0)), Cc + "1"));
        Assert.True(Has("ScreenADS"));
        Assert.False((bool)run.Get(sdk, "ADSPlaying"));
        Assert.Equal(1, Count(Shows(() => run.Call(sdk, "ShowADS", 2, 0)), Cc + "2"));

        // design events: below MaxLevel 15 only those sent with level -1
        MethodInfo ga = run.Type("CommonWorkFlow.SDKManager.SDKSupervisor").GetMethod("GADesignEvent", new[] { typeof(int), typeof(string[]) });
        const string Ev = "[GameAnalytics] NewDesignEvent ";
        run.Set("mGameData", "MaxLevel", 14);
        Assert.DoesNotContain(Ev + "Rule", Shows(() => ga.Invoke(null, new object[] { 14, new[] { "Rule", "A" } })));
        Assert.Contains(Ev + "Rule:B", Shows(() => ga.Invoke(null, new object[] { -1, new[] { "Rule", "B" } })));
        run.Set("mGameData", "MaxLevel", 15);
        Assert.Contains(Ev + "Rule:C:D", Shows(() => ga.Invoke(null, new object[] { 3, new[] { "Rule", "C", "D" } })));
    }

    /// <summary>
    /// Checks the time request's callbacks with the network off, and with the network reported up
    /// while the request fails.
    /// </summary>
    [Fact]
    public void WebRequestMonitor_OfflineAndTransportErrors()
    {
        // Offline, the loading scene is enough. The monitor is added to a new GameObject by hand.
        using var run = new GameRun(offline: true);      // the loading scene is enough
        object go = Activator.CreateInstance(run.Type("UnityEngine.GameObject"), "Net");
        object net = run.Call(go, "AddComponent", run.Type("CommonWorkFlow.WebRequestMonitor"));
        var seen = new List<string>();
        // The game's generic Callback`1 is closed over string, so the result callback can be built
        // from a test lambda.
        Type str = run.Type("CommonWorkFlow.Callback`1").MakeGenericType(typeof(string));
        Delegate result = Delegate.CreateDelegate(str, (Action<string>)(s => seen.Add("result " + s)), typeof(Action<string>).GetMethod("Invoke"));
        void Ask() => run.Call(net, "GetGMTUniversalTime", Cb(run, () => seen.Add("start")), result, Cb(run, () => seen.Add("error")));

        // Offline, start and error both come within 10 frames, and no result.
        Ask();                                           // no network: start, then error at once
        Frames(run, 10);
        Assert.Equal(new[] { "start", "error" }, seen);

        // the device says it is online but the request fails: error after the request, no result
        seen.Clear();
        run.Set("UnityEngine.Application", "internetReachability",
            Enum.Parse(run.Type("UnityEngine.NetworkReachability"), "ReachableViaLocalAreaNetwork"));
        Ask();
        // Right after the call only start is seen, so the error comes from the request itself.
        Assert.Equal(new[] { "start" }, seen);
        var sw = Stopwatch.StartNew();
        while (seen.Count < 2 && sw.ElapsedMilliseconds < 8000) Frames(run, 1);
        // The extra frames after the error make sure no late result follows it.
        Frames(run, 10);
        Assert.Equal(new[] { "start", "error" }, seen);
    }
}
