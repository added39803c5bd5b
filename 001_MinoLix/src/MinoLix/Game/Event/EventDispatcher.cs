using System.Collections.Generic;

namespace MinoLix.Game.Event
{
    /// <summary>
    /// Hands events raised by requests (often on worker threads) to the listeners registered for
    /// that very event instance. Delivery happens on the main thread, in the next
    /// EventTicker.Tick of the game loop, so listeners may touch the UI and the scene.
    /// </summary>
    public class EventDispatcher
    {
        /// <summary>
        /// Listener of one event; receives the dispatched event itself.
        /// </summary>
        public delegate void EventCallback(EventBase eventBase);

        private Dictionary<EventBase, List<EventCallback>> m_dicListeners = new Dictionary<EventBase, List<EventCallback>>();

        /// <summary>
        /// Registers cb for the given event instance. Several listeners may wait for one event;
        /// they run in the order they were registered. A null event or callback is ignored.
        /// </summary>
        public void RegistEventListener(EventBase evt, EventCallback cb)
        {
            if (null == evt || null == cb)
            {
                return;
            }
            lock (m_dicListeners)
            {
                List<EventCallback> listeners;
                if (!m_dicListeners.TryGetValue(evt, out listeners))
                {
                    listeners = new List<EventCallback>();
                    m_dicListeners.Add(evt, listeners);
                }
                listeners.Add(cb);
            }
        }

        /// <summary>
        /// Removes cb from the listeners of evt; nothing happens when it is not registered.
        /// </summary>
        public void RemoveEventListener(EventBase evt, EventCallback cb)
        {
            lock (m_dicListeners)
            {
                List<EventCallback> listeners;
                if (null != evt && m_dicListeners.TryGetValue(evt, out listeners))
                {
                    listeners.Remove(cb);
                }
            }
        }

        /// <summary>
        /// Queues the event for delivery on the main thread; safe to call from any thread. An event
        /// with no listener is dropped when delivered.
        /// </summary>
        public void DispatchEvent<T>(T evt) where T : EventBase
        {
            if (null == evt)
            {
                return;
            }
            Sington<EventTicker>.Instance().Post(delegate () { Deliver(evt); });
        }

        /// <summary>
        /// Calls the listeners of evt now, on the calling thread.
        /// </summary>
        private void Deliver(EventBase evt)
        {
            EventCallback[] listeners = null;
            lock (m_dicListeners)
            {
                List<EventCallback> list;
                if (m_dicListeners.TryGetValue(evt, out list))
                {
                    listeners = list.ToArray();
                }
            }
            if (null == listeners)
            {
                return;
            }
            for (int i = 0; i < listeners.Length; i++)
            {
                listeners[i](evt);
            }
        }
    }
}
