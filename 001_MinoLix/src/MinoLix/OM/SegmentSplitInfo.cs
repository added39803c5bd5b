using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.OM
{
    /// <summary>
    /// A new line being inserted into the layer: its end vertices and the vertices where it
    /// crosses or touches existing segments, from which OperationLayer makes the line's pieces.
    /// </summary>
    public class SegmentSplitInfo
    {
        public OperationVertex m_Start;
        public OperationVertex m_End;
        public List<OperationVertex> m_arrSegmentPoint = new List<OperationVertex>();

        public SegmentSplitInfo(OperationVertex vStart, OperationVertex vEnd)
        {
            m_Start = vStart;
            m_End = vEnd;
        }

        public void SetStart(OperationVertex vStart)
        {
            m_Start = vStart;
        }

        public void SetEnd(OperationVertex vEnd)
        {
            m_End = vEnd;
        }

        /// <summary>
        /// Adds a split point once. The line's own ends are not split points and are ignored.
        /// </summary>
        public void AddSplitPoint(OperationVertex vertex)
        {
            if (vertex == null || vertex == m_Start || vertex == m_End || m_arrSegmentPoint.Contains(vertex))
            {
                return;
            }
            m_arrSegmentPoint.Add(vertex);
        }

        /// <summary>
        /// Orders the split points by their distance from the start, so consecutive points bound
        /// one piece of the line. Points that the trimmed line no longer passes between its ends
        /// are dropped.
        /// </summary>
        public void SortSplitPoints()
        {
            Vector2 vStart = m_Start.GetVector();
            Vector2 vDir = m_End.GetVector() - vStart;
            float fLength = vDir.sqrMagnitude;
            m_arrSegmentPoint.RemoveAll(v => v == m_Start || v == m_End
                || Vector2.Dot(v.GetVector() - vStart, vDir) <= 0f || Vector2.Dot(v.GetVector() - vStart, vDir) >= fLength);
            m_arrSegmentPoint.Sort((a, b) => Vector2.Dot(a.GetVector() - vStart, vDir).CompareTo(Vector2.Dot(b.GetVector() - vStart, vDir)));
        }

        /// <summary>
        /// Valid while both ends are set and differ.
        /// </summary>
        public bool IsValid()
        {
            return m_Start != null && m_End != null && m_Start != m_End;
        }
    }
}
