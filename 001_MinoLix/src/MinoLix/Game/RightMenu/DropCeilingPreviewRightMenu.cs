/*
 * Right-click menu for a Furniture item in the drop-ceiling preview. Move and scale attach the
 * shared Axis3D gizmo, copy runs an undoable Obj3DCopyAction on the 3D action manager, and delete
 * hands the item to DropCeilingPreview3DView. Every handler does nothing when userData is not
 * Furniture.
 */
using MinoLix.Edit3D;
using MinoLix.Actions;
using MinoLix.Tool;
using MinoLix.UIMgr;
using Furniture = MinoLix.Game.Furniture;
namespace MinoLix.Game.RightMenu
{
    class DropCeilingPreviewRightMenu : RightMenuContent
    {
        public DropCeilingPreviewRightMenu()
        {
            AddItem(null, "移动", OnMove);
            AddItem(null, "缩放", OnScale);
            AddItem(null, "复制", OnCopy);
            AddItem(null, "删除", OnDelete);
        }

        private void OnMove(RightMenuParamter data)
        {
            MinoLix.Game.Furniture objectData = data.userData as MinoLix.Game.Furniture;
            if (objectData != null)
            {
                // Move, scale and copy each hide the MoveObjAxisManager assist axes before acting.
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
                Sington<Axis3D>.Instance().ShowAxis(objectData, Axis3D.EAxisType.AT_Move);
            }
        }

        private void OnScale(RightMenuParamter data)
        {
            MinoLix.Game.Furniture objectData = data.userData as MinoLix.Game.Furniture;
            if (objectData != null)
            {
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
                Sington<Axis3D>.Instance().ShowAxis(objectData, Axis3D.EAxisType.AT_Scale);
            }
        }

        private void OnCopy(RightMenuParamter data)
        {
            Furniture objectData = data.userData as Furniture;
            if (objectData != null)
            {
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
                ActionManager am = ActionManager.Get(MinoLix.Actions.ActionType.AMT_3D);
                am.Begin<MinoLix.Actions.Obj3DCopyAction>(objectData);
                // End refreshes undo/redo through StateMainView, which this cast expects to be a
                // DropCeilingPreview3DView.
                am.End((Sington<UIController>.Instance().StateMainView as DropCeilingPreview3DView).UpdateUndoRedo);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            MinoLix.Game.Furniture objectData = data.userData as MinoLix.Game.Furniture;

            if (objectData != null)
            {
                // Unlike copy, delete goes through the view's ObjDelete rather than through an
                // ActionManager here.
                Sington<UIController>.Instance().GetView<DropCeilingPreview3DView>().ObjDelete(objectData);
            }
        }
    }
}
