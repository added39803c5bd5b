// Stand-in for Unity's UnityEngine.UI.Toggle (engine stand-in, UI half).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>An on/off switch: a left click flips isOn; a change of isOn raises onValueChanged.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        /// <summary>The check mark shown while on; null when not set.</summary>
        public Graphic graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool m_IsOn;

        /// <summary>The state; setting a different value raises onValueChanged with it, the same value does nothing.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>On a placeholder the check mark is a blank Image child named after the field.</summary>
        protected override void Awake()
        {
            base.Awake();
            if (graphic == null && gameObject.m_bPlaceholder)
            {
                graphic = Engine.CreatePlaceholderChild(gameObject, "graphic").GetComponent<Image>();
            }
        }

        /// <summary>Flips isOn for a left click while active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }
}
