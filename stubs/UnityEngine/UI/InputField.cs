// Stand-in for Unity's UnityEngine.UI.InputField (engine stand-in, UI half): the player's
// `type` line sets its text and ends the edit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>An editable text; ending the edit raises onEndEdit.</summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        /// <summary>The label that shows the text.</summary>
        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        /// <summary>The text (null is stored as empty); textComponent shows it.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }
    }
}
