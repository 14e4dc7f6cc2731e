namespace NatCorder.Internal {

    using System;
    using System.Runtime.InteropServices;
    using UnityEngine;

    /// <summary>
    /// Work dispatcher that dispatches work to the Unity render thread
    /// </summary>
    public sealed class RenderDispatcher : IDispatcher, IDisposable {

        /// <summary>
        /// Do nothing
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Dispatch work to the Unity render thread
        /// </summary>
        /// <param name="workload">Work to dispatch</param>
        public void Dispatch (Action workload) {
            switch (Application.platform) {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    // The workload travels to the render thread as a GCHandle passed in the event
                    // id. DequeueRender frees it, so each dispatch must be dequeued exactly once.
                    GL.IssuePluginEvent(Marshal.GetFunctionPointerForDelegate(renderDelegate), ((IntPtr)GCHandle.Alloc(workload, GCHandleType.Normal)).ToInt32());
                    break;
                default:
                    // On other platforms the workload is only logged and never runs.
                    Debug.LogError("NatCorder Error: RenderDispatcher is not supported on this platform");
                    break;
            }
        }

        /// <summary>
        /// Lets AOT builds call this static method from native code as a function pointer.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(UnityRenderingEvent))]
        private static void DequeueRender (int context) {
            var handle = (GCHandle)(IntPtr)context;
            var work = handle.Target as Action;
            // The handle is freed before the work runs, so it is released even if the work throws.
            handle.Free();
            work();
        }
        #region --Operations--

        /// <summary>
        /// Create a render thread dispatcher
        /// </summary>
        public RenderDispatcher () { }
        #endregion


        #region --Data--

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void UnityRenderingEvent (int context);

        // Held in a static field so that the delegate native code calls is never collected.
        private static readonly UnityRenderingEvent renderDelegate = new UnityRenderingEvent(DequeueRender);
        #endregion
    }
}
