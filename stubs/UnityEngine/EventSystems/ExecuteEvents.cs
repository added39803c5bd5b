// Stand-in for Unity's ExecuteEvents (engine stand-in, UI half): sends an event to the handler
// components of an object, or of the first object up its parents that has one.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Sends event system events to handler components.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<IPointerEnterHandler> s_PointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        private static readonly EventFunction<IPointerExitHandler> s_PointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        private static readonly EventFunction<IPointerDownHandler> s_PointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        private static readonly EventFunction<IPointerUpHandler> s_PointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return s_PointerEnterHandler; } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return s_PointerExitHandler; } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_PointerDownHandler; } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return s_PointerUpHandler; } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClickHandler; } }

        /// <summary>
        /// Calls the functor on every active, enabled component of the target that implements T.
        /// Returns false when the target is null or has no such component.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                functor(handler, eventData);
            }
            return handlers.Count > 0;
        }

        /// <summary>
        /// Sends the event to the first object from the root up through its parents that can
        /// handle it; returns that object, or null when none can.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
            {
                Execute(handler, eventData, callbackFunction);
            }
            return handler;
        }

        /// <summary>True when the object has an active, enabled component implementing T.</summary>
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return GetHandlers<T>(go).Count > 0;
        }

        /// <summary>The object itself or its nearest parent that can handle T, or null.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null)
            {
                return null;
            }
            Transform t = root.transform;
            while (t != null)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
                t = t.parent;
            }
            return null;
        }

        private static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var results = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return results;
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                if (!(component is T))
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                results.Add((T)(object)component);
            }
            return results;
        }
    }
}
