// Stand-in for Unity's UnityEngine.Events (engine stand-in, UI half): persistent-free events that
// call their runtime listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Holds the runtime listeners of an event. Listeners added or removed while the event is
    /// being invoked take effect from the next invoke, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_listListeners = new List<Delegate>();

        /// <summary>Removes every listener added at run time.</summary>
        public void RemoveAllListeners()
        {
            m_listListeners.Clear();
        }

        protected void AddDelegate(Delegate call)
        {
            if (call != null)
            {
                m_listListeners.Add(call);
            }
        }

        /// <summary>Removes every registration of the given listener (same target and method).</summary>
        protected void RemoveDelegate(Delegate call)
        {
            m_listListeners.RemoveAll(d => d.Equals(call));
        }

        /// <summary>A copy of the listeners, so that listeners may change the list while it runs.</summary>
        protected Delegate[] GetDelegates()
        {
            return m_listListeners.ToArray();
        }
    }

    /// <summary>An event without arguments (Button.onClick and the project's own events).</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        /// <summary>Calls each listener in the order it was added.</summary>
        public void Invoke()
        {
            foreach (Delegate d in GetDelegates())
            {
                ((UnityAction)d)();
            }
        }
    }

    /// <summary>An event with one argument (Toggle, Slider, InputField, Dropdown events).</summary>
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        /// <summary>Calls each listener in the order it was added.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in GetDelegates())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
