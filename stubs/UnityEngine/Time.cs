// Stand-in for UnityEngine.Time: advanced by PlayerLoop.Step, never by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime;
        internal static bool s_InFixedStep;

        /// <summary>Inside FixedUpdate this is the fixed step, as in Unity.</summary>
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            s_DeltaTime = dt * timeScale;
            time += s_DeltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
    }
}
