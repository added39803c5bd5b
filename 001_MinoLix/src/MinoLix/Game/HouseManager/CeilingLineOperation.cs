using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Builds the ceiling lines of the current floor's rooms: the runs of each room's line from
    /// its inner contour, and, when marked dirty (walls, holes or rooms changed), the lines again
    /// for every room that has one.
    /// </summary>
    public class CeilingLineOperation : Sington<CeilingLineOperation>
    {
        private bool m_bDirty = false;

        /// <summary>
        /// The ceiling lines are rebuilt at the next AutoCreateAllCeilingLines.
        /// </summary>
        public void MarkDirty()
        {
            m_bDirty = true;
        }

        /// <summary>
        /// When dirty, rebuilds the line of every room of the current floor that has (or is to
        /// have) one.
        /// </summary>
        public void AutoCreateAllCeilingLines()
        {
            if (!m_bDirty)
            {
                return;
            }
            m_bDirty = false;
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                return;
            }
            List<Room> rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                if (rooms[i].IsCreateCeilingLine() || rooms[i].IsExistCeilingLine())
                {
                    rooms[i].DeleteCeilingLine();
                    rooms[i].CreateCeilingLine();
                }
            }
        }

        /// <summary>
        /// Gives room the runs of its ceiling line, one per side of its inner contour (closing
        /// side included). False when the room has no usable contour (fewer than three points, or
        /// curved walls).
        /// </summary>
        public bool CreateCeilingLineDatasByRoom(Room room)
        {
            List<Vector2> points = room.GetInnerContourPoints();
            if (points == null || points.Count < 3)
            {
                return false;
            }
            List<CeilingLineData> datas = new List<CeilingLineData>();
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 vStart = points[i];
                Vector2 vEnd = points[(i + 1) % points.Count];
                if (!CGMath.IsSameVector(vStart, vEnd))
                {
                    datas.Add(new CeilingLineData(vStart, vEnd));
                }
            }
            room.GetCeilingLineDatas().Clear();
            room.SetCeilingLineDatas(datas);
            return datas.Count > 0;
        }
    }
}
