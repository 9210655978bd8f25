// Stands in for Unity's UnityEngine.Events (UnityAction, UnityEvent): listener lists that Invoke calls in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// The listeners stand for the bindings a scene would hold: Instantiate copies them, pointing
    /// those whose target lies inside the cloned tree to the clone.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate listener)
        {
            listeners.Add(listener);
        }

        protected Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }

        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate listener in listeners)
            {
                if (listener.Target is Object target && map.TryGetValue(target, out Object clone))
                {
                    copy.listeners.Add(Delegate.CreateDelegate(listener.GetType(), clone, listener.Method));
                }
                else
                {
                    copy.listeners.Add(listener);
                }
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void Invoke()
        {
            foreach (Delegate listener in Snapshot()) ((UnityAction)listener)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Snapshot()) ((UnityAction<T0>)listener)(arg0);
        }
    }
}
