/*
 * Runs interactive floor-tile editing for one room. Users draw new areas as polylines or
 * rectangles, drag the vertices and edges of an existing area, and apply tile styles or wave-line
 * border strips. Update receives the cursor in meters on each frame, snaps it to reference points
 * and routes it by edit mode. FinishDragging commits a click, and EndOperation turns the committed
 * points into areas through CreateAreas, re-clips every tile with ClipAreas and records an XML
 * snapshot for undo and redo. A Begin* call must set the mode first, and CurOperationRoom must be
 * set, or Update does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PritaDex.OM.GPCWrapper;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.HUD;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.TileSpace;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.Game.HouseManager;
using MinoLix.DatabaseTableObj;
using MinoLix.FloorTile;
using System.Xml;
using Debug = UnityEngine.Debug;

namespace MinoLix.Game.AreaOpe
{
    /// <summary>
    /// Keeps the whole editing session in instance fields. InitializeModel reaches the object
    /// through Sington&lt;AreaOperation&gt;.Instance().
    /// </summary>
    class AreaOperation : Sington<AreaOperation>
    {
        /// <summary>
        /// EM_NewLine places polyline vertices one click at a time. EM_NewRect builds an
        /// axis-aligned rectangle from two opposite corners. EM_Edit drags a vertex or a segment of
        /// CurrentLayer. EM_None means no drawing is in progress.
        /// </summary>
        public enum EditMode
        {
            EM_None = 0,
            EM_NewLine,
            EM_NewRect,
            EM_Edit
        };

        /// <summary>
        /// Tracks which point the next click fixes. In line mode CM_Third repeats, and each click
        /// adds one vertex. In rect mode CM_Second lets the opposite corner move freely, and
        /// CM_Third, entered only from SetLength, lets only its y move.
        /// </summary>
        public enum ClickMode
        {
            CM_None  = 0,
            CM_First,
            CM_Second,
            CM_Third,
        };

        /// <summary>
        /// Read and written only through IsDirty; no method in this class changes it.
        /// </summary>
        bool m_bIsDirty = false;
        /// <summary>
        /// Update returns at once while this is false. The Begin* methods set it, and
        /// FinishOperation clears it, as does EndOperation when no point has been fixed yet.
        /// </summary>
        bool m_bInOperation = false;
        /// <summary>
        /// Snap distance in meters, applied to each axis separately by AbsorbPointCheck and
        /// SetPointByLine.
        /// </summary>
        float m_fAbsorbPointTolerance = 0.06f; //6cm 

        /// <summary>
        /// Undo history of serialized room tiles. m_xmlIndex is the snapshot now shown, and -1
        /// means the list is empty.
        /// </summary>
        List<XmlDocument> m_lstXmlDocument = new List<XmlDocument>();
        int m_xmlIndex = -1;

        /// <summary>
        /// Must be non-null before Update acts; EndOperation, CreateAreas, GetAbsorbPoints and
        /// TempSave all dereference it.
        /// </summary>
        Room m_CurOperationRoom = null;
        /// <summary>
        /// Null means a new area is being drawn; CreateOrEditArea re-initialises this area in place
        /// when it is set.
        /// </summary>
        Area m_CurOperationArea = null;

        /// <summary>
        /// Created lazily by the CurrentLayer getter.
        /// </summary>
        MinoLix.OM.OperationLayer m_Operationlayer = null;

        EditMode m_eEditMode = EditMode.EM_None;
        /// <summary>
        /// Remembers which drawing mode was started. EndOperation can then restore it after Reset
        /// sets EM_None, so the user keeps drawing without another Begin call.
        /// </summary>
        EditMode m_eTempEditMode = EditMode.EM_None;
        /// <summary>
        /// Each new drawing starts waiting for its first point; Reset and EndOperation put it back
        /// here.
        /// </summary>
        ClickMode m_eClickMode = ClickMode.CM_First;

        /// <summary>
        /// Line mode: m_vFirst is the start point, m_vSecond the last fixed vertex and m_vThird the
        /// cursor end of the segment being drawn. Rect mode: m_vFirst and m_vSecond are opposite
        /// corners.
        /// </summary>
        Vector2 m_vFirst = Vector2.zero;
        Vector2 m_vSecond = Vector2.zero;
        Vector2 m_vThird = Vector2.zero;

        /// <summary>
        /// Committed outline vertices, handed to CreateAreas by EndOperation and emptied by Reset.
        /// </summary>
        List<Vector2> m_NewPoints = new List<Vector2>();
        /// <summary>
        /// Display lines for the segments of the edited tile's layer, filled by CreateLines.
        /// </summary>
        List<Line> m_lstLines = new List<Line>();
        /// <summary>
        /// Endpoints of those segments. InsertPoint stores each vertex once.
        /// </summary>
        List<OperationVertex> m_lstOpeVertex = new List<OperationVertex>();
        /// <summary>
        /// For each replacement piece that CreateAreas returned, in the same order, the CreateIndex
        /// of the deleted tile it was cut from. EndOperation hands them back to those pieces.
        /// </summary>
        List<int> m_lstRefreshIndex = new List<int>();


        /// <summary>
        /// 每个面积区的最小厚度,约为2mm
        /// </summary>
        public const float AreaMinThickness = 0.002f;

        /// <summary>
        /// 每个所需添加的砖块的最小厚度,约为5mm
        /// </summary>
        public const float TileMinThickness = 0.005f;


        /// <summary>
        /// Room whose tiles every create, clip and undo step reads and rewrites.
        /// </summary>
        public MinoLix.Game.HouseManager.Room CurOperationRoom
        {
            get { return m_CurOperationRoom; }
            set { m_CurOperationRoom = value; }
        }

        public MinoLix.Game.HouseManager.Area CurOperationArea
        {
            get { return m_CurOperationArea; }
            set { m_CurOperationArea = value; }
        }

        /// <summary>
        /// The getter never returns null: the first read after the layer was set to null builds a
        /// new one. Both paths call SetDefaultExtent(0) on the layer.
        /// </summary>
        public MinoLix.OM.OperationLayer CurrentLayer
        {
            get 
            { 
                if (m_Operationlayer == null)
                {
                    m_Operationlayer = new MinoLix.OM.OperationLayer();
                    m_Operationlayer.SetDefaultExtent(0.0f);
                }
                return m_Operationlayer; 
            }
            set
            {
                m_Operationlayer = value;

                if (m_Operationlayer != null)
                {
                    m_Operationlayer.SetDefaultExtent(0.0f);
                }
            }
        }



        /// <summary>
        /// Returns the live list that EndOperation consumes, so a caller's changes affect the next
        /// area that is created.
        /// </summary>
        public List<Vector2> NewPoints { get { return m_NewPoints; } }
        public bool IsNew()
        {
            return m_eEditMode == EditMode.EM_NewLine || m_eEditMode == EditMode.EM_NewRect;
        }

        public EditMode CurrentEditMode { get { return m_eEditMode; } }

        public Vector2 ThirdPoint { get { return m_vThird; } }
        public Vector2 SecPoint { get { return m_vSecond; } }

        public Vector2 FirstPoint { get { return m_vFirst; } }

        /// <summary>
        /// The drag kind is reset to none even on an early return. The method returns early when
        /// the same area is already being edited. Otherwise CurrentLayer becomes that area's tile
        /// layer and the display lines and vertices are rebuilt. With null, only CurOperationArea
        /// is cleared and the edit mode stays as it was.
        /// </summary>
        public void BeginEdit(Area area)
        {
            m_eOpMode = MinoLix.OM.OpVertexManager.OperationMode.OP_DragNone;
            if (IsEdit() && CurOperationArea == area)
            {
                return;
            }

            CurOperationArea = area;
            if (CurOperationArea != null)
            {
                TileArea tile = GetTile(CurOperationArea);
                CurrentLayer = tile.Layer;
                m_eEditMode = EditMode.EM_Edit;
                m_bInOperation = true;
                // The vertex list is emptied before UpdateLines fills it again from the layer's
                // segments, so vertices from an earlier area do not linger.
                ClearOpePoint();
                UpdateLines();
            }
        }

        /// <summary>
        /// Setting the layer to null makes the next CurrentLayer read build an empty layer.
        /// FinishOperation then resets the modes and the display lists.
        /// </summary>
        public void EndEdit()
        {
            CurOperationArea = null;
            CurrentLayer = null;

            m_DraggingLine = null;
            m_DraggingPoint = null;

            m_vThird = Vector2.zero;

            FinishOperation();
        }

        public bool IsEdit()
        {
            return EditMode.EM_Edit == m_eEditMode;
        }


        /// <summary>
        /// BeginDragLine sets only the line and BeginDragPoint only the point; each clears the
        /// other. Once FinishDragging nulls the relevant one, the next Update calls EndEdit.
        /// </summary>
        Segment m_DraggingLine;
        OperationVertex m_DraggingPoint;
        public Segment DraggingLine { get { return m_DraggingLine; } }


        public List<Line> GetLines()
        {
            return m_lstLines;
        }

        void CreateLines()
        {
            if (CurOperationArea != null)
            {
                TileArea tile = GetTile(CurOperationArea);
                if (tile != null)
                {
                    List<Segment> lines = tile.Layer.GetLayerSegmentList();

                    for (int i = 0; i < lines.Count; i++)
                    {
                        lines[i].MarkAsNew();
                        Line line = new Line();
                        line.Init(lines[i], 0.015f);
                        m_lstLines.Add(line);
                        InsertPoint(lines[i].GetStart());
                        InsertPoint(lines[i].GetEnd());
                    }
                    Sington<TileDistanceManager>.Instance().ShowDescribe(tile);
                }
            }
        }

        /// <summary>
        /// A vertex reached through two segments is stored once, as long as Contains finds the two
        /// references equal.
        /// </summary>
        public void InsertPoint(OperationVertex opePos)
        {
            if (!m_lstOpeVertex.Contains(opePos))
            {
                m_lstOpeVertex.Add(opePos);
            }
        }

        public List<OperationVertex> GetVertexList()
        {
            return m_lstOpeVertex;
        }

        public void ClearOpePoint()
        {
            m_lstOpeVertex.Clear();
        }

        /// <summary>
        /// Called on every Update frame of a drag, so the displayed lines follow the moving
        /// vertices.
        /// </summary>
        public void UpdateLines()
        {
            ClearLines();
            CreateLines();
        }
        
        /// <summary>
        /// Also clears the distance manager. The vertex list is left alone; ClearOpePoint empties
        /// it.
        /// </summary>
        public void ClearLines()
        {
            m_lstLines.Clear();
            Sington<TileDistanceManager>.Instance().Clear();
        }

        public bool IsDirty
        {
            get { return m_bIsDirty; }
            set { m_bIsDirty = value; }
        }

        /// <summary>
        /// EndEdit comes first so any area being edited is released and the layer starts empty.
        /// Reset must run before the mode is set, because it sets EM_None. m_eTempEditMode lets
        /// EndOperation resume this mode after each finished shape.
        /// </summary>
        public void BeginAddAreaByLine()
        {
            EndEdit();

            Reset();
            m_eEditMode = EditMode.EM_NewLine;
            m_eTempEditMode = EditMode.EM_NewLine;
            m_bInOperation = true;
            CurrentLayer.Reset(null);
        }

        /// <summary>
        /// Same sequence as BeginAddAreaByLine, for rectangles.
        /// </summary>
        public void BeginAddAreaByRect()
        {
            EndEdit();

            Reset();
            m_eEditMode = EditMode.EM_NewRect;
            m_eTempEditMode = EditMode.EM_NewRect;
            m_bInOperation = true;
            CurrentLayer.Reset(null);
        }

        /// <summary>
        /// Passed to CurrentLayer.PostChanged when FinishDragging ends a drag.
        /// </summary>
        OperationLayer.OnEndOperation m_cbOnEndOperation;
        /// <summary>
        /// Kind of drag that is active in EM_Edit; only OP_DragPoint and OP_DragLine cause
        /// movement.
        /// </summary>
        MinoLix.OM.OpVertexManager.OperationMode m_eOpMode = MinoLix.OM.OpVertexManager.OperationMode.OP_DragNone;

        /// <summary>
        /// Marks every closed ring of the layer new and switches to EM_Edit. From then on, each
        /// Update moves the given vertex to the snapped cursor.
        /// </summary>
        public void BeginDragPoint(MinoLix.OM.OperationVertex vertex, OperationLayer.OnEndOperation cbOnEndOperation = null)
        {
            if (CurrentLayer == null)
            {
                return;
            }
            List<Ring> rings = CurrentLayer.GetLayerClosedRingList();
            for (int i = 0; i < rings.Count; i++)
            {
                rings[i].MarkAsNew();
            }
            m_eEditMode = EditMode.EM_Edit;
            m_eOpMode = MinoLix.OM.OpVertexManager.OperationMode.OP_DragPoint;
            m_DraggingPoint = vertex;
            m_DraggingLine = null;
            m_cbOnEndOperation = cbOnEndOperation;
            m_bInOperation = true;
        }

        /// <summary>
        /// Handle vertex for a segment drag. Its previous position is the baseline for the offset
        /// of a diagonal segment in Update.
        /// </summary>
        OperationVertex m_OpeVert;
        /// <summary>
        /// Unlike BeginDragPoint, this leaves m_eEditMode unchanged. Update moves the segment only
        /// when the mode is already EM_Edit, for example after BeginEdit.
        /// </summary>
        public void BeginDragLine(MinoLix.OM.OperationVertex vertex, Segment line, OperationLayer.OnEndOperation cbOnEndOperation = null)
        {
            if (CurrentLayer == null)
            {
                return;
            }
            List<Ring> rings = CurrentLayer.GetLayerClosedRingList();
            for (int i = 0; i < rings.Count; i++)
            {
                rings[i].MarkAsNew();
            }
            m_eOpMode = MinoLix.OM.OpVertexManager.OperationMode.OP_DragLine;
            m_OpeVert = vertex;

            // Puts the handle onto the segment's line with ProjectPointToLine, so the first offset
            // in Update is measured from a point on that line.
            Vector2 linePoint = CGMath.ProjectPointToLine(line.GetStart().GetVector(), line.GetDir(), m_OpeVert.GetVector());
            m_OpeVert.SetVector(linePoint);
            m_DraggingLine = line;
            m_DraggingPoint = null;
            m_cbOnEndOperation = cbOnEndOperation;
            m_bInOperation = true;

            Sington<TileDistanceManager>.Instance().BeginEdit(line);
        }

        /// <summary>
        /// Every vertex move goes through the layer, which owns the segments attached to the
        /// vertex.
        /// </summary>
        void DragPoint(OperationVertex dragVertex, Vector2 vMeterPos)
        {
            CurrentLayer.UpdatePointPosition(dragVertex, vMeterPos);
        }

        /// <summary>
        /// Closes the length input first, then commits according to the mode. SetLength also calls
        /// this after a typed length, so typed and clicked points follow the same path.
        /// </summary>
        public void FinishDragging()
        {
            LengthInputView iv = UIController.Instance().GetView<LengthInputView>();
            iv.EndEdit();
            switch ( m_eEditMode)
            {
                case EditMode.EM_NewLine:
                    {
                        // At the first click the input view opens with SetLength as its callback,
                        // and the start point is committed. The next two points are seeded at the
                        // cursor. The input view gets two points 0.1 mm apart at the cursor.
                        if (ClickMode.CM_First == m_eClickMode)
                        {
                            Sington<UIHelper>.Instance().ShowLengthInputView(true, MeterToScreen, SetLength);
                            m_eClickMode = ClickMode.CM_Second;

                            m_NewPoints.Add(m_vFirst);

                            m_vSecond = ScreenToMeter(Input.mousePosition);
                            m_vThird = m_vSecond;

                            UIController.Instance().GetView<LengthInputView>().SetVector(m_vSecond, m_vSecond + new Vector2(0.0001f, 0.0f), 30f);
                        }
                        else if (ClickMode.CM_Second == m_eClickMode)
                        {
                            // The second click commits the end of the first segment and moves on
                            // to CM_Third.
                            m_NewPoints.Add(m_vSecond);

                            m_eClickMode = ClickMode.CM_Third;
                            m_vThird = ScreenToMeter(Input.mousePosition);

                            UIController.Instance().GetView<LengthInputView>().SetVector(m_vSecond, m_vThird, 30f);
                        }
                        else if (ClickMode.CM_Third == m_eClickMode)
                        {
                            // From then on, each click commits the cursor point and makes it the
                            // start of the next segment. The mode stays CM_Third until
                            // EndOperation closes the outline.
                            m_NewPoints.Add(m_vThird);

                            m_vSecond = m_vThird;
                            m_vThird = ScreenToMeter(Input.mousePosition);

                            UIController.Instance().GetView<LengthInputView>().SetVector(m_vSecond, m_vThird, 30f);
                        }

                        // Once two vertices are fixed, one length label is added for the newest
                        // segment, so labels build up one per segment.
                        if (m_NewPoints.Count >= 2)
                        {
                            Sington<UIHelper>.Instance().ShowLengthLabelView(true, MeterToScreen, "");
                            UIController.Instance().GetView<LengthLabelView>().AddVector(m_NewPoints[m_NewPoints.Count - 2], m_NewPoints[m_NewPoints.Count - 1], 30f);
                        }
                        break;
                    }
                case EditMode.EM_NewRect:
                    {
                        // The first click opens both length views and seeds the opposite corner at
                        // the cursor. The label view gets a vertical vector 0.1 m long at that
                        // corner.
                        if (ClickMode.CM_First == m_eClickMode)
                        {
                            Sington<UIHelper>.Instance().ShowLengthInputView(true, MeterToScreen, SetLength);
                            Sington<UIHelper>.Instance().ShowLengthLabelView(true, MeterToScreen, "");
                            m_eClickMode = ClickMode.CM_Second;

                            m_vSecond = ScreenToMeter(Input.mousePosition);

                            UIController.Instance().GetView<LengthInputView>().SetVector(m_vSecond, m_vSecond + new Vector2(0.0001f, 0.0f), 30f);
                            UIController.Instance().GetView<LengthLabelView>().SetVector(m_vSecond, m_vSecond + new Vector2(0f, 0.1f), 30f);
                        }
                        else 
                        {
                            // A rectangle is committed only when its diagonal is longer than 0.35
                            // m. Corners (0,0) and (0.3,0.2) give 0.36 and commit; (0.2,0.2) gives
                            // about 0.28, and the click is ignored.
                            if (Vector2.Distance(m_vSecond, m_vFirst) > 0.35f)
                            {

                                // The corners are listed in order around the rectangle: first,
                                // (first.x, second.y), second, (second.x, first.y).
                                m_NewPoints.Add(m_vFirst);
                                m_NewPoints.Add(new Vector2(m_vFirst.x, m_vSecond.y));
                                m_NewPoints.Add(m_vSecond);
                                m_NewPoints.Add(new Vector2(m_vSecond.x, m_vFirst.y));
                                EndOperation();

                                m_vFirst = ScreenToMeter(Input.mousePosition);
                            }
                        }
                        break;
                    }
                // PostChanged commits the layer change with the caller's callback. Clearing the
                // drag target makes the next Update call EndEdit.
                case EditMode.EM_Edit:
                    {
                        switch (m_eOpMode)
                        {
                            case MinoLix.OM.OpVertexManager.OperationMode.OP_DragPoint:
                                {
                                    CurrentLayer.PostChanged(m_cbOnEndOperation);
                                    m_vThird = Vector2.zero;
                                    m_DraggingPoint = null;
                                }
                                break;
                            case MinoLix.OM.OpVertexManager.OperationMode.OP_DragLine:
                                {
                                    CurrentLayer.PostChanged(m_cbOnEndOperation);
                                    m_DraggingLine = null;
                                }
                                break;
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Compares against the four unit axes with a tolerance of 0.01, so only unit-length
        /// directions such as the result of GetDir can match.
        /// </summary>
        private bool IsHorizontalOrVertical(Vector2 vDir)
        {
            if (CGMath.IsZeroVector2(vDir - Vector2.up, 0.01f))
            {
                return true;
            }
            if (CGMath.IsZeroVector2(vDir - Vector2.down, 0.01f))
            {
                return true;
            }
            if (CGMath.IsZeroVector2(vDir - Vector2.left, 0.01f))
            {
                return true;
            }
            if (CGMath.IsZeroVector2(vDir - Vector2.right, 0.01f))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both conversions go through FloorTileEditView, which must be available from
        /// UIController.
        /// </summary>
        private Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            return UIController.Instance().GetView<FloorTileEditView>().ScreenToMeter(ptInScreen);
        }

        private Vector2 MeterToScreen(Vector2 vPos)
        {
            return UIController.Instance().GetView<FloorTileEditView>().MeterToScreen(vPos);
        }

        /// <summary>
        /// Resets the flags and display lists but leaves m_NewPoints and the click mode as they
        /// are; Reset handles those.
        /// </summary>
        public void FinishOperation()
        {
            m_bInOperation = false;
            m_eOpMode = MinoLix.OM.OpVertexManager.OperationMode.OP_DragNone;
            m_eEditMode = EditMode.EM_None;
            ClearLines();
            ClearOpePoint();
        }

        /// <summary>
        /// Moves each axis of the cursor onto any committed vertex within 0.06 m. The else-if means
        /// a single vertex pulls only x or only y, and a later vertex can override an earlier pull.
        /// Example: committed (1,2) and cursor (1.04,3) give (1,3), so the new segment comes out
        /// vertical.
        /// </summary>
        public void SetPointByLine(Vector2 pos)
        {
            for (int i = 0; i < m_NewPoints.Count; i++)
            {
                if (CGMath.IsZeroFloat(pos.x - m_NewPoints[i].x, m_fAbsorbPointTolerance))
                {
                    pos.x = m_NewPoints[i].x;
                }
                else if (CGMath.IsZeroFloat(pos.y - m_NewPoints[i].y, m_fAbsorbPointTolerance))
                {
                    pos.y = m_NewPoints[i].y;
                }
            }

            m_vThird = pos;


            // In CM_First the start point follows the cursor. In CM_Second the end point follows
            // it unless it equals the start. In CM_Third only the view is updated, since m_vThird
            // has already been set above.
            if (m_eClickMode == ClickMode.CM_First)
            {
                m_vFirst = pos;
            }
            else if (m_vFirst != pos && m_eClickMode == ClickMode.CM_Second)
            {
                m_vSecond = pos;
                UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, m_vSecond, 30f);
            }
            else if (pos != m_vFirst && pos != m_vSecond && m_eClickMode == ClickMode.CM_Third)
            {
                UIController.Instance().GetView<LengthInputView>().SetVector(m_vSecond, m_vThird, 30f);
            }
        }

        /// <summary>
        /// Only y tracks in CM_Third, because SetLength has already fixed x from the typed width.
        /// </summary>
        public void SetPointByRect(Vector2 pos)
        {
            if (m_eClickMode == ClickMode.CM_First)
            {
                m_vFirst = pos;
            }
            else if(m_eClickMode == ClickMode.CM_Second)
            {
                m_vSecond = pos;

                SetLengthViewVectorFirst();
            }
            else if (m_eClickMode == ClickMode.CM_Third)
            {
                m_vSecond.y = pos.y;

                SetLengthViewVectorSecond();
            }
        }

        /// <summary>
        /// point1 shares m_vFirst's y (end of the horizontal edge) and point2 shares its x (end of
        /// the vertical edge). The input view shows the horizontal edge and the label view the
        /// vertical one. The endpoint order flips between the quadrant pairs First/Third and
        /// Second/Fourth of m_vSecond relative to m_vFirst.
        /// </summary>
        private void SetLengthViewVectorFirst()
        {
            Vector2 point1 = new Vector2(m_vSecond.x, m_vFirst.y);
            Vector2 point2 = new Vector2(m_vFirst.x, m_vSecond.y);

            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
            {
                case Quadrant.First:
                case Quadrant.Third:
                    {
                        UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, point1, 30f);
                        UIController.Instance().GetView<LengthLabelView>().SetVector(point2, m_vFirst, 30f);
                    }
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    {
                        UIController.Instance().GetView<LengthInputView>().SetVector(point1, m_vFirst, 30f);
                        UIController.Instance().GetView<LengthLabelView>().SetVector(m_vFirst, point2, 30f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Roles are swapped compared with SetLengthViewVectorFirst: the input view shows the
        /// vertical edge, whose height is typed next, and the label view shows the fixed horizontal
        /// edge.
        /// </summary>
        private void SetLengthViewVectorSecond()
        {
            Vector2 point1 = new Vector2(m_vFirst.x, m_vSecond.y);
            Vector2 point2 = new Vector2(m_vSecond.x, m_vFirst.y);

            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
            {
                case Quadrant.First:
                case Quadrant.Third:
                    {
                        UIController.Instance().GetView<LengthInputView>().SetVector(point1, m_vFirst, 30f);
                        UIController.Instance().GetView<LengthLabelView>().SetVector(m_vFirst, point2, 30f);
                    }
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    {
                        UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, point1, 30f);
                        UIController.Instance().GetView<LengthLabelView>().SetVector(point2, m_vFirst, 30f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Callback of the length input. In line mode the segment being drawn keeps its direction
        /// and is scaled to the typed length, then committed. Example: start (0,0), end (3,4),
        /// typed 10 gives direction (0.6,0.8) and end (6,8). A zero-length segment normalizes to
        /// zero, so its end stays at the start.
        /// </summary>
        private void SetLength(float fLength)
        {
            if (m_eEditMode == EditMode.EM_NewLine)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    Vector2 vDir = (m_vSecond - m_vFirst).normalized;
                    m_vSecond = m_vFirst + vDir * fLength;
                    FinishDragging();
                }
                else if (m_eClickMode == ClickMode.CM_Third)
                {
                    Vector2 vDir = (m_vThird - m_vSecond).normalized;
                    m_vThird = m_vSecond + vDir * fLength;
                    FinishDragging();
                }
            }
            else if (m_eEditMode == EditMode.EM_NewRect)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    m_eClickMode = ClickMode.CM_Third;

                    // Keeps the side the cursor is on. With m_vFirst.x 1, m_vSecond.x 0.5 and 2
                    // typed, the length becomes -2 and x becomes -1. The shape is not committed
                    // yet; the mode moves on to typing the height.
                    fLength = m_vSecond.x > m_vFirst.x ? fLength : -fLength;
                    m_vSecond.x = m_vFirst.x + fLength;

                    SetLengthViewVectorSecond();
                }
                else if (m_eClickMode == ClickMode.CM_Third)
                {
                    // The height takes its sign the same way. FinishDragging then commits, still
                    // subject to the 0.35 m diagonal check.
                    fLength = m_vSecond.y > m_vFirst.y ? fLength : -fLength;
                    m_vSecond.y = m_vFirst.y + fLength;

                    FinishDragging();
                }
            }
        }

        public bool IsOperating()
        {
            return m_bInOperation;
        }

        /// <summary>
        /// Hides both length views before any branch runs. The rect branch requires a first corner
        /// to be fixed. m_NewPoints is filled only when FinishDragging passed the diagonal check,
        /// so otherwise the rectangle is just discarded by Reset.
        /// </summary>
        public void EndOperation()
        {
            Sington<UIHelper>.Instance().ShowLengthInputView(false, null, null);
            Sington<UIHelper>.Instance().ShowLengthLabelView(false, null, "");

            bool bFinished = false;
            if (m_eEditMode == EditMode.EM_NewRect && (int)m_eClickMode > (int)ClickMode.CM_First)
            {
                if (m_NewPoints.Count > 1)
                {
                    // CreateAreas returns the replacement pieces of cut tiles first and the pieces
                    // of the new outline last, which the index hand-back below depends on.
                    List<Area> areaList = CreateAreas(m_NewPoints);

                    for (int i = 0; i < areaList.Count; i++)
                    {
                        TileArea tileArea = TileArea.Create(m_CurOperationRoom, areaList[i], false);

                        // Each replacement piece takes back the CreateIndex of the tile it was cut
                        // from. The new outline's areas, and always the last one, keep the index
                        // TileArea.Create gave them.
                        if (i < areaList.Count - 1 && i < m_lstRefreshIndex.Count)
                        {
                            tileArea.CreateIndex = m_lstRefreshIndex[i];
                        }
                    }
                    // After new tiles are added, every tile in the room is re-clipped against the
                    // others, and then a snapshot is taken for undo.
                    if (areaList.Count > 0)
                    {
                        List<TileArea> tiles = m_CurOperationRoom.GetAllTile();
                        for (int i = 0; i < tiles.Count; i++)
                        {
                            ClipAreas(m_CurOperationRoom, tiles[i], false);
                        }

                        TempSave();
                    }
                }

                bFinished = true;
            }
            else if (m_eClickMode == ClickMode.CM_Third)
            {
                // Closes the polyline when at least two vertices are fixed. The next polyline
                // starts at the last cursor point, the click mode returns to CM_First and the mode
                // stays EM_NewLine.
                if (m_NewPoints.Count > 1)
                {
                    List<Area> areaList = CreateAreas(m_NewPoints);

                    for (int i = 0; i < areaList.Count; i++)
                    {
                        TileArea tileArea = TileArea.Create(m_CurOperationRoom, areaList[i], false);

                        if (i < areaList.Count - 1 && i < m_lstRefreshIndex.Count)
                        {
                            tileArea.CreateIndex = m_lstRefreshIndex[i];
                        }
                    }
                    if (areaList.Count > 0)
                    {
                        List<TileArea> tiles = m_CurOperationRoom.GetAllTile();
                        for (int i = 0; i < tiles.Count; i++)
                        {
                            ClipAreas(m_CurOperationRoom, tiles[i], false);
                        }

                        TempSave();
                    }
                }

                m_NewPoints.Clear();
                m_vFirst = m_vThird;
                m_vSecond = Vector2.zero;
                m_vThird = Vector2.zero;
                m_eClickMode = ClickMode.CM_First;
            }
            else if(m_eClickMode == ClickMode.CM_First)
            {
                // No point was fixed yet, so the whole operation ends, and the mode restore below
                // is skipped.
                m_bInOperation = false;
                bFinished = true;
            }
            else if (m_eClickMode == ClickMode.CM_Second)
            {
                // Only one line vertex was fixed; Reset below discards it.
                bFinished = true;
            }

            if (bFinished)
            {
                Reset();
            }

            // Reset has set EM_None, and restoring the saved mode keeps drawing active for the
            // next shape.
            if (IsOperating())
            {
                m_eEditMode = m_eTempEditMode;
            }
        }

        /// <summary>
        /// Restarts the click sequence with the first point at the cursor. m_bInOperation, the
        /// layer and m_eTempEditMode are left untouched.
        /// </summary>
        public void Reset()
        {
            CurOperationArea = null;
            m_vFirst = ScreenToMeter(Input.mousePosition);
            m_vSecond = Vector2.zero;
            m_vThird = Vector2.zero;
            m_eClickMode = ClickMode.CM_First;
            m_eEditMode = EditMode.EM_None;

            m_NewPoints.Clear();
        }

        public bool IsFirstDrag()
        {
            return ClickMode.CM_First == m_eClickMode;
        }

        /// <summary>
        /// vMeterPos may come back snapped, and bAbsorbPoint tells the caller whether it was.
        /// Nothing happens until an operation has begun and a room is set.
        /// </summary>
        public void Update(ref Vector2 vMeterPos, ref bool bAbsorbPoint)
        {
            if (!m_bInOperation || m_CurOperationRoom == null)
            {
                bAbsorbPoint = false;
                return;
            }

            switch (m_eEditMode)
            {
                case EditMode.EM_NewLine:
                    {
                        bAbsorbPoint = AbsorbPointCheck(ref vMeterPos);
                        SetPointByLine(vMeterPos);

                    }
                    break;
                case EditMode.EM_NewRect:
                    {
                        bAbsorbPoint = AbsorbPointCheck(ref vMeterPos);
                        SetPointByRect(vMeterPos);


                    }
                    break;
                case EditMode.EM_Edit:
                    {
                        switch (m_eOpMode)
                        {
                            case MinoLix.OM.OpVertexManager.OperationMode.OP_DragPoint:
                                {
                                    if (m_DraggingPoint == null)
                                    {
                                        EndEdit();
                                        return;
                                    }
                                    // m_vThird mirrors the dragged position. The lines are rebuilt
                                    // every frame so the display follows.
                                    bAbsorbPoint = AbsorbPointCheck(ref vMeterPos);
                                    m_vThird = vMeterPos;

                                    DragPoint(m_DraggingPoint, vMeterPos);
                                    UpdateLines();
                                }
                                break;
                            case MinoLix.OM.OpVertexManager.OperationMode.OP_DragLine:
                                {
                                    if (m_DraggingLine == null)
                                    {
                                        EndEdit();
                                        return;
                                    }

                                    // Passing true leaves the edited area's own vertices out of
                                    // the snap targets, so the moving segment is not pulled back
                                    // to its own points.
                                    bAbsorbPoint = AbsorbPointCheck(ref vMeterPos, true);
                                    Vector2 start = m_DraggingLine.GetStart().GetVector();
                                    Vector2 end = m_DraggingLine.GetEnd().GetVector();
                                    Vector2 vDir = m_DraggingLine.GetDir();

                                    // For an axis-aligned segment, the offset is the cursor minus
                                    // its ProjectPointToLine result on the segment's line, so the
                                    // segment is shifted across itself rather than along itself.
                                    // Other segments move by the cursor's change since the last
                                    // frame, measured against the handle.
                                    if (IsHorizontalOrVertical(vDir))
                                    {
                                        Vector2 linePoint = CGMath.ProjectPointToLine(start, vDir, vMeterPos);
                                        Vector2 offset = vMeterPos - linePoint;
                                        start += offset;
                                        end += offset;
                                    }
                                    else
                                    {
                                        Vector2 offset = vMeterPos - m_OpeVert.GetVector();
                                        start += offset;
                                        end += offset;
                                    }

                                    // The handle takes the cursor position and becomes the
                                    // baseline for the next frame's offset.
                                    m_OpeVert.SetVector(vMeterPos);

                                    DragPoint(m_DraggingLine.GetStart(), start);
                                    DragPoint(m_DraggingLine.GetEnd(), end);
                                    UpdateLines();
                                }
                                break;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// 捕捉参照，true为捕捉，false为不捕捉
        /// </summary>
        /// <returns></returns>
        private bool AbsorbPointCheck(ref Vector2 vPos, bool bDragLine = false)
        {
            // Snaps each axis independently. The tolerance shrinks to each new match, so a later
            // reference point must be closer by more than 0.1 mm to replace an earlier one.
            // Distances are measured from the position as already snapped, and the loop stops once
            // both axes have snapped. The dragged vertex's own position is skipped.
            List<Vector2> absorbPoints = GetAbsorbPoints(bDragLine);
            bool bAxisX = false;
            bool bAxisY = false;
            float fXTolerance = m_fAbsorbPointTolerance;
            float fyTolerance = m_fAbsorbPointTolerance;
            for (int i = 0; i < absorbPoints.Count; i++)
            {
                if (m_DraggingPoint != null
                    && CGMath.IsZeroVector2(m_DraggingPoint.GetVector() - absorbPoints[i], 0.0001f))
                {
                    continue;
                }
                //设置最近的点
                float fDisX = Mathf.Abs(vPos.x - absorbPoints[i].x);
                // Example: with tolerance 0.06, a point 0.05 away in x snaps first. A later point
                // 0.02 from that snapped x, and so below the new 0.05 tolerance, takes over.
                if (fDisX < fXTolerance - 0.0001f)
                {
                    fXTolerance = fDisX;
                    vPos.x = absorbPoints[i].x;
                    bAxisX = true;
                }
                float fDisY = Mathf.Abs(vPos.y - absorbPoints[i].y);
                if (fDisY < fyTolerance - 0.0001f)
                {
                    fyTolerance = fDisY;
                    vPos.y = absorbPoints[i].y;
                    bAxisY = true;
                }
                if (bAxisX && bAxisY)
                {
                    break;
                }
            }
            return bAxisX || bAxisY;
        }

        private List<Vector2> GetAbsorbPoints(bool bDragLine = false)
        {
            List<Vector2> absorbPoints = new List<Vector2>();

            //当前房间的area参与参考
            List<Vector2> arr = System.Linq.Enumerable.ToList(m_CurOperationRoom.GetInnerPolygon().GetContourNotHole(0));
            // Snap targets are the room's inner outline (contour 0), the main tile's inner area
            // when it has wave lines, and the inner points of every sub-area.
            absorbPoints.AddRange(arr);
            // 波打线参考其InnerArea
            TileArea mainTile = m_CurOperationRoom.MainTile;
            if (mainTile != null && mainTile.WaveLines.Exist)
            {
                List<Vector2> arrWaveLines = mainTile.InnerArea.GetInnerPoints();
                absorbPoints.AddRange(arrWaveLines);
            }

            //其他区域都拿来参照
            List<MinoLix.Game.HouseManager.Area> subAreas = m_CurOperationRoom.GetSubAreas();
            for (int i = 0; i < subAreas.Count; i++)
            {
                Area subArea = subAreas[i];
                // Only a segment drag leaves out the area being edited.
                if (!bDragLine || subArea != CurOperationArea)
                {
                    List<Vector2> arr1 = subArea.GetInnerPoints();
                    absorbPoints.AddRange(arr1);
                }
            }
            return absorbPoints;
        }

        /// <summary>
        /// Re-initializes CurOperationArea in place when it is set and bForceCreate is false;
        /// otherwise it builds a new Area.
        /// </summary>
        public Area OnFinishDrawArea(bool bForceCreate = false)
        {
            Area area = CreateOrEditArea(bForceCreate);
            return area;
        }

        /// <summary>
        /// 操作房间点并创建区域
        /// </summary>
        /// <param name="bForceCreate">是否强制重新创建</param>
        protected Area CreateOrEditArea(bool bForceCreate = false)
        {
            // Handles every valid closed ring of CurrentLayer. If several are valid, only the last
            // area is returned. Null is returned when none is valid, and the house is marked dirty
            // either way.
            List<Ring> rings = CurrentLayer.GetLayerClosedRingList();

            Area area = null;

            for (int i = 0; i < rings.Count; i++)
            {
                if (rings[i].IsValid())
                {
                    if (CurOperationArea == null || bForceCreate)
                    {
                        area = new Area();
                        area.Init(rings[i]);
                        // Each area gets its own OperationLayer built from CurrentLayer, and the
                        // next shape resets CurrentLayer.
                        area.AreaLayer = new MinoLix.OM.OperationLayer(CurrentLayer);
                        rings[i].MarkDirty();
                    }
                    else
                    {
                        area = CurOperationArea;
                        area.Init(rings[i]);
                        area.AreaLayer = new MinoLix.OM.OperationLayer(CurrentLayer);
                        area.RefreshTileZone();
                        rings[i].MarkDirty();
                    }
                }
            }

            House.Instance().MarkDirty(true);

            return area;
        }

        /// <summary>
        /// Dispatches to GpcWrapper.Clip. An operation not listed returns the empty Polygon created
        /// first.
        /// </summary>
        public Polygon CutPolygon(Polygon polygon1, Polygon polygon2, GpcOperation ope)
        {
            Polygon poly = new Polygon();
            switch (ope)
            {
                case GpcOperation.Intersection:
                    poly = GpcWrapper.Clip(GpcOperation.Intersection, polygon1, polygon2);
                    break;
                case GpcOperation.Difference:
                    poly = GpcWrapper.Clip(GpcOperation.Difference, polygon1, polygon2);
                    break;
                case GpcOperation.Union:
                    poly = GpcWrapper.Clip(GpcOperation.Union, polygon1, polygon2);
                    break;
                case GpcOperation.XOr:
                    poly = GpcWrapper.Clip(GpcOperation.XOr, polygon1, polygon2);
                    break;
            }

            return poly;
        }

        /// <summary>
        /// Clips the outline to the room and builds areas from it without touching existing tiles,
        /// unlike CreateAreas(List&lt;Vector2&gt;).
        /// </summary>
        public List<Area> CreateAreaByCutRoomPoly(List<Vector2> arrVertex)
        {
            Polygon poly2 = new Polygon();
            poly2.AddContour(new VertexList(arrVertex.ToArray()), false);
            poly2 = GpcWrapper.Clip(GpcOperation.Intersection, m_CurOperationRoom.GetInnerPolygon(), poly2);
            return CreateAreas(poly2);
        }

        /// <summary>
        /// Clips the drawn outline to the room's inner polygon and then walks the room's sub tiles.
        /// Wave-line tiles are cut out of the outline. Every other tile is replaced by the parts of
        /// it that lie outside the outline, and the original is deleted. What remains of the
        /// outline becomes new areas, appended last.
        /// </summary>
        public List<Area> CreateAreas(List<Vector2> arrVertex)
        {
            m_lstRefreshIndex.Clear();

            List<Area> areaList = new List<Area>();

            Polygon poly2 = new Polygon();
            poly2.AddContour(new VertexList(arrVertex.ToArray()), false);

            poly2 = CutPolygon(m_CurOperationRoom.GetInnerPolygon(), poly2, GpcOperation.Intersection);

            List<TileArea> tileList = m_CurOperationRoom.GetSubTiles();

            for (int i = 0; i < tileList.Count; i++)
            {
                // Once the outline has no contour left, the pieces made so far are returned and
                // the final CreateAreas of the outline is skipped.
                if (poly2.NofContours <= 0)
                {
                    return areaList;
                }

                TileArea tile = tileList[i];
                if (tile != null)
                {
                    if (tile.WaveLines.Exist)
                    {
                        // The outline loses the wave-line tile's outer polygon. The cut is kept
                        // only when something remains.
                        Polygon waveLinesPolygon = CutPolygon(poly2, tile.OuterPoly, GpcOperation.Difference);
                        if (waveLinesPolygon.NofContours > 0)
                            poly2 = waveLinesPolygon;
                    }
                    else
                    {
                        // Runs for every non-wave-line tile, overlapping or not. A tile that does
                        // not touch the outline comes back as one piece equal to itself.
                        Polygon triPoly2 = CutPolygon(tile.OuterPoly, poly2, GpcOperation.Difference);
                        List<Area> arrArea = CreateAreas(triPoly2);
                        for (int j = 0; j < arrArea.Count; j++)
                        {
                            Area area = arrArea[j];
                            if (area != null)
                            {
                                // Each piece takes over the tile's UV settings, style Guid,
                                // material and, when the tile has one, a copy of its tile zone.
                                CopyAreaProperty(area, tile.InnerArea);
                                string assetId = tile.InnerArea.AreaMaterial.AssetID;
                                if (!string.IsNullOrEmpty(assetId))
                                {
                                    area.ChangeMaterial(new EmMaterial(assetId));
                                }

                                if (tile.InnerArea.TileZone != null)
                                {
                                    CopyTileZone(area, tile.InnerArea, false);

                                    // The outline is added as a Difference clip to the copied
                                    // zone's layout, so the piece's tile pattern stops at the new
                                    // area's edge. A Dictionary rejects a key that is already
                                    // present.
                                    area.TileZone.LayoutData.DicClipPolygon.Add(poly2, GpcOperation.Difference);
                                    TileMgr.Instance().SetTileZone(area.TileZone);
                                    TileMgr.Instance().RebuildTileZoneStructure(null, GpcOperation.Intersection);
                                }
                            }
                        }
                        for (int j = 0; j < arrArea.Count; j++)
                        {
                            if (arrArea[j] != null)
                            {
                                areaList.Add(arrArea[j]);
                                // Records the deleted tile's CreateIndex for each piece, in order,
                                // for EndOperation to hand back.
                                m_lstRefreshIndex.Add(tile.CreateIndex);
                            }
                        }

                        m_CurOperationRoom.DeleteTile(tile);
                    }
                }
            }

            List<Area> areaList2 = CreateAreas(poly2);

            if (areaList2.Count > 0)
            {
                areaList.AddRange(areaList2);
            }

            return areaList;
        }

        /// <summary>
        /// Rebuilds srcTile's clip set from scratch. Another tile is subtracted when its outer
        /// contour lies inside srcTile's or when it was created later. Example: A (index 1)
        /// overlapping B (index 2) loses B's outline, while B keeps its full pattern unless it
        /// contains A. Tiles without a tile zone are left alone.
        /// </summary>
        public void ClipAreas(Room room, TileArea srcTile, bool bRebuild3D = false)
        {
            if (srcTile.InnerArea.TileZone != null)
            {
                srcTile.InnerArea.TileZone.LayoutData.DicClipPolygon = new Dictionary<Polygon, GpcOperation>();
                List<Vector2> srcPoly2List = System.Linq.Enumerable.ToList( srcTile.OuterPoly.GetContourNotHole(0));

                List<TileArea> tileList = room.GetAllTile();

                for (int i = 0; i < tileList.Count; i++)
                {
                    TileArea tile = tileList[i];
                    if (tile != srcTile)
                    {
                        List<Vector2> poly2List = System.Linq.Enumerable.ToList(tile.OuterPoly.GetContourNotHole(0));
                        if (CGMath.IsPolygonInPolygon(poly2List, srcPoly2List)
                            || tile.CreateIndex > srcTile.CreateIndex)
                        {
                            srcTile.InnerArea.TileZone.LayoutData.DicClipPolygon.Add(tile.OuterPoly, GpcOperation.Difference);
                        }
                    }
                }

                srcTile.InnerArea.RefreshTileZoneObj(bRebuild3D);
            }
        }

        /// <summary>
        /// Clips every tile on the current floor and rebuilds the 3D data, unlike the per-room
        /// calls after edits.
        /// </summary>
        public void ClipAllAreas()
        {
            List<Room> rooms = House.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                List<TileArea> tiles = rooms[i].GetAllTile();

                for (int j = 0; j < tiles.Count; j++)
                {
                    ClipAreas(rooms[i], tiles[j], true);
                }
            }
        }

        /// <summary>
        /// The tile is recreated through CurOperationRoom, not the area's own room. The edit
        /// session is ended afterwards.
        /// </summary>
        public TileArea RecreateTile(Area area)
        {
            TileArea tile = GetTile(area);
            if (tile != null)
            {
                TileArea newTile = CurOperationRoom.RecreateTile(tile);
                EndEdit();
                return newTile;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Handles two ownership shapes. An area owned directly by a TileArea is its inner area. An
        /// area owned by an Area, which CreateOneWaveLine sets up, is a wave-line piece whose tile
        /// is the owner's owner.
        /// </summary>
        public TileArea GetTile(Area area)
        {
            if (area == null)
            {
                return null;
            }
            TileArea tile = null;
            if (area.GetOwner<Area>() != null)
            {
                tile = (area.GetOwner<Area>()).GetOwner<TileArea>();
            }
            else if (area.GetOwner<TileArea>() != null)
            {
                tile = (area.GetOwner<TileArea>());
            }
            return tile;
        }

        /// <summary>
        /// Copies orientation, UV, thickness and corner flags. StyleInfo is replaced by a new
        /// object carrying only the Guid, and only when the Guid is non-empty.
        /// </summary>
        public void CopyAreaProperty(Area newArea, Area oldArea)
        {
            newArea.Angle = oldArea.Angle;
            newArea.UvBase = oldArea.UvBase;
            newArea.V = oldArea.V;
            newArea.UOffset = oldArea.UOffset;
            newArea.VOffset = oldArea.VOffset;
            newArea.UScale = oldArea.UScale;
            newArea.VScale = oldArea.VScale;
            newArea.Thinkness = oldArea.Thinkness;
            newArea.IsCorner = oldArea.IsCorner;

            if (oldArea.StyleInfo != null && !string.IsNullOrEmpty(oldArea.StyleInfo.Guid))
            {
                newArea.StyleInfo = new TileStyleInfo()
                {
                    Guid = oldArea.StyleInfo.Guid
                };
            }
        }

        /// <summary>
        /// Builds a border strip of the given width inside the tile's inner outline. The method
        /// returns early, before any change, when the style is neither youjiaozhuan nor wujiaozhuan
        /// or when the material list is empty or holds an empty id. Any exception is logged.
        /// </summary>
        public void CreateWaveLines(TileArea tile, PaveStyle paveStyle, float width, List<string> lstMatId, float fInitWidth = -1.0f, float fInitLength = -1.0f)
        {
            try
            {
                if (paveStyle != PaveStyle.youjiaozhuan && paveStyle != PaveStyle.wujiaozhuan)
                {
                    return;
                }
                if (lstMatId.Count <= 0)
                {
                    return;
                }
                for (int i = 0; i < lstMatId.Count; i++)
                {
                    if (String.IsNullOrEmpty(lstMatId[i]))
                    {
                        return;
                    }
                }

                tile.DeleteWaveLine();

                // Works on a new layer built from the inner area's layer. Making the inner area
                // current lets OnFinishDrawArea below reshape it in place.
                CurrentLayer = new OperationLayer(tile.InnerArea.AreaLayer);
                CurOperationArea = tile.InnerArea;
                List<OperationVertex> vertexs = tile.InnerArea.GetOperationVertexs();
                List<Vector2> outPoints = new List<Vector2>();
                //构造轮廓线
                List<Vector2> lines1 = new List<Vector2>();
                // For each pair of consecutive vertices, lines1 holds the edge and lines2 the same
                // edge shifted by width along -VectorNormal.
                List<Vector2> lines2 = new List<Vector2>();
                List<Vector2> pointsCross = new List<Vector2>();
                for (int i = 0; i < vertexs.Count - 1; i++)
                {
                    Vector2 v1 = vertexs[i].GetVector();
                    Vector2 v2 = vertexs[i + 1].GetVector();
                    lines1.Add(v1);
                    lines1.Add(v2);
                    Vector2 v3 = -CGMath.VectorNormal(v1 - v2) * width;
                    v1 += v3;
                    v2 += v3;
                    lines2.Add(v1);
                    lines2.Add(v2);
                }
                //求线交点
                for (int i = 0; i < lines2.Count; i += 2)
                {
                    // Intersects each offset edge with the previous one, where the first wraps to
                    // the last, to get the inner corner at the edge's start vertex. A negative
                    // result logs a message and stops.
                    Vector2 pointCross = Vector2.zero;
                    int next = i == 0 ? lines2.Count : i;
                    if (CGMath.SegmentsIntersection(lines2[next - 2], lines2[next - 1], lines2[i], lines2[i + 1], out pointCross) < 0)
                    {
                        UIHelper.Instance().LogMessage("波打线数据计算出错！", MessageColor.Black);
                        return;
                    }
                    pointsCross.Add(pointCross);

                }
                //拷贝路线备份
                for (int i = 0; i < vertexs.Count - 1; i++)
                {
                    // Saves the original corners in outPoints and moves each inner-area vertex to
                    // its inner corner, shrinking the inner area by the strip width.
                    outPoints.Add(vertexs[i].GetVector());
                    CurrentLayer.UpdatePointPosition(vertexs[i], pointsCross[i]);
                }
                OnFinishDrawArea(false);

                if (paveStyle == PaveStyle.youjiaozhuan)
                {
                    //拆分
                    List<List<Vector2>> pKeepLines = new List<List<Vector2>>();
                    // For each original corner, vec1 and vec2 run to its neighbours. The sign of
                    // mult separates the two turn directions.
                    for (int i = 0; i < outPoints.Count; i++)
                    {

                        int iLeft = i == 0 ? outPoints.Count - 1 : i - 1;
                        int iRight = i == outPoints.Count - 1 ? 0 : i + 1;
                        Vector2 vec1 = outPoints[iLeft] - outPoints[i];
                        Vector2 vec2 = outPoints[iRight] - outPoints[i];
                        float minDis = Mathf.Min(vec1.magnitude, vec2.magnitude);
                        float mult = Vector2.Dot(vec1, CGMath.VectorNormal(vec2));
                        // A corner gets its own piece only when its edges are perpendicular and it
                        // has room. The shorter edge must exceed 2×width when mult > 0, or exceed
                        // 2×width + 2 m otherwise. With width 0.1, a 0.5 m edge qualifies only
                        // when mult > 0.
                        if (CGMath.IsVertical(vec1, vec2) && ((mult > 0 && minDis > 2.0f * width) || minDis - 2 * width > 2))
                        {
                            Vector2 newP1 = Vector2.zero;
                            Vector2 newP2 = Vector2.zero;
                            //直角判断
                            int next = i == 0 ? lines2.Count : i * 2;
                            // newP1 is where the previous offset edge meets this corner's own
                            // outer edge. newP2 is where this corner's offset edge meets the
                            // previous outer edge.
                            if (CGMath.SegmentsIntersection(lines2[next - 2], lines2[next - 1], lines1[i * 2], lines1[i * 2 + 1], out newP1) < 0)
                            {
                                UIHelper.Instance().LogMessage("波打线数据计算出错！", MessageColor.Black);
                                return;
                            }
                            if (CGMath.SegmentsIntersection(lines2[i * 2], lines2[i * 2 + 1], lines1[next - 2], lines1[next - 1], out newP2) < 0)
                            {
                                UIHelper.Instance().LogMessage("波打线数据计算出错！", MessageColor.Black);
                                return;
                            }

                            // points is the closed corner quad: outer corner, newP1, inner corner,
                            // newP2. angle stores the two cross edges, in an order chosen by turn
                            // direction, for the straight-strip pass to join to.
                            List<Vector2> angle = new List<Vector2>();
                            List<Vector2> points = new List<Vector2>();
                            points.Add(outPoints[i]);
                            points.Add(newP1);
                            points.Add(pointsCross[i]);
                            points.Add(newP2);

                            points.Add(outPoints[i]);
                            Vector2 uvBase = Vector2.zero;
                            if (Vector2.Dot(vec1, CGMath.VectorNormal(vec2)) > 0)
                            {
                                angle.Add(newP2);
                                angle.Add(pointsCross[i]);
                                angle.Add(newP1);
                                angle.Add(pointsCross[i]);

                                uvBase = outPoints[i];
                            }
                            else
                            {
                                angle.Add(outPoints[i]);
                                angle.Add(newP1);
                                angle.Add(outPoints[i]);
                                angle.Add(newP2);
                                uvBase = pointsCross[i];
                            }
                            pKeepLines.Add(angle);
                            Vector2 vV = (uvBase - newP2);
                            Vector2 vVtmp = vV.normalized;

                            CreateOneWaveLine(points, uvBase, CGMath.Vector2ToVector3(vVtmp), tile, lstMatId[0], true);
                        }
                        else
                        {
                            // A corner without its own piece stores only its inner and outer
                            // corner, as the start and end of the neighbouring straight strips.
                            List<Vector2> pAdd = new List<Vector2>();
                            pAdd.Add(pointsCross[i]);
                            pAdd.Add(outPoints[i]);
                            pKeepLines.Add(pAdd);
                        }
                    }
                    //直线路线添加
                    for (int i = 0; i < pKeepLines.Count; i++)
                    {
                        // Joins each stored entry to the next one, wrapping around, into a closed
                        // quad. A 2-point entry starts from its own pair. A 4-point entry starts
                        // from indices 2–3 and ends at the next entry's 0–1. Straight strips use
                        // the last material id and corner pieces use the first.
                        Vector2 uvV = Vector2.zero;
                        Vector2 vV = Vector3.zero;
                        int iNext = i == pKeepLines.Count - 1 ? 0 : i + 1;
                        List<Vector2> points = new List<Vector2>();
                        if (pKeepLines[i].Count == 2)
                        {
                            points.Add(pKeepLines[i][0]);
                            points.Add(pKeepLines[i][1]);
                            if (pKeepLines[iNext].Count == 2)
                            {
                                points.Add(pKeepLines[iNext][1]);
                                points.Add(pKeepLines[iNext][0]);
                            }
                            else
                            {
                                points.Add(pKeepLines[iNext][0]);
                                points.Add(pKeepLines[iNext][1]);
                            }
                            points.Add(pKeepLines[i][0]);
                            uvV = points[3];
                            Vector2 vec = points[4] - points[3];
                            Vector2 vecTmp = vec.normalized;
                            vV = vecTmp;
                        }
                        else
                        {
                            points.Add(pKeepLines[i][2]);
                            points.Add(pKeepLines[i][3]);
                            if (pKeepLines[iNext].Count == 2)
                            {
                                points.Add(pKeepLines[iNext][0]);
                                points.Add(pKeepLines[iNext][1]);
                            }
                            else
                            {
                                points.Add(pKeepLines[iNext][1]);
                                points.Add(pKeepLines[iNext][0]);
                            }
                            points.Add(pKeepLines[i][2]);
                            uvV = points[3];
                            Vector2 vec = points[3] - points[4];
                            Vector2 vecTmp = vec.normalized;
                            vV = vecTmp;
                        }
                        CreateOneWaveLine(points, uvV, CGMath.Vector2ToVector3(vV), tile, lstMatId[lstMatId.Count - 1], false);

                    }
                }

                else if (paveStyle == PaveStyle.wujiaozhuan)
                {

                    // wujiaozhuan makes one quad per edge between consecutive corners, using the
                    // inner and outer corner points and no separate corner pieces. V points along
                    // the outer edge.
                    for (int i = 0; i < pointsCross.Count; i++)
                    {
                        int iNext = i == 0 ? pointsCross.Count : i;
                        //构建矩形
                        List<Vector2> points = new List<Vector2>();
                        points.Add(pointsCross[i]);
                        points.Add(pointsCross[iNext - 1]);
                        points.Add(outPoints[iNext - 1]);
                        points.Add(outPoints[i]);
                        points.Add(pointsCross[i]);

                        Vector2 uvV = outPoints[i];
                        Vector2 vVdir = outPoints[i] - outPoints[iNext - 1];
                        Vector2 vVtmp = vVdir.normalized;
                        Vector2 vV = vVtmp;

                        CreateOneWaveLine(points, uvV, CGMath.Vector2ToVector3(vV), tile, lstMatId[0], false);
                    }
                }

                //最后整合区域
                if (fInitWidth > 0 && fInitLength > 0)
                {

                    // Initial sizes are set only when both are positive; the TileDataPack overload
                    // passes the defaults and so keeps the existing values.
                    tile.WaveLines.TileData.InitLength = fInitLength;
                    tile.WaveLines.TileData.InitWidth = fInitWidth;
                    tile.WaveLines.XScale = fInitLength;

                }
                tile.WaveLines.YScale = width;
                tile.WaveLines.PaveStyle = paveStyle;
                tile.UpdatePolygon();

            }
            catch (Exception e1)
            {
                Sington<UIHelper>.Instance().LogMessage("波打线创建出现异常！", MessageColor.Black);
                Logger.Info(e1.Message + "  :  " + e1.StackTrace);
            }
        }

        /// <summary>
        /// Clearing CurOperationArea makes OnFinishDrawArea create a new Area. On failure every
        /// wave line of the tile is deleted. The piece is owned by the tile's inner area, which
        /// GetTile relies on, and it takes the tile zone's side height when there is one.
        /// </summary>
        void CreateOneWaveLine(List<Vector2> arrVertex, Vector2 uvBase, Vector3 vV, TileArea tile, string matId,bool isCorner)
        {
            CurrentLayer.Reset(null);
            CurOperationArea = null;
            CurrentLayer.PointTolerance = 0f;
            CurrentLayer.AddPolygon(arrVertex, 0, false);
            Area area = OnFinishDrawArea(false);
            if (area == null)
            {
                UIHelper.Instance().LogMessage("波打线数据计算出错！", MessageColor.Black);

                tile.DeleteWaveLine();
                return;
            }
            area.UvBase = uvBase;
            area.V = vV;
            area.IsCorner = isCorner;
            area.SetOwner(tile.InnerArea);
            area.Thinkness = tile.InnerArea.TileZone != null ? tile.InnerArea.TileZone.TileData.SideData.Height : tile.InnerArea.Thinkness;
            area.ChangeMaterial(new EmMaterial(matId));
            tile.WaveLines.AddWaveLine(area);
        }


        /// <summary>
        /// Turns each non-hole contour into an area. Points are merged when collinear within 1e-4,
        /// and the first point is appended to close the loop. Four entries, a triangle plus the
        /// closing point, are the minimum. Holes are dropped. A null from OnFinishDrawArea is added
        /// as it is.
        /// </summary>
        public List<Area> CreateAreas(Polygon polygon)
        {
            List<Area> areaList = new List<Area>();
            VertexList[] lists = polygon.Contour;
            if (lists == null)
            {
                return areaList;
            }
            else
            {
                for (int i = 0; i < lists.Length; i++)
                {
                    if (!polygon.ContourIsHole[i])
                    {
                        List<Vector2> points = System.Linq.Enumerable.ToList(lists[i].ToPoints());
                        points = CGMath.MergeCollinearPoints(points, 1e-4f);
                        points.Add(new Vector2(points[0].x, points[0].y));
                        if (points.Count >= 4)
                        {
                            CurrentLayer.Reset(null);
                            CurrentLayer.PointTolerance = 0f;
                            CurrentLayer.AddPolygon(points, 0, false);
                            Area area = OnFinishDrawArea(true);
                            CurrentLayer.Reset(null);
                            areaList.Add(area);
                        }
                    }
                }
            }

            return areaList;
        }

        public bool CreateCustomModel(Area selectedArea, TileStyleInfo info)
        {
            //瓷砖类型
            PaveStyle paveStyle = PaveStyle.none;
            // The style comes from parsing info.TileType into PaveStyle; an unknown name logs a
            // message and returns false.
            try
            {
                 paveStyle = (MinoLix.FloorTile.PaveStyle)Enum.Parse(typeof(MinoLix.FloorTile.PaveStyle), info.TileType);
            }
            catch
            {
                UIHelper.Instance().LogMessage("类型出错！", MessageColor.Black);
                return false;
            }
            TileArea tile = GetTile(selectedArea);

            // Wave-line styles use TileData.YScale as the strip width and pass the initial sizes
            // on to CreateWaveLines.
            if (paveStyle == PaveStyle.wujiaozhuan || paveStyle == PaveStyle.youjiaozhuan)
            {
                List<string> lstMatId = new List<string>();
                TileData tData = info.TileData;
                List<MatData.MatInfo> waveMatInfos = tData.MatData.MatInfos;
                for (int i = 0; i < waveMatInfos.Count; i++)
                {
                    if (!String.IsNullOrEmpty(waveMatInfos[i].Guid))
                    {
                        lstMatId.Add(waveMatInfos[i].Guid);
                    }
                }
                tile.WaveLines.StyleInfo = info;
                tile.WaveLines.TileData = info.TileData.Copy();
                CreateWaveLines(tile, paveStyle, tData.YScale, lstMatId, tData.InitWidth, tData.InitLength);
                return true;
            }

            Area innerArea = tile.InnerArea;

            // this_thinkness is taken before the clamp. The checks below use the original height.
            float this_thinkness = info.TileData.SideData.Height;
            if (this_thinkness < AreaOperation.TileMinThickness)
            {
                info.TileData.SideData.Height = AreaOperation.TileMinThickness;
            }

            // An existing tile zone's height wins. Otherwise the area's own thickness wins when it
            // is at least the requested height; for example, a request of 0.01 on an area 0.02
            // thick gives 0.02. These reads happen before ClearTileZone removes the zone.
            TileZone tileZone = innerArea.TileZone;
            
            if (tileZone != null)
            {
                //为了镭射墙时候衔接,让贴图片内层和镭射层厚度保持一致.
                info.TileData.SideData.Height = tileZone.TileData.SideData.Height;
            }
            else if (innerArea.Thinkness >= this_thinkness)
            {
                info.TileData.SideData.Height = innerArea.Thinkness;
            }


            innerArea.ClearTileZone();
            LayoutData layoutData = new LayoutData();
            // An existing layout object is reused and changed in place; otherwise a new one is
            // used. Styles not listed fall back to e_Flat.
            if (innerArea.TileLayoutData != null)
            {
                layoutData = innerArea.TileLayoutData;
            }

            switch (paveStyle)
            {
                case PaveStyle.lianxuzhipu:
                    {
                        layoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    }
                    break;
                case PaveStyle.gongzipu:
                    {
                        layoutData.LayoutWayStyle = LayoutWayStyle.e_IShaper;
                    }
                    break;
                case PaveStyle.sanliujiupu:
                    {
                        layoutData.LayoutWayStyle = LayoutWayStyle.e_369;
                    }
                    break;
                default:
                    {
                        layoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    }
                    break;
            }

            List<Vector2> pointlist = System.Linq.Enumerable.ToList(innerArea.GetInnerPolygon().GetContour(0));
            // The zone covers the inner polygon's first contour. Material slots whose Guid has at
            // least five characters are then applied by index.
            innerArea.TileZone = TileMgr.Instance().CreateTileZone(pointlist, info.TileData.Copy(), layoutData);
            List<MatData.MatInfo> MatDataInfos = innerArea.TileData.MatData.MatInfos;
            for (int i = 0; i < MatDataInfos.Count; i++)
            {
                if (MatDataInfos[i].Guid.Length >= 5)
                {
                    innerArea.ChangeTileMaterial(new EmMaterial(MatDataInfos[i].Guid), i);
                }
            }


            tile.PaveStyle = paveStyle;
            innerArea.StyleInfo = info.Copy();
            // The tile zone now carries the real height, so the area's own thickness drops to
            // AreaMinThickness.
            innerArea.Thinkness = AreaMinThickness;

            return true;
        }

        /// <summary>
        /// The new zone covers newArea's outline with copies of oldArea's tile and layout data.
        /// CreateAreas passes false so it can add a clip before rebuilding.
        /// </summary>
        public void CopyTileZone(Area newArea, Area oldArea, bool bRebuild = true)
        {
            newArea.TileZone = TileMgr.Instance().CreateTileZone(System.Linq.Enumerable.ToList(newArea.GetInnerPolygon().GetContour(0)), oldArea.TileData.Copy(), oldArea.TileLayoutData.Copy());

            if (bRebuild)
            {
                TileMgr.Instance().RebuildTileZoneStructure(null, GpcOperation.Intersection);
            }
        }

        public IEnumerator InitializeModel(Area area)
        {
            TileStyleDetailRequest req = TileStyleDetailRequest.PostRequest(area.StyleInfo);
            // Waits for the style-detail request and applies the style only when it succeeds; a
            // failed request changes nothing.
            yield return new AsyncNetOp(req);
            if (req.GetState() == UploadMgr.UploadState.eState_Success)
                Sington<AreaOperation>.Instance().CreateCustomModel(area, area.StyleInfo);

        }

        public IEnumerator InitializeWaveLineTileData(WaveLines waveLine, TileStyleInfo info)
        {
            TileStyleDetailRequest req = TileStyleDetailRequest.PostRequest(info);
            yield return new AsyncNetOp(req);
            if (req.GetState() == UploadMgr.UploadState.eState_Success)
            {
                // On failure, the tile is found through the first wave-line piece, which needs at
                // least one piece to exist, and all its wave lines are removed.
                waveLine.TileData = info.TileData;
            }
            else
            {
                if (waveLine.Exist)
                {
                    GetTile(waveLine.GetAreas()[0]).DeleteWaveLine();
                }
                
                UIHelper.Instance().LogMessage("波打线数据请求失败！", MessageColor.Black);
            }
        }

        /// <summary>
        /// Returns without change unless both TileData and LayoutData are present. Unlike the
        /// TileStyleInfo overload, it leaves StyleInfo unset and rebuilds the tile zone structure
        /// at once.
        /// </summary>
        public void CreateCustomModel(Area area, TileDataPack tileDataPack)
        {
            if (tileDataPack.TileData == null || tileDataPack.LayoutData == null)
            {
                return;
            }

            //瓷砖类型
            PaveStyle paveStyle = MinoLix.FloorTile.PaveStyle.none;
            try
            {
                paveStyle = (MinoLix.FloorTile.PaveStyle)Enum.Parse(typeof(MinoLix.FloorTile.PaveStyle), tileDataPack.TileData.TileParamsData.Type);
            }
            catch
            {
                UIHelper.Instance().LogMessage("类型出错！", MessageColor.Black);
                return;
            }

            TileArea tile = GetTile(area);

            // Height is clamped to TileMinThickness only when the tile's room belongs to a Floor.
            if (tile.GetOwner<Room>().GetOwner<Floor>() != null)
            {
                float thisThinkness = AreaOperation.TileMinThickness;
                if (tileDataPack.TileData.SideData.Height < thisThinkness)
                {
                    tileDataPack.TileData.SideData.Height = thisThinkness;
                }
            }

            if (paveStyle == PaveStyle.wujiaozhuan || paveStyle == PaveStyle.youjiaozhuan)
            {
                List<string> lstMatId = new List<string>();
                TileData tData = tileDataPack.TileData;
                List<MatData.MatInfo> waveMatInfos = tData.MatData.MatInfos;
                for (int i = 0; i < waveMatInfos.Count; i++)
                {
                    if (!String.IsNullOrEmpty(waveMatInfos[i].Guid))
                    {
                        lstMatId.Add(waveMatInfos[i].Guid);
                    }
                }
                tile.WaveLines.TileData = tileDataPack.TileData.Copy();
                CreateWaveLines(tile, paveStyle, tData.YScale, lstMatId);
                return;
            }

            area.ClearTileZone();

            // Only three styles are mapped here; any other keeps the LayoutWayStyle already in the
            // pack.
            switch (paveStyle)
            {
                case PaveStyle.lianxuzhipu:
                    {
                        tileDataPack.LayoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    }
                    break;
                case PaveStyle.gongzipu:
                    {
                        tileDataPack.LayoutData.LayoutWayStyle = LayoutWayStyle.e_IShaper;
                    }
                    break;
                case PaveStyle.fengchepu:
                    {
                        tileDataPack.LayoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    }
                    break;
            }
            List<Vector2> pointlist = System.Linq.Enumerable.ToList(area.GetInnerPolygon().GetContour(0));
            area.TileZone = TileMgr.Instance().CreateTileZone(pointlist, tileDataPack.TileData.Copy(), tileDataPack.LayoutData);
            TileMgr.Instance().RebuildTileZoneStructure(null, GpcOperation.Intersection);
            List<MatData.MatInfo> MatDataInfos = area.TileData.MatData.MatInfos;
            for (int i = 0; i < MatDataInfos.Count; i++)
            {
                if (MatDataInfos[i].Guid.Length >= 5)
                {
                    area.ChangeTileMaterial(new EmMaterial(MatDataInfos[i].Guid), i);
                }
            }
            GetTile(area).PaveStyle = paveStyle;
            area.Thinkness = AreaMinThickness;
        }

        /// <summary>
        /// True when more than one snapshot exists and the current one is not the first. Examples:
        /// 3 snapshots at index 2 gives true, and at index 0 gives false.
        /// </summary>
        public bool HasXmlDirty()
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
        /// Drops every snapshot after the current one, then appends. With 4 snapshots at index 1,
        /// indices 2 and 3 go and the new one becomes index 2. If serialization throws, the tail is
        /// already gone and the index does not advance.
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
                XmlDocument doc = new XmlDocument();
                m_CurOperationRoom.SerializeOutRoomTileToDoc(doc);
                m_lstXmlDocument.Add(doc);
                m_xmlIndex++;
            }
            catch (Exception e)
            {
                Debug.LogError("[AreaOperation.TempSave] failed, ex: " + e.Message);
            }

            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(false);
        }

        /// <summary>
        /// Loads the current snapshot into the room. Undo is enabled when an earlier snapshot
        /// exists, and redo when a later one does.
        /// </summary>
        void TempLoad()
        {
            try
            {
                m_CurOperationRoom.SerializeInRoomTileFromDoc(m_lstXmlDocument[m_xmlIndex]);
            }
            catch (Exception e)
            {
                Debug.LogError("[AreaOperation.TempLoad] failed, ex: " + e.Message);
            }
            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(m_xmlIndex < m_lstXmlDocument.Count - 1);
        }

        /// <summary>
        /// Clamped at 0, so a repeated undo reloads the first snapshot.
        /// </summary>
        public void Undo()
        {
            m_xmlIndex--;
            if (m_xmlIndex < 0)
            {
                m_xmlIndex = 0;
            }
            TempLoad();
        }

        /// <summary>
        /// Clamped at the last snapshot.
        /// </summary>
        public void Recover()
        {
            m_xmlIndex++;
            if (m_xmlIndex > m_lstXmlDocument.Count - 1)
            {
                m_xmlIndex = m_lstXmlDocument.Count - 1;
            }
            TempLoad();
        }

        /// <summary>
        /// Snapshot 0 is the first one taken after ClearTempSave.
        /// </summary>
        public void RecoverToOrigin()
        {
            m_xmlIndex = 0;
            TempLoad();
        }

        private void SetUnDoBtnInteractable(bool bInteractable)
        {
            UIController.Instance().GetView<FloorTileEditView>().SetUnDoBtnInteractable(bInteractable);
        }

        private void SetRecoverBtnInteractable(bool bInteractable)
        {
            UIController.Instance().GetView<FloorTileEditView>().SetRecoverBtnInteractable(bInteractable);
        }

        /// <summary>
        /// A piece owned by an Area is a wave-line piece, and all wave lines of its tile are
        /// deleted. A piece owned by a TileArea removes the whole tile. The room is then
        /// re-clipped, and a snapshot is taken.
        /// </summary>
        public void DeleteArea(Area area)
        {
            LogicObject owner = area.GetOwner<LogicObject>();
            if (owner is Area)
            {
                (owner as Area).GetOwner<TileArea>().DeleteWaveLine();
            }
            else if (owner is TileArea)
            {
                CurOperationRoom.DeleteTile(owner as TileArea);
            }
            List<TileArea> tiles = CurOperationRoom.GetAllTile();
            for (int i = 0; i < tiles.Count; i++)
            {
                ClipAreas(CurOperationRoom, tiles[i], false);
            }
            CurOperationArea = null;
            CurrentLayer.Reset(null);

            TempSave();
        }

        public Room GetAreaOwnerRoom(Area area)
        {
            TileArea tile = GetTile(area);
            if (tile != null)
            {
                return tile.GetOwner<Room>();
            }

            return null;
        }

        /// <summary>
        /// Returns vPos with y set to the floor's start height, raised to floor start plus
        /// GetMaxHeight of the highest area whose first contour contains the point. The result is
        /// the maximum, so loop order does not matter. A null room returns vPos unchanged.
        /// </summary>
        public Vector3 RaiseByArea(Room room, Vector3 vPos)
        {
            if (room != null)
            {
                Floor floor = room.GetOwner<Floor>();

                float fHeight = floor.GetStartHeight();

                List<Area> arrArea = room.GetAllArea();

                for (int i = arrArea.Count - 1; i > -1; i--)
                {
                    Area area = arrArea[i];

                    List<Vector2> arr = System.Linq.Enumerable.ToList(area.GetInnerPolygon().Contour[0].ToPoints());
                    if (CGMath.IsPointInPolygonByScanline(vPos, arr))
                    {
                        float fThinkness = area.GetMaxHeight() + floor.GetStartHeight();
                        if (fHeight < fThinkness)
                        {
                            fHeight = fThinkness;
                        }
                    }
                }

                vPos.y = fHeight;
            }

            return vPos;
        }
    }
}
