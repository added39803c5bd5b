using System;
using System.Collections.Generic;
using MinoLix.DatabaseTableObj;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.CupboardTool
{
    /// <summary>
    /// One node of the cupboard editor's category tree: a category button (go) with its category
    /// (categoryObjs), its parent node and the panel its child buttons sit in (CatSubPanel). The
    /// root node has no button; its panel is the category root. Click, Hover and Exite are called
    /// with the node as sender when its button is clicked, entered or left.
    /// </summary>
    public class TreeView
    {
        public GameObject go = null;
        public NewCupboardGoods categoryObjs = null;
        public TreeView Parent = null;
        /// <summary>
        /// Panel the child buttons are put in; null until the first child is added.
        /// </summary>
        public GameObject CatSubPanel = null;
        /// <summary>
        /// The goods page last loaded for this category; null before the first click.
        /// </summary>
        public PagerList<GoodsItem> Pager = null;
        public EventHandler Click = null;
        public EventHandler Hover = null;
        public EventHandler Exite = null;

        private List<TreeView> m_lstChildren = new List<TreeView>();
        private string m_strHeader = "";

        /// <summary>
        /// The button's caption; setting it writes the button's Text.
        /// </summary>
        public string Header
        {
            get { return m_strHeader; }
            set
            {
                m_strHeader = value;
                Text text = go != null ? go.GetComponentInChildren<Text>() : null;
                if (text != null)
                {
                    text.text = value;
                }
            }
        }

        /// <summary>
        /// Adds a child node for goods: a copy of itemTemplate put into this node's panel. A node
        /// without a panel yet gets one first, a copy of panelTemplate placed beside its button.
        /// </summary>
        public TreeView AddItem(GameObject itemTemplate, GameObject panelTemplate, NewCupboardGoods goods)
        {
            if (CatSubPanel == null)
            {
                Transform parent = go != null ? go.transform : null;
                CatSubPanel = UnityEngine.Object.Instantiate(panelTemplate, parent);
                if (go != null)
                {
                    CatSubPanel.transform.position = go.transform.position;
                }
                CatSubPanel.SetActive(true);
            }
            GameObject btn = UnityEngine.Object.Instantiate(itemTemplate, CatSubPanel.transform);
            btn.SetActive(true);
            TreeView node = new TreeView();
            node.go = btn;
            node.categoryObjs = goods;
            node.Parent = this;
            UIEventListener listener = UIEventListener.Get(btn);
            listener.onClick = (g) => { if (node.Click != null) node.Click(node, EventArgs.Empty); };
            listener.onEnter = (g) => { if (node.Hover != null) node.Hover(node, EventArgs.Empty); };
            listener.onExit = (g) => { if (node.Exite != null) node.Exite(node, EventArgs.Empty); };
            m_lstChildren.Add(node);
            return node;
        }

        /// <summary>
        /// Shows or hides the panel of this node's children; nothing when it has none.
        /// </summary>
        public void ShowChildItems(bool bShow)
        {
            if (CatSubPanel != null)
            {
                CatSubPanel.SetActive(bShow);
            }
        }
    }
}
