/*
 * Checks a server for a newer app build and downloads the package. Start runs UpdateTask once.
 * UpdateTask shows a waiting panel and fetches a version number; if that number exceeds the one
 * from Init, it also fetches a change log. Results go out as UpdateMsg broadcasts: NewVersion with
 * the log text, NoVersion, or Error. Every outcome calls Stop, which cancels the task, disposes
 * the requests and broadcasts WaitingPanel.Destroy. StartDownload and Install handle the package
 * file separately, and download progress is broadcast as well.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Random = System.Random;

public class UpdateManager
{
    private Random random = new Random();

    private DownloadRequest downloadReq;

    private Task updateTask;

    private UnityWebRequest versionReq;

    private UnityWebRequest updateLogReq;

    /// <summary>
    /// Installed build number from Init, compared as an integer with the server's number.
    /// </summary>
    private int version;

    /// <summary>
    /// Becomes true only when the server reports no newer version.
    /// </summary>
    public bool done;

    /// <summary>
    /// Root URL of the update server, where version.txt, updateLog.txt and kuwan.apk are.
    /// </summary>
    public string root = "http://updates.example/kuwan/latest/";

    public void Init(int version)
    {
        this.version = version;
    }

    public void Start()
    {
        if (this.updateTask == null)
        {
            // The null check stops a second Start from running another check while one is active.
            this.updateTask = App.Ins.Mono.Call(this.UpdateTask());
        }
    }

    public void Stop()
    {
        // Stop is also called from inside UpdateTask on each outcome; it clears updateTask so that
        // Start can run a new check later.
        if (this.updateTask != null) this.updateTask.Stop();
        this.updateTask = null;

        if (this.updateLogReq != null)
        {
            this.updateLogReq.Abort();
            this.updateLogReq.Dispose();
        }

        this.updateLogReq = null;

        if (this.versionReq != null)
        {
            this.versionReq.Abort();
            this.versionReq.Dispose();
        }

        this.versionReq = null;

        App.Ins.Msg.Broadcast(WaitingPanel.Destroy);
    }

    public IEnumerator UpdateTask()
    {
        string error = null;
        App.Ins.PanelMgr.Show<WaitingPanel>();

        // The random query value makes each request URL differ, so no cached copy of an earlier
        // response matches it.
        this.versionReq = UnityWebRequest.Get(this.root + "version.txt?" + this.random.NextDouble());
        this.versionReq.timeout = 10;
        if (this.versionReq == null)
        {
            this.Error("Version : versionReq == null");
            yield break;
        }

        this.versionReq.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
        yield return this.versionReq.SendWebRequest();

        // A response counts as failed when its body is empty as well as on HTTP or network errors;
        // the logged message reports the first cause it finds.
        if (this.versionReq.downloadHandler == null ||
            string.IsNullOrEmpty(this.versionReq.downloadHandler.text) ||
            this.versionReq.isHttpError ||
            this.versionReq.isNetworkError ||
            !string.IsNullOrEmpty(this.versionReq.error))
        {
            this.Error("Version : " +
                       (this.versionReq.downloadHandler == null ? "versionReq.downloadHandler == null" :
                        string.IsNullOrEmpty(this.versionReq.downloadHandler.text) ? "string.IsNullOrEmpty(versionReq.downloadHandler.text) == true" :
                        this.versionReq.downloadHandler.text + " " +
                        this.versionReq.isHttpError + " " +
                        this.versionReq.isNetworkError + " " +
                        this.versionReq.error + " " +
                        this.versionReq.responseCode));
            yield break;
        }

        int serverVersion = 0;
        try
        {
            // The body must parse as an integer, with surrounding whitespace allowed; any other
            // text goes to Error with the exception details.
            serverVersion = int.Parse(this.versionReq.downloadHandler.text);
        }
        catch (Exception e)
        {
            error = e.ToString();
        }

        if (!string.IsNullOrEmpty(error))
        {
            this.Error(error);
            yield break;
        }

        // An equal or lower server number is treated as no update.
        if (this.version < serverVersion)
        {
            this.updateLogReq = UnityWebRequest.Get(this.root + "updateLog.txt?" + this.random.NextDouble());
            this.updateLogReq.timeout = 10;
            if (this.updateLogReq == null)
            {
                this.Error("UpdateLog : updateLogReq == null");
                yield break;
            }

            this.updateLogReq.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
            yield return this.updateLogReq.SendWebRequest();

            if (this.updateLogReq.downloadHandler == null ||
                string.IsNullOrEmpty(this.updateLogReq.downloadHandler.text) ||
                this.updateLogReq.isHttpError ||
                this.updateLogReq.isNetworkError ||
                !string.IsNullOrEmpty(this.updateLogReq.error))
            {
                this.Error("UpdateLog : " +
                           (this.updateLogReq.downloadHandler == null ? "updateLogReq.downloadHandler == null" :
                            string.IsNullOrEmpty(this.updateLogReq.downloadHandler.text) ? "string.IsNullOrEmpty(updateLogReq.downloadHandler.text) == true" :
                            this.updateLogReq.downloadHandler.text + " " +
                            this.updateLogReq.isHttpError + " " +
                            this.updateLogReq.isNetworkError + " " +
                            this.updateLogReq.error + " " +
                            this.updateLogReq.responseCode));
                yield break;
            }

            var updateLog = this.updateLogReq.downloadHandler.text;

            // Stop runs before the broadcast, so listeners already see the check finished.
            this.Stop();

            Debug.Log("Update NewVersion");
            App.Ins.Msg.Broadcast(UpdateMsg.NewVersion.ToString(), updateLog);
        }
        else
        {
            this.Stop();

            Debug.Log("Update NoVersion");
            this.done = true;
            App.Ins.Msg.Broadcast(UpdateMsg.NoVersion.ToString());
        }
    }

    private void Error(string str)
    {
        this.Stop();

        Debug.LogError("Update Error : " + str);
        App.Ins.Msg.Broadcast(UpdateMsg.Error.ToString());
    }

    /// <summary>
    /// Formats a byte count with two decimals in 1024-based units. For example, 1536 gives 1.50KB,
    /// 1048576 gives 1.00MB and 500 gives 500.00B.
    /// </summary>
    public string Convert(long val)
    {
        if (val >= 1048576)
        {
            return String.Format("{0:f2}MB", (val * 1f) / 1048576);
        }
        else if (val >= 1024)
        {
            return String.Format("{0:f2}KB", (val * 1f) / 1024);
        }

        return String.Format("{0:f2}B", val);
    }

    public void Install()
    {
        // Installs the file that StartDownload writes to the temporary cache path.
        App.Ins.AndroidUtils.InstallApkFromFile(Application.temporaryCachePath + "/kuwan.apk");
    }

    public void StartDownload()
    {
        // Each finishing callback calls StopDownload before broadcasting, so downloadReq is
        // already cleared when listeners react.
        downloadReq = new DownloadRequest
        {
            url = this.root + "kuwan.apk",
            file = Application.temporaryCachePath + "/kuwan.apk",
            onComplete = () =>
            {
                Debug.Log("Download Complete");
                StopDownload();
                App.Ins.Msg.Broadcast(UpdateMsg.DownloadComplete.ToString());
            },
            onError = error =>
            {
                Debug.LogError("Download Error : " + error);
                StopDownload();
                App.Ins.Msg.Broadcast(UpdateMsg.DownloadError.ToString());
            },
            onUpdate = (pos, len, speed) =>
            {
                // Speed is cast to long for formatting, which drops fractions of a byte.
                Debug.Log("Download : Pos : " + Convert(pos) + " Len : " + Convert(len) + " Speed : " + Convert((long)speed) + "/s");
                App.Ins.Msg.Broadcast(UpdateMsg.Downloading.ToString(), pos, len, speed);
            }
        };
        downloadReq.Start();
    }

    public void StopDownload()
    {
        if (downloadReq != null)
        {
            downloadReq.Stop();
        }

        downloadReq = null;
    }
}
