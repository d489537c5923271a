// Stand-in for Unity's audio: clips hold samples, sources hold their settings and whether they play, and
// AudioListener.GetOutputData mixes what the playing sources hold. Nothing is heard.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] m_Data = new float[0];

        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public int samples => m_Data.Length / channels;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, m_Data, offsetSamples * channels, Math.Min(data.Length, m_Data.Length - offsetSamples * channels));
            return true;
        }

        /// <summary>Copies the clip's samples from the offset, wrapping round to its start.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && m_Data.Length > 0; i++)
                data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            return true;
        }

        internal float Sample(int index, int channel) => m_Data[index * channels + channel % channels];
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying => m_Playing;

        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
    }

    public sealed class AudioListener : Behaviour
    {
        /// <summary>The sum of the playing, unmuted sources' clips from their start, scaled by volume.</summary>
        public static void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples);
            foreach (AudioSource source in FindObjectsOfType<AudioSource>().Where(s => s.enabled && s.isPlaying && !s.mute && s.clip != null))
                for (int i = 0; i < samples.Length && source.clip.samples > 0; i++)
                {
                    if (i >= source.clip.samples && !source.loop) break;
                    samples[i] += source.clip.Sample(i % source.clip.samples, channel) * source.volume;
                }
        }
    }
}
