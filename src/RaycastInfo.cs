/*
 * Keeps an entity ID and path on a Unity object and passes them, along with a Vector3 supplied by
 * the caller, to a registered callback.
 */
using System;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class RaycastInfo : MonoBehaviour
    {
        public int EntityID;
        public string Path;
        private Action<int, string, Vector3> OnInspection = null;

        public void Init(int entityId ,string path)
        {
            EntityID = entityId;
            Path = path;
        }

        public void SetRaycastInfoCallback(Action<int, string, Vector3> act)
        {
            // Replaces any earlier callback; only one is held.
            OnInspection = act;
        }

        public void RaycastInfoCallback(Vector3 _value)
        {
            // Without a registered callback the call does nothing.
            if (OnInspection != null)
            {
                OnInspection(EntityID, Path, _value);
            }
        }

    }
}
