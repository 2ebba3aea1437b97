// The player's tasks from the start (loading, daily gift, menu video, start button, level select,
// battle, prop buttons, pause), each through the game as the host joins it.
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class JobTests
{
    // saved data of a player who reached level maxLevel + 1 and took today's gift, with props 1/1; at the main menu
    static GameRun Saved(int maxLevel, string giftTime = null) => new GameRun(beforeStart: GameRun.Saved(maxLevel, giftTime, 1)).ToMainMenu();
    static string Today => GameRun.Today;

    static float F(GameRun run, object o, string member) => (float)run.Get(o, member);
    static object Pos(GameRun run, object component) => run.Get(run.Get(component, "transform"), "position");
    // screen x of a world x (camera at 2.5, ortho size 5.4 on 720x1280)
    static int ScreenX(float x) => (int)Math.Round((x - 2.5f) / 3.0375f * 360 + 360);
    // the gift, once the time server has answered
    static string GiftShown(GameRun run)
    {
        string shown = run.Do("show");
        for (int i = 0; i < 20 && !shown.Contains("button Gift/GetItButton"); i++) shown = run.Do("wait 0.5", "show");
        return shown;
    }
    // the level numbers the level select shows as playable
    static int[] Levels(string shown) => Regex.Matches(shown, @"UnLock/Text: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).OrderBy(n => n).ToArray();

    [Fact]
    public void StartReachesTheMainMenuOverTheStartScreen()
    {
        using var run = new GameRun(beforeStart: r => r.Call("UnityEngine.PlayerPrefs", "SetString", "PlayerData",
            "{\"MaxLevel\":0,\"GiftTime\":\"" + Today + "\",\"aldreadyAccess\":false,\"aldreadySign\":true,\"PropDB\":{\"0\":7,\"1\":9}}"));
        string shown = run.Do("wait 0.5", "show");
        Assert.Matches(@"loading [1-5]\d %", shown);
        Assert.DoesNotContain("SDKDemo init", run.Output);
        shown = run.Do("wait 1.3", "show");
        Assert.Contains("loading 100 %", shown);
        Assert.Contains("SDKDemo init", run.Output);

        shown = run.ToMainMenu().Do("show");
        Assert.Contains("open panels: UIMain (current UIMain)", shown);
        Assert.Contains("props: Scattering 7, Clone 9", shown);
        object panels = run.Get("PanelManager", "instance");
        Assert.False((bool)run.Get(run.Get(run.Get(panels, "uILevelSelect"), "gameObject"), "activeSelf"));
        // the start-screen level, knocked by three translucent balls that left their places
        object map = run.Find("MapRoot");
        var balls = ((IEnumerable)run.Get(map, "ball")).Cast<object>().ToArray();
        Assert.Equal(3, balls.Length);
        float[] startX = { 1.0f, 2.5f, 4.0f };
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(0.5f, F(run, run.Get(run.Get(balls[i], "sprite"), "color"), "a"));
            object p = Pos(run, balls[i]);
            Assert.True(Math.Abs(F(run, p, "x") - startX[i]) + Math.Abs(F(run, p, "y") - 5.5f) > 0.1f);
        }
        var blocks = ((IEnumerable)run.Get(map, "BaseColliders")).Cast<object>().ToArray();
        Assert.NotEmpty(blocks);
        Assert.True(blocks.Sum(b => (int)run.Get(b, "DesScore")) > 0);
    }

    [Fact]
    public void DailyGiftOnANewGmtDay()
    {
        // first start ever: the gift shows; GET IT gives 2 and 2
        using (var run = new GameRun().ToMainMenu())
        {
            Assert.Contains("button Gift/GetItButton", GiftShown(run));
            string shown = run.Do("tap GetItButton", "wait 0.3", "show");
            Assert.Contains("open panels: UIMain, UIAwardTip", shown);
            Assert.Contains("text Item0/Text: 2", shown);
            Assert.Contains("text Item1/Text: 2", shown);
            Assert.Contains("props: Scattering 4, Clone 4", shown);
            Assert.Contains("\"GiftTime\":\"" + Today + "\"", run.Pref("PlayerData"));
        }
        // gift last taken on another day: the double button plays a video and gives 4 and 4
        using (var run = Saved(0, "2000101"))
        {
            Assert.Contains("button Gift/DoubleButton", GiftShown(run));
            // while another ad plays the gift stays
            Assert.Contains("button Gift/DoubleButton", run.TapWhileAnAdPlays("DoubleButton", "wait 0.3"));
            string shown = run.Do("tap DoubleButton", "wait 0.3", "show");
            Assert.Contains("[AdSDK] cc {\"adType\":2", shown);
            Assert.Contains("text Item0/Text: 4", shown);
            Assert.Contains("text Item1/Text: 4", shown);
            Assert.Contains("props: Scattering 5, Clone 5", shown);
            Assert.Contains("\"PropDB\":{\"0\":5,\"1\":5}", run.Pref("PlayerData"));
        }
    }

    [Fact]
    public void MainMenuVideoGivesOneOfEachProp()
    {
        using var run = Saved(0);
        string shown = run.Do("show");
        Assert.DoesNotContain("Gift/", shown);
        // while another ad plays nothing happens, and the button answers again
        run.TapWhileAnAdPlays("VideoButton", "wait 0.3");
        shown = run.Do("tap VideoButton", "wait 0.3", "show");
        Assert.Contains("[AdSDK] cc {\"adType\":2", shown);
        Assert.Contains("open panels: UIMain, UIAwardTip", shown);
        Assert.Contains("text Item0/Text: 1", shown);
        Assert.Contains("props: Scattering 2, Clone 2", shown);
        Assert.Contains("\"PropDB\":{\"0\":2,\"1\":2}", run.Pref("PlayerData"));
        Assert.Contains("open panels: UIMain (current UIMain)", run.Do("tap OKButton", "wait 0.3", "show"));
    }

    [Fact]
    public void StartButtonPlaysTheHighestUnlockedLevel()
    {
        using var run = Saved(3);
        string shown = run.Do("tap StartButton", "wait 0.5", "show");
        Assert.Contains("open panels: UIBattle (current UIBattle)", shown);
        Assert.Contains("level 4 (max reached 4), in battle", shown);
        Assert.DoesNotContain("blocks left 0", shown);
        object paddle = run.Get(run.Get(run.Get(run.Find("MapRoot"), "shootGun"), "MovingColliderTrans"), "gameObject");
        Assert.True((bool)run.Get(paddle, "activeSelf"));
    }

    [Fact]
    public void LevelSelectScrollsReusedRowsAndPlaysAnUnlockedLevel()
    {
        using var run = Saved(13);
        string shown = run.Do("tap LevelSelectButton", "wait 0.5", "show");
        Assert.Contains("HorizontalLayer(Clone)/LevelItem4/UnLock/Text: 4", shown);
        // four rows of four on screen; 1..14 unlocked, 15 and 16 locked
        Assert.Equal(Enumerable.Range(1, 14), Levels(shown));
        Assert.Contains("nothing to tap matches", run.Do("tap 15"));
        object list = run.Find("UILevelSelect");
        object top = ((IEnumerable)run.Get(list, "cells")).Cast<object>().First();

        // dragging the list up to its end: the top row leaves the view and is reused for levels 17..20
        shown = run.Do("touch 360 400", "drag 360 1000", "release", "show");
        Assert.Equal(Enumerable.Range(5, 10), Levels(shown));
        int rows = (int)run.Get(run.Get(run.Get(list, "scrollRect"), "content"), "childCount");
        Assert.Equal(4, (int)run.Get(top, "dataIndex"));
        Assert.Contains("nothing to tap matches", run.Do("tap 1"));
        // and back: levels 1..4 show again and no row was added
        shown = run.Do("touch 360 1000", "drag 360 400", "release", "show");
        Assert.Equal(Enumerable.Range(1, 14), Levels(shown));
        Assert.Equal(rows, (int)run.Get(run.Get(run.Get(list, "scrollRect"), "content"), "childCount"));

        shown = run.Do("tap 2", "wait 0.5", "show");
        Assert.Contains("open panels: UIBattle (current UIBattle)", shown);
        Assert.Contains("level 2 (max reached 14), in battle", shown);
    }

    [Fact]
    public void BattleIsWonByKeepingTheBallUp()
    {
        using var run = Saved(0);
        run.Do("tap StartButton", "wait 0.5");
        object map = run.Find("MapRoot");
        object paddle = run.Get(run.Get(map, "shootGun"), "MovingColliderTrans");
        object ball = run.Balls[0];
        // the paddle follows the finger and carries the ball; release launches it
        run.Do("touch 360 300", "drag " + ScreenX(1.5f) + " 300");
        Assert.Equal(1.5f, F(run, Pos(run, paddle), "x"), 1);
        Assert.Equal(1.5f, F(run, Pos(run, ball), "x"), 1);
        run.Do("release", "wait 0.2");
        Assert.True(F(run, Pos(run, ball), "y") > 2.5f);

        // each step: find where the next falling ball crosses the paddle line and put the paddle there,
        // off centre so that the ball leaves towards a block it can reach (directly or off a side wall)
        float cx = 1.5f;
        run.Do("touch " + ScreenX(cx) + " 300");
        for (int step = 0; step < 600 && (bool)run.Get("mGameData", "OnBattle"); step++)
        {
            float soonest = float.MaxValue;
            foreach (object b in run.Balls)
            {
                object p = Pos(run, b), v = run.Get(run.Get(b, "_rigidbody"), "velocity");
                float y = F(run, p, "y"), vy = F(run, v, "y");
                if (vy >= 0 || y < 2f || (y - 2.08f) / -vy > soonest) continue;
                soonest = (y - 2.08f) / -vy;
                cx = F(run, p, "x") + F(run, v, "x") * soonest;
                while (cx < -0.12f || cx > 5.12f) cx = cx < 0 ? -0.24f - cx : 10.24f - cx;
            }
            var live = ((IEnumerable)run.Get(map, "BaseColliders")).Cast<object>().Where(c => !(bool)run.Get(c, "isDestory")).Select(c => Pos(run, c)).ToList();
            var slopes = live.Where(q => !live.Any(o => F(run, o, "x") == F(run, q, "x") && F(run, o, "y") < F(run, q, "y")))
                .SelectMany(q => new[] { F(run, q, "x"), -0.24f - F(run, q, "x"), 10.24f - F(run, q, "x") }.Select(x => (x - cx) / (F(run, q, "y") - 2f)))
                .Where(k => Math.Abs(k) >= 0.1f && Math.Abs(k) <= 0.32f).OrderBy(Math.Abs).DefaultIfEmpty(0.3f);
            float slope = slopes.First();
            // the paddle sends the ball at slope d / (1 + d), d the distance of the contact from the paddle's centre
            float d = Math.Abs(slope) / (1 - Math.Abs(slope));
            float off = (float)Math.Sqrt(d * d - 0.01f);
            run.Do("drag " + ScreenX(cx - Math.Sign(slope) * off) + " 300");
        }
        string shown = run.Do("release", "wait 0.6", "show");
        Assert.Contains("button Parent/SuccessPanel/NextButton", shown);
        Assert.Contains("blocks left 0", shown);
        Assert.Contains("\"MaxLevel\":1", run.Pref("PlayerData"));
        Assert.False((bool)run.Get(((IList)run.Get("DataManager", "_LevelItems"))[1], "islock"));
    }

    [Fact]
    public void PropButtonsSpendPropsThenOpenTheShop()
    {
        using var run = Saved(0);
        run.Do("tap StartButton", "wait 0.5", "touch 360 300", "release", "wait 0.2");
        string shown = run.Do("tap Shoot", "show");
        Assert.Contains("Shoot/Text: X0", shown);
        Assert.Equal(4, run.Balls.Count);
        shown = run.Do("tap Clone", "wait 0.1", "show");
        Assert.Contains("Clone/Text: X0", shown);
        Assert.True(run.Balls.Count >= 8);
        Assert.Contains("\"PropDB\":{\"0\":0,\"1\":0}", run.Pref("PlayerData"));

        // none left: the shop opens dimmed over the stopped battle; its back button returns
        shown = run.Do("tap Clone", "show");
        Assert.Contains("open panels: UIBattle, UIShop (current UIShop)", shown);
        Assert.Contains("timeScale 0", shown);
        Assert.Equal(0.8f, F(run, run.Get(run.Get(run.Find("UIShop"), "BGImage"), "color"), "a"), 3);
        shown = run.Do("tap BackButton", "wait 0.3", "show");
        Assert.Contains("(current UIBattle)", shown);
        Assert.Contains("open panels: UIBattle (current UIBattle)", shown);
        Assert.Contains("in battle", shown);
        Assert.Contains("timeScale 1", shown);
    }

    [Fact]
    public void PauseStopsTimeAndOffersContinueHomeAndAgain()
    {
        using var run = Saved(0);
        run.Do("tap StartButton", "wait 0.5", "touch 360 300", "release", "wait 0.2");
        object ball = run.Balls[0];
        string shown = run.Do("tap PauseButton", "show");
        Assert.Contains("open panels: UIBattle, UISetting (current UISetting)", shown);
        Assert.Contains("timeScale 0", shown);
        string at = Pos(run, ball).ToString();
        run.Do("wait 0.5");
        Assert.Equal(at, Pos(run, ball).ToString());

        shown = run.Do("tap ContinueButton", "wait 0.3", "show");
        Assert.Contains("open panels: UIBattle (current UIBattle)", shown);
        Assert.Contains("in battle", shown);
        Assert.Contains("timeScale 1", shown);
        Assert.NotEqual(at, Pos(run, ball).ToString());

        // Again: the same level from its start, the ball back on the paddle
        shown = run.Do("wait 0.6", "show");
        Assert.DoesNotContain("blocks left 12", shown);
        shown = run.Do("tap PauseButton", "tap AgainButton", "wait 0.5", "show");
        Assert.Contains("open panels: UIBattle (current UIBattle)", shown);
        Assert.Contains("level 1 (max reached 1), in battle", shown);
        Assert.Contains("balls in play 1, blocks left 12", shown);
        Assert.Equal(2.04f, F(run, Pos(run, run.Balls[0]), "y"), 2);

        shown = run.Do("tap PauseButton", "tap BackHomeButton", "wait 0.5", "show");
        Assert.Contains("open panels: UIMain (current UIMain)", shown);
        Assert.Contains("not in battle", shown);
        Assert.Contains("timeScale 1", shown);
    }
}
