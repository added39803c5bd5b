using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// One straight run of a room's ceiling line (the moulding where walls meet the ceiling),
    /// along the inner face of a wall, in plan metres.
    /// </summary>
    public class CeilingLineData
    {
        public Vector2 m_vStart;
        public Vector2 m_vEnd;

        public CeilingLineData(Vector2 vStart, Vector2 vEnd)
        {
            m_vStart = vStart;
            m_vEnd = vEnd;
        }

        public float GetLength()
        {
            return Vector2.Distance(m_vStart, m_vEnd);
        }
    }
}
