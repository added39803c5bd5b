// Stand-in for Unity's UnityEngine.UI.InputField (engine stand-in, UI half): the player's
// `type` line sets its text and ends the edit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>An editable text: a change of text raises onValueChanged; ending the edit raises onEndEdit.</summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        /// <summary>The label that shows the text.</summary>
        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        /// <summary>The graphic shown while the text is empty.</summary>
        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; }
        }

        /// <summary>
        /// The text (null is stored as empty). Setting a different text shows it in textComponent
        /// and raises onValueChanged; the same text does nothing.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }
}
