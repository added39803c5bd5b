using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.OM
{
    /// <summary>
    /// A closed ring of the wall graph: the outline of one area (a room), as the vertices met
    /// going round it. The list is kept without the closing repeat; GetVertexArray hands it out
    /// with the first vertex repeated at the end, as the layer's loops expect.
    /// </summary>
    public class Ring
    {
        private Guid m_Guid = Guid.NewGuid();
        private List<OperationVertex> m_arrVertex = new List<OperationVertex>();
        private bool m_bDirty = true;
        private bool m_bDelete = false;

        protected Ring()
        {
        }

        /// <summary>
        /// A ring through arrVertex in order (a closing repeat of the first vertex and repeats of
        /// a neighbour are dropped). Unless bKeepOrder, the ring is turned to run clockwise, the
        /// order the layer builds rings in; rings read from a file keep their stored order.
        /// The result may be invalid (IsValid) when fewer than three distinct vertices remain.
        /// </summary>
        public static Ring Create(List<OperationVertex> arrVertex, bool bKeepOrder)
        {
            Ring ring = new Ring();
            ring.Recreate(arrVertex, bKeepOrder);
            return ring;
        }

        /// <summary>
        /// A copy of ring with the same identity and flags, whose vertices are those of
        /// newVertexMap with the same identities.
        /// </summary>
        public static Ring DeepCopy(Ring ring, GuidVertexMap newVertexMap)
        {
            Ring newRing = new Ring();
            newRing.m_Guid = ring.m_Guid;
            newRing.m_bDirty = ring.m_bDirty;
            newRing.m_bDelete = ring.m_bDelete;
            for (int i = 0; i < ring.m_arrVertex.Count; i++)
            {
                newRing.m_arrVertex.Add(newVertexMap.GetVertex(ring.m_arrVertex[i].GetGuid()));
            }
            return newRing;
        }

        /// <summary>
        /// Replaces the vertices as Create does, keeping the ring's identity, and marks it dirty.
        /// </summary>
        public void Recreate(List<OperationVertex> arrVertex, bool bKeepOrder)
        {
            m_arrVertex = new List<OperationVertex>();
            for (int i = 0; i < arrVertex.Count; i++)
            {
                if (m_arrVertex.Count == 0 || m_arrVertex[m_arrVertex.Count - 1] != arrVertex[i])
                {
                    m_arrVertex.Add(arrVertex[i]);
                }
            }
            while (m_arrVertex.Count > 1 && m_arrVertex[0] == m_arrVertex[m_arrVertex.Count - 1])
            {
                m_arrVertex.RemoveAt(m_arrVertex.Count - 1);
            }
            if (!bKeepOrder && m_arrVertex.Count > 2 && !CGMath.IsPolygonInClockOrder(GetPolyon(false)))
            {
                m_arrVertex.Reverse();
            }
            MarkDirty();
        }

        /// <summary>
        /// Turns the ring round: same vertices, opposite direction.
        /// </summary>
        public void Reverse()
        {
            m_arrVertex.Reverse();
            MarkDirty();
        }

        public Guid GetGuid()
        {
            return m_Guid;
        }

        /// <summary>
        /// At least three distinct vertices enclosing a non-zero area.
        /// </summary>
        public bool IsValid()
        {
            if (m_arrVertex.Count < 3 || m_arrVertex.Contains(null))
            {
                return false;
            }
            return !CGMath.IsZeroFloat(CGMath.PolyArea(GetPolyon(false)), 1e-6f);
        }

        /// <summary>
        /// The vertices in ring order with the first repeated at the end (a copy); empty for an
        /// empty ring.
        /// </summary>
        public List<OperationVertex> GetVertexArray()
        {
            List<OperationVertex> arrVertex = new List<OperationVertex>(m_arrVertex);
            if (arrVertex.Count > 0)
            {
                arrVertex.Add(arrVertex[0]);
            }
            return arrVertex;
        }

        /// <summary>
        /// The vertices' positions in ring order; bClosed repeats the first at the end.
        /// </summary>
        public List<Vector2> GetPolyon(bool bClosed)
        {
            List<Vector2> arrPoints = m_arrVertex.ConvertAll(v => v.GetVector());
            if (bClosed && arrPoints.Count > 0)
            {
                arrPoints.Add(arrPoints[0]);
            }
            return arrPoints;
        }

        public Rect GetBound()
        {
            return CGMath.GetBoxRect(GetPolyon(false));
        }

        /// <summary>
        /// True when a and b follow each other in the ring, in either direction (the edge a-b
        /// is one of the ring's sides).
        /// </summary>
        public bool Contains(OperationVertex a, OperationVertex b)
        {
            return GetEdgeIndex(a, b) > -1;
        }

        /// <summary>
        /// Index i of the side that runs from vertex i to vertex i+1 (wrapping) whose ends are
        /// a and b in either direction, or -1.
        /// </summary>
        protected int GetEdgeIndex(OperationVertex a, OperationVertex b)
        {
            int nCount = m_arrVertex.Count;
            for (int i = 0; i < nCount; i++)
            {
                OperationVertex v1 = m_arrVertex[i];
                OperationVertex v2 = m_arrVertex[(i + 1) % nCount];
                if ((v1 == a && v2 == b) || (v1 == b && v2 == a))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the side that seg lies on (see GetEdgeIndex), -1 when seg is not a side.
        /// </summary>
        public int GetSegmentStartIndex(Segment seg)
        {
            if (seg == null)
            {
                return -1;
            }
            return GetEdgeIndex(seg.GetStart(), seg.GetEnd());
        }

        /// <summary>
        /// Unit normal of the side seg, pointing into the ring. A segment that is not a side gets
        /// the normal of its own direction.
        /// </summary>
        public Vector2 LineNormal(Segment seg)
        {
            int nIndex = GetSegmentStartIndex(seg);
            if (nIndex < 0)
            {
                return CGMath.VectorNormal(seg.GetEnd() - seg.GetStart());
            }
            Vector2 vDir = m_arrVertex[(nIndex + 1) % m_arrVertex.Count] - m_arrVertex[nIndex];
            Vector2 vNormal = CGMath.VectorNormal(vDir);
            // VectorNormal turns to the left of the side, which is inwards for a ring of positive
            // area (the plan's clockwise order).
            return CGMath.PolyArea(GetPolyon(false)) > 0f ? vNormal : -vNormal;
        }

        /// <summary>
        /// Puts vertex between the neighbours a and b. Nothing changes when a-b is not a side.
        /// </summary>
        public void InsertPoint(OperationVertex a, OperationVertex b, OperationVertex vertex)
        {
            int nIndex = GetEdgeIndex(a, b);
            if (nIndex < 0)
            {
                return;
            }
            m_arrVertex.Insert(nIndex + 1, vertex);
            MarkDirty();
        }

        /// <summary>
        /// Takes every occurrence of vertex out of the ring.
        /// </summary>
        public void RemovePoint(OperationVertex vertex)
        {
            if (m_arrVertex.RemoveAll(v => v == vertex) > 0)
            {
                MarkDirty();
            }
        }

        /// <summary>
        /// Puts dest wherever src stands. A ring that then passes dest twice is left so for the
        /// layer to split.
        /// </summary>
        public void ReplacePoint(OperationVertex src, OperationVertex dest)
        {
            bool bChanged = false;
            for (int i = 0; i < m_arrVertex.Count; i++)
            {
                if (m_arrVertex[i] == src)
                {
                    m_arrVertex[i] = dest;
                    bChanged = true;
                }
            }
            if (bChanged)
            {
                MarkDirty();
            }
        }

        /// <summary>
        /// When seg is a side of the ring, puts arrPoints (the vertices seg is being broken at)
        /// between its ends, ordered along the side, and returns true; otherwise false.
        /// </summary>
        public bool BreakupSegment(List<OperationVertex> arrPoints, Segment seg)
        {
            int nIndex = GetSegmentStartIndex(seg);
            if (nIndex < 0 || arrPoints == null || arrPoints.Count == 0)
            {
                return false;
            }
            Vector2 vFrom = m_arrVertex[nIndex].GetVector();
            List<OperationVertex> arrSorted = new List<OperationVertex>(arrPoints);
            arrSorted.RemoveAll(v => m_arrVertex.Contains(v));
            arrSorted.Sort((a, b) => (a.GetVector() - vFrom).sqrMagnitude.CompareTo((b.GetVector() - vFrom).sqrMagnitude));
            m_arrVertex.InsertRange(nIndex + 1, arrSorted);
            MarkDirty();
            return true;
        }

        /// <summary>
        /// True when this ring holds exactly the vertices of arrVertex (a closing repeat
        /// ignored), in the same cyclic order either way round.
        /// </summary>
        public bool TestEqual(List<OperationVertex> arrVertex)
        {
            List<OperationVertex> arrTest = new List<OperationVertex>(arrVertex);
            if (arrTest.Count > 1 && arrTest[0] == arrTest[arrTest.Count - 1])
            {
                arrTest.RemoveAt(arrTest.Count - 1);
            }
            int nCount = m_arrVertex.Count;
            if (arrTest.Count != nCount || nCount == 0)
            {
                return false;
            }
            int nStart = m_arrVertex.IndexOf(arrTest[0]);
            if (nStart < 0)
            {
                return false;
            }
            bool bForward = true;
            bool bBackward = true;
            for (int i = 0; i < nCount; i++)
            {
                bForward &= m_arrVertex[(nStart + i) % nCount] == arrTest[i];
                bBackward &= m_arrVertex[(nStart - i + nCount) % nCount] == arrTest[i];
            }
            return bForward || bBackward;
        }

        /// <summary>
        /// True when part of this ring lies inside testRing: one of its vertices or side midpoints
        /// is strictly inside it (points on testRing's outline do not count, so rooms sharing a
        /// wall do not overlap). bIntersection tells whether a side of this ring crosses a side of
        /// testRing away from their ends, which a consistent layer never has.
        /// </summary>
        public bool TestOverlap(Ring testRing, out bool bIntersection)
        {
            const float fTolerance = 0.001f;
            List<Vector2> arrSelf = GetPolyon(false);
            List<Vector2> arrTest = testRing.GetPolyon(false);
            bIntersection = false;
            for (int i = 0; i < arrSelf.Count && !bIntersection; i++)
            {
                Vector2 s1 = arrSelf[i];
                Vector2 e1 = arrSelf[(i + 1) % arrSelf.Count];
                for (int j = 0; j < arrTest.Count; j++)
                {
                    Vector2 s2 = arrTest[j];
                    Vector2 e2 = arrTest[(j + 1) % arrTest.Count];
                    float d1 = CGMath.VectorCross(e1 - s1, s2 - s1);
                    float d2 = CGMath.VectorCross(e1 - s1, e2 - s1);
                    float d3 = CGMath.VectorCross(e2 - s2, s1 - s2);
                    float d4 = CGMath.VectorCross(e2 - s2, e1 - s2);
                    if (((d1 > fTolerance && d2 < -fTolerance) || (d1 < -fTolerance && d2 > fTolerance))
                        && ((d3 > fTolerance && d4 < -fTolerance) || (d3 < -fTolerance && d4 > fTolerance)))
                    {
                        bIntersection = true;
                        break;
                    }
                }
            }
            for (int i = 0; i < arrSelf.Count; i++)
            {
                Vector2 vMid = (arrSelf[i] + arrSelf[(i + 1) % arrSelf.Count]) * 0.5f;
                if (IsStrictlyInside(arrSelf[i], arrTest, fTolerance) || IsStrictlyInside(vMid, arrTest, fTolerance))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsStrictlyInside(Vector2 vPoint, List<Vector2> arrPolygon, float fTolerance)
        {
            for (int i = 0; i < arrPolygon.Count; i++)
            {
                if (CGMath.IsPointOnSegment(arrPolygon[i], arrPolygon[(i + 1) % arrPolygon.Count], vPoint, fTolerance))
                {
                    return false;
                }
            }
            return CGMath.IsPointInPolygonByScanline(vPoint, arrPolygon);
        }

        public void MarkDirty()
        {
            m_bDirty = true;
        }

        public bool IsDirty()
        {
            return m_bDirty;
        }

        /// <summary>
        /// The change has been handled: clears dirty.
        /// </summary>
        public void PostChanged()
        {
            m_bDirty = false;
        }

        public void Delete()
        {
            m_bDelete = true;
        }

        public bool IsDelete()
        {
            return m_bDelete;
        }

        public void MarkAsNew()
        {
            m_bDelete = false;
        }
    }
}
