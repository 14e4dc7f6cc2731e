/*
 * Drives the main launch screen through the shared AppTest harness. Each test starts the app,
 * changes the fake search helper or the host (keys, gravity, pause), advances frames with Wait or
 * Step, then checks the screen dump, the log lines and app state. Screen() gives one line per
 * shown object path, which is why some checks end a path with "\n" to match the whole line. Static
 * helper fields such as ImiUDPGameSearcherHelper.boxes and permissionCode are set after Start, and
 * the app picks them up during the frames that follow.
 */
using System.Linq;
using com.vallanix.skeleton;
using UnityEngine;
using Xunit;

/// <summary>
/// The main screen: connect, permission alert, Back to quit, gravity, console, life cycle
/// and the phone's utilities.
/// </summary>
public class MainScreenTest : AppTest
{
    /// <summary>
    /// Path of the launch fragment as it appears in Screen() lines, which omit the App/UI/Canvas/
    /// prefix; taps need the full path, so they prepend it.
    /// </summary>
    const string Launch = "Panel/Full/MainPanel2(Clone)/dialog/LaunchFragment(Clone)";

    [Fact]
    public void FindsTheBoxAndConnects()
    {
        Start();
        // A box without accept set, unlike the next test's accept = false, so it takes the
        // connection. Adding it after Start is enough because the search keeps running during
        // Wait.
        ImiUDPGameSearcherHelper.boxes.Add(new ImiUDPGameSearcherHelper.TvBox { name = "TV", package = "com.tv", ip = "10.0.0.5", port = 9000 });
        Wait(2);

        string screen = Screen();
        // The trailing newline pins the whole line, so a deeper path that merely starts with
        // .../success would not satisfy it.
        Assert.Contains(Launch + "/success\n", screen);
        Assert.DoesNotContain(Launch + "/connecting", screen);
        Assert.Contains(Launch + "/btn_connect/Text text=\"启动\"", screen);
        Assert.True(app.Phone.connected);
        Assert.True(Logged("Phone ConnectProvider 10.0.0.5:9000"));
        Assert.True(Logged("Umeng Event KW_Event_ConnectTVKPResult {\"KW_Key_ConnectTVKPResult\":\"连接成功\"}"));

        // Once connected, the connect button replaces MainPanel2 with the vertical playing
        // fragment.
        Tap("App/UI/Canvas/" + Launch + "/btn_connect");
        Assert.Contains("Panel/Full/PlayingPanel1(Clone)/PlayingFragment_V(Clone)", Screen());
        Assert.DoesNotContain("MainPanel2", Screen());
    }

    [Fact]
    public void BoxThatRefusesFailsWithDiagnostics()
    {
        Start();
        ImiUDPGameSearcherHelper.boxes.Add(new ImiUDPGameSearcherHelper.TvBox { name = "TV", package = "com.tv", ip = "10.0.0.5", port = 9000, accept = false });
        Wait(2);

        string screen = Screen();
        Assert.Contains(Launch + "/failure\n", screen);
        Assert.Contains(Launch + "/btn_connect/Text text=\"连接\"", screen);
        Assert.False(app.Phone.connected);
        // The diagnostic is logged as a JSON-like array whose first entries are the reason and the
        // target; the local IP after "IP:" can vary, so only the prefix is checked.
        Assert.Contains(Logs, l => l.StartsWith("Error: [\"Search.OnNotconnect\",\"Target:10.0.0.5\",\"IP:"));
        Assert.True(Logged("Umeng Event KW_Event_ConnectTVKPResult {\"KW_Key_ConnectTVKPResult\":\"连接失败\"}"));
    }

    [Fact]
    public void NoBoxFailsAfterFiveSecondsWithDiagnostics()
    {
        Start();
        // With no box, the button still shows the connecting text at 4.5 s; after 5.2 s the search
        // has failed and logged the no-provider diagnostic.
        Wait(4.5f);
        Assert.Contains(Launch + "/btn_connect/Text text=\"连接中\"", Screen());

        Wait(0.7f);
        string screen = Screen();
        Assert.Contains(Launch + "/failure\n", screen);
        Assert.Contains(Launch + "/btn_connect/Text text=\"连接\"", screen);
        Assert.True(Logged("Umeng Event KW_Event_ConnectTVKPResult {\"KW_Key_ConnectTVKPResult\":\"连接失败\"}"));
        // The no-provider diagnostic also carries the count of local area IPs it tried.
        Assert.Contains(Logs, l => l.StartsWith("Error: [\"Search.Providers.Count<=0\",\"IP:") && l.Contains("\"LocalAreaIp.Count:"));
    }

    [Fact]
    public void MissingCameraPermissionAlertQuits()
    {
        Start();
        // The test treats code 1 as the missing camera permission, and sets it before the tap so
        // the connect handler sees it.
        ImiUDPGameSearcherHelper.permissionCode = 1;
        Tap("App/UI/Canvas/" + Launch + "/btn_connect");

        string screen = Screen();
        Assert.Contains("Panel/Popup/AlertPanel(Clone)/bg/txt_desc text=\"请打开相机权限，并重启！\"", screen);
        Assert.Contains(Launch + "/btn_connect/Text text=\"连接\"", screen);
        // Showing the alert alone does not quit; only its centre button does.
        Assert.False(Host.quitRequested);

        Tap("App/UI/Canvas/Panel/Popup/AlertPanel(Clone)/bg/btn_center");
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void BackTwiceWithinThreeSecondsQuitsAndFourSecondsApartShowsTheToastAgain()
    {
        Start();
        Back();
        Assert.Contains("Toast/Toast(Clone)/Text text=\"再按一次退出程序\"", Screen());
        // Four seconds is past the three-second window: the toast has gone and the next press
        // counts as a first press again.
        Wait(4);
        Assert.DoesNotContain("Toast(Clone)", Screen());

        Back();
        Assert.Contains("Toast/Toast(Clone)/Text text=\"再按一次退出程序\"", Screen());
        // 2.5 s is still inside the window, so the press after it quits.
        Wait(2.5f);
        Assert.False(Host.quitRequested);

        Back();
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void ToastsShowOneAtATimeInOrder()
    {
        Start();
        app.ToastMgr.Show("first");
        app.ToastMgr.Show("second");
        // One Step puts the first toast on screen; Assert.Single below shows the second is queued,
        // not stacked on top.
        Host.Step();
        string screen = Screen();
        Assert.Single(screen.Split('\n'), l => l.StartsWith("Toast/Toast(Clone)/Text"));
        Assert.Contains("text=\"first\"", screen);

        // A little over two seconds later the first toast has gone and the queued one takes its
        // place.
        Wait(2.1f);
        screen = Screen();
        Assert.Single(screen.Split('\n'), l => l.StartsWith("Toast/Toast(Clone)/Text"));
        Assert.Contains("text=\"second\"", screen);
    }

    [Fact]
    public void GravityGivesRotation()
    {
        Start();
        // Gravity along +x gives rotation 1; gravity along -y, below, gives rotation 0.
        Host.SetGravity(1, 0);
        Host.Step();
        Assert.Equal(1, app.Orientation.rotation);

        Host.SetGravity(0, -1);
        Host.Step();
        Assert.Equal(0, app.Orientation.rotation);
    }

    [Fact]
    public void ConsoleShowsTheLog()
    {
        // The console option draws log lines as GUI labels, which Screen() lists as "GUI label: "
        // entries.
        Start(new Scene.Options { console = true });
        Wait(1);

        string screen = Screen();
        Assert.Contains("GUI label: Umeng Event KW_Event_PageView {\"KW_Key_Name\":\"主界面\"}", screen);
        Assert.Contains("GUI label: Phone StartSearch", screen);
    }

    [Fact]
    public void PauseResumeAndQuitReachAnalytics()
    {
        Start();
        // Each host life cycle call adds its analytics line as the latest log entry, so it is
        // checked straight after the call.
        Host.Pause(true);
        Assert.Equal("Umeng onPause", Logs.Last());
        Host.Pause(false);
        Assert.Equal("Umeng onResume", Logs.Last());
        Host.Quit();
        Assert.Equal("Umeng onKillProcess", Logs.Last());
    }

    [Fact]
    public void PhoneCallsReachThePhoneSideAndServicesStop()
    {
        Start();
        // The helper's rotation is what app.Phone.Rotation reports, checked below.
        ImiUDPGameSearcherHelper.Instance().rotation = 3;
        app.Phone.StartRecord();
        Assert.Contains("Phone StartRecord", Logs);
        app.Phone.StopRecord();
        Assert.Contains("Phone StopRecord", Logs);
        Assert.Equal(3, app.Phone.Rotation);
        app.Phone.StartSearch255Only();
        // Only the latest Phone line is compared, since earlier Phone lines such as StartSearch
        // are already in the log.
        Assert.Equal("Phone StartSearch255Only", Logs.Last(l => l.StartsWith("Phone")));
        app.Phone.connected = true;
        app.Phone.DisconnectProvider();
        Assert.False(app.Phone.connected);

        // With QuitChecker stopped, Back no longer shows the quit toast.
        app.ServiceMgr.Stop<QuitChecker>();
        Back();
        Wait(0.1f);
        Assert.DoesNotContain("Toast(Clone)", Screen());
    }

    /// <summary>
    /// Sends an Escape key-up, which is how Unity reports the platform Back key, then steps one
    /// frame so the key handler runs.
    /// </summary>
    static void Back()
    {
        Host.KeyUp(KeyCode.Escape);
        Host.Step();
    }
}
