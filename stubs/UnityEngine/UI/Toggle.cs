// Stand-in for Unity's UnityEngine.UI.Toggle (engine stand-in, UI half).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// An on/off switch: a left click flips isOn; a change of isOn raises onValueChanged. In a group,
    /// turning it on turns the group's others off, and the group's last one on stays on.
    /// </summary>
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

        // Not [SerializeField]: a placeholder toggle would get a blank group of its own.
        private ToggleGroup m_Group;

        /// <summary>
        /// The state; setting a different value raises onValueChanged with the new state, the same value
        /// does nothing. While active in a group, on turns the group's others off, and off on the group's
        /// only one on (without allowSwitchOff) keeps it on, still raising onValueChanged(true), as Unity does.
        /// </summary>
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
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>
        /// The group the toggle belongs to, or null. Setting it joins the new group while active; an active
        /// toggle that is on turns the new group's others off.
        /// </summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                ToggleGroup old = m_Group;
                m_Group = value;
                SetToggleGroup(old);
            }
        }

        /// <summary>Leaves old and joins m_Group while active; joining a new group on turns its others off.</summary>
        private void SetToggleGroup(ToggleGroup old)
        {
            if (old != null)
            {
                old.UnregisterToggle(this);
            }
            if (m_Group != null && IsActive())
            {
                m_Group.RegisterToggle(this);
                if (m_Group != old && m_IsOn)
                {
                    m_Group.NotifyToggleOn(this);
                }
            }
        }

        /// <summary>An enabled toggle is a member of its group.</summary>
        protected virtual void OnEnable()
        {
            SetToggleGroup(m_Group);
        }

        /// <summary>A disabled toggle is no member of its group, but keeps it.</summary>
        protected virtual void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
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
