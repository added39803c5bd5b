/*
 * Right-click menu for a 2D wall, with userData cast to Wall: break splits the segment at the
 * click point, the arc and straight items change the segment's shape, and delete removes it. Show
 * makes visible whichever of the arc and straight items fits the segment's current StructType.
 * Edits go through the current floor's OpLayer or OpVertexManager with
 * Draw2DView.OnFinishFloorDraw as the finishing callback. Delete and straighten are wrapped in
 * FloorBaseStructureChangeAction Begin/End. Break, arc and straight close the menu through
 * RightMenuImplement.HideMenu.
 */
using System.Collections.Generic;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.Actions;
using MinoLix.UIMgr;
using MinoLix.Edit3D;
using MinoLix.OM;
using MinoLix.Tool;
using UnityEngine;
using MinoLix.HUD;
using MinoLix.Game.WinDoor;

namespace MinoLix.Game.RightMenu
{
	class WallRightMenu : RightMenuContent
	{
		/// <summary>
		/// Kept so Show can toggle these two items' GameObjects.
		/// </summary>
		private RightMenuItem m_CurverItem;
		private RightMenuItem m_NormalItem;
		
		public WallRightMenu()
		{
			AddItem(null, "打断", OnBreak);
			m_CurverItem = AddItem(null, "弧度", OnCurver);
			m_NormalItem = AddItem(null, "直墙", OnNormal);
			AddItem(null, "删除", OnDelete);
		}

		public override void Show(RightMenuParamter value)
		{
			// Toggling happens after base.Show has handed this model to the view and shown it.
			base.Show(value);
			Wall wall = value.userData as Wall;
			if (wall != null)
			{
				var structType = wall.GetSegment().StructType;
				// A Normal wall shows only the arc item and a Curver wall only the straight item;
				// any other StructType leaves both unchanged.
				switch (structType)
				{
					case SegmentStructType.Normal:
						m_NormalItem.GetItemObj().SetActive(false);
						m_CurverItem.GetItemObj().SetActive(true);
						break;
					case SegmentStructType.Curver:
						m_NormalItem.GetItemObj().SetActive(true);
						m_CurverItem.GetItemObj().SetActive(false);
						break;
				}
			}
		}

		private void OnDelete(RightMenuParamter data)
		{
			Wall wall = data.userData as Wall;
			if (wall != null && wall.GetSegment() != null)
			{
				// The selected wall is cleared before its segment is deleted.
				UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedWall(null);
				Floor currentFloor = House.Instance().GetCurrentFloor();
				FloorBaseStructureChangeAction.Begin(currentFloor);
				Sington<OpVertexManager>.Instance().DeleteSegment(currentFloor.OpLayer,wall.GetSegment(), UIController.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
				FloorBaseStructureChangeAction.End(false);
			}
			// The wall edit box is hidden even when userData is not a usable wall.
			Sington<UIHelper>.Instance().ShowWallEditBox(false);
		}

		/// <summary>
		/// 打断墙体
		/// </summary>
		/// <param name="data"></param>
		private void OnBreak(RightMenuParamter data)
		{
			Wall wall = data.userData as Wall;
			if (wall != null)
			{
				// The click position stored in the parameters is where the segment is split, and
				// the wall's windows and doors are passed along with it.
				Vector2 clickPos = data.mousePos2D;
				Floor currentFloor = House.Instance().GetCurrentFloor();
				List<WinDoorBase> doors = currentFloor.GetWinDoors(wall);

				Sington<OpVertexManager>.Instance().BreakSegment(currentFloor.OpLayer, wall.GetSegment(), clickPos, doors, UIController.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
				UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedWall(null);
			}
			Sington<RightMenuImplement>.Instance().HideMenu();
		}

		private void OnCurver(RightMenuParamter data)
		{
			Wall wall = data.userData as Wall;
			if (wall != null)
			{
				var seg = wall.GetSegment();
				// ChangeWallToCurver returns false when the wall cannot become curved; then only a
				// yellow warning is logged and the edit view is not updated.
				if (!Sington<CircleCurverOperation>.Instance().ChangeWallToCurver(seg))
				{
					Sington<UIHelper>.Instance().LogMessage("警告！此墙不具备变为曲面墙的条件！",MessageColor.Yellow);
				}
				else
				{
					// After a successful change, the wall's windows and doors are reattached and
					// the edit view switches to the curved layout.
					Sington<CircleCurverOperation>.Instance().AttechWindoors(wall);
					UIController.Instance().GetView<WallEditView>().UpdataUIData(SegmentStructType.Curver);
				}
			}

			Sington<RightMenuImplement>.Instance().HideMenu();
		}

		private void OnNormal(RightMenuParamter data)
		{
			Wall wall = data.userData as Wall;
			if (wall != null)
			{
				var seg = wall.GetSegment();
                UIController.Instance().GetView<WallEditView>().UpdataUIData(SegmentStructType.Normal);

				//新建Actioin动作
                Floor currentFloor = House.Instance().GetCurrentFloor();
				FloorBaseStructureChangeAction.Begin(currentFloor);
				// Straightening changes the segment in place: set its type, mark it dirty, rebuild
				// its structure in OpLayer, then PostChanged, all inside one structure-change
				// action.
				seg.StructType = SegmentStructType.Normal;
				seg.MarkDirty();
				currentFloor.OpLayer.UpdateSegmentStruct(seg);        //底层操作，更新底层数据
				currentFloor.OpLayer.PostChanged(UIController.Instance().GetView<Draw2DView>().OnFinishFloorDraw);   //高层操作，更新操作后状态信息
				FloorBaseStructureChangeAction.End(false);
			}
			Sington<RightMenuImplement>.Instance().HideMenu();
		}

	}
}
