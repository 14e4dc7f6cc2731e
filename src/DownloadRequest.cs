/*
 * Downloads a URL to a local file in a coroutine. A HEAD request reads Content-Length and the
 * target file is recreated. A ranged GET then streams chunks straight into a FileStream through
 * CustomDownloadHandlerScript. The chunk callback advances pos, while the coroutine loop checks
 * for request errors each frame and reports progress and speed through onUpdate. Complete and
 * Error both call Stop first, which aborts and disposes both requests and closes the file, and
 * then raise onComplete or onError. Callers set url and file before calling Start.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadRequest
{
	public string url;
	public string file;
	public Action onComplete;
	public Action<long, long, float> onUpdate;
	public Action<string> onError;
	/// <summary>
	/// Handle for the running ReqTask coroutine; while it is non-null, Start does not launch a
	/// second one.
	/// </summary>
	private Task reqTask;
	private UnityWebRequest head;
	private UnityWebRequest body;
	private FileStream fs;
	/// <summary>
	/// Bytes written so far, read from the file length after each write.
	/// </summary>
	private long pos;
	/// <summary>
	/// Total size, taken from the HEAD response's Content-Length.
	/// </summary>
	private long len;
	private float speed;
	/// <summary>
	/// Elapsed seconds and pos at the last speed sample; speed is measured against these.
	/// </summary>
	private float lastTime;
	private long lastPos;
	private float startTime;
	/// <summary>
	/// Minimum number of seconds between speed samples and onUpdate calls.
	/// </summary>
	private float sampleTime = 0.5f;
	private System.Random random = new System.Random();

	public void Start()
	{
		// The start time is reset on every call, even when a download is already running.
		this.startTime = Time.realtimeSinceStartup;
		if (this.reqTask == null)
		{
			this.reqTask = App.Ins.Mono.Call(this.ReqTask());
		}
	}

	public void Stop()
	{
		if (this.reqTask != null)
		{
			this.reqTask.Stop();
		}
		// Every field is nulled, so Stop can be called more than once and Start can begin again
		// afterwards.
		this.reqTask = null;
		if (this.head != null)
		{
			this.head.Abort();
			this.head.Dispose();
		}
		this.head = null;
		if (this.body != null)
		{
			this.body.Abort();
			this.body.Dispose();
		}
		this.body = null;
		if (this.fs != null)
		{
			this.fs.Close();
			this.fs.Dispose();
		}
		this.fs = null;
	}

	private void Complete()
	{
		this.Stop();
		UnityEngine.Debug.Log("Download Complete");
		if (this.onComplete != null)
		{
			this.onComplete();
		}
	}

	private void Error(string error)
	{
		this.Stop();
		UnityEngine.Debug.LogError("Download Error : " + error);
		if (this.onError != null)
		{
			this.onError(error);
		}
	}

	public IEnumerator ReqTask()
	{
		string error = null;
		// A random number is appended so that each request URL differs; timeout is in seconds.
		this.head = UnityWebRequest.Head(this.url + "?" + this.random.NextDouble());
		this.head.timeout = 10;
		if (this.head == null)
		{
			this.Error("Head : head == null");
			yield break;
		}
		this.head.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
		yield return this.head.SendWebRequest();
		if (this.head.isHttpError || this.head.isNetworkError || !string.IsNullOrEmpty(this.head.error))
		{
			this.Error("Head : " + this.head.isHttpError.ToString() + " " + this.head.isNetworkError.ToString() + " " + this.head.error + " " + this.head.responseCode);
			yield break;
		}
		string contentLength = this.head.GetResponseHeader("Content-Length");
		if (string.IsNullOrEmpty(contentLength))
		{
			this.Error("Head : head.GetResponseHeader(Content - Length) == null");
			yield break;
		}
		try
		{
			// long.Parse throws on a non-numeric header; the catch block turns that into an Error
			// call.
			this.len = long.Parse(contentLength);
			string directory = Path.GetDirectoryName(this.file);
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			// Any existing file is deleted, so the new stream is empty and pos starts at 0.
			if (File.Exists(this.file))
			{
				File.Delete(this.file);
			}
			this.fs = new FileStream(this.file, FileMode.OpenOrCreate, FileAccess.Write);
			this.pos = this.fs.Length;
		}
		catch (Exception ex)
		{
			error = ex.ToString();
		}
		if (!string.IsNullOrEmpty(error))
		{
			this.Error(error);
			yield break;
		}
		// When Content-Length is 0, no GET is sent and the download completes at once.
		if (this.pos < this.len)
		{
			try
			{
				this.fs.Seek(this.pos, SeekOrigin.Begin);
			}
			catch (Exception ex)
			{
				error = ex.ToString();
			}
			if (!string.IsNullOrEmpty(error))
			{
				this.Error(error);
				yield break;
			}
			this.body = UnityWebRequest.Get(this.url + "?" + this.random.NextDouble());
			this.body.timeout = 10;
			if (this.body == null)
			{
				this.Error("Body : body == null");
				yield break;
			}
			this.body.certificateHandler = new AcceptAllCertificatesSignedWithASpecificPublicKey();
			this.body.downloadHandler = new CustomDownloadHandlerScript
			{
				onReceiveData = delegate(byte[] buffer, int dataLength)
				{
					if (this.body.isHttpError || this.body.isNetworkError || !string.IsNullOrEmpty(this.body.error))
					{
						this.Error("Body : " + this.body.isHttpError.ToString() + " " + this.body.isNetworkError.ToString() + " " + this.body.error + " " + this.body.responseCode);
						return false;
					}
					try
					{
						this.fs.Write(buffer, 0, dataLength);
						this.pos = this.fs.Length;
					}
					catch (Exception ex)
					{
						error = ex.ToString();
					}
					if (!string.IsNullOrEmpty(error))
					{
						this.Error(error);
						return false;
					}
					return true;
				},
				onCompleteContent = delegate
				{
					// Reaching the end with fewer bytes than Content-Length counts as a failure.
					if (this.pos < this.len)
					{
						this.Error("pos < len");
						return;
					}
					this.Complete();
				}
			};
			// Asks for the bytes from pos to the end of the resource.
			this.body.SetRequestHeader("Range", "bytes=" + this.pos + "-");
			this.body.SendWebRequest();
			// The loop exits only through the error branch. On success, onCompleteContent calls
			// Complete, whose Stop calls reqTask.Stop.
			for (;;)
			{
				if (this.body.isHttpError || this.body.isNetworkError || !string.IsNullOrEmpty(this.body.error))
				{
					this.Error("Body : " + this.body.isHttpError.ToString() + " " + this.body.isNetworkError.ToString() + " " + this.body.error + " " + this.body.responseCode);
					yield break;
				}
				float elapsed = Time.realtimeSinceStartup - this.startTime;
				float interval = elapsed - this.lastTime;
				long received = this.pos - this.lastPos;
				if (interval > this.sampleTime)
				{
					// For example, 300000 bytes over 0.6 s gives a speed of 500000 bytes per
					// second.
					this.speed = received / interval;
					this.lastTime = elapsed;
					this.lastPos = this.pos;
					if (this.onUpdate != null)
					{
						this.onUpdate(this.pos, this.len, this.speed);
					}
				}
				yield return null;
			}
		}
		this.Complete();
	}

	/// <summary>
	/// Speed is truncated to whole bytes per second before formatting.
	/// </summary>
	public string GetSpeed()
	{
		return this.Convert((long)this.speed);
	}

	public string GetPos()
	{
		return this.Convert(this.pos);
	}

	public string GetLen()
	{
		return this.Convert(this.len);
	}

	/// <summary>
	/// For example, 1572864 gives 1.50MB, 2048 gives 2.00KB and 512 gives 512.00B.
	/// </summary>
	public string Convert(long val)
	{
		if (val >= 1048576L)
		{
			return string.Format("{0:f2}MB", val * 1f / 1048576f);
		}
		if (val >= 1024L)
		{
			return string.Format("{0:f2}KB", val / 1024f);
		}
		return string.Format("{0:f2}B", val);
	}
}
