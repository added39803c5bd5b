// Stand-in for Unity's UnityEngine.UI.ToggleGroup (engine stand-in, UI half).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Makes the toggles that name it as their group exclusive: one turning on turns the others off,
    /// and, unless allowSwitchOff, the last one on cannot be turned off (Toggle.isOn keeps it on).
    /// Only toggles that are active and enabled are members, as in Unity.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff = false;

        [NonSerialized] private List<Toggle> m_lstToggles = new List<Toggle>();

        /// <summary>Whether every toggle of the group may be off.</summary>
        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        /// <summary>Turns off every member but toggle (each raising its onValueChanged).</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_lstToggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        /// <summary>Adds toggle to the members; a member already there is kept once.</summary>
        public void RegisterToggle(Toggle toggle)
        {
            if (!m_lstToggles.Contains(toggle))
            {
                m_lstToggles.Add(toggle);
            }
        }

        /// <summary>Removes toggle from the members; one that is not a member changes nothing.</summary>
        public void UnregisterToggle(Toggle toggle)
        {
            m_lstToggles.Remove(toggle);
        }

        /// <summary>True when some member is on.</summary>
        public bool AnyTogglesOn()
        {
            return m_lstToggles.Exists(t => t.isOn);
        }
    }
}
