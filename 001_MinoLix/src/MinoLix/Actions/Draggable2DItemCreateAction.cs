/*
 * Records an already created 2D draggable item for undo. Undo deletes the item and hides its edit
 * view; Redo recovers it, re-adds it and clears the selection.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;

namespace MinoLix.Actions
{
	internal class Draggable2DItemCreateAction : ActionBase
     {
         private Draggable2DItem m_DragItem;

         public override void OnInstantiate(object obj, params object[] args)
         {
             m_DragItem = obj as Draggable2DItem;
         }

         public override bool Execute()
         {
             // Execute creates nothing; a non-null item is all ActionManager needs to commit.
             if(null == m_DragItem)
             {
                 return false;
             }
             return true;
         }

         public override void Undo()
         {
             WinDoorOperation.Instance().DeleteDragItemAndHideEditView(m_DragItem);
         }

         public override void Redo()
         {
             LogicObject logicObj = m_DragItem as LogicObject;
             if(null != logicObj)
             {
                 logicObj.Recover();
             }
             WinDoorOperation.Instance().AddDragItem(m_DragItem);
             UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedDragItem(null);
         }

         public static void DoAction(Draggable2DItem item)
         {
             // Begin and End run back to back, so the action is committed at once and the 2D
             // view's undo and redo state is refreshed through the callback.
             ActionManager.Get(ActionType.AMT_2D).Begin<Draggable2DItemCreateAction>(item);
             ActionManager.Get(ActionType.AMT_2D).End(UIController.Instance().GetView<Draw2DView>().UpdateUndoRedo);
         }
     }
}
