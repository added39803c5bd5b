/*
 * Supplies the right-click menu for a multi-selection of 3D objects, whose userData is read as a
 * List<Object3D>. Move and rotate wrap the list in an ObjectGroup through
 * ObjectGroupTemplate.QuickInstance and attach the shared Axis3D gizmo to it. Delete runs one
 * Obj3DDeleteAction through the 3D ActionManager. The two grouping items hand the list to
 * GroupActionMgr and report failure with a UIHelper message. Items are added in the constructor,
 * which fixes their display order.
 */
using System.Collections.Generic;
using MinoLix.Actions;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// [3D]家具组合右击菜单
    /// </summary>
    class MultiSelectRightMenu : RightMenuContent
    {
        public MultiSelectRightMenu()
        {
            AddItem(null, "移动", OnMove);
            AddItem(null, "旋转", OnRotate);
            AddItem(null, "删除", OnDelete);
            AddItem(null, "打组", OnGroup);
            AddItem(null, "打组并上传", OnGroupAndUpload);
        }

        private void OnMove(RightMenuParamter data)
        {
            List<Object3D> arrObjs = data.userData as List<Object3D>;
            if (arrObjs != null)
            {
                // QuickInstance builds a group around the selected objects so one gizmo moves them
                // together; a null result makes the item do nothing.
                ObjectGroup objG = ObjectGroupTemplate.QuickInstance(arrObjs);
                if (objG != null)
                {
                    Sington<Axis3D>.Instance().ShowAxis(objG, Axis3D.EAxisType.AT_Move);
                }
            }
        }

        private void OnRotate(RightMenuParamter data)
        {
            List<Object3D> arrObjs = data.userData as List<Object3D>;
            if (arrObjs != null)
            {
                ObjectGroup obj = ObjectGroupTemplate.QuickInstance(arrObjs);
                if (obj != null)
                {
                    Sington<Axis3D>.Instance().ShowAxis(obj, Axis3D.EAxisType.AT_Rotate);
                }
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            List<Object3D> arrObjs = data.userData as List<Object3D>;
            if (arrObjs != null)
            {
                // Begin and End form one action, and End receives the main view's UpdateUndoRedo,
                // cast to Edit3DView, as its callback.
                ActionManager.Get(ActionType.AMT_3D).Begin<Obj3DDeleteAction>(arrObjs);
                ActionManager.Get(ActionType.AMT_3D).End((UIController.Instance().StateMainView as Edit3D.Edit3DView).UpdateUndoRedo);
            }
        }

        private void OnGroup(RightMenuParamter data)
        {
            List<Object3D> arrObjects = data.userData as List<Object3D>;
            // A false return from Group only logs a black message; nothing is retried here.
            if (!Sington<Game.Main.GroupActionMgr>.Instance().Group(arrObjects))
            {
                Sington<UIHelper>.Instance().LogMessage("打组失败，请重试", MessageColor.Black);
            }
        }

        private void OnGroupAndUpload(RightMenuParamter data)
        {
            // Grouping runs only while the selection manager still reports several selected
            // objects; the upload check below runs either way.
            if (Sington<SelectionManager>.Instance().HasMultiSelected)
            {
                List<Object3D> arrObjects = data.userData as List<Object3D>;
                if (!Sington<Game.Main.GroupActionMgr>.Instance().Group(arrObjects))
                {
                    Sington<UIHelper>.Instance().LogMessage("打组失败，请重试", MessageColor.Black);
                }
            }

            //打开上传webview
            if (Sington<SelectionManager>.Instance().Selected0 is ObjectGroup)
            {
                Sington<UIHelper>.Instance().ShowObjectGroupUploadWebView(true);
            }
        }
    }
}
