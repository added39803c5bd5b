/*
 * Shows a right-click menu for a RightMenuContent model. PreShow clears the old rows and builds
 * one row per item, recursing into submenus; each submenu is nested under its row and shown only
 * while the pointer is over that row. Leaf rows hide the menu and then run the item's action with
 * the content's data. Button presses outside the view also hide it, while releases only report
 * whether the point was inside. The main menu and each submenu are clamped to the canvas by their
 * active item count times the grid cell height.
 */
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.RenderData;
using MinoLix.Game.RightMenu;


namespace MinoLix.RightMenu
{
    class RightMenuView : ViewPresenter
    {
        #region 成员变量
        private UnityEngine.GameObject m_objMenuContent;
        private UnityEngine.GameObject m_objMenuItem;

        [SerializeField]
        protected GameObject m_BaseMenu = null;
        [SerializeField]
        protected Text m_txtTitle = null;

        #endregion
        #region Public
        /// <summary>
        /// Loads the submenu panel prefab from Resources on first use and caches it for later
        /// instantiation; MenuItem does the same for the row prefab.
        /// </summary>
        private GameObject MenuContent
        {
            get
            {
                if (m_objMenuContent != null)
                {
                    return m_objMenuContent;
                }
                m_objMenuContent = Resources.Load<GameObject>("Prefab/UI/SubUI/RightMenuContent");
                return m_objMenuContent;
            }
        }
        private GameObject MenuItem
        {
            get
            {
                if (m_objMenuItem != null)
                {
                    return m_objMenuItem;
                }
                m_objMenuItem = Resources.Load<GameObject>("Prefab/UI/SubUI/RightMenuItem");
                return m_objMenuItem;
            }
        }
        #endregion
        #region Protected
        protected override void PreShow()
        {
            base.PreShow();
            //清理所有菜单
            for (int i = m_BaseMenu.transform.childCount - 1; i >-1; i--)
            {
                // Walks backwards because DestroyImmediate removes the child at once and shifts
                // later indexes; stale rows are gone before the new rows join the grid.
                DestroyImmediate(m_BaseMenu.transform.GetChild(i).gameObject);
            }
            
            RightMenuContent model = m_Model.Cast<RightMenuContent>();
            // With no RightMenuContent model the title is left as it was and the menu stays empty.
            if (model != null)
            {
                m_txtTitle.text = model.GetTitle();
                List<RightMenuItem> items = model.GetMenuItems();
                for (int i = 0; i < items.Count; ++i)
                {
                    CreateMenuItem(items[i], m_BaseMenu.transform);
                }
            }
            
        }
        protected override Vector2 ValidPosition(Vector2 vPos)
        {
            RightMenuContent model = m_Model.Cast<RightMenuContent>();
            vPos = VaildPositionByMainRightMenuContent(vPos, model);

            return vPos;
        }
        #endregion
        #region public functions 
        /// <summary>
        /// Every down handler passes true and every up handler false, so only presses outside the
        /// view close the menu; a true result means the point hit this view.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            return CommonTest(pos, true);
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            return CommonTest(pos, false);
        }
        public override bool OnRButtonDown(Vector3 pos)
        {
            return CommonTest(pos, true);
        }
        public override bool OnRButtonUp(Vector3 pos)
        {
            return CommonTest(pos, false);
        }
        public override bool OnMButtonDown(Vector3 pos)
        {
            return CommonTest(pos, true);
        }
        public override bool OnMButtonUp(Vector3 pos)
        {
            return CommonTest(pos, false);
        }
        /// <summary>
        /// PreShow reads this model, so it must be set before the view is shown.
        /// </summary>
        public void SetModel(UIModel model)
        {
            m_Model = model;
        }
        #endregion
        #region Private functions 
        /// <summary>
        /// 公共处理逻辑
        /// </summary>
        protected bool CommonTest(Vector3 vPos, bool bHide)
        {
            if (ScreenPointTest(m_objTransform, vPos))
            {
                return true;
            }
            if (bHide)
            {
                RightMenuContent model = m_Model.Cast<RightMenuContent>();
                model.Hide();
            }
            return false;
        }

        /// <summary>
        /// 创建右键菜单项目
        /// </summary>
        protected void CreateMenuItem(RightMenuItem item, Transform parent)
        {
            // Builds rows recursively. The row prefab needs a Text below it and a child named
            // Child, and items with a submenu also need a child named Attach to host the nested
            // panel.
            GameObject itemObj = Object.Instantiate(MenuItem);
            itemObj.transform.SetParent(parent, false);
            item.SetItemObj(itemObj);
            // Items a menu turned off in PreShow are built hidden; the height counts active ones.
            itemObj.SetActive(item.GetActive());
            itemObj.GetComponentInChildren<Text>().text = item.GetContent();
            GameObject childMark = itemObj.transform.Find("Child").gameObject;
            SubMenuContent childMenu = item.ChildMenuContent;
            if (childMenu != null)
            {
                childMark.SetActive(true);
                GameObject itemattach = itemObj.transform.Find("Attach").gameObject;
                GameObject cmenu = Object.Instantiate(MenuContent);
                // Stored so that VaildPositionBySubRightMenuContent can later read the grid and
                // size from this panel.
                childMenu.ContentPanel = cmenu;
                cmenu.transform.SetParent(itemattach.transform, false);
                if (childMenu != null)
                {
                    var citems = childMenu.GetMenuItems();
                    for (int i = 0; i < citems.Count; ++i)
                    {
                        CreateMenuItem(citems[i], cmenu.transform);
                    }
                }
                // The submenu starts hidden and only OnMouseEnter shows it; the user data is the
                // item and panel pair that both hover handlers unpack by index.
                cmenu.SetActive(false);
                UIEventListener listner = UIEventListener.Get(itemObj);
                listner.m_UserData = new object[] { item, cmenu };
                listner.onEnter = OnMouseEnter;
                listner.onExit = OnMouseLeave;
            }
            else
            {
                // Leaf rows get only a click handler, with the item itself as user data, while
                // rows with a submenu get only enter and exit handlers.
                childMark.SetActive(false);
                UIEventListener listner = UIEventListener.Get(itemObj);
                listner.m_UserData = item;
                listner.onClick = OnClickMenuItem;
            }

        }

        #endregion
        #region Events Handle

        protected void OnClickMenuItem(GameObject obj)
        {
            RightMenuItem data = obj.GetComponent<UIEventListener>().m_UserData as RightMenuItem;
            RightMenuContent content = m_Model.Cast<RightMenuContent>();
            // The menu is hidden before the item's action runs, and the action receives the data
            // held by the main content.
            m_Model.Cast<RightMenuContent>().Hide();
            data.Execute(content.GetData());
        }
        protected void OnMouseEnter(GameObject obj)
        {
            object[] param = obj.GetComponent<UIEventListener>().m_UserData as object[];
            RightMenuItem data = param[0] as RightMenuItem;
            GameObject subMenuObj = param[1] as GameObject;

            RectTransform rect = subMenuObj.GetComponent<RectTransform>();
            RightMenuContent content = data.ChildMenuContent as RightMenuContent;
            // Recomputed on every hover, since the count of active submenu items can change
            // between shows.
            rect.position = VaildPositionBySubRightMenuContent(rect.position, content as SubMenuContent);

            subMenuObj.SetActive(true);

        }
        protected void OnMouseLeave(GameObject obj)
        {
            object[] param = obj.GetComponent<UIEventListener>().m_UserData as object[];

            GameObject subMenuObj = param[1] as GameObject;
            subMenuObj.SetActive(false);
        }
        #endregion

        #region 修正右击菜单位置

        /// <summary>
        /// Height is cellSize.y per active item plus 10. Past the right edge the panel moves left
        /// by cellSize.x + panel width − half of (panel width − cell width); for example, widths
        /// 160 and 150 give 150 + 160 − 5 = 305. Then x is clamped to [0, canvas width − panel
        /// width] and y to [height, canvas height].
        /// </summary>
        private Vector2 VaildPositionBySubRightMenuContent(Vector2 vPos, SubMenuContent menu)
        {
            

            GameObject subMenuObj =menu.ContentPanel;
            var grid = subMenuObj.GetComponent<GridLayoutGroup>();
            //需要根据有效子菜单计算内容大小
            //计算内容菜单高度
            float pannelHeight = grid.cellSize.y*menu.GetActiveMenuCont()+10;

            Vector2 panelSize = subMenuObj.GetComponent<RectTransform>().sizeDelta;
            Vector2 canvasSize = CanvasSize();
            //计算菜单宽度
            if (vPos.x > canvasSize.x - panelSize.x)
            {
                float bridge = panelSize.x - grid.cellSize.x;
                vPos.x -= (grid.cellSize.x + panelSize.x - bridge * 0.5f);
            }
            vPos.x = Mathf.Clamp(vPos.x, 0, canvasSize.x - panelSize.x);
            vPos.y = Mathf.Clamp(vPos.y, pannelHeight, canvasSize.y);

            return vPos;
        }
        /// <summary>
        /// Height is cellSize.y per active item plus the title bar height plus 10; for example, 30
        /// × 4 + 24 + 10 = 154, so any y below 154 is raised to 154. x is clamped so the view's
        /// width stays inside the canvas; width 200 on a 1920 canvas keeps x at most 1720.
        /// </summary>
        private Vector2 VaildPositionByMainRightMenuContent(Vector2 vPos, RightMenuContent menu)
        {
            var titleObj = m_txtTitle.transform.parent;
            float titleObjHight = titleObj.GetComponent<RectTransform>().sizeDelta.y;
            var grid = m_BaseMenu.GetComponent<GridLayoutGroup>();
            //需要根据有效子菜单计算内容大小
            //计算内容菜单高度
            float contraintHeight = grid.cellSize.y*menu.GetActiveMenuCont()+titleObjHight+10;
            var size = GetSize();
            Vector2 canvasSize = CanvasSize();
            vPos.x = Mathf.Clamp(vPos.x, 0, canvasSize.x - size.x);
            vPos.y = Mathf.Clamp(vPos.y, contraintHeight, canvasSize.y);

            return vPos;
        }
        #endregion
    }
}
