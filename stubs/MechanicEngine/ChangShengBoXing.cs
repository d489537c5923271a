// Stand-in for the lab maker's mechanic engine (VlabMechanicEngine): ChangShengBoXing, the transverse wave
// on a long rope shaken by a hand. The rope is sampled at sampleCount points, sample i at i * sampleSpacing
// from the hand (index 0 is always at the hand; a caller reads the other end's wave reversed). While it
// vibrates the hand moves as y = ±ZhenFu sin(2 pi f t), f = 1 Hz, and each point repeats the hand's motion
// after the travel time x / speed, so the wave front stands at speed * t and nothing reflects at the far
// end. The engine's Update advances it (MechanicEngine.StartSimulation first).
//   handDir:  the hand's first move: 0 up (+), 1 down (-).
//   moveMode: true gives a single pulse, one period of the hand's sine, then the hand rests; false keeps
//             shaking until StopZhenDong.
//   isReduct: damping along the rope: the wave's amplitude falls as exp(-x / L), L the rope's length.
using System;
using System.Collections.Generic;

namespace VlabMechanicEngine
{
    public class ChangShengBoXing : MechanicComponent
    {
        const float k_Frequency = 1f;

        float m_Speed;
        float m_Spacing;
        float m_Sign = 1f;
        bool m_SinglePulse;
        bool m_Damped;
        float[] m_Positions = new float[0];

        bool m_Started;
        bool m_Vibrating;
        float m_Time;
        float m_DriveTime;
        // The hand's displacement over the time a wave takes along the rope: times and values.
        readonly List<float> m_HistoryTime = new List<float>();
        readonly List<float> m_HistoryValue = new List<float>();

        /// <summary>The amplitude of the hand's motion from now on (rope units).</summary>
        public float ZhenFu { get; set; }

        public void Init(float speed, float amplitude, int sampleCount, float sampleSpacing, int handDir, bool moveMode, bool isReduct)
        {
            if (speed <= 0f) throw new ArgumentOutOfRangeException(nameof(speed), "the wave speed must be above 0");
            if (sampleCount < 0) throw new ArgumentOutOfRangeException(nameof(sampleCount));
            m_Speed = speed;
            ZhenFu = amplitude;
            m_Spacing = sampleSpacing;
            m_Sign = handDir == 1 ? -1f : 1f;
            m_SinglePulse = moveMode;
            m_Damped = isReduct;
            m_Positions = new float[sampleCount];
            Rest();
        }

        /// <summary>The rope starts from rest and the hand starts shaking.</summary>
        public void StartZhenDong()
        {
            Rest();
            m_Started = true;
            m_Vibrating = true;
            Record();
        }

        /// <summary>The hand stops at rest; the wave already on the rope travels on.</summary>
        public void StopZhenDong()
        {
            m_Vibrating = false;
        }

        /// <summary>The displacement of each sample, from the hand end on.</summary>
        public float[] GetAllPosition() => (float[])m_Positions.Clone();

        internal override void Step(float deltaTime)
        {
            if (!m_Started) return;
            m_Time += deltaTime;
            if (m_Vibrating) m_DriveTime += deltaTime;
            Record();
            float length = (m_Positions.Length - 1) * m_Spacing;
            for (int i = 0; i < m_Positions.Length; i++)
            {
                float x = i * m_Spacing;
                float y = HandAt(m_Time - x / m_Speed);
                if (m_Damped && length > 0f) y *= (float)Math.Exp(-x / length);
                m_Positions[i] = y;
            }
            // Keep only what the far end still has to repeat.
            float oldest = m_Time - length / m_Speed;
            while (m_HistoryTime.Count > 2 && m_HistoryTime[1] <= oldest)
            {
                m_HistoryTime.RemoveAt(0);
                m_HistoryValue.RemoveAt(0);
            }
        }

        void Rest()
        {
            m_Started = m_Vibrating = false;
            m_Time = m_DriveTime = 0f;
            m_HistoryTime.Clear();
            m_HistoryValue.Clear();
            Array.Clear(m_Positions, 0, m_Positions.Length);
        }

        void Record()
        {
            float y = 0f;
            bool pulseOver = m_SinglePulse && m_DriveTime >= 1f / k_Frequency;
            if (m_Vibrating && !pulseOver) y = m_Sign * ZhenFu * (float)Math.Sin(2 * Math.PI * k_Frequency * m_DriveTime);
            m_HistoryTime.Add(m_Time);
            m_HistoryValue.Add(y);
        }

        /// <summary>The hand's displacement at time t, interpolated; at rest before the start.</summary>
        float HandAt(float t)
        {
            if (m_HistoryTime.Count == 0 || t < m_HistoryTime[0]) return 0f;
            for (int i = m_HistoryTime.Count - 1; i > 0; i--)
            {
                if (t < m_HistoryTime[i - 1]) continue;
                float t0 = m_HistoryTime[i - 1], t1 = m_HistoryTime[i];
                float f = t1 > t0 ? Math.Min(1f, (t - t0) / (t1 - t0)) : 1f;
                return m_HistoryValue[i - 1] + (m_HistoryValue[i] - m_HistoryValue[i - 1]) * f;
            }
            return m_HistoryValue[m_HistoryValue.Count - 1];
        }
    }
}
