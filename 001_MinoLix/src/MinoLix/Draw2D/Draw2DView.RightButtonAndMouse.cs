/*
 * Handles right-button, middle-button, mouse-move, per-frame hover, scroll-zoom and key input for
 * the 2D drawing view, and opens the edit panels and context menus these lead to. Most handlers
 * check the singleton tool operations (flue, vertex, inner line, window/door, pillar) in a fixed
 * order and pass the event to the first active one; only when none is active do they fall back to
 * hover tests on Draw2DModel. Tick classifies what lies under an idle cursor into m_eDragMode,
 * which the release handlers later read. The shared flags m_bLeftPressed, m_bRightPressed and
 * m_bMiddlePressed track button state, and m_bMouseMoved separates a click from a drag. Many paths
 * end by re-enabling capture on both this view and the main bar.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.XR;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.CursorMgr;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.Game.Outline;
using MinoLix.Game.Flatten;
using MinoLix.Game.RightMenu;
using MinoLix.Game.HouseManager;
using MinoLix.Game.FastMatWeb;
using MinoLix.Game.Draw2DReal3D;
using MinoLix.Sketch2D;
using MinoLix.MainBar;
using MinoLix.MainBar.OM;
using MinoLix.OM;
using MinoLix.Structs;
using MinoLix.Coordinator;
using MinoLix.CaptureImage;
using MinoLix.SceneModeSwitch;
using MinoLix.Setting;
using MinoLix.Game.Presenter;
using RenderHeads.Media.AVProMovieCapture;
using MinoLix.Game.InnerLine;
using MinoLix.DescribeMgr;
using static MinoLix.OM.OpVertexManager;
using MinoLix.CooperationSystem;
using static MinoLix.Game.FlueOperation;
using MinoLix.VersionUpdateTips;
using MinoLix.ECManager;
using MinoLix.DataMgr;
using MinoLix.Game.FurnitureData;
using ZhCommon;
using ZhEditTool;
using ZhEditTool.RecordData;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        /// <summary>
        /// Picks the edit panel from the runtime type of the selected drag item, testing
        /// WinDoorBase, WallHole and Rail in that order; a null or other item matches no `is` test,
        /// so nothing opens.
        /// </summary>
        private void ShowWindoorRightPanel(Vector2 pos)
        { 
            var dragItem = this.Draw2DModel.GetSelectedDragItem();
            if (dragItem is WinDoorBase)
            {
                ShowWinDoorEditPanel(pos);
                return;
            }
            if (dragItem is WallHole)
            {
                ShowWallHoleEditPanel(pos);
                return;
            }
            if (dragItem is Rail)
            {
                ShowRailEditPanel(pos);
                return;
            }
        }

        /// <summary>
        /// Callers reach this only after the WinDoorBase type check. The floating menu is anchored
        /// at the item's own stored meter position converted to screen, not at the click position.
        /// </summary>
        private void ShowWinDoorEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.WinDoor);
            Sington<UIHelper>.Instance().ShowWinDoorEditBox(true);
            WinDoorBase win = this.Draw2DModel.GetSelectedDragItem() as WinDoorBase;
            Vector2 vMenuPos = MeterToScreen(win.GetDragInfo().GetvPos());
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(true, vMenuPos, win);
        }

        private void ShowWallHoleEditPanel(Vector2 vPos)
        {
            // The selected hole is stored in DragWallHole first because the following lines read
            // the position and menu target from that field.
            this.Draw2DModel.DragWallHole = this.Draw2DModel.GetSelectedDragItem() as WallHole;
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.WallHole);
            Sington<UIHelper>.Instance().ShowWallHoleBox(true);
            Vector2 vMenuPos = MeterToScreen(this.Draw2DModel.DragWallHole.GetDragInfo().GetvPos());
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(true, vMenuPos, this.Draw2DModel.DragWallHole);
        }

        private void ShowRailEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.Rail);
            Sington<UIHelper>.Instance().ShowRailEditBox(true);
            // Same pattern as the window/door panel: the flag switches to Rail and the menu sits
            // at the rail's own position.
            Rail rail = this.Draw2DModel.GetSelectedDragItem() as Rail;
            Vector2 vMenuPos = MeterToScreen(rail.GetDragInfo().GetvPos());
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(true, vMenuPos, rail);
        }

        /// <summary>
        /// Unlike the drag-item panels, the pillar comes from PillarOperation's current pillar
        /// rather than from the model selection. The edit view's InitData runs before the menu is
        /// shown.
        /// </summary>
        private void ShowPillarEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.Pillar);
            Sington<UIHelper>.Instance().ShowPillarEditBox(true);
            UIController.Instance().GetView<PillarEditView>().InitData();
            Pillar pillar = Sington<PillarOperation>.Instance().GetCurrentPillar();
            Vector2 vMenuPos = MeterToScreen(pillar.Get2DPos());
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(true, vMenuPos, pillar);
        }

        /// <summary>
        /// The panel opens and the operation ends only while a pillar is being dragged.
        /// m_bMouseMoved is passed so the operation can tell a drag from a plain click. Capture is
        /// re-enabled in every case.
        /// </summary>
        private void OnLClickUpPillarOperation(Vector2 vPos)
        {
            if (Sington<PillarOperation>.Instance().IsDragginItem())
            {
                ShowPillarEditPanel(vPos);
                Sington<PillarOperation>.Instance().EndOperation(true ,m_bMouseMoved);
            }
            EnableCapture(true);
            UIController.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// The flue shown is whatever FlueOperation reports as current, so the caller must select
        /// it beforehand.
        /// </summary>
        private void ShowFlueEditPanel(Vector2 vPos)
        {
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.Flue);
            Sington<UIHelper>.Instance().ShowFlueEditBox(true);
            Flue flue = Sington<FlueOperation>.Instance().GetCurrentFlue();
            Vector2 vMenuPos = MeterToScreen(flue.Get2DPos());
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(true, vMenuPos, flue);
        }

        private void OnLClickUpFlueOperation(Vector2 vPos)
        {
            //刚创建完 另一个预制好的 完成拖拽操作
            if (Sington<FlueOperation>.Instance().OnCreateFlue())
            {
                // EndCreateOperation returns the placed flue. It is selected before
                // ShowFlueEditPanel runs because that panel takes its flue from GetCurrentFlue.
                Flue flue= Sington<FlueOperation>.Instance().EndCreateOperation();
                Sington<FlueOperation>.Instance().SelectFlue(flue);
                ShowFlueEditPanel(vPos);
            }
            //拖拽状态松开鼠标 保持编辑框弹出
            else if (m_eDragMode == DragMode.Flue)
            {
                // m_eDragMode is Flue when Tick last saw the idle cursor over a flue. This ends
                // the current step but keeps the edit panel open.
                Sington<FlueOperation>.Instance().EndOpeStep();
                ShowFlueEditPanel(vPos);
            }
            else      //菜单取消
            {
                // The panel flag is reset only when the flue panel is the one showing, so a
                // different open panel is left alone.
                Sington<FlueOperation>.Instance().EndOperation();
                if (m_canvasViewFlag == View2DFlag.Flue)
                {
                    RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
                }
            }              
            EnableCapture(true);
            UIController.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        /// <summary>
        /// A click on empty canvas drops the clicked room and closes any right-side panel.
        /// </summary>
        private void OnLClickUpCanvasOperation()
        {
            if (this.Draw2DModel.GetClickRoom() != null)
            {
                this.Draw2DModel.SetClickRoom(null);
            }
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
        }

        private void OnLClickUpRoomOperation(Room room)
        {
            // With Control held, the click toggles the room in the multi-selection instead of
            // opening its settings. Selecting switches the operation type to Multiple, which
            // ShowRightMenu checks first. Deselecting only asks the multi-select operation to
            // recompute its state.
            if (m_IsPressControl)
            {
                if (room.IsSelected)
                {
                    room.IsSelected = false;
                    Sington<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                }
                else
                {
                    room.IsSelected = true;
                    Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                }
            }
            else
            {
                // A plain click makes this room both the clicked and the selected room, loads it
                // into the settings view, and shows the settings and material panels.
                this.Draw2DModel.SetClickRoom(room);
                this.Draw2DModel.SetSelectedRoom(room);
                UIController.Instance().GetView<HouseSettingView>().InitData(room);
                Sington<UIHelper>.Instance().ShowHouseSettingPanel(true);

                Sington<UIHelper>.Instance().ShowFastMatWebView(true);
                RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.Room);
                room.IsSelected = true;
            }
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            // A right press is ignored while the left or middle button is held. Otherwise it
            // records the press point and pixel origin and clears m_bMouseMoved, so OnRButtonUp
            // can tell a click from a drag.
            if (m_bLeftPressed || m_bMiddlePressed)
                return true;
            m_bMouseMoved = false;
            m_bRightPressed = true;
            m_vClick = pos;
            m_vCanvasCenter = this.Draw2DModel.GetPixelOrigin();
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            //关闭多选状态
            m_bIsMultipleSelected = false;
            // The multi-select flag is cleared before this early return, so it resets even on an
            // ignored release.
            if ((m_bLeftPressed || m_bMiddlePressed))
            {
                return true;
            }
            // In wall mode, a right release over a different wall than the selected one selects
            // the hovered wall and resets the wall edit view before any menu logic runs.
            if (m_eDragMode == DragMode.Wall && this.Draw2DModel.GetSelectedWall() != this.Draw2DModel.GetHoverWall())
            {
                this.Draw2DModel.SetSelectedWall(this.Draw2DModel.GetHoverWall());
                Sington<UIController>.Instance().GetView<WallEditView>().ResetData();
            }
            
            m_bRightPressed = false;
            m_vClick = Vector3.zero;
            Vector2 vMeterPos = ScreenToMeter(pos);
            // The cursor is forced back to Normal here; branches below that need another cursor,
            // such as measuring, set it again.
            Sington<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);  //因为吸附，恢复位置
            // Only the first active tool handles the release. The window/door branch is skipped
            // while an item is being dragged, so control falls through to the pillar test and then
            // to the menu branch.
            if (Sington<FlueOperation>.Instance().IsOperating())
            {
                OnRClickUpFlueOperation();
                
            }
            else if (Sington<OpVertexManager>.Instance().IsOperating())
            {
                OnRClickUpOpVertexOperation();
            }
            else if (Sington<InnerLineOperation>.Instance().IsOperating())
            {
                OnRClickUpInnerLineOperation();
            }
            else if (Sington<WinDoorOperation>.Instance().IsOperating() && !Sington<WinDoorOperation>.Instance().IsDragginItem())
            {
                OnRClickUpWinDoorOperation();
            }
            else if (Sington<PillarOperation>.Instance().IsOperating())
            {
                OnRClickUpPillarOperation();
            }
            else
            {
                // The context menu opens only for a click. m_bMouseMoved is set by OnMouseMove and
                // cleared on press and on release.
                if (!m_bMouseMoved)
                {
                    ShowRightMenu(vMeterPos);
                }             
            }

            Sington<DescribeManager>.Instance().OnHideRoomEdits(false);

            // Cleared here so the next press starts from a clean state even when no press event is
            // seen.
            m_bMouseMoved = false;
            return true;
        }

        private void OnRClickUpOpVertexOperation()
        {
            // Right-clicking during a new line or polygon, or while measuring, restarts the step
            // but stays in the tool. Measuring also restores its cursor because OnRButtonUp has
            // just set it to Normal.
            if (Sington<OpVertexManager>.Instance().IsDraggingNewLine() || Sington<OpVertexManager>.Instance().IsDraggingNewPoly())
            {
                Sington<OpVertexManager>.Instance().Restart();
            }
            else if (Sington<OpVertexManager>.Instance().IsMeasure())
            {
                Sington<OpVertexManager>.Instance().Restart();
                Sington<CursorManager>.Instance().SetCursorType(CursorType.Measure, CursorTexturePos.BottomLeft);
            }
            else
            {
                // With nothing in progress, the right-click leaves the vertex tool: measuring
                // stops, the rectangle box hides and capture returns.
                m_bMeasure = false;
                Sington<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
                Sington<OpVertexManager>.Instance().EndOperation();
                Sington<UIHelper>.Instance().ShowDrawRectModelBox(false);
                m_bDrawDragPoint = false;
                EnableCapture(true);
                UIController.Instance().GetView<MainBarView>().EnableCapture(true);
            }
        }

        private void OnRClickUpInnerLineOperation()
        {
            // Each inner-line drag mode gets its own response. Only DragLineMode.None leaves the
            // tool and restores capture, so right-clicks in the other modes keep the tool active.
            var mode = Sington<InnerLineOperation>.Instance().DragMode;
            switch (mode)
            {
                case InnerLineOperation.DragLineMode.DragLine:
                    Sington<InnerLineOperation>.Instance().EndDraging();
                    break;
                case InnerLineOperation.DragLineMode.Extension:
                    Sington<InnerLineOperation>.Instance().FinishedDragLine();
                    break;
                case InnerLineOperation.DragLineMode.None:
                    Sington<InnerLineOperation>.Instance().EndOperation();
                    EnableCapture(true);
                    UIController.Instance().GetView<MainBarView>().EnableCapture(true);
                    break;
                default:
                    break;
            }
        }

        private void OnRClickUpWinDoorOperation()
        {
            // Ends the window/door operation with true, then returns input capture to the view and
            // the main bar.
            Sington<WinDoorOperation>.Instance().EndOperation(true);
            EnableCapture(true);
            UIController.Instance().GetView<MainBarView>().EnableCapture(true);
        }

        private void OnRClickUpPillarOperation()
        {
            EnableCapture(true);
            UIController.Instance().GetView<MainBarView>().EnableCapture(true);
            // The pillar operation ends with (false, false), whereas the left release passes
            // (true, m_bMouseMoved) and Escape passes (false, true).
            Sington<PillarOperation>.Instance().EndOperation(false, false);
        }

        private void OnRClickUpFlueOperation()
        {
            EnableCapture(true);
            UIController.Instance().GetView<MainBarView>().EnableCapture(true);
            Sington<FlueOperation>.Instance().EndOperation();
            // Cancelling a flue also resets the panel flag unconditionally, unlike the left-click
            // cancel, which resets it only when the flue panel is shown.
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
        }

        private void ShowRightMenu(Vector2 vMeterPos)
        {
            //多选操作
            if (Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType == Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple)
            {
                ShowMultipleSelectMenu(vMeterPos);
                return;
            }

            // Over a window/door, wall hole, rail, pillar or flue this returns without opening a
            // menu. Only corners, walls and rooms get one here. Corner is tested before wall, and
            // wall before room, so the most specific hit wins.
            if (IsHoverOnDragItemWindoor(vMeterPos))
            {
                return;
            }
            else if (IsHoverOnDragItemWallHole(vMeterPos))
            {
                return;
            }
            else if (IsHoverOnDragItemRail(vMeterPos))
            {
                return;
            }
            else if (IsHoverOnPillar(vMeterPos))
            {
                return;
            }
            else if (IsHoverOnFlue(vMeterPos))
            {
                return;
            }
            else if (IsHoverOnCorner(vMeterPos))
            {
                ShowCornerRightMenu(vMeterPos);
            }
            else if (IsHoverOnWall(vMeterPos))
            {
                ShowWallRightMenu(vMeterPos);
            }
            else if (IsHoverOnRoom(vMeterPos))
            {
                ShowRoomRightMenu(vMeterPos);
            }
        }

        private void ShowMultipleSelectMenu(Vector2 vMeterPos)
        {
            // The menu gets a fresh MultipleSelectedOperationObj as its data, with Common content
            // and its own title string.
            RightMenuParamter paramter = new RightMenuParamter();
            MultipleSelectedOperationObj obj = new MultipleSelectedOperationObj();
            paramter.userData = obj;
            paramter.mousePos2D = vMeterPos;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Common, paramter, "多选操作");
        }

        private void ShowWinDoorRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The `as` cast leaves userData null when the hovered drag item is not a window or
            // door.
            paramter.userData = this.Draw2DModel.GetHoverDragItem() as WinDoorBase;
            paramter.mousePos2D = vMeterPos;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "门窗");
        }

        private void ShowWallHoleRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // Same WinDoor2D menu type as windows and doors; only the data cast and title differ.
            paramter.userData = this.Draw2DModel.GetHoverDragItem() as WallHole;
            paramter.mousePos2D = vMeterPos;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "墙洞");
        }

        private void ShowRailRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // Rails share the WinDoor2D menu type; the hovered item is cast to Rail, or null if it
            // is not one.
            paramter.userData = this.Draw2DModel.GetHoverDragItem() as Rail;
            paramter.mousePos2D = vMeterPos;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "栏杆");
        }

        private void ShowPillarRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The pillar menu uses PillarOperation's current pillar rather than the hovered
            // object.
            paramter.userData = Sington<PillarOperation>.Instance().GetCurrentPillar();
            paramter.mousePos2D = vMeterPos;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "柱子");
        }

        private void ShowFlueRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The menu opens only when the hovered object is a Flue. That flue is selected first,
            // so later menu actions and the edit panel see it as current.
            Flue hoverFlue = this.Draw2DModel.HoverObj as Flue;
            if (hoverFlue != null)
            {
                Sington<FlueOperation>.Instance().SelectFlue(hoverFlue);
                paramter.userData = hoverFlue;
                paramter.mousePos2D = vMeterPos;
                Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor2D, paramter, "烟道");
            }
        }

        private void ShowCornerRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // The hovered corner point is the menu's data, shown with Common content and its
            // title.
            paramter.userData = this.Draw2DModel.GetHoverPoint();
            paramter.mousePos2D = vMeterPos;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Common, paramter, "墙角");
        }

        private void ShowWallRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // Walls use the Wall2D content type and pass a null title.
            paramter.userData = this.Draw2DModel.GetHoverWall();
            paramter.mousePos2D = vMeterPos;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Wall2D, paramter, null);
        }

        private void ShowRoomRightMenu(Vector2 vMeterPos)
        {
            RightMenuParamter paramter = new RightMenuParamter();
            // A right-click on an unselected room discards any existing multi-selection; on a room
            // already in the selection the multi-selection is kept.
            var hoverRoom = GetHoverOnRoom(vMeterPos);
            paramter.userData = hoverRoom;
            if (!hoverRoom.IsSelected)
            {
                Sington<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();
            }
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Common, paramter, "房间");
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            // Records the press point and current pixel origin, which ProcessDrag uses to pan
            // while the middle button is held.
            m_vClick = pos;
            m_bMiddlePressed = true;
            m_vCanvasCenter = this.Draw2DModel.GetPixelOrigin();
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            m_vClick = Vector2.zero;
            m_bMiddlePressed = false;
            // A Drag cursor means panning was shown. It reverts to the measure cursor if measure
            // drawing is active, otherwise to Normal.
            if (Sington<CursorManager>.Instance().GetCurrentType() == CursorType.Drag)
            {
                if (Sington<OpVertexManager>.Instance().IsDrawMeasure())
                {
                    Sington<CursorManager>.Instance().SetCursorType(CursorType.Measure, CursorTexturePos.BottomLeft);
                }
                else
                {
                    Sington<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
                }
            }
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Any movement marks the current press as a drag, which suppresses the right-click
            // menu.
            m_bMouseMoved = true;
            Vector2 vMeterPos = ScreenToMeter(pos);
            bool bIsUILayer = false;
            // The first active tool receives the meter position. The vertex branch does not
            // return: it falls through so middle-drag panning still works while drawing, and it
            // reports the event as handled.
            if (Sington<OpVertexManager>.Instance().IsOperating())
            {
                Sington<OpVertexManager>.Instance().Update(vMeterPos, true);
                m_bDrawDragPoint = true;
                bIsUILayer = true;
            }
            else if (Sington<InnerLineOperation>.Instance().IsOperating())
            {
                Sington<InnerLineOperation>.Instance().Update(vMeterPos);
                return true;
            }
            else if (Sington<WinDoorOperation>.Instance().IsOperating())
            {
                Sington<WinDoorOperation>.Instance().Update(vMeterPos);
                return true;
            }
            else if (Sington<PillarOperation>.Instance().IsOperating())
            {
                Sington<PillarOperation>.Instance().Update(vMeterPos);
                return true;
            }
            else if (Sington<FlueOperation>.Instance().IsOperating())
            {
                Sington<FlueOperation>.Instance().Update(vMeterPos, m_bLeftPressed);
                return true;
            }
            else if (Sington<CircleCurverOperation>.Instance().IsOperation)
            {
                // The pixel delta is mapped to meters by subtracting the meter image of the screen
                // origin, which cancels the mapping's offset and leaves only the scaled delta.
                Vector2 moveDelte = ScreenToMeter(Sington<InputController>.Instance().GetMouseMoveDelta()) - ScreenToMeter(Vector2.zero);
                Sington<CircleCurverOperation>.Instance().Update(vMeterPos, moveDelte);
                return true;
            }
            // Outside tools, movement pans only while the middle button is held.
            if (IsMouseEventCanProcess(pos))
            {
                if (m_bMiddlePressed)
                {
                    ProcessDrag(pos);
                }
                return true;
            }

            return bIsUILayer;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            TipsCarousel();

            // Hover is reclassified only when no listed tool is active and no button is held, so
            // m_eDragMode stays fixed during a press or drag. The flue operation is not in this
            // list.
            if (!Sington<WinDoorOperation>.Instance().IsOperating() &&
                !Sington<PillarOperation>.Instance().IsOperating() &&
                !Sington<OpVertexManager>.Instance().IsOperating() &&
                !Sington<InnerLineOperation>.Instance().IsOperating() &&
                !m_bLeftPressed && !m_bRightPressed && !m_bMiddlePressed)
            {
                Vector2 vScreenPos = Sington<InputController>.Instance().GetMousePos();
                Vector2 vMeterPos = ScreenToMeter(vScreenPos);
                // Over UI, the mode becomes None and hover is cleared, so releases over panels act
                // on nothing in the drawing.
                if (IsMousePointOnUI(vScreenPos))
                {
                    m_eDragMode = DragMode.None;
                    this.Draw2DModel.ClearHover();
                    return;
                }
                // Hover is reset every idle frame before the tests run. The test order is the
                // priority: curve handles, then window/door corners, pillars, flues, wall corners,
                // openings, walls, rooms, and finally the canvas.
                this.Draw2DModel.ClearHover();
                if (IsHoverCircleCenterPoint(vMeterPos))
                {
                    m_eDragMode = DragMode.CircleCenterPoint;
                }
                else if (IsHoverBezierCtrlPoint(vMeterPos))
                {
                    m_eDragMode = DragMode.BezierCtrlPoint;
                }
                else if (IsHoverOnWinDoorCorner(vMeterPos))
                {
                    m_eDragMode = DragMode.DragItemCorner;
                }
                else if (IsHoverOnPillar(vMeterPos))
                {
                    m_eDragMode = DragMode.Pillar;
                }
                else if (IsHoverOnFlue(vMeterPos))
                {
                    m_eDragMode = DragMode.Flue;
                }
                else if (IsHoverOnCorner(vMeterPos))
                {
                    m_eDragMode = DragMode.Corner;
                }
                else if (IsHoverOnDragItemWindoor(vMeterPos))
                {
                    m_eDragMode = DragMode.WinDoor;
                }
                else if (IsHoverOnDragItemWallHole(vMeterPos))
                {
                    m_eDragMode = DragMode.WallHole;
                }
                else if (IsHoverOnDragItemRail(vMeterPos))
                {
                    m_eDragMode = DragMode.Rail;
                }
                else if (IsHoverOnWall(vMeterPos))
                {
                    m_eDragMode = DragMode.Wall;
                }
                else if (IsHoverOnRoom(vMeterPos))
                {
                    m_eDragMode = DragMode.Room;
                }
                else
                {
                    m_eDragMode = DragMode.Canvas;
                }
            }
        }

        public override bool OnMouseScroll(float delta)
        {
            // Zoom is disabled while a window/door operation is active; false leaves the event
            // unhandled.
            if (Sington<WinDoorOperation>.Instance().IsOperating())
                return false;

            Vector2 mousePos = UnityEngine.Input.mousePosition;
            if (!m_bMiddlePressed)
            {
                float curScale = this.Draw2DModel.GetPixelScale() * 100f;
                // The limits are on the scale as a percentage. At 20 or below only zooming in is
                // allowed, at 200 or above only zooming out. One step from inside the range may
                // still pass a limit, depending on ScalePixel.
                if ((curScale <= 20 && delta < 0) || (curScale >= 200 && delta > 0))
                {
                    return false;
                }
                m_vCanvasCenter = this.Draw2DModel.GetPixelOrigin();
                // Zoom is anchored at the cursor by scaling the origin's offset from it. For
                // example, origin (500,300), cursor (400,300) and scale 1.0 to 1.2 give offset
                // (100,0) and a new origin of (520,300), so the point under the cursor stays put.
                Vector2 vDis = m_vCanvasCenter - mousePos;
                float preScale = this.Draw2DModel.GetPixelScale();
                this.Draw2DModel.ScalePixel(delta);
                UIController.Instance().GetView<Draw2DGlobalView>().ResetScaleValue();
                UIController.Instance().GetView<WallLengthInputView>().Refresh();
                float curScale2 = this.Draw2DModel.GetPixelScale();
                Vector2 vNewCenter = vDis * (curScale2 / preScale) + mousePos;
                this.Draw2DModel.SetCenter(vNewCenter);
            }
            // After a zoom the meter position under the cursor changes, so the vertex preview is
            // refreshed without waiting for a mouse move.
            if (Sington<OpVertexManager>.Instance().IsOperating())
            {
                Vector2 vMeterPos = ScreenToMeter(mousePos);
                Sington<OpVertexManager>.Instance().Update(vMeterPos, true);
                m_bDrawDragPoint = true;
            }
            
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            // Shift is consumed by returning true; Control sets its flag but returns false.
            if (key == KeyCode.LeftShift || key == KeyCode.RightShift)
            {
                m_IsPressShift = true;
                return true;
            }
            else if(key == KeyCode.LeftControl || key == KeyCode.RightControl)
            {
                m_IsPressControl = true;
            }
            return false;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Any key release clears both modifier flags, not only a release of Shift or Control.
            m_IsPressShift= false;
            m_IsPressControl= false;

            // Delete with no modifiers removes the selected point when no drag item is selected.
            // It then also deletes every multi-selected object and clears hover and selection.
            if (KeyCode.Delete == key && eKeyStat == PressedKey.None)
            {
                if (this.Draw2DModel.GetSelectedDragItem() == null)
                {
                    //删除当前点
                    OnDeletePoint(this.Draw2DModel.GetSelectedPoint());
                }

                if (KeyCode.Delete == key && Sington<Draw2DMultipleSelectedOperation>.Instance().InMultipleState)
                {
                    Sington<Draw2DMultipleSelectedOperation>.Instance().DeleteMultipleObj();

                    this.Draw2DModel.ClearHover();
                    this.Draw2DModel.ClearSelected();
                }
            }
            else if (KeyCode.H == key && eKeyStat == PressedKey.None)
            {
                //隐藏/显示所有房间组成面
                m_bShowRoom = !m_bShowRoom;
                ShowRoom(m_bShowRoom);
            }
            else if (KeyCode.Escape == key && eKeyStat == PressedKey.None)
            {
                // Escape cancels only the first active tool. Restarting a new line, polygon or
                // measure keeps the vertex tool; otherwise dragging is finished before the tool
                // ends and its boxes are hidden.
                if (Sington<OpVertexManager>.Instance().IsOperating())
                {
                    if (Sington<OpVertexManager>.Instance().IsDraggingNewLine() || Sington<OpVertexManager>.Instance().IsDraggingNewPoly() 
                        || Sington<OpVertexManager>.Instance().IsMeasure())
                    {
                        Sington<OpVertexManager>.Instance().Restart();
                    }
                    else
                    {
                        m_bMeasure = false;
                        Sington<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
                        Sington<OpVertexManager>.Instance().FinishDragging();
                        Sington<OpVertexManager>.Instance().EndOperation();
                        Sington<UIHelper>.Instance().ShowDrawLineModelBox(false);
                        Sington<UIHelper>.Instance().ShowDrawRectModelBox(false);
                        m_bDrawDragPoint = false;
                        EnableCapture(true);
                        UIController.Instance().GetView<MainBarView>().EnableCapture(true);
                    }
                }
                else if (Sington<WinDoorOperation>.Instance().IsOperating() && !Sington<WinDoorOperation>.Instance().IsDragginItem())
                {
                    Sington<WinDoorOperation>.Instance().EndOperation(true);
                    EnableCapture(true);
                    UIController.Instance().GetView<MainBarView>().EnableCapture(true);
                }
                else if (Sington<PillarOperation>.Instance().IsOperating())
                {
                    EnableCapture(true);
                    UIController.Instance().GetView<MainBarView>().EnableCapture(true);
                    // Escape ends the pillar operation with (false, true), unlike the right-click
                    // cancel's (false, false).
                    Sington<PillarOperation>.Instance().EndOperation(false ,true);
                }
                else if (Sington<FlueOperation>.Instance().IsOperating())
                {
                    EnableCapture(true);
                    UIController.Instance().GetView<MainBarView>().EnableCapture(true);
                    Sington<FlueOperation>.Instance().EndOperation();
                }
                else if (Sington<Draw2DMultipleSelectedOperation>.Instance().InMultipleState)
                {
                    Sington<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();
                }

                // This cleanup runs whichever branch above ran: selection, hover, flue and pillar
                // selection, the right panel and the multi-selection are all cleared.
                this.Draw2DModel.ClearSelected();
                this.Draw2DModel.HoverObj = null;
                Sington<FlueOperation>.Instance().ClearSelected();
                Sington<PillarOperation>.Instance().ClearSelected();
                RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
                Sington<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();
            }
            else if (KeyCode.Space == key && eKeyStat == PressedKey.None)
            {
                //返回上一步操作相关
                GoBackPreToggle();
            }
            
            // Every key release is reported as handled, including keys with no branch above.
            return true;
        }
    }
}
