using System.Collections.Generic;
using Autofac;
using UnityEngine;

namespace NDVLab.LabFramework
{
    /// <summary>The lab scene's elements, each known by the guid the lab gave it.</summary>
    public interface IVLabSceneMgr
    {
        /// <summary>The lab scene's part: an element enters the scene under its guid.</summary>
        void AddObject(string guid, GameObject element);

        /// <summary>The element with this guid, or null if there is none (or it was destroyed).</summary>
        GameObject GetObjectByGuid(string guid);
    }

    [Register(Singleton = true)]
    public class VLabSceneMgr : IVLabSceneMgr
    {
        private readonly Dictionary<string, GameObject> _elements = new Dictionary<string, GameObject>();

        public void AddObject(string guid, GameObject element)
        {
            _elements[guid] = element;
        }

        public GameObject GetObjectByGuid(string guid)
        {
            GameObject element;
            return guid != null && _elements.TryGetValue(guid, out element) ? element : null;
        }
    }
}
