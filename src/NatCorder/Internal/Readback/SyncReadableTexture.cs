/*
 * Reads a render texture back synchronously on the calling thread: ReadPixels copies the active
 * target into an RGBA32 texture, whose raw data is copied into a reusable byte array and handed to
 * the handler as a pinned address.
 */
namespace NatCorder.Internal.Readback {

    using System;
    using System.Runtime.InteropServices;
    using UnityEngine;

    public sealed class SyncReadableTexture : ReadableTexture {

        public SyncReadableTexture (RenderTexture reTex) : base(reTex) {
            // Created once at the render texture's size, without mipmaps, so each readback reuses
            // it.
            this.readbackBuffer = new Texture2D(reTex.width, reTex.height, TextureFormat.RGBA32, false, false);
            this.pixelBuffer = new byte[reTex.width * reTex.height * 4];
        }

        public override void Dispose () {
            UnityEngine.Object.Destroy(this.readbackBuffer);
        }

        public override void Readback (Action<IntPtr> handler) {
            // ReadPixels reads from the active render texture, so it must be set first, and the
            // previous one is restored after.
            var previous = RenderTexture.active;
            RenderTexture.active = this.renderTexture;
            this.readbackBuffer.ReadPixels(new Rect(0, 0, this.renderTexture.width, this.renderTexture.height), 0, 0, false);
            RenderTexture.active = previous;
            this.readbackBuffer.GetRawTextureData<byte>().CopyTo(this.pixelBuffer);
            var pin = GCHandle.Alloc(this.pixelBuffer, GCHandleType.Pinned);
            handler(pin.AddrOfPinnedObject());
            // The pin is freed once the handler returns, so the address must not be kept beyond
            // the call.
            pin.Free();
        }

        private readonly Texture2D readbackBuffer;
        private readonly byte[] pixelBuffer;
    }
}
