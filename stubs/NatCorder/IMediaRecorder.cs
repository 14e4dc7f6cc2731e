// Stand-in for the NatCorder recording library's recorder interface.
using System;

namespace NatCorder
{
    public interface IMediaRecorder : IDisposable
    {
        (int width, int height) frameSize { get; }

        /// <summary>Commit an RGBA32 frame of frameSize; timestamp in nanoseconds.</summary>
        void CommitFrame(IntPtr pixelBuffer, long timestamp);

        /// <summary>Commit interleaved audio samples; timestamp in nanoseconds.</summary>
        void CommitSamples(float[] sampleBuffer, long timestamp);
    }
}
