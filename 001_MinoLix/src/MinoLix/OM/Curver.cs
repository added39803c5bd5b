/*
 * Keeps a drawn floor outline as a polygon of 2D points and cuts it into sub-outlines at chosen
 * split points. The constructor and UpdateCurver make the points counter-clockwise by reversing
 * clockwise input in place. Split turns each pair of neighbouring split points into a run of
 * polygon points, using GetSplitPointIndex to find where each split point sits. A control point
 * defaults to the first polygon point the first time it is read. XML serialization covers only the
 * center point and the polygon points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
namespace MinoLix.OM
{
    public class Curver
    {
        //坐标均应为屏幕坐标系的逆时针！！！
        //曲面多边形顶点坐标，不闭合
        List<Vector2> m_CurverPoints = new List<Vector2>();

        /// <summary>
        /// 切割点（绘制在地板上，将地板分割为多个3D arear的全局不重合控制点，初始设置为起始点）必须为曲面多边形顶点
        /// </summary>
        List<Vector2> m_SplitPoints = new List<Vector2>();

        /// <summary>
        /// 2D 形状图中央的点坐标，用于定位该组 区域墙体
        /// </summary>
        Vector2 m_CenterPoint = Vector2.zero;

        /// <summary>
        /// 用于确信Curver 与 Regoin 的一一对应关系的 控制点
        /// </summary>
        Vector2 m_CtrlPoint = CGMath.INVALID_VECTOR2;

        public Curver()
            : base()
        {
        }

        /// <summary>
        /// Reverses the caller's own list when it is clockwise, because List.Reverse works in
        /// place, and then copies its points.
        /// </summary>
        public Curver(List<Vector2> curverPoints)
        {
            //如果绘制出来的多边形不是逆时针方向的话，倒转之，以保证Curvers均为逆时针方向。
            if (CGMath.IsPolygonInClockOrder(curverPoints))
            {
                curverPoints.Reverse();
            }
            m_CurverPoints.AddRange(curverPoints);
        }

        /// <summary>
        /// 增加一个深层拷贝方法，对曲线进行深层拷贝
        /// </summary>
        /// <returns></returns>
        public static Curver DeepCopy(Curver curver)
        {
            // The points are Vector2 structs, so the new lists share nothing with the source.
            // Reading the source control point may also fix the source's own control point to its
            // first vertex.
            Curver newCurver = new Curver();

            for (int i = 0; i < curver.CurverPoints.Count; i++)
            {
                newCurver.CurverPoints.Add(curver.CurverPoints[i]);
            }

            newCurver.CenterPoint = curver.CenterPoint;
            newCurver.SetControlPoint(curver.GetControlPoint());

            for (int j = 0; j < curver.SplitPoints.Count; j++)
            {
                newCurver.SplitPoints.Add(curver.SplitPoints[j]);
            }

            return newCurver;
        }

        public List<Vector2> CurverPoints
        {
            get
            {
                return m_CurverPoints;
            }
        }
        public List<Vector2> SplitPoints
        {
            get
            {
                return m_SplitPoints;
            }
        }
        public Vector2 CenterPoint
        {
            get
            {
                return m_CenterPoint;
            }
            set
            {
                m_CenterPoint = value;
            }
        }

        /// <summary>
        /// Replaces all points, with the same in-place reversal of the caller's list as the
        /// constructor; the split points, center point and control point are left as they were.
        /// </summary>
        public void UpdateCurver(List<Vector2> lstPoints)
        {
            CurverPoints.Clear();

            //如果绘制出来的多边形不是逆时针方向的话，倒转之，以保证Curvers均为逆时针方向。
            if (CGMath.IsPolygonInClockOrder(lstPoints))
            {
                lstPoints.Reverse();
            }

            CurverPoints.AddRange(lstPoints);
        }

        /// <summary>
        /// One area per pair of consecutive split points, wrapping around. A split point missing
        /// from the polygon gives index -1, and the loop then throws. When end is below start, for
        /// example on the wrap pair, the area runs past the last point and on from the first.
        /// </summary>
        public List<List<Vector2>> Split()
        {
            // Example with six polygon points and split points at indices 1 and 4: the pair (1,4)
            // gives points 1..4, and the pair (4,1) sets last to 1+6=7 and gives points 4,5,0,1.
            // No split points give an empty list, and one split point gives one area holding only
            // that point.
            List<List<Vector2>> arrArear = new List<List<Vector2>>();

            for (int index = 0; index < SplitPoints.Count; ++index)
            {
                int nextIndex = (index + 1) % SplitPoints.Count;
                int start = GetSplitPointIndex(SplitPoints[index]);
                int end = GetSplitPointIndex(SplitPoints[nextIndex]);

                //以右手定则为围绕方向
                List<Vector2> arrPoints = new List<Vector2>();
                int last = (end < start && end >= 0) ? end + CurverPoints.Count : end;
                for (int i = start; i <= last; i++)
                {
                    arrPoints.Add(CurverPoints[i % CurverPoints.Count]);
                }

                arrArear.Add(arrPoints);
            }

            return arrArear;
        }

        /// <summary>
        /// Returns the first match, so if a vertex appears twice, the earlier index is used.
        /// </summary>
        private int GetSplitPointIndex(Vector2 point)
        {
            for (int i = 0; i < CurverPoints.Count; i++)
            {
                if (CGMath.IsZeroVector2(point - CurverPoints[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 判断是否为切割点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsSplitPoint(Vector2 point)
        {
            // Matches under the same CGMath.IsZeroVector2 test that GetSplitPointIndex uses.
            for (int i = 0; i < SplitPoints.Count; i++)
            {
                if (CGMath.IsZeroVector2(point - SplitPoints[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断segment 是否位于该曲线上
        /// </summary>
        /// <param name="seg"></param>
        /// <returns></returns>
        public bool IsSegmentOn(Segment seg)
        {
            // Checks every edge, including the closing edge from the last point back to the first.
            // Segment.Equals ignores direction, so a reversed edge also matches. An empty polygon
            // gives false.
            for (int j = 0; j < CurverPoints.Count; j++)
            {
                int startIdx = j;
                int endIdx = (j + 1) % CurverPoints.Count;

                Segment newSeg = new Segment(new OperationVertex(CurverPoints[startIdx]), new OperationVertex(CurverPoints[endIdx]));
                if (seg.Equals(newSeg))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取该curver 的控制点，用于唯一标示该线段
        /// </summary>
        /// <returns></returns>
        public Vector2 GetControlPoint()
        {
            // The invalid sentinel marks "not set". Once points exist, the first read fixes the
            // value to point 0, so later edits to the points don't move it.
            if (CGMath.IsZeroVector2(m_CtrlPoint - CGMath.INVALID_VECTOR2) && CurverPoints.Count > 0)
            {
                m_CtrlPoint = CurverPoints[0];
            }
            return m_CtrlPoint;
        }

        public void SetControlPoint(Vector2 point)
        {
            m_CtrlPoint = point;
        }

        #region XML 序列化
        public void SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Points are appended to any already held, and get no clockwise check. Their order is
            // the order in the file.
            Vector2 centerPoint;
            MinoLix.DataMgr.XmlWrapper.GetVector2(parent, "CenterPoint", out centerPoint);
            CenterPoint = centerPoint;
            XmlNodeList pointNodeList = parent.SelectNodes("Point");
            for (int j = 0; j < pointNodeList.Count; j++)
            {
                string pointX = MinoLix.DataMgr.XmlWrapper.GetNodeValue(pointNodeList[j], "x");
                string pointY = MinoLix.DataMgr.XmlWrapper.GetNodeValue(pointNodeList[j], "y");
                if (pointX != "" && pointY != "")
                {
                    // float.Parse uses the current culture, so the decimal separator must match
                    // the culture that wrote the file.
                    Vector2 point = new Vector2(float.Parse(pointX), float.Parse(pointY));
                    CurverPoints.Add(point);
                }
                else
                {
                    Debug.LogError("Invalid operation point.");
                }
            }
        }

        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            //write center point
            MinoLix.DataMgr.XmlWrapper.CreateVector2Node(doc, parent, "CenterPoint", CenterPoint);
            // One "Point" node per vertex, in polygon order, after the single CenterPoint node.
            for (int i = 0; i < CurverPoints.Count; i++)
            {
                //write point
                MinoLix.DataMgr.XmlWrapper.CreateVector2Node(doc, parent, "Point", CurverPoints[i]);
            }
        }
        #endregion
    }
}
