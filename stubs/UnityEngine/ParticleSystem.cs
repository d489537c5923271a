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
        MinMaxCurve m_StartSize = 1f;
        MinMaxGradient m_StartColor = new MinMaxGradient(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 1f));
        int m_MaxParticles = 1000;
        MinMaxCurve m_EmissionRate = 10f;
        readonly ShapeModule m_Shape = new ShapeModule();

        [Obsolete("loop property is deprecated. Use main.loop instead.")]
        public bool loop { get; set; } = true;
        [Obsolete("playOnAwake property is deprecated. Use main.playOnAwake instead.")]
        public bool playOnAwake { get; set; } = true;
        [Obsolete("startColor property is deprecated. Use main.startColor instead.")]
        public Color startColor { get => m_StartColor.color; set => m_StartColor = new MinMaxGradient(value); }
        [Obsolete("startSize property is deprecated. Use main.startSize instead.")]
        public float startSize { get => m_StartSize.constant; set => m_StartSize = value; }

        [Obsolete("maxParticles property is deprecated. Use main.maxParticles instead.")]
        public int maxParticles { get => m_MaxParticles; set => m_MaxParticles = value; }

        public ParticleSystemScalingMode scalingMode { get; set; } = ParticleSystemScalingMode.Local;
        public float time { get; set; }
        public bool isPlaying => m_State == State.Playing;
        public bool isPaused => m_State == State.Paused;
        public bool isStopped => m_State == State.Stopped;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => m_Shape;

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

            public int maxParticles
            {
                get => m_Owner.m_MaxParticles;
                set => m_Owner.m_MaxParticles = value;
            }

            public MinMaxCurve startSize
            {
                get => m_Owner.m_StartSize;
                set => m_Owner.m_StartSize = value;
            }

            public MinMaxGradient startColor
            {
                get => m_Owner.m_StartColor;
                set => m_Owner.m_StartColor = value;
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_Owner;
            internal EmissionModule(ParticleSystem owner) { m_Owner = owner; }

            public MinMaxCurve rateOverTime
            {
                get => m_Owner.m_EmissionRate;
                set => m_Owner.m_EmissionRate = value;
            }

            [Obsolete("rate property is deprecated. Use rateOverTime instead.")]
            public MinMaxCurve rate
            {
                get => rateOverTime;
                set => rateOverTime = value;
            }
        }

        /// <summary>The emission shape; one per system, so every copy of the handle writes to it.</summary>
        public sealed class ShapeModule
        {
            internal ShapeModule() { }

            public ParticleSystemShapeType shapeType { get; set; } = ParticleSystemShapeType.Cone;
            public float radius { get; set; } = 1f;
            public float radiusThickness { get; set; } = 1f;
            public float angle { get; set; } = 25f;
            public float length { get; set; } = 5f;
            public Vector3 box { get; set; } = Vector3.one;
            public float randomDirectionAmount { get; set; }
            public Mesh mesh { get; set; }
            public MeshRenderer meshRenderer { get; set; }
            public ParticleSystemMeshShapeType meshShapeType { get; set; }
            public float normalOffset { get; set; }
            public bool useMeshColors { get; set; } = true;
        }

        /// <summary>
        /// Holds only a constant: Unity's MinMaxCurve also has a mode, curves and a second
        /// constant, and its float conversion sets the mode to Constant.
        /// </summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }

            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        /// <summary>A start colour picked between two colours.</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) : this(color, color) { }

            public MinMaxGradient(Color min, Color max)
            {
                colorMin = min;
                colorMax = max;
            }

            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            /// <summary>
            /// Read-only here; in Unity, color can also be set, and setting it writes colorMax.
            /// </summary>
            public Color color => colorMax;
        }
    }

    /// <summary>
    /// Keeps only some of Unity's shape types (no Donut, Rectangle or SkinnedMeshRenderer, for
    /// example), but the ones it keeps have Unity's numbers.
    /// </summary>
    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Mesh = 6,
        ConeVolume = 8,
        Circle = 10,
        SingleSidedEdge = 12,
        MeshRenderer = 13,
    }

    public enum ParticleSystemScalingMode
    {
        Hierarchy,
        Local,
        Shape,
    }

    /// <summary>The renderer of a particle system; it keeps its materials.</summary>
    public class ParticleSystemRenderer : Renderer
    {
    }

    public enum ParticleSystemMeshShapeType
    {
        Vertex,
        Edge,
        Triangle,
    }
}
