/*
 * Handles keyboard shortcuts and toolbar buttons for the 2D floor-plan canvas, turning them into
 * drawing, placing, copying, undo/redo and navigation actions. Hotkeys are ignored while a new
 * wall line or room polygon is being dragged. Otherwise they first end whatever operation is
 * running, then call the same handlers as the toolbar buttons and seed the new operation with the
 * mouse position converted to meters. Most tool handlers follow one sequence: clear the selection,
 * switch off capture on this view and the main bar, begin an operation on a singleton operation
 * manager for the current floor, then update the toggles. A finished room or wall drawing returns
 * through OnFinishFloorDraw, which lets the floor build its geometry and then refreshes the room
 * and wall text labels through the describe manager. Undo and redo run through the 2D action
 * manager and are gated by the button states that UpdateUndoRedo sets.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.OM;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Game.InnerLine;
using MinoLix.Tool;
using MinoLix.CursorMgr;
using MinoLix.StatMgr;
using HouseManager = MinoLix.Game.HouseManager;
using WinDoor = MinoLix.Game.WinDoor;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// 2D画布界面
    /// </summary>
    public partial class Draw2DView : ViewPresenter
    {
        /// <summary>
        /// 按下按键
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // 正在画墙体则屏蔽快捷键消息
            if (OpVertexManager.Instance().IsDraggingNewLine() ||
                OpVertexManager.Instance().IsDraggingNewPoly())
            {
                // Returning false reports the key as not handled, so no shortcut can start or
                // cancel an operation while a wall line or room polygon is being dragged.
                return false;
            }

            // Every listed key returns true even when its modifier test matches nothing, so for
            // example Ctrl+F is reported as handled but does nothing; only the default case
            // reaches the final return false.
            switch (key)
            {
                case KeyCode.C:
                    {
                        // 复制
                        if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                        {
                            // The selected drag item is stored in the field first, but hovering
                            // over a pillar or a flue takes priority over that selection.
                            m_copyItem = Draw2DModel.GetSelectedDragItem();
                            // 复制物件
                            var pos = Input.mousePosition;
                            // The screen position is converted to meters because the pillar and
                            // flue hover tests work in meters.
                            Vector2 mousePos2D = ScreenToMeter(pos);
                            // The cases are checked in order: pillar under the cursor, then flue,
                            // then the stored selection.
                            if (IsHoverOnPillar(mousePos2D))
                            {
                                // 柱子复制
                                Pillar pillar = PillarOperation.Instance().GetCurrentPillar();
                                // The pillar copied is the one PillarOperation reports as current,
                                // not a value returned by the hover test; it goes to the
                                // LogicObject overload of CopyItem.
                                CopyItem(pillar);
                            }
                            else if (IsHoverOnFlue(mousePos2D))
                            {
                                // 烟道复制
                                Flue flue = FlueOperation.Instance().GetCurrentFlue();
                                // As with pillars, the flue comes from FlueOperation's current
                                // flue and takes the LogicObject overload.
                                CopyItem(flue);
                            }
                            else if (m_copyItem != null)
                            {
                                // 门洞实体 普通门、推拉门、窗户
                                CopyItem(m_copyItem);
                            }
                            else
                            {
                                // Reached only when the cursor is over neither a pillar nor a flue
                                // and nothing is selected.
                                UIHelper.Instance().LogMessage("请选中物体", HUD.MessageColor.Black);
                            }
                        }
                        else if (eKeyStat == PressedKey.PK_NO_Down)
                        {
                            // 添加窗
                            ClearOperation();
                            // C without a modifier starts the window tool; ClearOperation runs
                            // first so the earlier operation is ended before the new one begins.
                            OnAddWindow(m_tglAddWindow);
                            //开始拖出2D窗
                            var pos = InputController.Instance().GetMousePos();
                            // This path reads the mouse through InputController, while the Ctrl+C
                            // path uses Input.mousePosition directly.
                            Vector2 pos2d1 = ScreenToMeter(pos);
                            // Update is called at once with the cursor position, so the new
                            // operation starts from where the cursor already is rather than
                            // waiting for the next mouse event.
                            OpVertexManager.Instance().Update(pos2d1, true);
                        }
                    }
                    return true;
                case KeyCode.F:
                    {
                        if (eKeyStat == PressedKey.PK_NO_Down)
                        {
                            // 画房间
                            ClearOperation();
                            this.OnDrawRoomClick(m_tglDrawRoom);
                            var pos = InputController.Instance().GetMousePos();
                            Vector2 pos2d = this.ScreenToMeter(pos);
                            OpVertexManager.Instance().Update(pos2d, true);
                            // Room drawing and wall drawing set m_bDrawDragPoint, but the door and
                            // window hotkeys do not; EndOpVerTexOperation sets it back to false.
                            m_bDrawDragPoint = true;
                        }
                    }
                    return true;
                case KeyCode.M:
                    {
                        if (eKeyStat == PressedKey.PK_NO_Down)
                        {
                            // 添加门
                            ClearOperation();
                            // M places a single door through the same handler as the toolbar door
                            // toggle.
                            this.OnAddDoor(m_tglAddDoor);
                            var pos = InputController.Instance().GetMousePos();
                            Vector2 pos2d = this.ScreenToMeter(pos);
                            OpVertexManager.Instance().Update(pos2d, true);
                        }
                    }
                    return true;
                case KeyCode.Q:
                    {          // 画墙线
                        if (eKeyStat == PressedKey.PK_NO_Down)
                        {
                            ClearOperation();
                            // The kind of wall operation started depends on
                            // Draw2DModel.DragDrawLineModel; see ClickDrawWall.
                            this.OnDrawWallClick(m_tglDrawWall);
                            var pos = InputController.Instance().GetMousePos();
                            Vector2 pos2d = this.ScreenToMeter(pos);
                            OpVertexManager.Instance().Update(pos2d, true);
                            m_bDrawDragPoint = true;
                        }
                    }
                    return true;
                case KeyCode.Y:
                    {
                        // Ctrl + Y
                        if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                        {
                            // Redo does nothing unless the redo button is currently interactable.
                            this.Redo();
                        }
                    }
                    return true;
                case KeyCode.Z:
                    {
                        // Ctrl+Z undoes; plain Z recenters the canvas, but only when the current
                        // floor has at least one room.
                        if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                        {
                            // Ctrl + Z
                            this.Undo();
                        }
                        else if (!Sington<HouseManager.House>.Instance().GetCurrentFloor().IsRoomsEmpty())
                        {
                            // 2D画布定位
                            AdjustToCenter(false, 0.8f); //设成0.8可以满足墙体的半宽，门窗的上下誊宽，地板的绘制偏移
                        }
                    }
                    return true;
                default:
                    // control键
                    if (KeyCode.LeftControl == key || KeyCode.RightControl == key)
                    {
                        // A Control press is recorded and still returns false; the flag is not
                        // reset in this method.
                        m_IsPressControl = true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// 清除之前的操作
        /// </summary>
        void ClearOperation()
        {
            // 清除之前的信息
            CursorManager.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
            // The flue check stands alone, so a running flue operation is always ended; the checks
            // that follow form an else-if chain, so at most one of them ends per call.
            if (FlueOperation.Instance().IsOperating())
            {
                OnRClickUpFlueOperation();
            }
            if (OpVertexManager.Instance().IsOperating())
            {
                OnRClickUpOpVertexOperation();
            }
            else if (InnerLineOperation.Instance().IsOperating())
            {
                OnRClickUpInnerLineOperation();
            }
            else if (WinDoorOperation.Instance().IsOperating() && WinDoorOperation.Instance().IsDragginItem() == false)
            {
                // A window or door operation is ended only while no item is being dragged; each
                // case ends its operation by calling the matching right-click-up handler.
                OnRClickUpWinDoorOperation();
            }
            else if (PillarOperation.Instance().IsOperating())
            {
                OnRClickUpPillarOperation();
            }
        }

        /// <summary>
        /// The parameter has the same name as the field, so inside this method m_copyItem means the
        /// argument.
        /// </summary>
        void CopyItem(Draggable2DItem m_copyItem)
        {
            // Types are tested in the order WinDoorBase, WallHole, Rail; an item of any other type
            // is ignored.
            if (m_copyItem is WinDoor.WinDoorBase)
            {
                var windoor = m_copyItem as WinDoor.WinDoorBase;
                WinDoorOperation.Instance().BeginCopyWindoor(windoor);
            }
            else if (m_copyItem is WallHole)
            {
                var wallHole = m_copyItem as WallHole;
                var info = wallHole?.GetDragInfo();
                // Convexity is copied onto the drag info so that the copy keeps the shape of the
                // source hole.
                info.m_bConvex = wallHole.IsConvex();
                // The target floor is found through the owner chain, from the hole to its wall to
                // that wall's floor, and not from the house's current floor.
                Floor ownerfloor = wallHole.GetOwner<Wall>().GetOwner<Floor>();
                WinDoorOperation.Instance().BeginCopyDraggableItem(info, ownerfloor);
            }
            else if (m_copyItem is Rail)
            {
                var rail = m_copyItem as Rail;
                var draginfo = rail?.GetDragInfo();
                Floor ownerfloor = rail.GetOwner<Wall>().GetOwner<Floor>();
                // The rail's upper wall height is copied onto its drag info before the copy
                // begins.
                draginfo.m_upWallHeight = rail.GetUpWallHeight();
                WinDoorOperation.Instance().BeginCopyDraggableItem(draginfo, ownerfloor);
            }
        }

        /// <summary>
        /// Pillars and flues start their copy at the cursor position in meters; any other
        /// LogicObject is ignored.
        /// </summary>
        void CopyItem(LogicObject obj)
        {
            if (obj is Pillar)
            {
                var pillar = obj as Pillar;

                var pos = Input.mousePosition;
                Vector2 mousePos2D = ScreenToMeter(pos);
                PillarOperation.Instance().BeginCopy(mousePos2D, pillar);
            }
            else if (obj is Flue)
            {
                var flue = obj as Flue;
                var pos = Input.mousePosition;
                Vector2 mousePos2D = ScreenToMeter(pos);
                FlueOperation.Instance().BeginCopy(mousePos2D, flue);
            }
        }

        /// <summary>
        /// 画墙线
        /// </summary>
        void OnDrawWallClick(GameObject obj)
        {
            ClickDrawWall(obj);
        }

        private void ClickDrawWall(GameObject obj)
        {

            // Nothing happens if a vertex or inner-line operation is already running, so a second
            // click cannot start another drawing on top of it.
            if (OpVertexManager.Instance().IsOperating() ||
                InnerLineOperation.Instance().IsOperating())
            {
                return;
            }
            // The selection is cleared before the floor check, so it is cleared even when there is
            // no floor.
            ClearSelectState();

            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                Debug.Log("[Draw2DView.OnDrawWallClick] Empty floor");
                return;
            }

            // Every tool start switches off capture on both this view and the main bar before its
            // operation begins.
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);

            //显示绘制线条模式下的悬浮框
            UIHelper.Instance().ShowDrawLineModelBox(true);
            // The inner-line schema draws on the floor's OpLayer, and the center-line schema drags
            // a new line through OpVertexManager; both report back to OnFinishFloorDraw. With any
            // other schema the line-mode box is shown but no operation starts.
            switch (Draw2DModel.DragDrawLineModel)
            {
                case DrawLineModelView.DrawLineSchema.DrawLineInner:
                    // 画墙内线
                    InnerLineOperation.Instance().BeginOperation(floor.OpLayer, new OperationLayer.OnEndOperation(OnFinishFloorDraw));
                    break;
                case DrawLineModelView.DrawLineSchema.DrawLineCenter:
                    OpVertexManager.Instance().BeginOperation(OpVertexManager.OperationMode.OP_DragNewLine, new OperationLayer.OnEndOperation(OnFinishFloorDraw));
                    break;
                default:
                    break;
            }
            // When a hotkey triggers this, obj is the matching toggle field, so the toolbar shows
            // the same state as a click would.
            UpdateEnabledToggle(obj);
        }

        void OnMeasureClick(GameObject obj)
        {
            var floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                Debug.Log("[Draw2DView.OnDrawWallClick] Empty floor");
                return;
            }
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            m_bMeasure = true;
            // Measuring skips the running-operation guard and ClearSelectState, and it ends
            // through floor.OnFinishDraw directly, so the label refresh in OnFinishFloorDraw does
            // not run; m_bMeasure is cleared in EndOpVerTexOperation.
            OpVertexManager.Instance().BeginOperation(OpVertexManager.OperationMode.OP_Measure, new OperationLayer.OnEndOperation(floor.OnFinishDraw));
            // The measure cursor is anchored at its bottom-left corner instead of the center used
            // elsewhere.
            CursorManager.Instance().SetCursorType(CursorType.Measure, CursorTexturePos.BottomLeft);
        }

        // 绘制房间
        void OnDrawRoomClick(GameObject obj)
        {
            ClickDrawRoom(obj);
        }

        private void ClickDrawRoom(GameObject obj)
        {
            if (OpVertexManager.Instance().IsOperating() ||
                InnerLineOperation.Instance().IsOperating())
            {
                return;
            }
            ClearSelectState();

            var floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                Debug.Log("[Draw2DView.OnDrawWallClick] Empty floor");
                return;
            }
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            // Room drawing uses polygon mode and, like wall drawing, ends through
            // OnFinishFloorDraw.
            OpVertexManager.Instance().BeginOperation(OpVertexManager.OperationMode.OP_DragNewPoly, new OperationLayer.OnEndOperation(OnFinishFloorDraw));

            // 显示画矩形图时下来框
            UIHelper.Instance().ShowDrawRectModelBox(true);
            UpdateEnabledToggle(obj);
        }

        void OnAddDoor(GameObject obj)
        {
            ClickAddDoor(obj);
        }

        /// <summary>
        /// Unlike wall and room drawing, this does not check for a running operation; the hotkey
        /// path ends one first through ClearOperation.
        /// </summary>
        private void ClickAddDoor(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            // The current floor is passed without a null check.
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.SingleDoor, floor);
            // The new door is positioned under the cursor (in meters) at once.
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void OnAddDoubleDoor(GameObject obj)
        {
            ClickAddDoubleDoor(obj);
        }

        /// <summary>
        /// Same sequence as ClickAddDoor; only the drag type differs, here DoubleDoor.
        /// </summary>
        private void ClickAddDoubleDoor(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.DoubleDoor, floor);
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void OnAddMoveDoor(GameObject obj)
        {
            ClickAddMoveDoor(obj);
        }

        /// <summary>
        /// Same sequence as ClickAddDoor with the MoveableDoor drag type.
        /// </summary>
        private void ClickAddMoveDoor(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.MoveableDoor, floor);
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void OnAddWindow(GameObject obj)
        {
            ClickAddWindow(obj);
        }

        /// <summary>
        /// Same sequence as ClickAddDoor with the NormalWindow drag type; the C hotkey comes here.
        /// </summary>
        private void ClickAddWindow(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.NormalWindow, floor);
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void OnAddBayWindow(GameObject obj)
        {
            ClickAddBayWindow(obj);
        }

        /// <summary>
        /// Same sequence as ClickAddDoor with the BayWindow drag type.
        /// </summary>
        private void ClickAddBayWindow(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.BayWindow, floor);
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void OnAddFrenchWindow(GameObject obj)
        {
            ClickAddFrenchWindow(obj);
        }

        /// <summary>
        /// Same sequence as ClickAddDoor with the FrenchWindow drag type.
        /// </summary>
        private void ClickAddFrenchWindow(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.FrenchWindow, floor);
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void OnAddWallOpening(GameObject obj)
        {
            ClickAddWallOpening(obj);
        }

        /// <summary>
        /// Same sequence as ClickAddDoor with the WallHole drag type.
        /// </summary>
        private void ClickAddWallOpening(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.WallHole, floor);
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void OnAddPillar(GameObject obj)
        {
            ClickAddPillar(obj);
        }

        private void ClickAddPillar(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            // The pillar operation receives the raw screen mouse position, not a position
            // converted to meters.
            PillarOperation.Instance().Begin(EStructure2DOperation.Add, InputController.Instance().GetMousePos());
            UpdateEnabledToggle(obj);
        }

        void OnAddFlue(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            // The flue operation also receives the raw screen position, and no floor is passed.
            FlueOperation.Instance().BeginCreateFlue(InputController.Instance().GetMousePos());
            UpdateEnabledToggle(obj);
        }

        void OnAddRail(GameObject obj)
        {
            ClearSelectState();
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            // Rails use the same window and door operation, with the Rail drag type.
            WinDoorOperation.Instance().BeginAddDraggableItem(WinDoor.DragType.Rail, floor);
            WinDoorOperation.Instance().Update(ScreenToMeter(InputController.Instance().GetMousePos()));
            UpdateEnabledToggle(obj);
        }

        void EnterDoorModelBtn(GameObject obj)
        {
            // The sub-panel is shown while the pointer is over the button and hidden when it
            // leaves.
            m_btnHouseModelSub.SetActive(true);
        }
        void ExitDoorModelBtn(GameObject obj)
        {
            m_btnHouseModelSub.SetActive(false);
        }

        //拎进界面按鈕
        void EnterParameterBtn(GameObject obj)
        {
            m_ContentPanel.SetActive(true);
        }
        //拎离界面按鈕
        void ExitParameterBtn(GameObject obj)
        {
            // Leaving hides the content panel and its sub-panel together, so the sub-panel cannot
            // stay open by itself.
            m_ContentPanel.SetActive(false);
            m_SubPanel.SetActive(false);
        }

        private void OnConfirmCreate(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            // The button is identified by its object name; any name other than YesBtn or NoBtn,
            // such as cancel, only closes the message box.
            switch(obj.name)
            {
                case "YesBtn":
                    {
                        // YesBtn goes through SaveState, whose options name DeskTopState as the
                        // state that follows the save and pass the 2D house type and the callback
                        // along.
                        StateMgr.Instance().GotoStateAsync(typeof(Game.States.SaveState),
                            new Game.SavingOptions(typeof(Game.States.DeskTopState), 
								Game.HouseManager.HouseType.e_2DType, 
								"", false, OnCreateCallBack));
                        break;
                    }
                case "NoBtn":
                    {
                        // NoBtn leaves for the desktop without saving.
                        StateMgr.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), OnCreateCallBack);
                        break;
                    }
            }
        }

        private void OnCreateCallBack()
        {
            // Runs after the switch to the desktop state and opens the design navigation web view.
            UIHelper.Instance().ShowDesignNavWebView(true);
        }

        private void ClickCreateBtn(GameObject obj)
        {
            // An empty floor leaves at once; a non-empty floor asks about saving only if the house
            // is dirty, and otherwise leaves directly.
            if (Sington<Game.HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
            {
                StateMgr.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), OnCreateCallBack);
            }
            else
            {
                if (Sington<Game.HouseManager.House>.Instance().IsDirty())
                {
                    UIHelper.Instance().ShowMessageBox("提示", "是否保存户型?",
                     MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmCreate);
                }
                else
                {
                    StateMgr.Instance().GotoStateAsync(typeof(Game.States.DeskTopState), OnCreateCallBack);
                }
            }
        }
        /// <summary>
        /// 是否显示撤销恢复按钮
        /// </summary>
        public void UpdateUndoRedo()
        {
            var actionMgr = MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_2D);
            // Each button is interactable only when its count is above zero; Undo and Redo read
            // this state as their gate, so this is passed to the action manager as the completion
            // callback.
            m_UndoBtn.GetComponent<Button>().interactable = actionMgr.UndoCount > 0;
            m_RecoverBtn.GetComponent<Button>().interactable = actionMgr.RedoCount > 0;
        }

        // 拖动完成 生成户型
        public void OnFinishFloorDraw(OperationLayer layer)
        {
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                Debug.LogError(" OnFinishFloorDraw,    floor  is  Empty");
                return;
            }
            // The floor builds from the finished layer first, so the room count checked next
            // already includes the new drawing.
            floor.OnFinishDraw(layer);

            // The tip appears once, on the first finished drawing that leaves the floor with at
            // least one room.
            if (m_bFirstCreatedHouse && floor.GetRoomsCount() > 0)
            {
                m_bFirstCreatedHouse = false;
                TipsOnlyOnce("按下 H 键可以隐藏房间");
            }

            //绘制文字框
            OnRefreshDes(floor);
            // Labels are refreshed first, then the global view's house information.
            Sington<UIController>.Instance().GetView<Draw2DGlobalView>().RefreshHouseInfoShow();
        }

        /// <summary>
        /// 刷新房间，墙体上的文字描述
        /// </summary>
        public void OnRefreshDes(Floor floor)
        {
            // The flags are read from the Draw2DView registered with UIController, not from this
            // instance; each flag is false unless the house type is 2D.
            bool bShowName = Sington<UIController>.Instance().GetView<Draw2DView>().ShowName
                && Sington<HouseManager.House>.Instance().GetHouseType() == HouseManager.HouseType.e_2DType;

            bool bShowProportion = Sington<UIController>.Instance().GetView<Draw2DView>().ShowProportion
                && Sington<HouseManager.House>.Instance().GetHouseType() == HouseManager.HouseType.e_2DType;


            //生成房间的文字描述
            var lstRooms = floor.GetRooms();
            for (int i = 0; i < lstRooms.Count; ++i)
            {
                //只有新建的房间才参与
                if (!Sington<DescribeMgr.DescribeManager>.Instance().CheckRoomDescribe(lstRooms[i]))
                {
                    var describe = new DescribeMgr.RoomDescribe(lstRooms[i], bShowName, bShowProportion);
                    Sington<DescribeMgr.DescribeManager>.Instance().AddRoomDescribe(lstRooms[i], describe);
                }
            }

            //生成墙体的文字描述
            var lstWalls = floor.GetWalls();
            for (int i = 0; i < lstWalls.Count; ++i)
            {
                //墙体的线段为线段的内轮廓相似， 不能使用线段的角度，区间
                var seg = lstWalls[i].GetSegment();
                Sington<DescribeMgr.DescribeManager>.Instance().SetSegment(lstWalls[i], seg);
                Sington<DescribeMgr.DescribeManager>.Instance().SetSegDesInter(lstWalls[i],
                                     lstWalls[i].InterStart, lstWalls[i].InterEnd);
            }
        }

        /// <summary>
        /// 完成户型绘制
        /// </summary>
        public void EndOpVerTexOperation()
        {
            // Resets the measure flag and the cursor, ends the vertex operation, then clears the
            // drag-point flag set by the F and Q hotkeys.
            m_bMeasure = false;
            CursorManager.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
            OpVertexManager.Instance().EndOperation();
            m_bDrawDragPoint = false;
        }

        /// <summary>
        /// 设置墙体颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetWallColor(Color32 color)
        {
            // Only stores the color in the field.
            m_cNormalWallColor = color;
        }

        /// <summary>
        /// Starts wall drawing like ClickDrawWall but without the running-operation guard, the
        /// selection clear and the toggle update.
        /// </summary>
        public void BeginOperation()
        {
            var floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                Debug.Log("[Draw2DView.OnDrawWallClick] Empty floor");
                return;
            }
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().EnableCapture(false);

            //显示绘制线条模式下的悬浮框
            UIHelper.Instance().ShowDrawLineModelBox(true);
            switch (Draw2DModel.DragDrawLineModel)
            {
                case DrawLineModelView.DrawLineSchema.DrawLineInner:
                    // 画墙内线
                    InnerLineOperation.Instance().BeginOperation(floor.OpLayer, new OperationLayer.OnEndOperation(OnFinishFloorDraw));
                    break;
                case DrawLineModelView.DrawLineSchema.DrawLineCenter:
                    OpVertexManager.Instance().BeginOperation(OpVertexManager.OperationMode.OP_DragNewLine, new OperationLayer.OnEndOperation(OnFinishFloorDraw));
                    break;
                default:
                    break;
            }
        }

        private void OnClickUndoBtn(GameObject obj)
        {
            Undo();
        }
        private void OnClickRecoverBtn(GameObject obj)
        {
            Redo();
        }

        void OnEnterAlert(GameObject obj)
        {
            // The child named Image supplies both the sprite and the screen position for the alert
            // view.
            var trans = obj.transform.Find("Image");
            UIHelper.Instance().ShowAlertImgView(true, trans.GetComponent<Image>().sprite, trans.position);
        }

        void OnExitAlert(GameObject obj)
        {
            // Hiding passes a null sprite and a zero position.
            UIHelper.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        /// <summary>
        /// 撤销
        /// </summary>
        void Undo()
        {
            // The button's interactable state, kept by UpdateUndoRedo, decides whether an undo is
            // possible.
            if (m_UndoBtn.GetComponent<Button>().interactable)
            {
                //撤销动作前，清空描述
                Sington<DescribeMgr.DescribeManager>.Instance().OnClear();
                //执行撤销动作
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_2D).Undo(UpdateUndoRedo);
            }
            // The right-click menu is hidden even when nothing was undone.
            Sington<Game.RightMenu.RightMenuImplement>.Instance().HideMenu();
        }

        /// <summary>
        /// 恢复
        /// </summary>
        void Redo()
        {
            // Labels are cleared before redo, as for undo, and UpdateUndoRedo refreshes both
            // buttons when the redo completes.
            if (m_RecoverBtn.GetComponent<Button>().interactable)
            {
                //恢复动作前，清空描述
                Sington<DescribeMgr.DescribeManager>.Instance().OnClear();
                //执行恢复动作
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_2D).Redo(UpdateUndoRedo);
            }
            Sington<Game.RightMenu.RightMenuImplement>.Instance().HideMenu();
        }

        /// <summary>
        /// 点击2D画布导航
        /// </summary>
        void ClickFinishBtn(GameObject obj)
        {
            // Switching to the dimension view needs at least one room on the current floor.
            if (Sington<Game.HouseManager.House>.Instance().GetCurrentFloor().IsRoomsEmpty())
            {
                UIHelper.Instance().ShowMessageBox("错误", "您还没有创建任何房间.");
            }
            else
            {
                // 3.初始化默认客厅编号0； 如果房间有名称：客厅的话，则默认选定客厅为第0号房间
                SetDefaultLivingRoom();

                // 10. 清空多选房间列表
                Sington<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();

                // 解隐藏设定的界面
                RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);

                // 创建新户型时，隐藏房间描述框
                Sington<DescribeMgr.DescribeManager>.Instance().OnHideRoomEdits(true);

                // No callback is passed for this state switch.
                StateMgr.Instance().GotoStateAsync(typeof(Game.States.DimensionSwitchState), null);
            }
        }

        private void OnClickHouseInfoBtn(GameObject obj)
        {
            // Both exit callbacks are set to null before the editor opens, so no callback
            // registered earlier fires when it closes.
            UIController.Instance().GetView<HouseInfoEditorView>().RegistSuccessExitCallBack(null);
            UIController.Instance().GetView<HouseInfoEditorView>().RegistCancelExitCallBack(null);
            UIHelper.Instance().ShowHouseInfoEditorView(true);
        }

        public void DoClearCanvas()
        {
            //清空悬浮提示框
            ClearSelectState();

            //停止当前的绘制
            if(OpVertexManager.Instance().IsOperating())
            {
                // A running vertex operation is restarted rather than ended.
                OpVertexManager.Instance().Restart();
            }

            Floor floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();

            // Begin and End bracket removing the flues, pillars and lights, clearing the labels
            // and resetting the layer as one floor structure change.
            MinoLix.Actions.FloorBaseStructureChangeAction.Begin(floor);
            floor.ClearFlues();
            floor.ClearPillars();
            floor.DeleteAllLights();
            // 2. 清空描述
            Sington<DescribeMgr.DescribeManager>.Instance().OnClear();


            // 开始新的绘制准备
            floor.OpLayer.Reset(OnFinishFloorDraw);
            MinoLix.Actions.FloorBaseStructureChangeAction.End();
        }

        void OnClearCallBack(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            // Only YesBtn clears the canvas; NoBtn and any other button just close the message
            // box.
            switch (obj.name)
            {
                case "YesBtn":
                    {
                        DoClearCanvas();
                    }
                    break;
                case "NoBtn":
                    {

                    }
                    break;
            }
        }

    }
}
