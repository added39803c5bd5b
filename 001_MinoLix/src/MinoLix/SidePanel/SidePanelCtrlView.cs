/*
 * Wraps a view in a new collapsible side panel item docked in a top corner of the left or right
 * background panel. The item is sized to fit the view plus its title bar, and the view is
 * stretched to fill the item's content area.
 */
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
namespace MinoLix.SidePanel
{
    public class SidePanelCtrlView : ViewPresenter
    {   
        [SerializeField]
        protected GameObject m_BgPanel = null;
        [SerializeField]
        protected GameObject m_LeftBgPanel = null;
        [SerializeField]
        protected GameObject m_RightBgPanel = null;
        // Start is called before the first frame update
        void Start()
        {
        }
        public Canvas GetCanvas()
        {
            // Null when this GameObject has no Canvas component.
            return this.gameObject.GetComponent<Canvas>();
        }
        public SidePanelItem CreateSidePanel(string title,Vector2 vPos,SidePanelType type,ViewPresenter subView)
        {
            // The item's height is the view's height plus one plus the title bar height; for
            // example, a 230×200 view with a 30 high title gives 230×231.
            var size = subView.GetSize()+new Vector2(0,1);
            GameObject itemObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/SubUI/SidePanelItem"));
            var Item = itemObj.GetComponent<SidePanelItem>();
            var rectTransform = itemObj.GetComponent<RectTransform>();
            Item.Title = title;
            Item.PanelType = type;
            switch (type)
            {
                // Anchors and pivot sit on the top left corner, so vPos offsets the item from that
                // corner; the Right case mirrors this on the top right.
                case SidePanelType.Left:
                    itemObj.transform.SetParent(m_LeftBgPanel.transform,true);
                    rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
                    rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
                    rectTransform.pivot = new Vector2(0.0f, 1.0f);
                    rectTransform.anchoredPosition = vPos;
                    rectTransform.sizeDelta = new Vector2(size.x,size.y+Item.GetTitlePanelSize().y);
                    // Keeping the world position on reparent can leave a scale other than one
                    // under a scaled canvas, hence the reset.
                    itemObj.transform.localScale = Vector3.one;
                    break;
                case SidePanelType.Right:
                    itemObj.transform.SetParent(m_RightBgPanel.transform, true);
                    rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
                    rectTransform.anchorMin = new Vector2(1.0f, 1.0f);
                    rectTransform.pivot = new Vector2(1.0f, 1.0f);
                    rectTransform.anchoredPosition = vPos;
                    rectTransform.sizeDelta = new Vector2(size.x, size.y+Item.GetTitlePanelSize().y);
                    itemObj.transform.localScale = Vector3.one;
                    break;
            }
            // A SidePanelViewPresenter is given a reference to its own item.
            if(subView is SidePanelViewPresenter)
            {
                (subView as SidePanelViewPresenter).SidePanelItem = Item;
            }
            var panel = subView.GetComponent<Transform>();
            panel.SetParent(Item.GetContentPanel().transform,true);
            // Anchors from 0 to 1 with zero offsets make the view follow the content panel's size.
            var rt = subView.GetComponent<RectTransform>();
            rt.anchorMax = new Vector2(1.0f, 1.0f);
            rt.anchorMin = new Vector2(0.0f, 0.0f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = new Vector2(0, 0);
            rt.offsetMax = new Vector2(0, 0);
            rt.offsetMin = new Vector2(0, 0);
            panel.localScale = Vector3.one;
            return Item;
        }
    }
}
