// Stand-in for the NatCorder recording library's MP4 recorder: it can't encode here, so it writes what it was given.
using System;
using System.IO;
using NatCorder.Internal;
using UnityEngine;

namespace NatCorder
{
    public sealed class MP4Recorder : IMediaRecorder
    {
        private readonly int width;
        private readonly int height;
        private readonly int sampleRate;
        private readonly int channelCount;
        private readonly Action<string> recordingCallback;
        private readonly object gate = new object();
        private long frameCount;
        private long firstFrameTimestamp;
        private long lastFrameTimestamp;
        private long sampleCount;

        public MP4Recorder(int width, int height, float framerate, int sampleRate, int channelCount,
            Action<string> recordingCallback, int bitrate = 5000000, int keyframeInterval = 3)
        {
            this.width = width;
            this.height = height;
            this.sampleRate = sampleRate;
            this.channelCount = channelCount;
            this.recordingCallback = recordingCallback;
        }

        public (int width, int height) frameSize => (width, height);

        /// <summary>
        /// The pixels are not read in this stub: only the count and the first and last timestamps
        /// are kept, where NatCorder encodes the frame.
        /// </summary>
        public void CommitFrame(IntPtr pixelBuffer, long timestamp)
        {
            lock (gate)
            {
                if (frameCount == 0)
                    firstFrameTimestamp = timestamp;
                lastFrameTimestamp = timestamp;
                frameCount++;
            }
        }

        public void CommitSamples(float[] sampleBuffer, long timestamp)
        {
            lock (gate)
                sampleCount += sampleBuffer.Length;
        }

        public void Dispose()
        {
            string text;
            lock (gate)
                text = "frames: " + frameCount + " of " + width + "x" + height + " RGBA32\n"
                    + "first frame timestamp (ns): " + firstFrameTimestamp + "\n"
                    + "last frame timestamp (ns): " + lastFrameTimestamp + "\n"
                    + "samples: " + sampleCount + " at " + sampleRate + " Hz, " + channelCount + " channels\n";
            // The file gets an .mp4 name but holds the text summary, not encoded video.
            string path = Path.Combine(Application.temporaryCachePath,
                "recording_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff") + ".mp4");
            File.WriteAllText(path, text);
            var dispatcher = new MainDispatcher();
            dispatcher.Dispatch(() => recordingCallback(path));
            dispatcher.Dispose();
        }
    }
}
