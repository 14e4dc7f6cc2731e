/*
 * Reads a render texture back on Android through a Java readback object, issuing each request on
 * the render thread and receiving the pixels through a Java proxy callback. Each Readback pins the
 * handler in a GCHandle passed as a long context; the callback frees that handle, converts the
 * Java buffer to a native address and invokes the handler. Dispose releases the Java objects,
 * after which queued requests do nothing.
 */
namespace NatCorder.Internal.Readback {
    
    using System;
    using System.Runtime.InteropServices;
    using UnityEngine;
    #pragma warning disable 0067

    public sealed class GLESReadableTexture : ReadableTexture {

        #region --Operations--

        public GLESReadableTexture (RenderTexture reTex) : base(reTex) {
            var _ = reTex.colorBuffer; // ?? gl not updating on android
            this.texturePtr = reTex.GetNativeTexturePtr();
            this.Unmanaged = new AndroidJavaClass("com.olokobayusuf.natrender.Unmanaged");
            var callback = new Callback((context, nativeBuffer) => {
                var handle = (GCHandle)(IntPtr)context;
                var handler = handle.Target as Action<IntPtr>;
                handle.Free();
                var baseAddress = (IntPtr)this.Unmanaged.CallStatic<long>("baseAddress", nativeBuffer);
                handler(baseAddress);
            });
            this.readback = new AndroidJavaObject("com.olokobayusuf.natcorder.readback.GLESReadback", reTex.width, reTex.height, callback);
            using (var dispatcher = new RenderDispatcher())
                dispatcher.Dispatch(() => AndroidJNI.AttachCurrentThread()); // needed for the readback callback
        }

        public override void Dispose () {
            this.Unmanaged.Dispose();
            this.readback.Call("release");
            this.readback.Dispose();
            this.readback = null;
        }

        public override void Readback (Action<IntPtr> handler)  {
            // Pending GL commands are submitted before the readback is queued on the render
            // thread.
            GL.Flush();
            using (var dispatcher = new RenderDispatcher())
                dispatcher.Dispatch(() => {
                    if (this.readback == null) return;
                    // Ownership of the handler's GCHandle passes to the Java callback, which frees
                    // it before calling the handler.
                    this.readback.Call("readback", this.texturePtr.ToInt32(), (long)(IntPtr)GCHandle.Alloc(handler, GCHandleType.Normal));
                });
        }
        #endregion


        #region --Data--
        private readonly IntPtr texturePtr;
        private readonly AndroidJavaClass Unmanaged;
        private AndroidJavaObject readback;

        /// <summary>
        /// Java proxy for the readback callback interface; Java calls onReadback by name, and
        /// Preserve keeps it from being stripped.
        /// </summary>
        private class Callback : AndroidJavaProxy {
            
            public Callback (Action<long, AndroidJavaObject> handler) : base("com.olokobayusuf.natcorder.readback.GLESReadback$Callback") {
                this.handler = handler;
            }

            [UnityEngine.Scripting.Preserve]
            private void onReadback (long context, AndroidJavaObject nativeBuffer) {
                this.handler(context, nativeBuffer);
                // The Java buffer reference is released right after the handler returns.
                nativeBuffer.Dispose();
            }
            
            private readonly Action<long, AndroidJavaObject> handler;
        }
        #endregion
    }
}
