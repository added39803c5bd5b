/*
 * Runs the 2D floor-plan drawing state. Enter returns early after ImportImageState. Otherwise,
 * unless coming from SaveState, it switches to the 2D camera and shows the drawing view and side
 * panel. Arriving from DimensionSwitchState rewrites the house info as a dirty 2D design owned by
 * the current user. Exit flags the camera for re-initialisation when the house is dirty and keeps
 * the drawing view up when going to SaveState or DimensionSwitchState. It also resets the selected
 * drag item, point and wall in Draw2DModel. Console commands add a floor by copying the current
 * one and switch floors by a 1-based index.
 */
using MinoLix.CursorMgr;
using MinoLix.Game.HouseManager;
using MinoLix.SidePanel;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using UnityEngine;

using MinoLix.CameraMgr;
using MinoLix.Tool;
using MinoLix.MainBar;
using MinoLix.HUD;
using StateManager;
using Wooplan2.Survey;
using Wooplan2.DataIO;
using MinoLix.DescribeMgr;

namespace MinoLix.Game.States
{
    public class Draw2DState : BaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            Sington<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();

            // Returning from ImportImageState skips everything below, including the house-info
            // rewrite, the description clear and the UserData callback.
            if (typeof(ImportImageState) == PreState.GetType())
            {
                return;
            }
            // After SaveState the camera and the drawing views are left as they were.
            if (typeof(SaveState) != PreState.GetType())
            {
                Sington<CameraManager>.Instance().SwitchCamera(CameraState.TwoDView);
                Sington<UIHelper>.Instance().ShowDraw2D(true);
                Sington<UIHelper>.Instance().Show2DSidePanelCtrlView(true);
                Sington<UIHelper>.Instance().ShowMainBarBackground(false);
                Sington<SidePanelMgr>.Instance().OnEnterDraw2DState();
            }

            if (PreState is DimensionSwitchState)
            {
                // The info is edited as a copy and written back through SetHouseInfo.
                HouseInfo info = Sington<House>.Instance().GetHouseInfoCopy();
                if (Sington<UserHelper>.Instance().IsMe(info.m_strHouseAuthor))
                {
                    // For the current user's own house, the file GUID is taken from the house
                    // GUID. For anyone else's, the file GUID is emptied and the author becomes the
                    // current user's id as text.
                    info.m_strFileGuid = info.m_strHouseGuid;
                }
                else
                {
                    info.m_strFileGuid = "";
                    info.m_strHouseAuthor = "" + Sington<UserHelper>.Instance().GetUid();
                }

                Sington<MinoLix.Game.HouseManager.House>.Instance().MarkDirty(true);
                // The house GUID is cleared and the type set to 2D after the dirty mark.
                info.m_strHouseGuid = "";
                info.m_eHouseType = HouseType.e_2DType;
                Sington<House>.Instance().SetHouseInfo(info, true);
            }
            Sington<DescribeManager>.Instance().OnClear();

            // ClearCanvas acts as a one-shot flag: the canvas is cleared and the flag reset, so
            // the next entry does not clear it again.
            if (Sington<MinoLix.Game.HouseManager.House>.Instance().ClearCanvas)
            {
                Sington<UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().DoClearCanvas();
                Sington<MinoLix.Game.HouseManager.House>.Instance().ClearCanvas = false;
            }
            // The UserData callback runs last, after the views and the house info are set up.
            StateCallBackFunc function = UserData as StateCallBackFunc;
            if (function != null)
            {
                function();
            }
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            // A dirty house sets InitCamera as it leaves.
            if (Sington<MinoLix.Game.HouseManager.House>.Instance().IsDirty())
            {
                Sington<MinoLix.Game.HouseManager.House>.Instance().InitCamera = true;
            }
            Sington<UIHelper>.Instance().ShowDrawLineModelBox(false);
            Sington<UIHelper>.Instance().ShowDrawRectModelBox(false);
            // Going to ImportImageState only hides the line and rect model boxes. The drawing
            // view, the selections and the cursor stay as they are.
            if (typeof(ImportImageState) == NextState.GetType())
            {
                return;
            }
            // For SaveState and DimensionSwitchState the drawing view and side panel stay visible.
            // DimensionSwitchState.Exit hides the drawing view when it moves on to a ThreeDState.
            if (typeof(SaveState) != NextState.GetType() && typeof(DimensionSwitchState) != NextState.GetType())
            {
                Sington<UIHelper>.Instance().ShowDraw2D(false);
                Sington<UIHelper>.Instance().Show2DSidePanelCtrlView(false);
            }

            Sington<DescribeManager>.Instance().OnClear();
            Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().RightMenuShow(false);
            // The selected drag item, point and wall are reset, so no 2D selection carries into
            // the next state.
            Draw2D.Draw2DModel model = Sington<UIController>.Instance().GetModel<Draw2D.Draw2DView, Draw2D.Draw2DModel>();
            model.ResetSelectedDragItem();
            model.ResetSelectedPoint();
            model.ResetSelectedWall();
            Sington<CursorManager>.Instance().ResetDefault();
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, null);
            Sington<UIHelper>.Instance().ShowUserCenterWebView(false);
        }

        //Debug 临时增加的功能,增加楼层
        [Console]
        static void AddFloor()
        {
            Sington<DescribeManager>.Instance().OnClear();
            // Copies the current floor through House.CopyFloor, or logs a message when there is no
            // current floor.
            Floor lastFloor = Sington<House>.Instance().GetCurrentFloor();
            if (lastFloor != null)
            {
                Sington<House>.Instance().CopyFloor(lastFloor);

                Sington<UIHelper>.Instance().LogMessage("成功创建楼层", MessageColor.Black);
            }
            else
            {
                Sington<UIHelper>.Instance().LogMessage("当前还没有楼层", MessageColor.Black);
            }
        }

        //Debug 临时增加的功能,换2D楼层
        [Console]
        static void ChangeFloor2D(int index)
        {
            // The index is 1-based: valid values run from 1 to the floor count. With 3 floors,
            // index 3 selects floors[2], while 4 and 0 are rejected with a message.
            int iMax = Sington<House>.Instance().GetFloorCount();
            if (index > iMax)
            {
                Sington<UIHelper>.Instance().LogMessage("当前楼层只有" + iMax + "层", MessageColor.Black);
                return;
            }
            if (index <= 0)
            {
                Sington<UIHelper>.Instance().LogMessage("请输入正确的楼层数2D", MessageColor.Black);
                return;
            }
            // The old floor's objects are hidden before the switch, and the new current floor's
            // objects are shown after it.
            Sington<House>.Instance().ShowOrHideCurrentFloorObject(false);
            System.Collections.Generic.List<Floor> floors = Sington<House>.Instance().GetFloors();
            Sington<House>.Instance().SwitchFloor(floors[index - 1]);

            Sington<House>.Instance().ShowOrHideCurrentFloorObject(true);
        }

        static void SaveInDraw2D()//临时函数
        {
            // An empty current floor is refused with a message.
            if (Sington<House>.Instance().GetCurrentFloor().IsEmpty())
            {
                Sington<UIHelper>.Instance().LogMessage("空户型不能操作.", MessageColor.Black);
                return;
            }
            // When the house is dirty and a cache path exists, the old cache file is deleted and
            // the state switches asynchronously to SaveState, with options that return to
            // Draw2DState as a 2D house. When the house is clean, nothing happens.
            if (Sington<House>.Instance().IsDirty())
            {
                string path = Sington<UserHelper>.Instance().GenerateCacheFilePath();

                if (!string.IsNullOrEmpty(path))
                {
                    // 清除缓存文件
                    if (System.IO.File.Exists(path))
                        global::EmFile.Delete(path);

                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState),
                        new SavingOptions(
                            typeof(Draw2DState),
                            HouseType.e_2DType,
                            path,
                            false,
                            null)
                            );
                }
            }
        }

    }
}
