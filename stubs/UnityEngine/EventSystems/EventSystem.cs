// Stand-in for Unity's EventSystem (engine stand-in, UI half): holds the selected object and the UI
// object the pointer is over. The player stand-in puts one in the scene and, as its input module,
// sends its pointer input through ExecuteEvents and tells it where the pointer is.
namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system: the current one and its selected object.</summary>
    public class EventSystem : UIBehaviour
    {
        private GameObject m_CurrentSelected;
        private GameObject m_PointerEnter;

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

        /// <summary>
        /// True while the pointer is over a UI object: the control the player's pointer went onto,
        /// as long as it stays inside its rectangle and the control is active. False over the scene.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return m_PointerEnter != null && m_PointerEnter.activeInHierarchy;
        }

        /// <summary>IsPointerOverGameObject for the pointer pointerId; the mouse is the only pointer.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return IsPointerOverGameObject();
        }

        /// <summary>The input module's part: the UI object the pointer is now over, or null.</summary>
        internal void SetPointerEnter(GameObject go)
        {
            m_PointerEnter = go;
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
