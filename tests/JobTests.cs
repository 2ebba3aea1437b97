// One test a job of GAME.md, each through the game as the host joins it.
using Xunit;

public class JobTests
{
    [Fact]
    public void Job01_StartReachesTheMainMenuOverTheStartScreen()
    {
        using var run = new GameRun();
        string shown = run.Do("wait 0.5", "show");
        Assert.Contains("loading", shown);
        shown = run.ToMainMenu().Do("show");
        Assert.Contains("open panels: UIMain", shown);
        Assert.Contains("SDKDemo init", run.Output);
        Assert.NotEmpty(run.Pref("PlayerData"));
        Assert.Contains("\"PropDB\"", run.Pref("PlayerData"));
    }
}
