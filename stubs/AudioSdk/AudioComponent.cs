// Stand-in for the lab maker's audio SDK (Nd.Vlab.AudioSdk): a component that records the microphone and,
// every sampling interval, copies the latest 1024 samples into its oscilloscope data (Y: the sound level,
// X: each sample's time in seconds from the start of that window). It reads the engine stand-in's
// Microphone (first device), which the host feeds with Microphone.Connect and Microphone.Hear.
using System;
using Nd.Lab.CircuitSDK;
using UnityEngine;

namespace Nd.Vlab.AudioSdk
{
    public class AudioComponent : MonoBehaviour
    {
        const int k_Frequency = 8000;
        const int k_ClipSeconds = 1;

        OscilloscopeData m_Data;
        string m_Device;
        AudioClip m_Clip;
        readonly float[] m_Window = new float[OscilloscopeData.Capacity];

        void Awake()
        {
            // Silence until the first sample: the arrays are never empty, so a scope can always draw them.
            m_Data = new OscilloscopeData();
            m_Data.Feed(new double[OscilloscopeData.Capacity], new double[OscilloscopeData.Capacity]);
        }

        /// <summary>Starts recording and takes a window of samples every interval seconds of play time.</summary>
        public void StartSample(float interval)
        {
            if (interval <= 0f) throw new ArgumentOutOfRangeException(nameof(interval), "the interval must be above 0");
            StopSample();
            StartRecording();
            InvokeRepeating(nameof(TakeSample), interval, interval);
        }

        /// <summary>Stops sampling and recording; the data keeps the last window.</summary>
        public void StopSample()
        {
            CancelInvoke(nameof(TakeSample));
            if (m_Clip != null) Microphone.End(m_Device);
            m_Clip = null;
            m_Device = null;
        }

        /// <summary>The sampled data: YDataArray holds 1024 samples, as many as any circuit scope.</summary>
        public OscilloscopeData GetSampleData() => m_Data;

        void StartRecording()
        {
            string[] devices = Microphone.devices;
            if (devices.Length == 0) return;
            m_Device = devices[0];
            m_Clip = Microphone.Start(m_Device, true, k_ClipSeconds, k_Frequency);
        }

        void TakeSample()
        {
            // A microphone plugged in after StartSample is picked up at the next sample.
            if (m_Clip == null) StartRecording();
            if (m_Clip == null) return;
            int length = m_Clip.samples;
            int end = Microphone.GetPosition(m_Device);
            // The window ends at the sample the recording writes next; GetData wraps round the looping clip.
            int start = ((end - m_Window.Length) % length + length) % length;
            m_Clip.GetData(m_Window, start);
            var x = new double[m_Window.Length];
            var y = new double[m_Window.Length];
            for (int i = 0; i < m_Window.Length; i++)
            {
                x[i] = (double)i / k_Frequency;
                y[i] = m_Window[i];
            }
            m_Data.Feed(x, y);
        }

        void OnDestroy()
        {
            StopSample();
        }
    }
}
