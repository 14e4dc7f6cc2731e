// Stand-in for Unity's web requests over the framework's HttpClient; callbacks and results land on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Threading;

namespace UnityEngine.Networking
{
    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        internal bool Validate(byte[] certificateData) => ValidateCertificate(certificateData);
        public void Dispose() { }
    }

    public class DownloadHandler : IDisposable
    {
        protected readonly MemoryStream received = new MemoryStream();
        public byte[] data => received.ToArray();
        public string text => System.Text.Encoding.UTF8.GetString(received.ToArray());

        internal virtual bool OnData(byte[] chunk, int length)
        {
            received.Write(chunk, 0, length);
            return true;
        }

        internal virtual void OnComplete() { }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Gets each chunk through ReceiveData, then CompleteContent; false from ReceiveData aborts.</summary>
    public class DownloadHandlerScript : DownloadHandler
    {
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }
        internal override bool OnData(byte[] chunk, int length) => ReceiveData(chunk, length);
        internal override void OnComplete() => CompleteContent();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public string url;
        public string method;
        public int timeout;
        public DownloadHandler downloadHandler;
        public CertificateHandler certificateHandler;

        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public long responseCode { get; private set; }
        public string error { get; private set; }

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool aborted;

        private UnityWebRequest(string url, string method, DownloadHandler handler)
        {
            this.url = url;
            this.method = method;
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD", null);

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out string v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Each call starts another send with no check, unlike Unity, which throws when the
            // same request is sent a second time.
            System.Threading.Tasks.Task.Run(Send);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        private async System.Threading.Tasks.Task Send()
        {
            SocketsHttpHandler handler = new SocketsHttpHandler();
            // A certificate handler decides about https servers; without one the system's check applies.
            if (certificateHandler != null)
                handler.SslOptions.RemoteCertificateValidationCallback = (s, cert, chain, errors) => cert != null && certificateHandler.Validate(cert.GetRawCertData());
            try
            {
                using (HttpClient client = new HttpClient(handler))
                {
                    // A timeout of zero or less leaves HttpClient's own default of 100 seconds in
                    // place, unlike Unity, where zero means the request never times out.
                    if (timeout > 0) client.Timeout = TimeSpan.FromSeconds(timeout);
                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                    foreach (KeyValuePair<string, string> h in requestHeaders) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        Engine.Post(() =>
                        {
                            if (aborted) return;
                            foreach (var h in response.Headers) responseHeaders[h.Key] = string.Join(",", h.Value);
                            foreach (var h in response.Content.Headers) responseHeaders[h.Key] = string.Join(",", h.Value);
                            responseCode = (long)response.StatusCode;
                            if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        });
                        if (downloadHandler != null)
                        {
                            Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token);
                            byte[] buffer = new byte[64 * 1024];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                            {
                                byte[] chunk = new byte[n];
                                Array.Copy(buffer, chunk, n);
                                Engine.Post(() =>
                                {
                                    if (!aborted && !downloadHandler.OnData(chunk, chunk.Length)) Abort();
                                });
                            }
                        }
                    }
                }
                Engine.Post(() =>
                {
                    if (aborted) return;
                    downloadHandler?.OnComplete();
                    isDone = true;
                });
            }
            catch (Exception e)
            {
                Engine.Post(() =>
                {
                    if (aborted) return;
                    isNetworkError = true;
                    error = e is OperationCanceledException ? "Request timeout" : e.GetBaseException().Message;
                    isDone = true;
                });
            }
        }

        public void Abort()
        {
            if (isDone) return;
            aborted = true;
            cancel.Cancel();
            isNetworkError = true;
            error = "Request aborted";
            isDone = true;
        }

        public void Dispose() => Abort();
    }
}

namespace UnityEngine
{
    /// <summary>Reads a file: a jar:file://dataPath!/assets/ URL is the streaming assets folder, as on the phone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string text { get; } = "";
        public override bool keepWaiting => false;

        public WWW(string url)
        {
            string jar = "jar:file://" + Application.dataPath + "!/assets";
            string path = url.StartsWith(jar) ? Application.streamingAssetsPath + url.Substring(jar.Length)
                : url.StartsWith("file://") ? url.Substring("file://".Length) : null;
            if (path != null && File.Exists(path)) text = File.ReadAllText(path);
        }

        public void Dispose() { }
    }
}
