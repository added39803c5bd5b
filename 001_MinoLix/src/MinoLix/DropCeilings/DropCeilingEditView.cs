/*
 * Runs a two-stage 2D editor for a room's drop ceilings. In select mode it draws the whole current
 * floor and lets the user hover and click a room. In edit mode it draws only that room and drives
 * the shared DropCeilOpera instance to draw lines, rectangles and circles and to drag segments,
 * vertices and curves. Each frame, Tick sorts what is under the cursor into m_eDragModel and the
 * view model's hover state. The mouse handlers read that state to begin, update and finish
 * operations, and OnRenderUI and OnRender draw through MeterToScreen. Undo and redo go through the
 * drop-ceiling action manager, and a snapshot taken on entering edit mode lets unsaved changes be
 * rolled back on exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using PritaDex.OM.GPCWrapper;
using MinoLix.Game.WinDoor;
using MinoLix.Game.States;
using PritaDex.Utility;
using MinoLix.StatMgr;
using MinoLix.Draw2D;
using MinoLix.Tool;
using MinoLix.Game.RightMenu;
using MinoLix.OM;
using MinoLix.DescribeMgr;
using MessageColor = MinoLix.HUD.MessageColor;

namespace MinoLix.DropCeilings
{
    public class DropCeilingEditView : ViewPresenter
    {
        /// <summary>
        /// Colours for walls, ceiling segments, selection fills and borders, hover dots and
        /// alignment lines; the lamp variants are used wherever a ceiling or the current drawing
        /// has IsAttachLamp set.
        /// </summary>
        private Color m_cWallLineColor = new Color32(102, 102, 102, 255);
        private Color m_cAdsorbLineColor = Color.green;
        private Color m_cNormalWallColor = new Color32(188, 188, 188, 255);
        private Color m_cMainWallColor = Color.black;
        private Color m_cSpecialWallColor = Color.white;
        private Color m_cSeletedCeilColor = new Color32(230, 240, 255, 255);
        private Color m_cSeletedLampCeilColor = new Color32(200, 200, 230, 255);
        private Color m_cHoverPointColor = new Color32(70, 80, 230, 255);
        private Color m_cAlignLine = new Color32(0, 255, 0, 170);
        private Color m_cDropCeilSegColor = Color.black;
        private Color m_cDropCeilLampSegColor = new Color32(253, 186, 26, 255);
        private Color m_cHoverDropCeilBorderColor = new Color32(70, 80, 230, 255);
        private Color m_cDescribeColor = new Color32(172, 171, 171, 255);
        private Color m_cWiredDropCeilBorderColor = new Color32(214, 176, 112, 255);
        private Color m_cWirelessDropCeilBorderColor = new Color32(68, 136, 225, 255);
        /// <summary>
        /// Target scale computed by SetScaleSize, already divided by
        /// DefaultProperty.PIXEL_PER_METER so it is in the same units as the model's pixel scale.
        /// </summary>
        private float m_fScale = 1f;
        /// <summary>
        /// Offset passed to every WallSegmentDescribe built in OnRefreshDropCeilSegmentDes, placing
        /// the dimension lines relative to their ceiling segments.
        /// </summary>
        private float m_fDistance = -0.15f;
        /// <summary>
        /// Minimum circle radius in meters. New circles and dragged curves draw gray only when
        /// their radius exceeds it and red otherwise, and a curve drag is applied on release only
        /// above it.
        /// </summary>
        private float m_ValideRadius = 0.35f;

        /// <summary>
        /// Scene references assigned in the inspector; PostInit subscribes to their click and hover
        /// events, so all of them must be set.
        /// </summary>
        [SerializeField]
        private GameObject m_RoomSelectPanel;
        [SerializeField]
        private GameObject m_BtnEnter;
        [SerializeField]
        private GameObject m_BtnCancel;
        [SerializeField]
        private GameObject m_MenuBarPanel;
        [SerializeField]
        private GameObject m_BtnUndo;
        [SerializeField]
        private GameObject m_BtnRedo;
        [SerializeField]
        private GameObject m_BtnExit;
        [SerializeField]
        private GameObject m_BtnClear;
        [SerializeField]
        private GameObject m_BtnSave;
        [SerializeField]
        private GameObject m_BtnShow;
        [SerializeField]
        private GameObject m_ShowListPanel;
        [SerializeField]
        private GameObject m_TglShowDescribe;
        [SerializeField]
        private GameObject m_BtnGenerateListing;
        [SerializeField]
        private GameObject m_BtnPreviewMode;
        [SerializeField]
        private GameObject m_BtnSelectArea;
        /// <summary>
        /// Parallel arrays: item i is moved to the anchored position of element i in one of the two
        /// layout arrays, so both must be at least as long as m_ListPanelItems.
        /// </summary>
        [SerializeField]
        private GameObject[] m_ListPanelItems;
        [SerializeField]
        private GameObject[] m_ListPanelItemsPosFullScreen;
        [SerializeField]
        private GameObject[] m_ListPanelItemsPosNotFull;

        /// <summary>
        /// Raised by OnShow, OnEnterEditView and OnResolutionChanged, and consumed by the next
        /// render pass of the current mode, so the view is refit exactly once after each of those
        /// events.
        /// </summary>
        private bool m_bAdjustToCenter;
        private DropCeilingEditModel m_viewModel;
        private GameObject m_DrawPanel;
        /// <summary>
        /// Current stage: OP_Select draws in OnRenderUI and picks rooms in Tick; OP_Edit draws in
        /// OnRender and handles ceiling editing.
        /// </summary>
        private Operation m_eOper;
        /// <summary>
        /// Button-held flags set in the Down handlers and cleared in the Up handlers; a held right
        /// button makes OnMouseMove and OnLButtonUp return early.
        /// </summary>
        private bool m_bLPress;
        private bool m_bRPress;
        private bool m_bMPress;
        /// <summary>
        /// Anchor for middle-button panning: the press position and the pixel origin at that
        /// moment, so DragCanvas can offset from a fixed start instead of accumulating per-move
        /// deltas.
        /// </summary>
        private Vector2 m_vMClick = Vector2.zero;
        /// <summary>
        /// What the cursor is over or what is being created. Tick rewrites it unless a new line,
        /// rectangle or circle is being drawn, and the button handlers branch on it.
        /// </summary>
        private DragModel m_eDragModel;
        /// <summary>
        /// Refreshed every Tick in edit mode. Drag updates in OnMouseMove run only while it is
        /// true, and dashed creation lines turn red while it is false.
        /// </summary>
        private bool m_bIsHoverSelectedRoom;
        private Vector2 m_vCanvasCenter = Vector2.zero;
        /// <summary>
        /// Height and describe toggles handed in through SetShow; DrawDropCeils and
        /// ShowDropCeilDescribe read them every edit frame, so SetShow has to run before edit mode
        /// renders.
        /// </summary>
        private Toggle m_ToggleShowHeight;
        private Toggle m_ToggleShowDescribe;
        /// <summary>
        /// Invoked at the end of OnShow after the reset to select mode, which lets GotoEditView
        /// queue a jump straight into edit mode; OnEnterEditView and OnClickSelectDrawArea set it
        /// back to null.
        /// </summary>
        private ShowCallBack m_ShowCallBack;
        /// <summary>
        /// Set by SetOrigionClickRoom. While it is true, OnEnterEditView does not retake the
        /// snapshot or clear history, and OnHide also clears the 3D action history.
        /// </summary>
        private bool m_bIsComeFromDrawMode;
        /// <summary>
        /// Set only when leaving for the 3D preview; OnHide then keeps the undo history and
        /// temporary save so editing can resume.
        /// </summary>
        private bool m_bIsGotoPreviewMode;
        /// <summary>
        /// True after returning to room selection from edit mode; the cancel button then re-enters
        /// editing of the room still held as the operated room instead of leaving for 3D.
        /// </summary>
        private bool m_bIsComeFromSelectArea;
        /// <summary>
        /// Snapshot lists filled together by TempSaveCurrentData; index i in all three belongs to
        /// the same ceiling, and RecoverSaveData relies on that alignment.
        /// </summary>
        private List<DropCeiling> m_lstDropCeilings = new List<DropCeiling>();
        private List<float> m_lstDropCeilDesData = new List<float>();
        private List<bool> m_lstDropCeilLamp = new List<bool>();
        /// <summary>
        /// Deep copy of the room's drop-ceiling layer taken at the last snapshot; RecoverSaveData
        /// installs this object back into the room.
        /// </summary>
        private OperationLayer m_layer;
        private Color32 m_colRoomSelected = new Color32(0, 122, 204, 200);
        private Color32 m_colRoomHover = new Color32(88, 168, 243, 200);
        /// <summary>
        /// Colour given to every segment dimension created in OnRefreshDropCeilSegmentDes.
        /// </summary>
        private Color32 col = new Color32(127, 127, 127, 255);
        /// <summary>
        /// Texture coordinates in the same corner order DrawCrossHair adds vertices: bottom-left,
        /// top-left, top-right, bottom-right.
        /// </summary>
        private List<Vector2> m_crossUV = new List<Vector2>()
        {
            new Vector2(0f, 0f),
            new Vector2(0f, 1f),
            new Vector2(1f, 1f),
            new Vector2(1f, 0f)
        };

        public delegate void ShowCallBack();
        /// <summary>
        /// Casts the model once and binds every button. The draw panel is looked up by its child
        /// name under the room panel, so that child must exist or the lookup throws.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_viewModel = m_Model.Cast<DropCeilingEditModel>();
            m_DrawPanel = m_RoomSelectPanel.transform.Find("DrawBG").gameObject;

            UIEventListener.Get(m_BtnCancel).onClick = OnClickBtnCancel;
            UIEventListener.Get(m_BtnEnter).onClick = OnClickBtnEnter;
            UIEventListener.Get(m_BtnExit).onClick = OnClickExit;

            // 菜单栏点击
            UIEventListener.Get(m_BtnClear).onClick = OnClickClear;
            // Each menu button gets a click handler plus enter and exit handlers that show and
            // hide a tooltip image.
            UIEventListener.Get(m_BtnClear).onEnter = OnEnterClear;
            UIEventListener.Get(m_BtnClear).onExit = OnExitClear;

            UIEventListener.Get(m_BtnSave).onClick = OnClickDoSave;
            UIEventListener.Get(m_BtnSave).onEnter = OnEnterDoSave;
            UIEventListener.Get(m_BtnSave).onExit = OnExitDoSave;

            UIEventListener.Get(m_BtnUndo).onClick = OnClickUndo;
            UIEventListener.Get(m_BtnUndo).onEnter = OnEnterUndo;
            UIEventListener.Get(m_BtnUndo).onExit = OnExitUndo;

            UIEventListener.Get(m_BtnRedo).onClick = OnClickRedo;
            UIEventListener.Get(m_BtnRedo).onEnter = OnEnterRedo;
            UIEventListener.Get(m_BtnRedo).onExit = OnExitRedo;

            // 结构展示列表
            UIEventListener.Get(m_BtnShow).onEnter = OnShowListPanel;
            // Leaving the show button runs an empty handler, so the list panel is not hidden from
            // here.
            UIEventListener.Get(m_BtnShow).onExit = OnHideListPanel;
            UIEventListener.Get(m_TglShowDescribe).onClick = OnClickShowDescribe;

            // 生成清单
            UIEventListener.Get(m_BtnSelectArea).onClick = OnClickSelectDrawArea;
            UIEventListener.Get(m_BtnPreviewMode).onClick = OnClickBtnPreviewMode;
            UIEventListener.Get(m_BtnGenerateListing).onClick = OnClickBtnGenerateListing;
        }

        /// <summary>
        /// Always resets to room selection: clears hover and click rooms, disables Enter, hides the
        /// menu bar and refreshes undo and redo. Screens wider than 1680 pixels get the full-screen
        /// menu layout; for example, 1920 picks the wide positions and 1600 the narrow ones.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            Sington<UIHelper>.Instance().ShowDropCeilWebView(false);
            
            m_viewModel.SetHoverRoom(null);
            m_viewModel.SetClickRoom(null);
            m_viewModel.RestoreIndex = 0;
            m_bIsComeFromDrawMode = false;
            m_bIsGotoPreviewMode = false;
            m_bAdjustToCenter = true;
            m_eOper = Operation.OP_Select;
            m_RoomSelectPanel.SetActive(true);
            DisableEnterBtn();
            m_MenuBarPanel.SetActive(false);
            UpdateUndoRedoBtn();
            if (Screen.width > 1680)
            {
                ChangeMenuSpacing(true);
            }
            else
            {
                ChangeMenuSpacing(false);
            }

            // Runs last so a queued callback, such as the pair set by GotoEditView, can move
            // straight from this fresh select state into edit mode.
            if (m_ShowCallBack != null)
            {
                m_ShowCallBack();
            }

        }

        protected override void OnHide()
        {
            base.OnHide();

            // Hides the length input and web view and drops any selection first, whatever the
            // destination.
            Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
            Sington<UIHelper>.Instance().ShowDropCeilWebView(false);
            ClearSelectDropInfo();
            // Going to the 3D preview keeps history and the temp save so the user can come back;
            // any other exit discards both.
            if (!m_bIsGotoPreviewMode)// 非跳转三维预览页面，则数据清空
            {
                // Action 
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).Clear(UpdateUndoRedoBtn);
                Sington<DropCeilingXmlDocOperation>.Instance().ClearTempSave();
                if (m_bIsComeFromDrawMode)
                {
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_3D).Clear(null);
                }
            }
        }

        /// <summary>
        /// Select mode draws on the UI pass: refits the floor into the draw panel once, then draws
        /// room highlights, walls and doors and windows for the whole floor.
        /// </summary>
        public override void OnRenderUI()
        {
            base.OnRenderUI();
            if (Operation.OP_Select == m_eOper)
            {
                if (m_bAdjustToCenter)
                {
                    AdjustToPanelCenter(m_DrawPanel);
                    m_bAdjustToCenter = false;
                }
                DrawRooms();
                DrawWalls();
                DrawWinDoors();
            }
        }

        /// <summary>
        /// Edit mode draws the room, its walls, its doors and windows, the ceilings, describes and
        /// the hovered vertex. Creation previews are added while a draw mode is active, and curve
        /// handles when a curve is selected.
        /// </summary>
        public override void OnRender()
        {
            base.OnRender();
            // 特殊显示（三维和其他模块切出到二维模块）
            if (Operation.OP_Edit == m_eOper)
            {
                if (m_bAdjustToCenter)
                {
                    AdjustToScreenCenter();
                    m_bAdjustToCenter = false;
                }
                DrawRooms(m_viewModel.GetDrawRooms());
                DrawWalls(m_viewModel.GetDrawWalls());
                DrawWinDoors(m_viewModel.GetDrawWindoors());
                DrawDropCeils();
                ShowDropCeilDescribe(true);
                DrawPoint();

                if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine ||
                    Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect ||
                Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawCircle)
                {
                    // Crosshair, alignment lines and dashed previews appear only while a creation
                    // is pending; the polyline of points already placed is drawn in every draw
                    // mode.
                    if (DragModel.DM_NewLine == m_eDragModel || DragModel.DM_NewRect == m_eDragModel || DragModel.DM_NewCircle == m_eDragModel)
                    {
                        DrawDraggingPoint();
                        DrawCreatingDashLine();
                    }
                    DrawDragLine();
                }

                // draw ctrl point
                Curver curver = m_viewModel.GetSelectedCurver();
                if (curver != null)
                {
                    // The control-point handle is drawn for any selected curve; the full radius
                    // circle only while it is being dragged.
                    DrawCurverCtrlPoint(MeterToScreen(curver.GetControlPoint()), MeterToScreen(curver.CenterPoint));
                }

                // draw circle
                if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver && curver != null)
                {
                    DrawCircle(curver);
                }
            }
        }

        /// <summary>
        /// Clears hover state first, then re-derives it from the mouse position, so every hover set
        /// by the checks below is valid for this frame only.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            Vector2 pos = Sington<InputController>.Instance().GetMousePos();
            m_viewModel.ClearHover();
            switch (m_eOper)
            {
                case Operation.OP_Edit:
                    // While creating a shape the drag model stays fixed. Otherwise the checks run
                    // in priority order: curve, vertex, line, ceiling, empty canvas. A segment on
                    // a curve therefore counts as a curve, not a plain line. If a non-None
                    // operation is running and nothing matches, the previous value is kept.
                    if (m_eDragModel != DragModel.DM_NewLine && m_eDragModel != DragModel.DM_NewRect && m_eDragModel != DragModel.DM_NewCircle)
                    {
                        Segment outSeg = null;
                        if (isHoverCurver(pos))
                        {
                            m_eDragModel = DragModel.DM_Curver;
                        }
                        else if (IsHoverOnCorner(pos))
                        {
                            m_eDragModel = DragModel.DM_Point;
                        }
                        else if (IsHoverOnLine(pos, out outSeg))
                        {
                            m_eDragModel = DragModel.DM_Line;
                        }
                        else if (IsHoverOnDropCeil(pos))
                        {
                            m_eDragModel = DragModel.DM_DropCeiling;
                        }
                        else if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_None)
                        {
                            m_eDragModel = DragModel.DM_Canvas;
                        }
                    }

                    // The result drives whether drags are applied in OnMouseMove and the colour of
                    // creation lines.
                    if (IsHoverOnSelectedRoom(pos))
                    {
                        m_bIsHoverSelectedRoom = true;
                        return;
                    }
                    m_bIsHoverSelectedRoom = false;
                    break;
                case Operation.OP_Select:
                    // In select mode only the room hover is tracked; the clicked room is set later
                    // in OnLButtonDown from this hover.
                    if (IsHoverOnRoom(pos))
                    {
                        m_eDragModel = DragModel.DM_Room;
                        return;
                    }
                    break;
            }
        }

        #region hover 相关
        /// <summary>
        /// Converts the cursor to meters and returns the first layer segment within 0.001 m. It
        /// wraps that segment in a new DropCeilLine set as the hover line, or sets the hover line
        /// to null. It reads the clicked room, so one must be set.
        /// </summary>
        private bool IsHoverOnLine(Vector2 vPos, out Segment seg)
        {
            seg = null;
            Room room = m_viewModel.GetClickRoom();
            Vector2 pos = ScreenToMeter(vPos);
            List<Segment> outerSegment = room.GetDropCeilsLayer().GetLayerSegmentList();
            for (int i = 0; i < outerSegment.Count; i++)
            {
                if (CGMath.IsPointOnSegment(outerSegment[i].GetStart().GetVector(), outerSegment[i].GetEnd().GetVector(), pos, 0.001f))
                {
                    DropCeilLine line = new DropCeilLine(room);
                    line.Init(outerSegment[i], room.GetDropCeilsLayer());
                    m_viewModel.SetHoverLine(line);
                    seg = outerSegment[i];
                    return true;
                }
            }
            m_viewModel.SetHoverLine(null);

            return false;
        }

        /// <summary>
        /// 主要是处理hover curver的高亮和curver控制点
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        private bool isHoverCurver(Vector2 vPos)
        {
            Segment seg = null;
            Room room = m_viewModel.GetClickRoom();
            List<Segment> outerSegment = room.GetDropCeilsLayer().GetLayerSegmentList();
            // seg is left null when no layer segment is under the cursor, which sends control to
            // the point-proximity branch.
            IsHoverOnLine(vPos, out seg);
            List<DropCeilLine> hoverLines = new List<DropCeilLine>();
            if (seg != null)
            {
                List<Curver> curvers = room.GetDropCeilsLayer().GetCurvers();
                for (int i = 0; i < curvers.Count; i++)
                {
                    if (curvers[i].IsSegmentOn(seg))
                    {
                        if (curvers[i] != m_viewModel.GetSelectedCurver())
                        {
                            List<Segment> arrSegs = room.GetSegmentFromCurver(curvers[i], outerSegment);
                            for (int j = 0; j < arrSegs.Count; j++)
                            {
                                DropCeilLine line = new DropCeilLine(room);
                                line.Init(arrSegs[j], room.GetDropCeilsLayer());
                                hoverLines.Add(line);
                            }
                            m_viewModel.SetHoverCurverLine(hoverLines);
                            m_viewModel.SetCurver(curvers[i]);
                        }
                        
                        return true;
                    }
                }
            }
            else
            {
                if (CheckAllOnCurverPoint(vPos))
                {
                    List<Curver> curvers = room.GetDropCeilsLayer().GetCurvers();
                    for (int i = 0; i < curvers.Count; i++)
                    {
                        if (IsOnCurverPoint(curvers[i].CurverPoints, vPos))
                        {
                            if (curvers[i] != m_viewModel.GetSelectedCurver())
                            {
                                List<Segment> arrSegs = room.GetSegmentFromCurver(curvers[i], outerSegment);
                                for (int j = 0; j < arrSegs.Count; j++)
                                {
                                    DropCeilLine line = new DropCeilLine(room);
                                    line.Init(arrSegs[j], room.GetDropCeilsLayer());
                                    hoverLines.Add(line);
                                }
                                m_viewModel.SetHoverCurverLine(hoverLines);
                                m_viewModel.SetCurver(curvers[i]);
                            }
                            return true;
                        }
                    }
                }
            }
            // No curve matched: the hover lines become an empty list and the hover curve is
            // cleared.
            m_viewModel.SetHoverCurverLine(hoverLines);
            m_viewModel.SetCurver(null);

            return false;
        }

        /// <summary>
        /// Only meaningful once a curve is selected (DM_Curver). The cursor must be within 0.08 m
        /// of its control point; at 100 pixels per meter that is an 8-pixel radius.
        /// </summary>
        private bool IsHoverCurverCtrlPoint(Vector2 vPos)
        {
            if (m_eDragModel == DragModel.DM_Curver)
            {
                Curver curver = m_viewModel.GetSelectedCurver();
                if (curver != null)
                {
                    if (CGMath.VectorSize(ScreenToMeter(vPos) - curver.GetControlPoint()) < 0.08f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // 获取所有curver的顶点
        private List<Vector2> GetAllCurverVertex()
        {
            Room room = m_viewModel.GetClickRoom();
            List<Vector2> vecAll = new List<Vector2>();
            List<Curver> curvers = room.GetDropCeilsLayer().GetCurvers();
            for (int i = 0; i < curvers.Count; i++)
            {
                vecAll.AddRange(curvers[i].CurverPoints);
            }
            return vecAll;
        }

        /// <summary>
        /// Returns true when the cursor, converted to meters, is closer than 0.08 m to any of the
        /// given points.
        /// </summary>
        private bool IsOnCurverPoint(List<Vector2> lstVec2, Vector2 point)
        {
            Vector2 pos = ScreenToMeter(point);
            for (int i = 0; i < lstVec2.Count; i++)
            {
                if(CGMath.VectorSize(pos - lstVec2[i]) < 0.08f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cheap pre-check over all curves, so isHoverCurver only runs its per-curve loop when some
        /// curve point is near the cursor.
        /// </summary>
        private bool CheckAllOnCurverPoint(Vector2 point)
        {
            List<Curver> curvers = m_viewModel.GetClickRoom().GetDropCeilsLayer().GetCurvers();
            for (int i = 0; i < curvers.Count; i++)
            {
                if (IsOnCurverPoint(curvers[i].CurverPoints, point))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 判断是否是curver的顶点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsCurverPoint(Vector2 point)
        {
            List<Vector2> vertex = GetAllCurverVertex();
            for (int i = 0; i < vertex.Count; i++)
            {
                if (CGMath.IsZeroVector2(point - vertex[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests the operated room's ceilings in list order with a 0.0001 tolerance; the first
        /// ceiling containing the point becomes the hover ceiling, so overlapping ceilings resolve
        /// to the earlier one.
        /// </summary>
        private bool IsHoverOnDropCeil(Vector2 pos)
        {
            List<DropCeiling> dropCeilings = m_viewModel.GetCurOpeRoom().GetDropCeils();
            Vector2 pt = ScreenToMeter(pos);
            for (int i = 0; i < dropCeilings.Count; i++)
            {
                if (dropCeilings[i].IsPointInDropCeil(pt, 0.0001f))
                {
                    m_viewModel.SetHoverDropCeil(dropCeilings[i]);
                    return true;
                }
            }
            m_viewModel.SetHoverDropCeil(null);
            return false;
        }

        /// <summary>
        /// Scan-line test over the current floor's rooms; the first room containing the point is
        /// the hover room.
        /// </summary>
        private bool IsHoverOnRoom(Vector2 vPos)
        {
            List<Room> rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            Vector2 pt = ScreenToMeter(vPos);
            for (int i = 0; i < rooms.Count; i++)
            {
                if (rooms[i].IsPointInRoomByScanLine(pt, false))
                {
                    m_viewModel.SetHoverRoom(rooms[i]);
                    return true;
                }
            }
            m_viewModel.SetHoverRoom(null);
            return false;
        }
        #endregion

        /// <summary>
        /// Inverse of MeterToScreen. Example: origin (400,300), 50 pixels per meter, screen
        /// (500,200) gives (100,-100), the y flip gives (100,100), and dividing gives (2,2) m. The
        /// flip is there because screen y and plan y run in opposite directions.
        /// </summary>
        public Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            Vector2 pt = ptInScreen - m_viewModel.GetPixelOrigin();
            pt.y = -pt.y;
            pt /= m_viewModel.GetPixelPerMeter();
            return pt;
        }

        /// <summary>
        /// With no list given, draws every wall on the floor. Fill is black for main walls, white
        /// for special ones and gray otherwise, and each outline segment is converted to screen
        /// space before one batched line draw.
        /// </summary>
        void DrawWalls(List<Wall> Walls = null)
        {
            if (Walls == null)
            {
                Walls = Sington<House>.Instance().GetCurrentFloor().GetWalls();
            }
            for (int i = 0; i < Walls.Count; i++)
            {
                Tristrip tristrip = Walls[i].GetDrawData();
                Color colFill = m_cNormalWallColor;
                if (Walls[i].IsMain())
                {
                    colFill = m_cMainWallColor;
                }
                else if (Walls[i].IsSpecial())
                {
                    colFill = m_cSpecialWallColor;
                }
                DrawMeterTristri(tristrip, colFill);
                List<Segment2D> lines = Walls[i].GetDrawLines();
                List<ColorSegment2D> lstLSegs = new List<ColorSegment2D>();
                for (int m = 0; m < lines.Count; ++m)
                {
                    ColorSegment2D lseg = new ColorSegment2D(lines[m], m_cWallLineColor);
                    lseg.m_vStart = MeterToScreen(lseg.m_vStart);
                    lseg.m_vEnd = MeterToScreen(lseg.m_vEnd);
                    lstLSegs.Add(lseg);
                }
                GLDraw.DrawLine2Ds(lstLSegs.ToArray());
            }
        }

        /// <summary>
        /// Converts each strip's points from meters to screen pixels in place, then fills the strip
        /// in the given colour.
        /// </summary>
        void DrawMeterTristri(Tristrip tristrip, Color clor)
        {
            for (int i = 0; i < tristrip.NofStrips; ++i)
            {
                Vector2[] pts = tristrip.Strip[i].ToPoints();
                for (int j = 0; j < pts.Length; j++)
                {
                    pts[j] = MeterToScreen(pts[j]);
                }
                GLDraw.DrawTritrip2D(pts, clor);
            }
        }

        /// <summary>
        /// Flips y, scales by pixels per meter, then adds the pixel origin. It relies on the
        /// model's current origin and scale, so any change to those moves everything drawn.
        /// </summary>
        public Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= m_viewModel.GetPixelPerMeter();
            return ptInOpLayer + m_viewModel.GetPixelOrigin();
        }

        /// <summary>
        /// Fits the whole floor bound, plus a 1 m margin, into the panel and centres it.
        /// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so corners 0 and
        /// 3 give the x midpoint and corners 0 and 1 give the y midpoint. The scale is set before
        /// the floor centre is projected, so the shift uses the new scale.
        /// </summary>
        private void AdjustToPanelCenter(GameObject panel)
        {
            Floor floor = MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor();
            float curPanelW = panel.GetComponent<RectTransform>().rect.width;
            float curPanelH = panel.GetComponent<RectTransform>().rect.height;

            Vector3[] corners = new Vector3[4]; // Imaging layer space
            Vector2 screenCenter = Vector2.zero;
            panel.GetComponent<RectTransform>().GetWorldCorners(corners);
            screenCenter.x = (corners[0].x + corners[3].x) * 0.5f;
            screenCenter.y = (corners[0].y + corners[1].y) * 0.5f;

            float fextent = 1f; // add this when adjust

            Rect boundingRect = floor.GetBound();
            SetScaleSize(boundingRect, curPanelW, curPanelH, fextent);
            Vector2 pixel = MeterToScreen(CGMath.Vector3ToVector2(floor.GetCenter()));
            Vector2 move = screenCenter - pixel;
            m_viewModel.SetCenter(m_viewModel.GetPixelOrigin() + move);
        }

        /// <summary>
        /// Fits the clicked room's inner box with a 3 m margin around an off-centre target point.
        /// For a 1920x1080 screen the target is (1037,514), because 1920/1.85 and 1080/2.1 are
        /// truncated.
        /// </summary>
        private void AdjustToScreenCenter()
        {
            float curScreenW = Screen.width;
            float curScreenH = Screen.height;
            Vector2 screenCenter = new Vector2((int)(curScreenW/1.85), (int)(curScreenH/2.1));
            float fextent = 3f;
            Rect rcObject = m_viewModel.GetClickRoom().GetInnerBox();
            SetScaleSize(rcObject, curScreenW, curScreenH, fextent);
            Vector2 pixel = MeterToScreen(rcObject.center);

            Vector2 move = screenCenter - pixel;
            m_viewModel.SetCenter(m_viewModel.GetPixelOrigin() + move);
        }

        /// <summary>
        /// Picks the smaller of the width-fit and height-fit scales so the object fits both ways.
        /// Width fit reduces to containerWidth/(objectWidth+extent). Example: 800x600 container,
        /// 10x6 m object, 1 m extent gives 800/11≈72.7 and 600/7≈85.7, so 72.7 wins. It is
        /// multiplied by the canvas scale factor, divided by PIXEL_PER_METER, and the model is then
        /// asked to scale by the difference from its current pixel scale.
        /// </summary>
        void SetScaleSize(Rect rcObject, float fContainerWidth, float fContainerHeight, float fExtent)
        {
            float fCanvasScale = 1f / m_DrawPanel.GetComponentInParent<Canvas>().scaleFactor;
            float fAspectRatio = fContainerWidth / fContainerHeight;
            float fWidthSCale = fContainerHeight * fAspectRatio / (rcObject.width + fExtent);
            float fHeightScale = fContainerHeight / (rcObject.height + fExtent);

            m_fScale = (fWidthSCale < fHeightScale) ? fWidthSCale / fCanvasScale : fHeightScale / fCanvasScale;
            m_fScale /= DefaultProperty.PIXEL_PER_METER;

            // imaging layer
            float fScale = m_fScale - m_viewModel.GetPixelScale();
            m_viewModel.ScalePixel(fScale);
        }

        /// <summary>
        /// Rooms without draw data are skipped. Only the clicked room (selected colour) or hovered
        /// room (hover colour) is filled, and only in select mode, so in edit mode this call draws
        /// no room fill.
        /// </summary>
        void DrawRooms(List<Room> Rooms = null)
        {
            if (Rooms == null)
            {
                Rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            }
            // rooms 以楼层为单位
            for (int i = 0; i < Rooms.Count; i++)
            {
                // 废弃的墙没有绘制数据
                Tristrip tristrip = Rooms[i].GetDrawData();
                if (tristrip != null)
                {
                    if (Rooms[i].Equals(m_viewModel.GetClickRoom()) && Operation.OP_Select == m_eOper)
                    {
                        DrawMeterTristri(tristrip, m_colRoomSelected);
                    }
                    else if (Rooms[i].Equals(m_viewModel.GetHoverRoom()) && Operation.OP_Select == m_eOper)
                    {
                        DrawMeterTristri(tristrip, m_colRoomHover);
                    }
                }
            }
        }

        /// <summary>
        /// Draws every door and window on the current floor; the overload draws a supplied list.
        /// </summary>
        void DrawWinDoors()
        {
            List<WinDoorBase> currentWindoors = Sington<House>.Instance().GetCurrentFloor().GetWinDoors(null);
            DrawWinDoors(currentWindoors);
        }

        void DrawWinDoors(List<WinDoorBase> windoors)
        {
            for (int i = 0; i < windoors.Count; i++)
            {
                Drag2DInfo drag = windoors[i].GetDragInfo();
                DrawDragWinDoor(drag);
            }
        }

        /// <summary>
        /// Null drag info or a missing quad draws nothing; otherwise the quad's corners pass
        /// through MeterToScreen and are textured with the item's image.
        /// </summary>
        void DrawDragWinDoor(Drag2DInfo windoor)
        {
            if (windoor == null)
            {
                return;
            }
            Quad2D quad = windoor.GetDrawQuad();
            if (quad != null)
            {
                List<Vector2> lstPts;
                List<Vector2> lstUVs;
                quad.GetRenderData(out lstPts, out lstUVs, new Quad2D.DelTransform(MeterToScreen));
                Texture2D image = windoor.GetImage();
                GLDraw.DrawQuad2D(lstPts, lstUVs, image);
            }
        }

        List<WinDoorBase> GetWindoorsForWall(Wall wall)
        {
            return Sington<House>.Instance().GetCurrentFloor().GetWinDoors(wall);
        }

        /// <summary>
        /// Collects the doors and windows of every wall of the room. ListAddUnique keeps an item
        /// once even if it is returned for more than one of the room's walls.
        /// </summary>
        List<WinDoorBase> GetDrawWindoors(Room room)
        {
            List<Wall> walls = room.GetWalls();
            List<WinDoorBase> ret = new List<WinDoorBase>();
            for (int i = 0; i < walls.Count; i++)
            {
                List<WinDoorBase> windoors = GetWindoorsForWall(walls[i]);
                for (int j = 0; j < windoors.Count; j++)
                {
                    ret.ListAddUnique(windoors[j]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Switches asynchronously to whatever state was active before this one.
        /// </summary>
        void GotoPreState()
        {
            BaseState preState = Sington<StateMgr>.Instance().GetPreState();
            Sington<StateMgr>.Instance().GotoStateAsync(preState.GetType());
        }

        /// <summary>
        /// Leaves the editor for the overlook 3D state.
        /// </summary>
        void GotoThreeDState()
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(OverlookState));
        }

        /// <summary>
        /// Scan-line test against the clicked room only; it needs a clicked room, which edit mode
        /// guarantees.
        /// </summary>
        bool IsHoverOnSelectedRoom(Vector2 vPos)
        {
            Room room = m_viewModel.GetClickRoom();
            Vector2 pt = ScreenToMeter(vPos);
            return room.IsPointInRoomByScanLine(pt, false);
        }

        /// <summary>
        /// Returns false with no operated room. Otherwise the first non-curve layer vertex within
        /// 0.04 m of the cursor becomes the hover point; curve vertices are skipped so they are
        /// handled by curve hovering instead.
        /// </summary>
        bool IsHoverOnCorner(Vector2 vPos)
        {
            Room room = m_viewModel.GetCurOpeRoom();
            if (room == null)
            {
                return false;
            }
            List<OperationVertex> retPts = room.GetDropCeilsLayer().GetLayerVertexList();
            Vector2 vpos = ScreenToMeter(vPos);
            for (int i = 0; i < retPts.Count; i++)
            {
                if (IsCurverPoint(retPts[i].GetVector()))
                {
                    continue;
                }
                if (CGMath.VectorSize(vpos - retPts[i].GetVector()) < 0.04f)
                {
                    m_viewModel.SetHoverPoint(retPts[i]);
                    return true;
                }
            }
            m_viewModel.SetHoverPoint(null);
            return false;
        }

        /// <summary>
        /// Nothing is previewed unless DropCeilOpera reports an operation in progress; then the
        /// preview matching the draw mode is chosen.
        /// </summary>
        void DrawCreatingDashLine()
        {
            DropCeilOpera oper = Sington<DropCeilOpera>.Instance();
            if (oper.IsOperating())
            {
                DropCeilOpera.OpMode eOpMode = oper.GetOpMode();
                if (eOpMode == DropCeilOpera.OpMode.OM_DrawNewLine)
                {
                    DrawDraggingLine();
                    return;
                }
                else if (eOpMode == DropCeilOpera.OpMode.OM_DrawNewRect)
                {
                    DrawDraggingRect();
                    return;
                }
                else if (eOpMode == DropCeilOpera.OpMode.OM_DrawCircle)
                {
                    DrawCircle();
                }
            }
        }

        // 墙体顶点处光标提示
        private void DrawCrossHair(Vector2 mousePos)
        {
            Vector2 mMousePoint = new Vector2(mousePos.x, mousePos.y);
            Vector2 mLeftUpPoint = new Vector2(mMousePoint.x - 16, mMousePoint.y + 16);
            Vector2 mRightUpPoint = new Vector2(mMousePoint.x + 16, mMousePoint.y + 16);
            Vector2 mLeftDownPoint = new Vector2(mMousePoint.x - 16, mMousePoint.y - 16);
            Vector2 mRightDownPoint = new Vector2(mMousePoint.x + 16, mMousePoint.y - 16);
            Texture2D crossTexture = MinoLix.CursorMgr.CursorManager.Instance().GetCursorTexture(MinoLix.CursorMgr.CursorType.Crosshair);
            List<Vector2> vertices = new List<Vector2>();
            vertices.Add(mLeftDownPoint);
            vertices.Add(mLeftUpPoint);
            vertices.Add(mRightUpPoint);
            vertices.Add(mRightDownPoint);
            GLDraw.DrawQuad2D(vertices, m_crossUV, crossTexture);
        }

        /// <summary>
        /// Draws the crosshair at the current point and a line to each horizontal and vertical snap
        /// vertex. Each line overshoots its target by the point tolerance in pixels; for example,
        /// 0.1 m at 50 pixels per meter adds 5 pixels.
        /// </summary>
        void DrawDraggingPoint()
        {
            DropCeilOpera oper = Sington<DropCeilOpera>.Instance();
            float adsorbLen = oper.PointTolerance * m_viewModel.GetPixelPerMeter();
            Vector2 pt2D = MeterToScreen(oper.SecondPoint);

            DrawCrossHair(MeterToScreen(oper.SecondPoint));

            pt2D = MeterToScreen(oper.SecondPoint);
            List<OperationVertex> horPts = oper.HorizontalAdsorbPoints;
            List<OperationVertex> verPts = oper.VerticalAdsorbPoints;
            OperationVertex vertex;
            List<OperationVertex> tmp = new List<OperationVertex>();
            tmp.AddRange(horPts);
            tmp.AddRange(verPts);
            for (int i = 0; i < tmp.Count; i++)
            {
                vertex = tmp[i];
                Vector2 aimPt = MeterToScreen(vertex.GetVector());
                Vector2 direction = (aimPt - pt2D).normalized;
                GLDraw.DrawLine2D(pt2D, aimPt + direction * adsorbLen, m_cAdsorbLineColor);
            }
            // Sentinel values: each guide line is drawn only if some vertex set the matching
            // coordinate in the loop below.
            Vector2 invalidPt = CGMath.INVALID_VECTOR2;
            Vector2 NScreenPoint = invalidPt;
            Vector2 SScrenPoint = invalidPt;

            Vector2 EScreenPoint = invalidPt;
            Vector2 WScrenPoint = invalidPt;

            // Layer vertices other than curve points, plus points already placed in this drawing.
            // A vertex whose screen x exactly equals the cursor's adds a full-height vertical
            // guide, and one whose y matches adds a full-width horizontal guide.
            List<Vector2> lstPts = oper.GetLayerVertexWithoutCurver();
            lstPts.AddRange(oper.GetDraggingPoint());
            for (int i = 0; i < (lstPts).Count; i++)
            {
                Vector2 pos = MeterToScreen(lstPts[i]);
                if (pos.x == pt2D.x)
                {
                    NScreenPoint.x = pos.x;
                    SScrenPoint.x = pos.x;

                    NScreenPoint.y = 0;
                    SScrenPoint.y = Screen.height;
                }

                if (pos.y == pt2D.y)
                {
                    EScreenPoint.y = pos.y;
                    WScrenPoint.y = pos.y;

                    EScreenPoint.x = 0;
                    WScrenPoint.x = Screen.width;
                }
            }

            if (NScreenPoint != invalidPt)
            {
                GLDraw.DrawLine2D(NScreenPoint, SScrenPoint, m_cAlignLine);
            }

            if (EScreenPoint != invalidPt)
            {
                GLDraw.DrawLine2D(EScreenPoint, WScrenPoint, m_cAlignLine);
            }
        }

        /// <summary>
        /// Dashed line from the first point to the cursor, gray inside the room and red outside it.
        /// Once more than one point has been placed, a second dash joins the cursor back to the
        /// first placed point.
        /// </summary>
        void DrawDraggingLine()
        {
            DropCeilOpera oper = Sington<DropCeilOpera>.Instance();
            Vector2 start = MeterToScreen(oper.FirstPoint);
            Vector2 end = MeterToScreen(oper.SecondPoint);
            Color lineColor = Color.gray;
            if (!m_bIsHoverSelectedRoom)
            {
                lineColor = Color.red;
            }

            List<Vector2> draggingPoint = oper.GetDraggingPoint();
            if (draggingPoint != null)
            {
                if (draggingPoint.Count > 1)
                {
                    GLDraw.DrawDashLine2D(end, MeterToScreen(draggingPoint[0]), lineColor, 10);
                }
            }


            GLDraw.DrawDashLine2D(start, end, lineColor, 10);
        }

        /// <summary>
        /// Builds the other two corners from the two clicked points, so the preview rectangle is
        /// always axis-aligned on screen.
        /// </summary>
        void DrawDraggingRect()
        {
            DropCeilOpera oper = Sington<DropCeilOpera>.Instance();
            Vector2 start = MeterToScreen(oper.FirstPoint);
            Vector2 end = MeterToScreen(oper.SecondPoint);
            Vector2 s = new Vector2(start.x, end.y);
            Vector2 e = new Vector2(end.x, start.y);
            Color lineColor = Color.gray;
            if (!m_bIsHoverSelectedRoom)
            {
                lineColor = Color.red;
            }

            GLDraw.DrawDashLine2D(start, e, lineColor, 10);
            GLDraw.DrawDashLine2D(e, end, lineColor, 10);
            GLDraw.DrawDashLine2D(end, s, lineColor, 10);
            GLDraw.DrawDashLine2D(s, start, lineColor, 10);
        }

        /// <summary>
        /// The radius is checked in meters but drawn in pixels. The preview is red unless
        /// IsDrawCircle accepts the cursor point and the radius exceeds m_ValideRadius, in which
        /// case it turns gray. Nothing is drawn until the operation reaches its second click.
        /// </summary>
        void DrawCircle()
        {
            Color DragColor = new Color32(255, 2, 2, 255);
            DropCeilOpera oper = Sington<DropCeilOpera>.Instance();
            float radious = (oper.FirstPoint - oper.SecondPoint).magnitude;
            Vector2 cenPoint = MeterToScreen(oper.FirstPoint);
            Vector2 mousePos =  MeterToScreen(oper.SecondPoint);
            float drawRadious = (cenPoint - mousePos).magnitude;
            float circleRadious = 0.07f * m_viewModel.GetPixelPerMeter();

            // valide check
            if (Sington<DropCeilOpera>.Instance().IsDrawCircle(oper.SecondPoint) && radious > m_ValideRadius)
            {
                DragColor = Color.gray;
            }

            if (oper.GetCurClickMode() == DropCeilOpera.ClickMode.CM_Second)
            {
                GLDraw.DrawRoundFace2D(cenPoint, circleRadious, DragColor);
                GLDraw.DrawDashLine2D(cenPoint, mousePos, DragColor, 10);
                GLDraw.DrawCircle2D(cenPoint, drawRadious, DragColor);
            }
        }

        /// <summary>
        /// Shows the radius of an existing curve, from its centre to its control point, in gray
        /// when it exceeds m_ValideRadius and red otherwise. The centre dot appears only while the
        /// curve is being dragged.
        /// </summary>
        void DrawCircle(Curver curver)
        {
            if (curver != null)
            {
                Color DragColor = new Color32(255, 2, 2, 255);
                float circleRadious = 0.07f * m_viewModel.GetPixelPerMeter();
                Vector2 cenPoint = MeterToScreen(curver.CenterPoint);
                Vector2 controlPoint = MeterToScreen(curver.GetControlPoint());
                float drawRadious = (cenPoint - controlPoint).magnitude;

                float radious = (curver.CenterPoint - curver.GetControlPoint()).magnitude;
                DropCeilOpera oper = Sington<DropCeilOpera>.Instance();
                // valide check
                if (radious > m_ValideRadius)
                {
                    DragColor = Color.gray;
                }

                if (oper.GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver)
                {
                    GLDraw.DrawRoundFace2D(MeterToScreen(curver.CenterPoint), circleRadious, m_cHoverPointColor);
                }
                GLDraw.DrawDashLine2D(cenPoint, controlPoint, DragColor, 10);
                GLDraw.DrawCircle2D(cenPoint, drawRadious, DragColor);
            }
        }

        /// <summary>
        /// Handle dot of 0.07 m scaled to pixels, so it grows and shrinks with zoom, plus a gray
        /// dash back to the curve centre.
        /// </summary>
        void DrawCurverCtrlPoint(Vector2 point, Vector2 CenterPoint)
        {
            float circleRadious = 0.07f * m_viewModel.GetPixelPerMeter();
            GLDraw.DrawRoundFace2D(point, circleRadious, m_cHoverPointColor);
            GLDraw.DrawDashLine2D(CenterPoint, point, UnityEngine.Color.gray, 10);
        }

        /// <summary>
        /// Dashed polyline through the points placed so far in lamp colour or black; with fewer
        /// than two points nothing is drawn.
        /// </summary>
        void DrawDragLine()
        {
            List<Vector2> draggingPoint = Sington<DropCeilOpera>.Instance().GetDraggingPoint();
            Color lineColor = Color.black;
            if (m_viewModel.IsAttachLamp)
            {
                lineColor = m_cDropCeilLampSegColor;
            }
            for (int i = 1; i < draggingPoint.Count; ++i)
            {
                GLDraw.DrawDashLine2D(MeterToScreen(draggingPoint[i - 1]), MeterToScreen(draggingPoint[i]), lineColor, 10);
            }
        }

        /// <summary>
        /// Only the vertex object identical to the hover point gets a dot; nothing is drawn without
        /// a hover point.
        /// </summary>
        void DrawPoint()
        {
            OperationVertex pt = m_viewModel.GetHoverPoint();
            if (pt == null)
            {
                return;
            }
            List<OperationVertex> Vectors = m_viewModel.GetCurOpeRoom().GetDropCeilsLayer().GetLayerVertexList();
            float circleRadious = 0.07f * m_viewModel.GetPixelPerMeter();
            for (int i = 0; i < Vectors.Count; i++)
            {
                // hover
                if (pt == Vectors[i])
                {
                    GLDraw.DrawRoundFace2D(MeterToScreen(Vectors[i].GetVector()), circleRadious, m_cHoverPointColor);
                }
            }
        }

        /// <summary>
        /// Unselected ceilings are outlined by joining consecutive ring vertices, using the lamp
        /// colour for lamp ceilings. The selected one is filled and bordered by DrawSelectedCeil
        /// instead.
        /// </summary>
        void DrawDropCeils()
        {
            List<DropCeiling> dropCeilings = m_viewModel.GetClickRoom().GetDropCeils();
            for (int i = 0; i < dropCeilings.Count; i++)
            {
                Color colorSeg = m_cDropCeilSegColor;
                DropCeiling dropCeiling = dropCeilings[i];
                if (dropCeiling != null)
                {
                    if (dropCeiling != m_viewModel.GetSelectedDropCeil())
                    {
                        // 设置灯绑定颜色
                        if (dropCeiling.IsAttachLamp)
                        {
                            colorSeg = m_cDropCeilLampSegColor;
                        }

                        // draw segments
                        List<OperationVertex> vertics = dropCeiling.GetRing().GetVertexArray();
                        for (int j = 0; j < vertics.Count - 1; ++j)
                        {
                            Vector2 s = vertics[j].GetVector();
                            Vector2 e = vertics[j + 1].GetVector();
                            GLDraw.DrawLine2D(MeterToScreen(s), MeterToScreen(e), colorSeg);
                        }
                    }
                    else
                    {
                        DrawSelectedCeil();
                    }
                }
                
            }

            // With the describe toggle on, each ceiling's describe is shown and its describe
            // segments are converted to screen space and drawn in gray.
            if (m_ToggleShowDescribe.isOn)
            {
                List<DropCeiling> lstDropCeilings = m_viewModel.GetClickRoom().GetDropCeils();
                for (int i = 0; i < lstDropCeilings.Count; ++i)
                {
                    Sington<DescribeMgr.DescribeManager>.Instance().ShowDropCeilDescribe(lstDropCeilings[i]);
                    List<ColorSegment2D> lInfos = Sington<DescribeMgr.DescribeManager>.Instance().GetDropCeilsSegDescript(lstDropCeilings[i]);
                    if (lInfos != null)
                    {
                        List<ColorSegment2D> lstLSegs = new List<ColorSegment2D>();
                        for (int j = 0; j < lInfos.Count; ++j)
                        {
                            ColorSegment2D lseg = new ColorSegment2D(new Segment2D(lInfos[j].m_vStart, lInfos[j].m_vEnd), m_cDescribeColor);
                            lseg.m_vStart = MeterToScreen(lseg.m_vStart);
                            lseg.m_vEnd = MeterToScreen(lseg.m_vEnd);
                            lstLSegs.Add(lseg);
                        }
                        GLDraw.DrawLine2Ds(lstLSegs.ToArray());
                    }
                }
            }

            // Selected line, hover line and hover curve segments are drawn last, using the hover
            // border colour.
            DropCeilLine selLine = m_viewModel.GetSelectedLine();
            if (selLine != null)
            {
                Tristrip tristrip = selLine.GetDrawData();
                DrawMeterTristri(tristrip, m_cHoverDropCeilBorderColor);
            }
            DropCeilLine hoverLine = m_viewModel.GetHoverLine();
            if (hoverLine != null)
            {
                Tristrip tristrip = hoverLine.GetDrawData();
                DrawMeterTristri(tristrip, m_cHoverDropCeilBorderColor);
            }

            List<DropCeilLine> hoverCurverLines = m_viewModel.GetHoverCurverLine();
            if (hoverCurverLines != null)
            {
                for (int i = 0; i < hoverCurverLines.Count; i++)
                {
                    Tristrip tristrip = hoverCurverLines[i].GetDrawData();
                    DrawMeterTristri(tristrip, m_cHoverDropCeilBorderColor);
                }
            }
        }


        // 击中的顶棚的绘制函数 -> 单独绘制
        void DrawSelectedCeil()
        {
            DropCeiling dropCeiling = m_viewModel.GetSelectedDropCeil();
            if (dropCeiling != null)
            {
                Tristrip tristrip = dropCeiling.GetDrawData();
                if (tristrip != null)
                {
                    if (dropCeiling.IsAttachLamp)
                    {
                        DrawMeterTristri(tristrip, m_cSeletedLampCeilColor);
                        DrawSelectedAreaBorder(m_cWiredDropCeilBorderColor);
                    }
                    else
                    {
                        DrawMeterTristri(tristrip, m_cSeletedCeilColor);
                        DrawSelectedAreaBorder(m_cWirelessDropCeilBorderColor);
                    }
                }
            }
        }

        /// <summary>
        /// Outlines each ring DropCeilOpera is editing in blue, joining consecutive vertices.
        /// </summary>
        void DrawDragRect()
        {
            List<Ring> editRings = Sington<DropCeilOpera>.Instance().GetEditingRings();
            foreach (var  ring in editRings)
            {
                List<OperationVertex> vertics = ring.GetVertexArray();

                for (int i = 1; i < vertics.Count; ++i)
                {
                    GLDraw.DrawLine2D(MeterToScreen(vertics[i - 1].GetVector()), MeterToScreen(vertics[i].GetVector()), UnityEngine.Color.blue);
                }
            }
        }

        /// <summary>
        /// The height toggle alone decides the result: off hides every ceiling's describe, on shows
        /// it. OnRender calls this every edit frame with true.
        /// </summary>
        private void ShowDropCeilDescribe(bool bShow = true)
        {
            List<DropCeiling> lstDropCeilings = m_viewModel.GetCurOpeRoom().GetDropCeils();

            // A null ceiling list ends the call before any describe is touched.
            if (lstDropCeilings == null)
                return;

            if (m_eOper != Operation.OP_Edit || Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine || Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect)
            {
                bShow = true;
            }

            if (!m_ToggleShowHeight.isOn)
            {
                bShow = false;
            }

            foreach (DropCeiling dropCeiling in lstDropCeilings)
            {
                Sington<DropCeilDescribrMgr>.Instance().ShowDescribe(dropCeiling, bShow);
            }
        }

        /// <summary>
        /// Resets every selection and hover reference to ceilings, lines, points and curves; used
        /// after any change that can replace those objects.
        /// </summary>
        public void ClearDropCeilsRelatedInfo()
        {
            m_viewModel.SetSelectedDropCeil(null);
            m_viewModel.SetHoverDropCeil(null);
            m_viewModel.SetHoverPoint(null);
            m_viewModel.SetSelectedLine(null);
            m_viewModel.SetHoverLine(null);
            m_viewModel.SetCurver(null);
            m_viewModel.SetSelectedCurver(null);
            m_viewModel.SetSelectedPoint(null);
        }

        /// <summary>
        /// Clears both describe managers; BindDropCeilDescribe must run afterwards to show
        /// describes again.
        /// </summary>
        public void ClearDropCeilingDescibe()
        {
            Sington<DescribeMgr.DescribeManager>.Instance().ClearDropCeilingDescribe();
            Sington<DropCeilDescribrMgr>.Instance().Clear();
        }

        /// <summary>
        /// Clears and rebinds one describe per ceiling of the operated room, so it must run again
        /// whenever that list changes.
        /// </summary>
        public void BindDropCeilDescribe()
        {
            Sington<DropCeilDescribrMgr>.Instance().Clear();
            List<DropCeiling> lstDropCeilings = m_viewModel.GetCurOpeRoom().GetDropCeils();
            for (int i = 0; i < lstDropCeilings.Count; i++)
            {
                DropCeiling dropCeiling = lstDropCeilings[i];
                Sington<DropCeilDescribrMgr>.Instance().AddDescribe(dropCeiling, null);
            }
        }

        private void OnClickDropCeilDesInput(GameObject obj)
        {
        }

        /// <summary>
        /// After a return to room selection, cancel reopens editing of the room still held as
        /// operated. If there is none, nothing happens. Otherwise cancel leaves for 3D and
        /// re-enables the main bar.
        /// </summary>
        void OnClickBtnCancel(GameObject obj)
        {
            if (m_bIsComeFromSelectArea)
            {
                m_bIsComeFromSelectArea = false;
                Room clickRoom = m_viewModel.GetCurOpeRoom();
                if (clickRoom != null)
                {
                    m_viewModel.SetClickRoom(clickRoom);
                    OnEnterEditView();
                    return;
                }
            }
            else
            {
                GotoThreeDState();
                Sington<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
            }
        }

        /// <summary>
        /// Enter works only after a room was clicked in select mode, and it clears the
        /// came-from-select-area flag so cancel later leaves for 3D.
        /// </summary>
        void OnClickBtnEnter(GameObject obj)
        {
            if (m_viewModel.GetClickRoom() == null)
            {
                return;
            }
            m_bIsComeFromSelectArea = false;
            OnEnterEditView();
        }

        /// <summary>
        /// Unsaved 2D changes or pending 3D preview changes prompt a yes/no/cancel box answered by
        /// OnConfirmExit; without them the view exits directly.
        /// </summary>
        void OnClickExit(GameObject obj)
        {
            Sington<RightMenuImplement>.Instance().HideMenu();
            if (Sington<DropCeilOpera>.Instance().IsDirty() || Sington<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().IsOperate())
            {
                MinoLix.Tool.UIHelper.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MinoLix.MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExit, true);
            }
            else
            {
                ClearDropCeilingDescibe();
                Exit();
            }
        }

        /// <summary>
        /// Decides by the clicked button's object name. Yes keeps the edits and drops undo history.
        /// No rolls back to the snapshot and the 3D preview's actions. Cancel only closes the box.
        /// Both Yes and No mark the house for rebuilding before leaving.
        /// </summary>
        private void OnConfirmExit(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            switch (obj.name)
            {
                case "YesBtn":
                    // Action
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).ClearUndoList();

                    Sington<DropCeilOpera>.Instance().MarkDirty(false);
                    Sington<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionClear();
                    House.Instance().MarkDirty(true);
                    House.Instance().MarkRecreate();
                    Exit();
                    break;
                case "NoBtn":
                    Sington<DropCeilOpera>.Instance().MarkDirty(false);

                    // hole data recovery
                    RecoverSaveData();
                    Sington<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionRecover();
                    House.Instance().MarkRecreate();
                    ClearDropCeilingDescibe();
                    Exit();
                    break;
                case "CancelBtn":
                    break;
            }
        }

        /// <summary>
        /// Drops all selection and hover state before switching states so nothing refers to this
        /// room's ceilings afterwards.
        /// </summary>
        private void Exit()
        {
            ClearDropCeilsRelatedInfo();
            m_viewModel.ClearHover();
            m_viewModel.ClearSelected();
            GotoThreeDState();
            Sington<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
        }

        /// <summary>
        /// Same choice as OnConfirmExit, but each branch returns to room selection instead of 3D,
        /// and No also marks the house dirty.
        /// </summary>
        private void OnConfirmExitToSelectArea(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            switch (obj.name)
            {
                case "YesBtn":
                    // Action
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).ClearUndoList();

                    Sington<DropCeilOpera>.Instance().MarkDirty(false);
                    Sington<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionClear();
                    House.Instance().MarkDirty(true);
                    House.Instance().MarkRecreate();
                    ExitToSelectArea();
                    break;
                case "NoBtn":
                    Sington<DropCeilOpera>.Instance().MarkDirty(false);

                    // hole data recovery
                    RecoverSaveData();
                    Sington<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().ActionRecover();
                    House.Instance().MarkDirty(true);
                    House.Instance().MarkRecreate();
                    ExitToSelectArea();
                    
                    break;
                case "CancelBtn":
                    break;
            }
        }

        /// <summary>
        /// The flag is raised before OnShow so cancel later re-enters the room; OnShow itself
        /// switches back to select mode.
        /// </summary>
        private void ExitToSelectArea()
        {
            m_bIsComeFromSelectArea = true;
            ClearDropCeilsRelatedInfo();
            m_viewModel.ClearHover();
            m_viewModel.ClearSelected();
            OnShow();
            ClearDropCeilingDescibe();
        }

        void ProcessDrag(Vector2 pos)
        {
            DragCanvas(pos);
        }

        /// <summary>
        /// Pans by the offset from the middle-button press point relative to the origin captured
        /// then. A jump wider or taller than the screen is ignored; for example, a 3000-pixel x
        /// delta on a 1920-wide screen is dropped.
        /// </summary>
        void DragCanvas(Vector2 vPos)
        {
            Vector2 delta = vPos - m_vMClick;
            if( (Mathf.Abs(delta.x) > Screen.width) || (Mathf.Abs(delta.y) > Screen.height) )
            {
                return;
            }
            m_viewModel.SetCenter(m_vCanvasCenter + delta);
        }

        /// <summary>
        /// Line, rectangle and circle each have lamp and plain entry points that set the view
        /// model's IsAttachLamp before starting the shared draw routine.
        /// </summary>
        public void OnClickDrawLine(GameObject obj)
        {
            m_viewModel.IsAttachLamp = false;
            OnDrawLine(obj);
        }

        public void OnClickDrawLineLamp(GameObject obj)
        {
            m_viewModel.IsAttachLamp = true;
            OnDrawLine(obj);
        }

        public void OnClickDrawRectLamp(GameObject obj)
        {
            m_viewModel.IsAttachLamp = true;
            OnDrawRect(obj);
        }

        public void OnClickDrawRect(GameObject obj)
        {
            m_viewModel.IsAttachLamp = false;
            OnDrawRect(obj);
        }

        /// <summary>
        /// Marks the drag model as a new rectangle, which freezes hover classification in Tick, and
        /// starts the operation on the clicked room. OnFinishDrawDropCeil runs when it completes.
        /// Nothing starts without a current floor.
        /// </summary>
        public void OnDrawRect(GameObject obj)
        {
            EnableCapture(false);

            MinoLix.Game.HouseManager.Floor floor = Sington<House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                return;
            }
            m_eDragModel = DragModel.DM_NewRect;
            Sington<DropCeilOpera>.Instance().BeginOperation(floor, m_viewModel.GetClickRoom(), DropCeilOpera.OpMode.OM_DrawNewRect, OnFinishDrawDropCeil);

        }

        public void OnClickDrawCircle(GameObject obj)
        {
            m_viewModel.IsAttachLamp = false;
            ClickDrawCircle(obj);
        }

        public void OnClickDrawCircleLamp(GameObject obj)
        {
            m_viewModel.IsAttachLamp = true;
            ClickDrawCircle(obj);
        }

        /// <summary>
        /// Same pattern as OnDrawRect, with circle draw mode and the DM_NewCircle drag model.
        /// </summary>
        private void ClickDrawCircle(GameObject obj)
        {
            EnableCapture(false);

            MinoLix.Game.HouseManager.Floor floor = Sington<House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                return;
            }
            m_eDragModel = DragModel.DM_NewCircle;
            Sington<DropCeilOpera>.Instance().BeginOperation(floor, m_viewModel.GetClickRoom(), DropCeilOpera.OpMode.OM_DrawCircle, OnFinishDrawDropCeil);
        }

        /// <summary>
        /// Same pattern for polylines; the floor is passed without a null check.
        /// </summary>
        private void OnDrawLine(GameObject obj)
        {
            EnableCapture(false);

            MinoLix.Game.HouseManager.Floor floor = Sington<House>.Instance().GetCurrentFloor();
            m_eDragModel = DragModel.DM_NewLine;
            Sington<DropCeilOpera>.Instance().BeginOperation(floor, m_viewModel.GetClickRoom(), DropCeilOpera.OpMode.OM_DrawNewLine, OnFinishDrawDropCeil);
        }

        /// <summary>
        /// An empty ceiling list only shows a notice; otherwise the user confirms in
        /// OnConfirmClear.
        /// </summary>
        void OnClickClear(GameObject obj)
        {
            Sington<RightMenuImplement>.Instance().HideMenu();
            if (m_viewModel.GetCurOpeRoom().GetDropCeils().Count <= 0)
            {
                MinoLix.Tool.UIHelper.Instance().ShowMessageBox("提示", "您还没有创建任何吊顶！", MinoLix.MessageBox.MessageBoxStyle.MB_OK, null, true);
            }
            else
            {
                MinoLix.Tool.UIHelper.Instance().ShowMessageBox("提示", "是否清空当前数据?", MinoLix.MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmClear, true);
            }
        }

        /// <summary>
        /// Shows the button's child "Image" sprite as a tooltip at that child's position; the undo,
        /// redo and save hover handlers do the same.
        /// </summary>
        private void OnEnterClear(GameObject obj)
        {
            Transform trans = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, trans.GetComponent<Image>().sprite, trans.position);
        }

        private void OnExitClear(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null);
        }

        /// <summary>
        /// Yes wraps the whole clear in one Begin/End action on the room so it can be undone. Each
        /// ceiling is removed from CeilingManager and deleted before the room's list is cleared.
        /// Any other button only refreshes the segment dimensions.
        /// </summary>
        private void OnConfirmClear(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string name = obj.name;
            if (name != null)
            {
                if (!(name == "YesBtn"))
                {
                    if (name == "NoBtn")
                    {
                        OnRefreshDropCeilSegmentDes();
                    }
                    else
                    {
                        OnRefreshDropCeilSegmentDes();
                    }
                }
                else
                {
                    Room curRom = m_viewModel.GetCurOpeRoom();

                    // add action
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).Begin<MinoLix.Actions.DropCeiling2DAction>(curRom);

                    List<DropCeiling> lDropCeil = curRom.GetDropCeils();
                    foreach (DropCeiling dropC in lDropCeil)
                    {
                        Sington<CeilingManager>.Instance().RemoveCeiling(dropC);
                        dropC.DeleteMe();
                    }
                    curRom.ClearDropCeils();
                    Sington<DropCeilOpera>.Instance().MarkDirty(true);
                    ClearDropCeilingDescibe();
                    ClearDropCeilsRelatedInfo();
                    Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                    
                    // add action
                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).End(Sington<MinoLix.UIMgr.UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
                }
            }
        }

        /// <summary>
        /// When dirty, the current state becomes the new snapshot and undo history is dropped, so a
        /// later No on exit rolls back only to this save. The success message is logged either way.
        /// </summary>
        public void OnClickDoSave(GameObject obj)
        {
            Sington<RightMenuImplement>.Instance().HideMenu();
            if (Sington<DropCeilOpera>.Instance().IsDirty())
            {
                Sington<DropCeilOpera>.Instance().MarkDirty(false);
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).ClearUndoList();

                TempSaveCurrentData();
                House.Instance().MarkDirty(true);
                House.Instance().MarkRecreate();
            }
            MinoLix.Tool.UIHelper.Instance().LogMessage("保存成功", MessageColor.Black);
        }

        private void OnEnterDoSave(GameObject obj)
        {
            Transform trans = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, trans.GetComponent<Image>().sprite, trans.position);
        }

        private void OnExitDoSave(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null);
        }

        /// <summary>
        /// Clears the input box, describes and selection before undoing, then rebuilds dimensions
        /// and describes from the room's ceilings after it. Clicks while the button is not
        /// interactable are ignored.
        /// </summary>
        private void OnClickUndo(GameObject obj)
        {
            if (m_BtnUndo.GetComponent<Button>().interactable)
            {
                Sington<UIHelper>.Instance().ShowLengthInputView(false);
                ClearDropCeilingDescibe();
                ClearDropCeilsRelatedInfo();
                Undo();
                OnRefreshDropCeilSegmentDes();
                BindDropCeilDescribe();
            }
        }

        private void OnEnterUndo(GameObject obj)
        {
            Transform trans = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, trans.GetComponent<Image>().sprite, trans.position);
        }

        private void OnExitUndo(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null);
        }

        private void OnClickRedo(GameObject obj)
        {
            if (m_BtnRedo.GetComponent<Button>().interactable)
            {
                Sington<UIHelper>.Instance().ShowLengthInputView(false);
                ClearDropCeilingDescibe();
                ClearDropCeilsRelatedInfo();
                Redo();
                OnRefreshDropCeilSegmentDes();
                BindDropCeilDescribe();
            }
        }

        private void OnEnterRedo(GameObject obj)
        {
            Transform trans = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, trans.GetComponent<Image>().sprite, trans.position);
        }

        private void OnExitRedo(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null);
        }

        /// <summary>
        /// Shows the structure list panel as a sub-panel while the pointer is over the show button.
        /// </summary>
        private void OnShowListPanel(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.DropCeilShow, m_ShowListPanel);
        }

        private void OnHideListPanel(GameObject obj)
        {
        }

        /// <summary>
        /// Applies the describe toggle's state to every segment describe of every ceiling in the
        /// operated room.
        /// </summary>
        private void OnClickShowDescribe(GameObject obj)
        {
            Room currenttRoom = m_viewModel.GetCurOpeRoom();
            if (currenttRoom != null)
            {
                List<DropCeiling> lstDropCeilings = currenttRoom.GetDropCeils();
                for (int i = 0; i < lstDropCeilings.Count; i++)
                {
                    List<DescribeMgr.WallSegmentDescribe> lstSegDes = Sington<DescribeMgr.DescribeManager>.Instance().GetDropCeiliDescribeWithDropCeil(lstDropCeilings[i]);
                    if (lstSegDes != null)
                    {
                        foreach (DescribeMgr.WallSegmentDescribe segDes in lstSegDes)
                        {
                            segDes.OnShow(m_ToggleShowDescribe.isOn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raising m_bIsGotoPreviewMode first makes OnHide keep history. With unsaved 2D changes
        /// the house is marked for rebuilding so the preview shows them; otherwise describes are
        /// cleared.
        /// </summary>
        private void OnClickBtnPreviewMode(GameObject obj)
        {
            Sington<RightMenuImplement>.Instance().HideMenu();
            m_bIsGotoPreviewMode = true;
            if (Sington<DropCeilOpera>.Instance().IsDirty())
            {
                House.Instance().MarkDirty(true);
                House.Instance().MarkRecreate();
            }
            else
            {
                ClearDropCeilingDescibe();
            }

            Sington<StateMgr>.Instance().GotoStateAsync(typeof(DropCeilingPreviewRoamState));
        }

        /// <summary>
        /// Clears the pending show callback so returning to select mode does not jump back into
        /// edit mode. Unsaved work is offered for saving; otherwise history is dropped and the view
        /// goes back to room selection.
        /// </summary>
        private void OnClickSelectDrawArea(GameObject obj)
        {
            Sington<RightMenuImplement>.Instance().HideMenu();
            Sington<UIHelper>.Instance().ShowLengthInputView(false);
            m_ShowCallBack = null;
            if (Sington<DropCeilOpera>.Instance().IsDirty() || Sington<UIController>.Instance().GetView<MinoLix.Edit3D.DropCeilingPreview3DView>().IsOperate())
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MinoLix.MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExitToSelectArea, true);
            }
            else
            {
                // Action 
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).Clear(UpdateUndoRedoBtn);
                ExitToSelectArea();
            }
            
        }

        /// <summary>
        /// Only shows a message; no listing is produced here.
        /// </summary>
        private void OnClickBtnGenerateListing(GameObject obj)
        {
            Sington<RightMenuImplement>.Instance().HideMenu();
            MinoLix.Tool.UIHelper.Instance().LogMessage("生成清单功能开发中", MessageColor.Black);
        }

        public void ChangeUndoBtn(bool isInteractable)
        {
        }
        public void ChangeRedoBtn(bool isInteractable)
        {
        }

        /// <summary>
        /// Guards on the button's interactable state, clears describes, undoes through the
        /// drop-ceiling action manager, which refreshes the buttons through the callback, and marks
        /// the editor dirty. The right-click menu is hidden either way.
        /// </summary>
        private void Undo()
        {
            if (m_BtnUndo.GetComponent<Button>().interactable)
            {
                Sington<DescribeMgr.DescribeManager>.Instance().OnClear();
                // Action
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).Undo(UpdateUndoRedoBtn);
                Sington<DropCeilOpera>.Instance().MarkDirty(true);
            }
            Sington<RightMenuImplement>.Instance().HideMenu();
        }

        private void Redo()
        {
            if (m_BtnRedo.GetComponent<Button>().interactable)
            {
                Sington<DescribeMgr.DescribeManager>.Instance().OnClear();
                // Action
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).Redo(UpdateUndoRedoBtn);
                Sington<DropCeilOpera>.Instance().MarkDirty(true);
            }
            Sington<RightMenuImplement>.Instance().HideMenu();
        }

        /// <summary>
        /// Buttons reflect the action manager counts; for example, UndoCount 2 and RedoCount 0
        /// enable undo only.
        /// </summary>
        public void UpdateUndoRedoBtn()
        {
            // action
            MinoLix.Actions.ActionManager act = MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D);
            m_BtnUndo.GetComponent<Button>().interactable = act.UndoCount > 0;
            m_BtnRedo.GetComponent<Button>().interactable = act.RedoCount > 0;
        }

        /// <summary>
        /// Completion callback for every DropCeilOpera operation started here: clears hover and
        /// selection, drops unfinished rings from the layer, rebuilds the room's ceilings and then
        /// their dimensions and describes.
        /// </summary>
        private void OnFinishDrawDropCeil(OperationLayer layer)
        {
            m_viewModel.ClearHover();
            m_viewModel.SetSelectedDropCeil(null);
            m_viewModel.SetSelectedPoint(null);
            m_viewModel.SetSelectedLine(null);
            layer.ClearOpenRings();
            Room room = m_viewModel.GetCurOpeRoom();
            room.CreateDropCeiling();

            OnRefreshDropCeilSegmentDes();
            BindDropCeilDescribe();
        }

        public void OnRefreshWallsDes()
        {
        }

        /// <summary>
        /// Removes all ceiling dimensions and rebuilds one per straight segment of each ceiling's
        /// ring; segments on a curve get no length dimension.
        /// </summary>
        public void OnRefreshDropCeilSegmentDes()
        {
            Room selectedRoom = m_viewModel.GetCurOpeRoom();
            if (selectedRoom != null)
            {
                Sington<DescribeMgr.DescribeManager>.Instance().RemoveAllDropCeilsDescribe();
                List<DropCeiling> dropCeilings = selectedRoom.GetDropCeils();
                for (int k = 0; k < dropCeilings.Count; k++)
                {
                    List<Segment> segments = new List<Segment>();
                    List<OperationVertex> vertics = dropCeilings[k].GetRing().GetVertexArray();
                    for (int i = 0; i < vertics.Count - 1; ++i)
                    {
                        Segment seg = selectedRoom.GetDropCeilsLayer().GetSegment(vertics[i], vertics[i + 1], false);
                        if (!selectedRoom.IsSegmentOnCurver(seg))
                        {
                            segments.Add(seg);
                        }
                    }

                    List<DescribeMgr.WallSegmentDescribe> WallSegDes = new List<DescribeMgr.WallSegmentDescribe>();

                    for (int i = 0; i < segments.Count; i++)
                    {
                        // 描述信息显示
                        DescribeMgr.WallSegmentDescribe WallDes = new DescribeMgr.WallSegmentDescribe(selectedRoom, segments[i], col, DescribeMgr.WallDesLineType.Center, m_fDistance, new MinoLix.Draw2D.DelMeterToScreen(MeterToScreen));
                        WallSegDes.Add(WallDes);
                    }
                    Sington<DescribeMgr.DescribeManager>.Instance().AddDropCeilsDescribe(dropCeilings[k], WallSegDes);
                }
            }
        }

        /// <summary>
        /// Order matters: the operated room is taken from the clicked room before the dimensions,
        /// draw lists and snapshot read it. EditRoomIndex keeps the last index in the floor's room
        /// list that is this room.
        /// </summary>
        void OnEnterEditView()
        {
            Sington<UIHelper>.Instance().ShowDropCeilWebView(true);
            Sington<DropCeilDescribrMgr>.Instance().Initialize(MeterToScreen);
            m_viewModel.SetCurOpeRoom(m_viewModel.GetClickRoom());
            OnRefreshDropCeilSegmentDes();
            m_eOper = Operation.OP_Edit;

            // 编辑二维时，存储index
            List<Room> rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                if (m_viewModel.GetClickRoom() == rooms[i])
                {
                    m_viewModel.EditRoomIndex = i;
                }
            }

            Room room = m_viewModel.GetCurOpeRoom();
            
            m_RoomSelectPanel.SetActive(false);

            m_viewModel.SetDrawWindoors(GetDrawWindoors(room));
            m_viewModel.SetDrawWalls(room.GetWalls());
            m_viewModel.SetDrawRooms(new List<Room>() { room });
            OnRefreshDropCeilSegmentDes();

            m_bAdjustToCenter = true;
            m_MenuBarPanel.SetActive(true);
            // Entering from room selection snapshots the room and clears both 2D and 3D history.
            // Entering from draw mode keeps both.
            if (!m_bIsComeFromDrawMode)
            {
                TempSaveCurrentData();
                // Action
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).Clear(UpdateUndoRedoBtn);
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_3D).Clear(null);
            }
            BindDropCeilDescribe();
            m_ShowCallBack = null;
        }

        /// <summary>
        /// A held right button swallows the move. Drag operations update only while the left button
        /// is held and the cursor is inside the room; draw modes track the cursor everywhere.
        /// Middle-button panning also moves the length input to the selected curve.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_bRPress)
            {
                return true;
            }
            if (Operation.OP_Edit == m_eOper)
            {
                if (m_bLPress && m_bIsHoverSelectedRoom && Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragLine)
                {
                    Sington<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }
                else if (m_bLPress && m_bIsHoverSelectedRoom && Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragPoint)
                {
                    Sington<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }
                else if (m_bLPress && m_bIsHoverSelectedRoom && Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver)
                {
                    Sington<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }
                else if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine ||
                         Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect ||
                    Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawCircle)
                {
                    Sington<DropCeilOpera>.Instance().Update(ScreenToMeter(pos));
                }

                if (m_bMPress)
                {
                    ProcessDrag(pos);
                    Curver curver = m_viewModel.GetSelectedCurver();
                    if (curver != null)
                    {
                        Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(curver.CenterPoint, curver.GetControlPoint(), 30);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Select mode records the hovered room as clicked and enables Enter. In edit mode with no
        /// operation running, the drag model found by Tick chooses what starts: line drag, point
        /// drag, curve drag or ceiling selection.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            m_bLPress = true;
            MinoLix.Game.HouseManager.Floor floor = Sington<House>.Instance().GetCurrentFloor();
            switch (m_eOper)
            {
                case Operation.OP_Select:
                    {
                        Room room = m_viewModel.GetHoverRoom();
                        if (room != null)
                        {
                            m_viewModel.SetClickRoom(room);
                            EnableEnterBtn();
                        }
                    }
                    break;
                case Operation.OP_Edit:
                    if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_None)
                    {
                        if (m_eDragModel == DragModel.DM_Line)
                        {
                            m_viewModel.SetSelectedLine(m_viewModel.GetHoverLine());
                            m_viewModel.SetSelectedDropCeil(null);
                            m_viewModel.SetSelectedPoint(null);
                            Sington<DropCeilOpera>.Instance().BeginDragLine(floor, m_viewModel.GetCurOpeRoom(), m_viewModel.GetHoverLine().GetSegment(), OnFinishDrawDropCeil);
                        }
                        else if (m_eDragModel == DragModel.DM_Point)
                        {
                            m_viewModel.SetSelectedDropCeil(null);
                            m_viewModel.SetSelectedCurver(null);
                            m_viewModel.SetSelectedLine(null);
                            m_viewModel.SetSelectedPoint(m_viewModel.GetHoverPoint());
                            Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                            Sington<DropCeilOpera>.Instance().BeginDragPoint(floor, m_viewModel.GetCurOpeRoom(), m_viewModel.GetSelectedPoint(), OnFinishDrawDropCeil, null);
                        }
                        else if (m_eDragModel == DragModel.DM_Curver)
                        {
                            // A curve drag opens an undo action before the operation starts;
                            // OnLButtonUp closes it only if the rebuilt curve is accepted.
                            if (IsHoverCurverCtrlPoint(pos))// 鼠标要处于控制点上才可以改变曲线半径
                            {
                                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).Begin<MinoLix.Actions.DropCeiling2DAction>(m_viewModel.GetCurOpeRoom());
                                Sington<DropCeilOpera>.Instance().BeginDragCurver(floor, m_viewModel.GetCurOpeRoom(), m_viewModel.GetSelectedCurver(), OnFinishDrawDropCeil);
                            }
                        }
                        else if (m_eDragModel == DragModel.DM_DropCeiling)
                        {
                            m_viewModel.SetSelectedDropCeil(m_viewModel.GetHoverDropCeil());
                            m_viewModel.SetSelectedLine(null);
                            m_viewModel.SetSelectedPoint(null);
                            m_viewModel.SetSelectedCurver(null);
                            Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Captures the pan anchor used by DragCanvas.
        /// </summary>
        public override bool OnMButtonDown(Vector3 pos)
        {
            m_bMPress = true;
            m_vMClick = pos;
            m_vCanvasCenter = m_viewModel.GetPixelOrigin();
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            m_bMPress = false;
            return true;
        }

        /// <summary>
        /// Only requests a refit; the next render pass of the current mode does the work.
        /// </summary>
        public override void OnResolutionChanged(float width, float height)
        {
            m_bAdjustToCenter = true;
        }

        /// <summary>
        /// Zoom is allowed in edit mode while not panning. It stops at a pixel scale of 0.2 going
        /// out and 2 going in; for example, at 2.0 a positive delta is refused and returns false.
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            if (Operation.OP_Edit == m_eOper && !m_bMPress)
            {
                if ((m_viewModel.GetPixelScale() <= 0.2 && delta < 0) ||
                     (m_viewModel.GetPixelScale() >= 2 && delta > 0))
                {
                    return false;
                }
                m_viewModel.ScalePixel(delta);
                Sington<DropCeilOpera>.Instance().RefreshLengthView();
            }
            return true;
        }

        /// <summary>
        /// Draw modes take the release as a point only inside the operated room. Line and point
        /// drags end their operation. A curve drag with a radius above m_ValideRadius deletes the
        /// curve's old segments and rebuilds it as a circle of the new radius about its centre.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLPress = false;
            if (m_bRPress)
            {
                return true;
            }
            Vector2 vMeterPos = ScreenToMeter(pos);
            if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewLine
                    || Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawNewRect
                    || Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DrawCircle)
            {
                Room room = m_viewModel.GetCurOpeRoom();
                if (room != null)
                {
                    if (room.IsPointInRoom(vMeterPos, false))
                    {
                        Sington<DropCeilOpera>.Instance().FinishDragging(); 
                    }
                }
            }
            else if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragLine ||
                     Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragPoint)
            {
                Sington<DropCeilOpera>.Instance().EndOperation();
            }
            else if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_DragCurver)
            {
                Room currRoom = m_viewModel.GetCurOpeRoom();
                Curver curver = m_viewModel.GetSelectedCurver();
                if (curver != null)
                {
                    float radius = (curver.CenterPoint - curver.GetControlPoint()).magnitude;
                    if (radius > m_ValideRadius)
                    {
                        // segment
                        List<Segment> arrSegs = currRoom.GetDropCeilsLayer().GetCurverSegmes(curver);
                        for(int i = 0; i < arrSegs.Count; i++)
                        {
                            currRoom.GetDropCeilsLayer().DeleteSegment(arrSegs[i]);
                        }

                        // curver
                        Vector3[] pts = CGMath.CirclePoints(curver.CenterPoint, Vector2.right, Vector2.up, radius);
                        List<Vector2> aimPts = new List<Vector2>();
                        for (int j = 0; j < pts.Length; ++j)
                        {
                            aimPts.Add(pts[j]);
                        }
                        m_viewModel.GetSelectedCurver().UpdateCurver(aimPts);
                        // The undo action opened on press is ended only when the layer accepts the
                        // new curve.
                        if (currRoom.GetDropCeilsLayer().AddCurver(curver, currRoom.GetDropCeilsLayer().GetDefaultSegmentExtent(), true))
                        {
                            Sington<DropCeilOpera>.Instance().PostChange();
                            MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).End(UpdateUndoRedoBtn);
                        }
                        Sington<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
                    }
                }
            }
            
            // Releasing over a curve selects the hovered curve, or keeps the previous one, and
            // opens the length input on its radius. The other selections are cleared so only the
            // curve is active.
            if (m_eDragModel == DragModel.DM_Curver)
            {
                Curver curverOld = m_viewModel.GetSelectedCurver();
                Curver curverNew = m_viewModel.GetHoveCurver();
                if (curverNew != null)
                {
                    m_viewModel.SetSelectedCurver(curverNew);
                }
                else
                {
                    m_viewModel.SetSelectedCurver(curverOld);
                }
                m_eDragModel = DragModel.DM_DragCurver;
                Sington<UIHelper>.Instance().ShowLengthInputView(true, MeterToScreen);
                Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(m_viewModel.GetSelectedCurver().CenterPoint, m_viewModel.GetSelectedCurver().GetControlPoint(), 30);
                m_viewModel.SetSelectedDropCeil(null);
                m_viewModel.SetSelectedLine(null);
                m_viewModel.SetSelectedPoint(null);
            }

            return true;
        }

        /// <summary>
        /// In select mode, right-clicking empty space clears the clicked room. In edit mode it ends
        /// or resets the running operation; with none running it opens the ceiling menu, deselects
        /// a curve, or clears the selection.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            m_bRPress = false;
            switch (m_eOper)
            {
                case Operation.OP_Select:
                    {
                        Room room = m_viewModel.GetHoverRoom();
                        if (room == null)
                        {
                            m_viewModel.SetClickRoom(null);
                            DisableEnterBtn();
                        }
                    }
                    break;
                case Operation.OP_Edit:
                    if (Sington<DropCeilOpera>.Instance().IsOperating())
                    {
                        if (Sington<DropCeilOpera>.Instance().IsDrawNewLine())
                        {
                            // On the second click of a line, the line is completed and the layer
                            // updated. The undo action is closed only when the closed-ring count
                            // grew, that is when the line closed a new ceiling.
                            if (Sington<DropCeilOpera>.Instance().GetCurClickMode() == DropCeilOpera.ClickMode.CM_Second)
                            {
                                Sington<DropCeilOpera>.Instance().AddNewLineComplete();
                                Sington<DropCeilOpera>.Instance().PostChange();

                                int CurCloseRingCount = m_viewModel.GetCurOpeRoom().GetDropCeilsLayer().GetLayerClosedRingList().Count;

                                if (Sington<DropCeilOpera>.Instance().OldCloseRingCount < CurCloseRingCount)
                                {
                                    MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_DropCeiling2D).End(UpdateUndoRedoBtn);
                                }
                            }

                            Sington<DropCeilOpera>.Instance().ResetPointInfo();
                        }
                        else if (Sington<DropCeilOpera>.Instance().IsDrawNewRect())
                        {
                            Sington<DropCeilOpera>.Instance().ResetPointInfo();
                        }
                        else if (Sington<DropCeilOpera>.Instance().IsDrawNewCircle())
                        {
                            Sington<DropCeilOpera>.Instance().ResetPointInfo();
                        }
                        else if (Sington<DropCeilOpera>.Instance().IsDragCircle())
                        {
                            Sington<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
                            Sington<DropCeilOpera>.Instance().ResetPointInfo();
                            m_eDragModel = DragModel.None;
                            m_viewModel.SetSelectedCurver(null);
                            Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                        }
                        else
                        {
                            EnableCapture(true);
                            m_eDragModel = DragModel.None;
                            Sington<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
                        }
                    }
                    else if (Sington<DropCeilOpera>.Instance().GetOpMode() == DropCeilOpera.OpMode.OM_None)
                    {
                        // Right-clicking a ceiling selects it, opens its context menu and drops
                        // any curve selection.
                        if (IsHoverOnDropCeil(pos))// 右击选中顶棚
                        {
                            // right menu
                            DropCeiling dropCeil = m_viewModel.GetHoverDropCeil();
                            m_viewModel.SetSelectedDropCeil(dropCeil);
                            ShowDropCeilingRightMenu(dropCeil);
                            
                            m_viewModel.SetSelectedCurver(null);
                            Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                        }
                        else if (m_eDragModel == DragModel.DM_Curver)
                        {
                            EnableCapture(true);
                            m_eDragModel = DragModel.None;
                            m_viewModel.SetSelectedCurver(null);
                            
                            Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
                        }
                        else
                        {
                            ClearSelectDropInfo();
                        }
                    }
                    break;
            }
            
            return true;
        }

        /// <summary>
        /// Ctrl+Y redoes and Ctrl+Z undoes through the button handlers, so the interactable guards
        /// still apply. Y and Z are reported handled even without Ctrl.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            switch (key)
            {
                case KeyCode.Y:
                    if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                    {
                        OnClickRedo(null);
                    }
                    return true;
                case KeyCode.Z:
                    if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                    {
                        OnClickUndo(null);
                    }
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Escape clears the selection. Delete removes the selected ceiling, or with none selected
        /// asks DropCeilOpera to delete its current point.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            switch (key)
            {
                case KeyCode.Escape:
                    {
                        ClearSelectDropInfo();
                        return true;
                    }
                case KeyCode.Delete:
                    {
                        DropCeiling dropCeiling = m_viewModel.GetSelectedDropCeil();
                        if (dropCeiling != null)
                        {
                            Sington<DropCeilOpera>.Instance().DeleteDropCeiling(dropCeiling);
                        }
                        else
                        {
                            Sington<DropCeilOpera>.Instance().DeleteCurrentPoint();
                        }
                        return true;
                    }
            }

            return false;
        }

        public override void EnableCapture(bool bEnable)
        {
            base.EnableCapture(bEnable);
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            m_bRPress = true;
            return true;
        }

        /// <summary>
        /// Keeps the control point's direction from the centre and sets its distance to the given
        /// length; for example, centre (0,0), control (1,0) and length 2 give (2,0).
        /// </summary>
        void UpdateRadius(float lengh)
        {
            Curver curver = m_viewModel.GetSelectedCurver();
            if (curver != null)
            {
                Vector2 dir = (curver.GetControlPoint() - curver.CenterPoint).normalized;
                curver.SetControlPoint(curver.CenterPoint + dir * lengh);
            }
        }

        /// <summary>
        /// Opens the drop-ceiling context menu with the ceiling passed as user data; null shows
        /// nothing.
        /// </summary>
        private void ShowDropCeilingRightMenu(DropCeiling dropCeiling)
        {
            if (dropCeiling != null)
            {
                RightMenuParamter param = new RightMenuParamter();
                param.userData = dropCeiling;
                Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.DropCeiling, param, "吊顶");
            }
        }

        /// <summary>
        /// Snapshot of the operated room: the ceiling objects with their lamp flag and thickness in
        /// matching order, plus a deep copy of the ceiling layer.
        /// </summary>
        private void TempSaveCurrentData()
        {
            m_lstDropCeilings.Clear();
            m_lstDropCeilLamp.Clear();
            m_lstDropCeilDesData.Clear();

            List<DropCeiling> drops = m_viewModel.GetCurOpeRoom().GetDropCeils();
            for(int i = 0; i < drops.Count; i++)
            {
                m_lstDropCeilings.Add(drops[i]);
                m_lstDropCeilLamp.Add(drops[i].IsAttachLamp);
                m_lstDropCeilDesData.Add(drops[i].Data.Thickness);
            }
            m_layer = OperationLayer.DeepCopyTo(m_viewModel.GetCurOpeRoom().GetDropCeilsLayer());

            
        }

        /// <summary>
        /// Reinstalls the saved layer, rebuilds the ceilings from it, and copies back lamp flag and
        /// thickness for each new ceiling whose ring guid matches a saved one. This copying is done
        /// only when the ceiling count equals the snapshot's.
        /// </summary>
        public void RecoverSaveData()
        {
            Room room = m_viewModel.GetCurOpeRoom();
            room.ClearDropCeils();
            room.SetDropCeilsLayer(m_layer);
            room.GetDropCeilsLayer().PostChanged(null);
            Sington<CeilingManager>.Instance().RemoveCeilingAtRoom(room);
            room.CreateDropCeiling();

            List<DropCeiling> drops = room.GetDropCeils();
            if (drops.Count == m_lstDropCeilings.Count)
            {
                for (int i = 0; i < drops.Count; i++)
                {
                    int idx = SameDropCeiling(drops[i], m_lstDropCeilings);
                    if (idx >= 0)
                    {
                        drops[i].Data.Thickness = m_lstDropCeilDesData[idx];
                        drops[i].IsAttachLamp = m_lstDropCeilLamp[idx];
                    }
                }
            }
        }

        /// <summary>
        /// Index of the first ceiling with the same ring guid, or -1 when none matches.
        /// </summary>
        int SameDropCeiling(DropCeiling drop, List<DropCeiling> dropCeils)
        {
            for (int i = 0; i < dropCeils.Count; i++)
            {
                if (dropCeils[i].GetRing().GetGuid().Equals(drop.GetRing().GetGuid()))
                {
                    return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// Queues SetOrigionClickRoom then OnEnterEditView onto the show callback so the next
        /// OnShow re-enters editing of the operated room. The click room has to be set first
        /// because OnEnterEditView reads it.
        /// </summary>
        public void GotoEditView()
        {
            if (m_ShowCallBack == null)
            {
                m_ShowCallBack = SetOrigionClickRoom;
            }
            else
            {
                m_ShowCallBack += SetOrigionClickRoom;
            }
            m_ShowCallBack += OnEnterEditView;
        }

        /// <summary>
        /// Marks the entry as coming from draw mode and re-selects the operated room as the clicked
        /// room.
        /// </summary>
        void SetOrigionClickRoom()
        {
            m_bIsComeFromDrawMode = true;
            m_viewModel.SetClickRoom(m_viewModel.GetCurOpeRoom());
        }

        /// <summary>
        /// Drops the ceiling and curve selection, hides the length input and returns DropCeilOpera
        /// to no operation.
        /// </summary>
        public void ClearSelectDropInfo()
        {
            m_viewModel.SetSelectedDropCeil(null);
            m_viewModel.SetSelectedCurver(null);
            Sington<UIHelper>.Instance().ShowLengthInputView(false, MeterToScreen);
            Sington<DropCeilOpera>.Instance().SetOpModel(DropCeilOpera.OpMode.OM_None);
        }

        /// <summary>
        /// Expects at least two toggles: index 0 controls heights, index 1 controls describes.
        /// </summary>
        public void SetShow(Toggle[] tgl)
        {
            m_ToggleShowHeight = tgl[0];
            m_ToggleShowDescribe = tgl[1];
        }

        /// <summary>
        /// Copies each list item's anchored position from the same index in the wide or narrow
        /// layout array.
        /// </summary>
        public void ChangeMenuSpacing(bool isWide)
        {
            for (int i = 0; i < m_ListPanelItems.Length; i++)
            {
                RectTransform rectTransform = m_ListPanelItems[i].GetComponent<RectTransform>();
                if (isWide)
                {
                    rectTransform.anchoredPosition = m_ListPanelItemsPosFullScreen[i].GetComponent<RectTransform>().anchoredPosition;
                }
                else
                {
                    rectTransform.anchoredPosition = m_ListPanelItemsPosNotFull[i].GetComponent<RectTransform>().anchoredPosition;
                }
            }
        }

        private void EnableEnterBtn()
        {
            m_BtnEnter.GetComponent<Button>().interactable = true;
        }

        private void DisableEnterBtn()
        {
            m_BtnEnter.GetComponent<Button>().interactable = false;
        }

        /// <summary>
        /// Draws each contour of the selected ceiling's inner polygon as a closed loop: consecutive
        /// vertices, then last back to first. A null contour is logged and skipped.
        /// </summary>
        void DrawSelectedAreaBorder(Color32 col)
        {
            VertexList[] contour = m_viewModel.GetSelectedDropCeil().GetInnerPolygon().Contour;
            if (contour == null)
            {
                UnityEngine.Debug.Log("selected dropceil polygon contour is null");
                return;
            }
            foreach (VertexList list in contour)
            {
                for (int i = 1; i < list.arrVertex.Count; i++)
                {
                    Vector2 end = list.arrVertex[i].ToVector2();
                    Vector2 start = list.arrVertex[i - 1].ToVector2();
                    GLDraw.DrawLine2D(MeterToScreen(end), MeterToScreen(start), col);
                }
                Vector2 a = list.arrVertex[0].ToVector2();
                Vector2 b = list.arrVertex[list.arrVertex.Count - 1].ToVector2();
                GLDraw.DrawLine2D(MeterToScreen(a), MeterToScreen(b), col);
            }
        }

        /// <summary>
        /// Hover and interaction category kept in m_eDragModel; the New values mark a creation in
        /// progress, during which Tick does not reclassify.
        /// </summary>
        private enum DragModel
        {
            None = 0,
            DM_Line = 1,
            DM_Curver = 2,
            DM_DragCurver = 3,
            DM_Point = 4,
            DM_DropCeiling = 5,
            DM_Room = 6,
            DM_NewRect = 7,
            DM_NewCircle = 8,
            DM_NewLine = 9,
            DM_Canvas = 10,
        }

        /// <summary>
        /// Stage of the editor: picking a room, or editing the chosen room's drop ceilings.
        /// </summary>
        private enum Operation
        {
            OP_Select = 0,
            OP_Edit = 1,
        }
    }
}
