using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using MinoLix.UIMgr;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 通用删除菜单: the 2D plan's delete menu for a wall corner (an OperationVertex), a room, or
    /// the multi-selection (a MultipleSelectedOperationObj). Like the Delete key, it removes the
    /// corner point, or the selected objects; a room right-clicked outside the selection (which
    /// cleared the selection) is selected first, so it alone is removed.
    /// </summary>
    class CommonDeleteMenu : RightMenuContent
    {
        public CommonDeleteMenu()
        {
            AddItem(null, "删除", OnDelete);
        }

        private void OnDelete(RightMenuParamter data)
        {
            Draw2DView draw2DView = UIController.Instance().GetView<Draw2DView>();
            Draw2DModel draw2DModel = draw2DView.GetModel().Cast<Draw2DModel>();
            if (data.userData is OperationVertex)
            {
                Floor floor = House.Instance().GetCurrentFloor();
                OpVertexManager.Instance().DeletePoint(floor.OpLayer, data.userData as OperationVertex, draw2DView.OnFinishFloorDraw);
            }
            else if (data.userData is Room || data.userData is MultipleSelectedOperationObj)
            {
                if (data.userData is Room)
                {
                    (data.userData as Room).IsSelected = true;
                }
                Sington<Draw2DMultipleSelectedOperation>.Instance().DeleteMultipleObj();
            }
            draw2DModel.ClearHover();
            draw2DModel.ClearSelected();
        }
    }
}
