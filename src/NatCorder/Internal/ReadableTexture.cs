namespace NatCorder.Internal {

    using System;
    using UnityEngine;
    using Internal.Readback;

    /// <summary>
    /// A readable render texture backed by a pixel buffer
    /// </summary>
    public abstract class ReadableTexture : IDisposable {

        /// <summary>
        /// Caset a ReadableTexture to RenderTexture
        /// </summary>
        /// <param name="readable">Readable to cast</param>
        /// <returns></returns>
        public static implicit operator RenderTexture (ReadableTexture readable) {
            // Lets a readable be passed wherever a RenderTexture is expected. A null readable
            // throws here.
            return readable.renderTexture;
        }

        /// <summary>
        /// Dispose the readable
        /// </summary>
        public abstract void Dispose ();

        /// <summary>
        /// Readback a render texture into a native buffer
        /// </summary>
        /// <param name="handler">Receives a pointer to the native buffer rendered</param>
        public abstract void Readback (Action<IntPtr> handler);

        protected ReadableTexture (RenderTexture reTex) {
            this.renderTexture = reTex;
        }
        public readonly RenderTexture renderTexture;

        /// <summary>
        /// Create a readable texture
        /// </summary>
        /// <param name="reTex"></param>
        /// <returns></returns>
        public static ReadableTexture ToReadable (RenderTexture reTex) {
            // Vulkan on Android is only logged, and the GLES path below is still taken.
            if (Application.platform == RuntimePlatform.Android && SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Vulkan)
                Debug.LogError("NatCorder Error: NatCorder does not support Vulkan on Android");
            // Android always uses the GLES path, even where async GPU readback is supported.
            if (Application.platform == RuntimePlatform.Android)
                return new GLESReadableTexture(reTex);
            // On other platforms, async readback is used where supported. Otherwise the blocking
            // ReadPixels path is used.
            return SystemInfo.supportsAsyncGPUReadback ?
                new AsyncReadableTexture(reTex) :
                (ReadableTexture)new SyncReadableTexture(reTex);
        }
    }
}
