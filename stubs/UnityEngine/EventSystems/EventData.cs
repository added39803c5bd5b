// Stand-in for Unity's event data (engine stand-in, UI half): what the player's pointer input
// hands to the handlers.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>Data of an event sent through the event system.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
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

        /// <summary>Screen position of the pointer, in pixels from the bottom left.</summary>
        public Vector2 position { get; set; }

        /// <summary>Movement since the last event.</summary>
        public Vector2 delta { get; set; }

        /// <summary>Screen position where the button went down.</summary>
        public Vector2 pressPosition { get; set; }

        /// <summary>Clicks in a row (2 for a double click).</summary>
        public int clickCount { get; set; }

        /// <summary>The button this event is for.</summary>
        public InputButton button { get; set; }
    }
}
