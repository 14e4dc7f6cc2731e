/*
 * Full-screen panel whose camera button gates entry to ConnectPanel. A CheckPermissions result of
 * 0 leads to WLAN checks: WLAN off shows an alert offering the WLAN settings, and WLAN on but
 * unconnected shows an alert about choosing a WLAN. Only a connected phone opens ConnectPanel.
 * Results 1 and 2 show single-button permission alerts, and any other result does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 主界面
/// </summary>
public class MainPanel : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Full; } }
    public override string path { get { return "Prefabs/Panels/MainPanel"; } }
    public override void OnCreate()
    {
        base.OnCreate();
        var cameraBtn = transform.Find("btn_camera").GetComponent<Button>();
        cameraBtn.onClick.AddListener(() =>
        {
            // The checks run on every click, so permission or WLAN changes made in between are
            // picked up.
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
                        // ConnectPanel opens while this panel stays alive, since Show neither
                        // hides nor destroys other panels.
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
            }
        });
    }

}
