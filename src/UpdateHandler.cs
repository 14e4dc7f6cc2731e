/*
 * A service that starts the update check and answers its messages. A new version opens
 * DownloadPanel with the update log. A check error or a download error shows a top alert whose
 * retry button calls UpdateMgr.Start or StartDownload again.
 */
using UnityEngine;

public class UpdateHandler : BaseService
{
    public override void OnStart(params object[] args)
    {
        base.OnStart(args);

        // The handlers are registered before UpdateMgr.Start, so any message it sends, even at
        // once, finds its handler.
        App.Ins.Msg.Add<string>(UpdateMsg.NewVersion.ToString(), OnNewVersion);
        App.Ins.Msg.Add(UpdateMsg.Error.ToString(), OnError);
        App.Ins.Msg.Add(UpdateMsg.DownloadError.ToString(), OnDownloadError);

        App.Ins.UpdateMgr.Start();
    }

    private void OnDownloadComplete()
    {
    }

    private void OnDownloadError()
    {
        new AlertPanelSetting().SetCenterButton("重试", () =>
        {
            App.Ins.UpdateMgr.StartDownload();
        })
        .SetTitle("下载异常")
        .SetDescribe("请检查网络和存储，并尝试以下操作\n1.点击重试按钮\n2.重启手机软件\n3,重新扫描电视端软件上的二维码下载并安装")
        .SetDirection(AlertPanelDirection.Top)
        .Show();
    }

    private void OnDownloading(long pos, long len, float speed)
    {
    }

    private void OnError()
    {
        new AlertPanelSetting().SetCenterButton("重试", () =>
        {
            App.Ins.UpdateMgr.Start();
        })
        .SetTitle("版本获取异常")
        .SetDescribe("请检查网络，并重试！", TextAnchor.UpperCenter)
        .SetDirection(AlertPanelDirection.Top)
        .Show();
    }

    private void OnNoVersion()
    {
    }

    private void OnNewVersion(string updateLog)
    {
        App.Ins.PanelMgr.Show<DownloadPanel>(updateLog);
    }
}
