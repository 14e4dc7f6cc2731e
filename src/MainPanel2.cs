/*
 * A full-screen main panel that keeps a LaunchFragment inside dialogRoot and can swap it for a
 * dialog at each step of a four-step connection walkthrough. launchStep chooses which dialog
 * CheckStep opens, and also which step-specific analytics event each Check...Event method reports.
 * OnShow subscribes to the NoVersion message, sets the block overlay from the update state and
 * shows the launch fragment; OnHide removes that subscription. The help button opens a dialog with
 * the payload "Help" unless one is already in showFrags. It hides the top fragment first and
 * re-shows the one beneath it when the user goes back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainPanel2 : BasePanel
{
    /// <summary>
    /// Walkthrough step, 0 to 3. Only the center buttons of CheckStep dialogs increment it. At 4 or
    /// above CheckStep does nothing, and the Check...Event methods send no step-specific event.
    /// </summary>
    public int launchStep;
    /// <summary>
    /// Overlay that is active while App.Ins.UpdateMgr.done is false; it is recomputed in OnShow and
    /// on every NoVersion message.
    /// </summary>
    public GameObject block;
    /// <summary>
    /// Parent object for the launch fragment and for every dialog this panel opens.
    /// </summary>
    public GameObject dialogRoot;
    /// <summary>
    /// The most recently shown LaunchFragment. Every dialog button reassigns it, so later
    /// HideFragment calls target the current instance.
    /// </summary>
    BaseFragment frag_launch;

    public override PanelLevel level => PanelLevel.Full;
    public override string path => "Prefabs/Panels/MainPanel2";

    public override void OnCreate()
    {
        base.OnCreate();
        block = transform.Find("block").gameObject;
        dialogRoot = transform.Find("dialog").gameObject;

        // Each tap first scans showFrags for a Help dialog, so repeated taps open nothing while
        // one is present.
        transform.Find("btn_help").GetComponent<Button>().onClick.AddListener(() =>
        {
            bool exist = false;
            for (int i = 0; i < showFrags.Count; i++)
            {
                // Exact type comparison, so fragments of a subclass of DialogFragment are skipped.
                // The cast below expects their payload to be a string or null.
                if (showFrags[i].GetType() == typeof(DialogFragment))
                {
                    string payloadString = (string)((DialogFragment)showFrags[i]).payload;
                    if (payloadString == "Help")
                    {
                        exist = true;
                        break;
                    }
                }
            }
            if (exist)
            {
                return;
            }

            // Only the last fragment in showFrags is hidden, and only if it is active, so the help
            // dialog does not sit over a visible fragment.
            if (showFrags.Count > 0)
            {
                BaseFragment curFrag = showFrags[showFrags.Count - 1];
                if (curFrag.gameObject.activeSelf)
                {
                    curFrag.OnHide();
                }
            }

            DialogFragmentSetting setting = new DialogFragmentSetting();
            setting.SetBackButton(() =>
            {
                // Index Count - 2 is the entry below the last one, which is the fragment that was
                // on top when help opened, provided the help dialog is last. It is re-shown only
                // if it is inactive.
                if (showFrags.Count > 1)
                {
                    BaseFragment nextFrag = showFrags[showFrags.Count - 2];
                    if (nextFrag is LaunchFragment)
                    {
                        if (!nextFrag.gameObject.activeSelf)
                        {
                            // A LaunchFragment gets the same (true, false, false) arguments that
                            // OnShow uses. Any other fragment is re-shown with no arguments.
                            nextFrag.OnShow(true, false, false);
                        }
                    }
                    else
                    {
                        if (!nextFrag.gameObject.activeSelf)
                        {
                            nextFrag.OnShow();
                        }
                    }
                }
            }).SetTitleText("帮助").SetContentImage("Sprites/UI/img_introduce").SetPayload("Help").Show(this, dialogRoot);
            App.Ins.Umeng.Event(MyUMEvent.KW_Event_Main, MyUMKey.KW_Key_ButtonClick, "帮助按钮");
        });

        transform.Find("btn_video").GetComponent<Button>().onClick.AddListener(() =>
        {
            App.Ins.Phone.OpenGallery();
            App.Ins.Umeng.Event(MyUMEvent.KW_Event_Main, MyUMKey.KW_Key_ButtonClick, "相册按钮");
        });
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);
        // The handler added here is removed in OnHide with the same key and method.
        App.Ins.Msg.Add(UpdateMsg.NoVersion.ToString(), OnNoVersion);
        block.SetActive(!App.Ins.UpdateMgr.done);
        // A new launch fragment is requested on every show, and frag_launch is replaced with it.
        frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true, false, false);

        App.Ins.Umeng.Event(MyUMEvent.KW_Event_PageView, MyUMKey.KW_Key_Name, "主界面");
    }

    /// <summary>
    /// Recomputes the overlay the same way OnShow does, after the update check reports no new
    /// version.
    /// </summary>
    void OnNoVersion()
    {
        block.SetActive(!App.Ins.UpdateMgr.done);
    }

    public override void OnHide()
    {
        base.OnHide();
        App.Ins.Msg.Remove(UpdateMsg.NoVersion.ToString(), OnNoVersion);
    }

    /// <summary>
    /// Every case hides the launch fragment and opens the dialog for the current step. Back
    /// re-shows the launch fragment without changing launchStep. The center button increments
    /// launchStep and re-shows the launch fragment with (true, true, true). For example, at
    /// launchStep 1 the WiFi-name dialog opens; confirming sets launchStep to 2, so the next call
    /// opens the network-cable dialog.
    /// </summary>
    public void CheckStep()
    {
        switch (launchStep)
        {
            // Step 0 asks the user to open the TV-side app. Its button events are filed under
            // Step1_Start, the same step-to-event mapping the Check...Event methods use.
            case 0:
                HideFragment(frag_launch);
                DialogFragmentSetting setting_0 = new DialogFragmentSetting();
                setting_0.SetBackButton(() => { frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step1_Start, MyUMKey.KW_Key_ButtonClick, "检测热舞是否打开对话框返回按钮"); });
                setting_0.SetCenterButton("已打开", () => { launchStep++; frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true, true, true); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step1_Start, MyUMKey.KW_Key_ButtonClick, "检测热舞是否打开对话框确认按钮"); });
                setting_0.SetTitleText("请打开电视端热舞型动").SetContentImage("Sprites/UI/img_video").Show(this, dialogRoot);
                break;
            // Step 1 asks the user to check that the connected WiFi name matches.
            case 1:
                HideFragment(frag_launch);
                DialogFragmentSetting setting_1 = new DialogFragmentSetting();
                setting_1.SetBackButton(() => { frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step2_TVKPOpenChecked, MyUMKey.KW_Key_ButtonClick, "检测无线网名对话框返回按钮"); });
                setting_1.SetCenterButton("一致", () => { launchStep++; frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true, true, true); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step2_TVKPOpenChecked, MyUMKey.KW_Key_ButtonClick, "检测无线网名对话框确认按钮"); });
                setting_1.SetTitleText("请检查已连接的WIFI名称是否一致").SetContentImage("Sprites/UI/img_link").Show(this, dialogRoot);
                break;
            // Step 2 tells the user not to plug a network cable into the TV.
            case 2:
                HideFragment(frag_launch);
                DialogFragmentSetting setting_2 = new DialogFragmentSetting();
                setting_2.SetBackButton(() => { frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step3_WIFINameChecked, MyUMKey.KW_Key_ButtonClick, "检测是否插网线对话框返回按钮"); });
                setting_2.SetCenterButton("无线确认", () => { launchStep++; frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true, true, true); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step3_WIFINameChecked, MyUMKey.KW_Key_ButtonClick, "检测是否插网线对话框确认按钮"); });
                setting_2.SetTitleText("电视请勿插网线").SetContentImage("Sprites/UI/img_connectType").Show(this, dialogRoot);
                break;
            // The last step's center button does not re-show the launch fragment. It increments
            // launchStep and then quits through App.Ins.Phone.Quit.
            case 3:
                HideFragment(frag_launch);
                DialogFragmentSetting setting_3 = new DialogFragmentSetting();
                setting_3.SetBackButton(() => { frag_launch = ShowFragment<LaunchFragment>(dialogRoot, true); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step4_NetLinePlugChecked, MyUMKey.KW_Key_ButtonClick, "重启对话框返回按钮"); });
                setting_3.SetCenterButton("确定", () => { launchStep++; App.Ins.Phone.Quit(); App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step4_NetLinePlugChecked, MyUMKey.KW_Key_ButtonClick, "重启对话框确认按钮"); });
                setting_3.SetTitleText("重启").SetContentText("退出酷玩并关闭电视端热舞型动重启尝试连接").Show(this, dialogRoot);
                break;
            default: break;
        }
    }

    /// <summary>
    /// Independent of launchStep. Both buttons restore the launch fragment with default arguments,
    /// and the center button also opens the WiFi settings screen.
    /// </summary>
    public void OpenNoWifiDialog()
    {
        HideFragment(frag_launch);
        DialogFragmentSetting setting = new DialogFragmentSetting();
        setting.SetBackButton(() => { frag_launch = ShowFragment<LaunchFragment>(dialogRoot); });
        setting.SetCenterButton("开启", () => { frag_launch = ShowFragment<LaunchFragment>(dialogRoot); App.Ins.Phone.OpenWifiActivity(); });
        setting.SetTitleText("WIFI未连接").SetContentImage("Sprites/UI/icon_router").Show(this, dialogRoot);
    }

    /// <summary>
    /// Reports a successful TV connection under the current step's event, then again under the
    /// general ConnectTVKPResult event. Outside steps 0 to 3, only the general event is sent.
    /// </summary>
    public void CheckTVKPConnectEvent()
    {
        switch (launchStep)
        {
            case 0: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step1_Start, MyUMKey.KW_Key_ConnectTVKPResult, "连接成功"); break;
            case 1: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step2_TVKPOpenChecked, MyUMKey.KW_Key_ConnectTVKPResult, "连接成功"); break;
            case 2: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step3_WIFINameChecked, MyUMKey.KW_Key_ConnectTVKPResult, "连接成功"); break;
            case 3: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step4_NetLinePlugChecked, MyUMKey.KW_Key_ConnectTVKPResult, "连接成功"); break;
        }
        App.Ins.Umeng.Event(MyUMEvent.KW_Event_ConnectTVKPResult, MyUMKey.KW_Key_ConnectTVKPResult, "连接成功");
    }

    /// <summary>
    /// Same reporting as the success method, with the failure value.
    /// </summary>
    public void CheckTVKPNotConnectEvent()
    {
        switch (launchStep)
        {
            case 0: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step1_Start, MyUMKey.KW_Key_ConnectTVKPResult, "连接失败"); break;
            case 1: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step2_TVKPOpenChecked, MyUMKey.KW_Key_ConnectTVKPResult, "连接失败"); break;
            case 2: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step3_WIFINameChecked, MyUMKey.KW_Key_ConnectTVKPResult, "连接失败"); break;
            case 3: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step4_NetLinePlugChecked, MyUMKey.KW_Key_ConnectTVKPResult, "连接失败"); break;
        }
        App.Ins.Umeng.Event(MyUMEvent.KW_Event_ConnectTVKPResult, MyUMKey.KW_Key_ConnectTVKPResult, "连接失败");
    }

    /// <summary>
    /// Reports WiFi as connected under the current step's event only. Unlike the connection-result
    /// methods, there is no general event, so nothing is sent outside steps 0 to 3.
    /// </summary>
    public void CheckWIFIConnectedEvent()
    {
        switch (launchStep)
        {
            case 0: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step1_Start, MyUMKey.KW_Key_WIFIConnect, "已连接"); break;
            case 1: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step2_TVKPOpenChecked, MyUMKey.KW_Key_WIFIConnect, "已连接"); break;
            case 2: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step3_WIFINameChecked, MyUMKey.KW_Key_WIFIConnect, "已连接"); break;
            case 3: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step4_NetLinePlugChecked, MyUMKey.KW_Key_WIFIConnect, "已连接"); break;
        }
    }

    /// <summary>
    /// WiFi-not-connected counterpart of the method above, also without a general event.
    /// </summary>
    public void CheckWIFINotConnectEvent()
    {
        switch (launchStep)
        {
            case 0: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step1_Start, MyUMKey.KW_Key_WIFIConnect, "未连接"); break;
            case 1: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step2_TVKPOpenChecked, MyUMKey.KW_Key_WIFIConnect, "未连接"); break;
            case 2: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step3_WIFINameChecked, MyUMKey.KW_Key_WIFIConnect, "未连接"); break;
            case 3: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step4_NetLinePlugChecked, MyUMKey.KW_Key_WIFIConnect, "未连接"); break;
        }
    }

    /// <summary>
    /// Records a connect-button click under the current step's event.
    /// </summary>
    public void CheckConnectButtonEvent()
    {
        switch (launchStep)
        {
            case 0: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step1_Start, MyUMKey.KW_Key_ButtonClick, "连接按钮"); break;
            case 1: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step2_TVKPOpenChecked, MyUMKey.KW_Key_ButtonClick, "连接按钮"); break;
            case 2: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step3_WIFINameChecked, MyUMKey.KW_Key_ButtonClick, "连接按钮"); break;
            case 3: App.Ins.Umeng.Event(MyUMEvent.KW_Event_Step4_NetLinePlugChecked, MyUMKey.KW_Key_ButtonClick, "连接按钮"); break;
        }
    }
}
