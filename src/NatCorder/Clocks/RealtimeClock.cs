namespace NatCorder.Clocks {

    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using Internal;

    /// <summary>
    /// Media timing using wall-clock.
    /// This is useful when realtime recording is required (e.g. webcam capture or gameplay recording)
    /// </summary>
    [Doc(@"RealtimeClock")]
    public sealed class RealtimeClock : IClock {
        
        #region --Properties--

        /// <summary>
        /// Read current media timestamp
        /// </summary>
        [Doc(@"Timestamp")]
        public long Timestamp {
            // Stopwatch ticks are 100 ns units. 1.5 s is 15,000,000 ticks, or 1,500,000,000 ns.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get => this.stopwatch.Elapsed.Ticks * 100L;
        }

        /// <summary>
        /// Pause or resume the realtime clock
        /// If a realtime clock is paused, its timestamp will not increase
        /// </summary>
        [Doc(@"RealtimeClockPaused")]
        public bool Paused {
            get => !this.stopwatch.IsRunning;
            // Stop keeps the elapsed time and Start resumes from it, so paused spans are excluded
            // from timestamps.
            set => (value ? (System.Action)this.stopwatch.Stop : this.stopwatch.Start)();
        }
        #endregion


        #region --Operations--

        /// <summary>
        /// Timing starts at construction, so the first timestamp is near zero.
        /// </summary>
        public RealtimeClock () => this.stopwatch = Stopwatch.StartNew();
        #endregion


        #region --Data--

        private readonly Stopwatch stopwatch;
        #endregion
    }
}
