/*
 * Covers the older main screens, MainPanel and MainPanel1, and the panels they lead to. StartOn
 * removes every panel opened at start and shows one panel alone, so the paths below refer only to
 * it. The camera button runs the permission and Wi-Fi checks, then a ConnectPanel search of about
 * three seconds that ends in an alert when no box is found, a direct connect with one box, or a
 * DevicesPanel list with several. Tests drive the fake helper's static fields and TvCall messages
 * and read results through GameObject.Find, Text components and the log.
 */
using System.Linq;
using System.Threading;
using com.vallanix.skeleton;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>MainPanel and MainPanel1 to ConnectPanel, DevicesPanel, CheckWifiPanel, BlockPanel, PlayingPanel.</summary>
public class OlderScreensTest : AppTest
{
    /// <summary>
    /// Full-screen panel root; Alert is the popup alert's bg node and Devices the device list
    /// popup.
    /// </summary>
    const string Full = "App/UI/Canvas/Panel/Full/";
    const string Alert = "App/UI/Canvas/Panel/Popup/AlertPanel(Clone)/bg/";
    const string Devices = "App/UI/Canvas/Panel/Popup/DevicesPanel(Clone)/";

    static void AddBox(string name, string ip, int port)
    {
        // Boxes added here leave accept unset, so they take the connection.
        ImiUDPGameSearcherHelper.boxes.Add(new ImiUDPGameSearcherHelper.TvBox { name = name, package = "com.tv", ip = ip, port = port });
    }

    /// <summary>Starts the app and leaves the given older screen alone on show.</summary>
    void StartOn<T>() where T : BasePanel, new()
    {
        Start();
        // DestroyAll removes the startup MainPanel2 so T is alone on show; the Step lets the new
        // panel build.
        app.PanelMgr.DestroyAll();
        app.PanelMgr.Show<T>();
        Host.Step();
    }

    [Fact]
    public void CameraButtonSearchesAndOffersConfirmAndRetryWhenNoBoxThenConnectsTheOneFound()
    {
        StartOn<MainPanel>();
        Tap(Full + "MainPanel(Clone)/btn_camera");
        // The searching node exists only while the search runs.
        Assert.NotNull(GameObject.Find(Full + "ConnectPanel(Clone)/searching"));
        Wait(3);

        Assert.Null(GameObject.Find(Full + "ConnectPanel(Clone)/searching"));
        Assert.Contains("bg/txt_title text=\"未搜索到连接\"", Screen());
        Assert.Contains("bg/btn_left/Text text=\"确认\"", Screen());
        Assert.Contains("bg/btn_right/Text text=\"重新搜索\"", Screen());
        // The left button closes both the alert and ConnectPanel.
        Tap(Alert + "btn_left");
        Assert.Null(GameObject.Find(Full + "ConnectPanel(Clone)"));
        Assert.Null(GameObject.Find(Alert));

        // The next camera tap goes to MainPanel1, so that panel is on show once the search flow
        // has closed.
        Tap(Full + "MainPanel1(Clone)/btn_camera");
        Wait(3);
        // The box is added while the alert is still up, so the retry's search finds it.
        AddBox("TV", "10.0.0.5", 9000);
        Tap(Alert + "btn_right");
        Assert.NotNull(GameObject.Find(Full + "ConnectPanel(Clone)/searching"));
        Wait(3);

        Assert.True(Logged("Phone ConnectProvider 10.0.0.5:9000"));
        Assert.True(app.Phone.connected);
        Assert.Null(GameObject.Find(Full + "ConnectPanel(Clone)"));
        Assert.Null(GameObject.Find(Alert));
    }

    [Fact]
    public void TwoBoxesAreListedAndATapConnectsThatOne()
    {
        StartOn<MainPanel>();
        AddBox("Living", "10.0.0.5", 9000);
        AddBox("Bedroom", "10.0.0.6", 9001);
        Tap(Full + "MainPanel(Clone)/btn_camera");
        Wait(3);

        // Rows are the list content's children, in the order the boxes were found.
        Transform[] rows = GameObject.Find(Devices + "sv_devices/Viewport/Content").transform.Cast<Transform>().ToArray();
        Assert.Equal(2, rows.Length);
        Assert.Equal("Living 10.0.0.5:9000", rows[0].Find("Text").GetComponent<Text>().text);
        Assert.Equal("Bedroom 10.0.0.6:9001", rows[1].Find("Text").GetComponent<Text>().text);
        // The row's click is invoked directly and a Step lets the connect run.
        rows[1].GetComponent<Button>().onClick.Invoke();
        Host.Step();

        Assert.True(Logged("Phone ConnectProvider 10.0.0.6:9001"));
        // Only the tapped box is connected, not the first in the list.
        Assert.False(Logged("Phone ConnectProvider 10.0.0.5:9000"));
        Assert.True(app.Phone.connected);
        Assert.Null(GameObject.Find(Devices));
        Assert.Null(GameObject.Find(Full + "ConnectPanel(Clone)"));
    }

    [Fact]
    public void PermissionAndWifiBranchesOfBothOlderMainScreens()
    {
        // The app starts once; each case below rebuilds the panel itself.
        Start();
        // permission code, Wi-Fi enabled, Wi-Fi connected, the alert's text or null for none, its button.
        var cases = new (int code, bool on, bool joined, string desc, string button)[]
        {
            (1, true, true, "请打开相机权限，并重启！", "btn_center"),
            (2, true, true, "请打开存储权限，并重启！", "btn_center"),
            (3, true, true, "请打开麦克风权限，并重启！", "btn_center"),
            (0, false, false, "使用体感相机，需开启WLAN功能。\n是否立即开启？", "btn_right"),
            (0, true, false, "请将手机和电视连接同一WLAN", "btn_right"),
        };
        foreach (string name in new[] { "MainPanel", "MainPanel1" })
        {
            foreach (var c in cases)
            {
                // Each case starts from a freshly shown panel, so nothing is left over from the
                // case before.
                app.PanelMgr.DestroyAll();
                if (name == "MainPanel") app.PanelMgr.Show<MainPanel>(); else app.PanelMgr.Show<MainPanel1>();
                Host.Step();
                ImiUDPGameSearcherHelper.permissionCode = c.code;
                ImiUDPGameSearcherHelper.wifiEnabled = c.on;
                ImiUDPGameSearcherHelper.wifiConnected = c.joined;
                // Clearing the log makes Logged below see only this case's lines.
                ClearLogs();
                Tap(Full + name + "(Clone)/btn_camera");

                // No case reaches the search: every case fails a check before ConnectPanel would
                // open.
                Assert.Null(GameObject.Find(Full + "ConnectPanel(Clone)"));
                // MainPanel has no microphone check: code 3 does nothing there.
                if (name == "MainPanel" && c.code == 3)
                {
                    Assert.Null(GameObject.Find(Alert));
                    continue;
                }
                Assert.Equal(c.desc, GameObject.Find(Alert + "txt_desc").GetComponent<Text>().text);
                Tap(Alert + c.button);
                Assert.Null(GameObject.Find(Alert));
                // Only the Wi-Fi cases, code 0, log OpenWifiActivity by the time their right
                // button closes the alert; the permission alerts' centre button does not.
                Assert.Equal(c.code == 0, Logged("Phone OpenWifiActivity"));
            }
        }
    }

    [Fact]
    public void MainPanel1OverlayWaitsForTheUpdateCheckAndItsGalleryButtonOpensTheGallery()
    {
        using ManualResetEventSlim answer = new ManualResetEventSlim();
        using LocalServer server = new LocalServer { handle = c => { answer.Wait(10000); return false; } }.Start();
        // The handle blocks each request until answer is set or 10 s pass, then returns false so
        // the file is served normally.
        server.Write("version.txt", "1");

        // Update checking is on, with app version 1 against the server's version.txt.
        Start(new Scene.Options { update = true, version = 1, server = server.root });
        app.PanelMgr.Show<MainPanel1>();
        Host.Step();
        // While the update check is pending, MainPanel1 shows its block overlay.
        Assert.NotNull(GameObject.Find(Full + "MainPanel1(Clone)/block"));

        // The server answers the same version: the check is done and the overlay goes.
        answer.Set();
        // StepUntil's result is asserted, so a check that never finishes fails the test.
        Assert.True(StepUntil(() => app.UpdateMgr.done));
        // One more Step lets the panel see the finished check and hide the overlay.
        Host.Step();
        Assert.Null(GameObject.Find(Full + "MainPanel1(Clone)/block"));

        Tap(Full + "MainPanel1(Clone)/btn_video");
        Assert.True(Logged("Phone OpenGallery"));
    }

    [Fact]
    public void CheckWifiPanelClosesAndBlockPanelShows()
    {
        Start();
        // Both panels are shown without clearing: CheckWifiPanel goes to the Popup layer and
        // BlockPanel to Top.
        app.PanelMgr.Show<CheckWifiPanel>();
        app.PanelMgr.Show<BlockPanel>();
        Host.Step();
        Assert.NotNull(GameObject.Find("App/UI/Canvas/Panel/Top/BlockPanel(Clone)"));

        // The close button destroys the panel and also removes it from PanelMgr.alls.
        Tap("App/UI/Canvas/Panel/Popup/CheckWifiPanel(Clone)/btn_close");
        Assert.Null(GameObject.Find("App/UI/Canvas/Panel/Popup/CheckWifiPanel(Clone)"));
        Assert.DoesNotContain(app.PanelMgr.alls, p => p is CheckWifiPanel);
    }

    [Fact]
    public void PlayingPanelShowsTheCalorieAndBackReturnsToMainPanel()
    {
        StartOn<PlayingPanel>();
        Text calorie = GameObject.Find(Full + "PlayingPanel(Clone)/content/txt_calorie").GetComponent<Text>();
        // TvCall delivers an onCalorie message as if from the TV; the Step lets the panel apply
        // it.
        ImiUDPGameSearcherHelper.TvCall("onCalorie", 120);
        Host.Step();
        Assert.Equal("120", calorie.text);
        ImiUDPGameSearcherHelper.TvCall("onCalorie", 135);
        Host.Step();
        Assert.Equal("135", calorie.text);
        // After Back, further calorie messages leave the old Text at 135 and log no error.
        Tap(Full + "PlayingPanel(Clone)/content/btn_back");
        ImiUDPGameSearcherHelper.TvCall("onCalorie", 150);
        Host.Step();
        Assert.Equal("135", calorie.text);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Error") || l.StartsWith("Exception"));

        // Back leaves MainPanel as the only shown panel and disconnects from the box.
        Assert.IsType<MainPanel>(Assert.Single(app.PanelMgr.shows));
        Assert.Null(GameObject.Find(Full + "PlayingPanel(Clone)"));
        Assert.True(Logged("Phone DisconnectProvider"));
    }
}
