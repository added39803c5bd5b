/*
 * Builds the right-click menu for a single 3D furniture object, with userData cast to Furniture in
 * every handler; any other value makes a handler do nothing, except the info handler, which logs a
 * message. Move and scale hide MoveObjAxisManager's assist axes before showing the Axis3D gizmo.
 * Copy, the two mirror copies, delete and material reset each run one action through the 3D
 * ActionManager's Begin/End pair. Each passes Edit3DView.UpdateUndoRedo so the undo/redo state is
 * refreshed. The copy entry is a parent item whose three children form a submenu.
 */
using System;
using System.Collections.Generic;
using MinoLix.DatabaseTableObj;
using MinoLix.Edit3D;
using MinoLix.Actions;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WebPage;

namespace MinoLix.Game.RightMenu
{
    class Object3DRightMenu : RightMenuContent
    {
        public Object3DRightMenu()
        {
            AddItem(null, "移动", OnMove);
            AddItem(null, "缩放", OnScale);
            // The copy entry has a null callback, so clicking it runs nothing; it only holds the
            // plain copy and the two mirror copies added next with copyItem as parent.
            var copyItem = AddItem(null, "复制", null);
            AddItem(null, "普通复制", OnCopy, copyItem);
            AddItem(null, "X轴镜像", OnScaleX, copyItem);
            AddItem(null, "Z轴镜像", OnScaleZ, copyItem);
            AddItem(null, "删除", OnDelete);
            AddItem(null, "清空材质", OnResetMaterial);
            AddItem(null, "资源信息", OnShowInfo);
        }

        private void OnMove(RightMenuParamter data)
        {
            Furniture obj = data.userData as Furniture;
            if (obj != null)
            {
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
                Sington<Axis3D>.Instance().ShowAxis(obj, Axis3D.EAxisType.AT_Move);
            }
        }

        private void OnScale(RightMenuParamter data)
        {
            Furniture obj = data.userData as Furniture;
            if (obj != null)
            {
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
                Sington<Axis3D>.Instance().ShowAxis(obj, Axis3D.EAxisType.AT_Scale);
            }
        }

        private void OnCopy(RightMenuParamter data)
        {
            Furniture obj = data.userData as Furniture;
            if (obj != null)
            {
                // Plain copy hides the assist axes like move and scale do, while the mirror copies
                // below skip that step.
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                mgr.Begin<Obj3DCopyAction>(obj);
                mgr.End((UIController.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            Furniture obj = data.userData as Furniture;
            if (obj != null)
            {
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                // Obj3DDeleteAction takes a list, so the single object is wrapped in a one-element
                // list, the same action the multi-select menu feeds with several objects.
                mgr.Begin<Obj3DDeleteAction>((new List<Object3D>() { obj }));
                ActionManager.Get(ActionType.AMT_3D).End((UIController.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            }
        }

        private void OnShowInfo(RightMenuParamter data)
        {
            // The cast is to Furniture, so other Object3D kinds end here with the empty-selection
            // message even though the variable is typed Object3D.
            Object3D obj = data.userData as Furniture;
            if (obj == null)
            {
                Sington<UIHelper>.Instance().LogMessage("选中物体为空！",MessageColor.Black);
                return;
            }

            // The spawn info's user data must be a Resource with a non-empty Guid; otherwise a
            // message is logged and no panel opens.
            var userdata = obj.GetSpawnInfo().GetUserData();

            DatabaseTableObj.Resource res = userdata as DatabaseTableObj.Resource;
            if (res == null || string.IsNullOrEmpty(res.Guid))
            {
                Sington<UIHelper>.Instance().LogMessage("选中物体无法查询到资源属性！", MessageColor.Black);
                return;
            }

            // GoodsWebView opens the resource info panel keyed by that Guid.
            UIController.Instance().GetView<GoodsWebView>().ShowResourceInfoPanel(res.Guid);
        }

        private void OnResetMaterial(RightMenuParamter data)
        {
            Furniture obj = data.userData as Furniture;
            if (obj != null)
            {
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                mgr.Begin<Obj3DMatResetAction>(obj);
                mgr.End((UIController.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            }
        }

        /// <summary>
        /// OnScaleX creates a copy mirrored on X through Obj3DCopyAction rather than scaling the
        /// original object.
        /// </summary>
        private void OnScaleX(RightMenuParamter data)
        {
            Furniture obj = data.userData as Furniture;
            if (obj != null)
            {
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                mgr.Begin<Obj3DCopyAction>(obj, Obj3DCopyAction.MirrorType.Mirror_X);
                mgr.End((UIController.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            }
        }
        
        /// <summary>
        /// Same as OnScaleX, but the copy is mirrored along Z.
        /// </summary>
        private void OnScaleZ(RightMenuParamter data)
        {
            Furniture obj = data.userData as Furniture;
            if (obj != null)
            {
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                mgr.Begin<Obj3DCopyAction>(obj, Obj3DCopyAction.MirrorType.Mirror_Z);
                mgr.End((UIController.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
            }
        }

    }
}
