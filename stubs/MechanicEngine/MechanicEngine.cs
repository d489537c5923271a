// Stand-in for the lab maker's mechanic engine (VlabMechanicEngine): a registry of simulated objects whose
// components (such as the rope wave ChangShengBoXing) the engine advances once a fixed step, on the first
// Update in it, once the simulation has started. VlabMechanicEngine.RunningState is the library's own
// (src/RunningState.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VlabMechanicEngine
{
    public class MechanicEngine
    {
        static MechanicEngine s_Instance;

        readonly Dictionary<int, MechanicObject> m_Objects = new Dictionary<int, MechanicObject>();
        int m_NextId;
        bool m_Simulating;
        float m_LastStep = -1f;

        /// <summary>The one engine, made on first use.</summary>
        public static MechanicEngine GetInstance() => s_Instance ?? (s_Instance = new MechanicEngine());

        /// <summary>
        /// Registers a scene object. id -1 lets the engine choose a free id; an id in use throws.
        /// isSimulated false keeps the object in the engine but still: Update leaves its components alone.
        /// </summary>
        public MechanicObject AddObject(int id, GameObject go, bool isSimulated)
        {
            if (id == -1)
            {
                while (m_Objects.ContainsKey(m_NextId)) m_NextId++;
                id = m_NextId++;
            }
            if (m_Objects.ContainsKey(id)) throw new ArgumentException($"a mechanic object with id {id} exists", nameof(id));
            var obj = new MechanicObject(go, isSimulated);
            m_Objects.Add(id, obj);
            return obj;
        }

        /// <summary>Starts the simulation: from now on Update advances the objects.</summary>
        public void StartSimulation()
        {
            m_Simulating = true;
        }

        /// <summary>Advances every simulated object by deltaTime seconds (nothing before StartSimulation), once a
        /// fixed step however many callers ask in it; objects whose GameObject was destroyed leave the engine.</summary>
        public void Update(float deltaTime)
        {
            if (!m_Simulating || Time.fixedTime == m_LastStep) return;
            m_LastStep = Time.fixedTime;
            var gone = new List<int>();
            foreach (KeyValuePair<int, MechanicObject> pair in m_Objects)
            {
                if (!pair.Value.m_GameObject) gone.Add(pair.Key);
                else if (pair.Value.m_IsSimulated) pair.Value.Step(deltaTime);
            }
            foreach (int id in gone) m_Objects.Remove(id);
        }
    }

    /// <summary>A scene object in the engine, holding the engine components added to it.</summary>
    public class MechanicObject
    {
        internal readonly GameObject m_GameObject;
        internal readonly bool m_IsSimulated;
        readonly List<MechanicComponent> m_Components = new List<MechanicComponent>();

        internal MechanicObject(GameObject go, bool isSimulated)
        {
            m_GameObject = go;
            m_IsSimulated = isSimulated;
        }

        /// <summary>Adds a new component of type T (another one on each call) and returns it.</summary>
        public T AddComponent<T>() where T : MechanicComponent, new()
        {
            var component = new T();
            m_Components.Add(component);
            return component;
        }

        internal void Step(float deltaTime)
        {
            foreach (MechanicComponent component in m_Components.ToArray()) component.Step(deltaTime);
        }
    }

    /// <summary>The base of engine components: the engine advances each by the step's time.</summary>
    public abstract class MechanicComponent
    {
        internal abstract void Step(float deltaTime);
    }
}
