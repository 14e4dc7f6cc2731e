/*
 * Captures a detection camera's view each frame and hands the raw pixels to a native library,
 * along with the current rotation code. Init must run first: it finds the camera and sizes a
 * 720x1280 render texture, a byte buffer and a readback texture to match. Start launches the
 * OnFrame coroutine once, and Stop ends it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class PlayerDetecter
{
    [DllImport("native-lib-tt")]
    static extern void setData(ref byte data, int size, int width, int height, int rotation);

    private Camera camera;
    private RenderTexture targetRT;
    private RenderTextureDescriptor frameDesc;
    private byte[] buff;
    private Texture2D buffTex2D;

    private Task task;

    public void Init()
    {
        camera = GameObject.Find("App/PlayerDetect/Camera").GetComponent<Camera>();
        frameDesc = new RenderTextureDescriptor(720, 1280, RenderTextureFormat.ARGB32, 24);
        targetRT = RenderTexture.GetTemporary(frameDesc);
        // Each RGBA32 pixel takes four bytes, so 720*1280*4 = 3,686,400 bytes, which matches the
        // raw texture data and lets CopyTo succeed.
        buff = new byte[targetRT.width * targetRT.height * 4];
        buffTex2D = new Texture2D(targetRT.width, targetRT.height, TextureFormat.RGBA32, false, false);
    }

    public void Start()
    {
        if (task == null)
        {
            task = App.Ins.Mono.Call(OnFrame());
        }
    }

    public void Stop()
    {
        if (task != null)
        {
            task.Stop();
        }

        task = null;
    }

    private IEnumerator OnFrame()
    {
        WaitForEndOfFrame yielder = new WaitForEndOfFrame();

        while (true)
        {
            //协程等待渲染结束
            yield return yielder;

            RenderTexture act = RenderTexture.active;
            RenderTexture cam = camera.targetTexture;

            // ReadPixels copies from RenderTexture.active, so the target is made active before
            // rendering. The previous active texture and camera target are restored afterwards.
            RenderTexture.active = targetRT;
            camera.targetTexture = targetRT;
            camera.Render();

            //GPU->CPU
            buffTex2D.ReadPixels(new Rect(0, 0, targetRT.width, targetRT.height), 0, 0);
            buffTex2D.Apply();
            buffTex2D.GetRawTextureData<byte>().CopyTo(buff);
            setData(ref buff[0], buff.Length, targetRT.width, targetRT.height, App.Ins.Orientation.rotation);

            camera.targetTexture = cam;
            RenderTexture.active = act;
        }
    }
}
