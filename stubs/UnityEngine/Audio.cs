// Stand-in for Unity's audio: clips (from WAV files), sources that advance with game time, the microphone.
using System;
using System.IO;

namespace UnityEngine
{
    public enum AudioSpeakerMode { Stereo = 2 }

    public static class AudioSettings
    {
        /// <summary>
        /// Fixed at 48000 Hz in this stub; Unity gives the device's output rate.
        /// </summary>
        public static int outputSampleRate => 48000;
        public static AudioSpeakerMode speakerMode => AudioSpeakerMode.Stereo;
    }

    public class AudioClip : Object
    {
        private float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        /// <summary>16-bit PCM WAV: the format chunk gives channels and rate, the data chunk the samples.</summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            int channels = 1, rate = 44100, bits = 16, pos = 12;
            while (pos + 8 <= wav.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, pos + 10);
                    rate = BitConverter.ToInt32(wav, pos + 12);
                    bits = BitConverter.ToInt16(wav, pos + 22);
                }
                else if (id == "data")
                {
                    int count = Math.Min(size, wav.Length - pos - 8) / (bits / 8);
                    AudioClip clip = Create(name, count / channels, channels, rate, false);
                    for (int i = 0; i < count; i++)
                        clip.data[i] = bits == 16 ? BitConverter.ToInt16(wav, pos + 8 + i * 2) / 32768f : (wav[pos + 8 + i] - 128) / 128f;
                    return clip;
                }
                pos += 8 + size;
            }
            throw new InvalidDataException("No data chunk in " + name);
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip audioClip;
        public bool loop;
        public int timeSamples;
        public bool isPlaying { get; private set; }

        public AudioClip clip { get => audioClip; set { audioClip = value; timeSamples = 0; } }

        public void Play()
        {
            if (audioClip == null) return;
            isPlaying = true;
            if (!Engine.audioSources.Contains(this)) Engine.audioSources.Add(this);
        }

        public void Stop()
        {
            isPlaying = false;
            Engine.audioSources.Remove(this);
        }

        /// <summary>Playing moves timeSamples on with game time; a looping clip wraps, another stops at its end.</summary>
        internal void Advance(float dt)
        {
            if (!isPlaying || audioClip == null) return;
            timeSamples += (int)Math.Round(dt * audioClip.frequency);
            if (timeSamples < audioClip.samples) return;
            if (loop) timeSamples %= audioClip.samples;
            else { timeSamples = 0; Stop(); }
        }
    }

    /// <summary>The phone's microphone: records silence into a looping clip, its position moving with game time.</summary>
    public static class Microphone
    {
        internal static bool recording;
        private static AudioClip clip;
        private static float startTime;

        /// <summary>
        /// deviceName and loop are ignored here, and the position wraps even without loop, where
        /// Unity stops recording once a clip that doesn't loop is full.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            recording = true;
            startTime = Time.time;
            return clip;
        }

        public static void End(string deviceName) => recording = false;

        public static bool IsRecording(string deviceName) => recording;

        public static int GetPosition(string deviceName) =>
            recording ? (int)((Time.time - startTime) * clip.frequency) % clip.samples : 0;
    }

    public struct Resolution { }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
        public Resolution[] availableResolutions { get; internal set; }
    }

    /// <summary>The phone's one front camera: 16x16 until the first frame after Play, then the asked size.</summary>
    public class WebCamTexture : Texture
    {
        private readonly int requestedWidth, requestedHeight;
        private int playFrame;

        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice { name = "Camera 1", isFrontFacing = true, availableResolutions = new[] { new Resolution() } }
        };

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            name = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
        }

        public bool isPlaying { get; private set; }
        /// <summary>
        /// Fixed here, with no rotation or mirroring, while Unity reports the camera's own
        /// orientation.
        /// </summary>
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;
        public override int width => isPlaying && Time.frameCount > playFrame ? requestedWidth : 16;
        public override int height => isPlaying && Time.frameCount > playFrame ? requestedHeight : 16;

        public void Play()
        {
            if (isPlaying) return;
            isPlaying = true;
            playFrame = Time.frameCount;
        }

        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";

        /// <summary>As the host set it.</summary>
        public static bool HasUserAuthorizedPermission(string permission) => Host.grantedPermissions.Contains(permission);

        /// <summary>
        /// Shows no dialog in this stub, so the grant stays as Host.grantedPermissions has it;
        /// Unity asks the user.
        /// </summary>
        public static void RequestUserPermission(string permission) => Debug.Log("Phone asks for " + permission);
    }
}
