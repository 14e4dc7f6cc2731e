namespace NatCorder.Internal {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Work dispatcher that dispatches work to the Unity main thread
    /// </summary>
    public sealed class MainDispatcher : IDispatcher, IDisposable {

        #region --Operations--

        /// <summary>
        /// Create a main thread dispatcher
        /// </summary>
        public MainDispatcher () {
            // Work queued from any thread waits here until the coroutine drains it on the main
            // thread.
            this.queue = new Queue<Action>();
            this.attachment = new GameObject("NatCorderDispatcher").AddComponent<MainDispatcherAttachment>();
            // Keeps the host object and its coroutine alive across scene loads, so the pump does
            // not stop on a scene change.
            GameObject.DontDestroyOnLoad(this.attachment.gameObject);
            GameObject.DontDestroyOnLoad(this.attachment);
            // The coroutine runs on the main thread, which is why queued work runs there.
            this.attachment.StartCoroutine(Dispatch());
        }

        /// <summary>
        /// Dispose internal Unity game object
        /// </summary>
        public void Dispose () {
            // Teardown is itself queued, so it runs on the main thread after work queued before
            // it. Clearing inside the drain loop drops later work and ends the loop.
            Dispatch(() => {
                this.queue.Clear();
                GameObject.Destroy(this.attachment.gameObject);
            });
        }

        /// <summary>
        /// Dispatch work to the Unity main thread
        /// </summary>
        /// <param name="workload">Work to dispatch</param>
        public void Dispatch (Action workload) {
            // Queue<T> is not thread-safe, and Dispatch may be called from any thread.
            lock(((ICollection)this.queue).SyncRoot) {
                this.queue.Enqueue(workload);
            }
        }

        private IEnumerator Dispatch () {
            while (true) {
                // The lock is held while workloads run. Other threads block until the drain ends,
                // and a workload that dispatches re-enters the lock and runs in the same pass.
                lock (((ICollection)this.queue).SyncRoot) {
                    while(this.queue.Count > 0) {
                        this.queue.Dequeue().Invoke();
                    }
                }
                // Drains once per frame, after rendering for that frame is finished.
                yield return new WaitForEndOfFrame();
            }
        }
        #endregion


        #region --Data--

        class MainDispatcherAttachment : MonoBehaviour { }
        
        private readonly Queue<Action> queue;
        private readonly MainDispatcherAttachment attachment;
        #endregion
    }
}
