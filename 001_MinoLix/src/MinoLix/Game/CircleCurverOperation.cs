/*
 * Drives the interactive reshaping of a curved wall by dragging the arc's control point, and
 * converts a straight wall into an arc. BeginOperation records the wall, its segment and control
 * vertex and opens a FloorBaseStructureChangeAction. Each Update proposes a new control point and
 * applies it only if several geometric checks pass. EndOPeration commits the segment structure,
 * refits the wall's windows and doors, clears the state and closes the action. Begin must come
 * before any Update, because Update dereferences the stored segment that EndOPeration resets to
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.Actions;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// Singleton holding the drag state. Only one curve edit can be in progress at a time.
    /// </summary>
    class CircleCurverOperation : Sington<CircleCurverOperation>
    {
        /// <summary>
        /// The wall, segment and control vertex being dragged. They are set in BeginOperation and
        /// cleared in EndOPeration, and IsIntersectWithSegment skips m_CurrentWall when testing for
        /// collisions.
        /// </summary>
        private HouseManager.Wall m_CurrentWall;
        private Segment m_CurrentSegment;
        private OperationVertex m_CurrentVertex;

        /// <summary>
        /// Offset from the pointer to the control vertex at press time, so the vertex keeps its
        /// grab offset instead of snapping onto the cursor.
        /// </summary>
        Vector2 m_vDPos = Vector2.zero;
        /// <summary>
        /// Reset to true at the start of every Update. Any failed check clears it, and only a fully
        /// passing candidate moves the vertex.
        /// </summary>
        bool m_IsUpdata = true;
        private bool m_IsOperation = false;

        public bool IsOperation
        {
            get
            {
                return m_IsOperation;
            }
            set
            {
                m_IsOperation = value;
            }
        }
        public void BeginOperation(Vector2 vPos, HouseManager.Wall wall)
        {
            m_CurrentWall = wall;
            m_CurrentSegment = wall.GetSegment();
            m_CurrentVertex = m_CurrentSegment.CircleCurverCtrlPoint;

            // Example: vertex at (5,3) and press at (4,3) give an offset of (1,0). A later pointer
            // at (4,4) then proposes (5,4).
            m_vDPos = m_CurrentVertex.GetVector() - vPos;

            m_IsOperation = true;

            Sington<UIHelper>.Instance().ShowWallEditBox(false);

            // Opens the structural change on the current floor. It is closed by
            // FloorBaseStructureChangeAction.End in EndOPeration.
            FloorBaseStructureChangeAction.Begin(
                Sington<HouseManager.House>.Instance().GetCurrentFloor());
        }

        public void EndOPeration(Vector2 vPos)
        {
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            // The segment structure is rebuilt and the change posted once, on release, while
            // Update only refreshes the wall itself.
            floor.OpLayer.UpdateSegmentStruct(m_CurrentSegment);
            floor.OpLayer.PostChanged(
                Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().OnFinishFloorDraw);
            // Doors and windows hosted on the wall re-read its new shape before the state below is
            // discarded.
            AttechWindoors(m_CurrentWall);

            m_IsOperation = false;
            m_CurrentWall = null;
            m_CurrentSegment = null;
            m_CurrentVertex = null;

            FloorBaseStructureChangeAction.End(false);
        }

        Vector2 m_tempCtrlPoint = Vector2.zero;
        /// <summary>
        /// Computes a candidate control point and rejects it if the arc band crosses another wall,
        /// if its end probes are missing or meet a neighbouring wall too sharply, or if it bends
        /// too far. When rejected, the wall keeps its last accepted shape.
        /// </summary>
        public void Update(Vector2 vPos, Vector2 moveDelta)
        {
            Vector2 vPosNow = vPos;

            m_IsUpdata = true;
            m_tempCtrlPoint = vPosNow + m_vDPos;
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            floor.OpLayer.RecaculateIntersectionWithCurver(m_CurrentSegment.GetStart(), m_CurrentSegment.GetEnd());

            // 防止穿过墙体
            Vector2 segmentCenter = 
                (m_CurrentSegment.GetEnd().GetVector() + m_CurrentSegment.GetStart().GetVector()) * 0.5f;
            Vector2 triOutCircleCenter = 
                CGMath.CaculateTriangleOutCircleCenter(m_CurrentSegment.GetEnd().GetVector(),m_CurrentSegment.GetStart().GetVector(),m_tempCtrlPoint);
            float lenCenterToOutCircle = (triOutCircleCenter - segmentCenter).magnitude;
            float lenCenterToVer = (m_CurrentSegment.GetEnd().GetVector() - segmentCenter).magnitude;

            bool isInside = false;
            Segment startSeg;
            Segment endSeg;
            // Builds the closed outline of the thick curved wall for the candidate, and reports
            // which side of the chord the control point is on along with the two short end probes.
            List<Vector2> circlePoints = 
                GetCirclePartExtentionPoints(m_tempCtrlPoint, m_CurrentSegment, out isInside,out startSeg,out endSeg);
            if (IsIntersectWithSegment(circlePoints,m_CurrentSegment, false) ||
                startSeg == null || endSeg == null || !ValideSegmentAngle(m_CurrentSegment,startSeg,endSeg))
            {
                m_IsUpdata = false;
            }
            // Inward bulge (control point on the normal side): the candidate must stay closer to
            // the chord midpoint than the half-length. A point straight out from the midpoint at
            // exactly the half-length would form a semicircle. Example: a 4-unit wall allows a
            // distance under 2.
            if (isInside)
            {
                if ((m_tempCtrlPoint - segmentCenter).magnitude >= lenCenterToVer)
                {
                    m_IsUpdata = false;
                }
            }
            if (!isInside)
            {
                // Outward case: the distance from the start vertex to the circumcentre is the
                // radius. If the centre is also on the negative-normal side, the control point
                // lies on the longer part of the circle. With half-chord h and radius r that part
                // spans 360−2·asin(h/r) degrees, so r ≥ 2h rejects spans beyond 300 degrees.
                if ((triOutCircleCenter - m_CurrentSegment.GetStart().GetVector()).magnitude >= 2 * lenCenterToVer)
                {
                    if (Vector2.Dot((triOutCircleCenter - segmentCenter).normalized, m_CurrentSegment.m_Normal) < 0)
                    {
                        m_IsUpdata = false;
                    }
                }
            }
            // HaseLinkedDifferentThicknessSegment returns false when a linked wall has a different
            // thickness. In that case any outward arc whose centre lies on the negative-normal
            // side is rejected, since the radius is never below the half-chord.
            if (!HaseLinkedDifferentThicknessSegment(m_CurrentSegment))
            {
                if (!isInside)
                {
                    if ((triOutCircleCenter - m_CurrentSegment.GetStart().GetVector()).magnitude >= lenCenterToVer )
                    {
                        if (Vector2.Dot(m_CurrentSegment.m_Normal, (triOutCircleCenter - segmentCenter).normalized) < 0)
                        {
                            m_IsUpdata = false;
                        }
                        
                    }
                }
            }

            // m_CurrentVertex was taken from CircleCurverCtrlPoint in BeginOperation, so both
            // calls target the segment's control point before the wall geometry is rebuilt.
            if (m_IsUpdata)
            {
                m_CurrentVertex.SetVector(m_tempCtrlPoint);
                m_CurrentSegment.CircleCurverCtrlPoint.SetVector(m_tempCtrlPoint);
                Refresh(m_CurrentWall);
                
            }
        }

        /// <summary>
        /// Rebuilds the wall from its segment and marks the segment dirty. A null wall is only
        /// logged.
        /// </summary>
        public void Refresh(HouseManager.Wall wall)
        {
            if (wall != null)
            {
                wall.Init(wall.GetSegment());
                wall.GetSegment().MarkDirty();


            }
            else
            {
                Debug.Log("wall Object is Null");
            }
        }
        /// <summary>
        /// 布线转为弧线
        /// </summary>
        /// <param name="segment"></param>
        public bool ChangeWallToCurver(Segment segment)
        {
            Vector2 mid = (segment.GetEnd().GetVector() + segment.GetStart().GetVector()) * 0.5f;
            float len = (segment.GetEnd().GetVector() - segment.GetStart().GetVector()).magnitude * 0.5f;
            bool isInside = false;
            Segment startSeg;
            Segment endSeg;
            bool success = false;
            Vector2 ctrlPoint = Vector2.zero;
            // Tries up to ten control points, shrinking the offset cumulatively. With half-length
            // 2 the offsets are 2, 1.8, 1.44, 1.008 and so on, so flatter arcs are tried until one
            // clears the collision and angle checks.
            for (int i = 10; i > 0; i--)
            {
                len = len * 0.1f * i;
                // The control point is placed on the negative-normal side of the midpoint, so
                // RecaculateCirclePartPoints reports these trials as not inside.
                ctrlPoint = mid - segment.GetNormal() * len;
                List<Vector2> circleCurverList =
                    Sington<CircleCurverOperation>.Instance().
                        GetCirclePartExtentionPoints(ctrlPoint, segment, out isInside, out startSeg, out endSeg);
                // The first trial that passes stops the loop with ctrlPoint holding that
                // candidate. If none pass, the segment is left untouched and false is returned.
                if (startSeg != null && endSeg != null &&
                    !IsIntersectWithSegment(circleCurverList, segment, false) &&
                    startSeg != null && endSeg != null &&
                    ValideSegmentAngle(segment, startSeg, endSeg))
                {
                    success = true;
                    break;
                }
            }
            if (success)
            {
                HouseManager.Floor floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
                FloorBaseStructureChangeAction.Begin(floor);
                segment.StructType = SegmentStructType.Curver;
                // An existing control vertex is kept as it is. The trial point is only used to
                // create one when the segment has none.
                if (segment.CircleCurverCtrlPoint == null)
                {
                    segment.CircleCurverCtrlPoint = new OperationVertex(new Vector2(ctrlPoint.x, ctrlPoint.y), false);
                }
                segment.MarkDirty();
                floor.OpLayer.UpdateSegmentStruct(segment);
                floor.OpLayer.PostChanged(Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().OnFinishFloorDraw);
                FloorBaseStructureChangeAction.End(false);
            }

            return success;
        }
        /// <summary>
        /// Lets every door or window that the current floor lists for this wall recompute its
        /// placement. A null wall is ignored.
        /// </summary>
        public void AttechWindoors(HouseManager.Wall wall)
        {
            if (wall == null)
            {
                return;
            }
            var listWins = Sington<HouseManager.House>.Instance().GetCurrentFloor().GetWinDoors(wall);
            for (int i = 0; i < listWins.Count; i++)
            {
                listWins[i].UpdateWallData();
            }
        }
        /// <summary>
        /// Samples the arc through the segment ends and the control point with 64 requested points.
        /// It also derives two probe segments of thickness 0.12 from each endpoint toward a nearby
        /// arc sample, which approximate the arc's direction where it leaves each vertex.
        /// </summary>
        private List<Vector2> RecaculateCirclePartPoints(Segment seg, Vector2 ctrlPoint,out bool isInside,out Segment start, out Segment end)
        {
            isInside = false;
            List<Vector2> ret = new List<Vector2>();
            Vector2 vstart = seg.GetStart().GetVector();
            Vector2 vend = seg.GetEnd().GetVector();

            start = null;
            end = null;

            Vector2 contolPoint;
            if (!CGMath.CirclePartPoints(vstart, vend, ctrlPoint, 64, out ret, out contolPoint))
            {
                UnityEngine.Debug.Log("计算圆上的点失败！");
                // On failure the probe segments stay null, so callers reject the arc.
                return ret;
            }
            // A dot product of zero or more with the segment normal counts as inside, meaning the
            // control point is on the normal side of the chord midpoint.
            if (Vector2.Dot((ctrlPoint - (vend + vstart) * 0.5f).normalized, seg.m_Normal) < 0)
            {
                isInside = false;
            }
            else
            {
                isInside = true;
            }
            // The samples may run from end to start. Comparing the first sample with the start
            // vertex decides which end of the list pairs with which vertex, so each probe points
            // along the arc near its own endpoint.
            if (CGMath.IsZeroVector2(ret[0] - vstart,0.001f))
            {
                start  = 
                    new Segment(seg.GetStart(),
                        new OperationVertex(new Vector2(ret[2].x, ret[2].y), false), 
                        0.12f);
                end = 
                    new Segment(seg.GetEnd(),
                        new OperationVertex(new Vector2(ret[ret.Count-2].x, ret[ret.Count - 2].y), false),
                        0.12f);
            }
            else
            {
                start = 
                    new Segment(seg.GetStart(),
                        new OperationVertex(new Vector2(ret[ret.Count - 2].x, ret[ret.Count - 2].y), false),
                        0.12f);
                end =
                    new Segment(seg.GetEnd(),
                        new OperationVertex(new Vector2(ret[2].x, ret[2].y), false),
                        0.12f);
            }
            return ret;
        }
        /// <summary>
        /// Turns the arc samples into a closed band polygon as thick as the wall. The first half
        /// offsets each sample by half the wall extent away from the circumcentre, in order. The
        /// second half offsets toward it, in reverse. N samples give 2N points, and a failed
        /// sampling gives an empty list.
        /// </summary>
        public List<Vector2> GetCirclePartExtentionPoints(Vector2 ctrlPoint,Segment currentSegment,out bool isInside,out Segment startSeg,out Segment endSeg)
        {
            List<Vector2> circlePoints = null;
            Vector2 vstart = currentSegment.GetStart().GetVector();
            Vector2 vend = currentSegment.GetEnd().GetVector();
            List<Vector2> curverExtentionPoints = new List<Vector2>();
            circlePoints = RecaculateCirclePartPoints(currentSegment, ctrlPoint,out isInside,out startSeg,out endSeg);//到圆上的点
            Vector2 triangelOutCircle=CGMath.CaculateTriangleOutCircleCenter(vstart,vend,ctrlPoint);//三角外接圆圆心为线段圆心
            for (int i = 0; i < circlePoints.Count; i++)//延展点
            {
                Vector2 direction = (circlePoints[i] - triangelOutCircle).normalized;
                Vector2 extention = circlePoints[i] + direction * currentSegment.GetExtent() * 0.5f;
                curverExtentionPoints.Add(extention);
            }
            for (int i = circlePoints.Count-1; i >= 0; i--)
            {
                Vector2 direction = (circlePoints[i] - triangelOutCircle).normalized;
                Vector2 extention = circlePoints[i] -direction * currentSegment.GetExtent() * 0.5f;
                curverExtentionPoints.Add(extention);
            }
            return curverExtentionPoints;
        }
        /// <summary>
        /// 当前的圆弧是否与已存在的墙相交
        /// </summary>
        /// <returns></returns>
        public bool IsIntersectWithSegment(List<Vector2> curverPoints,Segment currentSegment, bool isWithNearSegment = true)
        {
            // Returns true at the first hit. Walls touching either endpoint of the segment get a
            // relaxed test, or none at all when isWithNearSegment is false, because the band
            // necessarily meets them at the shared vertex.
            List<HouseManager.Wall> list = Sington<HouseManager.House>.Instance().GetCurrentFloor().GetWalls();
            for (int i = 0; i < list.Count; i++)
            {
                Segment tempSegment = list[i].GetSegment();

                if (list[i] != m_CurrentWall)
                {

                    float fExtLen = 0.001f;
                    List<Vector2> wallVertex = new List<Vector2>();
                    // Only the outer contour, index 0, of the other wall's polygon is used.
                    wallVertex = list[i].GetPolygon().GetContourNotHole(0).ToList();
                    if (CGMath.IsZeroVector2(tempSegment.GetStart().GetVector() - currentSegment.GetStart().GetVector(), 0.001f) ||
                        CGMath.IsZeroVector2(tempSegment.GetEnd().GetVector() - currentSegment.GetStart().GetVector(), 0.001f) ||
                        CGMath.IsZeroVector2(tempSegment.GetStart().GetVector() - currentSegment.GetEnd().GetVector(), 0.001f) ||
                        CGMath.IsZeroVector2(tempSegment.GetEnd().GetVector() - currentSegment.GetEnd().GetVector(), 0.001f)
                        )
                    {
                        
                        if (isWithNearSegment)
                        {
                            // Adjacent walls: only the inner-edge half of the band is checked,
                            // skipping the points next to both ends. Each point is tested for
                            // lying inside the wall polygon, and each edge from it for crossing a
                            // polygon edge.
                            for (int j = curverPoints.Count / 2 + 1; j < curverPoints.Count - 2; j++)//跳过起点与终点
                            {
                                int k = j + 1;

                                if (CGMath.IsPointInPolygon(curverPoints[j], wallVertex, 0.001f))
                                {
                                    return true;
                                }

                                for (int n = 0; n < wallVertex.Count; n++)
                                {
                                    int m = (n + 1) % wallVertex.Count;
                                    if (IsValidSegmentIntersect(curverPoints[j], curverPoints[k], wallVertex[n], wallVertex[m], fExtLen))
                                    {
                                        return true;
                                    }

                                }
                            }
                        }

                    }
                    else
                    {
                        // Non-adjacent walls: every consecutive pair of band points, including the
                        // step from the outer to the inner edge at the far end, is tested against
                        // every polygon edge, with the last polygon vertex wrapping to the first.
                        for (int j = 0; j < curverPoints.Count - 1; j++)
                        {
                            int k = j + 1;
                            

                            for (int n = 0; n < wallVertex.Count; n++)
                            {
                                int m = (n + 1) % wallVertex.Count;
                                if (IsValidSegmentIntersect(curverPoints[j], curverPoints[k], wallVertex[n], wallVertex[m], fExtLen))
                                {
                                    return true;
                                }

                            }
                        }
                    }
                    
                }

            }
            return false;
        }
        /// <summary>
        /// Only result code 0 from CGMath.SegmentsIntersection counts as a crossing. Every other
        /// code, including -1, makes this return false.
        /// </summary>
        bool IsValidSegmentIntersect(Vector2 vStart1, Vector2 vEnd1, Vector2 vStart2, Vector2 vEnd2, float fExtLength)
        {
            Vector2 vCP = Vector2.zero;
            int iCheckResult = CGMath.SegmentsIntersection(vStart2, vEnd2, vStart1, vEnd1, out vCP, fExtLength, 0.001f);
            if (iCheckResult == 0)
            {
                return true;
            }
            if (-1 == iCheckResult)
            {
                float fOffset = 0.0f;
                bool bTypeOverlap = CGMath.SegmentOverlapTest(vStart1, vEnd1, vStart2, vEnd2, out fOffset);
                return false;
            }
            return false;
        }
        /// <summary>
        /// 判断曲线首尾与最接近曲线首尾的线段的夹角是否角度太小（小于20度）-----避免因夹角太小导致曲线绘制的墙体与其他墙交角太小无法掏洞的情况
        /// </summary>
        /// <param name="seg"></param>
        /// <param name="startSeg"></param>
        /// <param name="endSeg"></param>
        /// <returns></returns>
        public bool ValideSegmentAngle(Segment seg, Segment startSeg, Segment endSeg)
        {
            OperationVertex vStart = seg.GetStart();
            OperationVertex vEnd = seg.GetEnd();

            // A vertex with two or more links has at least one wall other than this segment
            // attached, so only then are angles compared.
            List<OperationVertex> linkedVerticesStart = vStart.GetLinkedVertices();
            List<OperationVertex> linkedVerticesEnd = vEnd.GetLinkedVertices();
            if (linkedVerticesStart.Count >= 2)
            {
                for (int i = 0; i < linkedVerticesStart.Count; i++)
                {
                    if (!linkedVerticesStart[i].Equals(vEnd))
                    {
                        // The probe's direction from the vertex stands in for the arc's tangent.
                        // An angle under 20 degrees to any other linked wall at the start fails.
                        // Example: a neighbour at 15 degrees is rejected, one at 25 degrees
                        // passes.
                        Vector2 vNormalOld = (startSeg.GetEnd() - vStart).normalized;
                        Vector2 vNormalNew = (linkedVerticesStart[i] - vStart).normalized;
                        if (Vector2.Angle(vNormalOld, vNormalNew) < 20)
                        {
                            return false;
                        }
                    }

                }
            }
            if (linkedVerticesEnd.Count >= 2)
            {
                for (int i = 0; i < linkedVerticesEnd.Count; i++)
                {
                    if (!linkedVerticesEnd[i].Equals(vStart))
                    {
                        // The same rule at the end vertex, with the end probe and skipping the
                        // link back to the start vertex.
                        Vector2 vNormalOld = (endSeg.GetEnd() - vEnd).normalized;
                        Vector2 vNormalNew = (linkedVerticesEnd[i] - vEnd).normalized;
                        if (Vector2.Angle(vNormalOld, vNormalNew) < 20)
                        {
                            return false;
                        }
                    }

                }
            }
            return true;
        }
        /// <summary>
        /// 是否存在墙体厚度不同的墙与该墙体首位相连
        /// </summary>
        /// <param name="seg"></param>
        /// <returns></returns>
        bool HaseLinkedDifferentThicknessSegment(Segment seg)
        {
            // Returns false as soon as a linked segment's extent differs from this one's by more
            // than 0.01, and true otherwise.
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            List<OperationVertex> linkedVerticesStart = seg.GetStart().GetLinkedVertices();
            // The loop stops one short of Count, so the last linked vertex at each end is not
            // examined. Pairs with no segment found are ignored.
            for (int i = 0; i < linkedVerticesStart.Count-1; i++)
            {
                Segment segmentLink = floor.OpLayer.GetSegment(linkedVerticesStart[i],seg.GetStart(),false);
                if (segmentLink != null)
                {
                    if (!CGMath.IsZeroFloat(segmentLink.GetExtent() - seg.GetExtent(),0.01f))
                    {
                        return false;
                    }
                }
            }
            // Same comparison at the end vertex, again excluding the last entry of its linked
            // list.
            List<OperationVertex> linkedVerticesEnd = seg.GetEnd().GetLinkedVertices();
            for (int i = 0; i < linkedVerticesEnd.Count-1;  i++)
            {
                Segment segmentLink = floor.OpLayer.GetSegment(linkedVerticesEnd[i], seg.GetEnd(), false);
                if (segmentLink != null)
                {
                    if (!CGMath.IsZeroFloat(segmentLink.GetExtent() - seg.GetExtent(), 0.01f))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
