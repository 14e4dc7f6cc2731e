/*
 * Popup that drives an app update. OnShow shows the log text from the first argument and
 * subscribes to the download messages, and OnHide unsubscribes. The update button swaps itself for
 * the progress bar and starts the download. Progress messages fill the bar, the complete message
 * swaps the bar for the install button, and the no-version message destroys the panel. Closing
 * stops the update, marks it done and broadcasts the no-version message, which this panel's own
 * handler answers by destroying the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 下载界面
/// </summary>
public class DownloadPanel : BasePanel
{
    public override PanelLevel level { get { return PanelLevel.Popup; } }
    public override string path { get { return "Prefabs/Panels/DownloadPanel"; } }

    private Text progressTxt;
    private Image progressImg;
    private GameObject update;
    private GameObject install;
    private GameObject progress;
    public override void OnCreate()
    {
        base.OnCreate();
        update = transform.Find("btn_update").gameObject;
        install = transform.Find("btn_install").gameObject;
        progress = transform.Find("progress").gameObject;
        progressImg = transform.Find("progress/img_progress").GetComponent<Image>();
        progressTxt = transform.Find("progress/txt_progress").GetComponent<Text>();
        transform.Find("btn_update").GetComponent<Button>().onClick.AddListener(() =>
        {
            update.SetActive(false);
            progress.SetActive(true);
            App.Ins.UpdateMgr.StartDownload();
            App.Ins.Umeng.Event(MyUMEvent.KW_Event_Update, MyUMKey.KW_Key_Action, "选择更新");
        });
        transform.Find("btn_install").GetComponent<Button>().onClick.AddListener(() =>
        {
            App.Ins.UpdateMgr.Install();
            App.Ins.Umeng.Event(MyUMEvent.KW_Event_Update, MyUMKey.KW_Key_Action, "安装更新");
        });

        transform.Find("bg/btn_close").GetComponent<Button>().onClick.AddListener(() =>
        {
            App.Ins.UpdateMgr.StopDownload();
            App.Ins.UpdateMgr.Stop();
            // Set before the broadcast so that listeners such as MainPanel1 see the update as
            // finished when they handle the message.
            App.Ins.UpdateMgr.done = true;
            App.Ins.Msg.Broadcast(UpdateMsg.NoVersion.ToString());
            App.Ins.Umeng.Event(MyUMEvent.KW_Event_Update, MyUMKey.KW_Key_Action, "跳过更新");
        });
    }

    public override void OnShow(params object[] args)
    {
        base.OnShow(args);
        string logInfo = args[0] as string;
        transform.Find("sv_logs/Viewport/Content").GetComponent<Text>().text = logInfo;
        // Each Add here is paired with a Remove in OnHide, so the handlers do not outlive the
        // panel.
        App.Ins.Msg.Add<long, long, float>(UpdateMsg.Downloading.ToString(), OnDownloading);
        App.Ins.Msg.Add(UpdateMsg.DownloadComplete.ToString(), OnComplete);
        App.Ins.Msg.Add(UpdateMsg.NoVersion.ToString(), OnNoVersion);
        App.Ins.Umeng.Event(MyUMEvent.KW_Event_PageView, MyUMKey.KW_Key_Name, "更新界面");
    }

    private void OnNoVersion()
    {
        App.Ins.PanelMgr.Destroy(this);
    }

    private void OnComplete()
    {
        install.SetActive(true);
        progress.SetActive(false);
    }

    private void OnError()
    {

    }

    private void OnDownloading(long pos, long len, float speed)
    {
        // Fill is the fraction of bytes received. For example, pos 512 of len 2048 gives a fill of
        // 0.25 and the text "25%". The percentage is truncated, so 0.999 shows "99%".
        progressImg.fillAmount = (float)pos / len;
        progressTxt.text = (int)((float)pos / len * 100) + "%";
    }

    public override void OnHide()
    {
        base.OnHide();
        App.Ins.Msg.Remove<long, long, float>(UpdateMsg.Downloading.ToString(), OnDownloading);
        App.Ins.Msg.Remove(UpdateMsg.DownloadError.ToString(), OnError);
        App.Ins.Msg.Remove(UpdateMsg.DownloadComplete.ToString(), OnComplete);
        App.Ins.Msg.Remove(UpdateMsg.NoVersion.ToString(), OnNoVersion);
    }


}
