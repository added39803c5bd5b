/*
 * Combines an InputField and a Dropdown into one control: the text can be typed freely or taken
 * from a dropdown option. m_disSelect records whether the current text matches no selected option.
 * Choosing an option copies its text into the field through OnValueChange. Typing ends in
 * InputFieldUpdateValue, which either selects a matching option or keeps the free text. Both paths
 * raise the public events and call Refresh to show or hide the option's selection mark. Start
 * wires the listeners and must run before the other members are used.
 */
namespace UnityEngine.UI.Extention
{
    using System;
    using System.Collections.Generic;
    using Events;

    public class InputDropDown : MonoBehaviour
    {
        #region SerializeProperty

        [SerializeField] private InputField m_inputField;
        [SerializeField] private Dropdown m_dropDown;
        [SerializeField] private bool m_onlyRead;
        [SerializeField] private GameObject m_mask;
        #endregion
        #region Fields

        private DropDownExt m_dropDownExt;
        private string m_lastText;

        #endregion

        #region Callback

        [Serializable]
        public class InputDropDownEvent : UnityEvent<GameObject>
        {
        }

        #endregion

        #region Event Member

        /// <summary>
        /// True while no option is selected; Value then reports -1.
        /// </summary>
        private bool m_disSelect = true;

        [Space]
        [SerializeField] private InputDropDownEvent m_OnValueChanged = new InputDropDownEvent();
        [SerializeField] private InputDropDownEvent m_OnValueUpdated = new InputDropDownEvent();
        private Transform m_bgTrans;

        public InputDropDownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public InputDropDownEvent onValueUpdated
        {
            get { return m_OnValueUpdated; }
            set { m_OnValueUpdated = value; }
        }

        #endregion

        #region Property

        public List<Dropdown.OptionData> Options { get; set; }
        public object UserData { get; set; }

        public int Value
        {
            get
            {
                if (m_disSelect)
                    return -1;
                return m_dropDown.value;
            }
            set
            {
                // Example with three options: 7 becomes 3 and -5 becomes -1.
                value = Mathf.Clamp(value, -1, m_dropDown.options.Count);
                if (value != -1)
                {
                    // When the dropdown already shows this index but the control is unselected,
                    // assigning the same value would not change it, so the selection handler is
                    // called directly.
                    if (m_disSelect && m_dropDown.value == value && value < m_dropDown.options.Count)
                        OnValueChange(value);
                    else
                        m_dropDown.value = value;
                }
                else
                {
                    // Setting -1 only marks the control as unselected; the text, the dropdown
                    // index and the selection mark are left untouched.
                    m_disSelect = true;
                }
            }
        }

        public bool IsOnlyRead
        {
            get
            {
                return m_onlyRead;
            }
            set
            {
                m_onlyRead = value;
                // The mask object's visibility follows the read-only flag.
                m_mask.SetActive(value);
            }
        }

        public string Text
        {
            get
            {
                lock (m_inputField)
                {
                    return m_inputField.text;
                }
            }
            set
            {
                lock (m_dropDown)
                {
                    m_inputField.text = value;
                    // Assigned text goes through the same matching as typed text, so text equal to
                    // an option selects that option.
                    InputFieldUpdateValue(value);
                }
            }
        }

        #endregion

        #region Life Cycle

        private void Start()
        {
            m_inputField.onEndEdit.AddListener(OnEndEdit);
            m_dropDown.onValueChanged.AddListener(OnValueChange);
            m_dropDownExt = m_dropDown.GetComponent<DropDownExt>();
            m_dropDownExt.onValueUpdate.AddListener(OnValueUpdated);
            // The selection mark may not exist at this path; Refresh then does nothing.
            m_bgTrans = transform.Find("Dropdown/Template/Viewport/Content/Item/Selectmark");
            Options = m_dropDown.options;
            m_lastText = m_inputField.text;
            m_mask.SetActive(m_onlyRead);
        }

        public void AddOptions(List<string> options)
        {
            lock (Options)
            {
                m_dropDown.AddOptions(options);
                Options = m_dropDown.options;
            }
        }

        public void AddOptions(List<Dropdown.OptionData> options)
        {
            lock (Options)
            {
                m_dropDown.AddOptions(options);
                Options = m_dropDown.options;
            }
        }

        public void ClearOptions()
        {
            lock (Options)
            {
                Options.Clear();
            }
        }

        /// <summary>
        /// Raised by the dropdown when its selected index changes; it also overwrites any typed
        /// text with the option's text.
        /// </summary>
        private void OnValueChange(int index)
        {
            var data = m_dropDown.options[index];
            m_inputField.text = data.text;
            m_lastText = data.text;
            m_disSelect = false;
            onValueChanged.Invoke(gameObject);
            Refresh();
        }

        /// <summary>
        /// m_disSelect is cleared only after listeners run, so a listener reading Value here sees
        /// the earlier state unless the call came from InputFieldUpdateValue, which clears it
        /// first.
        /// </summary>
        private void OnValueUpdated(int index)
        {
            var data = m_dropDown.options[index];
            m_inputField.text = data.text;
            m_lastText = data.text;
            m_OnValueUpdated.Invoke(gameObject);
            m_disSelect = false;
            Refresh();
        }

        private void OnEndEdit(string value)
        {
            InputFieldUpdateValue(value);
        }

        private void InputFieldUpdateValue(string value)
        {
            // The control counts as unselected unless an option's text matches exactly, compared
            // ordinally and case-sensitively.
            m_disSelect = true;
            for (int i = 0; i < m_dropDown.options.Count; ++i)
            {
                if (string.CompareOrdinal(value, m_dropDown.options[i].text) == 0)
                {
                    // Assigning the index can itself raise the dropdown's onValueChanged and reach
                    // OnValueChange before onValueUpdate is raised.
                    m_dropDown.value = i;
                    m_disSelect = false;
                    m_inputField.text = value;
                    m_dropDownExt.onValueUpdate.Invoke(i);
                    return;
                }
            }
            // For free text, onValueUpdated is always raised, but onValueChanged is raised only
            // when the text differs from the last accepted text.
            var tmp = m_lastText;
            m_inputField.text = value;
            m_lastText = value;
            m_OnValueUpdated.Invoke(gameObject);
            if (string.CompareOrdinal(tmp, value) != 0)
            {
                onValueChanged.Invoke(gameObject);
            }
            Refresh();
        }

        #endregion

        /// <summary>
        /// The mark's active state is written only when it disagrees with m_disSelect.
        /// </summary>
        private void Refresh()
        {
            if (m_bgTrans == null)
                return;
            if (m_disSelect && m_bgTrans.gameObject.activeSelf)
            {
                m_bgTrans.gameObject.SetActive(false);
            }
            else if (!m_disSelect && !m_bgTrans.gameObject.activeSelf)
            {
                m_bgTrans.gameObject.SetActive(true);
            }
        }
    }
}
