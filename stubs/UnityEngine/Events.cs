// Stand-in for Unity's UnityEngine.Events (not the engine): UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Holds runtime listeners only; Unity's UnityEvent also invokes persistent listeners set
        /// in the Inspector, which this stub ignores.
        /// </summary>
        [NonSerialized] internal readonly List<Delegate> _listeners = new List<Delegate>();

        public void RemoveAllListeners() { _listeners.Clear(); }

        internal Delegate[] Snapshot() { return _listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
