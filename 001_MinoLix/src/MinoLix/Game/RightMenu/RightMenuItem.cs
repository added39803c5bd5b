/*
 * One entry in a right-click menu, holding its label, click callback, active flag and the
 * GameObject the view uses for it. It can also hold a SubMenuContent of child items, created on
 * the first AddChild.
 */
using MinoLix.Actions;
using MinoLix.Tool;
using UnityEngine;
using Action = System.Action;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;
using LitJson;

namespace MinoLix.Game.RightMenu
{
	public class RightMenuItem
	{
		public SubMenuContent ChildMenuContent {get; set; }

		public RightMenuItem(string imagePath, string content, OnClickMenuItem callback)
		{
			m_strContent = content;
			m_cbExecute = callback;
		}

		public void AddChild(RightMenuItem item)
		{
			if (ChildMenuContent == null)
			{
				ChildMenuContent = new SubMenuContent();
			}

			ChildMenuContent.AddItem(item);
		}

		public string GetContent()
		{
			// A null or empty label displays as "Unnamed".
			if (!string.IsNullOrEmpty(m_strContent))
			{
				return m_strContent;
			}
			return "Unnamed";
		}

		/// <summary>
		/// Items with a null callback, such as a submenu parent, do nothing when executed.
		/// </summary>
		public void Execute(RightMenuParamter data)
		{
			if (m_cbExecute != null)
			{
				m_cbExecute(data);
			}
		}

		/// <summary>
		/// WallRightMenu.Show calls SetActive on this object, so it must be set by the time that
		/// menu is shown.
		/// </summary>
		public void SetItemObj(GameObject obj)
		{
			m_ItemObj = obj;
		}

		public GameObject GetItemObj()
		{
			return m_ItemObj;
		}

		public bool GetActive()
		{
			return m_IsActive;
		}

		public void SetActive(bool isActive)
		{
			m_IsActive = isActive;
		}

		private string m_strContent;
		/// <summary>
		/// A flag separate from the GameObject's own active state; GetActiveMenuCont reads it.
		/// </summary>
		private bool m_IsActive = true;
		private OnClickMenuItem m_cbExecute;
		private GameObject m_ItemObj;
	}
}
