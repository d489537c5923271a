// The host side of the engine stand-in. The host calls Init once with the project's Assets folder, then
// Step for every frame. Step calls Start, FixedUpdate, Update, coroutines, Invoke timers, LateUpdate,
// OnRenderObject (the frame's rendering), end-of-frame coroutines and pending destroys, in Unity's order. Messages are found by name, at any
// access level, up the class chain.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>
        /// The active scene always has this one fixed name in this stub, whereas Unity takes the
        /// name from whichever scene is loaded.
        /// </summary>
        internal const string ActiveSceneName = "Lab";
        internal static bool s_BuildingAsset;
        internal static bool s_Cloning;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
            public float rate;
        }

        /// <summary>Names the project's Assets folder; ProjectSettings/ sits beside it, as in a Unity project.</summary>
        public static void Init(string assetsFolder)
        {
            Application.dataPath = Path.GetFullPath(assetsFolder).TrimEnd('/', '\\').Replace('\\', '/');
            TagManager.Load(Path.Combine(Application.dataPath, "..", "ProjectSettings", "TagManager.txt"));
        }

        /// <summary>Advances one frame of the given length in seconds.</summary>
        public static void Step(float deltaTime)
        {
            // What the host destroyed between frames goes before the frame, as at the end of a frame in Unity.
            FlushDestroys();
            Time.Advance(deltaTime);
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                Send(mb, "Start");
            }
            while (Due(Time.s_FixedTime + Time.fixedDeltaTime))
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    RunMessage("FixedUpdate");
                    Physics.RaiseTriggers();
                    Resume(c => c.m_Wait is WaitForFixedUpdate);
                }
                finally { Time.s_InFixedStep = false; }
            }
            RunMessage("Update");
            Resume(c => c.m_Wait switch
            {
                WaitForSeconds _ => Due(c.m_ResumeTime),
                Coroutine other => other.m_Done,
                WaitForEndOfFrame _ or WaitForFixedUpdate _ => false,
                _ => Time.frameCount > c.m_YieldFrame,
            });
            RunInvokes();
            RunMessage("LateUpdate");
            GL.BeginFrame();
            RunMessage("OnRenderObject");
            Resume(c => c.m_Wait is WaitForEndOfFrame);
            // Pending destroys are carried out here, after OnRenderObject and the end-of-frame
            // coroutines, and again at the start of the next Step. Unity carries out delayed
            // destruction after the Update loop but before rendering.
            FlushDestroys();
        }

        /// <summary>Destroys what is due; what an OnDestroy destroys goes at the same time.</summary>
        static void FlushDestroys()
        {
            while (s_PendingDestroy.FirstOrDefault(p => Due(p.time)).obj is Object obj)
            {
                s_PendingDestroy.RemoveAll(p => ReferenceEquals(p.obj, obj));
                if (obj) DestroyNow(obj);
            }
        }

        /// <summary>Whether a moment has come, allowing for the rounding of the summed frame times.</summary>
        static bool Due(double moment) => moment <= Time.s_Time + 1e-5;

        internal static IEnumerable<GameObject> SceneObjects() => s_Objects.Where(go => go).ToList();

        internal static void Register(GameObject go) => s_Objects.Add(go);

        /// <summary>Awoken, enabled behaviours of active objects, in creation order.</summary>
        static List<MonoBehaviour> Live() =>
            s_Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<MonoBehaviour>())
                .Where(mb => mb.m_Awoken && mb.enabled).ToList();

        static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (mb.m_Started && mb && mb.isActiveAndEnabled) Send(mb, message);
        }

        internal static Component Construct(GameObject owner, Type type)
        {
            GameObject previous = Component.s_Owner;
            Component.s_Owner = owner;
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            finally { Component.s_Owner = previous; }
        }

        /// <summary>A method by name with no parameter, or with one that takes an argument of argType.</summary>
        internal static MethodInfo FindMethod(Type type, string name, Type argType = null)
        {
            if (s_Methods.TryGetValue((type, name, argType), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && (argType == null
                        ? m.GetParameters().Length == 0
                        : m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(argType)));
            return s_Methods[(type, name, argType)] = found;
        }

        /// <summary>Calls a message if the behaviour has it; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            if (FindMethod(mb.GetType(), message) != null && Call(mb, message) is IEnumerator routine)
                StartCoroutine(mb, routine);
        }

        /// <summary>A message with one argument to every behaviour of an object that has it.</summary>
        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo m = mb.m_Awoken && mb ? FindMethod(mb.GetType(), message, arg.GetType()) : null;
                if (m == null) continue;
                try { m.Invoke(mb, new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        /// <summary>Calls a parameterless method by name; an exception in it is logged, as Unity does.</summary>
        internal static object Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method);
            if (m == null)
            {
                Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{method} couldn't be called.");
                return null;
            }
            try { return m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_Awoken && mb.enabled) Send(mb, "OnDisable");
            StopCoroutines(mb, c => true);
        }

        /// <summary>Awake and OnEnable for every active behaviour of a new tree.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (Transform t in root.transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (MonoBehaviour mb in t.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                        Wake(mb);
        }

        /// <summary>
        /// Copies a tree: the objects, their transforms, and the serialised fields of every component
        /// (public or [SerializeField]), with references into the tree pointed at the copies.
        /// </summary>
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool asset = s_BuildingAsset, cloning = s_Cloning;
            s_BuildingAsset = false;
            s_Cloning = true;
            try
            {
                GameObject copy = CopyObjects(source, null, map);
                foreach (var pair in map.Where(p => p.Key is Component && p.Key.GetType() != typeof(Transform)))
                    CopyFields(pair.Key, pair.Value, map);
                return copy;
            }
            finally
            {
                s_BuildingAsset = asset;
                s_Cloning = cloning;
            }
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            copy.AddComponent(source.transform.GetType());
            copy.tag = source.tag;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform)
                CopyObjects(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Whether a field is copied depends here only on its access, its attributes
                    // and readonly, not on its type. A public Dictionary, or a field whose class
                    // lacks [Serializable], is copied into the clone. Unity does not serialise
                    // such fields, so in a Unity clone they keep whatever the new component's own
                    // initialisers gave them.
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly;
                    if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
                // A plain class instance or a non-generic list falls through to here and is handed
                // to the copy as the same reference, so the original and the clone share and
                // change one object. Unity's Instantiate gives the clone its own separate copy of
                // a serialisable class held in a field.
                default:
                    return value;
            }
        }

        internal static void ScheduleDestroy(Object obj, float time) => s_PendingDestroy.Add((obj, time));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                case GameObject go:
                    var tree = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                    var behaviours = tree.SelectMany(g => g.m_Components.OfType<MonoBehaviour>().Select(mb => (g, mb))).ToList();
                    foreach (var (g, b) in behaviours)
                        if (g.activeInHierarchy && b.m_Awoken && b.enabled) Send(b, "OnDisable");
                    foreach (var (_, b) in behaviours)
                        if (b.m_Awoken) Send(b, "OnDestroy");
                    go.transform.SetParent(null, false);
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.m_Components) Forget(c);
                        g.m_Destroyed = true;
                        s_Objects.Remove(g);
                    }
                    return;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.m_Awoken && mb.isActiveAndEnabled) Send(mb, "OnDisable");
                        if (mb.m_Awoken) Send(mb, "OnDestroy");
                    }
                    c.gameObject.m_Components.Remove(c);
                    Forget(c);
                    return;
                default:
                    obj.m_Destroyed = true;
                    return;
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            s_Coroutines.RemoveAll(co => co.m_Owner == (object)c);
            s_Invokes.RemoveAll(i => i.owner == (object)c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs a coroutine up to its next wait; a yielded IEnumerator runs nested, at once.</summary>
        static void Advance(Coroutine c)
        {
            while (c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!more) { c.m_Stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = top.Current;
                c.m_YieldFrame = Time.frameCount;
                if (c.m_Wait is WaitForSeconds w) c.m_ResumeTime = Time.s_Time + w.m_Seconds;
                return;
            }
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
                if (!c.m_Done && s_Coroutines.Contains(c) && ready(c)) Advance(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == (object)owner && match(c)).ToList())
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.s_Time + delay, rate = rate });

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.Where(i => Due(i.time)).ToList())
            {
                if (!s_Invokes.Contains(i) || !i.owner.gameObject.activeInHierarchy) continue;
                if (i.rate > 0f) i.time += i.rate;
                else s_Invokes.Remove(i);
                Call(i.owner, i.method);
            }
        }
    }

    /// <summary>Marks a private field as serialised, so that Instantiate copies it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
