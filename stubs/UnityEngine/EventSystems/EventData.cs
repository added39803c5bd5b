// Stand-in for Unity's event data (engine stand-in, UI half): what the player's pointer input
// hands to the handlers.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>Data of an event sent through the event system.</summary>
    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        /// <summary>Set by a handler to stop the event from going further.</summary>
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }

        public void Reset()
        {
            used = false;
        }

        /// <summary>The object selected in the event system, or null.</summary>
        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set
            {
                if (m_EventSystem != null)
                {
                    m_EventSystem.SetSelectedGameObject(value);
                }
            }
        }
    }

    /// <summary>Data of a pointer (mouse) event.</summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>Mouse buttons.</summary>
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>The object the pointer is over (receives enter/exit).</summary>
        public GameObject pointerEnter { get; set; }

        /// <summary>The object that handled the press, or that will get the click.</summary>
        public GameObject pointerPress { get; set; }

        /// <summary>The object the press went to before any handler was looked for.</summary>
        public GameObject rawPointerPress { get; set; }

        /// <summary>The object being dragged, or null.</summary>
        public GameObject pointerDrag { get; set; }

        /// <summary>Screen position of the pointer, in pixels from the bottom left.</summary>
        public Vector2 position { get; set; }

        /// <summary>Movement since the last event.</summary>
        public Vector2 delta { get; set; }

        /// <summary>Screen position where the button went down.</summary>
        public Vector2 pressPosition { get; set; }

        /// <summary>Wheel movement.</summary>
        public Vector2 scrollDelta { get; set; }

        /// <summary>Clicks in a row (2 for a double click).</summary>
        public int clickCount { get; set; }

        /// <summary>Time of the last click.</summary>
        public float clickTime { get; set; }

        /// <summary>True while a drag is going on.</summary>
        public bool dragging { get; set; }

        /// <summary>True while the press may still end in a click.</summary>
        public bool eligibleForClick { get; set; }

        /// <summary>The button this event is for.</summary>
        public InputButton button { get; set; }
    }
}
