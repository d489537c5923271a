// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), tags, layers,
// scenes, lookups by type (interfaces too), in children and in parents, and SendMessage by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal string m_SceneName;
        internal readonly bool m_IsAsset;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            m_IsAsset = PlayerLoop.s_BuildingAsset;
            m_SceneName = m_IsAsset ? null : PlayerLoop.ActiveSceneName;
            transform = (Transform)PlayerLoop.Construct(this, typeof(Transform));
            m_Components.Add(transform);
            if (!m_IsAsset) PlayerLoop.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here. Unity takes only layers 0 to 31 and reports an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }
        public Scene scene => new Scene(transform.root.gameObject.m_SceneName);

        public string tag
        {
            get => m_Tag;
            set
            {
                if (!TagManager.IsTag(value)) throw new UnityException($"Tag: {value} is not defined.");
                m_Tag = value;
            }
        }

        /// <summary>
        /// A plain string comparison, so an undefined tag just gives false. Unity reports an
        /// undefined tag as an error.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public bool activeSelf => m_ActiveSelf;
        [Obsolete("GameObject.active is obsolete. Use activeSelf or activeInHierarchy.")]
        public bool active => activeInHierarchy;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = transform.SelfAndDescendants().Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
            m_ActiveSelf = value;
            if (m_IsAsset) return;
            foreach (var (go, wasActive) in before)
            {
                if (go.activeInHierarchy == wasActive) continue;
                foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (wasActive) PlayerLoop.Deactivate(mb);
                    else PlayerLoop.Wake(mb);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType.IsInstanceOfType(transform)) return transform;
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (required != null && !required.IsAbstract && GetComponent(required) == null) AddComponent(required);
            var c = PlayerLoop.Construct(this, componentType);
            if (c is Transform replacement)
            {
                transform.MoveTo(replacement);
                m_Components[m_Components.IndexOf(transform)] = replacement;
                transform = replacement;
                return replacement;
            }
            m_Components.Add(c);
            if (c is MonoBehaviour mb && !m_IsAsset && !PlayerLoop.s_Cloning && activeInHierarchy) PlayerLoop.Wake(mb);
            return c;
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.m_Components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Calls the method of that name, at any access level, on every behaviour of an active object that has
        /// it: with the value where it takes one of its type, else without. No receiver logs, as in Unity.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (MonoBehaviour mb in m_Components.OfType<MonoBehaviour>().Where(mb => mb.m_Awoken && mb).ToList())
            {
                MethodInfo m = (value == null ? null : PlayerLoop.FindMethod(mb.GetType(), methodName, value.GetType()))
                    ?? PlayerLoop.FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            if (!received) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>
        /// A new object of the primitive's shape, its mesh, a renderer and a collider: a quad 1 on a side facing
        /// -z, or a cylinder 2 high and 1 across along y (its side as 16 faces) with a capsule collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var mesh = new Mesh { name = type.ToString() };
            if (type == PrimitiveType.Cylinder)
            {
                // Side wall only. Unlike Unity's cylinder, this mesh has no top or bottom cap.
                mesh.vertices = Enumerable.Range(0, 32).Select(i => new Vector3(
                    0.5f * Mathf.Cos(i / 2 * Mathf.PI / 8), i % 2 == 0 ? -1f : 1f, 0.5f * Mathf.Sin(i / 2 * Mathf.PI / 8))).ToArray();
                mesh.triangles = Enumerable.Range(0, 16).SelectMany(s => new[] { 2 * s, 2 * s + 1, (2 * s + 2) % 32, 2 * s + 1, (2 * s + 3) % 32, (2 * s + 2) % 32 }).ToArray();
            }
            else
            {
                mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
                mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
            }
            mesh.RecalculateBounds();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cylinder) go.AddComponent<CapsuleCollider>();
            else go.AddComponent<MeshCollider>().sharedMesh = mesh;
            return go;
        }

        /// <summary>An active scene object by name, or by "a/b" path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Empty parts are dropped, so a leading slash is lost and "/a" finds any object named
            // a. Unity reads a leading slash as asking for a root object.
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<GameObject> found = parts.Length == 1
                ? PlayerLoop.SceneObjects().Where(go => go.name == parts[0])
                : PlayerLoop.SceneObjects().Where(go => go.transform.parent == null && go.name == parts[0])
                    .Select(go => go.transform.Find(string.Join("/", parts.Skip(1)))?.gameObject).Where(go => go != null);
            return found.FirstOrDefault(go => go.activeInHierarchy);
        }
    }

    /// <summary>The primitive shapes the stand-in can make.</summary>
    public enum PrimitiveType
    {
        /// <summary>
        /// Only two of Unity's shapes, with Unity's values. Unity also has Sphere 0, Capsule 1,
        /// Cube 3 and Plane 4.
        /// </summary>
        Cylinder = 2,
        Quad = 5,
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

}
