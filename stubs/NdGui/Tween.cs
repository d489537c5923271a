// Stand-in for the lab maker's NdGui tweening (NdGui.Tweening): a Transform rotation tween to Euler angles
// over a duration, at an even pace (spherical interpolation of the rotation). Live tweens advance by
// Time.deltaTime in the Update of a hidden "[NdGui.Tweening]" driver object, so they run with
// PlayerLoop.Step. A new DORotate on a transform replaces a rotation tween still running on it.
using System.Collections.Generic;
using UnityEngine;

namespace NdGui.Tweening
{
    public class Tween
    {
        internal readonly Transform m_Target;
        readonly Quaternion m_End;
        readonly float m_Duration;
        float m_Elapsed;
        bool m_Started;
        Quaternion m_Start;
        internal bool m_Killed;

        internal Tween(Transform target, Quaternion end, float duration)
        {
            m_Target = target;
            m_End = end;
            m_Duration = duration;
        }

        internal void Advance(float deltaTime)
        {
            if (!m_Started)
            {
                // The start is read when the tween starts: on its first update after creation.
                m_Started = true;
                m_Start = m_Target.rotation;
            }
            m_Elapsed += deltaTime;
            if (m_Elapsed >= m_Duration - 1e-5f) // allowing for the rounding of summed frame times
            {
                m_Target.rotation = m_End;
                m_Killed = true;
                return;
            }
            m_Target.rotation = Quaternion.Slerp(m_Start, m_End, m_Elapsed / m_Duration);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Rotates the transform to the given Euler angles (world) over duration seconds.</summary>
        public static Tween DORotate(this Transform t, Vector3 endValue, float duration)
        {
            var tween = new Tween(t, Quaternion.Euler(endValue), duration);
            TweenDriver.Add(tween);
            return tween;
        }
    }

    /// <summary>The hidden driver: advances every live tween by Time.deltaTime each frame.</summary>
    internal sealed class TweenDriver : MonoBehaviour
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static TweenDriver s_Instance;

        internal static void Add(Tween tween)
        {
            if (!s_Instance)
            {
                var go = new GameObject("[NdGui.Tweening]");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<TweenDriver>();
            }
            foreach (Tween running in s_Tweens)
            {
                if (ReferenceEquals(running.m_Target, tween.m_Target)) running.m_Killed = true;
            }
            s_Tweens.RemoveAll(x => x.m_Killed);
            s_Tweens.Add(tween);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (!tween.m_Target) tween.m_Killed = true;
                if (!tween.m_Killed) tween.Advance(dt);
            }
            s_Tweens.RemoveAll(x => x.m_Killed);
        }
    }
}
