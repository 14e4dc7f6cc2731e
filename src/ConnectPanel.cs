/*
 * Full-screen panel that searches for game providers. Each show starts a three-second search, and
 * the timer callback then stops it and branches on how many providers were found. None opens an
 * alert offering to return to MainPanel1 or to search again. One connects to index 0 and closes
 * the panel. Several open a DevicesPanel whose buttons retry, cancel or connect by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 连接界面
/// </summary>
public class ConnectPanel : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Full; } }
    public override string path { get { return "Prefabs/Panels/ConnectPanel"; } }

    public GameObject connecting;
    public Image connectingImg;
    public Image bgImg;

    //刷新计时器
    private Timer refeshTimer;

    public override void OnCreate()
    {
        base.OnCreate();
        connecting = transform.Find("searching").gameObject;
        connectingImg = transform.Find("searching/Image").GetComponent<Image>();
        bgImg = transform.Find("bg").GetComponent<Image>();
    }
    public override void OnShow( params object[] args)
    {
        base.OnShow(args);
        Refesh();
    }

    public void Refesh()
    {
        // The searching indicator is shown on every call, even when a search is already running
        // and no new one starts.
        connecting.SetActive(true);
        if (refeshTimer == null)
        {
            App.Ins.Phone.StartSearch();
            refeshTimer = App.Ins.Mono.Call(3.0f, () =>
            {
                connecting.SetActive(false);
                // Cleared before branching so that a retry chosen from the alert or the device
                // list can start a fresh search.
                refeshTimer = null;
                List<GameProvider> gameProviders = App.Ins.Phone.StopSearch();
                if (gameProviders.Count == 0)
                {
                    //查找不到设备
                    new AlertPanelSetting()
                    .SetLeftButton("确认", () =>
                    {
                        App.Ins.PanelMgr.Destroy(this);
                        App.Ins.PanelMgr.Show<MainPanel1>();
                    })
                    .SetRightButton("重新搜索", () =>
                    {
                        // The retry keeps this panel alive and reruns the search. The alert
                        // destroys itself after this callback.
                        this.Refesh();
                    })
                    .SetTitle("未搜索到连接")
                    .SetDescribe("1.请将手机和电视连接同一WLAN\n2.打开电视体感软件\n3.重试手机体感相机", TextAnchor.UpperLeft)
                    .SetDirection(AlertPanelDirection.Top)
                    .Show();
                }
                else if (gameProviders.Count == 1)
                {
                    //只有一个同wifi设备
                    App.Ins.Phone.ConnectProvider(0);
                    App.Ins.PanelMgr.Destroy(this);
                }
                else
                {
                    new DevicesPanelSetting()
                    .SetRefeshButtonOnClick(() => { Refesh(); })
                    .SetCancelButtonOnClick(() => { App.Ins.PanelMgr.Destroy(this); App.Ins.PanelMgr.Show<MainPanel1>(); })
                    .SetDeviceItemOnClick((int devideId) => { App.Ins.Phone.ConnectProvider(devideId); App.Ins.PanelMgr.Destroy(this); })
                    .SetProviders(gameProviders)
                    .Show();
                }
            }, null, false, false, null);
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }
}
