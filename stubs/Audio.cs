// Stand-in for the Unity engine's audio and for the devices behind it: AudioSource plays to a
// speaker that keeps the one-shots it was handed, and Microphone records nothing. Not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            System.Array.Copy(data, 0, this.data, offsetSamples * channels, data.Length);
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            System.Array.Copy(this.data, offsetSamples * channels, data, 0, data.Length);
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private float startTime;

        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float pitch = 1f;
        /// <summary>
        /// This stays true after a non-looping clip has played to its end, until Stop is called; in
        /// Unity it turns false at that point.
        /// </summary>
        public bool isPlaying { get; private set; }
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() => PlayDelayed(0);
        public void Stop() => isPlaying = false;
        /// <summary>
        /// This only records the clip, and nothing reaches GetOutputData, whereas Unity mixes it
        /// into the output.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);

        public void PlayDelayed(float delay)
        {
            isPlaying = true;
            startTime = Time.time + delay;
        }

        // The clip's samples from its play position on; zeros while stopped, muted or without one.
        public void GetOutputData(float[] samples, int channel)
        {
            System.Array.Clear(samples);
            if (!isPlaying || mute || clip == null)
            {
                return;
            }
            // The position follows elapsed time only and ignores pitch, which in Unity changes the
            // playback rate.
            int position = (int)((Time.time - startTime) * clip.frequency);
            for (int i = 0; position >= 0 && i < samples.Length && (loop || position + i < clip.samples); i++)
            {
                samples[i] = clip.data[(position + i) % clip.samples * clip.channels + channel];
            }
        }
    }

    public static class Microphone
    {
        private static readonly HashSet<string> recording = new HashSet<string>();

        // One named device; the host may set none.
        public static string[] devices = { "Microphone" };

        public static void End(string deviceName) => recording.Remove(deviceName);
        public static bool IsRecording(string deviceName) => recording.Contains(deviceName);

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording.Add(deviceName);
            return AudioClip.Create(deviceName, lengthSec * frequency, 1, frequency, false);
        }
    }
}
