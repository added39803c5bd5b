/*
 * Right-click menu for 2D items on a plan: windows and doors, wall holes, rails, pillars and
 * flues. Delete clears Draw2DModel's hover and drag selection, removes the item through its
 * operation singleton and runs the matching delete action, then hides the 2D menu view. Copy hides
 * the window/door edit box and turns off capture on Draw2DView before starting a copy. Windows and
 * doors copy directly, holes and rails copy from their Drag2DInfo and owning floor, and pillars
 * and flues copy at the click position.
 */
using System;
using MinoLix.Edit3D;
using MinoLix.Game.Main;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.Game.WinDoor;
using MinoLix.Actions;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using Action = System.Action;

namespace MinoLix.Game.RightMenu
{
	/// <summary>
	/// 门窗二维右击菜单
	/// </summary>
	class Windoor2DRightMenu : RightMenuContent
	{
		public Windoor2DRightMenu()
		{
			AddItem(null, "删除", OnDelete);
			AddItem(null, "复制", OnCopy);
		}

		//删除功能
		private void OnDelete(RightMenuParamter data)
		{
			// Hover and drag state are reset for every call, even when userData matches none of
			// the branches below.
			Draw2DModel draw2DModel = UIController.Instance().GetView<Draw2DView>().GetModel().Cast<Draw2DModel>();
			draw2DModel.ClearHover();
			draw2DModel.ResetSelectedDragItem();
			draw2DModel.SetHoverDragItem(null);
			// Types are checked in order and the first match handles the item; an unmatched type
			// deletes nothing.
			if (data.userData is WinDoorBase)
			{
				WinDoorBase windoor = data.userData as WinDoorBase;
				// Each branch pairs the operation singleton's removal with the matching action
				// class's DoAction.
				Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(windoor);
				Draggable2DItemDeleteAction.DoAction(windoor);
			}
			else if (data.userData is WallHole)
			{
				WallHole wallHole = data.userData as WallHole;
				Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(wallHole);
				Draggable2DItemDeleteAction.DoAction(wallHole);
			}
			else if (data.userData is Rail)
			{
				Rail rail = data.userData as Rail;
				Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(rail);
				Draggable2DItemDeleteAction.DoAction(rail);
			}
			else if (data.userData is Pillar)
			{
				Pillar oPillar = data.userData as Pillar;
				Sington<PillarOperation>.Instance().DeletePillar(oPillar);
				PillarDeleteAction.DoAction(oPillar);
			}
			else if (data.userData is Flue)
			{
				Flue oFlue = data.userData as Flue;
				Sington<FlueOperation>.Instance().DeleteFlue(oFlue);
				FlueDeleteAction.DoAction(oFlue);
			}
            
			// Runs in every case; userData is passed as a LogicObject, or null if it is not one.
			Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero,data.userData as LogicObject);
		}

		//复制功能
		private void OnCopy(RightMenuParamter data)
		{
			Sington<UIHelper>.Instance().ShowWinDoorEditBox(false);
			UIController.Instance().GetView<Draw2DView>().EnableCapture(false);
			if (data.userData is WinDoorBase)
			{
				WinDoorBase windoor = data.userData as WinDoorBase;
				Sington<WinDoorOperation>.Instance().BeginCopyWindoor(windoor);
			}
			else if (data.userData is WallHole)
			{
				WallHole wallHole = data.userData as WallHole;
				Drag2DInfo dragInfo = wallHole == null?null:wallHole.GetDragInfo();
				// The drag info carries the hole's convex flag into BeginCopyDraggableItem.
				dragInfo.m_bConvex = wallHole.IsConvex();
				// The target floor is found through the hole's owning wall.
				Floor floor = wallHole.GetOwner<Wall>().GetOwner<Floor>();
				Sington<WinDoorOperation>.Instance().BeginCopyDraggableItem(dragInfo,floor);
			}
			else if (data.userData is Rail)
			{
				Rail rail = data.userData as Rail;
				Drag2DInfo dragInfo = rail == null ? null : rail.GetDragInfo();
				Floor floor = rail.GetOwner<Wall>().GetOwner<Floor>();
				// For rails, the drag info carries the upper wall height instead.
				dragInfo.m_upWallHeight = rail.GetUpWallHeight();
				Sington<WinDoorOperation>.Instance().BeginCopyDraggableItem(dragInfo, floor);
			}
			else if (data.userData is Pillar)
			{
				Pillar oPillar = data.userData as Pillar;
				// Pillars and flues start copying at the click position rather than from drag
				// info.
				Sington<PillarOperation>.Instance().BeginCopy(data.mousePos2D, oPillar);
			}
			else if (data.userData is Flue)
			{
				Flue oFlue = data.userData as Flue;
				Sington<FlueOperation>.Instance().BeginCopy(data.mousePos2D, oFlue);
			}
		}
	}
}
