/*
 * Drives the main panel's guide and help dialogs, the gallery button and the alert shown after a
 * TV-side call. It does this by tapping scene paths and reading back titles, launchStep, shown
 * panels and logged events. The guide test walks the dialogs step by step up to the quit. The
 * alert tests turn the phone sideways through gravity, then check the alert's rotation and that
 * its button leaves only MainPanel2 shown.
 */
using System.Linq;
using com.vallanix.skeleton;
using UnityEngine;
using Xunit;

/// <summary>The guide dialogs, help and gallery, the camera-service alerts.</summary>
public class DialogTest : AppTest
{
    const string Main = "App/UI/Canvas/Panel/Full/MainPanel2(Clone)";
    const string Connect = Main + "/dialog/LaunchFragment(Clone)/btn_connect";
    const string Dialog = Main + "/dialog/DialogFragment(Clone)";
    const string Alert = "App/UI/Canvas/Panel/Popup/AlertPanel(Clone)";

    /// <summary>
    /// Reads the title of the dialog on screen, so it fails when no dialog is shown.
    /// </summary>
    static string Title() => GameObject.Find(Dialog + "/txt_title").GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>
    /// Fails unless exactly one shown panel is a MainPanel2.
    /// </summary>
    static MainPanel2 Panel() => (MainPanel2)App.Ins.PanelMgr.shows.Single(p => p is MainPanel2);

    [Fact]
    public void GuideStepsAdvanceOnConfirmKeepTheirStepOnBackAndTheLastQuits()
    {
        Start();
        Wait(1);
        Tap(Connect);
        Wait(6);
        Assert.Equal("请打开电视端热舞型动", Title());
        Assert.Null(GameObject.Find(Connect));

        // Back from the first guide dialog returns to the launch fragment with launchStep still 0.
        Tap(Dialog + "/btn_back");
        Assert.NotNull(GameObject.Find(Connect));
        Assert.Null(GameObject.Find(Dialog));
        Assert.Equal(0, Panel().launchStep);
        Assert.True(Logged("KW_Event_Step1_Start {\"KW_Key_ButtonClick\":\"检测热舞是否打开对话框返回按钮\"}"));
        Wait(6);
        Tap(Connect);
        Wait(6);
        Assert.Equal("请打开电视端热舞型动", Title());

        string[] titles = { "请检查已连接的WIFI名称是否一致", "电视请勿插网线", "重启" };
        string[] events =
        {
            "KW_Event_Step1_Start {\"KW_Key_ButtonClick\":\"检测热舞是否打开对话框确认按钮\"}",
            "KW_Event_Step2_TVKPOpenChecked {\"KW_Key_ButtonClick\":\"检测无线网名对话框确认按钮\"}",
            "KW_Event_Step3_WIFINameChecked {\"KW_Key_ButtonClick\":\"检测是否插网线对话框确认按钮\"}",
        };
        // Each confirm logs the event of the step it closes, sets launchStep to that step and,
        // after the wait, shows the next title; step 1 logs Step1_Start and leads to the WIFI-name
        // check.
        for (int step = 1; step <= 3; step++)
        {
            Tap(Dialog + "/btn");
            Assert.True(Logged(events[step - 1]));
            Assert.Equal(step, Panel().launchStep);
            Wait(6);
            Assert.Equal(titles[step - 1], Title());
        }
        Assert.True(Logged("KW_Event_Step2_TVKPOpenChecked {\"KW_Key_WIFIConnect\":\"已连接\"}"));
        Assert.False(Logged("\"KW_Key_WIFIConnect\":\"未连接\""));
        Assert.Contains("txt_content text=\"退出酷玩并关闭电视端热舞型动重启尝试连接\"", Screen());

        // Confirm on the last dialog asks the host to quit.
        Tap(Dialog + "/btn");
        Assert.True(Host.quitRequested);
        Assert.True(Logged("Phone Quit"));
        Assert.True(Logged("KW_Event_Step4_NetLinePlugChecked {\"KW_Key_ButtonClick\":\"重启对话框确认按钮\"}"));
    }

    [Fact]
    public void NoWifiDialogOpensTheWifiSettings()
    {
        Start();
        // Both flags are cleared before the wait, so the connect tap goes straight to the no-WIFI
        // dialog with no wait of its own.
        ImiUDPGameSearcherHelper.wifiEnabled = false;
        ImiUDPGameSearcherHelper.wifiConnected = false;
        Wait(1);
        ClearLogs();
        Tap(Connect);

        Assert.Equal("WIFI未连接", Title());
        Assert.True(Logged("KW_Event_Step1_Start {\"KW_Key_WIFIConnect\":\"未连接\"}"));
        Assert.False(Logged("\"KW_Key_WIFIConnect\":\"已连接\""));
        Assert.False(Logged("Phone OpenWifiActivity"));
        Tap(Dialog + "/btn");
        Assert.True(Logged("Phone OpenWifiActivity"));
        Assert.NotNull(GameObject.Find(Connect));
        Assert.Null(GameObject.Find(Dialog));
    }

    [Fact]
    public void HelpShowsOnceAndBackRestoresWhatWasUnder()
    {
        Start();
        Wait(1);
        // Three taps give one help dialog and one logged click, so taps while help is up add
        // nothing.
        for (int i = 0; i < 3; i++) Tap(Main + "/btn_help");
        Assert.Equal("帮助", Title());
        Assert.Single(Panel().showFrags.OfType<DialogFragment>());
        Assert.Null(GameObject.Find(Connect));
        Assert.Single(Logs, l => l.Contains("KW_Event_Main {\"KW_Key_ButtonClick\":\"帮助按钮\"}"));

        Tap(Dialog + "/btn_back");
        Assert.NotNull(GameObject.Find(Connect));
        Assert.Null(GameObject.Find(Dialog));

        // Help over a guide dialog: back brings that dialog back, and its confirm still works.
        Tap(Connect);
        Wait(6);
        Tap(Main + "/btn_help");
        Assert.Equal("帮助", Title());
        Tap(Dialog + "/btn_back");
        Assert.Equal("请打开电视端热舞型动", Title());
        Tap(Dialog + "/btn");
        // The guide dialog's confirm still advances launchStep to 1 after help was shown over it.
        Assert.Equal(1, Panel().launchStep);
        Assert.NotNull(GameObject.Find(Connect));

        Tap(Main + "/btn_video");
        Assert.True(Logged("Phone OpenGallery"));
        Assert.True(Logged("KW_Event_Main {\"KW_Key_ButtonClick\":\"相册按钮\"}"));
    }

    /// <summary>The TV side calls with the phone turned sideways: the 连接异常 alert turned by turn degrees; its button leaves MainPanel2 alone.</summary>
    void AlertAfterTvCall(float turn, string method, params object[] args)
    {
        // Gravity (1, 0) turns the phone sideways before the TV call arrives.
        Host.SetGravity(1, 0);
        Host.Step();
        ImiUDPGameSearcherHelper.TvCall(method, args);
        Host.Step();

        Assert.Contains("AlertPanel(Clone)/bg/txt_title text=\"连接异常\"", Screen());
        Assert.Equal(turn, GameObject.Find(Alert + "/bg").transform.localEulerAngles.z);
        // Logs are cleared here so that the caller's checks after the tap see only what the
        // alert's button caused.
        ClearLogs();
        Tap(Alert + "/bg/btn_center");
        Assert.IsType<MainPanel2>(Assert.Single(App.Ins.PanelMgr.shows));
        Assert.Null(GameObject.Find(Alert));
    }

    [Fact]
    public void ErrorAlertRestartsThePhoneSideAndShowsTheMainScreenAlone()
    {
        Start();
        Wait(1);
        // Not playing: upright (Vertical), so the landscape rotation does not turn it.
        AlertAfterTvCall(0, "onError", 2, "lost");
        // The error alert's button restarts the phone side, which is logged as Phone Start.
        Assert.True(Logged("Phone Start"));
        Assert.NotNull(GameObject.Find(Connect));
    }

    [Fact]
    public void DisconnectWhilePlayingAlertsSidewaysAndReturnsToMainWithoutRestart()
    {
        Start();
        // A found TV box lets the connect tap start playing, which brings PlayingPanel1 up.
        ImiUDPGameSearcherHelper.boxes.Add(new ImiUDPGameSearcherHelper.TvBox { name = "TV", package = "com.tv", ip = "10.0.0.5", port = 9000 });
        Wait(2);
        Tap(Connect);
        Assert.Contains(App.Ins.PanelMgr.shows, p => p is PlayingPanel1);
        // Playing: sideways (Horizontal), so rotation 1 turns it by 90 degrees.
        AlertAfterTvCall(90, "onDisconnect");
        Assert.False(Logged("Phone Start"));
    }
}
