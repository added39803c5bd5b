/*
 * Manages one collapsible side panel. The dropdown and dropup buttons expand it to the remembered
 * size or shrink it to its title bar height, each through UITweenPos.ScaleTo with a duration
 * argument of 1.0. Each click passes the new SidePanelScaleState to the m_ScaleCall delegate and
 * the m_ScaleAction event. m_SizeDelta holds the expanded size; Init captures it and
 * SetCurrentSizeDelta updates it.
 */
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
namespace MinoLix.SidePanel
{
    public class SidePanelItem : MonoBehaviour
    {
        public event ScaleActionCall m_ScaleAction = null;


        [SerializeField]
        private GameObject m_DropdownBtn = null;
        [SerializeField]
        private GameObject m_DropupBtn = null;
        [SerializeField]
        private GameObject m_ContentPanel = null;
        [SerializeField]
        private RectTransform  m_TitleRectTransform = null;
        [SerializeField]
        private Text m_TitleText = null;
        [SerializeField]
        private RectTransform m_rectTransform = null;

        [SerializeField]
        private GameObject m_BottomLine = null;
        public ScaleClickCall m_ScaleCall = null;

        private string m_Title = null;
        public string Title
        {
            set
            {
                m_Title = value;
                m_TitleText.text = m_Title;
            }
            get
            {
                return m_Title;
            }
        }

        private SidePanelScaleState m_PanelState = SidePanelScaleState.Unwind;

        public SidePanelScaleState PanelState
        {
            get
            {
                return m_PanelState;
            }
        }

        /// <summary>
        /// Expanded size; collapsing never overwrites it, so expanding returns to it.
        /// </summary>
        private Vector2 m_SizeDelta = Vector2.zero;
        public Vector2 SizeDelta
        {
            set
            {
                m_SizeDelta = value;
            }
            get
            {
                return m_SizeDelta;
            }
        }
        private SidePanelType m_Type = SidePanelType.Left;
        public SidePanelType PanelType
        {
            set
            {
                m_Type = value;
            }
            get
            {
                return m_Type;
            }
        }
        // Start is called before the first frame update
        void Start()
        {
            // When the item is created through SidePanelCtrlView.CreateSidePanel, the size set
            // there right after instantiation is the one Init captures as the expanded size.
            Init();
        }
        public void Init()
        {
            m_rectTransform = this.gameObject.GetComponent<RectTransform>();
            m_SizeDelta = m_rectTransform.sizeDelta;
            UIEventListener.Get(m_DropupBtn).onClick = ClickDropup;
            UIEventListener.Get(m_DropdownBtn).onClick = ClickDropdown;
        }
        private void ClickDropdown(GameObject obj)
        {
            m_DropdownBtn.SetActive(false);
            m_DropupBtn.SetActive(true);
            UITweenPos.ScaleTo(this.gameObject, m_SizeDelta, 1.0f, null);
            // Listeners run before m_PanelState changes, so a handler reading PanelState still
            // sees the previous state.
            if (this.m_ScaleCall != null)
            {
                m_ScaleCall(this,SidePanelScaleState.Unwind);
            }
            if(m_ScaleAction!=null)
            {
                m_ScaleAction(SidePanelScaleState.Unwind);
            }
            this.m_PanelState = SidePanelScaleState.Unwind;
            // Hidden at once when expanding; after a collapse it is shown again only through the
            // ResetUpEvent callback handed to that tween.
            m_BottomLine.SetActive(false);
        }
        private void ClickDropup(GameObject obj)
        {
            m_DropdownBtn.SetActive(true);
            m_DropupBtn.SetActive(false);
            var size = m_rectTransform.sizeDelta;
            // Keeps the current width and shrinks the height to the title bar's height.
            UITweenPos.ScaleTo(this.gameObject, new Vector2(size.x,m_TitleRectTransform.sizeDelta.y), 1.0f,ResetUpEvent);
            if (this.m_ScaleCall != null)
            {
                m_ScaleCall(this,SidePanelScaleState.Shrink);
            }
            if (m_ScaleAction != null)
            {
                m_ScaleAction(SidePanelScaleState.Shrink);
            }
            this.m_PanelState = SidePanelScaleState.Shrink;
        }
        private void ResetUpEvent()
        {
            m_BottomLine.SetActive(true);
        }
        public void InitDropBtnState()
        {
            m_DropdownBtn.SetActive(false);
            m_DropupBtn.SetActive(true);
        }
        public Vector2 GetTitlePanelSize()
        {
            return m_TitleRectTransform.sizeDelta;
        }

        public Vector2 GetCurrentSizeDelta()
        {
            return m_rectTransform.sizeDelta;
        }
        public void SetCurrentSizeDelta(Vector2 size)
        {
            // While shrunk, the size is only remembered and applied at the next expand; for
            // example, setting 230×320 on a collapsed item leaves it at title height until it is
            // expanded.
            if(m_PanelState== SidePanelScaleState.Unwind)
                m_rectTransform.sizeDelta = size;
            m_SizeDelta = size;
        }

        public Vector2 GetCurrentAnchorPos()
        {
            return m_rectTransform.anchoredPosition;
        }

        public GameObject GetContentPanel()
        {
            return m_ContentPanel;
        }

        public void SetAnchorPos(Vector2 vPos)
        {
            m_rectTransform.anchoredPosition = vPos;
        }
        public void SetTitlePanelSize(Vector2 size)
        {
            // The change in title height is added to the panel height so the content keeps its
            // height; for example, a title going from 40 to 32 shrinks a 300 high panel to 292.
            var titleSize = size - m_TitleRectTransform.sizeDelta;
            var conRec = m_ContentPanel.GetComponent<RectTransform>();
            m_TitleRectTransform.sizeDelta = new Vector2(0.0f, size.y);
            // Moves the content's top edge down to the new title height.
            conRec.offsetMax = new Vector2(0.0f, -size.y);
            var panelSize = m_rectTransform.sizeDelta;
            m_rectTransform.sizeDelta = new Vector2(panelSize.x,panelSize.y+titleSize.y);
        }
    }
}
