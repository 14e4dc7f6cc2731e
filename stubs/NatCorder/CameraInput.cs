// Stand-in for the NatCorder recording library's camera input: renders the cameras each frame and commits the pixels.
using System;
using System.Collections;
using NatCorder.Clocks;
using NatCorder.Internal;
using UnityEngine;

namespace NatCorder.Inputs
{
    public sealed class CameraInput : IDisposable
    {
        private readonly IMediaRecorder recorder;
        private readonly IClock clock;
        private readonly Camera[] cameras;
        private readonly RenderTexture frameBuffer;
        private readonly ReadableTexture readable;
        private readonly CameraInputAttachment attachment;
        private readonly Coroutine routine;

        public CameraInput(IMediaRecorder recorder, IClock clock, params Camera[] cameras)
        {
            this.recorder = recorder;
            this.clock = clock;
            this.cameras = cameras;
            var (width, height) = recorder.frameSize;
            frameBuffer = RenderTexture.GetTemporary(width, height, 24);
            readable = ReadableTexture.ToReadable(frameBuffer);
            attachment = new GameObject("NatCorderCameraInput").AddComponent<CameraInputAttachment>();
            routine = attachment.StartCoroutine(OnFrame());
        }

        public void Dispose()
        {
            attachment.StopCoroutine(routine);
            UnityEngine.Object.Destroy(attachment.gameObject);
            readable.Dispose();
            RenderTexture.ReleaseTemporary(frameBuffer);
        }

        private IEnumerator OnFrame()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                foreach (var camera in cameras)
                {
                    var previous = camera.targetTexture;
                    camera.targetTexture = frameBuffer;
                    camera.Render();
                    camera.targetTexture = previous;
                }
                readable.Readback(pixels => recorder.CommitFrame(pixels, clock.Timestamp));
            }
        }

        private sealed class CameraInputAttachment : MonoBehaviour { }
    }
}
