/*
 * Base class for every right-click menu: subclasses add items in their constructors, and
 * RightMenuImplement calls Show with the click parameters. Show stores the parameters, hands this
 * model to RightMenuView, calls the PreShow hook, places the view at the mouse and makes it
 * visible. Handlers later receive those parameters, and GetData returns them. Top-level items live
 * in m_MenuItems, while child items sit in their parent item's SubMenuContent.
 */
using System.Collections.Generic;
using MinoLix.RightMenu;
using MinoLix.Tool;
using MinoLix.UIMgr;
using PritaDex.Utility;
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
	public abstract class RightMenuContent : UIModel
	{
		/// <summary>
		/// With no parent, the item joins this menu's top-level list; with a parent, it goes into
		/// that item's submenu. The new item is returned so callers can keep it as a parent or
		/// toggle it later.
		/// </summary>
		protected RightMenuItem AddItem(string imagePath, string content, OnClickMenuItem callback, RightMenuItem parent = null)
		{
			var item = new RightMenuItem(imagePath, content, callback);
			if (parent == null)
			{
				StaticFuncs.ListAddUnique(ref m_MenuItems, item);
			}
			else
			{
				parent.AddChild(item);
			}

			return item;
		}

		public void AddItem(RightMenuItem item)
		{
			StaticFuncs.ListAddUnique(ref m_MenuItems, item);
		}

		public virtual void PreShow(RightMenuParamter value)
		{
		}

		/// <summary>
		/// PreShow runs after m_MenuData is set and the model is handed to the view, so overrides
		/// can read GetData; subclasses overriding Show run their own code after the whole
		/// sequence.
		/// </summary>
		public virtual void Show(RightMenuParamter value)
		{
			m_MenuData = value;
			UIController.Instance().GetView<RightMenuView>().SetModel(this);
			PreShow(value);
			Vector2 mousePos = Sington<InputController>.Instance().GetMousePos();
			Sington<UIHelper>.Instance().SetViewPosition<RightMenuView>(mousePos);
			Sington<UIHelper>.Instance().ShowRightMenuView(true);
		}

		public virtual void Hide()
		{
			Sington<UIHelper>.Instance().ShowRightMenuView(false);
		}

		public RightMenuParamter GetData()
		{
			return m_MenuData;
		}

		public List<RightMenuItem> GetMenuItems()
		{
			// Returns a copy, so changing the returned list leaves the menu's items unchanged.
			List<RightMenuItem> arrData = new List<RightMenuItem>();
			arrData.AddRange(m_MenuItems);
			return arrData;
		}

		public int GetMenuCount()
		{
			return m_MenuItems.Count;
		}

        /// <summary>
        /// Counts only top-level items whose active flag is set, so child items are not included;
        /// four items with one set inactive give 3.
        /// </summary>
        public int GetActiveMenuCont()
        {
            int nActiveMenu = 0;
            for (int i = 0; i < m_MenuItems.Count; i++)
            {
                if (m_MenuItems[i].GetActive())
                    ++nActiveMenu;
            }
            return nActiveMenu;
        }

		public void SetTitle(string strTitle)
		{
			m_strTitle = strTitle; 
		}

		public string GetTitle()
		{
			return m_strTitle;
		}

		protected List<RightMenuItem> m_MenuItems = new List<RightMenuItem>();
		/// <summary>
		/// The "None" default is replaced by SetTitle when RightMenuImplement registers the menu.
		/// </summary>
		protected string m_strTitle = "None";
		protected RightMenuParamter m_MenuData;
	}
}
