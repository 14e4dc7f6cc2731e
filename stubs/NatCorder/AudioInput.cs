// Stand-in for the NatCorder recording library's audio input: passes on what the audio source played each frame.
using System;
using NatCorder.Clocks;
using UnityEngine;

namespace NatCorder.Inputs
{
    public sealed class AudioInput : IDisposable
    {
        private readonly AudioInputAttachment attachment;

        /// <summary>
        /// mute is ignored here; in NatCorder it silences the source in the scene while it is
        /// recorded.
        /// </summary>
        public AudioInput(IMediaRecorder recorder, IClock clock, AudioSource audioSource, bool mute = false)
        {
            attachment = audioSource.gameObject.AddComponent<AudioInputAttachment>();
            attachment.recorder = recorder;
            attachment.clock = clock;
            attachment.source = audioSource;
            attachment.position = audioSource.timeSamples;
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(attachment);
        }

        private sealed class AudioInputAttachment : MonoBehaviour
        {
            public IMediaRecorder recorder;
            public IClock clock;
            public AudioSource source;
            public int position;

            /// <summary>
            /// Reads what was played from the clip once a frame, where NatCorder takes the samples
            /// from the audio filter callback; a source with no clip, or one that isn't playing,
            /// gives nothing.
            /// </summary>
            private void Update()
            {
                var clip = source.clip;
                if (clip == null || !source.isPlaying)
                    return;
                int now = source.timeSamples;
                int count = now - position;
                if (count < 0)
                    count += clip.samples; // the looping clip wrapped
                if (count == 0)
                    return;
                var played = new float[count * clip.channels];
                int head = Math.Min(count, clip.samples - position);
                Read(clip, position, head, played, 0);
                if (head < count)
                    Read(clip, 0, count - head, played, head * clip.channels);
                position = now;
                recorder.CommitSamples(ToSpeakers(played, clip.channels), clock.Timestamp);
            }

            // What the source plays comes out on the speakers' channels, as Unity's audio filter gets it.
            private static float[] ToSpeakers(float[] played, int channels)
            {
                int speakers = (int)AudioSettings.speakerMode;
                var buffer = new float[played.Length / channels * speakers];
                for (int i = 0; i < buffer.Length; i++)
                    buffer[i] = played[i / speakers * channels + Math.Min(i % speakers, channels - 1)];
                return buffer;
            }

            private static void Read(AudioClip clip, int offset, int count, float[] buffer, int index)
            {
                var part = new float[count * clip.channels];
                clip.GetData(part, offset);
                Array.Copy(part, 0, buffer, index, part.Length);
            }
        }
    }
}
