using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 监听 相机连接异常 等事件
/// </summary>
public class ImiPhoneHandler : BaseService
{
    /// <summary>
    /// Subscribes to the phone's disconnect and error messages. Both show the same connection
    /// alert.
    /// </summary>
    public override void OnStart(params object[] args)
    {
        base.OnStart(args);

        App.Ins.Msg.Add(ImiPhoneMsg.Disconnect.ToString(), OnDisconnect);
        App.Ins.Msg.Add<int, string>(ImiPhoneMsg.Catch.ToString(), OnError);
    }

#region 相机接口提示

    /// <summary>
    /// Every code gets the same alert. The alert turns sideways while a playing panel is shown,
    /// and stays upright otherwise.
    /// </summary>
    private void OnError(int code, string msg)
    {
        //code    状态码：
        //r 	连接成功
        //e	    打开相机设备失败
        //c	    未识别到相机设备
        //wl	检测不到网络连通性，请检查网络
        //wc	请打开相机服务
        //fc	无法获取相机服务地址，请检查电视和手机是否接入同一网络
        //tt	相机服务响应超时
        //a	预览请求已授权
        //u	预览请求未授权
        //f	连接失败
        //d	连接断开

        new AlertPanelSetting()
            .SetCenterButton("确认", () =>
            {
                //重新连接
                App.Ins.Phone.Start();

                // After the connection restarts, all panels are cleared so that the main panel is
                // the only one shown.
                App.Ins.PanelMgr.DestroyAll();
                App.Ins.PanelMgr.Show<MainPanel2>();
            })
            .SetTitle("连接异常")
            .SetDescribe("1.请将手机和电视连接同一WLAN\n2.打开电视体感软件\n3.重试手机体感相机")
            .SetDirection(IsPlaying() ? AlertPanelDirection.Horizontal : AlertPanelDirection.Vertical)
            .Show();
    }

    /// <summary>
    /// Unlike OnError, confirming here only returns to the main panel. The phone connection is not
    /// restarted.
    /// </summary>
    private void OnDisconnect()
    {
        new AlertPanelSetting()
            .SetCenterButton("确认", () =>
            {
                App.Ins.PanelMgr.DestroyAll();
                App.Ins.PanelMgr.Show<MainPanel2>();
            })
            .SetTitle("连接异常")
            .SetDescribe("1.请将手机和电视连接同一WLAN\n2.打开电视体感软件\n3.重试手机体感相机")
            .SetDirection(IsPlaying() ? AlertPanelDirection.Horizontal : AlertPanelDirection.Vertical)
            .Show();
    }

#endregion

    /// <summary>
    /// True while a PlayingPanel1 is among the shown panels. The type must match exactly, so
    /// subclasses do not count.
    /// </summary>
    private bool IsPlaying()
    {
        var panels = App.Ins.PanelMgr.shows;
        for (int i = 0; i < panels.Count; i++)
        {
            if (panels[i].GetType() == typeof(PlayingPanel1))
            {
                return true;
            }
        }
        return false;
    }
}
