/*
 * Checks that a plain start registers the core services, loads the config and shows only the
 * launch screen.
 */
using Xunit;

public class StartTest : AppTest
{
    [Fact]
    public void StartsEveryPartAndShowsTheMainScreen()
    {
        Start();
        Wait(1);

        string screen = Screen();
        Assert.Contains("Panel/Full/MainPanel2(Clone)/dialog/LaunchFragment(Clone)", screen);
        // Only the launch panel is on show.
        Assert.Single(app.PanelMgr.shows);
        Assert.True(app.ServiceMgr.map.ContainsKey(typeof(QuitChecker)));
        Assert.True(app.ServiceMgr.map.ContainsKey(typeof(ImiPhoneHandler)));
        // The config loads four player effects.
        Assert.Equal(4, app.CfgMgr.PlayerEffects.Count);
        Assert.True(Logged("Umeng StartWithAppKeyAndChannelId"));
        Assert.True(Logged("Bugly EnableExceptionHandler"));
        Assert.True(Logged("Umeng Event KW_Event_PageView {\"KW_Key_Name\":\"主界面\"}"));
    }
}
