// Stand-in for Unity's legacy animation: Animation, AnimationState, AnimationClip, AnimationCurve,
// AnimationEvent and WrapMode. An Animation plays its legacy clips with the player loop: after the
// frame's Updates it moves each playing state's time on by Time.deltaTime times the state's speed, sets
// the clip's curves on the object's components ("localEulerAngles.x", "localPosition.y", ...), and raises
// each AnimationEvent whose time it passed with SendMessage(functionName, stringParameter). It is a
// MonoBehaviour here only so that the player loop updates it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float time { get; set; }
    }

    /// <summary>A curve through its keys, with smooth tangents: the neighbours' slope inside, flat at the ends.</summary>
    public class AnimationCurve
    {
        internal readonly List<(float time, float value)> m_Keys = new List<(float, float)>();

        /// <summary>The new key's index, or -1 when a key already stands at that time.</summary>
        public int AddKey(float time, float value)
        {
            if (m_Keys.Any(k => k.time == time)) return -1;
            m_Keys.Add((time, value));
            m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            return m_Keys.FindIndex(k => k.time == time);
        }

        internal float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            int last = m_Keys.Count - 1;
            if (!(time > m_Keys[0].time)) return m_Keys[0].value;
            if (time >= m_Keys[last].time) return m_Keys[last].value;
            int i = m_Keys.FindLastIndex(k => k.time <= time);
            float h = m_Keys[i + 1].time - m_Keys[i].time, s = (time - m_Keys[i].time) / h, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * m_Keys[i].value + (s3 - 2f * s2 + s) * h * Tangent(i)
                + (3f * s2 - 2f * s3) * m_Keys[i + 1].value + (s3 - s2) * h * Tangent(i + 1);
        }

        float Tangent(int i) => i == 0 || i == m_Keys.Count - 1 ? 0f
            : (m_Keys[i + 1].value - m_Keys[i - 1].value) / (m_Keys[i + 1].time - m_Keys[i - 1].time);
    }

    public sealed class AnimationClip : Object
    {
        internal const float FrameRate = 60f;
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> m_Curves =
            new List<(string, Type, string, AnimationCurve)>();
        internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        internal float m_Length = -1f;

        public bool legacy { get; set; }

        /// <summary>The last key time of its curves, or the length of the frame range it was cut from.</summary>
        internal float length => m_Length >= 0f ? m_Length
            : m_Curves.SelectMany(c => c.curve.m_Keys).Select(k => k.time).DefaultIfEmpty(0f).Max();

        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);

        /// <summary>Animates one property of the component of that type on the object at the path ("" for the clip's own object).</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) =>
            m_Curves.Add((relativePath, type, propertyName, curve));
    }

    public sealed class AnimationState
    {
        internal AnimationClip m_Clip;
        internal float m_Time;
        internal bool m_Enabled;

        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : MonoBehaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        /// <summary>The wrap mode of every state.</summary>
        public WrapMode wrapMode { get; set; } = WrapMode.Once;

        public AnimationState this[string name] => m_States.TryGetValue(name, out AnimationState state) ? state : null;

        public AnimationClip GetClip(string name) => this[name]?.m_Clip;

        public void AddClip(AnimationClip clip, string newName) =>
            m_States[newName] = new AnimationState { m_Clip = clip };

        /// <summary>A new clip of the frames first to last (at 60 frames a second), with their events.</summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
        {
            float start = firstFrame / AnimationClip.FrameRate;
            var part = new AnimationClip { name = newName, legacy = clip.legacy, m_Length = (lastFrame - firstFrame) / AnimationClip.FrameRate };
            foreach (var (path, type, property, curve) in clip.m_Curves)
            {
                var shifted = new AnimationCurve();
                foreach (var (time, value) in curve.m_Keys) shifted.AddKey(time - start, value);
                part.SetCurve(path, type, property, shifted);
            }
            foreach (AnimationEvent e in clip.m_Events.Where(e => e.time >= start && e.time - start <= part.m_Length))
                part.AddEvent(new AnimationEvent { functionName = e.functionName, stringParameter = e.stringParameter, time = e.time - start });
            AddClip(part, newName);
        }

        /// <summary>Stops the other states and plays this one, from its start unless it is playing already.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
                return false;
            }
            if (!state.m_Clip.legacy)
            {
                Debug.LogError($"The AnimationClip '{state.m_Clip.name}' used by the Animation component '{name}' must be marked as Legacy.");
                return false;
            }
            foreach (AnimationState other in m_States.Values.Where(s => s != state)) Rewind(other);
            state.m_Enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in m_States.Values) Rewind(state);
        }

        public void Stop(string name)
        {
            if (this[name] != null) Rewind(this[name]);
        }

        static void Rewind(AnimationState state)
        {
            state.m_Enabled = false;
            state.m_Time = 0f;
        }

        /// <summary>Unity samples animations after Update and coroutines, before LateUpdate's scripts.</summary>
        void LateUpdate()
        {
            foreach (AnimationState state in m_States.Values.Where(s => s.m_Enabled).ToList())
            {
                AnimationClip clip = state.m_Clip;
                float from = state.m_Time, to = from + Time.deltaTime * state.speed;
                Raise(clip, from, to);
                if (to >= clip.length)
                {
                    if (wrapMode != WrapMode.Loop || clip.length <= 0f)
                    {
                        Sample(clip, clip.length);
                        Rewind(state);
                        continue;
                    }
                    to %= clip.length;
                    Raise(clip, 0f, to);
                }
                state.m_Time = to;
                Sample(clip, to);
            }
        }

        /// <summary>The events after the first time (from it, when it is the start) up to the second.</summary>
        void Raise(AnimationClip clip, float after, float upTo)
        {
            foreach (AnimationEvent e in clip.m_Events.ToList())
                if ((after <= 0f ? e.time >= after : e.time > after) && e.time <= upTo)
                    gameObject.SendMessage(e.functionName, e.stringParameter);
        }

        void Sample(AnimationClip clip, float time)
        {
            foreach (var (path, type, property, curve) in clip.m_Curves)
            {
                Component target = (path == "" ? transform : transform.Find(path))?.GetComponent(type);
                string[] parts = property.Split('.');
                PropertyInfo p = target?.GetType().GetProperty(parts[0]);
                if (p == null) continue;
                float value = curve.Evaluate(time);
                if (parts.Length == 1)
                {
                    p.SetValue(target, value);
                    continue;
                }
                var v = (Vector3)p.GetValue(target);
                p.SetValue(target, parts[1] == "x" ? new Vector3(value, v.y, v.z) : parts[1] == "y" ? new Vector3(v.x, value, v.z) : new Vector3(v.x, v.y, value));
            }
        }
    }
}
