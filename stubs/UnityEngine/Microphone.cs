// Stand-in for UnityEngine.Microphone, fed by the host: the host plugs in a device and hands it sound,
// which a recording started on that device writes into its looping clip.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Microphone
    {
        static readonly List<string> s_Devices = new List<string>();
        static readonly Dictionary<string, (AudioClip clip, bool loop, int position)> s_Recordings = new Dictionary<string, (AudioClip, bool, int)>();

        public static string[] devices => s_Devices.ToArray();

        /// <summary>A new clip of the given length that the device's sound is written into; null device means the first.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string device = deviceName ?? s_Devices.FirstOrDefault();
            if (device == null || !s_Devices.Contains(device)) return null;
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            s_Recordings[device] = (clip, loop, 0);
            return clip;
        }

        public static void End(string deviceName) => s_Recordings.Remove(deviceName ?? s_Devices.FirstOrDefault() ?? "");

        /// <summary>The sample the recording writes next; 0 when not recording.</summary>
        public static int GetPosition(string deviceName) =>
            s_Recordings.TryGetValue(deviceName ?? s_Devices.FirstOrDefault() ?? "", out var r) ? r.position : 0;

        /// <summary>The host's part: a device is plugged in (true) or pulled out (false).</summary>
        public static void Connect(string deviceName, bool connected)
        {
            s_Devices.Remove(deviceName);
            s_Recordings.Remove(deviceName);
            if (connected) s_Devices.Add(deviceName);
        }

        /// <summary>The host's part: sound heard by a device, written into its recording, if any, at its position.</summary>
        public static void Hear(string deviceName, float[] samples)
        {
            if (!s_Recordings.TryGetValue(deviceName, out var r)) return;
            foreach (float sample in samples)
            {
                if (r.position >= r.clip.samples)
                {
                    if (!r.loop) break;
                    r.position = 0;
                }
                r.clip.SetData(new[] { sample }, r.position++);
            }
            s_Recordings[deviceName] = r;
        }
    }
}
