// Stand-in for Unity's UnityEngine.Events.UnityEventBase, UnityEvent and UnityEvent<T0..T3>: runtime listeners only
// (no persistent, inspector-set listeners). Invoke calls the listeners in the order they were added; a listener may
// add or remove listeners while it runs, the change counts from the next Invoke, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                listeners.Add(listener);
            }
        }

        protected void RemoveDelegate(Delegate listener)
        {
            listeners.RemoveAll(existing => existing.Equals(listener));
        }

        protected Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction)listener)();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction<T0, T1>)listener)(arg0, arg1);
            }
        }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)listener)(arg0, arg1, arg2);
            }
        }
    }

    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction<T0, T1, T2, T3>)listener)(arg0, arg1, arg2, arg3);
            }
        }
    }
}
