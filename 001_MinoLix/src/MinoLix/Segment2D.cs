/*
 * Represents a 2D line segment by its start and end points. It offers the derived quantities
 * direction, normal, length, midpoint and axis-aligned bounds. It also supports copying and a
 * per-endpoint tolerant comparison. ColorSegment2D adds a color to the same two endpoints.
 */
using UnityEngine;

namespace MinoLix
{
    public class Segment2D
    {
        public Vector2 m_vStart = Vector2.zero;   //起点
        public Vector2 m_vEnd  = Vector2.zero;    //终点

        public Segment2D()
        {
            
        }

        public Segment2D( Vector2 vStart , Vector2 vEnd)
        {
            m_vStart = vStart;
            m_vEnd = vEnd;
        }

        //线段方向指向
        public Vector2 Direction()
        {
            // For a zero-length segment, Unity's normalized returns the zero vector.
            return (m_vEnd - m_vStart).normalized;
        }
        //线段单位法线
        public Vector2 GetNormal()
        {
            // The normal is computed from the unit direction, so it follows the segment's
            // start-to-end orientation.
            return CGMath.VectorNormal(Direction());
        }
        //线段长度
        public float GetLength()
        {
            return Vector2.Distance(m_vStart, m_vEnd);
        }
        //线段中心
        public Vector2 GetCenter()
        {
            return (m_vStart + m_vEnd) * 0.5f;
        }
        //线段包围盒
        public Rect GetBound()
        {
            // Minimum and maximum are chosen per axis, so the rectangle is correct whichever
            // endpoint is further left or lower.
            Vector2 max = Vector2.zero, min = Vector2.zero;
            if (m_vStart.x > m_vEnd.x)
            {
                min.x = m_vEnd.x;
                max.x = m_vStart.x;
            }
            else
            {
                min.x = m_vStart.x;
                max.x = m_vEnd.x;
            }

            if (m_vStart.y > m_vEnd.y)
            {
                min.y = m_vEnd.y;
                max.y = m_vStart.y;
            }
            else
            {
                min.y = m_vStart.y;
                max.y = m_vEnd.y;
            }
            // Example: start (3,1), end (1,4) gives min (1,1) and max (3,4), a rectangle at x 1, y
            // 1 with width 2 and height 3.
            var rect = new Rect();
            rect.min = min;
            rect.max = max;
            return rect;
        }
        /// <summary>
        /// Copy is not overridden in ColorSegment2D, so copying one through this method yields a
        /// plain Segment2D without its color.
        /// </summary>
        public Segment2D Copy()
        {
            return new Segment2D(m_vStart,m_vEnd);
        }
        /// <summary>
        /// Start is compared with start and end with end, so the same segment stored in reverse
        /// order does not match.
        /// </summary>
        public bool EqualsWithTolerance( Segment2D seg , float fTolerance = 0.001f)
        {
            if (CGMath.IsZeroVector2( m_vStart - seg.m_vStart , fTolerance ) &&
                CGMath.IsZeroVector2(m_vEnd - seg.m_vEnd, fTolerance))
            {
                return true;
            }
            return false;
        }
    }

    //含有颜色信息的2d线段
    public class ColorSegment2D : Segment2D
    {
        public Color m_Color = Color.white;

        public ColorSegment2D(Segment2D seg, Color color) : base(seg.m_vStart, seg.m_vEnd)
        {
            m_Color = color;
        }

        public ColorSegment2D(Vector2 vStart, Vector2 vEnd, Color color) : base(vStart, vEnd)
        {
            m_Color = color;
        }
    }
}
