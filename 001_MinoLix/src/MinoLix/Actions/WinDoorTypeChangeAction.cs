/*
 * Replaces a window or door with a new item of another DragType, and supports undo and redo by
 * swapping the two objects back and forth. Execute creates the new item through WinDoorOperation,
 * removes the old one and selects the new one in the 2D model. Undo and Redo delete one item,
 * Recover the other, register it again and select it, then refresh the edit panel if it is
 * visible.
 */
using MinoLix.Game.WinDoor;
using MinoLix.DesignUI;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;

namespace MinoLix.Actions
{
	public class WinDoorTypeChangeAction : ActionBase
	{
		DragType m_NewType = DragType.Max;
		WinDoorBase m_StartWinDoor;
		WinDoorBase m_EndWinDoor;

		#region Impl ActionBase

		public override void OnInstantiate(object obj, params object[] args)
		{
			m_StartWinDoor = obj as WinDoorBase;
			// args[0] must be a DragType; until it is set, m_NewType holds DragType.Max.
			m_NewType = (DragType)args[0];
		}

		public override bool Execute()
		{
			ChangeType(m_NewType);
			return true;
		}

		public override void Undo()
		{
			// Acts only once Execute has produced m_EndWinDoor; before that, Undo and Redo do
			// nothing.
			if(null != m_EndWinDoor && null != m_StartWinDoor)
			{
				Sington<WinDoorOperation>.Instance().DeleteDragItem(m_EndWinDoor);//开始用doorbase将wallhole删除
				m_StartWinDoor.Recover();//开始窗把wallhole找回来，此时宽高信息还是不变的
				Sington<WinDoorOperation>.Instance().AddDragItem(m_StartWinDoor);
				Sington<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedDragItem(m_StartWinDoor);
				UpdateWinDoorEditPanel();//文字的换算恢复
			}
		}

		public override void Redo()
		{
			if(null != m_EndWinDoor && null != m_StartWinDoor)
			{
				Sington<WinDoorOperation>.Instance().DeleteDragItem(m_StartWinDoor);
				m_EndWinDoor.Recover();
				Sington<WinDoorOperation>.Instance().AddDragItem(m_EndWinDoor);
				Sington<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedDragItem(m_EndWinDoor);
				UpdateWinDoorEditPanel();
			}
		}

		#endregion

		void ChangeType(DragType eNewType)
		{
			m_EndWinDoor = Sington<WinDoorOperation>.Instance().GetNewWinDoorByChangeType(m_StartWinDoor, eNewType);
			Sington<WinDoorOperation>.Instance().DeleteDragItem(m_StartWinDoor);									   //删除老窗需要刷新墙面的开启信息，m_startwinwindoor还有
			// The new item is rebuilt from its drag info only after the old one has been removed.
			m_EndWinDoor.UpdateWithDragInfo();
			Sington<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedDragItem(m_EndWinDoor);
		}

        //窗属性文字的变化
		void UpdateWinDoorEditPanel()
		{
			WinDoorEditView view = Sington<UIController>.Instance().GetView<WinDoorEditView>();
			// The panel text is refreshed only while the edit view is visible.
			if (view.IsVisible())
			{
				view.UpdateUIOnTypeChanged();
			}
		}
	}
}
