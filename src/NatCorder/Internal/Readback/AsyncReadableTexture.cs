/*
 * Reads a render texture back through Unity's asynchronous GPU readback, copying each result into
 * a managed buffer and passing its pinned address to a handler.
 */
namespace NatCorder.Internal.Readback {
    
    using System;
    using System.Runtime.InteropServices;
    using UnityEngine;
    using UnityEngine.Rendering;

    public sealed class AsyncReadableTexture : ReadableTexture {

        public AsyncReadableTexture (RenderTexture reTex) : base(reTex) {
            // Four bytes per pixel, so a 1920x1080 texture needs 8,294,400 bytes.
            this.pixelBuffer = new byte[reTex.width * reTex.height * 4];
        }

        public override void Dispose () {
            this.pixelBuffer = null;
        }

        public override void Readback (Action<IntPtr> handler) {
            AsyncGPUReadback.Request(this.renderTexture, 0, request => {
                // Dispose nulls the buffer, so requests that finish afterwards skip the handler.
                if (this.pixelBuffer == null) return;
                request.GetData<byte>().CopyTo(this.pixelBuffer); // Avoids having to carry NativeArray around
                var pin = GCHandle.Alloc(this.pixelBuffer, GCHandleType.Pinned);
                handler(pin.AddrOfPinnedObject());
                pin.Free();
            });
        }

        private byte[] pixelBuffer;
    }
}
