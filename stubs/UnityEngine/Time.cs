// Stand-in for UnityEngine.Time: advanced by PlayerLoop.Step, never by the wall clock. As in Unity, the clocks
// count in doubles, so that long runs keep whole fixed steps.
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime;
        internal static bool s_InFixedStep;

        /// <summary>Inside FixedUpdate this is the fixed step, as in Unity.</summary>
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        internal static double s_Time, s_FixedTime;

        public static float time => (float)s_Time;
        public static float fixedTime => (float)s_FixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
            realtimeSinceStartup += dt;
        }
    }
}
