/*
 * Runs the 2D floor-plan editing view. It covers showing and hiding the view, the wall
 * dimension-label and room-name toggles, per-frame drawing, grid geometry, and left-button press
 * and release. On press, m_eDragMode and the modifier keys pick an action: Control toggles an item
 * into the multiple selection, Shift starts a copy, and otherwise a drag starts on a singleton
 * operation while mouse capture is turned off for this view and the main bar. On release, the
 * running operation is finished and capture is turned back on. A release with no mouse movement
 * counts as a click that selects something. Press and release share the fields m_bLeftPressed,
 * m_bMouseMoved, m_vClick and m_bIsMultipleSelected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PritaDexWrapper;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.StatMgr;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.DescribeMgr;
using MinoLix.LoginSys;
using MinoLix.Game.WinDoor;
using MinoLix.Game.RangeScaleDot;
using MinoLix.Algorithm;
using MinoLix.OM;
using MinoLix.Setting;
using MinoLix.MainBar;
using MinoLix.Game.InnerLine;
using MinoLix.HUD;
using MinoLix.Common;
using MinoLix.Actions;
using LitJson;

namespace MinoLix.Draw2D
{
	public partial class Draw2DView : ViewPresenter
	{
        /// <summary>
        /// Flips the room-name flag and shows or hides the names to match. The toggle is set last,
        /// from the flipped flag, so it agrees with the new state even when this method is called
        /// from code rather than by clicking the toggle.
        /// </summary>
        public void OnClickName(GameObject obj)
        {
            m_bShowName = !m_bShowName;
            if (m_bShowName)
            {
                Sington<DescribeManager>.Instance().OnShowRoomNames();
            }
            else
            {
                Sington<DescribeManager>.Instance().OnHideRoomNames();
            }
            m_tglName.GetComponent<Toggle>().isOn = m_bShowName;
        }

        /// <summary>
        /// Paired with ExitLineRuleItem: the sub panel stays active from this call until the exit
        /// call hides it again.
        /// </summary>
        private void EnterLineRuleItem(GameObject obj)
		{
			m_SubPanel.SetActive(true);
		}

		private void ExitLineRuleItem(GameObject obj)
		{
			m_SubPanel.SetActive(false);
		}

		/// <summary>
		/// 显示2D视图
		/// </summary>
		protected override void OnShow()
		{
			base.OnShow();

            // Restarts the auto-save countdown each time the view opens.
            Sington<SettingOperation>.Instance().ResetAutoSaveTime();

            // Wider menu spacing is used only when the screen is strictly wider than 1680 pixels.
            // For example, 1920 gives true, while exactly 1680 gives false.
            if (UnityEngine.Screen.width > 1680)
            {
                ChangeMenuSpacing(true);
            }
            else
            {
                ChangeMenuSpacing(false);
            }


			Sington<UIHelper>.Instance().Show2DSidePanelCtrlView(true);

			Sington<UIHelper>.Instance().ShowDraw2DGlobalView(true);

			// The view always opens in room state. ShowRoom can later flip this state only while
			// no drag is running.
			m_bRoomState = true;

			// Either re-centres the plan with a factor of 7, or sets up the model with the screen
			// point at the viewport centre (0.5, 0.5) as its origin.
			if (Draw2DModel.IsAdjust2Center())
            {
			    AdjustToCenter(false, 7f);
			}
			else
			{
			    Draw2DModel.Init(ViewportToScreen(new Vector2(0.5f, 0.5f)));
            }
				
			// The tips counter is reset here. A floor with no rooms marks this as a first-created
			// house; this method sets that flag but never clears it.
			m_TipsCalledCount = 0;
			if( Sington<House>.Instance().GetCurrentFloor().GetRoomsCount() == 0 )
			{
				m_bFirstCreatedHouse = true;
			}
			// The wall colour and the dimension labels for the current m_wallLineType are
			// reapplied, so labels left from an earlier session match the selected toggle.
			SetWallColor();
		    Sington<DescribeManager>.Instance().UpdateSegDesByType(m_wallLineType);

			// Time baseline for the tips, measured from when the view was shown.
			m_TipsShowTime = Time.time;

			// The 2D undo history is emptied on show and again on hide, so undo never reaches
			// actions from an earlier session. UpdateUndoRedo is passed so the undo/redo buttons
			// can refresh.
			ActionManager.Get(ActionType.AMT_2D).Clear(this.UpdateUndoRedo);

            // 如果缺少基本的户型信息，那么需要弹出那个框
            if (false == Sington<UIController>.Instance().GetView<HouseInfoEditorView>().HouseInfoCheck())
            {
                // The incomplete-info message is logged only when the view was reached from
                // LoadHpackState. The editor itself opens whenever the check fails.
                if (Sington<StateMgr>.Instance().GetPreState() is LoadHpackState)
                {
                    Sington<UIHelper>.Instance().LogMessage("此户型信息不全，请补充户型社区信息等，方可正常打开", MessageColor.Black);
                }

                // If the user cancels the house-info editor, OnReturnMainMenu switches to the
                // desktop state.
                Sington<UIController>.Instance().GetView<HouseInfoEditorView>().RegistCancelExitCallBack(OnReturnMainMenu);
                StartCoroutine( ShowHouseInfoEditorView() );
            }
        }

		/// <summary>
		/// 2D视图关闭
		/// </summary>
		protected override void OnHide()
		{
			base.OnHide();

			// Selection is cleared and the side panels, alert image and undo history are torn
			// down, reversing what OnShow set up.
			ClearSelectState();
			Sington<UIHelper>.Instance().ShowDraw2DGlobalView(false);
			Sington<UIHelper>.Instance().Show2DSidePanelCtrlView(false);
            Sington<UIHelper>.Instance().ShowAlertImgView(false);
			ActionManager.Get(ActionType.AMT_2D).Clear(this.UpdateUndoRedo);

            // The current floor can be null here, so the check guards the cleanup. Rooms marked
            // for deletion are destroyed when the view closes.
            Floor flo = Sington<House>.Instance().GetCurrentFloor();
            if( flo != null )
            {
                flo.DestroyWillDeleteRooms();
            }
        }

        private IEnumerator ShowHouseInfoEditorView()
        {
            // Waits one frame, so the editor opens after OnShow and the view's own show handling
            // have finished.
            yield return null;
            Sington<UIHelper>.Instance().ShowHouseInfoEditorView(true);
        }

		/// <summary>
		/// Each wall-line button works like a radio choice. It sets the type, turns on only its own
		/// toggle, and turns off the other two and the hide-line toggle. Then it rebuilds the
		/// labels for that type.
		/// </summary>
		public void OnClickCenterWallLine(GameObject obj)
        {
			m_wallLineType = WallDesLineType.Center;
			
			m_tglCenter.GetComponent<Toggle>().isOn = true;
			m_tglInter.GetComponent<Toggle>().isOn = false;
			m_tglDivide.GetComponent<Toggle>().isOn = false;
			m_tglShowLine.GetComponent<Toggle>().isOn = false;
			
			Sington<DescribeManager>.Instance().UpdateSegDesByType(m_wallLineType);
		}

        private void OnReturnMainMenu()
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(DeskTopState), null);
        }

		/// <summary>
		/// Same pattern as OnClickCenterWallLine, for the Inter type.
		/// </summary>
		public void OnClickInterWallLine(GameObject obj)
		{
			m_wallLineType = WallDesLineType.Inter;
			
			m_tglCenter.GetComponent<Toggle>().isOn = false;
			m_tglInter.GetComponent<Toggle>().isOn = true;
			m_tglDivide.GetComponent<Toggle>().isOn = false;
			m_tglShowLine.GetComponent<Toggle>().isOn = false;
			
			Sington<DescribeManager>.Instance().UpdateSegDesByType(m_wallLineType);
		}

		/// <summary>
		/// Same pattern as OnClickCenterWallLine, for the Divide type.
		/// </summary>
		public void OnClickDivideWallLine(GameObject obj)
		{
			m_wallLineType = WallDesLineType.Divide;
			
			m_tglCenter.GetComponent<Toggle>().isOn = false;
			m_tglInter.GetComponent<Toggle>().isOn = false;
			m_tglDivide.GetComponent<Toggle>().isOn = true;
			m_tglShowLine.GetComponent<Toggle>().isOn = false;
			
			Sington<DescribeManager>.Instance().UpdateSegDesByType(m_wallLineType);
		}

		public void OnClickShowLine(GameObject obj)
		{
			// Hiding stores the current type so the next click can restore it. Example: with
			// Center active, one click sets temp to Center and the type to DontDisplay, and a
			// second click sets the type back to Center.
			if(m_wallLineType != WallDesLineType.DontDisplay)
			{
				m_tempWallDesLineType = m_wallLineType;
				m_wallLineType = WallDesLineType.DontDisplay;
			}
			else
			{
				m_wallLineType = m_tempWallDesLineType;
			}
			
			// All four toggles are recomputed from the type, so exactly one of them ends up on.
			m_tglShowLine.GetComponent<Toggle>().isOn	= m_wallLineType == WallDesLineType.DontDisplay;
			m_tglCenter.GetComponent<Toggle>().isOn		= m_wallLineType == WallDesLineType.Center;
			m_tglInter.GetComponent<Toggle>().isOn		= m_wallLineType == WallDesLineType.Inter;
			m_tglDivide.GetComponent<Toggle>().isOn		= m_wallLineType == WallDesLineType.Divide;

			// The labels are shown again before they are rebuilt: a hidden label's text is not
			// found for the divided lengths.
			Sington<DescribeManager>.Instance().ShowSegDescribe(m_wallLineType != WallDesLineType.DontDisplay);
			Sington<DescribeManager>.Instance().UpdateSegDesByType(m_wallLineType);
		}

        /// <summary>
        /// Called when divided lengths may have changed. It rebuilds labels only in Divide mode and
        /// does nothing in the other modes.
        /// </summary>
        public void UpdateDivideWallDesLine()
        {
            if (m_wallLineType == WallDesLineType.Divide)
            {
                Sington<DescribeManager>.Instance().UpdateSegDesByType(WallDesLineType.Divide);
            }
        }

		public override void OnRender()
		{
			// Nothing is drawn until the canvas exists.
			if( null == m_Canvas )
			{
				return;
			}
			// The grid needs ApplyModelChanged to have filled m_DrawLines first. The background
			// follows m_bDrawGrid alone and uses m_fTransparency.
			if( m_bGridInited && m_bDrawGrid )
			{
				DrawGrid();
			}
			if( m_bDrawGrid )
			{
				DrawBackground(m_fTransparency);
			}

			// Draw order sets the layering: rooms first, then walls and the items on walls, then
			// pillars and flues, and drag feedback on top.
			DrawRooms();
			DrawWalls();
			DrawWinDoors();
            DrawWallHole();
            DrawRail();
            DrawPillars();
            DrawFlues();

            DrawDraggedPoints();
            DrawDragingInnerLine();
            DrawDragInnerLine();

            // At most one drag preview is drawn each frame, chosen in this order: vertex drag,
            // window/door drag, pillar drag, flue creation. While a vertex operation is in measure
            // mode, none of these previews is drawn.
            if (Sington<OpVertexManager>.Instance().IsOperating() && (!Sington<OpVertexManager>.Instance().IsMeasure()))
            {
				DrawDragging();	
			}
			else if (Sington<OpVertexManager>.Instance().IsOperating() && Sington<OpVertexManager>.Instance().IsMeasure())
			{
				
			}
			else if(Sington<WinDoorOperation>.Instance().IsOperating())
			{
				DrawDraggingWinDoor();
			}
            else if(Sington<PillarOperation>.Instance().IsOperating())
                DrawDraggingPillar();
            else if(Sington<FlueOperation>.Instance().OnCreateFlue())
                Sington<FlueOperation>.Instance().DrawCreatingFlue(MeterToScreen);
			// Runs every frame after drawing, whatever preview was chosen.
			MultipleOperation();
		}

		public void ShowRoom(bool bShow)
		{
			// The room state flips only when the request differs from it and no window/door drag,
			// vertex drag or left press is active. A request made during a drag is dropped, not
			// queued.
			if( bShow != m_bRoomState && false == Sington<WinDoorOperation>.Instance().IsOperating() && false == Sington<OpVertexManager>.Instance().IsOperating() && !m_bLeftPressed)
			{
				m_bRoomState = !m_bRoomState;
			}
		}

		/// <summary>
		/// Reapplies the stored m_bShowRoom preference through ShowRoom's guards.
		/// </summary>
		public void GoToCurRoomState()
		{
			ShowRoom(m_bShowRoom);
		}

		public void DrawPure()
		{
			// m_bDrawForMap stays set only while this subset is drawn, and is cleared right after.
			// Grid, background, pillars, flues and drag previews are left out, and rooms are drawn
			// with false.
			m_bDrawForMap = true;
			DrawRooms(false);
			DrawWalls();
			DrawWinDoors();
			DrawWallHole();
            DrawRail();
			m_bDrawForMap = false;
		}
		
		public override void OnResolutionChanged(float width, float height)
		{
			// Only marks the model as changed; the grid geometry is not rebuilt in this method.
			m_Model.PostChanged();
		}

		public override void ApplyModelChanged()
		{
            // Grid lines run 50 grid cells each way from the pixel origin. For example, with 10 px
            // per grid, fLength is 500, so the horizontal axis runs from origin.x-500 to
            // origin.x+500.
            float fGrid = Draw2DModel.GetPixelPerGrid();
			float fLength = 50 * fGrid;
            Vector2 vCenter = Draw2DModel.GetPixelOrigin();


			Vector2 tickX	= new Vector2( fGrid, 0.0f);
			Vector2 tickY	= new Vector2( 0.0f, fGrid);

			Vector2 uBorder	= new Vector2( fLength, 0.0f);
			Vector2 vBorder = new Vector2( 0.0f, fLength);

			Vector2 leftUp		= vCenter - uBorder;
			Vector2 rightDown	= vCenter + vBorder;

			Vector2 rightUp		= vCenter + uBorder;
			Vector2 leftDown	= vCenter - vBorder;

			// Slot layout of m_DrawLines: 200 and 201 are the two centre axes. Slots 0 to
			// LINECOUNT-1 and LINECOUNT to 2*LINECOUNT-1 hold horizontal lines offset by +y and
			// -y. The vertical lines start at slot 100. The slots do not overlap only while
			// 2*LINECOUNT is at most 100.
			m_DrawLines[ 200 ]	= new ColorSegment2D( leftUp, rightUp, m_cMidGridColor);
			m_DrawLines[ 201 ]	= new ColorSegment2D( rightDown, leftDown, m_cMidGridColor);

			for( int i = 0; i < LINECOUNT; i++ )
			{
				// Line i sits i+1 grid cells from the axis. The axis itself is not repeated here.
				Vector2 ytick	= tickY * ( i + 1 );

				int id			= i + LINECOUNT;

				m_DrawLines[ i ]	= new ColorSegment2D( leftUp + ytick, rightUp + ytick, m_cGridColor);
				m_DrawLines[ id ]	= new ColorSegment2D( leftUp - ytick, rightUp - ytick, m_cGridColor);
			}
			
			int skip		= 100;
			for( int j = 0; j < LINECOUNT; j++ )
			{
				Vector2 xtick	= tickX * ( j + 1 );

				int idx			= j + skip;
				int id			= idx + LINECOUNT;

				// The vertical lines mirror the horizontal ones: slot 100+j is offset by -x and
				// slot 100+j+LINECOUNT by +x.
				m_DrawLines[idx]				= new ColorSegment2D( rightDown - xtick, leftDown - xtick, m_cGridColor);
				m_DrawLines[id]					= new ColorSegment2D( rightDown + xtick, leftDown + xtick, m_cGridColor);
			}

			// Set last, so OnRender draws the grid only after every slot has been filled.
			m_bGridInited = true;
		}

		public void OnTransparencyChangeValue( float value )
		{
			// Scales the slider value by 0.01. For example, 75 becomes 0.75.
			m_fTransparency = value * 0.01f;
		}

		public void OnFloorTransparencyChangeValue( float value )
		{
			// Same 0.01 scaling as OnTransparencyChangeValue, stored separately for floors.
			m_fFloorTransparency = value * 0.01f;
		}

        public override bool OnLButtonDown(Vector3 pos)
        {
            // A left press while the right or middle button is held is ignored. Every path returns
            // true.
            if (m_bRightPressed || m_bMiddlePressed)
            {
                return true;
            }

            // Click bookkeeping is recorded before the processing check, so m_bLeftPressed is set
            // even when the press is then rejected. ShowRoom reads that flag.
            m_bMouseMoved = false;
            m_bLeftPressed = true;
            m_vClick = pos;
            m_vCanvasCenter = Draw2DModel.GetPixelOrigin();


            Vector2 meterPos = ScreenToMeter(pos);
            if (IsMouseEventCanProcess(pos) == false)
            {
                return true;
            }
            // An inner-line operation waiting at its Begin point starts dragging on this press,
            // independent of the dispatch below.
            if (Sington<InnerLineOperation>.Instance().IsOperating() && ((DragPoint)(Sington<InnerLineOperation>.Instance().DragMode)) == DragPoint.Begin)
            {
                Sington<InnerLineOperation>.Instance().BeginDraging();
            }
            // A new action starts only when no window/door, vertex, pillar or circle operation is
            // already running. Otherwise the press only does the bookkeeping above.
            if (false == Sington<WinDoorOperation>.Instance().IsOperating() && false == Sington<OpVertexManager>.Instance().IsOperating() && false == Sington<PillarOperation>.Instance().IsOperating()
                && !Sington<CircleCurverOperation>.Instance().IsOperation)
            {
                if (DragMode.Pillar == m_eDragMode)     ////柱子
                {
                    OnLClickDownPillarOperation(meterPos);
                }
                else if (DragMode.Flue == m_eDragMode)
                {
                    OnLClickDownFlueOperation(meterPos);
                }
                else if (DragMode.DragItemCorner == m_eDragMode)
                {
                    OnLClickDownDragItemCornerOperation();
                }
                else if (DragMode.Corner == m_eDragMode)
                {
                    OnLClickDownCornerOperation();
                }
                else if (DragMode.WallHole == m_eDragMode || DragMode.Rail == m_eDragMode || DragMode.WinDoor == m_eDragMode)
                {
                    OnLClickDownWinDoorOperation(meterPos);
                }
                else if (DragMode.Wall == m_eDragMode)
                {
                    OnLClickDownWallOperation();
                }
                else if (DragMode.CircleCenterPoint == m_eDragMode)
                {
                    Sington<CircleCurverOperation>.Instance().BeginOperation(meterPos, Draw2DModel.GetSelectedWall());
                }
                else
                {
                    // Any other mode, such as an empty canvas, clears every selection.
                    OnLClickDownClearSelected();
                }
            }
            // Without Control, every mode except Room drops the multiple selection, so a plain
            // click starts a fresh selection.
            if(!m_IsPressControl && m_eDragMode != DragMode.Room)
            {
                Sington<Draw2DMultipleSelectedOperation>.Instance().ClearMultipleSelecteOperation();
            }
            return true;
        }

        private void OnLClickDownPillarOperation(Vector2 vMeterPos)
        {
            // Control toggles the hovered pillar in the multiple selection. Deselecting recomputes
            // the selection state, and selecting switches the operation type to Multiple. The
            // single-item selection is then cleared.
            Draw2DModel.ClearSelected();
            if(m_IsPressControl)
            {
                Pillar pillar = Draw2DModel.HoverObj as Pillar;
                if(pillar.IsSelected)
                {
                    pillar.IsSelected = false;
                    Sington<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                }
                else
                {
                    pillar.IsSelected = true;
                    Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                }
                OnLClickDownClearSelected();
            }
            else if(m_IsPressShift)
            {
                Pillar pillar = Draw2DModel.HoverObj as Pillar;
                // Shift starts a copy from the pressed point. A plain press starts a move. In both
                // cases capture is turned off on this view and the main bar while the operation
                // runs.
                Sington<PillarOperation>.Instance().BeginCopy(vMeterPos, pillar);
                EnableCapture(false);
                Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
                
            }else
            {
                Sington<PillarOperation>.Instance().Begin(EStructure2DOperation.Move, vMeterPos);
                EnableCapture(false);
                Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            }
        }

        private void OnLClickDownFlueOperation(Vector2 vMeterPos)
        {
            Draw2DModel.ClearSelected();
            Flue flueInfo = Draw2DModel.HoverObj as Flue;
            // Only acts when the hovered object is a Flue. Otherwise the press only clears the
            // selection.
            if (flueInfo != null)
            {
                if (m_IsPressControl)
                {
                    if (flueInfo.IsSelected)
                    {
                        flueInfo.IsSelected = false;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        flueInfo.IsSelected = true;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                    OnLClickDownClearSelected();
                }
                else if (m_IsPressShift)
                {
                    Sington<FlueOperation>.Instance().BeginCopy(vMeterPos, flueInfo);
                    EnableCapture(false);
                    Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);

                }
                else
                {
                    // Without a modifier the flue is selected, and capture is turned off as for
                    // the other operations.
                    Sington<FlueOperation>.Instance().SelectFlue(flueInfo);
                    EnableCapture(false);
                    Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
                }
            }
        }
        
        private void OnLClickDownDragItemCornerOperation()
        {
            // Drags one point of the selected item, the point the cursor hovers.
            Sington<WinDoorOperation>.Instance().BeginDragItemPoint(Draw2DModel.GetSelectedDragItem(), Draw2DModel.GetHoverDragItemPoint());
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
        }

        private void OnLClickDownCornerOperation()
        {
            Floor floorInfo = Sington<House>.Instance().GetCurrentFloor();

            Draw2DModel.ClearSelected();

			// The point drag reports back through OnFinishFloorDraw and the floor's
			// OnDragWallAndPoint. BeginCorner keeps the starting position of the vertex.
			Sington<OpVertexManager>.Instance().BeginDragPoint(Draw2DModel.GetHoverPoint(), OnFinishFloorDraw, floorInfo.OnDragWallAndPoint);
            EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            Draw2DModel.BeginCorner = new OperationVertex(Draw2DModel.GetHoverPoint().GetVector());
        }

        private void OnLClickDownWinDoorOperation(Vector2 vMeterPos)
        {
            Draw2DModel.ClearSelected();
            // A hovered wall hole is recorded as DragWallHole before any modifier branch runs,
            // including for Control and Shift presses.
            if (Draw2DModel.GetHoverDragItem() is WallHole)
            {
                Draw2DModel.DragWallHole = Draw2DModel.GetHoverDragItem() as WallHole;
            }
            // Control toggles whichever of the three item kinds is hovered, with the same
            // Multiple/update rule as pillars.
            if (m_IsPressControl)
            {
                if (Draw2DModel.GetHoverDragItem() is WinDoorBase)
                {
                    WinDoorBase windoor = Draw2DModel.GetHoverDragItem() as WinDoorBase;
                    if (windoor.IsSelected)
                    {
                        windoor.IsSelected = false;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        windoor.IsSelected = true;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                }
                else if (Draw2DModel.GetHoverDragItem() is WallHole)
                {
                    WallHole wallhole = Draw2DModel.GetHoverDragItem() as WallHole;
                    if (wallhole.IsSelected)
                    {
                        wallhole.IsSelected = false;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        wallhole.IsSelected = true;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                }
                else if (Draw2DModel.GetHoverDragItem() is Rail)
                {
                    Rail rail = Draw2DModel.GetHoverDragItem() as Rail;
                    if (rail.IsSelected)
                    {
                        rail.IsSelected = false;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                    }
                    else
                    {
                        rail.IsSelected = true;
                        Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                    }
                }
                OnLClickDownClearSelected();
            }
            else if (m_IsPressShift)
            {
                // Shift copies the hovered item. Windows and doors are copied as objects. Wall
                // holes and rails are copied from their drag info, carrying the convex flag or the
                // upper wall height, together with the floor that owns their wall.
                if (Draw2DModel.GetHoverDragItem() is WinDoorBase)
                {
                    WinDoorBase windoor = Draw2DModel.GetHoverDragItem() as WinDoorBase;
                    Sington<WinDoorOperation>.Instance().BeginCopyWindoor(windoor);

                }
                else if (Draw2DModel.GetHoverDragItem() is WallHole)
                {
                    WallHole wallHole = Draw2DModel.GetHoverDragItem() as WallHole;
                    Drag2DInfo dfInfo = wallHole != null? wallHole.GetDragInfo():null;
                    dfInfo.m_bConvex = wallHole.IsConvex();
                    Floor floorInfo = wallHole.GetOwner<Wall>().GetOwner<Floor>();
                    Sington<WinDoorOperation>.Instance().BeginCopyDraggableItem(dfInfo, floorInfo);
                }
                else if(Draw2DModel.GetHoverDragItem() is Rail)
                {
                    Rail rail = Draw2DModel.GetHoverDragItem() as Rail;
                    Drag2DInfo dfInfo = rail != null ? rail.GetDragInfo() : null; ;
                    Floor floorInfo = rail.GetOwner<Wall>().GetOwner<Floor>();
                    dfInfo.m_upWallHeight = rail.GetUpWallHeight();
                    Sington<WinDoorOperation>.Instance().BeginCopyDraggableItem(dfInfo, floorInfo);
                }
                EnableCapture(false);
                Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            }
            else
            {
                // A plain press drags the hovered item from the pressed point in metres.
                Sington<WinDoorOperation>.Instance().BeginDragDraggableItem(Draw2DModel.GetHoverDragItem(), vMeterPos);
                EnableCapture(false);
                Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
            }
        }

        private void OnLClickDownWallOperation()
        {
            Floor floorInfo = Sington<House>.Instance().GetCurrentFloor();

            Draw2DModel.ClearSelected();
            // Control toggles the hovered wall in the multiple selection. A plain press drags the
            // wall segment with the same callbacks as a corner drag, and records the starting
            // segment in BeginSegment.
            if (m_IsPressControl)
            {
                if (Draw2DModel.GetHoverWall().IsSelected)
                {
                    Draw2DModel.GetHoverWall().IsSelected = false;
                    Sington<Draw2DMultipleSelectedOperation>.Instance().UpdateMultipleSelectedState();
                }
                else
                {
                    Draw2DModel.GetHoverWall().IsSelected = true;
                    Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.Multiple;
                }
                OnLClickDownClearSelected();
            }
            else
            {
                Sington<OpVertexManager>.Instance().BeginDragLine(Draw2DModel.GetHoverWall().GetSegment(), OnFinishFloorDraw, floorInfo.OnDragWallAndPoint);
                EnableCapture(false);
                Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);
                Draw2DModel.BeginSegment = Draw2DModel.GetHoverWall().GetSegment();
            }
        }
        
        private void OnLClickDownClearSelected()
        {
            // Clears the hover object and the flue and pillar selections. m_bIsMultipleSelected
            // stays true until OnLButtonUp resets it, and the right-click menu is set to None.
            Draw2DModel.ClearSelected();
            Draw2DModel.HoverObj = null;
            Sington<FlueOperation>.Instance().ClearSelected();
            Sington<PillarOperation>.Instance().ClearSelected();
            m_bIsMultipleSelected = true;
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // The multiple-selection reset runs before the right/middle check, so it happens on
            // every release. The operation type drops to None only when nothing is multi-selected
            // and Control is up.
            m_bIsMultipleSelected = false;
            Vector2 vMeterPos = ScreenToMeter(pos);

			if(!Sington<Draw2DMultipleSelectedOperation>.Instance().HasMultipleObj() && !m_IsPressControl)
				Sington<Draw2DMultipleSelectedOperation>.Instance().OperationType = Draw2DMultipleSelectedOperation.MultipleOperationType.None;
			if (m_bRightPressed || m_bMiddlePressed)
            {
                return true;
            }

            if (IsMouseEventCanProcess(pos))
            {
                
                // A vertex operation or an inner-line drag is finished first, and only when the
                // event can be processed.
                if (Sington<OpVertexManager>.Instance().IsOperating())
                {
                    OnLClickUpOpVertexOperation(vMeterPos);
                }
                else if(Sington<InnerLineOperation>.Instance().IsOperating())
                {
                    Sington<InnerLineOperation>.Instance().FinishDragging();
                }
            }
            // The click state is cleared on every release that gets past the right/middle check,
            // even a rejected one.
            m_vClick							= Vector2.zero;
			m_bLeftPressed						= false;
            
            // A release with no mouse movement and no running operation is a click. On the canvas
            // it runs the canvas action, and in Room mode it selects the room under the cursor, if
            // there is one.
            if (false == Sington<PillarOperation>.Instance().IsOperating() && false == Sington<WinDoorOperation>.Instance().IsOperating() && false == Sington<OpVertexManager>.Instance().IsOperating() && !Sington<FlueOperation>.Instance().IsOperating() && false == m_bMouseMoved)
            {
                switch (m_eDragMode)
                {
                    case DragMode.Canvas:           
                        OnLClickUpCanvasOperation();
                        break;
                    case DragMode.Room:
                        Room roomInfo = GetHoverOnRoom(vMeterPos);
                        if (roomInfo != null)
                        {
                            OnLClickUpRoomOperation(roomInfo);
                        }
                        break;
                }
            }
            // Then the one remaining active operation is ended, checked in this order:
            // window/door, pillar, circle, flue. Ending a pillar operation clears the flue
            // selection, and ending a flue operation clears the pillar selection.
            if (Sington<WinDoorOperation>.Instance().IsOperating())
            {
                OnLClickUpWinDoorOperation(pos);
            }
            else if (Sington<PillarOperation>.Instance().IsOperating())
            {
                Sington<FlueOperation>.Instance().ClearSelected();
                OnLClickUpPillarOperation(pos);
            }
            else if (Sington<CircleCurverOperation>.Instance().IsOperation)
            {
                Sington<CircleCurverOperation>.Instance().EndOPeration(vMeterPos);
            }
            else if (Sington<FlueOperation>.Instance().IsOperating())
            {
                Sington<PillarOperation>.Instance().ClearSelected();
                OnLClickUpFlueOperation(pos);
            }
			// Room edit boxes are hidden after every release that reaches this point.
			Sington<DescribeManager>.Instance().OnHideRoomEdits(false);  // 房间编辑框消失
            return true;
        }
        
        private void OnLClickUpSelectedSingleRoom(Room selecteRoom)
        {
            // Marks the room as both clicked and selected, loads it into the house settings panel,
            // opens that panel and the fast material view, and sets the right-click menu to Room.
            Draw2DModel.SetClickRoom(selecteRoom);
            Draw2DModel.SetSelectedRoom(selecteRoom);
            Sington<UIController>.Instance().GetView<HouseSettingView>().InitData(selecteRoom);
            Sington<UIHelper>.Instance().ShowHouseSettingPanel(true);
            Sington<UIHelper>.Instance().ShowFastMatWebView(true);
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.Room);
        }

        private void OnLClickUpOpVertexOperation(Vector2 vMeterPos)
        {
            // Capture is given back only for drags of existing geometry. While a new line, polygon
            // or measurement is being drawn it stays off, because drawing continues after release.
            if (!Sington<OpVertexManager>.Instance().IsDrawNewLine() && !Sington<OpVertexManager>.Instance().IsDrawNewPolygon() && !Sington<OpVertexManager>.Instance().IsDrawMeasure())
            {
                EnableCapture(true);
                Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
                // A release without movement selects instead. In Corner mode it selects the
                // hovered point. Otherwise it selects the hovered wall, stores the click position
                // and opens a freshly reset wall edit box.
                if (false == m_bMouseMoved)
                {
                    if (DragMode.Corner == m_eDragMode)
                    {
                        RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
                        Draw2DModel.SetSelectedPoint(Draw2DModel.GetHoverPoint());
                    }
                    else
                    {
                        Draw2DModel.SetSelectedWall(Draw2DModel.GetHoverWall());
                        Draw2DModel.SelectSegmentInitPos = vMeterPos;
                        RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.Wall);
                        Sington<UIHelper>.Instance().ShowWallEditBox(true);
                        Sington<UIController>.Instance().GetView<WallEditView>().ResetData();
                    }
                }
                else
                {
                    // After a moved drag, the wall edit box closes unless the hovered wall is the
                    // selected wall.
                    if (null == Draw2DModel.GetHoverWall() || Draw2DModel.GetSelectedWall() != Draw2DModel.GetHoverWall())
                    {
                        Sington<UIHelper>.Instance().ShowWallEditBox(false);
                    }
                }
            }
            // The vertex operation is finished in every case, after the selection changes above.
            Sington<OpVertexManager>.Instance().FinishDragging();
        }

        private void OnLClickUpWinDoorOperation(Vector2 pos)
        {
            // A moved drag of an existing item ends with false, then selects the hovered item and
            // shows its panel at the release point.
            if (Sington<WinDoorOperation>.Instance().IsDragginItem() && m_bMouseMoved == true)
            {
                Sington<WinDoorOperation>.Instance().EndOperation(false);
                RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
                Draw2DModel.SetSelectedDragItem(Draw2DModel.GetHoverDragItem());
                ShowWindoorRightPanel(pos);
            }
            else if (Sington<WinDoorOperation>.Instance().IsDragginItem() == false || m_bMouseMoved == true)
            {
                Sington<WinDoorOperation>.Instance().EndOperation(false);
                Draggable2DItem newDragItem = Sington<WinDoorOperation>.Instance().GetNewDragItem();
                if (newDragItem != null)
                {
                    Draw2DModel.SetSelectedDragItem(newDragItem);
                    ShowWindoorRightPanel(pos);
                }
            }
            else if (Sington<WinDoorOperation>.Instance().IsDragginItem() == true)
            {
                Draw2DModel.SetSelectedDragItem(Draw2DModel.GetHoverDragItem());
                ShowWindoorRightPanel(pos);
                Sington<WinDoorOperation>.Instance().EndOperation(true);
            }
            else
            {
                Sington<WinDoorOperation>.Instance().EndOperation(true);
            }
            // Capture is turned back on for both views after every branch.
            EnableCapture(true);
            Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(true);
        }
    }
}
