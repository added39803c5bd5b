/*
 * Keeps the current selection in one field, which holds null, a single object, or a group template
 * object that stands for a multi-selection whose children are the selected objects. Select and
 * SelectCupboardItem use the Ctrl key state, or rectangle mode, to choose between replacing the
 * selection, toggling an object out of it, or growing it into or onto a group. RemoveSelectedObj
 * and Clear shrink the selection and unpack the group when it collapses. SelectPure marks an
 * object, stores it and subscribes to its events, and OnNotify keeps the selection in step when an
 * object reports being selected or unselected.
 */
using System;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game
{
	public class SelectionManager : Sington<SelectionManager>, IObserver
	{
		private Object3D m_Selected;

		private bool m_IsRectSelecte = false; 
		public void SetRectSelecte (bool isRect)
		{
			m_IsRectSelecte = isRect;
		}

		/// <summary>
		/// Returns the group's children when several objects are selected, a one-item list for a
		/// single object, and an empty list when nothing is selected.
		/// </summary>
		public List<Object3D> Selected
		{
			get
			{
				var list = new List<Object3D>();
				if (HasMultiSelected)
					list = (m_Selected as ObjectGroupTemplate).Children;
				else if (m_Selected != null)
					list.Add(m_Selected);

				return list;
			}
		}
		public bool HasSingleSelected {get{return (!HasMultiSelected && m_Selected != null);}}
		public bool HasMultiSelected {get{return (m_Selected is ObjectGroupTemplate);}}
		/// <summary>
		/// NoneObjectSelected and HasSelectedObject are exact opposites, and both treat a group
		/// with no children as nothing selected.
		/// </summary>
		public bool NoneObjectSelected {get{return (m_Selected == null || Selected.Count <= 0);}}
		public bool HasSelectedObject {get{return (m_Selected != null && Selected.Count > 0);}}

		public Object3D Selected0 {get{return m_Selected;}}
		
		private SelectMask m_SelectMask = SelectMask.All;
		public SelectMask SelectMask
		{
			set{m_SelectMask = value;}
			get{return m_SelectMask;}
		}
		
		/// <summary>
		/// Returns true when the selection changed or the object was already selected outside
		/// append mode. Returns false when the object is refused, or when in append mode it may not
		/// join a multi-selection.
		/// </summary>
		public bool Select(Object3D obj3D)
		{
			// Rectangle selection appends the same way a held Ctrl key does, so each object the
			// rectangle hits is added instead of replacing the previous one.
			bool append = InputController.Instance().OnCtrlKeyState || m_IsRectSelecte;
			// Strip ObjectGroupItem and add its attached group
			if (ObjectGroupTemplate.IsObjectGroupItem(obj3D))
			{
				// A group member is swapped for its group, and append is turned off so the whole
				// group replaces the current selection instead of being toggled or merged.
				obj3D = obj3D.GetAttached();
				append = false;
			}
			
			// Can not select CupboardItem, it belongs to CupboardObject
			if (obj3D is CupboardItem)
				return false;
			
			if (!IsSelectable(obj3D))
				return false;

			// If nothing selected
			if (NoneObjectSelected)
			{
				SelectPure(obj3D);
				return true;
			}

			if (append) // If the ctrl key is pressed
			{
				// If object selected
				if (ObjectIsSelected(obj3D))
				{
					// This is the toggle-off case: after removal m_Selected may be null, the one
					// remaining object, or a smaller group. SelectPure reapplies the selected
					// state to it and does nothing on null.
					RemoveSelectedObj(obj3D);
					obj3D.SelectMe(false);
					SelectPure(m_Selected);
					return true;
				}
				// If mult selectable
				else if(IsMultiSelectable(obj3D) && Contains(obj3D.GetType()))
				{
					List<Object3D> list = new List<Object3D>();
					if (!HasMultiSelected)
					{
						list.Add(m_Selected);
						list.Add(obj3D);
						// Going from one object to two wraps both in a new group object, which
						// becomes m_Selected.
						m_Selected = ObjectGroupTemplate.QuickInstance(list);
					}
					else
					{
						var multiObj = m_Selected as ObjectGroupTemplate;
						if (obj3D.Children.Contains(multiObj))
						{
							multiObj.TryAttach(null);
						}
						list = multiObj.Children;
						list.Add(obj3D);
						// Don't update the members in ObjectGroupEditor, just update the members in ObjectGroup
						ObjectGroupTemplate.Instance.UpdateMembers(list);
					}
					SelectPure(m_Selected);
					return true;
				}
			}
			else
			{
				if (!ObjectIsSelected(obj3D))
				{
					Clear();
					SelectPure(obj3D);
				}
				return true;
			}
			// Reached only in append mode when the object may not join a multi-selection, and the
			// selection is left unchanged.
			return false;
		}
		
		/// <summary>
		/// Follows the same flow as Select with three differences: rectangle mode does not append,
		/// appending skips the type checks, and an item with a BelongGroup is refused in append
		/// mode.
		/// </summary>
		public bool SelectCupboardItem(CupboardItem cupItem)
		{
			bool append = Sington<InputController>.Instance().OnCtrlKeyState;

			if (!IsSelectable(cupItem))
				return false;
			
			if (NoneObjectSelected)
			{
				SelectPure(cupItem);
				return true;
			}
			
			if (append)
			{
				if (cupItem.BelongGroup != null)
					return false;
				
				if (ObjectIsSelected(cupItem))
				{
					RemoveSelectedObj(cupItem);
					cupItem.SelectMe(false);
					SelectPure(m_Selected);
					return true;
				}

				List<Object3D> list = new List<Object3D>();
				if (!HasMultiSelected)
				{
					list.Add(m_Selected);
					list.Add(cupItem);
					m_Selected = ObjectGroupTemplate.QuickInstance(list);
				}
				else
				{
					var multiObj = m_Selected as ObjectGroupTemplate;
					if (cupItem.Children.Contains(multiObj))
					{
						multiObj.TryAttach(null);
					}
					list = multiObj.Children;
					list.Add(cupItem);
					ObjectGroupTemplate.Instance.UpdateMembers(list);	
				}
				SelectPure(m_Selected);
				return true;
			}
			else
			{
				if (!ObjectIsSelected(cupItem))
				{
					Clear();
					SelectPure(cupItem);
				}
				return true;
			}
		}
		
		/// <summary>
		/// The observer is removed around SelectMe(false) so any event that call raises is not
		/// handled here, then added back so later events still arrive.
		/// </summary>
		public void UnSelect(Object3D obj3D)
		{
			if(obj3D == null) return;
			obj3D.RemoveObserver(this);
			obj3D.SelectMe(false);
			RemoveSelectedObj(obj3D);
			UpdateAssisAxisState(obj3D, false);
			obj3D.AddObserver(this);
		}
		
		public bool ObjectIsSelected(Object3D obj)
		{
			// if m_selected is object group, then Search its children
			if (HasMultiSelected)
				return (m_Selected as ObjectGroupTemplate).Children.Contains(obj);
			else
				return (m_Selected == obj && obj != null);
		}
		
		/// <summary>
		/// Removing a member can collapse the group. A group of 2 that loses one member makes the
		/// survivor m_Selected and unpacks the group, while a group of 3 keeps the other 2 through
		/// UpdateMembers. Objects that are not selected are ignored.
		/// </summary>
		public void RemoveSelectedObj(Object3D obj)
		{
			// if the object is the entity of selected
			if (m_Selected == obj)
			{
				if (obj is ObjectGroupTemplate)
					ObjectGroupTemplate.Instance.Unpack();
				m_Selected = null;
			}
			// If it is a multi-selected object
			else if (HasMultiSelected)
			{
				ObjectGroupTemplate multiObj = m_Selected as ObjectGroupTemplate;
				List<Object3D> list = multiObj.Children;
				if (list.Contains(obj))
				{
					list.Remove(obj);
					if (list.Count == 1)
					{
						m_Selected = list[0];
						ObjectGroupTemplate.Instance.Unpack();
					}
					else
					{
						multiObj.UpdateMembers(list);	
					}
				}
			}
		}

		/// <summary>
		/// Looks at the first selected object of exactly this type, so subclasses do not match, and
		/// reports true only if that object is not deleted.
		/// </summary>
		public bool Contains(Type type)
		{
			var has = Selected.Find(test => test.GetType() == type);
			return (has != null && !has.IsDeleted());
		}

		/// <summary>
		/// Sets m_Selected without deselecting anything else, so callers clear the selection or
		/// rebuild the group before calling this. A null object is ignored.
		/// </summary>
		private void SelectPure(Object3D obj3D)
		{
			if(obj3D == null) return; 
			obj3D.RemoveObserver(this);
			obj3D.SelectMe(true);
			m_Selected = obj3D;
			UpdateAssisAxisState(obj3D, true);
			obj3D.AddObserver(this);
		}

		/// <summary>
		/// Events are compared by exact type. Obj3DSelected re-runs the mask check, so an object
		/// selected elsewhere while masked out is unselected here, and Obj3DUnselected drops the
		/// object from the selection.
		/// </summary>
		void IObserver.OnNotify(object sender, ObservedEvent e)
		{
			Object3D obj = sender as Object3D;
			if(obj == null) return;
			if(e.GetType() == typeof(Obj3DSelected))
			{
				if (IsSelectable(obj))
					SelectPure(obj);
				else
					UnSelect(obj);
			}
			else if (e.GetType() == typeof(Obj3DUnselected))
			{
				RemoveSelectedObj(obj);
				UpdateAssisAxisState(obj, false);
			}
		}

		/// <summary>
		/// Hiding the axis happens for any movable object, but showing it needs both a Ground place
		/// type and ThreeDState as the current state.
		/// </summary>
		protected void UpdateAssisAxisState(Object3D obj, bool bSelect)
		{
			MovableObject movableObj = obj as MovableObject;
			if (movableObj != null)
			{
				if (!bSelect)
				{
					MoveObjAxisManager.Instance().HideAssisAxis();
				}
				else
				{
					BaseState curState = MinoLix.StatMgr.StateMgr.Instance().GetCurState();
					if ( obj.GetSpawnInfo().GetPlaceType() == PlaceType.Ground && curState is ThreeDState)
						MoveObjAxisManager.Instance().ShowAssistAxis(movableObj);
				}
			}
		}
		
		/// <summary>
		/// Each selected object is marked unselected before a group is unpacked, because Selected
		/// reads its list from the group's children.
		/// </summary>
		public void Clear()
		{
			if (m_Selected != null)
			{
				MoveObjAxisManager.Instance().HideAssisAxis();
				Axis3D.Instance().HideAxis();
				List<Object3D> list = Selected;
				for(int i = 0, icount = list.Count; i < icount; i++)
				{
					list[i].SelectMe(false);
				}
				if (HasMultiSelected)
					ObjectGroupTemplate.Instance.Unpack();
				m_Selected = null;
			}
		}
		
		/// <summary>
		/// The type must match exactly, so subclasses of Furniture or EmLight are not
		/// multi-selectable.
		/// </summary>
		private bool IsMultiSelectable(Object3D obj3D)
		{
			Type type = obj3D.GetType();
			if (type == typeof(Furniture))
				return true;
			else if (type == typeof(EmLight))
				return true;
			return false;
		}

		private bool IsSelectable(Object3D obj3D)
		{
			if(obj3D == null || obj3D.SelectAttr == null)
				return false;
			// This is a bitwise test: the object passes if any bit of its mask is also set in
			// SelectMask. For example, with SelectMask reduced to one flag, only objects whose
			// mask has that flag pass.
			return (this.SelectMask & obj3D.SelectAttr.Mask) != 0;
		}

		/// <summary>
		/// 测试函数
		/// </summary>
		[Console()]
		public static void listcount()
		{
			// Console command that logs the count and name of each selected object.
			var list = SelectionManager.Instance().Selected;
			Debug.Log("slectedlist count=="+list.Count);
			foreach(var item in list)
			{
				Debug.Log("selected name=="+item.GetName());
			}
		}
	}
}
