using System;
using System.IO;
using NatCorder;
using NatCorder.Clocks;
using NatCorder.Inputs;
using UnityEngine;

/// <summary>
/// 录制器
/// 如果发生以下错误：
/// Copied frame instead of blitting as we are using a depth or MSAA buffer
/// blitting depth/MSAA surfaces is not supported by default as it requires OpenGLES 3.0
/// 解决方法为，低效的：
/// CameraInput.AVRecorderBehaviour.USE_SLOW_READBACK = true
/// 或者找到Libraries/Scripts/Inputs/CameraInput.cs 297行：
/// if (USE_SLOW_READBACK)
/// 手动代码修改为 if (true)
/// </summary>
public class Replay
{
    private AudioSource audioSource;
    private IMediaRecorder videoRecorder;
    private IClock recordingClock;
    private AudioInput audioInput;
    private CameraInput cameraInput;
    private Camera camera;
    private bool isRecording;

    /// <summary>
    /// 相册目录，录制的视频拷贝到这里
    /// </summary>
    public string gallery = "/storage/emulated/0/DCIM/Camera/酷玩";

    private void OnReplay(string path)
    {
        Debug.Log("Saved recording to: " + path);

        try
        {
            // 拷贝到已有相册
            string dst = gallery;

            if (!Directory.Exists(dst))
            {
                Directory.CreateDirectory(dst);
            }

            string dstFile = dst + "/" + Path.GetFileName(path);

            // An existing file with the same name is replaced.
            if (File.Exists(dstFile))
            {
                File.Delete(dstFile);
            }

            if (File.Exists(path))
            {
                File.Copy(path, dstFile);
            }

            // The temporary recording is removed only after the copy; if the copy throws, the
            // catch keeps the source.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // 扫描相册
            App.Ins.Phone.ScanGallery(dstFile);
        }
        catch (Exception e)
        {
            Debug.LogError("Replay OnReplay " + e);
        }
    }

    public void Init()
    {
        camera = GameObject.Find("App/PlayerEffect/Camera").GetComponent<Camera>();
        audioSource = new GameObject("Replay").AddComponent<AudioSource>();
    }

    public void Start()
    {
        if (isRecording)
        {
            return;
        }

        // 检测录制
        if (Microphone.IsRecording(null))
        {
            return;
        }

        // 开启麦克风
        audioSource.clip = Microphone.Start(null, true, 60, 48000);
        audioSource.timeSamples = Microphone.GetPosition(null);
        audioSource.loop = true;
        audioSource.Play();

        // 初始化时钟
        recordingClock = new RealtimeClock();

        // 初始化录制器
        // 视频码率最高不超过5909760
        // 手机需要API >= 26
        videoRecorder = new MP4Recorder(720, 1280, 30, AudioSettings.outputSampleRate,
            (int)AudioSettings.speakerMode, OnReplay, 5909760, 3);

        // 初始化输入
        cameraInput = new CameraInput(videoRecorder, recordingClock, new Camera[] { camera });
        // Both inputs share one clock so audio and video timestamps line up.
        audioInput = new AudioInput(videoRecorder, recordingClock, audioSource, true);

        // 录制
        isRecording = true;
        Debug.Log("StartRecord");
    }

    public void Stop()
    {
        if (!isRecording)
        {
            return;
        }

        // If the microphone already stopped on its own, the recording is still ended.
        if (Microphone.IsRecording(null))
        {
            // 关闭麦克风
            Microphone.End(null);
        }

        audioSource.Stop();

        // 结束录制
        cameraInput.Dispose();
        audioInput.Dispose();
        videoRecorder.Dispose();
        Debug.Log("StopRecord");
        isRecording = false;
    }
}
