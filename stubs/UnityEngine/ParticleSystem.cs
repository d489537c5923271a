// Stand-in for UnityEngine.ParticleSystem: it simulates no particles; it keeps its settings, its play
// state and its simulated time.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        enum State { Stopped, Playing, Paused }

        State m_State;
        MinMaxCurve m_StartLifetime = 5f;

        [Obsolete("loop property is deprecated. Use main.loop instead.")]
        public bool loop { get; set; } = true;
        [Obsolete("playOnAwake property is deprecated. Use main.playOnAwake instead.")]
        public bool playOnAwake { get; set; } = true;
        [Obsolete("startColor property is deprecated. Use main.startColor instead.")]
        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        [Obsolete("startSize property is deprecated. Use main.startSize instead.")]
        public float startSize { get; set; } = 1f;

        public float time { get; set; }
        public bool isPlaying => m_State == State.Playing;
        public bool isPaused => m_State == State.Paused;
        public bool isStopped => m_State == State.Stopped;
        public MainModule main => new MainModule(this);

        public void Play() => m_State = State.Playing;
        public void Pause() { if (m_State == State.Playing) m_State = State.Paused; }
        public void Stop() => m_State = State.Stopped;

        public void Clear()
        {
        }

        /// <summary>Moves the time on (from 0 with restart) and leaves the system paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = (restart ? 0f : time) + t;
            m_State = State.Paused;
        }

        public struct MainModule
        {
            readonly ParticleSystem m_Owner;
            internal MainModule(ParticleSystem owner) { m_Owner = owner; }

            public MinMaxCurve startLifetime
            {
                get => m_Owner.m_StartLifetime;
                set => m_Owner.m_StartLifetime = value;
            }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }
    }
}
