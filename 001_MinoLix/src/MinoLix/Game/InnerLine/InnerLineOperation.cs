/*
 * Lets the user draw a polyline of walls with the mouse on the current floor and then turns it
 * into offset lines on an OperationLayer. BeginOperation and BeginDraging start the session. Each
 * Update snaps the cursor into m_vSecond, first to layer guides, then to the drawn segments, then
 * to axis alignment. Each FinishDragging either fixes the first point or appends a segment from
 * m_vFirst to m_vSecond, and the next segment starts from that end. When the path closes, or
 * EndDraging is called with segments present, the mode becomes Extension: Update flips the sign of
 * m_fExtension to the cursor's side of the last segment, and GetPolygons gives a preview strip.
 * The next FinishDragging then calls FinishedDragLine, which adds lines at half that offset inside
 * a FloorBaseStructureChangeAction and clears the segments.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.Actions;
using MinoLix.UIMgr;
using MinoLix.Draw2D;

namespace MinoLix.Game.InnerLine
{
    internal class InnerLineOperation : Sington<InnerLineOperation>
    {
        /// <summary>
        /// CM_First means no start point is fixed yet, so SetPoint moves m_vFirst and m_vSecond
        /// together. CM_Second means m_vFirst is fixed and only m_vSecond follows the cursor.
        /// </summary>
        public enum ClickMode
        {
            CM_First,
            CM_Second,
        }
        /// <summary>
        /// None before dragging, DragLine while segments are clicked in, Extension once the path is
        /// finished and the cursor picks the offset side; FinishDragging and UpdatePointState
        /// branch on it.
        /// </summary>
        public enum DragLineMode
        {
            None,
            DragLine,   //拖拽中
            Extension,  //预处理
        }

        private bool bDragSecond = false;
        /// <summary>
        /// Segments clicked in so far, in drawing order. Each one starts where the previous one
        /// ended, because FinishDragging sets m_vFirst to m_vSecond after adding.
        /// </summary>
        private List<Segment> m_lstSeg = new List<Segment>();
        /// <summary>
        /// m_vFirst is the start of the segment being drawn and m_vSecond its snapped end under the
        /// cursor; FinishDragging turns the pair into a Segment.
        /// </summary>
        public Vector2 m_vFirst = Vector2.zero;
        public Vector2 m_vSecond = Vector2.zero;
        private bool m_bInOperation = false;
        /// <summary>
        /// Set by UpdatePointState and passed to TempExtensionPoint, where it decides which segment
        /// the final offset point of a path that loops back on itself is intersected with.
        /// </summary>
        private bool m_bIsInner = false;

        /// <summary>
        /// Strip width in meters. Its magnitude stays 0.12 unless ExtensionThinck changes it, but
        /// UpdatePointState flips its sign to choose the side, so TempExtensionPoint moves points
        /// along or against each segment's normal.
        /// </summary>
        private float m_fExtension = 0.12f;

        private MinoLix.Game.HouseManager.Floor m_Floor;
        //当前处于那种绘制状态
        private ClickMode m_eClickMode = ClickMode.CM_First;
        private DragLineMode m_DragMode = DragLineMode.None;

        private OperationLayer m_CurrentLayer = null;                                               //执行房间外部线操作的对象; 
        private OperationLayer.OnEndOperation m_cbOnEndOperation = null;                           //执行结束后的回调

        /// <summary>
        /// Guide vertices found by the latest Update, taken first from the layer's AdjustPoint and
        /// then possibly overwritten by DragingPointAdsorb.
        /// </summary>
        private OperationVertex m_HorizontalAdsorbPointInner = null;
        private OperationVertex m_VerticalAdsorbPointInner = null;

        private List<OperationVertex> m_lstHorizontalAdsorbPoint = new List<OperationVertex>();    //水平辅助线
        private List<OperationVertex> m_lstVerticalAdsorbPoint = new List<OperationVertex>();      //垂直辅助线
        public List<OperationVertex> LstHorizontalAdsorbPointArea
        {
            get
            {
                return m_lstHorizontalAdsorbPoint;
            }
        }
        public List<OperationVertex> LstVerticalAdsorbPointArea
        {
            get
            {
                return m_lstVerticalAdsorbPoint;
            }
        }
        /// <summary>
        /// Mouse positions in meters, recorded on every FinishDragging. TestAdsorbInfo also looks
        /// for guides from these, starting at entry 1, besides m_vFirst.
        /// </summary>
        private List<Vector2> m_lstVecPoint = new List<Vector2>();
        public OperationVertex GetHorizontalAdsorbPoint()
        {
            return m_HorizontalAdsorbPointInner;
        }

        public OperationVertex GetVerticalAdsorbPoint()
        {
            return m_VerticalAdsorbPointInner;
        }
        //拖动房间外部线
        public void BeginOperation(OperationLayer layer, OperationLayer.OnEndOperation cbOnEndOperation = null)
        {
            // The floor is cached once, so Update keeps snapping against this floor's OpLayer
            // until BeginOperation is called again.
            m_Floor = MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor();
            m_bInOperation = true;
            m_eClickMode = ClickMode.CM_First;
            //房间部分
            m_cbOnEndOperation = cbOnEndOperation;
            m_CurrentLayer = layer;
        }

        public void BeginDraging()
        {
            // Only the drag mode changes and the click mode is left as is, so after BeginOperation
            // the first FinishDragging still just fixes the start point.
            m_DragMode = DragLineMode.DragLine;
        }

        public DragLineMode DragMode
        {
            get { return m_DragMode; }
        }

        public float ExtensionThinck
        {
            get
            {
                return m_fExtension;
            }
            set
            {
                m_fExtension = value;
            }
        }

        public void FinishDragging()
        {
            WallLengthInputView lengthView = UIController.Instance().GetView<WallLengthInputView>();
            lengthView.EndEdit();
            // Every release is recorded, including the one that only fixes the start point, so
            // later Updates also find guides through these points.
            m_lstVecPoint.Add(ScreenToMeter(Input.mousePosition));
            switch (m_DragMode)
            {
                case DragLineMode.DragLine:
                    // First click: SetPoint kept m_vFirst and m_vSecond equal, so the start is
                    // already in place. The code only switches to CM_Second, shows the length
                    // input with a tiny non-zero vector and opens the structure-change action.
                    if (m_eClickMode == ClickMode.CM_First)  //第一此点击
                    {
                        m_eClickMode = ClickMode.CM_Second;
                        UIHelper.Instance().ShowWallLengthInputView(true);
                        lengthView.SetVector(m_vSecond, m_vSecond + new Vector2(0.0001f, 0), 30f);
                        FloorBaseStructureChangeAction.Begin(MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor());
                    }
                    else
                    {
                        // Later clicks turn m_vFirst to m_vSecond into a segment. A rejected point
                        // leaves m_vFirst unchanged, so the user can click again from the same
                        // start.
                        OperationVertex pointFirst = new OperationVertex(m_vFirst, false);
                        OperationVertex pointSecond = new OperationVertex(m_vSecond, false);
                        if (IsValidPoint(pointFirst, pointSecond))
                        {
                            m_lstSeg.Add(new Segment(pointFirst, pointSecond));
                            m_vFirst = m_vSecond;
                        }
                    }
                    // Checked after every click, so closing the path switches to Extension mode
                    // without an explicit EndDraging call.
                    if (IsRing())
                    {
                        EndDraging();
                    }
                    break;
                case DragLineMode.Extension:
                    // In Extension mode the click confirms the offset side chosen by the cursor
                    // and commits the lines.
                    FinishedDragLine();
                    break;
            }
        }

        public List<Segment> Segs
        {
            get { return m_lstSeg; }
        }

        public bool IsDragging()
        {
            return m_DragMode == DragLineMode.DragLine;
        }

        public bool IsOperating()
        {
            return m_bInOperation;
        }

        // 返回值表示是否需要刷新
        public bool Update(Vector2 vMeterPos)
        {
            if (!m_bInOperation)
            {
                return false;
            }
            AdsorbInfo info = new AdsorbInfo();
            // vMeterPos is passed by ref, so guide snapping can move the point before SetPoint
            // stores it; the nearest guides found are kept for display.
            TestAdsorbInfo(ref vMeterPos, ref info, m_Floor.OpLayer);
            m_HorizontalAdsorbPointInner = info.HorOpPoint;
            m_VerticalAdsorbPointInner = info.VerOpPoint;

            SetPoint(vMeterPos);
            // Segment and axis snapping run only while dragging and act on m_vSecond after
            // SetPoint, so the length view shows the snapped length.
            if (m_DragMode == DragLineMode.DragLine)
            {
                DragingPointAdsorb(vMeterPos);
                WallLengthInputView lengthView = UIController.Instance().GetView<WallLengthInputView>();
                lengthView.SetVector(m_vFirst, m_vSecond, 30f);
            }

            // In Extension mode this picks the offset side from the new cursor position. The
            // method returns true on every call made while an operation is active.
            UpdatePointState();
            // 需要刷新
            return true;
        }

        public void EndDraging()
        {
            // With segments, the path moves on to side selection. With none, the pending start is
            // dropped and the next click begins a fresh path in CM_First.
            if (m_lstSeg.Count > 0)
            {
                m_DragMode = DragLineMode.Extension;
            }
            else
            {
                m_DragMode = DragLineMode.None;
                m_eClickMode = ClickMode.CM_First;
                m_vFirst = m_vSecond;
            }
            UIHelper.Instance().ShowWallLengthInputView(false);
        }

        public void EndOperation()
        {
            // Unlike ClearState, this keeps m_lstSeg and m_vFirst, so segments drawn but not
            // committed stay in the list.
            m_bInOperation = false;
            m_eClickMode = ClickMode.CM_First;
            m_DragMode = DragLineMode.None;
            UIHelper.Instance().ShowWallLengthInputView(false);
            UIHelper.Instance().ShowDrawLineModelBox(false);
        }

        public void ClearState()
        {
            m_lstSeg.Clear();
            m_vFirst = m_vSecond;
            m_eClickMode = ClickMode.CM_First;
            m_DragMode = DragLineMode.None;
            m_bInOperation = false;
        }

        public void FinishedDragLine()
        {
            // Existing layer vertices are gathered so each new start point can be combined with
            // them within the layer's tolerance. Each new point is appended afterwards, so later
            // new points are tested against it too.
            List<OperationVertex> operationVertexs = m_CurrentLayer.GetLayerVertexList();
            List<Vector2> operationVertexsVector = new List<Vector2>();
            for (int i = 0; i < operationVertexs.Count; i++)
            {
                operationVertexsVector.Add(operationVertexs[i].GetVector());
            }
            float tolerace = m_CurrentLayer.GetPointTolerace();
            UIHelper.Instance().ShowWallLengthInputView(false);
            // Lines are placed at half the offset. GetPolygons previews a strip from the drawn
            // path out to the full m_fExtension, so these lines run along its middle: with
            // m_fExtension at 0.12, each line sits 0.06 m from the clicked path, on the side its
            // sign gives.
            List<Vector2> tmpPoints = TempExtensionPoint(m_fExtension / 2, m_bIsInner);
            //offset全体扩展
            if (m_lstSeg.Count != 0)
            {
                // Closed path: TempExtensionPoint returns one point per segment, so the loop adds
                // Count lines, and the wrap from the last point back to point 0 closes the ring.
                if (m_lstSeg[0].GetStart().Equals(m_lstSeg[m_lstSeg.Count - 1].GetEnd())) 
                {
                    FloorBaseStructureChangeAction.Begin(MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor());
                    for (int i = 0; i < tmpPoints.Count; i++)
                    {
                        // preIndex uses m_lstSeg.Count, which equals tmpPoints.Count here; with 4
                        // segments, i == 0 draws from point 3 to point 0.
                        int preIndex = (i == 0) ? (m_lstSeg.Count - 1) : (i - 1);
                        Vector2 firstPoint = tmpPoints[preIndex];
                        Vector2 secondPoint = tmpPoints[i];
                        CGMath.CombinePoint(operationVertexsVector, ref firstPoint, tolerace);
                        operationVertexsVector.Add(firstPoint);
                        m_CurrentLayer.AddLine(firstPoint, secondPoint, true);
                    }
                    m_CurrentLayer.PostChanged(m_cbOnEndOperation);
                    FloorBaseStructureChangeAction.End();
                }
                else
                {
                    // Open path: tmpPoints has one more point than there are segments, so
                    // tmpPoints.Count - 1 lines join consecutive points and the modulo never
                    // wraps. Both branches run the same loop over points that TempExtensionPoint
                    // built differently.
                    if (EndPointValidState() != 0) //两端圆弧
                    {
                        FloorBaseStructureChangeAction.Begin(MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor());
                        for (int i = 0; i < tmpPoints.Count - 1; i++)
                        {
                            int j = ((i + 1) % tmpPoints.Count);
                            Vector2 firstPoint = tmpPoints[i];
                            Vector2 secondPoint = tmpPoints[j];
                            CGMath.CombinePoint(operationVertexsVector, ref firstPoint, tolerace);
                            operationVertexsVector.Add(firstPoint);
                            m_CurrentLayer.AddLine(firstPoint, secondPoint, true);
                        }
                        m_CurrentLayer.PostChanged(m_cbOnEndOperation);
                        FloorBaseStructureChangeAction.End();
                    }
                    else //两端平切
                    {
                        FloorBaseStructureChangeAction.Begin(MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor());
                        for (int i = 0; i < tmpPoints.Count - 1; i++)
                        {
                            int j = ((i + 1) % tmpPoints.Count);
                            Vector2 firstPoint = tmpPoints[i];
                            Vector2 secondPoint = tmpPoints[j];
                            CGMath.CombinePoint(operationVertexsVector, ref firstPoint, tolerace);
                            operationVertexsVector.Add(firstPoint);
                            m_CurrentLayer.AddLine(firstPoint, secondPoint, true);
                        }
                        m_CurrentLayer.PostChanged(m_cbOnEndOperation);
                        FloorBaseStructureChangeAction.End();
                    }
                }
            }

            // Runs even with no segments. It resets the modes but keeps m_bInOperation, so the
            // next click starts another path in the same operation.
            ClearData();
        }


        public bool IsValidPoint(OperationVertex start, OperationVertex end)
        {
            // Before any segment exists, only a zero-length segment is rejected.
            if (m_lstSeg.Count == 0)
            {
                if (end.Equals(start))
                    return false;

                return true;
            }

            // After that, the checks use the fields: the end may not return to the last segment's
            // start or lie on the last segment within 0.0001.
            if (end.Equals(m_lstSeg[m_lstSeg.Count - 1].GetStart()) || CGMath.IsPointOnSegment(m_lstSeg[m_lstSeg.Count - 1].GetStart().GetVector(), m_lstSeg[m_lstSeg.Count - 1].GetEnd().GetVector(), m_vSecond, 0.0001f))
                return false;
            // Rejects doubling back by comparing the last segment's direction with the reverse of
            // the new one; above 0.99, about 8 degrees, the new line runs back along it. After
            // (0,0) to (2,0), a move from (2,0) to (1,0.05) gives about 0.9988 and is refused.
            if (Vector2.Dot((m_lstSeg[m_lstSeg.Count - 1].GetEnd().GetVector() - m_lstSeg[m_lstSeg.Count - 1].GetStart().GetVector()).normalized, (m_vFirst - m_vSecond).normalized) > 0.99f)
                return false;

            return true;
        }

        private void TestAdsorbInfo(ref Vector2 vMeterPos, ref AdsorbInfo info, OperationLayer opelayer)
        {
            // The query from m_vFirst sets both guides. The loop then queries from each recorded
            // click from index 1 and replaces a guide only when the new one is closer to the
            // cursor as adjusted so far.
            info = opelayer.AdjustPoint(m_vFirst, ref vMeterPos, bDragSecond, false);
            AdsorbInfo infoTest = new AdsorbInfo();
            for (int i = 1; i < m_lstVecPoint.Count; i++)
            {
                infoTest = opelayer.AdjustPoint(m_lstVecPoint[i], ref vMeterPos, bDragSecond, false);
                if (infoTest.HorOpPoint != null)
                {
                    if (info.HorOpPoint == null)
                    {
                        info.HorOpPoint = infoTest.HorOpPoint;
                    }
                    else
                    {
                        if (Vector2.Distance(vMeterPos, info.HorOpPoint.GetVector()) > Vector2.Distance(vMeterPos, infoTest.HorOpPoint.GetVector()))
                        {
                            info.HorOpPoint = infoTest.HorOpPoint;
                        }
                    }
                }

                if (infoTest.VerOpPoint != null)
                {
                    if (info.VerOpPoint == null)
                    {
                        info.VerOpPoint = infoTest.VerOpPoint;
                    }
                    else
                    {
                        if (Vector2.Distance(vMeterPos, info.VerOpPoint.GetVector()) > Vector2.Distance(vMeterPos, infoTest.VerOpPoint.GetVector()))
                        {
                            info.VerOpPoint = infoTest.VerOpPoint;
                        }
                    }
                }
            }
        }

        private void DragingPointAdsorb(Vector2 dragingPoint)
        {
            for (int i = 0; i < m_lstSeg.Count; i++)
            {
                // Within 0.1 m of a drawn segment, the end is projected onto that segment's line.
                // Every test uses the raw cursor, so a match on a later segment overrides an
                // earlier one.
                if (CGMath.IsPointOnSegment(m_lstSeg[i].GetStart().GetVector(), m_lstSeg[i].GetEnd().GetVector(), dragingPoint, 0.1f))
                {
                    Vector2 newPos = CGMath.ProjectPointToLine(m_lstSeg[i].GetStart().GetVector(), (m_lstSeg[i].GetStart().GetVector() - m_lstSeg[i].GetEnd().GetVector()).normalized, dragingPoint);
                    m_vSecond = newPos;
                }

                // Against each segment's start: both axes within 0.1 snaps to the vertex, while
                // only one axis within 0.1 aligns that coordinate and records the vertex as the
                // only guide. With start (1,1) and cursor (1.05,3), m_vSecond becomes (1,
                // m_vSecond.y).
                Vector2 otherPoint = m_lstSeg[i].GetStart().GetVector();
                if (Mathf.Abs(dragingPoint.x - otherPoint.x) <= 0.1f && Mathf.Abs(dragingPoint.y - otherPoint.y) <= 0.1f)
                {
                    m_vSecond = otherPoint;
                }
                else if (Mathf.Abs(dragingPoint.x - otherPoint.x) <= 0.1f && Mathf.Abs(dragingPoint.y - otherPoint.y) > 0.1f)
                {
                    m_vSecond = new Vector2(otherPoint.x, m_vSecond.y);
                    m_HorizontalAdsorbPointInner = new OperationVertex(otherPoint, false);
                    m_VerticalAdsorbPointInner = null;
                }
                else if (Mathf.Abs(dragingPoint.x - otherPoint.x) > 0.1f && Mathf.Abs(dragingPoint.y - otherPoint.y) <= 0.1f)
                {
                    m_vSecond = new Vector2(m_vSecond.x, otherPoint.y);
                    m_VerticalAdsorbPointInner = new OperationVertex(otherPoint, false);
                    m_HorizontalAdsorbPointInner = null;
                }
            }
            // Finally the segment is made vertical or horizontal from its own start when within
            // 0.1 m of it: first (0,0) with end (0.05,2) gives (0,2). This can replace a
            // coordinate set by the snaps above.
            if (Mathf.Abs(m_vFirst.x - m_vSecond.x) <= 0.1f && Mathf.Abs(m_vFirst.y - m_vSecond.y) > 0.1f)
            {
                m_vSecond = new Vector2(m_vFirst.x, m_vSecond.y);
            }
            else if (Mathf.Abs(m_vFirst.x - m_vSecond.x) > 0.1f && Mathf.Abs(m_vFirst.y - m_vSecond.y) <= 0.1f)
            {
                m_vSecond = new Vector2(m_vSecond.x, m_vFirst.y);
            }



        }



        private void UpdatePointState()
        {
            if (m_DragMode == DragLineMode.Extension)
            {
                if (m_lstSeg.Count == 0)
                {
                    return;
                }

                // The cursor's side of the last segment sets the sign of m_fExtension and keeps
                // its magnitude: 0.12 becomes -0.12 when the dot with the normal is negative, and
                // returns to 0.12 otherwise.
                Vector2 normal = CGMath.VectorNormal(m_lstSeg[m_lstSeg.Count - 1].GetEnd().GetVector() - m_lstSeg[m_lstSeg.Count - 1].GetStart().GetVector());
                if (Vector2.Dot((m_vSecond - m_lstSeg[m_lstSeg.Count - 1].GetStart().GetVector()), normal) < 0)
                {
                    if (m_fExtension > 0)
                    {
                        m_fExtension = -m_fExtension;
                    }
                    // The negative side inverts IsPolygonInner and the positive side copies it.
                    // Without a loop IsPolygonInner is false, so m_bIsInner is true on the
                    // negative side and false on the positive one.
                    if (IsPolygonInner())
                    {
                        m_bIsInner = false;
                    }
                    else
                    {
                        m_bIsInner = true;
                    }
                }
                else
                {
                    if (m_fExtension < 0)
                    {
                        m_fExtension = -m_fExtension;
                    }
                    if (IsPolygonInner())
                    {
                        m_bIsInner = true;
                    }
                    else
                    {
                        m_bIsInner = false;
                    }
                }
            }
        }

        public List<PritaDex.OM.GPCWrapper.Polygon> GetPolygons()
        {
            List<PritaDex.OM.GPCWrapper.Polygon> polygons = new List<PritaDex.OM.GPCWrapper.Polygon>();
            // The preview uses the full m_fExtension, twice the offset FinishedDragLine commits,
            // and builds quads between the clicked path and the offset points.
            List<Vector2> tmpPoints = TempExtensionPoint(m_fExtension, m_bIsInner);
            if (m_lstSeg.Count != 0)
            {
                // Closed path: quad i joins the start of segment preIndex and the start of segment
                // i to offset points i and preIndex. With 3 segments, i == 0 covers the segment
                // from start 2 to start 0.
                if (m_lstSeg[0].GetStart().Equals(m_lstSeg[m_lstSeg.Count - 1].GetEnd())) //offset展现
                {
                    for (int i = 0; i < m_lstSeg.Count; i++)
                    {
                        int preIndex = (i == 0) ? (m_lstSeg.Count - 1) : (i - 1);
                        List<Vector2> lstPoints = new List<Vector2>();
                        lstPoints.Add(m_lstSeg[i].GetStart().GetVector());
                        lstPoints.Add(tmpPoints[i]);
                        lstPoints.Add(tmpPoints[preIndex]);
                        lstPoints.Add(m_lstSeg[preIndex].GetStart().GetVector());
                        PritaDex.OM.GPCWrapper.Polygon polygon = new PritaDex.OM.GPCWrapper.Polygon();
                        polygon.AddContour(new PritaDex.OM.GPCWrapper.VertexList(lstPoints.ToArray()), false);
                        polygons.Add(polygon);
                    }
                }
                else
                {
                    if (EndPointValidState() != 0) //两端圆弧
                    {
                        for (int i = 0; i < m_lstSeg.Count; i++)
                        {
                            List<Vector2> lstPoints = new List<Vector2>();
                            PritaDex.OM.GPCWrapper.Polygon polygon = new PritaDex.OM.GPCWrapper.Polygon();
                            // Open path: quad 0 spans segment 0 and each later quad i spans
                            // segment i - 1. The last segment gets its own extra quad from the two
                            // final offset points, which is why tmpPoints needs Count + 1 entries.
                            if (i == 0)
                            {
                                lstPoints.Add(m_lstSeg[i].GetStart().GetVector());
                                lstPoints.Add(tmpPoints[i]);
                                lstPoints.Add(tmpPoints[i + 1]);
                                lstPoints.Add(m_lstSeg[i].GetEnd().GetVector());
                            }
                            else
                            {
                                int preIndex = i - 1;
                                lstPoints.Add(m_lstSeg[i].GetStart().GetVector());
                                lstPoints.Add(tmpPoints[i]);
                                lstPoints.Add(tmpPoints[preIndex]);
                                lstPoints.Add(m_lstSeg[preIndex].GetStart().GetVector());
                                if (i == m_lstSeg.Count - 1)
                                {
                                    List<Vector2> lstPoints2 = new List<Vector2>();
                                    PritaDex.OM.GPCWrapper.Polygon polygon2 = new PritaDex.OM.GPCWrapper.Polygon();
                                    lstPoints2.Add(m_lstSeg[i].GetEnd().GetVector());
                                    lstPoints2.Add(tmpPoints[tmpPoints.Count - 1]);
                                    lstPoints2.Add(tmpPoints[tmpPoints.Count - 2]);
                                    lstPoints2.Add(m_lstSeg[i].GetStart().GetVector());
                                    polygon2.AddContour(new PritaDex.OM.GPCWrapper.VertexList(lstPoints2.ToArray()), false);
                                    polygons.Add(polygon2);
                                }
                            }

                            polygon.AddContour(new PritaDex.OM.GPCWrapper.VertexList(lstPoints.ToArray()), false);
                            polygons.Add(polygon);
                        }
                    }
                    else //两端平切
                    {
                        // Same quads as the looped branch above; only the offset points differ.
                        for (int i = 0; i < m_lstSeg.Count; i++)
                        {
                            List<Vector2> lstPoints = new List<Vector2>();
                            PritaDex.OM.GPCWrapper.Polygon polygon = new PritaDex.OM.GPCWrapper.Polygon();
                            if (i == 0)
                            {
                                lstPoints.Add(m_lstSeg[i].GetStart().GetVector());
                                lstPoints.Add(tmpPoints[i]);
                                lstPoints.Add(tmpPoints[i + 1]);
                                lstPoints.Add(m_lstSeg[i].GetEnd().GetVector());
                            }
                            else
                            {
                                int preIndex = i - 1;
                                lstPoints.Add(m_lstSeg[i].GetStart().GetVector());
                                lstPoints.Add(tmpPoints[i]);
                                lstPoints.Add(tmpPoints[preIndex]);
                                lstPoints.Add(m_lstSeg[preIndex].GetStart().GetVector());
                                if (i == m_lstSeg.Count - 1)
                                {
                                    List<Vector2> lstPoints2 = new List<Vector2>();
                                    PritaDex.OM.GPCWrapper.Polygon polygon2 = new PritaDex.OM.GPCWrapper.Polygon();
                                    lstPoints2.Add(m_lstSeg[i].GetEnd().GetVector());
                                    lstPoints2.Add(tmpPoints[tmpPoints.Count - 1]);
                                    lstPoints2.Add(tmpPoints[tmpPoints.Count - 2]);
                                    lstPoints2.Add(m_lstSeg[i].GetStart().GetVector());
                                    polygon2.AddContour(new PritaDex.OM.GPCWrapper.VertexList(lstPoints2.ToArray()), false);
                                    polygons.Add(polygon2);
                                }
                            }

                            polygon.AddContour(new PritaDex.OM.GPCWrapper.VertexList(lstPoints.ToArray()), false);
                            polygons.Add(polygon);
                        }
                    }
                }
            }
            return polygons;
        }

        public List<Vector2> TempExtensionPoint(float fExtension, bool isInner = true)
        {
            // An offset point is where the moved lines of a segment and the segment before it
            // cross, each line shifted by fExtension along its segment's normal. When
            // LineLineIntersection returns -1, a simply shifted endpoint is used instead.
            List<Vector2> lstTmpPoints = new List<Vector2>();
            if (m_lstSeg.Count != 0)
            {
                // Closed path: one point per segment, each the offset corner at that segment's
                // start, with segment 0 paired with the last segment.
                if (m_lstSeg[0].GetStart().Equals(m_lstSeg[m_lstSeg.Count - 1].GetEnd()))//offset展现
                {
                    for (int i = 0; i < m_lstSeg.Count; i++)
                    {
                        lstTmpPoints.Add(Vector2.zero);
                        int preIndex = (i == 0) ? (m_lstSeg.Count - 1) : (i - 1);
                        Vector2 vStart1 = m_lstSeg[i].GetStart().GetVector();
                        Vector2 vEnd1 = m_lstSeg[i].GetEnd().GetVector();
                        Vector2 vStart2 = m_lstSeg[preIndex].GetStart().GetVector();
                        Vector2 vEnd2 = m_lstSeg[preIndex].GetEnd().GetVector();
                        Vector2 normal1 = CGMath.VectorNormal(m_lstSeg[i].GetEnd().GetVector() - m_lstSeg[i].GetStart().GetVector());
                        Vector2 normal2 = CGMath.VectorNormal(m_lstSeg[preIndex].GetEnd().GetVector() - m_lstSeg[preIndex].GetStart().GetVector());
                        Vector2 intersection = Vector2.zero;
                        if (CGMath.LineLineIntersection(vEnd1 + normal1 * fExtension, (vEnd1 - vStart1).normalized, vStart2 + normal2 * fExtension, (vStart2 - vEnd2).normalized, out intersection) != -1)
                        {
                            lstTmpPoints[i] = (intersection);
                        }
                        else
                        {
                            lstTmpPoints[i] = vStart1 + normal1 * fExtension;
                        }
                    }
                }
                else//非offset展现
                {
                    // Open path whose last end lands on the start of segment nCode, with nCode at
                    // least 1: a tail followed by a loop. The result has Count + 1 points.
                    int nCode = EndPointValidState();
                    if (nCode != 0) //两端圆弧
                    {
                        for (int i = 0; i < m_lstSeg.Count; i++)
                        {
                            lstTmpPoints.Add(Vector2.zero);
                            int preIndex = (i == 0) ? (m_lstSeg.Count - 1) : (i - 1);
                            Vector2 vStart1 = m_lstSeg[i].GetStart().GetVector();
                            Vector2 vEnd1 = m_lstSeg[i].GetEnd().GetVector();
                            Vector2 vStart2 = m_lstSeg[preIndex].GetStart().GetVector();
                            Vector2 vEnd2 = m_lstSeg[preIndex].GetEnd().GetVector();
                            Vector2 normal1 = CGMath.VectorNormal(m_lstSeg[i].GetEnd().GetVector() - m_lstSeg[i].GetStart().GetVector());
                            Vector2 normal2 = CGMath.VectorNormal(m_lstSeg[preIndex].GetEnd().GetVector() - m_lstSeg[preIndex].GetStart().GetVector());
                            Vector2 intersection = Vector2.zero;
                            if (i == 0)
                            {
                                // Point 0 is not crossed with the last segment, because the path's
                                // start stays open.
                                lstTmpPoints[0] = (vStart1 + normal1 * fExtension);
                            }
                            else
                            {
                                if (CGMath.LineLineIntersection(vEnd1 + normal1 * fExtension, (vEnd1 - vStart1).normalized, vStart2 + normal2 * fExtension, (vStart2 - vEnd2).normalized, out intersection) != -1)
                                {
                                    lstTmpPoints[i] = (intersection);
                                }
                                else
                                {
                                    lstTmpPoints[i] = vStart1 + normal1 * fExtension;
                                }
                            }
                            // The extra final point closes the loop: the last segment's moved line
                            // is crossed with that of segment nCode when isInner, or of segment
                            // nCode - 1 otherwise.
                            if (i == m_lstSeg.Count - 1)
                            {
                                int subEnd = nCode;
                                if (!isInner)
                                {
                                    subEnd = nCode - 1;
                                }

                                Vector2 vStart3 = m_lstSeg[subEnd].GetStart().GetVector();
                                Vector2 vEnd3 = m_lstSeg[subEnd].GetEnd().GetVector();
                                Vector2 vStart4 = m_lstSeg[i].GetStart().GetVector();
                                Vector2 vEnd4 = m_lstSeg[i].GetEnd().GetVector();
                                Vector2 normal3 = CGMath.VectorNormal(m_lstSeg[subEnd].GetEnd().GetVector() - m_lstSeg[subEnd].GetStart().GetVector());
                                Vector2 normal4 = CGMath.VectorNormal(m_lstSeg[i].GetEnd().GetVector() - m_lstSeg[i].GetStart().GetVector());
                                if (!isInner)
                                {
                                    // Outer side: the crossing is used only if it lies on the
                                    // moved copy of segment nCode - 1 within 0.0001; otherwise the
                                    // last segment's shifted end is used.
                                    if (CGMath.LineLineIntersection(vStart3 + normal3 * fExtension, (vStart3 - vEnd3).normalized, vStart4 + normal4 * fExtension, (vStart4 - vEnd4).normalized, out intersection) != -1)
                                    {
                                        if (CGMath.IsPointOnSegment(vStart3 + normal3 * fExtension, vEnd3 + normal3 * fExtension, intersection, 0.0001f))
                                        {
                                            lstTmpPoints.Add(intersection);
                                        }
                                        else
                                        {
                                            lstTmpPoints.Add(vEnd4 + normal1 * fExtension);
                                        }
                                    }
                                    else
                                    {
                                        lstTmpPoints.Add(vEnd3 + normal1 * fExtension);
                                    }
                                }
                                else
                                {
                                    if (CGMath.LineLineIntersection(vEnd3 + normal3 * fExtension, (vEnd3 - vStart3).normalized, vStart4 + normal4 * fExtension, (vStart4 - vEnd4).normalized, out intersection) != -1)
                                    {
                                        lstTmpPoints.Add(intersection);
                                    }
                                    else
                                    {
                                        lstTmpPoints.Add(vStart3 + normal3 * fExtension);
                                    }
                                }



                            }
                        }
                    }
                    else //两端平切
                    {
                        // No loop: both ends are cut square. Segments (0,0)-(2,0) and (2,0)-(2,2)
                        // give three points: the shifted (0,0), the corner near (2,0) and the
                        // shifted (2,2).
                        for (int i = 0; i < m_lstSeg.Count; i++)
                        {
                            lstTmpPoints.Add(Vector2.zero);
                            int preIndex = (i == 0) ? (m_lstSeg.Count - 1) : (i - 1);
                            Vector2 vStart1 = m_lstSeg[i].GetStart().GetVector();
                            Vector2 vEnd1 = m_lstSeg[i].GetEnd().GetVector();
                            Vector2 vStart2 = m_lstSeg[preIndex].GetStart().GetVector();
                            Vector2 vEnd2 = m_lstSeg[preIndex].GetEnd().GetVector();
                            Vector2 normal1 = CGMath.VectorNormal(m_lstSeg[i].GetEnd().GetVector() - m_lstSeg[i].GetStart().GetVector());
                            Vector2 normal2 = CGMath.VectorNormal(m_lstSeg[preIndex].GetEnd().GetVector() - m_lstSeg[preIndex].GetStart().GetVector());
                            Vector2 intersection = Vector2.zero;
                            // A single segment yields its two shifted endpoints.
                            if (m_lstSeg.Count < 2) //第一条线特殊情况
                            {
                                lstTmpPoints[0] = (vStart1 + normal1 * fExtension);
                                lstTmpPoints.Add(vEnd1 + normal1 * fExtension);
                            }
                            else
                            {
                                if (i == 0)//第一条线
                                {
                                    lstTmpPoints[i] = (vStart1 + normal1 * fExtension);
                                }
                                else
                                {
                                    if (CGMath.LineLineIntersection(vEnd1 + normal1 * fExtension, (vEnd1 - vStart1).normalized, vStart2 + normal2 * fExtension, (vStart2 - vEnd2).normalized, out intersection) != -1)
                                    {
                                        lstTmpPoints[i] = (intersection);
                                    }
                                    else
                                    {
                                        lstTmpPoints[i] = vEnd1 + normal1 * fExtension;
                                    }
                                    if (i == m_lstSeg.Count - 1)//最后一条线
                                    {
                                        lstTmpPoints.Add(vEnd1 + normal1 * fExtension);
                                    }
                                }

                            }
                        }
                    }
                }

            }
            return lstTmpPoints;
        }

        //是否是内侧偏移
        private bool IsPolygonInner()
        {
            // Only a path that loops back has an orientation. The starts of segments nCode to the
            // last form the loop polygon, and the clockwise test on it is returned; otherwise the
            // result is false.
            int nCode = EndPointValidState();
            if (nCode != 0) //两端圆弧
            {
                List<Vector2> lstTmpPoints = new List<Vector2>();
                for (int i = nCode; i < m_lstSeg.Count; i++)
                {
                    lstTmpPoints.Add(m_lstSeg[i].GetStart().GetVector());
                }
                if (CGMath.IsPolygonInClockOrder(lstTmpPoints))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private int EndPointValidState()
        {
            // Returns the first segment, other than the last, whose start equals the last
            // segment's end, or 0 when none does. A match at segment 0 also gives 0; GetPolygons,
            // TempExtensionPoint and FinishedDragLine handle the closed path before asking, so
            // there 0 means no loop.
            for (int i = 0; i < m_lstSeg.Count - 1; i++)
            {
                if (m_lstSeg[m_lstSeg.Count - 1].GetEnd().Equals(m_lstSeg[i].GetStart()))
                {
                    return i;
                }
            }
            return 0;
        }

        private bool IsRing()
        {
            // Counts segments whose SegmentsIntersection test against the last segment returns 0,
            // the last segment itself included. A count of two or more, or a last end equal to the
            // first start, counts as a ring.
            int someCount = 0;
            for (int i = 0; i < m_lstSeg.Count; i++)
            {
                Vector2 vIntersection = Vector2.zero;
                if (CGMath.SegmentsIntersection(m_lstSeg[i].GetStart().GetVector(), m_lstSeg[i].GetEnd().GetVector(), m_lstSeg[m_lstSeg.Count - 1].GetStart().GetVector(), m_lstSeg[m_lstSeg.Count - 1].GetEnd().GetVector(), out vIntersection) == 0)
                {
                    someCount++;
                }
            }
            if (someCount >= 2)
            {
                return true;
            }
            if (m_lstSeg.Count > 0)
            {
                if (m_lstSeg[m_lstSeg.Count - 1].GetEnd().Equals(m_lstSeg[0].GetStart()))
                {
                    return true;
                }
            }
            return false;
        }

        private void SetPoint(Vector2 vPoint)
        {
            if (m_eClickMode == ClickMode.CM_First)
            {
                m_vFirst = vPoint;
                m_vSecond = m_vFirst;
            }
            else if (m_eClickMode == ClickMode.CM_Second)
            {
                m_vSecond = vPoint;

            }
        }

        private Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            Draw2DModel model = UIController.Instance().GetView<Draw2DView>().GetModel().Cast<Draw2DModel>();
            // Screen pixels to meters: subtract the drawing origin, flip y, divide by pixels per
            // meter. Mouse (500,300), origin (100,100) and 100 px/m give (4,-2).
            Vector2 result = ptInScreen - model.GetPixelOrigin();
            result.y = -(result.y);
            result /= model.GetPixelPerMeter();  //某些地方应该用Model中的设置
            return result;
        }

        private void ClearData()
        {
            // Unlike ClearState, this leaves m_bInOperation and m_vFirst untouched, so drawing can
            // continue.
            m_lstSeg.Clear();
            m_eClickMode = ClickMode.CM_First;
            m_DragMode = DragLineMode.None;
        }

    }


}
