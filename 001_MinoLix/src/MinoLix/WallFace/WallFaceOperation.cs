using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.OM;
using MinoLix.UIMgr;
using MinoLix.Mesher;
using MinoLix.Game.HouseManager;
using MinoLix.Draw2D;
using DG.Tweening;

namespace MinoLix.WallFace
{
    /// <summary>
    /// Editing controller reached through Sington&lt;WallFaceOperation&gt;.Instance(). All of its
    /// state covers one wall face at a time: m_WallFaceData must be set by InitWallFaceData before
    /// most members are called.
    /// </summary>
    public class WallFaceOperation: Sington<WallFaceOperation>
    {
        #region const value
        /// <summary>
        /// Minimum distance the second placed point must keep from the first (see
        /// IsSecondNewPointVaild), so a click that barely moves is not taken as a new corner.
        /// </summary>
        private const float m_fAnchorPointTolerance = 0.121f;
        /// <summary>
        /// Snap radius in metres, used for snapping to the polyline's first point, for per-axis
        /// snapping in AbsorbPoint, and as the extra band beyond a waistline's half width in
        /// AbsorbWaistlineCenterHeight.
        /// </summary>
        private const float m_fAbsorbPointTolerance = 0.06f;
        /// <summary>
        /// Passed as the width of every WallFaceAreaDragLine; UpdateNewWaistlinePoint also uses it
        /// as the half height of the new waistline preview, giving a 0.06 tall band.
        /// </summary>
        private const float m_fDragLineWidth = 0.03f;
        #endregion
        /// <summary>
        /// Current interaction. The three drag values are tested by IsDragMode, and the three
        /// creation values by IsNewAreaMode.
        /// </summary>
        public enum OpMode
        {
            OM_None = 0,
            OM_DragPoint = 1,
            OM_DragLine,
            OM_DragWaistline,
            OM_NewLine,
            OM_NewRect,
            OM_NewWaistLine,
        }

        /// <summary>
        /// Placement step while creating: CM_First waits for the first point and CM_Second for the
        /// next one. CM_ConfirmedOnePoint is set only in rectangle mode, after the width has been
        /// typed and only the height is still open.
        /// </summary>
        public enum ClickMode
        {
            CM_None = 0,
            CM_First = 1,
            CM_Second,
            CM_ConfirmedOnePoint,
        }

        #region private param
        /// <summary>
        /// Height of a waistline built from a typed value in OnSetLengthInput.
        /// </summary>
        private const float m_fDefaultWaistlineWidth = 0.06f;
        /// <summary>
        /// Height used, negated, for the waistline preview before the cursor has ever entered the
        /// wall face.
        /// </summary>
        private const float m_fDefaultNewWaistlineHeight = 1.03f;
        /// <summary>
        /// Last preview height. It is reused while the cursor is off the wall, so the preview stays
        /// where it was left.
        /// </summary>
        private float m_fTempNewWaistlineHeight = 0f;
        /// <summary>
        /// Latched to true by IsHoverOnWallFace and cleared by ResetCreteStep.
        /// </summary>
        private bool m_bHasMouseEnterWallFaceInNewWaistline = false;

        private WallFaceWaistLine m_SelectedWaistLine = null;
        private WallFaceArea m_SelectedArea = null;
        private OpMode m_CurOpMode = OpMode.OM_None;
        private ClickMode m_ClickMode = ClickMode.CM_None;

        /// <summary>
        /// Editable copy of the selected outline. Drags move its vertices, and EndDrag reads its
        /// first valid closed ring back into the real object.
        /// </summary>
        private OperationLayer m_SelectedObjLayer = null;

        /// <summary>
        /// Points confirmed so far while creating. A waistline always holds exactly four corners,
        /// and a finished rectangle holds four corners.
        /// </summary>
        private List<Vector2> m_lstNewAreaPoints = new List<Vector2>();
        /// <summary>
        /// Set on each cursor update in line mode when the cursor snapped onto the polyline's first
        /// point; FinishCreatingStep then closes the polygon.
        /// </summary>
        private bool m_bAbsordNewLinePoints = false;
        /// <summary>
        /// Pending points. m_vFirst is the last anchored point, and m_vSecond follows the cursor or
        /// a typed length.
        /// </summary>
        private Vector2 m_vFirst = Vector2.zero, m_vSecond = Vector2.zero;

        private WallFaceData m_WallFaceData = null;

        private List<WallFaceAreaDragLine> m_lstDragLines = new List<WallFaceAreaDragLine>();
        private WallFaceAreaDragLine m_DraggingLine = null;

        private OperationVertex m_DraggingPoint = null;
        private List<OperationVertex> m_lstDragOpeVertex = new List<OperationVertex>();
        private Vector2 m_vStartDraggingWaistlinePoint = Vector2.zero;


        private DelScreenToMeter m_ScreenToMeter = null;
        private DelMeterToScreen m_MeterToScreen = null;

        /// <summary>
        /// Coordinates the cursor may snap to, rebuilt from the wall, its holes, the areas and the
        /// waistlines whenever a drag or creation step starts.
        /// </summary>
        private List<Vector2> m_lstAbsordPoints = new List<Vector2>();

        /// <summary>
        /// Snapshot history of the area group. m_xmlIndex is the snapshot currently shown, and -1
        /// means none has been taken.
        /// </summary>
        private List<XmlDocument> m_lstXmlDocument = new List<XmlDocument>();
        private int m_xmlIndex = -1;
        #endregion

        #region public properity
        public WallFaceWaistLine SelectedWaistLine { get { return m_SelectedWaistLine; } }
        public WallFaceArea SelectedArea { get { return m_SelectedArea; } }
        public List<Vector2> NewAreaPoints { get { return m_lstNewAreaPoints; } }
        public Vector2 FirstPoint { get { return m_vFirst; } }
        public Vector2 SecondPoint { get { return m_vSecond; } }
        public WallFaceData WallFaceData { get { return m_WallFaceData; } }
        public WallFaceAreaDragLine DraggingLine { get { return m_DraggingLine; } }
        /// <summary>
        /// Set by AbsorbWaistlineCenterHeight to the y of the point a waistline edge last snapped
        /// to; it is not cleared when snapping stops.
        /// </summary>
        public float AbsorbHeightOnOperateWaistline { get; set; }

        /// <summary>
        /// True only while TempLoad is deserialising a snapshot, so code reached from
        /// SerializeInAreaDatas can tell a restore apart from a normal edit.
        /// </summary>
        private bool m_bIsTempXml = false;
        public bool IsTempXml { get { return m_bIsTempXml; } }

        private WallFaceData m_WallFaceDataCopyBase = null;
        public WallFaceData WallFaceDataCopyBase { get { return m_WallFaceDataCopyBase; } set { m_WallFaceDataCopyBase = value;} }
        #endregion

        #region main logic
        /// <summary>
        /// Detaches the area group from its owning room for the whole editing session and hands the
        /// data to WallFaceAreaMgr. OnExit adds the group back.
        /// </summary>
        public void InitWallFaceData(WallFaceData data)
        {
            m_WallFaceData = data;
            m_WallFaceData.AreaGroup.GetOwner<Room>().RemoveWallFaceAreaGroup(m_WallFaceData.AreaGroup);
            Sington<WallFaceAreaMgr>.Instance().InitWallFaceData(m_WallFaceData);
        }

        /// <summary>
        /// Gives the group back to its room only if it is still valid, and rebuilds its tile zone
        /// objects. m_WallFaceData is cleared, so InitWallFaceData must run again before more
        /// editing.
        /// </summary>
        public void OnExit()
        {
            if(m_WallFaceData.AreaGroup.IsVaild == true)
            {
                m_WallFaceData.AreaGroup.GetOwner<Room>().AddWallFaceAreaGroup(m_WallFaceData.AreaGroup);
                m_WallFaceData.AreaGroup.RebuildAllTileZoneObj();
            }
            m_WallFaceData = null;
            ExitSelectedState();
        }
        /// <summary>
        /// Same reattachment as OnExit, but m_WallFaceData is kept so editing on this wall can go
        /// on.
        /// </summary>
        public void OnExitSelectArea()
        {
            if(m_WallFaceData.AreaGroup.IsVaild == true)
            {
                m_WallFaceData.AreaGroup.GetOwner<Room>().AddWallFaceAreaGroup(m_WallFaceData.AreaGroup);
                m_WallFaceData.AreaGroup.RebuildAllTileZoneObj();
            }
            ExitSelectedState();
        }

        /// <summary>
        /// Returns null when no wall face is being edited.
        /// </summary>
        public List<WallFaceArea> GetAllWallFaceArea()
        {
            if(m_WallFaceData == null)
                return null;

            return m_WallFaceData.AreaGroup.GetAllWallFaceArea();
        }
        public void ClearAllWallFaceArea()
        {
            m_WallFaceData.AreaGroup.ClearAllWallFaceArea();
        }

        public void InitCoordinateChangeDel(DelScreenToMeter delScreenToMeter, DelMeterToScreen delMeterToScreen)
        {
            m_ScreenToMeter = delScreenToMeter;
            m_MeterToScreen = delMeterToScreen;
        }
        /// <summary>
        /// Makes the area the only selection (any waistline is dropped). Its inner outline is
        /// copied into a fresh layer, which is registered with WallFaceDistanceManager for distance
        /// labels, and drag handles are built from it.
        /// </summary>
        public void SelectWallFaceArea(WallFaceArea area)
        {
            m_SelectedWaistLine = null;
            
            m_SelectedArea = area;
            m_SelectedObjLayer = new OperationLayer();
            UpdateSelectedAreaLayer();
            Sington<WallFaceDistanceManager>.Instance().SetOperationLayer(m_SelectedArea, m_SelectedObjLayer);
            Sington<WallFaceDistanceManager>.Instance().ResetDescribe();
            UpdateDragDatas();
        }
        /// <summary>
        /// Mirror of SelectWallFaceArea for a waistline, which uses its outer outline instead of
        /// the inner one.
        /// </summary>
        public void SelectWaistLine(WallFaceWaistLine waistLine)
        {
            m_SelectedArea = null;

            m_SelectedWaistLine = waistLine;
            m_SelectedObjLayer = new OperationLayer();
            UpdateSelectedWaistLineLayer();
            Sington<WallFaceDistanceManager>.Instance().SetOperationLayer(m_SelectedWaistLine, m_SelectedObjLayer);
            Sington<WallFaceDistanceManager>.Instance().ResetDescribe();
            UpdateDragDatas();
        }

        private void UpdateSelectedAreaLayer()
        {
            List<Vector2> areaPoints = m_SelectedArea.GetInnerPoints();
            areaPoints.Add(areaPoints[0]);  // for connecting first and last point
            // PointTolerance 0 keeps every outline vertex distinct in the layer rather than
            // merging nearby ones.
            m_SelectedObjLayer.Reset(null);
            m_SelectedObjLayer.PointTolerance = 0;
            m_SelectedObjLayer.AddPolygon(areaPoints, 0f, false);
        }

        private void UpdateSelectedWaistLineLayer()
        {
            List<Vector2> areaPoints = m_SelectedWaistLine.GetOuterPoints();
            areaPoints.Add(areaPoints[0]);  // for connecting first and last point
            m_SelectedObjLayer.Reset(null);
            m_SelectedObjLayer.PointTolerance = 0;
            m_SelectedObjLayer.AddPolygon(areaPoints, 0f, false);
        }
        /// <summary>
        /// Clears the distance labels and selection, ends any drag, and drops the layer together
        /// with its drag handles; the wall data itself is untouched.
        /// </summary>
        public void ExitSelectedState()
        {
            Sington<WallFaceDistanceManager>.Instance().ClearSegDescribes();
            Sington<WallFaceDistanceManager>.Instance().ClearSelected();
            ExitDragState();
            m_SelectedArea = null;
            m_SelectedWaistLine = null;
            m_SelectedObjLayer = null;
            ClearDragLines();
            ClearDragOpeVertexList();
        }

        /// <summary>
        /// Rebuilds the handles from the layer's current segments. It is called after every vertex
        /// move, because the segment objects may change when points move.
        /// </summary>
        public void UpdateDragDatas()
        {
            ClearDragLines();
            ClearDragOpeVertexList();
            CreateDragLines();
        }
        private void ClearDragLines()
        {
            m_lstDragLines.Clear();
        }
        /// <summary>
        /// Does nothing without a layer. A waistline takes priority if both selections were ever
        /// set.
        /// </summary>
        private void CreateDragLines()
        {
            if (m_SelectedObjLayer == null)
                return;

            if (m_SelectedWaistLine != null)
            {
                CreateWaistlineDragLines();
            }
            else if(m_SelectedArea != null)
            {
                CreateWallFaceAreaDragLines();
            }
        }
        /// <summary>
        /// Every segment of an area becomes a drag line, and each segment's start vertex becomes a
        /// drag vertex. A closed ring thus yields one vertex per corner.
        /// </summary>
        private void CreateWallFaceAreaDragLines()
        {
            List<Segment> segs = m_SelectedObjLayer.GetLayerSegmentList();
            for (int i = 0; i < segs.Count; ++i)
            {
                Segment seg = segs[i];
                AddDragVertex(seg.GetStart());

                WallFaceAreaDragLine line = new WallFaceAreaDragLine(m_fDragLineWidth);
                line.Init(seg);
                m_lstDragLines.Add(line);
            }
        }
        /// <summary>
        /// Drag lines are made only when the waistline's length is within 0.01 of the wall length,
        /// and then only for segments whose length differs from the band width. For a full-width
        /// band that means its two long horizontal edges, not the short ends. Vertices are
        /// collected in every case.
        /// </summary>
        private void CreateWaistlineDragLines()
        {
            float length = m_SelectedWaistLine.GetLength();
            float width = m_SelectedWaistLine.GetWidth();
            // Example: wall length 4.00 and waistline length 4.0002 gives a difference under 0.01,
            // so the band counts as spanning the wall.
            bool isIncludeWallFace = CGMath.IsZeroFloat(m_WallFaceData.Length - length, 0.01f);

            List<Segment> segs = m_SelectedObjLayer.GetLayerSegmentList();
            for (int i = 0; i < segs.Count; ++i)
            {
                Segment seg = segs[i];
                AddDragVertex(seg.GetStart());
                if (isIncludeWallFace && (CGMath.IsZeroFloat(seg.Length - width, 0.01f) == false))
                {
                    WallFaceAreaDragLine line = new WallFaceAreaDragLine(m_fDragLineWidth);
                    line.Init(seg);
                    m_lstDragLines.Add(line);
                }
            }
        }
        /// <summary>
        /// Keeps the vertex list free of duplicates, since neighbouring segments share vertices.
        /// </summary>
        private void AddDragVertex(OperationVertex opeVertex)
        {
            if (m_lstDragOpeVertex.Contains(opeVertex) == false)
            {
                m_lstDragOpeVertex.Add(opeVertex);
            }
        }

        public List<WallFaceAreaDragLine> GetDragLines()
        {
            return m_lstDragLines;
        }
        public List<OperationVertex> GetDragOpeVertexList()
        {
            return m_lstDragOpeVertex;
        }
        public void ClearDragOpeVertexList()
        {
            m_lstDragOpeVertex.Clear();
        }

        /// <summary>
        /// Snap targets are rebuilt after the mode is set, because InitAbsorbPoints reads the mode
        /// to drop the dragged vertex's own position.
        /// </summary>
        public void BeginDragAreaPoint(OperationVertex dragPoint)
        {
            m_CurOpMode = OpMode.OM_DragPoint;
            m_DraggingPoint = dragPoint;
            UpdateAbsorbPoints();
        }

        /// <summary>
        /// For areas, WallFaceDistanceManager starts editing the dragged segment so its distances
        /// can be shown while it moves.
        /// </summary>
        public void BeginDragAreaLine(WallFaceAreaDragLine dragLine)
        {
            m_CurOpMode = OpMode.OM_DragLine;
            m_DraggingLine = dragLine;
            UpdateAbsorbPoints();
            if (m_SelectedArea != null)
            {
                Segment segment = m_DraggingLine.GetSegment();
                Sington<WallFaceDistanceManager>.Instance().BeginEdit(segment);
            }
        }

        /// <summary>
        /// Stores the cursor position where the drag began; UpdateDraggingWaistline measures
        /// vertical movement from it.
        /// </summary>
        public void BeginDragWaistline(Vector2 vStartDragPos)
        {
            m_CurOpMode = OpMode.OM_DragWaistline;
            UpdateAbsorbPoints();
            m_vStartDraggingWaistlinePoint = vStartDragPos;
        }

        public bool IsDragMode()
        {
            return (m_CurOpMode == OpMode.OM_DragPoint || m_CurOpMode == OpMode.OM_DragLine || m_CurOpMode == OpMode.OM_DragWaistline);
        }
        public bool IsDragPoint()
        {
            return m_CurOpMode == OpMode.OM_DragPoint;
        }
        public bool IsDragLine()
        {
            return m_CurOpMode == OpMode.OM_DragLine;
        }
        public bool IsDragWaistline()
        {
            return m_CurOpMode == OpMode.OM_DragWaistline;
        }

        /// <summary>
        /// Commits whichever object is selected, then always takes an undo snapshot, including when
        /// the commit deleted the object.
        /// </summary>
        public void EndDrag()
        {
            ClearAbsorbPoints();
            if (m_SelectedWaistLine != null)
            {
                EndDragWaistLine();
            }
            else if (m_SelectedArea != null)
            {
                EndDragArea();
            }
            Sington<WallFaceDistanceManager>.Instance().ResetDescribe();
            TempSave();
        }

        /// <summary>
        /// The area takes the first valid closed ring from the layer. If WallFaceAreaMgr rejects it
        /// or anything throws, the area is deleted and the selection is cleared. Otherwise the
        /// layer and handles are rebuilt from the stored result and the drag ends.
        /// </summary>
        private void EndDragArea()
        {
            try
            {
                UpdateSelectedAreaRing();

                if (Sington<WallFaceAreaMgr>.Instance().UpdateWallFaceArea(m_SelectedArea) == true)
                {
                    UpdateSelectedAreaLayer();
                    UpdateDragDatas();
                    ExitDragState();
                }
                else
                {
                    m_SelectedArea.DeleteMe();
                    ExitSelectedState();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + " : " + ex.StackTrace);
                m_SelectedArea.DeleteMe();
                ExitSelectedState();
            }
        }
        /// <summary>
        /// Same commit flow as EndDragArea. On success the vertical texture scale is readjusted and
        /// the style panel refreshed before the handles are rebuilt.
        /// </summary>
        private void EndDragWaistLine()
        {
            try
            {
                UpdateSelectedWaistLinePolygon();

                if (Sington<WallFaceAreaMgr>.Instance().UpdateWallFaceWaistLine(m_SelectedWaistLine) == true)
                {
                    m_SelectedWaistLine.AutoAdjustVScale();
                    UpdateStyleSettingUI();
                    UpdateSelectedWaistLineLayer();
                    UpdateDragDatas();
                    ExitDragState();
                }
                else
                {
                    m_SelectedWaistLine.DeleteMe();
                    ExitSelectedState();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + " :  " + ex.StackTrace);
                m_SelectedWaistLine.DeleteMe();
                ExitSelectedState();
            }
        }

        /// <summary>
        /// Only the first valid ring is used, and it is marked dirty after being read. A layer with
        /// no valid ring leaves the area unchanged before validation.
        /// </summary>
        private void UpdateSelectedAreaRing()
        {
            List<Ring> lstClosedRings = m_SelectedObjLayer.GetLayerClosedRingList();
            for (int i = 0; i < lstClosedRings.Count; ++i)
            {
                if (lstClosedRings[i].IsValid())
                {
                    m_SelectedArea.Init(lstClosedRings[i]);
                    lstClosedRings[i].MarkDirty();
                    break;
                }
            }
        }
        private void UpdateSelectedWaistLinePolygon()
        {
            List<Ring> lstClosedRings = m_SelectedObjLayer.GetLayerClosedRingList();
            for (int i = 0; i < lstClosedRings.Count; ++i)
            {
                if (lstClosedRings[i].IsValid())
                {
                    m_SelectedWaistLine.UpdatePolygon(lstClosedRings[i]);
                    lstClosedRings[i].MarkDirty();
                    break;
                }
            }
        }

        /// <summary>
        /// Leaves the selection and layer in place, so handles stay usable for the next drag.
        /// </summary>
        public void ExitDragState()
        {
            m_CurOpMode = OpMode.OM_None;
            m_DraggingPoint = null;
            m_DraggingLine = null;
        }

        /// <summary>
        /// Needs BeginDragAreaPoint first, because m_DraggingPoint must be set.
        /// </summary>
        public void UpdateDraggingPoint(Vector2 pos)
        {
            m_SelectedObjLayer.UpdatePointPosition(m_DraggingPoint, pos);
            UpdateDragDatas();
        }
        /// <summary>
        /// A selected waistline is tried first. If neither is selected, nothing moves.
        /// </summary>
        public void UpdateDraggingLine(Vector2 pos)
        {
            if (m_SelectedWaistLine != null)
            {
                UpdateWaistlineDraggingLine(pos);
            }
            else if (m_SelectedArea != null)
            {
                UpdateAreaDraggingLine(pos);
            }
        }

        /// <summary>
        /// Moves the whole segment along its normal. The cursor is projected onto the segment's
        /// line, and the offset from that projection is added to both ends. Example: segment
        /// (0,0)-(2,0) with cursor (1.5,0.3) projects to (1.5,0); delta (0,0.3) moves it to
        /// (0,0.3)-(2,0.3).
        /// </summary>
        private void UpdateAreaDraggingLine(Vector2 pos)
        {
            Segment segment = m_DraggingLine.GetSegment();
            Vector2 startPoint = segment.GetStart().GetVector();
            Vector2 endPoint = segment.GetEnd().GetVector();
            Vector2 dir = segment.GetDir();

            // 先把点投射到线上保证只能垂直线方向移动
            Vector2 proPos = CGMath.ProjectPointToLine(startPoint, dir, pos);
            // delta has no component along the segment, so any sideways cursor motion is dropped.
            Vector2 delta = pos - proPos;
            startPoint += delta;
            endPoint += delta;

            m_SelectedObjLayer.UpdatePointPosition(segment.GetStart(), startPoint);
            m_SelectedObjLayer.UpdatePointPosition(segment.GetEnd(), endPoint);

            // Re-initialises the drag line from the moved segment so its drawn position follows
            // the endpoints.
            m_DraggingLine.Init(segment);

            UpdateDragDatas();
        }
        /// <summary>
        /// Moves the whole band. The new centre is the waistline's centre y plus the cursor's
        /// vertical travel since BeginDragWaistline, snapped to nearby edges and then clamped
        /// inside the wall.
        /// </summary>
        public void UpdateDraggingWaistline(Vector2 pos)
        {
            float deltaHeight = (pos - m_vStartDraggingWaistlinePoint).y;
            float newCenterY = m_SelectedWaistLine.GetCenterPointY();

            float halfWidth = m_SelectedWaistLine.GetWidth() * .5f;
            newCenterY += deltaHeight;
            bool isAbsorb = AbsorbWaistlineCenterHeight(ref newCenterY, halfWidth);
            SetIsAbsorbPoint(isAbsorb);

            float maxY = m_WallFaceData.Height - halfWidth;
            float minY = halfWidth;
            // Heights are negative downward, so the negated centre is clamped. Example: wall
            // height 2.8 and half width 0.03 keep the centre between -2.77 and -0.03.
            newCenterY = -Mathf.Clamp(-newCenterY, minY, maxY);

            // The four drag vertices are treated as two on the left edge at x -0.0001 and two on
            // the right edge at length + 0.0001, in the order the layer's segments returned them.
            // With any other count the drag is ignored.
            if (m_lstDragOpeVertex.Count == 4)
            {
                float length = m_WallFaceData.Length;
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[0], new Vector2(-0.0001f, (newCenterY + halfWidth)));
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[1], new Vector2(-0.0001f, (newCenterY - halfWidth)));
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[2], new Vector2(length + 0.0001f, (newCenterY - halfWidth)));
                m_SelectedObjLayer.UpdatePointPosition(m_lstDragOpeVertex[3], new Vector2(length + 0.0001f, (newCenterY + halfWidth)));

                UpdateDragDatas();
            }
        }

        /// <summary>
        /// Moves a waistline edge only vertically by setting both ends to the cursor's y. Any
        /// horizontal motion is ignored.
        /// </summary>
        private void UpdateWaistlineDraggingLine(Vector2 pos)
        {
            Segment segment = m_DraggingLine.GetSegment();
            Vector2 startPoint = segment.GetStart().GetVector();
            Vector2 endPoint = segment.GetEnd().GetVector();

            startPoint.y = pos.y;
            endPoint.y = pos.y;
            m_SelectedObjLayer.UpdatePointPosition(segment.GetStart(), startPoint);
            m_SelectedObjLayer.UpdatePointPosition(segment.GetEnd(), endPoint);

            m_DraggingLine.Init(segment);
            UpdateDragDatas();
        }

        /// <summary>
        /// Turns off capture in the edit view while creating, and resets any earlier partial input.
        /// Waistline mode shows both length views at once and places a preview at the current mouse
        /// position, since it needs no click to start.
        /// </summary>
        public void BeginCreateArea(OpMode createMode)
        {
            EnableWallFaceEditViewCapture(false);

            m_CurOpMode = createMode;
            ResetCreteStep();
            if (m_CurOpMode == OpMode.OM_NewWaistLine)
            {
                ShowLengthLabelView();
                ShowLengthInputView();
                UpdateNewPoint(m_ScreenToMeter((Vector2)Input.mousePosition));
            }
        }
        public bool IsNewAreaMode()
        {
            return (IsNewLineMode() || IsNewRectMode() || IsNewWaistlineMode());
        }
        public bool IsNewWaistlineMode()
        {
            return m_CurOpMode == OpMode.OM_NewWaistLine;
        }
        public bool IsNewLineMode()
        {
            return m_CurOpMode == OpMode.OM_NewLine;
        }
        public bool IsNewRectMode()
        {
            return m_CurOpMode == OpMode.OM_NewRect;
        }

        /// <summary>
        /// True once at least one point has been confirmed.
        /// </summary>
        public bool InProgressOfCreate()
        {
            return m_lstNewAreaPoints.Count > 0;
        }

        /// <summary>
        /// Commits the pending step of whichever creation mode is active. The input box's edit is
        /// ended first, and the length views are refreshed after the step.
        /// </summary>
        public void FinishCreatingStep()
        {
            EndInputEdit();

            if (IsNewLineMode())
            {
                FinishNewLineStep();
                // If the last point snapped onto the polyline's first point, the polygon is closed
                // and created. Otherwise the new point becomes a snap target for the following
                // points.
                if (m_bAbsordNewLinePoints == true)
                {
                    TryToCreateWallFaceArea();
                }
                else
                {
                    AddAbsorbPointsByNewLine();
                }
            }
            else if (IsNewRectMode())
            {
                FinishNewRectStep();
            }
            else if (IsNewWaistlineMode())
            {
                FinishNewWaistLineStep();
            }

            RefreshLengthView();
        }

        /// <summary>
        /// The first click anchors m_vFirst and starts tracking the cursor. Each later click adds
        /// m_vSecond only if it is far enough from m_vFirst, then chains it as the new anchor.
        /// Every confirmed edge gets a fixed length label.
        /// </summary>
        private void FinishNewLineStep()
        {
            if (ClickMode.CM_First == m_ClickMode)
            {
                m_lstNewAreaPoints.Add(m_vFirst);
                m_vSecond = m_ScreenToMeter((Vector2)Input.mousePosition);
                m_ClickMode = ClickMode.CM_Second;

                ShowLengthInputView();
                // The input box gets a nearly zero-length horizontal vector, because no second
                // point exists yet.
                SetLengthInputViewVector(m_vFirst, m_vFirst + new Vector2(0.0001f, 0));
            }
            else if (ClickMode.CM_Second == m_ClickMode)
            {
                if (IsSecondNewPointVaild())
                {
                    m_lstNewAreaPoints.Add(m_vSecond);
                    m_vFirst = m_vSecond;
                    m_vSecond = m_ScreenToMeter((Vector2)Input.mousePosition);

                    if (m_lstNewAreaPoints.Count >= 2)
                    {
                        ShowLengthLabelView();
                        AddLengthLabelViewVector(m_lstNewAreaPoints[m_lstNewAreaPoints.Count - 2], m_lstNewAreaPoints[m_lstNewAreaPoints.Count - 1]);
                    }
                    SetLengthInputViewVector(m_vFirst, m_vSecond);
                }
            }
        }
        /// <summary>
        /// After the first corner, the second click or typed height completes the rectangle. Its
        /// corners go round from the first point: example first (0,0) and second (2,-1) give (0,0),
        /// (0,-1), (2,-1), (2,0).
        /// </summary>
        private void FinishNewRectStep()
        {
            if (ClickMode.CM_First == m_ClickMode)
            {
                m_lstNewAreaPoints.Add(m_vFirst);
                m_vSecond = m_ScreenToMeter((Vector2)Input.mousePosition);
                m_ClickMode = ClickMode.CM_Second;

                ShowLengthInputView();
                ShowLengthLabelView();
                SetLengthInputViewVector(m_vSecond, m_vSecond + new Vector2(0.0001f, 0));
                SetLengthLabelViewVector(m_vSecond, m_vSecond + new Vector2(0, 0.1f));
            }
            else if (ClickMode.CM_Second == m_ClickMode || ClickMode.CM_ConfirmedOnePoint == m_ClickMode)
            {
                if (IsSecondNewPointVaild())
                {
                    Vector2 v2 = new Vector2(m_vFirst.x, m_vSecond.y);
                    Vector2 v3 = new Vector2(m_vSecond.x, m_vFirst.y);
                    m_lstNewAreaPoints.Clear();
                    m_lstNewAreaPoints.Add(m_vFirst);
                    m_lstNewAreaPoints.Add(v2);
                    m_lstNewAreaPoints.Add(m_vSecond);
                    m_lstNewAreaPoints.Add(v3);

                    TryToCreateWallFaceArea();
                }
            }
        }
        /// <summary>
        /// A waistline is finished in one step. Creation mode then ends whether or not the
        /// waistline was made.
        /// </summary>
        private void FinishNewWaistLineStep()
        {
            TryToCreateWaistLine();
            ExitCreateState();
        }

        /// <summary>
        /// The difference counts as zero within 0.121, so points closer than that are refused and
        /// the step waits.
        /// </summary>
        private bool IsSecondNewPointVaild()
        {
            return (!CGMath.IsZeroVector2(m_vSecond - m_vFirst, m_fAnchorPointTolerance));
        }

        /// <summary>
        /// WallFaceAreaMgr clips the drawn polygon and may return several areas, or none. Each area
        /// gets a model in the default tile style, all are added to the group together, and one
        /// snapshot is taken. An exception counts as an empty result. The drawing state is reset in
        /// every case, but the mode stays on, so another shape can be drawn.
        /// </summary>
        private void TryToCreateWallFaceArea()
        {
            List<WallFaceArea> lstArea = new List<WallFaceArea>();
            try
            {
                lstArea = Sington<WallFaceAreaMgr>.Instance().CreateWallFaceAreaAndClipPolygon(m_lstNewAreaPoints);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + " :  " + ex.StackTrace);
                lstArea.Clear();
            }
            finally
            {
                if (lstArea.Count > 0)
                {
                    for(int i=0; i<lstArea.Count; ++i)
                    {
                        Sington<WallFaceAreaMgr>.Instance().CreateCustomModelByTileStyleInfo(lstArea[i], Sington<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo(null));
                    }
                    m_WallFaceData.AreaGroup.AddWallFaceArea(lstArea);
                    TempSave();
                }
                ResetCreteStep();
            }
        }

        /// <summary>
        /// On success the waistline gets a model in the default tile style (flag true), joins the
        /// group and is snapshotted. A failure is only logged. The step is reset either way.
        /// </summary>
        private void TryToCreateWaistLine()
        {
            WallFaceWaistLine waistLine = null;
            try
            {
                waistLine = Sington<WallFaceAreaMgr>.Instance().CreateWallFaceWaistLine(m_lstNewAreaPoints);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + " :  " + ex.StackTrace);
            }
            finally
            {
                if (waistLine != null)
                {
                    Sington<WallFaceAreaMgr>.Instance().CreateCustomModel(waistLine, Sington<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo(null), true);
                    m_WallFaceData.AreaGroup.AddWaistLine(waistLine);
                    TempSave();
                }
                ResetCreteStep();
            }
        }

        /// <summary>
        /// Builds a waistline at a given position rather than from drawn points, and styles it with
        /// the default tile style looked up by guid (flag false). Unlike TryToCreateWaistLine, it
        /// takes no snapshot and leaves the creation state alone. It returns null if creation
        /// failed.
        /// </summary>
        public WallFaceWaistLine CreateWaistlineOnBlankSpace(Vector2 vPos, string guid)
        {
            WallFaceWaistLine waistline = null;
            try
            {
                waistline = Sington<WallFaceAreaMgr>.Instance().CreateWallFaceWaistLineOnBlankSpace(vPos);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + " :  " + ex.StackTrace);
            }
            finally
            {
                if (waistline != null)
                {
                    Sington<WallFaceAreaMgr>.Instance().CreateCustomModel(waistline, Sington<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo(guid), false);
                    m_WallFaceData.AreaGroup.AddWaistLine(waistline);
                }
            }

            return waistline;
        }

        /// <summary>
        /// Drops the drawn points and makes the last tracked cursor point the next first point, so
        /// the preview does not jump. Snap targets are rebuilt because new shapes may exist. The
        /// length views are hidden.
        /// </summary>
        public void ResetCreteStep()
        {
            m_lstNewAreaPoints.Clear();
            m_vFirst = m_vSecond;
            m_ClickMode = ClickMode.CM_First;
            m_bHasMouseEnterWallFaceInNewWaistline = false;
            UpdateAbsorbPoints();
            HideAllLengthView();
        }
        /// <summary>
        /// Ends creation without touching any points drawn so far. ResetCreteStep clears those.
        /// </summary>
        public void ExitCreateState()
        {
            m_CurOpMode = OpMode.OM_None;
            HideAllLengthView();

            ClearAbsorbPoints();
            EnableWallFaceEditViewCapture(true);
        }
        /// <summary>
        /// Called with each cursor position in metres. Line and rectangle modes update the tracked
        /// point and the length views, while waistline mode uses only the height.
        /// </summary>
        public void UpdateNewPoint(Vector2 vMeterPos)
        {
            if (IsNewLineMode())
            {
                UdpateNewLinePoint(vMeterPos);
                SetLengthViewPointOnNewLine(vMeterPos);
            }
            else if (IsNewRectMode())
            { 
                UpdateNewRectPoint(vMeterPos);
                SetLengthViewPointOnNewRect(vMeterPos);
            }
            else if (IsNewWaistlineMode())
            {
                UpdateNewWaistlinePoint(vMeterPos.y);
            }
        }

        /// <summary>
        /// The snap flag is refreshed on every move, so it reflects only the latest cursor
        /// position.
        /// </summary>
        private void UdpateNewLinePoint(Vector2 vMeterPos)
        {
            m_bAbsordNewLinePoints = AbsorbNewLineFirstPoint(ref vMeterPos);
            if (m_ClickMode == ClickMode.CM_First)
            {
                m_vFirst = vMeterPos;
            }
            else if (m_ClickMode == ClickMode.CM_Second)
            {
                m_vSecond = vMeterPos;
            }
        }
        /// <summary>
        /// In CM_ConfirmedOnePoint the typed width is locked, so only the y coordinate follows the
        /// cursor.
        /// </summary>
        private void UpdateNewRectPoint(Vector2 vMeterPos)
        {
            if (m_ClickMode == ClickMode.CM_First)
            {
                m_vFirst = vMeterPos;
            }
            else if (m_ClickMode == ClickMode.CM_ConfirmedOnePoint)
            {
                m_vSecond.y = vMeterPos.y;
            }
            else if (m_ClickMode == ClickMode.CM_Second)
            {
                m_vSecond = vMeterPos;
            }
        }
        /// <summary>
        /// Rebuilds the four preview corners. Over the wall, the centre snaps to nearby points and
        /// is clamped inside the wall. Off the wall, the default height is used until the cursor
        /// has entered once, then the last height.
        /// </summary>
        private void UpdateNewWaistlinePoint(float fHeight)
        {
            float length = m_WallFaceData.Length;
            float halfLength = length * .5f;
            float halfWidth = m_fDragLineWidth;
            if (IsHoverOnWallFace())
            {
                float maxY = m_WallFaceData.Height - halfWidth;
                float minY = halfWidth;
                bool isAbsorb = AbsorbWaistlineCenterHeight(ref fHeight, halfWidth);
                SetIsAbsorbPoint(isAbsorb);
                fHeight = -Mathf.Clamp(-fHeight, minY, maxY);
            }
            else
            {
                if (m_bHasMouseEnterWallFaceInNewWaistline == false)
                {
                    fHeight = -m_fDefaultNewWaistlineHeight;
                }
                else
                {
                    fHeight = m_fTempNewWaistlineHeight;
                }
            }
            m_fTempNewWaistlineHeight = fHeight;

            m_lstNewAreaPoints.Clear();
            // Corners reach 0.0001 beyond each end of the wall, the same layout
            // UpdateDraggingWaistline uses.
            m_lstNewAreaPoints.Add(new Vector2(-0.0001f, fHeight + halfWidth));
            m_lstNewAreaPoints.Add(new Vector2(-0.0001f, fHeight - halfWidth));
            m_lstNewAreaPoints.Add(new Vector2(length + 0.0001f, fHeight - halfWidth));
            m_lstNewAreaPoints.Add(new Vector2(length + 0.0001f, fHeight + halfWidth));

            // The input view measures from the band's top edge up to y 0, and the label measures
            // from its bottom edge down to the wall's base. Both use a 0 offset.
            SetLengthInputViewVector(new Vector2(halfLength, fHeight + halfWidth), new Vector2(halfLength, 0), 0f);
            SetLengthLabelViewVector(new Vector2(halfLength, fHeight - halfWidth), new Vector2(halfLength, -m_WallFaceData.Height), 0, 0f);
        }

        /// <summary>
        /// Snapping to the start is allowed only once at least three points exist, so the closed
        /// shape has at least three distinct corners. Within the snap radius the position is
        /// replaced by the first point exactly, and FinishNewLineStep then appends a copy of it.
        /// </summary>
        private bool AbsorbNewLineFirstPoint(ref Vector2 vPos)
        {
            if (m_lstNewAreaPoints.Count >= 3)
            {
                Vector2 firstPoint = m_lstNewAreaPoints[0];
                if (CGMath.IsZeroVector2(vPos - firstPoint, m_fAbsorbPointTolerance))
                {
                    vPos = firstPoint;
                    return true;
                }
            }
            return false;
        }
          
        /// <summary>
        /// Reads hover state from the edit view. It also latches the entered flag, so the caller's
        /// later behaviour off the wall depends on this call having been made.
        /// </summary>
        private bool IsHoverOnWallFace()
        {
            bool result = Sington<UIController>.Instance().GetView<WallFaceEditView>().IsHoverOnWallFaceOnNewWaistline;
            if(result == true)
            {
                m_bHasMouseEnterWallFaceInNewWaistline = true;
            }
            return result;
        }
        
        private void HideAllLengthView()
        {
            HideLengthInputView();
            HideLengthLabelView();
        }
        private void HideLengthInputView()
        {
            Sington<UIHelper>.Instance().ShowLengthInputView(false, null, null);
        }
        private void HideLengthLabelView()
        {
            Sington<UIHelper>.Instance().ShowLengthLabelView(false, null, "");
        }

        /// <summary>
        /// OnSetLengthInput receives the value typed into this view, and coordinates are converted
        /// for display through m_MeterToScreen.
        /// </summary>
        private void ShowLengthInputView()
        {
            Sington<UIHelper>.Instance().ShowLengthInputView(true, m_MeterToScreen, OnSetLengthInput);
        }
        private void ShowLengthLabelView()
        {
            Sington<UIHelper>.Instance().ShowLengthLabelView(true, m_MeterToScreen, "");
        }

        /// <summary>
        /// fDis is passed through as the view's offset; 30 unless given.
        /// </summary>
        private void SetLengthInputViewVector(Vector2 vStart, Vector2 vEnd, float fDis = 30f)
        {
            Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(vStart, vEnd, fDis);
        }
        private void SetLengthLabelViewVector(Vector2 vStart, Vector2 vEnd, int index = 0, float fDis = 30f)
        {
            Sington<UIController>.Instance().GetView<LengthLabelView>().SetVectorByIndex(index, vStart, vEnd, fDis);
        }
        private void AddLengthLabelViewVector(Vector2 vStart, Vector2 vEnd)
        {
            Sington<UIController>.Instance().GetView<LengthLabelView>().AddVector(vStart, vEnd, 30f);
        }
        /// <summary>
        /// Applies a typed length. In line mode the second point is placed that far from the first
        /// along the current cursor direction. Example: first (0,0), cursor (3,4), input 2 gives
        /// (1.2,1.6). Rectangle mode takes width first and then height, keeping the cursor's side
        /// of the first point. Waistline mode places the band's top edge at the typed height.
        /// </summary>
        private void OnSetLengthInput(float fLength)
        {
            if (IsNewLineMode())
            {
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    Vector2 dir = (m_vSecond - m_vFirst).normalized;
                    m_vSecond = m_vFirst + dir * fLength;
                    FinishCreatingStep();
                }
            }
            else if (IsNewRectMode())
            {
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    m_ClickMode = ClickMode.CM_ConfirmedOnePoint;

                    // Example: first.x 1, cursor x 0.5 and input 2 make fLength -2, so second.x
                    // becomes -1, on the cursor's side.
                    fLength = (m_vSecond.x > m_vFirst.x ? fLength : -fLength);
                    m_vSecond.x = m_vFirst.x + fLength;

                    // Relabels the views so that the vertical edge now takes input, for the
                    // height.
                    SetLengthViewVectorSecond();
                }
                else if (m_ClickMode == ClickMode.CM_ConfirmedOnePoint)
                {
                    fLength = (m_vSecond.y > m_vFirst.y ? fLength : -fLength);
                    m_vSecond.y = m_vFirst.y + fLength;
                    FinishCreatingStep();
                }
            }
            else if (IsNewWaistlineMode())
            {
                // The typed value is the depth of the top edge below y 0, and the band is the
                // default 0.06 tall: input 1.0 gives y from -1.0 down to -1.06.
                float length = m_WallFaceData.Length;
                m_lstNewAreaPoints.Clear();
                m_lstNewAreaPoints.Add(new Vector2(-0.0001f, -fLength));
                m_lstNewAreaPoints.Add(new Vector2(-0.0001f, -fLength - m_fDefaultWaistlineWidth));
                m_lstNewAreaPoints.Add(new Vector2(length + 0.0001f, -fLength - m_fDefaultWaistlineWidth));
                m_lstNewAreaPoints.Add(new Vector2(length + 0.0001f, -fLength));
                FinishCreatingStep();
            }
        }

        /// <summary>
        /// While waiting for the first click, both points follow the cursor. Afterwards only a
        /// cursor position different from the anchor updates the second point, after snapping it to
        /// the polyline's start.
        /// </summary>
        private void SetLengthViewPointOnNewLine(Vector2 pos)
        {
            if (m_ClickMode == ClickMode.CM_First)
            {
                m_vFirst = pos;
                m_vSecond = m_vFirst;
            }
            else if (m_vFirst != pos)
            {
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    AbsorbNewLineFirstPoint(ref pos);
                    m_vSecond = pos;
                    SetLengthInputViewVector(m_vFirst, m_vSecond);
                }
            }
        }
        /// <summary>
        /// After the first click, moving the cursor resizes both sides. After a typed width, only
        /// the height follows the cursor.
        /// </summary>
        private void SetLengthViewPointOnNewRect(Vector2 pos)
        {
            if (m_ClickMode == ClickMode.CM_First)
            {
                m_vFirst = pos;
                m_vSecond = m_vFirst;
            }
            else if ( ClickMode.CM_ConfirmedOnePoint == m_ClickMode)
            {
                m_vSecond.y = pos.y;
                SetLengthViewVectorSecond();
            }
            else if (m_vFirst != pos)
            {
                if (m_ClickMode == ClickMode.CM_Second)
                {
                    m_vSecond = pos;
                    SetLengthViewVectorFirst();
                }
            }
        }
        /// <summary>
        /// The input view gets the horizontal edge (first to (second.x, first.y)) and the label
        /// gets the vertical edge. Start and end are swapped for the second and fourth quadrants of
        /// the second point relative to the first. Any other Quadrant value leaves both views
        /// unchanged.
        /// </summary>
        private void SetLengthViewVectorFirst()
        {
            Vector2 v2 = new Vector2(m_vSecond.x, m_vFirst.y);
            Vector2 v3 = new Vector2(m_vFirst.x, m_vSecond.y);
            Quadrant quadrant = CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst);
            switch (quadrant)
            {
                case Quadrant.First:
                case Quadrant.Third:
                    SetLengthInputViewVector(m_vFirst, v2);
                    SetLengthLabelViewVector(v3, m_vFirst);
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    SetLengthInputViewVector(v2, m_vFirst);
                    SetLengthLabelViewVector(m_vFirst, v3);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The inverse of SetLengthViewVectorFirst, used once the width is typed: the vertical edge
        /// goes to the input view and the horizontal edge to the label, with the same
        /// quadrant-based swap.
        /// </summary>
        private void SetLengthViewVectorSecond()
        {
            Vector2 v2 = new Vector2(m_vFirst.x, m_vSecond.y);
            Vector2 v3 = new Vector2(m_vSecond.x, m_vFirst.y);
            Quadrant quadrant = CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst);
            switch (quadrant)
            {
                case Quadrant.First:
                case Quadrant.Third:
                    SetLengthInputViewVector(v2, m_vFirst);
                    SetLengthLabelViewVector(m_vFirst, v3);
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    SetLengthInputViewVector(m_vFirst, v2);
                    SetLengthLabelViewVector(v3, m_vFirst);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each view is refreshed only while it is visible.
        /// </summary>
        public void RefreshLengthView()
        {
            RefreshLengthLabelView();
            RefreshLengthInputView();
        }
        public void RefreshLengthLabelView()
        {
            LengthLabelView view = Sington<UIController>.Instance().GetView<LengthLabelView>();
            if (view.IsVisible())
            {
                view.RefreshAllLengthLabel();
            }
        }
        public void RefreshLengthInputView()
        {
            LengthInputView view = Sington<UIController>.Instance().GetView<LengthInputView>();
            if (view.IsVisible())
            {
                view.Refresh();
            }
        }
        private void EndInputEdit()
        {
            Sington<UIController>.Instance().GetView<LengthInputView>().EndEdit();
        }

        /// <summary>
        /// The last confirmed polyline point becomes a snap target.
        /// </summary>
        private void AddAbsorbPointsByNewLine()
        {
            if(InProgressOfCreate())
            {
                m_lstAbsordPoints.Add(m_lstNewAreaPoints[m_lstNewAreaPoints.Count - 1]);
            }
        }

        private bool AllowAbsorb()
        {
            return Sington<UIController>.Instance().GetView<WallFaceEditView>().AllowAbsorb();
        }
        private void SetIsAbsorbPoint(bool bAbsorb)
        {
            Sington<UIController>.Instance().GetView<WallFaceEditView>().IsAbsorbPoint = bAbsorb;
        }

        /// <summary>
        /// Snaps each axis on its own to the nearest snap-point coordinate within 0.06, less
        /// 0.0001. Later points are compared against the already snapped value, and the loop stops
        /// once both axes have snapped. Example: cursor (1.03,-0.5) and point (1.0,-2.0) give delX
        /// 0.03, so x becomes 1.0 while y stays. Returns whether either axis snapped.
        /// </summary>
        public bool AbsorbPoint(ref Vector2 vMeterPos)
        {
            bool isXAbsorb = false;
            bool isYAbsorb = false;
            float minXDelta = m_fAbsorbPointTolerance;
            float minYDelta = m_fAbsorbPointTolerance;
            for (int i = 0; i < m_lstAbsordPoints.Count; i++)
            {
                Vector2 point = m_lstAbsordPoints[i];

                float delX = Mathf.Abs(vMeterPos.x - point.x);
                if (delX < minXDelta - 0.0001f)
                {
                    minXDelta = delX;
                    vMeterPos.x = point.x;
                    isXAbsorb = true;
                }


                float delY = Mathf.Abs(vMeterPos.y - point.y);
                if (delY < minYDelta - 0.0001f)
                {
                    minYDelta = delY;
                    vMeterPos.y = point.y;
                    isYAbsorb = true;
                }

                if (isXAbsorb == true && isYAbsorb == true)
                {
                    break;
                }
            }
            return isXAbsorb || isYAbsorb;
        }

        /// <summary>
        /// Collects the wall outline and its holes, the inner points of all areas, and the outer
        /// points of every waistline except the selected one. Duplicates are kept. When a point is
        /// dragged, its own position is removed, so it cannot snap back where it started.
        /// </summary>
        private void InitAbsorbPoints()
        {
            AddAbsorbPointsByWallFace();
            AddAbsorbPointsByWallFaceAreas();
            AddAbsorbPointsByOtherWaistLines();
            if (m_CurOpMode == OpMode.OM_DragPoint)
            {
                RemoveAbsorbPoint(m_DraggingPoint.GetVector());
            }
        }

        private void AddAbsorbPointsByWallFace()
        {
            List<Vector2> extWallFacePoints = m_WallFaceData.GetOuterPoints();
            m_lstAbsordPoints.AddRange(extWallFacePoints);
            for (int i = 0; i < m_WallFaceData.HoleDatas.Count; ++i)
            {
                m_lstAbsordPoints.AddRange(m_WallFaceData.HoleDatas[i].GetOuterPoints());
            }
        }
        private void AddAbsorbPointsByWallFaceAreas()
        {
            bool isDragLine = IsDragLine();
            List<WallFaceArea> lstAreaGroupAreas = m_WallFaceData.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < lstAreaGroupAreas.Count; ++i)
            {
                WallFaceArea area = lstAreaGroupAreas[i];
                // Only when a line is dragged is the selected area skipped here. For point drags,
                // RemoveAbsorbPoint drops the dragged vertex.
                if (isDragLine == true && area == m_SelectedArea)  // 拖动边时 不考虑与同时选中的移动边相关的吸附 
                        continue;

                m_lstAbsordPoints.AddRange(area.GetInnerPoints());
            }
        }

        private void AddAbsorbPointsByOtherWaistLines()
        {
            List<WallFaceWaistLine> lstWaistLines = m_WallFaceData.AreaGroup.GetWaistLines();
            for (int i = 0; i < lstWaistLines.Count; ++i)
            {
                WallFaceWaistLine temp = lstWaistLines[i];
                if (temp != m_SelectedWaistLine)
                {
                    m_lstAbsordPoints.AddRange(temp.GetOuterPoints());
                }
            }
        }

        /// <summary>
        /// Removes every point within 0.01 of vPoint. The index advances only when nothing was
        /// removed, so consecutive matches are all caught.
        /// </summary>
        private void RemoveAbsorbPoint(Vector2 vPoint)
        {
            int i = 0;
            while (i < m_lstAbsordPoints.Count )
            {
                if (CGMath.IsZeroVector2(m_lstAbsordPoints[i] - vPoint, 0.01f) == true)
                {
                    m_lstAbsordPoints.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private void UpdateAbsorbPoints()
        {
            ClearAbsorbPoints();
            InitAbsorbPoints();
        }

        private void ClearAbsorbPoints()
        {
            m_lstAbsordPoints.Clear();
        }

        /// <summary>
        /// Finds the snap point whose y is nearest the band centre. If that distance is beyond the
        /// half width but within half width + 0.06, the centre moves so the band's near edge lies
        /// on that y. Example: half width 0.03, centre -1.00 and nearest y -0.95 give a distance of
        /// 0.05, so the centre becomes -0.98 and the top edge sits at -0.95.
        /// </summary>
        private bool AbsorbWaistlineCenterHeight(ref float fCurCenterY, float fHalfWidth)
        {
            // Needs the edit view to allow snapping and at least one snap target.
            if (AllowAbsorb() && m_lstAbsordPoints.Count > 0)
            {
                int index = 0;
                float dis = Mathf.Abs(m_lstAbsordPoints[0].y - fCurCenterY);
                for (int i = 1; i < m_lstAbsordPoints.Count; ++i)
                {
                    float temp = Mathf.Abs(m_lstAbsordPoints[i].y - fCurCenterY);
                    if (temp < dis)
                    {
                        dis = temp;
                        index = i;
                    }
                }
                float maxTolerance = fHalfWidth + m_fAbsorbPointTolerance;
                if (dis > fHalfWidth && dis < maxTolerance)
                {
                    float absorbHeight = m_lstAbsordPoints[index].y;
                    if (absorbHeight > fCurCenterY)
                    {
                        fCurCenterY = absorbHeight - fHalfWidth;
                    }
                    else
                    {
                        fCurCenterY = absorbHeight + fHalfWidth;
                    }

					AbsorbHeightOnOperateWaistline = absorbHeight;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region temp save
        /// <summary>
        /// True when the shown snapshot is not the first one and more than one exists. After
        /// undoing back to the first snapshot it reports false.
        /// </summary>
        public bool HasDirty()
        {
            return m_xmlIndex != 0 && m_lstXmlDocument.Count > 1;
        }

        public void ClearTempSave()
        {
            m_lstXmlDocument.Clear();
            m_xmlIndex = -1;
            SetUnDoBtnInteractable(false);
            SetRecoverBtnInteractable(false);
        }
        /// <summary>
        /// Makes the current state the baseline at index 0 of a fresh history.
        /// </summary>
        public void TempSaveReset()
        {
            ClearTempSave();
            TempSave();
        }

        /// <summary>
        /// Drops every snapshot after the current index, so a new edit discards the redo branch,
        /// then serialises the group as a new snapshot. The loop stops when Count - 1 equals the
        /// old index, because the list shrinks on each pass. A serialisation failure is logged and
        /// adds nothing. Redo becomes unavailable after every save.
        /// </summary>
        public void TempSave()
        {
            int i = m_xmlIndex;
            while (i < m_lstXmlDocument.Count - 1)
            {
                m_lstXmlDocument.RemoveAt(m_xmlIndex + 1);
            }
            try
            {
                XmlDocument data = new XmlDocument();
                m_WallFaceData.AreaGroup.SerializeOutAreaDatas(data);
                m_lstXmlDocument.Add(data);
                m_xmlIndex++;
            }
            catch (Exception ex)
            {
                Debug.LogError("[WallFaceOperation.TempSave] failed, ex: " + ex.Message);
            }
            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(false);
        }

        /// <summary>
        /// Restores the group from the snapshot at m_xmlIndex with IsTempXml raised, then sets undo
        /// and redo availability from where the index now sits.
        /// </summary>
        private void TempLoad()
        {
            m_bIsTempXml = true;
            try
            {
                m_WallFaceData.AreaGroup.SerializeInAreaDatas(m_lstXmlDocument[m_xmlIndex]);
            }
            catch (Exception ex)
            {
                Debug.LogError("[WallFaceOperation.TempLoad] failed, ex: " + ex.Message);
            }
            m_bIsTempXml = false;

            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(m_xmlIndex < m_lstXmlDocument.Count - 1);
        }

        /// <summary>
        /// Clamped at 0, so undoing at the first snapshot reloads it again.
        /// </summary>
        public void Undo()
        {
            m_xmlIndex--;
            if (m_xmlIndex < 0)
                m_xmlIndex = 0;
            TempLoad();
        }
        /// <summary>
        /// Clamped at the last snapshot, so redo at the end reloads the current state.
        /// </summary>
        public void Recover()
        {
            m_xmlIndex++;
            if (m_xmlIndex > m_lstXmlDocument.Count - 1)
                m_xmlIndex = m_lstXmlDocument.Count - 1;
            TempLoad();
        }

        /// <summary>
        /// Jumps straight to the baseline snapshot. Later snapshots are kept, so Recover can still
        /// step forward.
        /// </summary>
        public void RecoverToOrigin()
        {
            m_xmlIndex = 0;
            TempLoad();
        }

        private void SetUnDoBtnInteractable(bool bInteractable)
        {
            Sington<UIController>.Instance().GetView<WallFaceEditView>().SetUnDoBtnInteractable(bInteractable);
        }
        private void SetRecoverBtnInteractable(bool bInteractable)
        {
            Sington<UIController>.Instance().GetView<WallFaceEditView>().SetRecoverBtnInteractable(bInteractable);
        }

        private void UpdateStyleSettingUI()
        {
            Sington<UIController>.Instance().GetView<WallFaceEditView>().UpdateStyleSettingUI();
        }

        /// <summary>
        /// Deletes the waistline if one is selected, otherwise the selected area. The edit view
        /// then clears the selection, and a snapshot is taken.
        /// </summary>
        public void DeleteSelectedArea()
        {
            if (m_SelectedWaistLine != null)
            {
                m_SelectedWaistLine.DeleteMe();
            }
            else
            {
                m_SelectedArea.DeleteMe();
            }

            Sington<UIController>.Instance().GetView<WallFaceEditView>().OnClearSelectedArea();
            TempSave();
        }
        #endregion

        /// <summary>
        /// Turned off while creating shapes and back on in ExitCreateState.
        /// </summary>
        private void EnableWallFaceEditViewCapture(bool bEnable)
        {
            Sington<UIController>.Instance().GetView<WallFaceEditView>().EnableCapture(bEnable);
        }
    }
}
