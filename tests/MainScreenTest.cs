using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using com.vallanix.skeleton;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The main screen's jobs: connect, permission alert, Back to quit, gravity, console, life cycle
/// and the phone's utilities.
/// </summary>
public class MainScreenTest : AppTest
{
    const string Launch = "Panel/Full/MainPanel2(Clone)/dialog/LaunchFragment(Clone)";

    [Fact]
    public void FindsTheBoxAndConnects()
    {
        Start();
        ImiUDPGameSearcherHelper.boxes.Add(new ImiUDPGameSearcherHelper.TvBox { name = "TV", package = "com.tv", ip = "10.0.0.5", port = 9000 });
        Wait(2);

        string screen = Screen();
        Assert.Contains(Launch + "/success\n", screen);
        Assert.DoesNotContain(Launch + "/connecting", screen);
        Assert.Contains(Launch + "/btn_connect/Text text=\"启动\"", screen);
        Assert.True(app.Phone.connected);
        Assert.True(Logged("Phone ConnectProvider 10.0.0.5:9000"));
        Assert.True(Logged("Umeng Event KW_Event_ConnectTVKPResult {\"KW_Key_ConnectTVKPResult\":\"连接成功\"}"));
    }

    [Fact]
    public void NoBoxFailsAfterFiveSecondsWithDiagnostics()
    {
        Start();
        Wait(4.5f);
        Assert.Contains(Launch + "/btn_connect/Text text=\"连接中\"", Screen());

        Wait(0.7f);
        string screen = Screen();
        Assert.Contains(Launch + "/failure\n", screen);
        Assert.Contains(Launch + "/btn_connect/Text text=\"连接\"", screen);
        Assert.True(Logged("Umeng Event KW_Event_ConnectTVKPResult {\"KW_Key_ConnectTVKPResult\":\"连接失败\"}"));

        string line = Logs.Single(l => l.StartsWith("Error: ") && l.Contains("Search.Providers.Count<=0"));
        List<string> diag = JsonConvert.DeserializeObject<List<string>>(line.Substring("Error: ".Length));
        string Value(string key) => diag.Single(d => d.StartsWith(key)).Substring(key.Length);
        IPAddress.Parse(Value("IP:"));
        byte[] mask = IPAddress.Parse(Value("Mask:")).GetAddressBytes();
        uint m = ((uint)mask[0] << 24) | ((uint)mask[1] << 16) | ((uint)mask[2] << 8) | mask[3];
        Assert.Equal((long)~m + 1, long.Parse(Value("LocalAreaIp.Count:")));
    }

    [Fact]
    public void MissingCameraPermissionAlertQuits()
    {
        Start();
        ImiUDPGameSearcherHelper.permissionCode = 1;
        Host.Tap("App/UI/Canvas/" + Launch + "/btn_connect");
        Host.Step();

        string screen = Screen();
        Assert.Contains("Panel/Popup/AlertPanel(Clone)/bg/txt_desc text=\"请打开相机权限，并重启！\"", screen);
        Assert.Contains(Launch + "/btn_connect/Text text=\"连接\"", screen);
        Assert.False(Host.quitRequested);

        Host.Tap("App/UI/Canvas/Panel/Popup/AlertPanel(Clone)/bg/btn_center");
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void BackTwiceWithinThreeSecondsQuits()
    {
        Start();
        Back();
        Assert.Contains("Toast/Toast(Clone)/Text text=\"再按一次退出程序\"", Screen());
        Wait(2.5f);
        Assert.False(Host.quitRequested);

        Back();
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void BackTwiceFourSecondsApartShowsTheToastTwice()
    {
        Start();
        Back();
        Assert.Contains("再按一次退出程序", Screen());
        Wait(4);
        Assert.DoesNotContain("Toast(Clone)", Screen());

        Back();
        Assert.Contains("Toast/Toast(Clone)/Text text=\"再按一次退出程序\"", Screen());
        Assert.False(Host.quitRequested);
    }

    [Fact]
    public void ToastsShowOneAtATimeInOrder()
    {
        Start();
        app.ToastMgr.Show("first");
        app.ToastMgr.Show("second");
        Host.Step();
        string screen = Screen();
        Assert.Single(screen.Split('\n'), l => l.StartsWith("Toast/Toast(Clone)/Text"));
        Assert.Contains("text=\"first\"", screen);

        Wait(2.1f);
        screen = Screen();
        Assert.Single(screen.Split('\n'), l => l.StartsWith("Toast/Toast(Clone)/Text"));
        Assert.Contains("text=\"second\"", screen);
    }

    [Fact]
    public void GravityGivesRotation()
    {
        Start();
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
        Host.Pause(true);
        Assert.Equal("Umeng onPause", Logs.Last());
        Host.Pause(false);
        Assert.Equal("Umeng onResume", Logs.Last());
        Host.Quit();
        Assert.Equal("Umeng onKillProcess", Logs.Last());
    }

    [Fact]
    public void AndroidUtilsGiveThisMachinesValues()
    {
        Start();
        DriveInfo disk = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(".")));
        string memTotal = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));

        Assert.Equal(disk.TotalSize, app.AndroidUtils.GetTotalExternalStorageSize());
        Assert.InRange(app.AndroidUtils.GetAvailableExternalStorageSize(), 1, disk.TotalSize);
        Assert.Equal(long.Parse(memTotal.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)[1]) * 1024, app.AndroidUtils.GetInternalMemorySize());
        Assert.InRange(app.AndroidUtils.GetAvailableInternalMemorySize(), 1, app.AndroidUtils.GetInternalMemorySize());
        Assert.Equal(NetworkInterface.GetIsNetworkAvailable(), app.AndroidUtils.IsNetworkAvalible());
    }

    [Fact]
    public void PhoneCallsReachThePhoneSideAndServicesStop()
    {
        Start();
        ImiUDPGameSearcherHelper.Instance().rotation = 3;
        app.Phone.StartRecord();
        Assert.True(ImiUDPGameSearcherHelper.Instance().recording);
        app.Phone.StopRecord();
        Assert.False(ImiUDPGameSearcherHelper.Instance().recording);
        Assert.Equal(3, app.Phone.Rotation);
        app.Phone.StartSearch255Only();
        Assert.Equal("Phone StartSearch255Only", Logs.Last(l => l.StartsWith("Phone")));
        // 10.0.0.0/30: two hosts, the ends dropped by default or kept when asked.
        Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, app.Phone.GetLocalAreaIPList("10.0.0.1", "255.255.255.252", true));
        Assert.Equal(new[] { "10.0.0.0", "10.0.0.1", "10.0.0.2", "10.0.0.3" }, app.Phone.GetLocalAreaIPList("10.0.0.1", "255.255.255.252", true, false));
        app.Phone.connected = true;
        app.Phone.DisconnectProvider();
        Assert.False(app.Phone.connected);

        app.ServiceMgr.Stop<QuitChecker>();
        Back();
        Wait(0.1f);
        Assert.DoesNotContain("Toast(Clone)", Screen());
    }

    static void Back()
    {
        Host.KeyUp(KeyCode.Escape);
        Host.Step();
    }
}
