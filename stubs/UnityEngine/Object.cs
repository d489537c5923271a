// Stand-in for UnityEngine.Object: names, unique instance ids, Unity's "destroyed == null" semantics,
// Destroy at the end of the frame and Instantiate with "(Clone)" names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Whether an object is shown in the editor and saved; the stand-in only keeps it.</summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = DontSaveInEditor | DontSaveInBuild | DontUnloadUnusedAsset,
        HideAndDontSave = HideInHierarchy | DontSave | NotEditable,
    }

    public class Object
    {
        static int s_nextId;
        int m_InstanceID = Interlocked.Increment(ref s_nextId);
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && !ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() => m_InstanceID;

        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Takes effect at the end of the frame in which the delay has run out.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) PlayerLoop.DestroyNow(obj);
        }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj) => Destroy(obj);

        /// <summary>The object itself if it is a GameObject, else the GameObject a component is on.</summary>
        static GameObject OwnerOf(Object o) => o as GameObject ?? (o as Component)?.gameObject;

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = OwnerOf(target);
            if (go) go.transform.root.gameObject.m_SceneName = "DontDestroyOnLoad";
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.SceneObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.m_Components.Cast<Object>().Prepend(go)).OfType<T>().ToArray();

        /// <summary>A copy placed under the parent, keeping the original's local pose.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T copy = Instantiate(original);
            GameObject go = OwnerOf(copy);
            go?.transform.SetParent(parent, false);
            return copy;
        }

        /// <summary>A copy placed under the parent at the given world position and rotation.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Instantiate(original, parent);
            Transform t = OwnerOf(copy)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = OwnerOf(original);
            if (ReferenceEquals(source, null))
            {
                // MemberwiseClone makes a shallow copy, so arrays, lists and other reference
                // fields stay shared with the original, whereas Unity's Instantiate copies an
                // object's serialized fields into the new object.
                var copy = (T)original.MemberwiseClone();
                copy.m_InstanceID = Interlocked.Increment(ref s_nextId);
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = PlayerLoop.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            PlayerLoop.Activate(clone);
            return (T)map[original];
        }
    }
}
