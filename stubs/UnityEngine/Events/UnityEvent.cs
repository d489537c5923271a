// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with zero to four arguments,
// instantiable through subclasses. Listeners run in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        /// <summary>
        /// Only listeners added at run time are kept. Unity also has persistent listeners set in
        /// the Inspector, and its Invoke calls those as well; here Invoke calls only what
        /// AddListener added.
        /// </summary>
        readonly List<TAction> m_Listeners = new List<TAction>();

        public void AddListener(TAction call) => m_Listeners.Add(call);
        public void RemoveListener(TAction call) => m_Listeners.RemoveAll(l => l.Equals(call));
        public void RemoveAllListeners() => m_Listeners.Clear();

        protected void Raise(Action<TAction> invoke)
        {
            foreach (TAction listener in m_Listeners.ToArray()) invoke(listener);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() => Raise(l => l());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) => Raise(l => l(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) => Raise(l => l(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Raise(l => l(arg0, arg1, arg2));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => Raise(l => l(arg0, arg1, arg2, arg3));
    }
}
