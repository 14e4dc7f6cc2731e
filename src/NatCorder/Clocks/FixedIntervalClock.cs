namespace NatCorder.Clocks {

    using System.Runtime.CompilerServices;
    using Internal;

    /// <summary>
    /// Media timing using a fixed interval between frames.
    /// This is useful when non-realtime recording is desired (e.g. when using content generation like renderers)
    /// NOTE: If `autoTick` is set to true, timestamp is incremented for every read
    /// </summary>
    [Doc(@"FixedIntervalClock")]
    public sealed class FixedIntervalClock : IClock {

        /// <summary>
        /// Interval between frames in seconds
        /// </summary>
        [Doc(@"FixedIntervalClockInterval")]
        public double Interval { get; set; }

        /// <summary>
        /// Read current media timestamp
        /// </summary>
        [Doc(@"Timestamp")]
        public long Timestamp {
            // Makes read-then-tick atomic, so concurrent readers never get the same timestamp.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get {
                // The value is read before ticking. At 30 Hz the reads give 0, 33,333,333,
                // 66,666,666 ns.
                var value = this.timestamp;
                // Without autoTick the timestamp stays fixed until Tick is called.
                if (this.autoTick)
                    Tick();
                return value;
            }
        }

        /// <summary>
        /// Create a fixed interval clock
        /// </summary>
        /// <param name="framerate">Framerate (in hz)</param>
        /// <param name="autoTick">Automatically tick upon accessing the timestamp</param>
        [Doc(@"FixedIntervalClockCtorFramerate")]
        public FixedIntervalClock (int framerate, bool autoTick = true) : this(1.0 / framerate, autoTick) { }

        /// <summary>
        /// Create a fixed interval clock
        /// </summary>
        /// <param name="interval">Interval between frames in seconds</param>
        /// <param name="autoTick">Automatically tick upon accessing the timestamp</param>
        [Doc(@"FixedIntervalClockCtorInterval")]
        public FixedIntervalClock (double interval, bool autoTick = true) {
            // Tick truncates interval*1e9 to whole nanoseconds on every step. At 1/30 s that is
            // 33,333,333 ns, so 30 ticks give 999,999,990 ns. A changed Interval affects only
            // later ticks.
            this.Interval = interval;
            this.timestamp = 0L;
            this.autoTick = autoTick;
        }

        /// <summary>
        /// Advance the clock by one frame
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [Doc(@"FixedIntervalClockTick")]
        public void Tick () => this.timestamp += (long)(Interval * 1e+9);

        private readonly bool autoTick;
        /// <summary>
        /// Nanoseconds, starting at zero.
        /// </summary>
        private long timestamp;
    }
}
