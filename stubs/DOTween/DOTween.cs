// Stand-in for the third-party DOTween tweening library (DG.Tweening): Transform move and rotate tweens
// with an ease, sequences, OnUpdate/OnComplete callbacks, DOKill and Complete. Live tweens advance by
// Time.deltaTime in the Update of a hidden "[DOTween]" driver object, so they run with PlayerLoop.Step as
// in Unity.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, OutQuad,
    }

    /// <summary>Fast turns the shortest way to the end angles; FastBeyond360 turns through every degree between.</summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
    }

    public abstract class Tween
    {
        internal Component m_Target;
        internal float m_Duration;
        internal float m_Elapsed;
        internal bool m_Killed;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnUpdate;
        internal TweenCallback m_OnComplete;

        /// <summary>Sets the target's value for an eased fraction (1 sets the end value exactly).</summary>
        internal abstract void Apply(float fraction);

        /// <summary>Whether the tween still has something to move.</summary>
        internal virtual bool Alive => m_Target;

        internal void Advance(float deltaTime)
        {
            m_Elapsed += deltaTime;
            if (m_Elapsed >= m_Duration - 1e-5f) // allowing for the rounding of summed frame times
            {
                Finish();
                return;
            }
            Apply(Evaluate(m_Ease, m_Elapsed / m_Duration));
            m_OnUpdate?.Invoke();
        }

        /// <summary>Jumps to the end value, calls OnUpdate, kills the tween, then calls OnComplete (no target: just kills).</summary>
        internal void Finish()
        {
            if (!Alive)
            {
                Kill();
                return;
            }
            Apply(1f);
            m_OnUpdate?.Invoke();
            Kill();
            m_OnComplete?.Invoke();
        }

        internal void Kill()
        {
            m_Killed = true;
            DOTweenDriver.s_Tweens.Remove(this);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                default: return t * (2f - t); // OutQuad, DOTween's default ease
            }
        }
    }

    /// <summary>A tween of a Vector3 value of its target, read and written through the given accessors.</summary>
    public class Tweener : Tween
    {
        readonly Func<Vector3> m_Getter;
        readonly Action<Vector3> m_Setter;
        readonly Vector3 m_End;
        readonly bool m_Snapping;
        bool m_Started;
        Vector3 m_Start;

        internal Tweener(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration, bool snapping)
        {
            m_Target = target;
            m_Getter = getter;
            m_Setter = setter;
            m_End = end;
            m_Duration = duration;
            m_Snapping = snapping;
            DOTweenDriver.Add(this);
        }

        internal override void Apply(float fraction)
        {
            if (!m_Started)
            {
                // DOTween reads the start value when the tween starts: on its first update after creation.
                m_Started = true;
                m_Start = m_Getter();
            }
            Vector3 v = fraction >= 1f ? m_End : m_Start + (m_End - m_Start) * fraction;
            if (m_Snapping)
                v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            m_Setter(v);
        }
    }

    /// <summary>
    /// Tweens played as one: each appended tween after those before it, each joined one beside the one
    /// appended last. The sequence drives them; their own OnUpdate runs with it.
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> m_Items = new List<(float, Tween)>();
        float m_LastStart;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
            DOTweenDriver.Add(this);
        }

        internal override bool Alive => true;

        internal Sequence Add(Tween tween, bool join)
        {
            DOTweenDriver.s_Tweens.Remove(tween);
            m_LastStart = join ? m_LastStart : m_Duration;
            m_Items.Add((m_LastStart, tween));
            m_Duration = Math.Max(m_Duration, m_LastStart + tween.m_Duration);
            return this;
        }

        internal override void Apply(float fraction)
        {
            float time = fraction * m_Duration;
            foreach (var (start, tween) in m_Items)
            {
                if (time < start || !tween.Alive) continue;
                float local = tween.m_Duration > 0f ? Math.Min((time - start) / tween.m_Duration, 1f) : 1f;
                tween.Apply(local >= 1f ? 1f : Evaluate(tween.m_Ease, local));
                tween.m_OnUpdate?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        public static DG.Tweening.Sequence Sequence() => new DG.Tweening.Sequence();
    }

    /// <summary>The hidden driver: advances every live tween by Time.deltaTime each frame.</summary>
    internal sealed class DOTweenDriver : MonoBehaviour
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenDriver s_Instance;

        internal static void Add(Tween tween)
        {
            if (!s_Instance)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<DOTweenDriver>();
            }
            s_Tweens.Add(tween);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in s_Tweens.ToArray())
            {
                if (tween.m_Killed) continue;
                if (!tween.Alive) tween.Kill();
                else tween.Advance(dt);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, () => new Vector3(0f, target.localPosition.y, 0f),
                v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z), new Vector3(0f, endValue, 0f), duration, snapping);

        /// <summary>Turns the local Euler angles to the end ones: by the shortest way (Fast), or through every degree between.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = target.localEulerAngles, end = endValue;
            if (mode == RotateMode.Fast)
                end = start + new Vector3(Mathf.DeltaAngle(start.x, end.x), Mathf.DeltaAngle(start.y, end.y), Mathf.DeltaAngle(start.z, end.z));
            return new Tweener(target, () => target.localEulerAngles, v => target.localEulerAngles = v, end, duration, false);
        }

        /// <summary>Kills every live tween of the target, completing it first if asked; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            List<Tween> matches = DOTweenDriver.s_Tweens.FindAll(t => ReferenceEquals(t.m_Target, target));
            foreach (Tween tween in matches)
            {
                if (tween.m_Killed) continue;
                if (complete) tween.Finish();
                else tween.Kill();
            }
            return matches.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) => s.Add(t, false);
        public static Sequence Join(this Sequence s, Tween t) => s.Add(t, true);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.m_OnComplete = action);
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.m_OnUpdate = action);
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => Set(t, x => x.m_Ease = ease);

        static T Set<T>(T t, Action<Tween> set) where T : Tween
        {
            set(t);
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Jumps a live tween to its end (OnUpdate, then OnComplete) and kills it; null does nothing.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || t.m_Killed) return;
            t.Finish();
        }
    }
}
