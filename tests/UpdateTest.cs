/*
 * Tests the update check and the APK download against LocalServer, a small HTTP server the test
 * controls. StartUpdate writes version.txt and updateLog.txt, optionally starts the server, and
 * starts the app with updates on at version 1. A server version of 1 ends the check, 2 opens the
 * download panel, and a stopped server gives an error alert. While the check runs, the main
 * screen's block overlay holds back the phone search. server.handle lets a test answer a request
 * itself, and server.requests records each method and path so tests can count what the app
 * fetched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>An HTTP server on 127.0.0.1 serving the files of a temp folder; handle, when set, may answer a request first.</summary>
public sealed class LocalServer : IDisposable
{
    /// <summary>
    /// Each server gets its own uniquely named temp folder.
    /// </summary>
    public readonly string dir = Path.Combine(Path.GetTempPath(), "mc-server-" + Guid.NewGuid().ToString("N"));
    public readonly string root;
    public Func<HttpListenerContext, bool> handle;
    public readonly List<string> requests = new List<string>();
    private readonly HttpListener listener = new HttpListener();

    public LocalServer()
    {
        Directory.CreateDirectory(dir);
        // Binding port 0 lets the OS pick a free loopback port; it is read and released, then used
        // for the listener prefix.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(root);
    }

    public LocalServer Start()
    {
        listener.Start();
        // Accepts on a background thread and answers each request on the thread pool, so a handle
        // that blocks, as in the download test, does not hold up other requests.
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext c;
                // GetContext throws once Dispose closes the listener, which ends the loop.
                try { c = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // Errors while answering are dropped, leaving the client to fail on its own.
                    try { Answer(c); } catch (Exception) { }
                });
            }
        }) { IsBackground = true }.Start();
        return this;
    }

    public void Write(string name, string text) => Write(name, System.Text.Encoding.UTF8.GetBytes(text));

    public void Write(string name, byte[] data)
    {
        string path = Path.Combine(dir, name);
        // Creates subfolders when the name contains a path.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    private void Answer(HttpListenerContext c)
    {
        // Recorded before handle runs, so requests a handle answers are counted too, as in "HEAD
        // /kuwan.apk".
        lock (requests) requests.Add(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath);
        // A handle returning true has written the whole response; false falls through to serving
        // the file.
        if (handle != null && handle(c)) return;
        string path = Path.Combine(dir, c.Request.Url.AbsolutePath.TrimStart('/'));
        if (!File.Exists(path))
        {
            c.Response.StatusCode = 404;
            c.Response.Close();
            return;
        }
        byte[] data = File.ReadAllBytes(path);
        // Content-Length is set for HEAD too, so HEAD reports the size without a body.
        c.Response.ContentLength64 = data.Length;
        if (c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(data, 0, data.Length);
        c.Response.Close();
    }

    public void Dispose()
    {
        // Closing ends the accept loop; a folder that cannot be deleted is left behind.
        listener.Close();
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}

public class UpdateTest : AppTest
{
    const string Popup = "App/UI/Canvas/Panel/Popup/";
    const string Download = Popup + "DownloadPanel(Clone)/";
    const string Alert = Popup + "AlertPanel(Clone)/bg/";
    const string Main = "App/UI/Canvas/Panel/Full/MainPanel2(Clone)/";
    /// <summary>
    /// xUnit builds a new test object per test, so each test gets its own server.
    /// </summary>
    readonly LocalServer server = new LocalServer();

    static bool Shown(string path) => GameObject.Find(path) != null;

    static string Text(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;

    App StartUpdate(int serverVersion, bool serverUp = true)
    {
        server.Write("version.txt", serverVersion.ToString());
        server.Write("updateLog.txt", "1. 新的特效");
        // With serverUp false the listener is not started, so the version request fails.
        if (serverUp) server.Start();
        return Start(new Scene.Options { update = true, version = 1, server = server.root });
    }

    [Fact]
    public void SameVersionClearsTheOverlayAndConnects()
    {
        StartUpdate(1);
        Host.Step();
        // The waiting popup and the block overlay stay up until the check ends, and the search has
        // not started.
        Assert.True(Shown(Popup + "WaitingPanel(Clone)/waiting"));
        Assert.True(Shown(Main + "block"));
        Assert.False(Logged("Phone StartSearch"));

        Assert.True(StepUntil(() => !Shown(Main + "block")));
        Assert.False(Shown(Popup + "WaitingPanel(Clone)"));
        Assert.True(Logged("Update NoVersion"));
        Assert.Equal("连接中", Text(Main + "dialog/LaunchFragment(Clone)/btn_connect/Text"));
        Assert.True(StepUntil(() => Logged("Phone StartSearch")));
        Assert.Contains("GET /version.txt", server.requests);
        // With the same version the app fetches version.txt but never the update log.
        Assert.DoesNotContain("GET /updateLog.txt", server.requests);
    }

    [Fact]
    public void NewerVersionDownloadsWithProgressAndInstalls()
    {
        // 300000 seeded random bytes, so the saved file can be compared byte for byte.
        byte[] apk = new byte[300000];
        new System.Random(1).NextBytes(apk);
        server.Write("kuwan.apk", apk);
        // The APK comes in two halves, each held until the test has seen its progress.
        ManualResetEventSlim half = new ManualResetEventSlim(), rest = new ManualResetEventSlim();
        // Only the GET of the APK is intercepted; its HEAD falls through to the file, which
        // reports 300000 bytes.
        server.handle = c =>
        {
            if (c.Request.HttpMethod != "GET" || c.Request.Url.AbsolutePath != "/kuwan.apk") return false;
            c.Response.SendChunked = true;
            c.Response.OutputStream.Write(apk, 0, apk.Length / 2);
            c.Response.OutputStream.Flush();
            // Waits up to 10 s for the test to see 50% before sending the rest.
            half.Wait(TimeSpan.FromSeconds(10));
            c.Response.OutputStream.Write(apk, apk.Length / 2, apk.Length - apk.Length / 2);
            c.Response.OutputStream.Flush();
            rest.Wait(TimeSpan.FromSeconds(10));
            c.Response.Close();
            return true;
        };
        StartUpdate(2);

        Assert.True(StepUntil(() => Shown(Download + "sv_logs")));
        Assert.Equal("1. 新的特效", Text(Download + "sv_logs/Viewport/Content"));
        Assert.False(Shown(Popup + "WaitingPanel(Clone)"));
        // Before the update tap the panel shows the log but neither progress nor the install
        // button.
        Assert.False(Shown(Download + "progress"));
        Assert.False(Shown(Download + "btn_install"));

        Tap(Download + "btn_update");
        Assert.False(Shown(Download + "btn_update"));
        // After the first half, 150000 of 300000 bytes shows 50% and a fill of 0.5.
        Assert.True(StepUntil(() => Text(Download + "progress/txt_progress") == "50%"));
        Assert.Equal(0.5f, GameObject.Find(Download + "progress/img_progress").GetComponent<UnityEngine.UI.Image>().fillAmount);
        half.Set();
        Assert.True(StepUntil(() => Text(Download + "progress/txt_progress") == "100%"));
        // Reaching 100% is not enough: the install button waits until the response is closed.
        Assert.False(Shown(Download + "btn_install"));
        rest.Set();
        Assert.True(StepUntil(() => Shown(Download + "btn_install")));
        Assert.False(Shown(Download + "progress"));

        Tap(Download + "btn_install");
        Assert.True(Logged("Phone installApk " + Application.temporaryCachePath + "/kuwan.apk " + apk.Length + " bytes"));
        Assert.Equal(apk, File.ReadAllBytes(Application.temporaryCachePath + "/kuwan.apk"));
    }

    [Fact]
    public void ServerDownShowsAnAlertWhoseRetryChecksAgain()
    {
        StartUpdate(1, false);
        // With the server down, the version check ends in an alert.
        Assert.True(StepUntil(() => Shown(Alert + "txt_title")));
        Assert.Equal("版本获取异常", Text(Alert + "txt_title"));
        Assert.Equal("重试", Text(Alert + "btn_center/Text"));
        Assert.False(Shown(Popup + "WaitingPanel(Clone)"));
        Assert.True(Shown(Main + "block"));

        // The server is started before the retry, so the retry's check succeeds.
        server.Start();
        Tap(Alert + "btn_center");
        Assert.False(Shown(Popup + "AlertPanel(Clone)"));
        Assert.True(StepUntil(() => !Shown(Main + "block")));
        Assert.True(Logged("Update NoVersion"));
    }

    [Fact]
    public void MissingApkShowsAnAlertWhoseRetryDownloadsAgain()
    {
        StartUpdate(2);
        Assert.True(StepUntil(() => Shown(Download + "btn_update")));
        Tap(Download + "btn_update");
        Assert.True(StepUntil(() => Shown(Alert + "txt_title")));
        Assert.Equal("下载异常", Text(Alert + "txt_title"));
        // The download begins with a HEAD request; the missing file's 404 fails it at that step.
        Assert.True(Logged("Download Error : Head"));

        server.Write("kuwan.apk", new byte[1000]);
        Tap(Alert + "btn_center");
        Assert.True(StepUntil(() => Shown(Download + "btn_install")));
        Assert.Equal(1000, new System.IO.FileInfo(Application.temporaryCachePath + "/kuwan.apk").Length);
        // The retry redid only the download: one version fetch, two HEAD requests.
        Assert.Single(server.requests.FindAll(r => r == "GET /version.txt"));
        Assert.Equal(2, server.requests.FindAll(r => r == "HEAD /kuwan.apk").Count);
    }

    [Fact]
    public void CloseSkipsTheUpdate()
    {
        StartUpdate(2);
        Assert.True(StepUntil(() => Shown(Download + "bg/btn_close")));
        Assert.True(Shown(Main + "block"));
        Assert.False(Logged("Phone StartSearch"));

        // Closing skips the update, lifts the block and lets the connect search start.
        Tap(Download + "bg/btn_close");
        Assert.False(Shown(Download));
        Assert.False(Shown(Main + "block"));
        Assert.Equal("连接中", Text(Main + "dialog/LaunchFragment(Clone)/btn_connect/Text"));
        Assert.True(Logged("跳过更新"));
    }

    [Fact]
    public void DownloadFailsWhenTheBodyIsShorterThanContentLength()
    {
        server.handle = c =>
        {
            // HEAD claims 2000 bytes but GET sends 1000, so the download ends short and reports
            // "pos < len".
            c.Response.ContentLength64 = c.Request.HttpMethod == "HEAD" ? 2000 : 1000;
            if (c.Request.HttpMethod == "GET") c.Response.OutputStream.Write(new byte[1000], 0, 1000);
            c.Response.Close();
            return true;
        };
        server.Start();
        // The DownloadRequest is built directly, not through the update flow.
        Start();
        string error = null;
        bool complete = false;
        new DownloadRequest
        {
            url = server.root + "kuwan.apk",
            file = Application.temporaryCachePath + "/kuwan.apk",
            onComplete = () => complete = true,
            onError = e => error = e
        }.Start();

        Assert.True(StepUntil(() => error != null));
        Assert.Equal("pos < len", error);
        Assert.False(complete);
    }

    public override void Dispose()
    {
        // The server is closed before the harness disposes the app.
        server.Dispose();
        base.Dispose();
    }
}
