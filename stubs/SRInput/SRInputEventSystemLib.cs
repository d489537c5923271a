// Stand-in for the lab maker's SR input library, its event-system part (SRInputEventSystemLib): the objects
// that take input. A GameObject becomes one, with an id, when its first input performance is created.
using System.Collections.Generic;
using UnityEngine;

namespace SRInputEventSystemLib
{
    public interface ISREventObject
    {
    }

    /// <summary>A GameObject that takes input, known by its id.</summary>
    public class SREventObject : ISREventObject
    {
        internal SREventObject(int id, GameObject gameObject)
        {
            this.id = id;
            this.gameObject = gameObject;
        }

        public int id { get; }
        public GameObject gameObject { get; }
    }

    public class SREventObjectManager
    {
        readonly Dictionary<int, SREventObject> m_ById = new Dictionary<int, SREventObject>();
        readonly Dictionary<GameObject, SREventObject> m_ByObject = new Dictionary<GameObject, SREventObject>(ReferenceEqualityComparer.Instance);
        int m_NextId;

        /// <summary>The object's event object, or null if it takes no input (or is destroyed).</summary>
        public ISREventObject GetEventObjectByGameObject(GameObject go) =>
            go != null && m_ByObject.TryGetValue(go, out SREventObject obj) ? obj : null;

        internal SREventObject Register(GameObject go)
        {
            if (m_ByObject.TryGetValue(go, out SREventObject obj)) return obj;
            obj = new SREventObject(++m_NextId, go);
            m_ById[obj.id] = obj;
            m_ByObject[go] = obj;
            return obj;
        }

        /// <summary>The live GameObject with this id, or null.</summary>
        internal GameObject Find(int id) => m_ById.TryGetValue(id, out SREventObject obj) && obj.gameObject != null ? obj.gameObject : null;
    }

    public static class SREventFacade
    {
        public static SREventObjectManager eventObjManager { get; } = new SREventObjectManager();
    }
}
