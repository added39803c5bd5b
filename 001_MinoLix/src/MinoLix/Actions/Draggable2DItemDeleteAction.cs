/*
 * Mirror of the create action: records a removed 2D item so that Undo recovers and re-adds it and
 * Redo deletes it again.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;
using MinoLix.Tool;

namespace MinoLix.Actions
{
    public class Draggable2DItemDeleteAction : ActionBase
    {
        private Draggable2DItem m_DragItem;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_DragItem = obj as Draggable2DItem;
        }

        public override bool Execute()
        {
            // The 2D menu is hidden before the null check, so it closes even when there is no item
            // and the action is discarded.
            UIHelper.Instance().ShowDraw2DMenuView(false, Vector2.zero, m_DragItem as LogicObject);
            if (null == m_DragItem)
            {
                return false;
            }
            return true;
        }

        public override void Undo()
        {
            LogicObject logicObj = m_DragItem as LogicObject;
            if (null != logicObj)
            {
                logicObj.Recover();
            }
            WinDoorOperation.Instance().AddDragItem(m_DragItem);
            // Selection is cleared after re-adding, so the restored item is not left selected.
            UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedDragItem(null);
        }

        public override void Redo()
        {
            WinDoorOperation.Instance().DeleteDragItemAndHideEditView(m_DragItem);
        }

        public static void DoAction(Draggable2DItem item)
        {
            // Committed at once; the view callback refreshes the undo and redo state.
            ActionManager.Get(ActionType.AMT_2D).Begin<Draggable2DItemDeleteAction>(item);
            ActionManager.Get(ActionType.AMT_2D).End(UIController.Instance().GetView<Draw2DView>().UpdateUndoRedo);
        }
    }
}
