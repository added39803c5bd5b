/*
 * Context menu for a door or window in the 3D view with three entries: reset its material, open
 * the catalog to find replacements of the same kind, and show its resource information. Each
 * handler reads the clicked object from the parameter's userData as WinDoorBase. Material reset
 * goes through the 3D ActionManager so it joins the undo history, while the other two hand an id
 * to the GoodsWebView.
 */
using MinoLix.Game.WinDoor;
using MinoLix.Actions;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using System;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 门窗右键菜单
    /// </summary>
    class WinDoor3DRightMenu : RightMenuContent
    {
        public WinDoor3DRightMenu()
        {
            AddItem(null, "清空材质", OnResetMaterial);
            AddItem(null, "替换(查找同类物品)", OnSelectWindoor);
            AddItem(null, "资源信息", OnShowInfo);
        }

        private void OnResetMaterial(RightMenuParamter data)
        {
            WinDoorBase curAsset = data.userData as WinDoorBase;
            if (curAsset != null)
            {
                // Begin and End wrap the reset as one action; End is given the 3D edit view's
                // UpdateUndoRedo as its callback.
                ActionManager manager = ActionManager.Get(ActionType.AMT_3D);
                manager.Begin<Obj3DMatResetAction>(curAsset);
                manager.End((UIController.Instance().StateMainView as Edit3D.Edit3DView).UpdateUndoRedo);
            }
        }

        private void OnShowInfo(RightMenuParamter data)
        {
            WinDoorBase curAsset = data.userData as WinDoorBase;
            // Stops with a logged message when nothing was clicked or when the resource has no
            // Guid.
            if (curAsset == null)
            {
                UIHelper.Instance().LogMessage("选中物体为空！", MessageColor.Black);
                return;
            }
            DatabaseTableObj.Resource resData = curAsset.Resource;
            if (resData == null || string.IsNullOrEmpty(resData.Guid))
            {
                string message = string.Format("选中物体无法查询到资源属性！");
                UIHelper.Instance().LogMessage(message, MessageColor.Black);
                return;
            }

            UIController.Instance().GetView<GoodsWebView>().ShowResourceInfoPanel(resData.Guid);
        }

        private void OnSelectWindoor(RightMenuParamter data)
        {
            WinDoorBase curAsset = data.userData as WinDoorBase;
            if (curAsset == null) return;
            int mapID = GetMapId(curAsset.GetDragInfo().m_eType);
            // Zero means the type has no catalog code, so the web view is left unchanged.
            if(mapID != 0)
            {
                UIController.Instance().GetView<GoodsWebView>().SetMapId(mapID.ToString());
            }
        }

        private int GetMapId(DragType type)
        {
            // Each of the six listed door and window types has its own fixed code; for example,
            // DoubleDoor yields 110500 and SetMapId receives "110500". Every other type gives 0.
            int mapID = 0;
            switch (type)
            {
                case DragType.SingleDoor:
                    mapID = 110400;
                    break;
                case DragType.DoubleDoor:
                    mapID = 110500;
                    break;
                case DragType.MoveableDoor:
                    mapID = 110600;
                    break;
                case DragType.NormalWindow:
                    mapID = 110700;
                    break;
                case DragType.FrenchWindow:
                    mapID = 110800;
                    break;
                case DragType.BayWindow:
                    mapID = 110900;
                    break;
                default:
                    mapID = 0;
                    break;
            }

            return mapID;
        }
    }
}
