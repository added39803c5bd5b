// Stand-in for Unity's EventSystem (engine stand-in, UI half): holds the selected object. The
// player stand-in puts one in the scene and sends its pointer input through ExecuteEvents.
namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system: the current one and its selected object.</summary>
    public class EventSystem : UIBehaviour
    {
        private GameObject m_CurrentSelected;

        /// <summary>The event system enabled last, or null when none is enabled.</summary>
        public static EventSystem current { get; set; }

        /// <summary>The selected object (the focused input field, the last pressed control), or null.</summary>
        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        /// <summary>Selects the object; null clears the selection.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
