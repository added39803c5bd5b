using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.OM
{
    /// <summary>
    /// A point of the plan's wall graph. It holds its position and the vertices it is linked to
    /// by segments, kept in counter-clockwise order round the point starting from the first link,
    /// so link i and link i+1 bound one corner and the first link keeps index 0.
    /// Equals compares positions (Segment.Equals matches a saved wall to the layer's by its ends);
    /// the hash code stays by reference, so hashed collections still tell two vertices apart.
    /// </summary>
    public class OperationVertex
    {
        private Guid m_Guid = Guid.NewGuid();
        private Vector2 m_vPos;
        private List<OperationVertex> m_arrLinked = new List<OperationVertex>();
        private bool m_bCtrlVertex = false;

        /// <summary>
        /// A vertex at vPos with no links. bCtrlVertex marks a handle that is not a corner of the
        /// wall graph (drag handles, curve control points); it is only kept.
        /// </summary>
        public OperationVertex(Vector2 vPos, bool bCtrlVertex = false)
        {
            m_vPos = vPos;
            m_bCtrlVertex = bCtrlVertex;
        }

        /// <summary>
        /// A vertex at vPos that keeps the given identity, for deep copies of a layer.
        /// </summary>
        internal OperationVertex(Vector2 vPos, Guid guid)
        {
            m_vPos = vPos;
            m_Guid = guid;
        }

        public Guid GetGuid()
        {
            return m_Guid;
        }

        public bool IsCtrlVertex()
        {
            return m_bCtrlVertex;
        }

        public Vector2 GetVector()
        {
            return m_vPos;
        }

        /// <summary>
        /// Moves the vertex. The order of its links is not resorted here; Sort does that.
        /// </summary>
        public void SetVector(Vector2 vPos)
        {
            m_vPos = vPos;
        }

        /// <summary>
        /// The vector from b to a.
        /// </summary>
        public static Vector2 operator -(OperationVertex a, OperationVertex b)
        {
            return a.m_vPos - b.m_vPos;
        }

        public int GetLinkedCount()
        {
            return m_arrLinked.Count;
        }

        /// <summary>
        /// A copy of the links in their angular order, so callers may change it freely.
        /// </summary>
        public List<OperationVertex> GetLinkedVertices()
        {
            return new List<OperationVertex>(m_arrLinked);
        }

        /// <summary>
        /// Position of vertex among the links, or -1 when it is not linked.
        /// </summary>
        public int GetLinkedIndex(OperationVertex vertex)
        {
            return m_arrLinked.IndexOf(vertex);
        }

        public bool IsLinked(OperationVertex vertex)
        {
            return m_arrLinked.Contains(vertex);
        }

        /// <summary>
        /// The link before nIndex in angular order, wrapping from the first to the last; null
        /// when there are no links.
        /// </summary>
        public OperationVertex GetPreLinked(int nIndex)
        {
            int nCount = m_arrLinked.Count;
            if (nCount < 1)
            {
                return null;
            }
            return m_arrLinked[((nIndex - 1) % nCount + nCount) % nCount];
        }

        /// <summary>
        /// The link after nIndex in angular order, wrapping from the last to the first; null
        /// when there are no links.
        /// </summary>
        public OperationVertex GetNextLinked(int nIndex)
        {
            int nCount = m_arrLinked.Count;
            if (nCount < 1)
            {
                return null;
            }
            return m_arrLinked[((nIndex + 1) % nCount + nCount) % nCount];
        }

        /// <summary>
        /// Links vertex (once; a second push keeps the one link), resorts the links and returns
        /// the index it got: 0 only for the first link.
        /// </summary>
        public int PushLinked(OperationVertex vertex)
        {
            if (!m_arrLinked.Contains(vertex))
            {
                m_arrLinked.Add(vertex);
            }
            Sort();
            return m_arrLinked.IndexOf(vertex);
        }

        /// <summary>
        /// Unlinks vertex and returns the index it had, or -1 when it was not linked.
        /// </summary>
        public int PopLinked(OperationVertex vertex)
        {
            int nIndex = m_arrLinked.IndexOf(vertex);
            if (nIndex > -1)
            {
                m_arrLinked.RemoveAt(nIndex);
            }
            return nIndex;
        }

        /// <summary>
        /// Orders the links counter-clockwise by the angle of (link - this), starting from the
        /// first link, which stays first. The sort is stable, so links in the same direction keep
        /// their order.
        /// </summary>
        public void Sort()
        {
            if (m_arrLinked.Count < 2)
            {
                return;
            }
            Vector2 vFirst = m_arrLinked[0].m_vPos - m_vPos;
            float fBase = Mathf.Atan2(vFirst.y, vFirst.x);
            List<KeyValuePair<float, OperationVertex>> arrSorted = new List<KeyValuePair<float, OperationVertex>>();
            for (int i = 0; i < m_arrLinked.Count; i++)
            {
                Vector2 vDir = m_arrLinked[i].m_vPos - m_vPos;
                float fAngle = Mathf.Atan2(vDir.y, vDir.x) - fBase;
                if (fAngle < 0f)
                {
                    fAngle += 2f * Mathf.PI;
                }
                arrSorted.Add(new KeyValuePair<float, OperationVertex>(i == 0 ? 0f : fAngle, m_arrLinked[i]));
            }
            m_arrLinked.Clear();
            foreach (var item in System.Linq.Enumerable.OrderBy(arrSorted, item => item.Key))
            {
                m_arrLinked.Add(item.Value);
            }
        }

        /// <summary>
        /// True for a vertex at the same position (Vector2 ==, so within 1e-5); false for null or
        /// any other type.
        /// </summary>
        public override bool Equals(object o)
        {
            OperationVertex vertex = o as OperationVertex;
            return vertex != null && vertex.m_vPos == m_vPos;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("vertex({0}, {1})", m_vPos.x, m_vPos.y);
        }
    }
}
