/*
 * Right-click menu for an Object3D in the 3D edit view, with move, reload and delete. Move hides
 * the assist axes and attaches the Axis3D move gizmo. Reload restarts async model initialisation
 * from the spawn info's Resource. Delete wraps the object in an undoable Obj3DDeleteAction. Each
 * handler ignores userData that is not an Object3D.
 */
using MinoLix.Edit3D;
using MinoLix.Actions;
using Object3D = MinoLix.Game.Object3D;
namespace MinoLix.Game.RightMenu
{
    public class FurnitureBlueBox3DRightMenu : RightMenuContent
    {
        public FurnitureBlueBox3DRightMenu()
        {
            this.AddItem(null, "移动", this.OnMove, null);
            this.AddItem(null, "重新加载", this.OnResetLoad, null);
            this.AddItem(null, "删除", this.OnDelete, null);
        }

        private void OnMove(RightMenuParamter data)
        {
            Object3D objectData = data.userData as Object3D;
            if (objectData != null)
            {
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
                Sington<Axis3D>.Instance().ShowAxis(objectData, Axis3D.EAxisType.AT_Move);
            }
        }

        private void OnResetLoad(RightMenuParamter data)
        {
            Object3D objectData = data.userData as Object3D;
            if (objectData != null)
            {
                var spawnInfo = objectData.GetSpawnInfo();
                // The Resource comes from the spawn info's user data; if that is not a Resource,
                // the as-cast hands null to StartToInitModelAsync.
                Sington<SpawnManager>.Instance().StartToInitModelAsync(objectData, spawnInfo.GetUserData() as MinoLix.DatabaseTableObj.Resource);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            Object3D objectData = data.userData as Object3D;
            if (objectData != null)
            {
                ActionManager am = ActionManager.Get(MinoLix.Actions.ActionType.AMT_3D);
                var data1 = new System.Collections.Generic.List<Object3D>();
                data1.Add(objectData);
                am.Begin<Obj3DDeleteAction>(data1);
                // End is reached through a second ActionManager.Get of the same AMT_3D type. It
                // refreshes undo/redo through StateMainView, which this cast expects to be an
                // Edit3DView.
                ActionManager.Get(MinoLix.Actions.ActionType.AMT_3D).End((Sington<UIMgr.UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            }
        }
    }
}
