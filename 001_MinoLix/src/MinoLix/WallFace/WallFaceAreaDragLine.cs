/*
 * Builds the shape used to draw and pick one draggable wall-face line. Init takes a segment and
 * widens it into a four-corner rectangle of total width m_fLineWidth, stored clockwise as a
 * single-contour polygon. GetDrawData triangulates that polygon on first use and caches the result
 * until the next Init, and GetPoints returns the corners.
 */
using PritaDex.OM.GPCWrapper;
using MinoLix.OM;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix.WallFace
{
    /// <summary>
    /// 艺术墙可拖拽的线
    /// </summary>
    public class WallFaceAreaDragLine
    {
        protected Tristrip m_Tristrip;
        protected Segment m_Segment;
        protected Polygon m_Polygon;
        /// <summary>
        /// Full width of the rectangle, half of it on each side of the segment; the constructor
        /// replaces the 0.03 default.
        /// </summary>
        protected float m_fLineWidth = 0.03f;

        public WallFaceAreaDragLine(float fWidth)
        {
            m_fLineWidth = fWidth;
        }

        /// <summary>
        /// 初始化可拖拽区域
        /// </summary>
        /// <param name="segment">线段(从wall上的线段中获取)</param>
        public void Init(Segment segment)
        {
            // Clears the cached strip so that GetDrawData rebuilds it from the new segment.
            m_Tristrip = null;
            m_Polygon = null;

            m_Segment = segment;
            List<UnityEngine.Vector2> temp = GetLineExtention();
            if (temp.Count > 0)
            {
                if (!CGMath.IsPolygonInClockOrder(temp))
                {
                    temp.Reverse();
                }
                m_Polygon = new Polygon();
                m_Polygon.AddContour(new VertexList(temp.ToArray()), false);
            }
        }

        /// <summary>
        /// 获取线的外边框数据
        /// </summary>
        /// <returns></returns>
        protected List<UnityEngine.Vector2> GetLineExtention()
        {
            List<UnityEngine.Vector2> polygon = new List<UnityEngine.Vector2>();
            UnityEngine.Vector2 v0 = m_Segment.GetStart().GetVector();
            UnityEngine.Vector2 v1 = m_Segment.GetEnd().GetVector();
            // Offset of half the width along the normal. With a width of 0.03, each corner lies
            // 0.015 from the segment, and the corners go v0-o, v0+o, v1+o, v1-o around the
            // rectangle.
            UnityEngine.Vector2 vOffset = m_Segment.GetNormal() * m_fLineWidth * 0.5f;

            polygon.Add(v0 - vOffset);
            polygon.Add(v0 + vOffset);
            polygon.Add(v1 + vOffset);
            polygon.Add(v1 - vOffset);

            return polygon;
        }

        /// <summary>
        /// 获取用于显示的绘制数据
        /// </summary>
        /// <returns></returns>
        public Tristrip GetDrawData()
        {
            if (m_Tristrip == null)
            {
                // Without Init, an empty Tristrip is returned and cached.
                m_Tristrip = (m_Polygon != null) ? m_Polygon.ToTristrip() : new Tristrip();
            }
            return m_Tristrip;
        }

        /// <summary>
        /// 获取四个点
        /// </summary>
        /// <returns></returns>
        public List<UnityEngine.Vector2> GetPoints()
        {
            // Requires Init to have run; returns the clockwise corners of the only contour.
            return m_Polygon.GetContour(0).ToList();
        }

        /// <summary>
        /// 获取拖动的线段
        /// </summary>
        /// <returns></returns>
        public Segment GetSegment()
        {
            return m_Segment;
        }
    }
}
