/*
 * Defines message box descriptions and the view that shows them. MgbInfo describes one kind of
 * box: its type, title, content and button style. MessageBoxModel carries one request: a type, an
 * optional title and content override, a submit callback and a state object. On the first
 * ApplyModelChanged, the view reads the box kinds from an INI file into a dictionary keyed by
 * type. On each model change it then sets the texts, wires all five buttons to either the Submit
 * callback or a default close, and hides the buttons that the style leaves out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MinoLix.UIMgr;
using MinoLix.DataMgr;
using UnityEngine.UI;
using MinoLix.Tool;
namespace MinoLix.MessageBox
{
    /// <summary>
    /// 一种MessageBox的基本信息
    /// </summary>
    [Serializable]
    public class MgbInfo
    {
        public MessageBoxType ID;
        public string Title;
        public string Content;
        public MessageBoxStyle Style;

        /// <summary>
        /// Every parameter has a default, so a bare new MgbInfo() gives a NONE type with empty
        /// strings, ready for its fields to be filled as LoadData does.
        /// </summary>
        public MgbInfo(MessageBoxType id = MessageBoxType.MB_TYPE_NONE, string title = "", string content = "", MessageBoxStyle style = MessageBoxStyle.MB_NONE)
        {
            ID = id;
            Title = title;
            Content = content;
            Style = style;
        }
    }

    class MessageBoxData : ScriptableObject
    {
        public List<MgbInfo> m_lstViewInfo = new List<MgbInfo>();

        public int GetCount()
        {
            return m_lstViewInfo.Count;
        }

        public MgbInfo GetMgbInfo(int index)
        {
            // An index that is negative or past the end returns null instead of throwing, so
            // callers must check for null.
            if (index < 0 || index >= GetCount()) return null;
            return m_lstViewInfo[index];
        }
    }

    class MessageBoxModel : UIModel
    {
        private string m_strTitle;
        private string m_strContent;
        private MessageBoxType m_mgbType;
        private MessageBoxStyle m_eStyle;
        private UIEventListener.VoidDelegate m_vdlgSubmit;
        private object m_state;
        /// <summary>
        /// Title and content default to empty strings here, and the view treats an empty string as
        /// a request to use the configured text for the type.
        /// </summary>
        public MessageBoxModel(MessageBoxType type, UIEventListener.VoidDelegate vdlgSubmit, string title = "", string content = "", object state = null)
        {
            m_eStyle = MessageBoxStyle.MB_NONE;
            m_mgbType = type;
            m_vdlgSubmit = vdlgSubmit;
            Title = title;
            Content = content;
            State = state;
        }

        /// <summary>
        /// Unlike the other constructor, this one leaves Title and Content null rather than empty.
        /// </summary>
        public MessageBoxModel()
        {
            m_eStyle = MessageBoxStyle.MB_NONE;
            m_mgbType = MessageBoxType.MB_TYPE_NONE;
            m_vdlgSubmit = null;
            Title = null;
            Content = null;
            State = null;
        }

        public string Title
        {
            get
            {
                return m_strTitle;
            }
            set
            {
                m_strTitle = value;
            }
        }

        public string Content
        {
            get
            {
                return m_strContent;
            }
            set
            {
                m_strContent = value;
            }
        }

        public MessageBoxType MgbType
        {
            get
            {
                return m_mgbType;
            }
            set
            {
                m_mgbType = value;
            }
        }

        public MessageBoxStyle MgbStyle
        {
            get
            {
                return m_eStyle;
            }
            set
            {
                m_eStyle = value;
            }
        }

        /// <summary>
        /// When set, this one delegate is attached to every button, close included, so it has to
        /// tell the buttons apart itself from the GameObject it receives; State is attached to each
        /// button as m_UserData.
        /// </summary>
        public UIEventListener.VoidDelegate Submit
        {
            get
            {
                return m_vdlgSubmit;
            }
            set
            {
                m_vdlgSubmit = value;
            }
        }

        public object State
        {
            get
            {
                return m_state;
            }
            set
            {
                m_state = value;
            }
        }

    }

    public class MessageBoxView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_closeBtn;
        [SerializeField]
        private GameObject m_btnYes;
        [SerializeField]
        private GameObject m_btnNo;
        [SerializeField]
        private GameObject m_btnOK;
        [SerializeField]
        private GameObject m_btnCancel;
        [SerializeField]
        private Text m_textTitle;
        [SerializeField]
        private Text m_textMessageContent;

        /// <summary>
        /// Set once LoadData has run, so the INI file is read on first use and not read again.
        /// </summary>
        private bool m_bLoadData = false;
        /// <summary>
        /// Keyed by box type; when the INI lists the same ID twice, the first entry wins.
        /// </summary>
        private Dictionary<MessageBoxType, MgbInfo> m_dicMgbData = new Dictionary<MessageBoxType, MgbInfo>();
        /// <summary>
        /// Cached file path, built on first call by GetMessageDataFile.
        /// </summary>
        private string m_strInitPath = "";

        /// <summary>
        /// Default click handler, used when the model has no Submit callback: it hides the box
        /// through UIHelper.
        /// </summary>
        private void ClosePanel(GameObject obj)
        {
            UIHelper.Instance().ShowMessageBox(false);
        }

        /// <summary>
        /// All buttons are turned back on first because the style switch below only turns buttons
        /// off; without this step, buttons hidden for an earlier box would stay hidden.
        /// </summary>
        private void ReSetView()
        {
            m_btnYes.SetActive(true);
            m_btnNo.SetActive(true);
            m_btnOK.SetActive(true);
            m_btnCancel.SetActive(true);
        }

        public override void ApplyModelChanged()
        {
            if (!m_bLoadData) LoadData();
            ReSetView();
            MessageBoxModel model = m_Model as MessageBoxModel;
            MessageBoxType type = model.MgbType;
            // A non-custom type with no INI entry stops here, so the texts and click handlers from
            // the previous box stay in place with all four buttons shown.
            if (type != MessageBoxType.MB_TYPE_CUSTOM && !m_dicMgbData.ContainsKey(type))
            {
                return;
            }

            string title = model.Title;
            string msg = model.Content;

            MgbInfo info;
            if (type != MessageBoxType.MB_TYPE_CUSTOM)
            {
                info = m_dicMgbData[type];
            }
            else
            {
                // Custom boxes take their style from the model, so MgbStyle has to be set for
                // MB_TYPE_CUSTOM; it starts as MB_NONE, which matches no case below and leaves all
                // four buttons visible.
                info = new MgbInfo(model.MgbType, title, msg, model.MgbStyle);
            }
            // An empty string falls back to the configured text. For example, Title "" on a
            // configured type shows the INI title, while any non-empty title replaces it. For
            // custom boxes, info was built from these same strings.
            m_textTitle.text = title == "" ? info.Title : title;
            m_textMessageContent.text = msg == "" ? info.Content : msg;

            // The same delegate and state object go to all five buttons.
            if (model.Submit != null)
            {
                UIEventListener listenerOK = UIEventListener.Get(m_btnYes);
                listenerOK.onClick = model.Submit;
                listenerOK.m_UserData = model.State;
                UIEventListener listenerNo = UIEventListener.Get(m_btnNo);
                listenerNo.onClick = model.Submit;
                listenerNo.m_UserData = model.State;
                UIEventListener listenerOK1 = UIEventListener.Get(m_btnOK);
                listenerOK1.onClick = model.Submit;
                listenerOK1.m_UserData = model.State;
                UIEventListener listenerCancel = UIEventListener.Get(m_btnCancel);
                listenerCancel.onClick = model.Submit;
                listenerCancel.m_UserData = model.State;
                UIEventListener listenerClose = UIEventListener.Get(m_closeBtn);
                listenerClose.onClick = model.Submit;
                listenerClose.m_UserData = model.State;
            }
            else
            {
                // Assigning here replaces any Submit handler left on the buttons by an earlier
                // box.
                UIEventListener.Get(m_btnYes).onClick = ClosePanel;
                UIEventListener.Get(m_btnNo).onClick = ClosePanel;
                UIEventListener.Get(m_btnOK).onClick = ClosePanel;
                UIEventListener.Get(m_btnCancel).onClick = ClosePanel;
                UIEventListener.Get(m_closeBtn).onClick = ClosePanel;
            }
            // A style not listed here, such as MB_NONE, keeps all four buttons visible.
            switch (info.Style)
            {
                case MessageBoxStyle.MB_YES:
                    m_btnNo.SetActive(false);
                    m_btnOK.SetActive(false);
                    m_btnCancel.SetActive(false);
                    break;
                case MessageBoxStyle.MB_YESNO:
                    m_btnOK.SetActive(false);
                    m_btnCancel.SetActive(false);
                    break;
                case MessageBoxStyle.MB_YESNOCANCEL:
                    m_btnOK.SetActive(false);
                    break;
                case MessageBoxStyle.MB_OK:
                    m_btnYes.SetActive(false);
                    m_btnNo.SetActive(false);
                    m_btnCancel.SetActive(false);
                    break;
                case MessageBoxStyle.MB_OKCANCEL:
                    m_btnYes.SetActive(false);
                    m_btnNo.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Reads the Number/value key as a '|'-separated list of section names. For example, "A|B"
        /// reads sections A and B. For each section it reads ID, Title, Content and Style, using 0
        /// or an empty string when a key is absent.
        /// </summary>
        protected void LoadData()
        {
            IniFile ini = new IniFile(GetMessageDataFile());
            string[] messageNumbers = ini.ReadString("Number", "value", "").Split('|');
            for (int i = 0, iMax = messageNumbers.Length; i < iMax; ++i)
            {
                MgbInfo info = new MgbInfo(MessageBoxType.MB_TYPE_NONE, "", "", MessageBoxStyle.MB_NONE);
                // ID and Style are stored as integers and cast straight to the enums, so any
                // number is accepted as it stands.
                info.ID = (MessageBoxType)ini.ReadInt(messageNumbers[i], "ID", 0);
                info.Title = ini.ReadString(messageNumbers[i], "Title", "");
                info.Content = ini.ReadString(messageNumbers[i], "Content", "");
                info.Style = (MessageBoxStyle)ini.ReadInt(messageNumbers[i], "Style", 0);
                if (info != null && !m_dicMgbData.ContainsKey(info.ID))
                {
                    m_dicMgbData.Add(info.ID, info);
                }
            }
            // Marked as loaded after the loop, however many entries were added, so the file is
            // read only once.
            m_bLoadData = true;
        }


        private string GetMessageDataFile()
        {
            if (string.IsNullOrEmpty(m_strInitPath))
            {
                // The file sits in the Data folder under Application.dataPath.
                m_strInitPath = Application.dataPath + "/Data/MessageBoxData.ini";
            }
            return m_strInitPath;
        }

        /// <summary>
        /// Only toggles visibility; the close button's click handler is still set by
        /// ApplyModelChanged.
        /// </summary>
        public void ShowCloseBtn(bool bShow)
        {
            m_closeBtn.SetActive(bShow);
        }
    }

}
