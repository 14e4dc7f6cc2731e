/*
 * Streams the front camera into two RawImages found by scene path. Init must run before Start,
 * since PlayTask assigns the texture only to the images collected there. PlayTask requests camera
 * permission and waits until it is granted. It opens the first front-facing device that lists
 * resolutions, then waits for the real frame size before setting a preview material and an aspect
 * ratio on each image. Stop ends the coroutine and the camera stream.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

public class WebCam
{
    Task task;
    WebCamTexture webCamTex;
    List<RawImage> webCamImgs = new List<RawImage>();

    public void Init()
    {
        this.webCamImgs = new List<RawImage>()
        {
            GameObject.Find("App/PlayerEffect/Canvas/RawImage").GetComponent<RawImage>(),
            GameObject.Find("App/PlayerDetect/Canvas/RawImage").GetComponent<RawImage>(),
        };
    }

    IEnumerator PlayTask()
    {
        Permission.RequestUserPermission(Permission.Camera);

        // The wait polls until permission is granted; if it never is, the coroutine keeps waiting
        // until Stop.
        yield return new WaitUntil(() =>
        {
            return Permission.HasUserAuthorizedPermission(Permission.Camera);
        });

        foreach (var camDevice in WebCamTexture.devices)
        {
            if (camDevice.isFrontFacing && camDevice.availableResolutions.Length > 0)
            {
                // 720x1280 at 30 fps is only a request; the actual size is read after playback
                // starts.
                webCamTex = new WebCamTexture(camDevice.name, 720, 1280, 30);
                break;
            }
        }

        if (webCamTex != null)
        {
            webCamTex.Play();
            yield return new WaitUntil(() =>
            {
                // A WebCamTexture reports 16x16 until its first frame arrives, so this waits for
                // the real dimensions.
                return webCamTex.width != 16 && webCamTex.height != 16;
            });

            foreach (var webCamImg in webCamImgs)
            {
                webCamImg.texture = webCamTex;
                webCamImg.material = new Material(Shader.Find("Custom/CameraPreview"));
                // The rotation is passed to the shader in radians, and vertical mirroring is
                // passed as a sign.
                webCamImg.material.SetFloat("_Rotation", webCamTex.videoRotationAngle * Mathf.Deg2Rad);
                webCamImg.material.SetFloat("_Scale", webCamTex.videoVerticallyMirrored ? -1 : 1);

                var fitter = webCamImg.GetComponent<AspectRatioFitter>();

                if (fitter == null)
                {
                    fitter = webCamImg.gameObject.AddComponent<AspectRatioFitter>();
                }

                fitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;

                // At 90 or 270 degrees, width and height swap in the ratio: a 1280x720 feed gives
                // 720/1280 = 0.5625.
                if (webCamTex.videoRotationAngle == 90 || webCamTex.videoRotationAngle == 270)
                {
                    fitter.aspectRatio = (float)webCamTex.height / webCamTex.width;
                }
                else
                {
                    fitter.aspectRatio = (float)webCamTex.width / webCamTex.height;
                }
            }
        }
    }

    public void Start()
    {
        if (task == null)
        {
            task = App.Ins.Mono.Call(this.PlayTask());
        }
    }

    public void Stop()
    {
        if (task != null) task.Stop();
        task = null;

        if (webCamTex != null)
        {
            webCamTex.Stop();
        }
    }
}
