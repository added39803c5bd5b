// Stand-in for Unity's UnityEngine.UI.Dropdown (engine stand-in, UI half): the option list and the
// chosen index; the pop-up list is built of blank items, one per option (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A choice among options: a change of value shows the option in captionText and raises onValueChanged.</summary>
    public class Dropdown : Selectable
    {
        /// <summary>One option: its text.</summary>
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        /// <summary>A list of options, to hand to <see cref="options"/> at once.</summary>
        [Serializable]
        public class OptionDataList
        {
            private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get { return m_Options; }
                set { m_Options = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private List<OptionData> m_Options = new List<OptionData>();
        private GameObject m_objList;

        /// <summary>The label that shows the chosen option.</summary>
        public Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; }
        }

        /// <summary>The options (the list itself, not a copy); setting it shows the chosen one again.</summary>
        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        /// <summary>
        /// The chosen index. Setting the same index, or any index while there are no options, does
        /// nothing; otherwise it is clamped to the options, shown, and onValueChanged is raised.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>
        /// Opens the list as Unity does from the template: a "Dropdown List" child whose
        /// Viewport/Content holds the template's item, hidden, then one item per option in order
        /// ("Item i: text"). An open list is built again.
        /// </summary>
        public void Show()
        {
            Hide();
            m_objList = new GameObject("Dropdown List");
            m_objList.transform.SetParent(transform, false);
            Transform content = NewChild(NewChild(m_objList.transform, "Viewport"), "Content");
            NewChild(content, "Item").gameObject.SetActive(false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                NewChild(content, "Item " + i + ": " + m_Options[i].text);
            }
        }

        /// <summary>Closes the list (it is gone at once); does nothing when none is open.</summary>
        public void Hide()
        {
            if (m_objList != null)
            {
                m_objList.transform.SetParent(null, false);
                Destroy(m_objList);
            }
            m_objList = null;
        }

        private static Transform NewChild(Transform parent, string strName)
        {
            Transform child = new GameObject(strName).transform;
            child.SetParent(parent, false);
            return child;
        }

        /// <summary>Shows the chosen option's text in captionText (empty without options).</summary>
        private void RefreshShownValue()
        {
            if (m_CaptionText == null)
            {
                return;
            }
            bool bHasValue = m_Value >= 0 && m_Value < m_Options.Count;
            m_CaptionText.text = bHasValue ? m_Options[m_Value].text : string.Empty;
        }

        /// <summary>Appends the options and shows the chosen one again.</summary>
        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        /// <summary>Appends one option per string and shows the chosen one again.</summary>
        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                m_Options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        /// <summary>Removes every option; the value goes back to 0 without raising onValueChanged.</summary>
        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
