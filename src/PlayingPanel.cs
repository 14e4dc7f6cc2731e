/*
 * A full-screen play panel. OnShow starts the webcam, player detector, device, player manager and
 * renderer, and draws into the RawImage child. OnHide stops them all and disconnects the phone
 * provider. Calorie messages update the label. Each frame, OnUpdate turns the content to match the
 * orientation and shows the playerInfo hint only when no player is tracked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayingPanel : BasePanel
{
    public GameObject playerInfo;
    public GameObject calorie;
    public Text calorieTxt;
    public GameObject content;

    public override PanelLevel level => PanelLevel.Full;
    public override string path => "Prefabs/Panels/PlayingPanel";

    public override void OnCreate()
    {
        base.OnCreate();
        content = transform.Find("content").gameObject;
        playerInfo = transform.Find("content/p").gameObject;
        calorie = transform.Find("content/txt_calorie").gameObject;
        calorieTxt = transform.Find("content/txt_calorie").GetComponent<Text>();
        transform.Find("content/btn_back").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The panel destroys itself before MainPanel is shown.
            App.Ins.PanelMgr.Destroy(this);
            App.Ins.PanelMgr.Show<MainPanel>();
        });
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);
        App.Ins.WebCam.Start();
        App.Ins.PlayerDetecter.Start();
        App.Ins.Device.Start();
        App.Ins.PlayerMgr.Start();
        App.Ins.PlayerRenderer.Start();
        App.Ins.PlayerRenderer.SetDraw(transform.Find("RawImage").GetComponent<RawImage>());
        // Paired with the Remove in OnHide using the same key and handler.
        App.Ins.Msg.Add<int>(ImiPhoneMsg.Calorie.ToString(), OnCalorie);
        // Keeps the screen awake during play; OnHide restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Rotation 1 turns the content 180 degrees and rotation 3 resets it to 0; any other value
        // keeps the last angle. OnUpdate repeats this every frame.
        switch (App.Ins.Orientation.rotation)
        {
            case 1:
                content.transform.localEulerAngles = new Vector3(0, 0, 180);
                break;
            case 3:
                content.transform.localEulerAngles = new Vector3(0, 0, 0);
                break;
            default: break;
        }
    }

    void OnCalorie(int calorie)
    {
        calorieTxt.text = calorie.ToString();
    }

    public override void OnUpdate()
    {
        int rotation = App.Ins.Orientation.rotation;
        switch (rotation)
        {
            case 1:
                content.transform.localEulerAngles = new Vector3(0, 0, 180);
                break;
            case 3:
                content.transform.localEulerAngles = new Vector3(0, 0, 0);
                break;
            default: break;
        }

        // showInfo becomes true if any player is not lost. For example, with two players of which
        // one is lost, the hint is hidden; with no players, or all of them lost, it is shown.
        bool showInfo = false;
        var infos = App.Ins.PlayerMgr.GetAllPlayerInfo().Values;
        foreach (var info in infos)
        {
            if (!info.GetIsLostTime())
            {
                showInfo = true;
            }
        }
        playerInfo.SetActive(!showInfo);
    }

    public override void OnHide()
    {
        base.OnHide();
        App.Ins.WebCam.Stop();
        App.Ins.PlayerDetecter.Stop();
        App.Ins.Device.Stop();
        App.Ins.PlayerMgr.Stop();
        App.Ins.PlayerRenderer.Stop();
        App.Ins.PlayerRenderer.SetDraw(null);
        App.Ins.Msg.Remove<int>(ImiPhoneMsg.Calorie.ToString(), OnCalorie);
        App.Ins.Phone.DisconnectProvider();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
}
