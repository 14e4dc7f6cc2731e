/*
 * Full-screen main panel with a video button that opens the gallery and a camera button that gates
 * entry to ConnectPanel. A CheckPermissions result of 0 leads to WLAN checks, and ConnectPanel
 * opens only when the phone is connected. Results 1, 2 and 3 show single-button permission alerts,
 * and other results do nothing. A "block" object is shown while the update manager is not done,
 * and it is checked again whenever the no-version message arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主界面
/// </summary>
public class MainPanel1 : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Full; } }
    public override string path { get { return "Prefabs/Panels/MainPanel1"; } }
    /// <summary>
    /// Visible while App.Ins.UpdateMgr.done is false, and hidden once it becomes true.
    /// </summary>
    GameObject block;
    public override void OnCreate()
    {
        base.OnCreate();
        var videoBtn = transform.Find("btn_video").GetComponent<Button>();
        var cameraBtn = transform.Find("btn_camera").GetComponent<Button>();
        videoBtn.onClick.AddListener(() =>
        {
            App.Ins.Phone.OpenGallery();
        });
        cameraBtn.onClick.AddListener(() =>
       {
           switch (App.Ins.Phone.CheckPermissions())
           {
               case 0:
                   if (!App.Ins.Phone.IsWifiEnabled())
                   {
                       new AlertPanelSetting()
                           .SetLeftButton("取消", () => { })
                           .SetRightButton("开启", () => { App.Ins.Phone.OpenWifiActivity(); })
                           .SetDescribe("使用体感相机，需开启WLAN功能。\n是否立即开启？", TextAnchor.UpperCenter)
                           .SetDirection(AlertPanelDirection.Top)
                           .Show();
                   }
                   else if (!App.Ins.Phone.IsWifiConnected())
                   {
                       new AlertPanelSetting()
                           .SetLeftButton("取消", () => { })
                           .SetRightButton("选取WLAN", () => { App.Ins.Phone.OpenWifiActivity(); })
                           .SetDescribe("请将手机和电视连接同一WLAN", TextAnchor.UpperCenter)
                           .SetDirection(AlertPanelDirection.Top)
                           .Show();
                   }
                   else
                   {
                       App.Ins.PanelMgr.Show<ConnectPanel>();
                   }
                   break;
               case 1:
                   new AlertPanelSetting()
                       .SetCenterButton("确认", () => { })
                       .SetDescribe("请打开相机权限，并重启！", TextAnchor.UpperCenter)
                       .SetDirection(AlertPanelDirection.Top)
                       .Show();
                   break;
               case 2:
                   new AlertPanelSetting()
                       .SetCenterButton("确认", () => { })
                       .SetDescribe("请打开存储权限，并重启！", TextAnchor.UpperCenter)
                       .SetDirection(AlertPanelDirection.Top)
                       .Show();
                   break;
               case 3:
                   new AlertPanelSetting()
                       .SetCenterButton("确认", () => { })
                       .SetDescribe("请打开麦克风权限，并重启！", TextAnchor.UpperCenter)
                       .SetDirection(AlertPanelDirection.Top)
                       .Show();
                   break;
           }
       });
        block = transform.Find("block").gameObject;
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);
        // Checked on show because the update may already be finished. If done became true before
        // this panel opened, no message would arrive later to hide the block.
        block.SetActive(!App.Ins.UpdateMgr.done);
        App.Ins.Msg.Add(UpdateMsg.NoVersion.ToString(), OnNoVersion);
    }

    private void OnNoVersion()
    {
        // DownloadPanel's close button sets done to true before broadcasting this message, so the
        // block hides at that point.
        block.SetActive(!App.Ins.UpdateMgr.done);
    }

    public override void OnHide()
    {
        base.OnHide();
        // Removes the subscription added in OnShow, so a hidden panel no longer reacts.
        App.Ins.Msg.Remove(UpdateMsg.NoVersion.ToString(), OnNoVersion);
    }
}
