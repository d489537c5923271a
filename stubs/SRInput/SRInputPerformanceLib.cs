// Stand-in for the lab maker's SR input library, its performance part (SRInputPerformanceLib): input
// "performances", components on a GameObject that turn a user's input into the callbacks a part set by key
// (the key names the input button, e.g. "mastercontrol0"). A GameObject holds at most one performance of a
// kind; the id that CreatePerformance gives out is its event object's id (SRInputEventSystemLib), so every
// performance on one object is found by that id and its kind. The user's input is the host's part: the
// public methods marked so below deliver it, honouring the enable flag and the ranges.
using System;
using System.Collections.Generic;
using UnityEngine;
using SRInputEventSystemLib;
using SRInputInteractiveLib;

namespace SRInputPerformanceLib
{
    public static class SRPerformanceFacade
    {
        static readonly Dictionary<Type, Type> s_Kinds = new Dictionary<Type, Type>
        {
            { typeof(ISRRotateComponent), typeof(SRRotatePerformance) },
            { typeof(ISRClickComponent), typeof(SRClickPerformance) },
            { typeof(ISRPointEnterComponent), typeof(SRPointEnterPerformance) },
            { typeof(ISRPartSliderComponent), typeof(SRPartSliderPerformance) },
            { typeof(ISRMoveComponent), typeof(SRMovePerformance) },
        };

        /// <summary>
        /// The performance of kind T on go (or on its child at path), made if it has none; id is the object's
        /// id. Null, with id -1, when there is no object at path.
        /// </summary>
        public static T CreatePerformance<T>(GameObject go, string path, out int id) where T : class
        {
            Transform target = string.IsNullOrEmpty(path) ? go.transform : go.transform.Find(path);
            id = -1;
            if (target == null) return null;
            id = SREventFacade.eventObjManager.Register(target.gameObject).id;
            T existing = target.GetComponent<T>();
            if (existing != null) return existing;
            var performance = (SRPerformance)target.gameObject.AddComponent(s_Kinds[typeof(T)]);
            performance.m_Path = path;
            return performance as T;
        }

        public static T GetPerformance<T>(int id) where T : class => GetPerformance<T>(SREventFacade.eventObjManager.Find(id));

        /// <summary>The object's performance of kind T, or null.</summary>
        public static T GetPerformance<T>(GameObject go) where T : class => go == null ? null : go.GetComponent<T>();

        public static void DelPerformance<T>(int id) where T : class
        {
            if (GetPerformance<T>(id) is SRPerformance performance) UnityEngine.Object.DestroyImmediate(performance);
        }
    }

    /// <summary>What every performance keeps: its path, enable flag and callbacks by key.</summary>
    public abstract class SRPerformance : MonoBehaviour
    {
        internal string m_Path;
        readonly Dictionary<string, Action<SRInteractiveData>> m_Callbacks = new Dictionary<string, Action<SRInteractiveData>>();

        public bool Enabled { get; private set; } = true;

        public void SetCallBack(string key, Action<SRInteractiveData> callback) => m_Callbacks[key] = callback;

        public void SetEnableCtrl(bool enable) => Enabled = enable;

        /// <summary>An event of this kind for the callbacks, filled with the part's pose.</summary>
        protected SRInteractiveData Data(string type, float process, bool focus) => new SRInteractiveData
        {
            m_strType = type,
            m_strPath = m_Path,
            m_v3EulerAngles = transform.localEulerAngles,
            m_fProcess = process,
            m_bFocus = focus,
            m_goInteractiveObj = gameObject,
        };

        /// <summary>Gives the event to the callback of the key, if the performance is enabled; false if nothing took it.</summary>
        protected bool Send(string key, SRInteractiveData data)
        {
            if (!Enabled || !m_Callbacks.TryGetValue(key, out Action<SRInteractiveData> callback)) return false;
            callback?.Invoke(data);
            return true;
        }

        /// <summary>Gives the event to every callback, whatever its key.</summary>
        protected void SendAll(SRInteractiveData data)
        {
            foreach (Action<SRInteractiveData> callback in new List<Action<SRInteractiveData>>(m_Callbacks.Values))
                callback?.Invoke(data);
        }
    }

    /// <summary>
    /// Turning by drag: the part turns about its chosen own axis (not at all for WroldAxis), its angle kept in
    /// the range set for that axis; the progress is the angle's place in the range (a share of a full turn
    /// when the range is open).
    /// </summary>
    public class SRRotatePerformance : SRPerformance, ISRRotateComponent
    {
        readonly Dictionary<RotateType, (float min, float max)> m_Ranges = new Dictionary<RotateType, (float, float)>();

        public RotateType Axis { get; private set; }
        public RotateMode Mode { get; private set; }
        /// <summary>The part's angle in degrees from where it started, with the offsets set.</summary>
        public float Angle { get; private set; }

        public void SetRotateAxies(RotateType type) => Axis = type;
        public void SetAngleRange(RotateType type, float min, float max) => m_Ranges[type] = (min, max);
        public void SetRotateMode(RotateMode mode) => Mode = mode;

        /// <summary>The part was turned by angle degrees outside a drag; the input follows it.</summary>
        public void SetRotateOffset(float angle) => Angle += angle;

        (float min, float max) Range => m_Ranges.TryGetValue(Axis, out var range) ? range : (float.NegativeInfinity, float.PositiveInfinity);

        float Process
        {
            get
            {
                var (min, max) = Range;
                if (float.IsInfinity(min) || float.IsInfinity(max)) return (Angle % 360f + 360f) % 360f / 360f;
                return max > min ? (Angle - min) / (max - min) : 0f;
            }
        }

        /// <summary>The host's part: the user takes hold of the part with the key's button.</summary>
        public bool BeginRotate(string key) => Send(key, Data("BeginRotate", Process, true));

        /// <summary>The host's part: the user's drag turns the part by degrees, as far as its range allows.</summary>
        public bool Rotate(string key, float degrees)
        {
            if (!Enabled) return false;
            var (min, max) = Range;
            float turned = Mathf.Clamp(Angle + degrees, min, max) - Angle;
            Angle += turned;
            Vector3 axis = Axis == RotateType.SelfForward ? Vector3.forward : Axis == RotateType.SelfUp ? Vector3.up : Axis == RotateType.SelfRight ? Vector3.right : Vector3.zero;
            if (axis != Vector3.zero) transform.localRotation = transform.localRotation * Quaternion.AngleAxis(turned, axis);
            SRInteractiveData data = Data("Rotate", Process, true);
            data.m_v3Offset = axis * turned;
            return Send(key, data);
        }

        /// <summary>The host's part: the user lets the part go.</summary>
        public bool EndRotate(string key) => Send(key, Data("EndRotate", Process, false));
    }

    public class SRClickPerformance : SRPerformance, ISRClickComponent
    {
        /// <summary>The host's part: the user clicks the part, or the child hit of it, with the key's button.</summary>
        public bool Click(string key, GameObject hit = null)
        {
            SRInteractiveData data = Data("Click", 0f, false);
            data.m_goInteractiveObj = hit ?? gameObject;
            return Send(key, data);
        }
    }

    /// <summary>Pointing at a part; the trigger type picks the events: 0 coming on, 1 leaving, 2 both.</summary>
    public class SRPointEnterPerformance : SRPerformance, ISRPointEnterComponent
    {
        public int TriggerType { get; private set; }

        public void SetEventTriggerType(int type) => TriggerType = type;

        /// <summary>The host's part: the pointer comes onto the part (true) or leaves it (false); false if no event is sent.</summary>
        public bool Point(bool enter)
        {
            if (!Enabled || TriggerType != 2 && TriggerType != (enter ? 0 : 1)) return false;
            SRInteractiveData data = Data("PointEnter", 0f, false);
            data.m_bEnter = enter;
            SendAll(data);
            return true;
        }
    }

    /// <summary>Sliding by drag along a local axis, the part's local position kept in the range; the progress is its place in it.</summary>
    public class SRPartSliderPerformance : SRPerformance, ISRPartSliderComponent
    {
        public SliderType Axis { get; private set; }
        public float Min { get; private set; }
        public float Max { get; private set; }

        public void SetPartSliderRange(SliderType type, float min, float max)
        {
            Axis = type;
            Min = min;
            Max = max;
        }

        Vector3 Direction => Axis == SliderType.x ? Vector3.right : Axis == SliderType.y ? Vector3.up : Vector3.forward;
        float Position => Vector3.Dot(transform.localPosition, Direction);
        float Process => Max > Min ? (Position - Min) / (Max - Min) : 0f;

        /// <summary>The host's part: the user takes hold of the part with the key's button.</summary>
        public bool BeginSlide(string key) => Send(key, Data("SliderBegin", Process, true));

        /// <summary>The host's part: the user's drag moves the part by distance along its axis, as far as its range allows.</summary>
        public bool Slide(string key, float distance)
        {
            if (!Enabled) return false;
            Vector3 shift = Direction * (Mathf.Clamp(Position + distance, Min, Max) - Position);
            transform.localPosition += shift;
            SRInteractiveData data = Data("SliderUpdate", Process, true);
            data.m_v3Offset = shift;
            return Send(key, data);
        }

        /// <summary>The host's part: the user lets the part go.</summary>
        public bool EndSlide(string key) => Send(key, Data("SliderEnd", Process, false));
    }

    /// <summary>Moving a part by hand; it keeps the objects it does not climb onto.</summary>
    public class SRMovePerformance : SRPerformance, ISRMoveComponent
    {
        readonly List<ISREventObject> m_ClimbIgnore = new List<ISREventObject>();

        public IReadOnlyList<ISREventObject> ClimbIgnoreObjects => m_ClimbIgnore;

        public void AddClimbIgnoreObject(ISREventObject obj)
        {
            if (!m_ClimbIgnore.Contains(obj)) m_ClimbIgnore.Add(obj);
        }

        public void RemoveClimbIgnoreObject(ISREventObject obj) => m_ClimbIgnore.Remove(obj);
    }
}
