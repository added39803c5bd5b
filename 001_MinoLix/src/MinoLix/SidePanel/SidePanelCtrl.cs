using System;
using System.Collections.Generic;
using MinoLix.UIMgr;
using UnityEngine;
namespace MinoLix.SidePanel
{
    /// <summary>
    /// Keeps the side panel items of one side panel view (the 2D or the 3D one): creates an item
    /// for each sub view, shows and hides them, and stacks the shown items of each side from the
    /// start position downwards, each one below the one before it. An item that is collapsed takes
    /// only its title's height. Calls naming a view type the controller has no item for do nothing.
    /// </summary>
    public class SidePanelCtrl
    {
        /// <summary>
        /// Seconds the items below a collapsed or expanded item take to move, as long as the item's
        /// own size tween.
        /// </summary>
        private const float m_fMoveTime = 1.0f;

        private Vector2 m_vStartPos = Vector2.zero;
        private SidePanelCtrlView m_CtrlView = null;
        private List<SidePanelInfo> m_listSidePanelInfo = new List<SidePanelInfo>();

        public SidePanelCtrl(Vector2 vStartPos, SidePanelCtrlView ctrlView)
        {
            m_vStartPos = vStartPos;
            m_CtrlView = ctrlView;
        }

        /// <summary>
        /// Creates the item holding subView under the title, hidden until ShowSidePanel shows it.
        /// A view type is registered once; a second call for it does nothing.
        /// </summary>
        public void InitLoadSidePanel(string title, Vector2 vPos, SidePanelType type, ViewPresenter subView)
        {
            if (subView == null || GetSidePanelInfo(subView.GetType()).m_ViewType != null)
            {
                return;
            }
            SidePanelInfo info = new SidePanelInfo();
            info.m_SidePanelItem = m_CtrlView.CreateSidePanel(title, vPos, type, subView);
            info.m_ViewType = subView.GetType();
            info.m_SidePanelItem.Init();
            info.m_SidePanelItem.InitDropBtnState();
            info.m_SidePanelItem.m_ScaleCall = OnSidePanelItemScale;
            info.m_SidePanelItem.gameObject.SetActive(false);
            m_listSidePanelInfo.Add(info);
        }

        /// <summary>
        /// Moves subView back into the content panel of its own item, for a view that more than one
        /// controller holds.
        /// </summary>
        public void AppendSidePanel(ViewPresenter subView)
        {
            SidePanelInfo info = GetSidePanelInfo(subView.GetType());
            if (info.m_ViewType == null)
            {
                return;
            }
            Transform panel = subView.transform;
            panel.SetParent(info.m_SidePanelItem.GetContentPanel().transform, true);
            RectTransform rt = subView.GetComponent<RectTransform>();
            rt.anchorMax = new Vector2(1.0f, 1.0f);
            rt.anchorMin = new Vector2(0.0f, 0.0f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            rt.offsetMin = Vector2.zero;
            panel.localScale = Vector3.one;
        }

        /// <summary>
        /// Shows or hides the item of viewType together with its view, then stacks the shown items
        /// again.
        /// </summary>
        public void ShowSidePanel(Type viewType, bool isShow)
        {
            SidePanelInfo info = GetSidePanelInfo(viewType);
            if (info.m_ViewType == null)
            {
                return;
            }
            info.m_SidePanelItem.gameObject.SetActive(isShow);
            Sington<UIController>.Instance().ShowView(viewType, isShow, ShowManner.OverLapped);
            Relayout(null, SidePanelScaleState.None);
        }

        public void SetSidePanelItemTitleName(Type viewType, string name)
        {
            SidePanelInfo info = GetSidePanelInfo(viewType);
            if (info.m_ViewType != null)
            {
                info.m_SidePanelItem.Title = name;
            }
        }

        /// <summary>
        /// Sets the title bar size of the item of viewType; the item grows or shrinks by the change
        /// of the title's height.
        /// </summary>
        public void SetSidePanelTitleSize(Type viewType, Vector2 size)
        {
            SidePanelInfo info = GetSidePanelInfo(viewType);
            if (info.m_ViewType == null)
            {
                return;
            }
            info.m_SidePanelItem.SetTitlePanelSize(size);
            info.m_SidePanelItem.SizeDelta = info.m_SidePanelItem.GetCurrentSizeDelta();
            Relayout(null, SidePanelScaleState.None);
        }

        /// <summary>
        /// Fits the item of viewType to a view of the given size (the item adds its title bar and
        /// one unit, as when it was created), then stacks the shown items again. A collapsed item
        /// keeps its height until it is expanded.
        /// </summary>
        public void SetSidePanelSize(Type viewType, Vector2 size)
        {
            SidePanelInfo info = GetSidePanelInfo(viewType);
            if (info.m_ViewType == null)
            {
                return;
            }
            SidePanelItem item = info.m_SidePanelItem;
            item.SetCurrentSizeDelta(new Vector2(size.x, size.y + 1 + item.GetTitlePanelSize().y));
            Relayout(null, SidePanelScaleState.None);
        }

        /// <summary>
        /// Adds a listener told of each expand or collapse of the item of viewType.
        /// </summary>
        public void AddSidePanelItemScaleListener(Type viewType, ScaleActionCall call)
        {
            SidePanelInfo info = GetSidePanelInfo(viewType);
            if (info.m_ViewType != null)
            {
                info.m_SidePanelItem.m_ScaleAction += call;
            }
        }

        /// <summary>
        /// Expanded or collapsed state of the item of viewType; None for a type without an item.
        /// </summary>
        public SidePanelScaleState GetSidePanelState(Type viewType)
        {
            SidePanelInfo info = GetSidePanelInfo(viewType);
            return info.m_ViewType == null ? SidePanelScaleState.None : info.m_SidePanelItem.PanelState;
        }

        /// <summary>
        /// The entry of viewType; a default entry (null m_ViewType) when there is none.
        /// </summary>
        private SidePanelInfo GetSidePanelInfo(Type viewType)
        {
            foreach (SidePanelInfo info in m_listSidePanelInfo)
            {
                if (info.m_ViewType == viewType)
                {
                    return info;
                }
            }
            return new SidePanelInfo();
        }

        /// <summary>
        /// An item was clicked to expand or collapse: the items below it move with its tween.
        /// </summary>
        private void OnSidePanelItemScale(SidePanelItem item, SidePanelScaleState state)
        {
            Relayout(item, state);
        }

        /// <summary>
        /// Stacks the shown items of each side from the start position. scaleItem, when given, is
        /// about to take the given state (its own PanelState changes only after the listeners), and
        /// the items then move over the tween time instead of at once.
        /// </summary>
        private void Relayout(SidePanelItem scaleItem, SidePanelScaleState scaleState)
        {
            float fLeftY = m_vStartPos.y;
            float fRightY = m_vStartPos.y;
            foreach (SidePanelInfo info in m_listSidePanelInfo)
            {
                SidePanelItem item = info.m_SidePanelItem;
                if (!item.gameObject.activeSelf)
                {
                    continue;
                }
                bool bLeft = item.PanelType == SidePanelType.Left;
                Vector2 vPos = new Vector2(m_vStartPos.x, bLeft ? fLeftY : fRightY);
                if (scaleItem != null)
                {
                    UITweenPos.MoveTo(item.gameObject, vPos, m_fMoveTime);
                }
                else
                {
                    item.SetAnchorPos(vPos);
                }
                SidePanelScaleState state = item == scaleItem ? scaleState : item.PanelState;
                float fHeight = state == SidePanelScaleState.Shrink ? item.GetTitlePanelSize().y : item.SizeDelta.y;
                if (bLeft)
                {
                    fLeftY -= fHeight;
                }
                else
                {
                    fRightY -= fHeight;
                }
            }
        }
    }
}
