// Settlement, shop, sound, control modes, rating, saving, SDK and the BT cheat,
// each through the game as the host joins it.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Drives the game as a player would through the menus around a battle: the settlement panels after
/// a loss or a win, the shop, the sound switch, the control modes, the rating panel, saving across
/// restarts, the ad and analytics SDK messages, and the BT directory check. Each test starts a new
/// GameRun from saved data written by Saved, taps buttons by name with Do, and checks the "show"
/// dump, the captured Output log, the saved prefs and fields read with Get. Lose and Win end a
/// battle on purpose. Taps act on whatever panel is current, so the order of the commands matters.
/// </summary>
public class MenuJobTests
{
    /// <summary>
    /// Builds the hook that runs before start: the max level reached, no gift time, 2 of each prop,
    /// the already-rated flag, and an optional extra step passed on as more.
    /// </summary>
    static Action<GameRun> Saved(int max, bool access = false, Action<GameRun> more = null) => GameRun.Saved(max, null, 2, access, more);

    /// <summary>
    /// Reads a named field of the PanelManager singleton, such as "uiMain" or "uISettelment".
    /// </summary>
    static object View(GameRun r, string name) => r.Get(r.Get("PanelManager", "instance"), name);
    /// <summary>
    /// Gives the paddle's world x. At the start of a battle it is 2.5, the centre of the screen.
    /// </summary>
    static float PaddleX(GameRun r) => (float)r.Get(r.Get(r.Get(r.Get(r.Map, "shootGun"), "MovingColliderTrans"), "position"), "x");
    /// <summary>
    /// Picks the "&gt; open panels:" line out of a show dump, so that a panel name found only in a
    /// button path does not count. First throws if the dump has no such line.
    /// </summary>
    static string Panels(string shown) => shown.Split('\n').First(l => l.StartsWith("> open panels:"));
    // runs the game until ok (at most 10 s of real time)
    static void Until(GameRun r, Func<bool> ok)
    {
        // Polls in 0.2 s game waits, measured against wall-clock time. On timeout it returns
        // without failing, so the caller's next assertion is what reports it.
        for (var t = DateTime.Now; !ok() && DateTime.Now - t < TimeSpan.FromSeconds(10);) r.Do("wait 0.2");
    }
    /// <summary>
    /// Regex.Escape makes brackets, braces and quotes in parts such as "[audio]" match literally.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    // two rounds lost: launch at the left edge (no blocks above) while the paddle waits at the right, then the other way round
    static string Lose(GameRun r) => r.Do("touch 99 332", "release", "touch 620 332", "wait 4", "release", "touch 99 332", "wait 4", "release", "show");

    // every block of the level broken (the balls' own OnRaycast), then the success panel's delay
    static string Win(GameRun r)
    {
        // The square count is checked before each hit, so no block is hit once the count reaches 0
        // and the victory has fired. A damage of 99 is taken to exceed any block's score in these
        // levels.
        foreach (object c in ((IEnumerable)r.Get(r.Map, "BaseColliders")).Cast<object>().ToList())
            if ((int)r.Get("mGameData", "currentSquareCount") > 0) r.Call(c, "OnRaycast", 99);
        return r.Do("wait 1", "show");
    }

    /// <summary>
    /// Loses level 1 twice and retries it. Then it takes the free props and wins level 1, goes on
    /// to level 2, wins that and goes home.
    /// </summary>
    [Fact]
    public void SettlementAgainFreePropsNextAndHome()
    {
        using var run = new GameRun(beforeStart: Saved(0));
        run.ToMainMenu().Do("tap StartButton", "wait 1");
        // With no lives left the fail panel shows, and the failure is reported for Level-1.
        string shown = Lose(run);
        Assert.Contains("button Parent/FailPanel/AgainButton", shown);
        Assert.Contains("[Umeng] FailLevel Level-1", run.Output);
        shown = run.Do("tap AgainButton", "wait 1", "show");
        Assert.Contains("level 1 (max reached 1), in battle, lives 1", shown);
        Assert.DoesNotContain("UISettelment", Panels(shown));
        Lose(run);
        // while another ad plays the free props wait, and the button answers again
        run.TapWhileAnAdPlays("FreePropButton", "wait 1");
        // The free-prop video is a rewarded video (adType 2). It adds one of each prop, taking 2
        // to 3, and sets lives to 5.
        shown = run.Do("tap FreePropButton", "wait 1", "show");
        Assert.Contains("[AdSDK] cc {\"adType\":2,\"adPlace\":0}", shown);
        Assert.Contains("in battle, lives 5, props: Scattering 3, Clone 3", shown);
        Assert.Contains("text All/TopBox/LifeInfo/Text: X5", shown);
        // Closes the award tip so that the battle can go on and be won.
        run.Do("tap OKButton");
        shown = Win(run);
        Assert.Contains("button Parent/SuccessPanel/NextButton", shown);
        // Clearing level 1 stores MaxLevel 1, and the show line then reads max reached 2.
        Assert.Contains("\"MaxLevel\":1", run.Pref("PlayerData"));
        shown = run.Do("tap NextButton", "wait 1", "show");
        Assert.Contains("level 2 (max reached 2), in battle", shown);
        Win(run);
        shown = run.Do("tap BackHome", "wait 1", "show");
        Assert.Contains("open panels: UIMain (current UIMain)", shown);
        Assert.Contains("not in battle", shown);
    }

    /// <summary>
    /// In the shop the video gives 3 of each prop, taking 2 to 5. The no-ads counter panel replaces
    /// the video button.
    /// </summary>
    [Fact]
    public void ShopVideoAdRemovalCountAndStatement()
    {
        using var run = new GameRun(beforeStart: Saved(0));
        string shown = run.ToMainMenu().Do("tap Shop", "wait 0.5", "tap VideoPropsButton", "wait 0.5", "show");
        Assert.Contains("[AdSDK] cc {\"adType\":2,\"adPlace\":0}", shown);
        Assert.Contains("props: Scattering 5, Clone 5", shown);
        Assert.Contains("panel UIAwardTip", shown);
        shown = run.Do("tap OKButton", "wait 0.5", "tap NoAdsButton", "wait 0.5", "show");
        // Counts toward 5 watched videos. RuleTests shows that at 5 neither a banner nor an
        // interstitial is shown.
        Assert.Contains("text BG/OutADSButton/Text: 0/5", shown);
        Assert.DoesNotContain("button BG/VideoPropsButton", shown);
        // Each tap on the counter button adds one watch, so two taps give 2/5 and watchADSTimes 2.
        shown = run.Do("tap OutADSButton", "wait 0.5", "tap OutADSButton", "wait 0.5", "show");
        Assert.Contains("text BG/OutADSButton/Text: 2/5", shown);
        Assert.Equal(2, (int)run.Get("mGameData", "watchADSTimes"));
        // Closing the counter leaves the statement button. Opening the statement shows its title
        // and a close button, and closing it returns to the shop's video button.
        shown = run.Do("tap CloseTextButton", "wait 0.5", "show");
        Assert.Contains("button BG/StatementButton", shown);
        Assert.DoesNotContain("OutADSButton", shown);
        shown = run.Do("tap StatementButton", "wait 0.5", "show");
        Assert.Contains("text BG/textTitle: 恰饭声明", shown);
        Assert.Contains("button BG/mainBody/CloseTextButton", shown);
        shown = run.Do("tap CloseTextButton", "wait 0.5", "show");
        Assert.Contains("button BG/VideoPropsButton", shown);
        Assert.DoesNotContain("textTitle", shown);
    }

    /// <summary>
    /// Sound can be heard at the main menu. The first Music tap turns it off after its own click,
    /// and the panels opened afterwards make no sound until Music is tapped again.
    /// </summary>
    [Fact]
    public void SoundOffSilencesClicksAndPanelSoundsUntilOn()
    {
        using var run = new GameRun(beforeStart: Saved(0));
        Assert.Contains("[audio] shcklnch", run.ToMainMenu().Output);
        string heard = run.Do("tap Music", "tap Star", "wait 0.5", "tap CloseOperationButton", "tap LevelSelectButton", "wait 0.5");
        Assert.Equal(1, Count(heard, "[audio]"));   // the Music click itself, before sound goes off
        // With sound on again, opening the operation panel through Star plays a Pause and a Click.
        heard = run.Do("tap Music", "tap Star", "wait 0.5");
        Assert.Contains("[audio] Pause", heard);
        Assert.Contains("[audio] Click", heard);
        heard = run.Do("tap CloseOperationButton", "tap Music", "tap BackHome", "wait 0.5");
        Assert.Contains("[audio] shcklnch", heard);
        Assert.Equal(2, Count(heard, "[audio]"));   // the closing panel and the Music click, nothing after
    }

    /// <summary>
    /// Star opens the operation panel, where PaddleAreaButton selects mode 1 and AnywhereButton
    /// selects mode 0.
    /// </summary>
    [Fact]
    public void ControlModesDragAnywhereOrOnlyOnThePaddleArea()
    {
        using var run = new GameRun(beforeStart: Saved(0));
        run.ToMainMenu().Do("tap Star", "wait 0.5", "tap PaddleAreaButton", "tap CloseOperationButton", "tap StartButton", "wait 1");
        Assert.Equal(1, (int)run.Get("mGameData", "currentOperation"));
        // Screen x 600 lies at (600 - 360) / 360 * 3.0375 + 2.5 = 4.525 in world units. In mode 1
        // a drag that starts high at y 818 leaves the paddle at 2.5.
        run.Do("touch 360 818", "drag 600 818", "wait 0.2");
        Assert.Equal(2.5f, PaddleX(run), 2);
        // The same drag starting at y 332, inside the paddle area, carries the paddle past 4.3.
        run.Do("drag 360 818", "release", "touch 360 332", "drag 600 332", "wait 0.2");
        Assert.True(PaddleX(run) > 4.3f, "a drag from the paddle area moves the paddle");
        run.Do("release", "tap PauseButton", "tap BackHomeButton", "wait 1", "tap Star", "wait 0.5", "tap AnywhereButton", "tap CloseOperationButton", "tap StartButton", "wait 1");
        Assert.Equal(0, (int)run.Get("mGameData", "currentOperation"));
        // Screen x 120 lies at 2.5 - 2.025 = 0.475, below the 0.7 asserted, and in mode 0 the high
        // drag is obeyed.
        run.Do("touch 360 818", "drag 120 818", "wait 0.2");
        Assert.True(PaddleX(run) < 0.7f, "mode 0: a drag anywhere moves the paddle");
    }

    /// <summary>
    /// Saved(4) makes Start play level 5, and clearing it opens the rating panel. Five stars open
    /// the store page and add 20 Clone props (2 to 22). Three stars open the suggestion panel, and
    /// sending adds 10 (2 to 12). Either way the rated flag is saved.
    /// </summary>
    [Fact]
    public void RatingPanelOnceFiveStarsOrSuggestion()
    {
        using (var run = new GameRun(beforeStart: Saved(4)))
        {
            run.ToMainMenu().Do("tap StartButton", "wait 1");
            Assert.Contains("panel UIEvaluatePanel", Win(run));
            string shown = run.Do("tap RateStar5", "tap RateContinueButton", "wait 0.5", "show");
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.stand.in.brickbreaker", run.Output);
            Assert.Equal(22, run.Prop(1));
            Assert.DoesNotContain("UIEvaluatePanel", Panels(shown));
            Assert.Contains("\"aldreadyAccess\":true", run.Pref("PlayerData"));
        }
        using (var run = new GameRun(beforeStart: Saved(14)))
        {
            run.ToMainMenu().Do("tap StartButton", "wait 1");
            Assert.Contains("panel UIEvaluatePanel", Win(run));
            // The wait lets the suggestion panel appear before Continue is tapped.
            string shown = run.Do("tap RateStar3", "wait 1.2", "tap RateContinueButton", "wait 0.5", "show");
            Assert.Contains("button Suggest/SendButton", shown);
            shown = run.Do("tap SendButton", "wait 0.5", "show");
            Assert.Equal(12, run.Prop(1));
            Assert.DoesNotContain("OpenURL", run.Output);
            Assert.Contains("\"aldreadyAccess\":true", run.Pref("PlayerData"));
            // once: a later clear of level 5 opens no rating panel
            run.Do("tap OKButton");
            // currentLevel is zero-based, so 4 is level 5. Calling ShowSuccessPanel directly
            // repeats the clear without playing it, and the saved rated flag keeps the rating
            // panel shut.
            run.Set("mGameData", "currentLevel", 4);
            run.Call(View(run, "uISettelment"), "ShowSuccessPanel");
            Assert.DoesNotContain("UIEvaluatePanel", Panels(run.Do("wait 0.5", "show")));
        }
    }

    /// <summary>
    /// The first run takes the gift (2 to 4 of each prop), counts one no-ads watch and clears level
    /// 1. gameTime stays empty during the run, and both gameTime and watchTimes are in the prefs
    /// file once the run is disposed. The second run loads that same file.
    /// </summary>
    [Fact]
    public void SavedDataKeptAcrossRestartsAndQuitSavesTheDay()
    {
        string prefs;
        using (var first = new GameRun())
        {
            // The gift button appears only once the time answer has come, so the test waits for it
            // first.
            Until(first.ToMainMenu(), () => first.Do("show").Contains("Gift/GetItButton"));
            first.Do("tap GetItButton", "wait 0.5", "tap OKButton", "tap Shop", "wait 0.5", "tap NoAdsButton", "wait 0.5", "tap OutADSButton", "wait 0.5",
                "tap BackHome", "wait 1", "tap StartButton", "wait 1");
            Assert.Contains("button Parent/SuccessPanel/NextButton", Win(first));
            Assert.Equal("", first.Pref("gameTime"));
            prefs = first.PrefsFile;
        }
        string file = File.ReadAllText(prefs);
        Assert.Contains("\"gameTime\"", file);
        Assert.Contains("\"watchTimes\"", file);
        using var run = new GameRun(prefs: prefs);
        // A nonzero year shows the day's time answer has arrived. Only then is the absence of the
        // gift a real result.
        Until(run.ToMainMenu(), () => (int)run.Get(View(run, "uiMain"), "year") != 0);   // the day's time answer came
        string shown = run.Do("wait 1.5", "show");
        Assert.DoesNotContain("GetItButton", shown);
        // MaxLevel 1 is shown as max reached 2, and in the level select levels 1 and 2 are
        // unlocked while 3 is not.
        Assert.Contains("(max reached 2)", shown);
        Assert.Contains("props: Scattering 4, Clone 4", shown);
        Assert.Equal(1, (int)run.Get("mGameData", "watchADSTimes"));
        shown = run.Do("tap LevelSelectButton", "wait 1", "show");
        Assert.Contains("LevelItem2/UnLock/Text: 2", shown);
        Assert.DoesNotContain("LevelItem3/UnLock", shown);
    }

    /// <summary>
    /// A saved birthDay three days back sends a return-day design event. A no-video message makes
    /// the video button do nothing. Level 12 shows a banner and no interstitial, and leaving or
    /// returning sends pause and resume calls. The second run (MaxLevel 15, already rated) shows
    /// one interstitial on Continue and sends the design event.
    /// </summary>
    [Fact]
    public void AdsAnalyticsAndAppLifecycleThroughTheSdk()
    {
        string threeDaysAgo = DateTime.Now.AddDays(-3).ToString("yyyyMMdd");
        using (var run = new GameRun(beforeStart: Saved(11, more: r => r.Call("UnityEngine.PlayerPrefs", "SetString", "birthDay", threeDaysAgo))))
        {
            run.ToMainMenu();
            Assert.Contains("[GameAnalytics] NewDesignEvent Level_Return_3day:", run.Output);
            // the SDK reports no video: the main menu's video button plays none and gives nothing
            run.Call("com.unity3d.player.UnityPlayer", "UnitySendMessage", "SDKManager", "ReceiveMessage", "{\"function\":\"receivedAdMsg\",\"msgType\":0,\"adType\":2,\"hasAd\":0}");
            Assert.DoesNotContain("[AdSDK] cc", run.Do("wait 0.1", "tap VideoButton", "wait 0.5"));
            // Clone stays at the saved 2 because no video played.
            Assert.Equal(2, run.Prop(0));
            string said = run.Do("tap StartButton", "wait 1", "tap PauseButton", "tap ContinueButton", "wait 0.5");
            Assert.DoesNotContain("\"adType\":1", said);                // no interstitial up to level 12
            Assert.Contains("[AdSDK] banner shown", said);
            Assert.DoesNotContain("GamingAfter15", said);              // design events gated under level 15
            said = run.Do("leave", "return");
            Assert.Contains("[Umeng] onPause", said);
            Assert.Contains("[AdSDK] ii", said);
            Assert.Contains("[Umeng] onResume", said);
            Assert.Contains("[AdSDK] jj", said);
        }
        // late is declared outside the using, so its Output can still be read after disposal, when
        // the kill-process call has been logged.
        var late = new GameRun(beforeStart: Saved(15, access: true));
        using (late)
        {
            string said = late.ToMainMenu().Do("tap StartButton", "wait 1", "tap PauseButton", "tap ContinueButton", "wait 0.5");
            Assert.Equal(1, Count(said, "[AdSDK] cc {\"adType\":1,\"adPlace\":0}"));   // the second waits for the cooldown
            Assert.Contains("[GameAnalytics] NewDesignEvent GamingAfter15_Pause:Click_Continue", said);
        }
        Assert.Contains("[Umeng] onKillProcess", late.Output);
    }

    /// <summary>
    /// A unique temporary folder holding fy_bt is set as external storage before start, so the SDK
    /// finds the BT directory. Once at least one config request has failed, tapping LifeInfo
    /// changes no prop count.
    /// </summary>
    [Fact]
    public void BtCheatStaysRefusedWhenTheConfigServerFails()
    {
        // A new Guid per run keeps parallel or repeated runs from sharing the folder.
        string storage = Path.Combine(Path.GetTempPath(), "sd-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(storage, "fy_bt"));
        using var run = new GameRun(beforeStart: Saved(0, more: r => r.Set("StandIns.Settings", "ExternalStorage", storage)));
        run.ToMainMenu().Do("tap StartButton", "wait 1");
        object sdk = run.Get("SDKSupervisorDemo", "_ins");
        Until(run, () => (int)run.Get(sdk, "reqBTFailTimes") > 0);
        Assert.True((bool)run.Get(sdk, "hasBTDir"));
        Assert.True((int)run.Get(sdk, "reqBTFailTimes") >= 1);
        string shown = run.Do("tap LifeInfo", "wait 0.2", "show");
        Assert.Contains("props: Scattering 2, Clone 2", shown);
        Assert.Contains("text All/BottonBox/PropInfo/Shoot/Text: X2", shown);
        Directory.Delete(storage, true);
    }
}
