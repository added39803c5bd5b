/*
 * Models a wall segment between two OperationVertex endpoints, with a thickness, a validity flag
 * fixed at construction, delete and dirty flags, and the rings that enclose it. MarkDirty passes
 * dirtiness on to every related ring, and PostChanged clears it and drops rings that are marked
 * deleted. A curved segment is an arc through its start, its end and a control point. Setting that
 * control point runs GetCirclePartPoints at once, which refreshes the arc points, the circle
 * center, the normals of each arc piece and two short helper segments from each endpoint to a cut
 * point on the arc. Cubic Bezier helpers, undirected equality and XML reading and writing complete
 * the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using MinoLix.Game.HouseManager;
namespace MinoLix.OM
{
    /// <summary>
    /// 线段类，视为 封闭环 内的墙体
    /// </summary>
    public class Segment
    {
        /// <summary>
        /// A new Guid is made for each instance. DeepCopy overwrites it so that a copy keeps the
        /// source's identity.
        /// </summary>
        public Guid m_Guid = System.Guid.NewGuid();
        private OperationVertex m_StartPoint = null;
        private OperationVertex m_EndPoint = null;
        //环绕此线段的 封闭环。可能会被多个环包围，如墙体；也可能不属于任何环。如删除线段，此保持不变。
        private List<Ring> m_arrReleatedRings = new List<Ring>();
        /// <summary>
        /// Set only by the constructor, when both endpoints are non-null and not equal. SetStart,
        /// SetEnd and Revert leave it unchanged.
        /// </summary>
        private bool m_bValid = false;
        private bool m_bDelete = false;
        private float m_fExtent = DEFAULT_EXTENT;
        public const float DEFAULT_EXTENT = 0.12f;
        private bool m_bDirty = true;

        private SegmentStructType m_StructType = SegmentStructType.Normal;
        private OperationVertex m_CircleCurverCtrlPoint = null;
        private OperationVertex m_CircleCenterPoint = null;
        private Segment m_CurverStartSegment = null;
        private Segment m_CurverEndSegment = null;
        private List<Vector2> m_CurverPoints = null;
        private Vector2 m_vTempDir = Vector2.zero;

        public List<OperationVertex> m_CurverCtrlPoints = new List<OperationVertex>();
        private List<Vector2> m_CurrverNormals = new List<Vector2>();
        /// <summary>
        /// Starts as Vector2.right. It is refreshed only when StructType is set to Curver or by
        /// DeepCopy, and GetCirclePartPoints uses it to choose the cut points.
        /// </summary>
        public Vector2 m_Normal = Vector2.right;

        public OperationVertex CircleCurverCtrlPoint
        {
            get
            {
                return m_CircleCurverCtrlPoint;
            }
            set
            {
                // Recomputes the arc straight away, so both endpoints and a non-null value must be
                // present before this is assigned.
                m_CircleCurverCtrlPoint = value;
                bool asd = false;
                GetCirclePartPoints(out asd);
            }
        }
        public OperationVertex CircleCenterPoint
        {
            get
            {
                return m_CircleCenterPoint;
            }
            set
            {
                m_CircleCenterPoint = value;
            }
        }
        public Segment CurverStartSegment
        {
            get
            {
                return m_CurverStartSegment;
            }
            set
            {
                m_CurverStartSegment = value;
            }
        }
        public Segment CurverEndSegment
        {
            get
            {
                return m_CurverEndSegment;
            }
            set
            {
                m_CurverEndSegment = value;
            }
        }
        public List<Vector2> CurverPoints
        {
            get
            {
                return m_CurverPoints;
            }
            set
            {
                m_CurverPoints = value;
            }
        }
        public SegmentStructType StructType
        {
            get
            {
                return m_StructType;
            }
            set
            {
                m_StructType = value;
                // GetNormal takes the first related ring's normal when one exists, so rings
                // attached before this assignment change the stored normal.
                if (m_StructType == SegmentStructType.Curver)
                {
                    m_Normal = GetNormal();
                }
            }
        }
        public List<Vector2> GetCurverNormals()
        {
            // Returns a copy, so callers can't change the stored normals.
            List<Vector2> lstNormals = new List<Vector2>();
            lstNormals.AddRange(m_CurrverNormals);

            return lstNormals;
        }
        public Vector2 TempDir
        {
            get
            {
                return m_vTempDir;
            }
            set
            {
                m_vTempDir = value;
            }
        }
        public System.Guid GetGuid()
        {
            return m_Guid;
        }
        public float Extent
        {
            get
            {
                return m_fExtent;
            }
        }
        /// <summary>
        /// 构造函数，构造一个直线线段
        /// </summary>
        /// <param name="Start">起始点</param>
        /// <param name="End">结束点</param>
        /// <param name="fExtent">墙体厚度，默认为12cm</param>
        internal Segment(OperationVertex Start, OperationVertex End, float fExtent = DEFAULT_EXTENT)
        {
            m_StartPoint = Start;
            m_EndPoint = End;
            m_fExtent = fExtent;
            if ((m_StartPoint != null && m_EndPoint != null) && (!m_StartPoint.Equals(m_EndPoint)))
            {
                m_bValid = true;
            }
        }

        /// <summary>
        /// 增加一个深层拷贝方法，对线段进行深层拷贝
        /// </summary>
        /// <returns></returns>
        public static Segment DeepCopy(Segment seg, GuidVertexMap newVetexMap, List<Ring> lstRing)
        {
            // Endpoints are looked up by Guid in the new vertex map, so the copy links to the
            // copied vertex graph rather than to the source's vertices.
            OperationVertex pVertexStart = newVetexMap.GetVertex(seg.GetStart().GetGuid());
            OperationVertex pVertexEnd = newVetexMap.GetVertex(seg.GetEnd().GetGuid());

            Segment newSeg = new Segment(pVertexStart, pVertexEnd, seg.GetExtent());

            newSeg.m_Guid = seg.m_Guid;
            // Overwrites the validity that the constructor just computed from the mapped vertices.
            newSeg.m_bValid = seg.m_bValid;
            newSeg.m_bDirty = seg.m_bDirty;
            newSeg.m_bDelete = seg.m_bDelete;
            newSeg.m_vTempDir = seg.m_vTempDir;


            newSeg.m_Normal = seg.m_Normal;
            newSeg.m_StructType = seg.m_StructType;
            if (seg.m_StructType == SegmentStructType.Curver)
            {
                // Curve control and center points become free vertices outside the map. Each
                // helper segment reuses the mapped start vertex of the source helper and copies
                // its end as a free vertex. Bezier control points and arc normals are not copied.
                newSeg.m_CircleCurverCtrlPoint = new OperationVertex(seg.m_CircleCurverCtrlPoint.GetVector(), false);
                newSeg.m_CircleCenterPoint = new OperationVertex(seg.m_CircleCenterPoint.GetVector(), false);

                newSeg.m_CurverStartSegment = new Segment(newVetexMap.GetVertex(seg.m_CurverStartSegment.GetStart().GetGuid()), new OperationVertex(seg.m_CurverStartSegment.GetEnd().GetVector(), false), DEFAULT_EXTENT);
                newSeg.m_CurverEndSegment = new Segment(newVetexMap.GetVertex(seg.m_CurverEndSegment.GetStart().GetGuid()), new OperationVertex(seg.m_CurverEndSegment.GetEnd().GetVector(), false), DEFAULT_EXTENT);
                if (newSeg.CurverPoints == null)
                {
                    newSeg.CurverPoints = new List<Vector2>();
                }
                if (seg.CurverPoints != null)
                {
                    for (int j = 0; j < seg.CurverPoints.Count; j++)
                    {
                        newSeg.CurverPoints.Add(seg.CurverPoints[j]);
                    }
                }
            }

            // The rings passed in become the related rings; the source's own ring list is not
            // used.
            newSeg.m_arrReleatedRings.AddRange(lstRing);

            return newSeg;
        }

        public Segment() { }

        /// <summary>
        /// 线段长度
        /// </summary>
        public float Length
        {
            get
            {
                // Requires both endpoints, so a segment made with the parameterless constructor
                // can't report a length.
                return Vector2.Distance(m_StartPoint.GetVector(), m_EndPoint.GetVector());
            }
        }
        public bool IsValid()
        {
            return m_bValid;
        }
        public void PostChanged()
        {
            m_bDirty = false;

            // Iterates backwards so that RemoveAt doesn't shift rings that have not been checked
            // yet.
            for (int i = m_arrReleatedRings.Count - 1; i > -1; i--)
            {
                if (m_arrReleatedRings[i].IsDelete())
                {
                    m_arrReleatedRings.RemoveAt(i);
                }
            }
        }
        public void MarkDirty()
        {
            m_bDirty = true;

            // Dirtiness spreads to every enclosing ring, so that a change to a wall also rebuilds
            // the rooms around it.
            for (int i = 0; i < m_arrReleatedRings.Count; i++)
            {
                m_arrReleatedRings[i].MarkDirty();
            }
        }
        public bool IsDirty()
        {
            return m_bDirty;
        }
        public bool IsInClosedRing()
        {
            return m_arrReleatedRings.Count > 0;
        }
        public void AddReleatedRing(Ring ring)
        {
            if (!m_arrReleatedRings.Contains(ring))
            {
                m_arrReleatedRings.Add(ring);
            }
        }
        public List<Ring> GetReleatedRings()
        {
            // Returns a copy, so callers may change it without touching the segment's own list.
            return new List<Ring>(m_arrReleatedRings);
        }
        public int GetReleatedRingsCount()
        {
            return m_arrReleatedRings.Count<Ring>();
        }

        public List<Room> GetOwnerRooms()
        {
            // Scans the current floor's rooms in order and keeps each room whose ring is one of
            // this segment's related rings. Each room is added at most once, because of the break.
            List<Room> arrAllRoom = Sington<House>.Instance().GetCurrentFloor().GetRooms();

            List<Room> arrExportRoom = new List<Room>();
            List<Ring> arrRings = GetReleatedRings();
            for (int i = 0; i < arrAllRoom.Count; ++i)
            {
                Ring tRing = arrAllRoom[i].GetRing();
                for (int j = 0; j < arrRings.Count; ++j)
                {
                    if (arrRings[j] == tRing)
                    {
                        arrExportRoom.Add(arrAllRoom[i]);
                        break;
                    }
                }

            }

            return arrExportRoom;
        }

        public void RemoveRing(Ring ring)
        {
            if (m_arrReleatedRings.Contains(ring))
            {
                m_arrReleatedRings.Remove(ring);
            }
        }
        public void ClearReletedRing()
        {
            m_arrReleatedRings.Clear();
        }
        public bool IsDelete()
        {
            return m_bDelete;
        }
        public void Delete()
        {
            m_bDelete = true;
        }
        public void MarkAsNew()
        {
            m_bDelete = false;
        }
        public OperationVertex GetStart()
        {
            return m_StartPoint;
        }
        public OperationVertex GetEnd()
        {
            return m_EndPoint;
        }
        internal void SetStart(OperationVertex vertex)
        {
            m_StartPoint = vertex;
        }
        internal void SetEnd(OperationVertex vertex)
        {
            m_EndPoint = vertex;
        }
        public void SetExtent(float fExtent)
        {
            // Clamps thin or negative values. For example, 0 or -0.5 becomes 0.0001. The
            // constructor and SerializeIn do not apply this clamp.
            if (fExtent < 0.0001f)
            {
                fExtent = 0.0001f;
            }
            m_fExtent = fExtent;
            MarkDirty();
        }
        public float GetExtent()
        {
            return m_fExtent;
        }
        public Vector2 GetDir()
        {
            return (m_EndPoint - m_StartPoint).normalized;
        }

        private void InitBezierCtrlPoints(Vector2 start, Vector2 end)
        {
            // vDir points from end to start, so scaling it by -0.3 moves 30% of the length toward
            // the end. Example: start (0,0) and end (10,0) give ctrl1 = (3,0)+n*2.5 and ctrl2 =
            // (7,0)+n*2.5, where n is the CGMath.VectorNormal of (-10,0). Each call appends two
            // more points and doesn't clear the old ones.
            float fLenth = Vector2.Distance(start, end);
            //1、设置起始点的控制点
            Vector2 vDir = start - end;
            Vector2 vNormal = CGMath.VectorNormal(vDir);
            Vector2 ctrlPoint1 = start + (vDir.normalized * fLenth * -0.3f) + vNormal * fLenth * 0.25f;

            //2、设置终止点的控制点
            Vector2 ctrlPoint2 = end + (vDir.normalized * fLenth * 0.3f) + vNormal * fLenth * 0.25f;
            m_CurverCtrlPoints.Add(new OperationVertex(ctrlPoint1, false));
            m_CurverCtrlPoints.Add(new OperationVertex(ctrlPoint2, false));
        }

        private void SetCircleCurverData()
        {
            Vector2 v1 = GetStart().GetVector();//起始点
            Vector2 v2 = GetEnd().GetVector();//终止点

            float fLenth = Vector2.Distance(v1, v2);

            // The default control point lies half the chord length from the midpoint, which makes
            // the arc a half circle. Example: (0,0) to (4,0) puts it at (2,0) minus twice the
            // normal, and the circle has center (2,0) and radius 2. Assigning through the property
            // triggers the arc computation.
            if (CircleCurverCtrlPoint == null)
            {
                Vector2 vMidPt = (v1 + v2) * 0.5f;
                CircleCurverCtrlPoint = new OperationVertex(vMidPt - GetNormal() * fLenth * 0.5f, false);
            }
        }

        /// <summary>
        /// 得到 圆上的点
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetCirclePartPoints(out bool isInside)
        {
            isInside = false;
            Vector2 v1 = GetStart().GetVector();//起始点
            Vector2 v2 = GetEnd().GetVector();//终止点
            Vector2 v3 = CircleCurverCtrlPoint.GetVector();

            uint uSegmentNum = 64;
            int iCutPointIndex = 32;
            int iCutPointIndex2 = 10;
            List<Vector2> arr = new List<Vector2>();
            Vector2 circleCntPoint;
            // If the arc can't be computed, the method returns early and leaves the center, the
            // curve points, the normals and the helper segments as they were before.
            if (!CGMath.CirclePartPoints(v1, v2, v3, uSegmentNum, out arr, out circleCntPoint))
            {
                Debug.Log("计算圆上的点失败！");
                return arr;
            }
            if (m_CircleCenterPoint == null)
            {
                m_CircleCenterPoint = new OperationVertex(circleCntPoint, false);
            }
            else
            {
                m_CircleCenterPoint.SetVector(circleCntPoint);
            }

            // A new list replaces the old one, so any list a caller obtained earlier keeps the old
            // points.
            m_CurverPoints = new List<Vector2>();
            m_CurverPoints.AddRange(arr);


            m_CurrverNormals.Clear();
            // One normal per pair of neighbouring arc points: the unit vector from the pair's
            // midpoint toward the circle center. N points give N-1 normals.
            for (int i = 0; i < m_CurverPoints.Count - 1; i++)
            {
                int j = i + 1;
                Vector2 vCenter = (m_CurverPoints[i] + m_CurverPoints[j]) * 0.5f;
                Vector2 vNormal = (m_CircleCenterPoint.GetVector() - vCenter).normalized;
                m_CurrverNormals.Add(vNormal);
            }

            // The direction from the chord midpoint to the control point. A negative dot product
            // with m_Normal means the arc bulges away from the stored normal and takes the wider
            // cut index 32. Otherwise it takes index 10 and isInside is set to true. The list
            // needs more than 32 points for these indices.
            Vector2 vNormal2 = (m_CircleCurverCtrlPoint.GetVector() - (v1 + v2) * 0.5f).normalized;

            // When the arc starts at the start point, the start helper ends at arr[k] and the end
            // helper at arr[Count-k]. For the reversed listing, the indices swap. Example: with 65
            // points and k=10, the helpers end at arr[10] and arr[55].
            if (CGMath.IsZeroVector2(arr[0] - v1))
            {
                if (Vector2.Dot(vNormal2, m_Normal) < 0)
                {
                    m_CurverStartSegment = new Segment(GetStart(), new OperationVertex(arr[iCutPointIndex]), DEFAULT_EXTENT);
                    m_CurverEndSegment = new Segment(GetEnd(), new OperationVertex(arr[arr.Count - iCutPointIndex]), DEFAULT_EXTENT);
                }
                else
                {
                    m_CurverStartSegment = new Segment(GetStart(), new OperationVertex(arr[iCutPointIndex2]), DEFAULT_EXTENT);
                    m_CurverEndSegment = new Segment(GetEnd(), new OperationVertex(arr[arr.Count - iCutPointIndex2]), DEFAULT_EXTENT);
                    isInside = true;
                }

            }
            else if (Vector2.Dot(vNormal2, m_Normal) < 0)
            {
                m_CurverStartSegment = new Segment(GetStart(), new OperationVertex(arr[arr.Count - iCutPointIndex]), DEFAULT_EXTENT);
                m_CurverEndSegment = new Segment(GetEnd(), new OperationVertex(arr[iCutPointIndex]), DEFAULT_EXTENT);
            }
            else
            {
                m_CurverStartSegment = new Segment(GetStart(), new OperationVertex(arr[arr.Count - iCutPointIndex2]), DEFAULT_EXTENT);
                m_CurverEndSegment = new Segment(GetEnd(), new OperationVertex(arr[iCutPointIndex2]), DEFAULT_EXTENT);
                isInside = true;
            }

            return arr;
        }

        /// <summary>
        /// 得到包含厚度，以圆心为中点的 centerLine 
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetCirclePartExtentionPoints()
        {
            List<Vector2> arrPoints = null;
            List<Vector2> outPoints = new List<Vector2>();
            bool isInside = false;
            // Recomputes the arc first. The circle center must have been set, either by this call
            // or by an earlier one that succeeded.
            arrPoints = GetCirclePartPoints(out isInside);
            Vector2 centerPoint = m_CircleCenterPoint.GetVector();

            // Builds a closed band: outer points are pushed out from the center by half the
            // extent, in arc order, then inner points are pulled in, in reverse order. Example:
            // radius 2 and extent 0.12 give outer radius 2.06 and inner radius 1.94, and N arc
            // points give 2N outline points.
            for (int j = 0; j < arrPoints.Count; j++)
            {
                Vector2 centerDir = (arrPoints[j] - centerPoint).normalized;

                Vector2 outPoint = arrPoints[j] + (centerDir * m_fExtent * 0.5f);
                outPoints.Add(outPoint);
            }

            for (int i = arrPoints.Count - 1; i >= 0; i--)
            {
                Vector2 centerDir = (arrPoints[i] - centerPoint).normalized;

                Vector2 inPoint = arrPoints[i] - (centerDir * m_fExtent * 0.5f);
                outPoints.Add(inPoint);
            }

            return outPoints;
        }

        public List<Vector2> GetCurverPoints()
        {
            List<Vector2> List_vectors = new List<Vector2>();

            Vector2 p1 = GetStart().GetVector();
            Vector2 p4 = GetEnd().GetVector();

            // A cubic Bezier from start to end. It needs at least two entries in
            // m_CurverCtrlPoints, as InitBezierCtrlPoints provides, and it uses only the first
            // two.
            Vector2[] ctrlPoints = new Vector2[]{
                p1,
                m_CurverCtrlPoints[0].GetVector(),
                m_CurverCtrlPoints[1].GetVector(),
                p4,
            };

            List<Vector2> arrPointForRender = null;
            Vector2[] arrPtLocal = BezierTool.GetBezierCurves(ctrlPoints, 4, 0.01f, out arrPointForRender);

            // The start point is added ahead of the sampled points from BezierTool.
            List_vectors.Add(p1);
            for (int i = 0; i < arrPtLocal.Length; ++i)
            {
                List_vectors.Add(arrPtLocal[i]);
            }

            return List_vectors;
        }

        public List<Vector2> GetCurverCtrlPoints()
        {
            List<Vector2> List_vectors = new List<Vector2>();
            List_vectors.Add(GetStart().GetVector());
            for (int i = 0; i < m_CurverCtrlPoints.Count; i++)
            {
                List_vectors.Add(m_CurverCtrlPoints[i].GetVector());
            }
            List_vectors.Add(GetEnd().GetVector());

            return List_vectors;
        }

        /// <summary>
        /// 获取 线段的法向量，如果线段有关联环，则由线段关联的环计算而来。
        /// </summary>
        /// <returns></returns>
        public Vector2 GetNormal()
        {
            // Without rings, the normal comes from the segment's own direction. With rings, the
            // first ring decides, so the order of the ring list matters.
            if (m_arrReleatedRings.Count < 1)
            {
                return CGMath.VectorNormal(m_EndPoint - m_StartPoint);
            }
            else
            {
                return m_arrReleatedRings[0].LineNormal(this);
            }
        }

        public void UpdateReleated()
        {
            for (int i = m_arrReleatedRings.Count - 1; i > -1; i--)
            {
                if (m_arrReleatedRings[i].IsDelete())
                {
                    m_arrReleatedRings.RemoveAt(i);
                }
            }
        }
        public void Revert()
        {
            // Only swaps the endpoints; the dirty flag and the curve data are not updated.
            OperationVertex temp = m_StartPoint;
            m_StartPoint = m_EndPoint;
            m_EndPoint = temp;
        }

        public override bool Equals(object o)
        {
            Segment seg = o as Segment;
            if (o == null)
            {
                return false;
            }
            if (this == seg)
                return true;
            // Undirected comparison: A to B equals B to A.
            bool bEquals = ((m_StartPoint.Equals(seg.m_StartPoint) && m_EndPoint.Equals(seg.m_EndPoint))
            || (m_StartPoint.Equals(seg.m_EndPoint) && m_EndPoint.Equals(seg.m_StartPoint)));
            return bEquals;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("segment: from {0} to {1}", m_StartPoint.ToString(), m_EndPoint.ToString());
        }

        public void SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // TryParse sets m_fExtent to 0 when it fails, and the next line replaces that with the
            // default of 0.12.
            if (!float.TryParse(MinoLix.DataMgr.XmlWrapper.GetNodeValue(parent, "Extent"), out m_fExtent))
            {
                Debug.LogError("Extent SerializeIn Failed！");
                m_fExtent = DEFAULT_EXTENT;
            }

            string tType = MinoLix.DataMgr.XmlWrapper.GetNodeValue(parent, "StructType");
            // Start and End are not read here, so the endpoints must already be set, because
            // assigning CircleCurverCtrlPoint below computes the arc from them.
            if (tType != null)
            {
                int tStructType = 0;
                if (int.TryParse(tType, out tStructType))
                {
                    if (tStructType == (int)SegmentStructType.Curver)
                    {
                        Vector2 circleCurverCtrlPoint;
                        MinoLix.DataMgr.XmlWrapper.GetVector2(parent, "CircleCtrlPoint", out circleCurverCtrlPoint);
                        // Assigned only when none exists, so an existing control point is kept.
                        // The arc is computed here with the previous m_Normal, since StructType is
                        // set afterwards.
                        if (CircleCurverCtrlPoint == null)
                        {
                            CircleCurverCtrlPoint = new OperationVertex(circleCurverCtrlPoint, false);
                        }

                    }
                    // Setting the type after the control point recomputes m_Normal for curved
                    // segments.
                    StructType = (SegmentStructType)tStructType;
                }
            }
        }

        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            //write Startpoint
            MinoLix.DataMgr.XmlWrapper.CreateVector2Node(doc, parent, "Start", GetStart().GetVector());

            //write Endpoint
            MinoLix.DataMgr.XmlWrapper.CreateVector2Node(doc, parent, "End", GetEnd().GetVector());

            //write extent
            MinoLix.DataMgr.XmlWrapper.CreateNode(doc, parent, "Extent", m_fExtent.ToString("f3"));

            //write StructType
            MinoLix.DataMgr.XmlWrapper.CreateNode(doc, parent, "StructType", ((int)m_StructType).ToString());

            // Only curved segments write CircleCtrlPoint, which matches the single case that
            // SerializeIn reads.
            if (m_StructType == SegmentStructType.Curver)//write circle control point
            {
                MinoLix.DataMgr.XmlWrapper.CreateVector2Node(doc, parent, "CircleCtrlPoint", CircleCurverCtrlPoint.GetVector());
            }
        }
    }
}
