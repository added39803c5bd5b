/*
 * Builds the outline polygon and edge list around one segment in the same way as DropCeilLine, but
 * the offset width is passed to Init and the layer is fetched from AreaOperation's current layer
 * on each call. Init gathers end points through GetExtentions, forces the contour clockwise and
 * records the outline edges, and GetDrawData triangulates the polygon once and caches it until the
 * next Init.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections.Generic;
using MinoLix.Game.SceneItem;
using MinoLix.OM;
using MinoLix.Appraisal;
using MinoLix.Game.AreaOpe;
using PritaDex.OM.GPCWrapper;
namespace MinoLix.Game.HouseManager

{
    public class Line : LogicObject
    {
        protected Vector2 m_vStart = Vector2.zero;
        protected Vector2 m_vEnd = Vector2.zero;
        /// <summary>
        /// Starts at 0.03, but each Init replaces it with fWidth before any points are built;
        /// ExtentPoint scales its offset by this value.
        /// </summary>
        protected float m_fLineWidth = 0.03f;
        protected Color m_cLine;
        protected Tristrip m_Tristrip;
        protected Segment m_Segment;
        protected Polygon m_Polygon;
        protected List<Segment2D> m_drawLines = new List<Segment2D>();

        public void Init(Segment segment, float fWidth)
        {
            // Set first because ExtentPoint, reached through GetExtentions, reads the width for
            // the points built below.
            m_fLineWidth = fWidth;
            // Resetting the cache and clearing the line list keep a repeated Init from reusing the
            // old triangulation or adding to the old edges.
            m_Tristrip = null;
            m_drawLines.Clear();
            m_Segment = segment;
            List<Vector2> points = new List<Vector2>();
            List<Vector2> extentions = new List<Vector2>();
            extentions = GetExtentions(segment.GetStart(), segment.GetEnd());
            points.AddRange(extentions);
            List<Vector2> reverseExtentions = new List<Vector2>();
            reverseExtentions = GetExtentions(segment.GetEnd(), segment.GetStart());
            points.AddRange(reverseExtentions);
            if (points.Count > 0)
            {
                m_Polygon = new Polygon();
                m_Polygon.AddContour(new VertexList(points.ToArray()), false);
                // Reversing a counter-clockwise contour keeps the polygon in clockwise order.
                if (!CGMath.IsPolygonInClockOrder(m_Polygon.Contour[0].ToPoints().ToList()))
                {
                    m_Polygon.Contour[0].Reverse();
                }
                // Edges touching the middle point are dropped. Example: with three points index 1
                // is skipped, so edges 0-1 and 1-2 are both dropped and that end adds no edge.
                int ignorLineIndex = extentions.Count / 2;
                for (int i = 1; i < extentions.Count; ++i)
                {
                    int preIndex = i - 1;
                    if (i != ignorLineIndex && preIndex != ignorLineIndex)
                    {
                        Segment2D line = new Segment2D(extentions[preIndex], extentions[i]);
                        m_drawLines.Add(line);
                    }
                }
                ignorLineIndex = reverseExtentions.Count / 2;
                for (int i = 1; i < reverseExtentions.Count; ++i)
                {
                    int preIndex = i - 1;
                    if (i != ignorLineIndex && preIndex != ignorLineIndex)
                    {
                        Segment2D line = new Segment2D(reverseExtentions[preIndex], reverseExtentions[i]);
                        m_drawLines.Add(line);
                    }
                }
                // Joins the two ends into a closed outline, but only when each end has at least
                // two points.
                if (extentions.Count > 1 && reverseExtentions.Count > 1)
                {
                    m_drawLines.Add(new Segment2D(extentions[extentions.Count - 1], reverseExtentions[0]));
                    m_drawLines.Add(new Segment2D(reverseExtentions[reverseExtentions.Count - 1], extentions[0]));
                }
            }
            else
            {
                // No points means no polygon, and GetDrawData then returns an empty tristrip.
                m_Polygon = null;
            }
        }

        protected List<Vector2> GetExtentions(OperationVertex vStart, OperationVertex vEnd)
        {
            // Fetched on every call, so changing the current layer between Init calls changes
            // which intersections are used.
            OperationLayer opLayer = Sington<AreaOperation>.Instance().CurrentLayer;
            List<Vector2> points = new List<Vector2>();
            int linkIndex = vStart.GetLinkedIndex(vEnd);
            // More than one link gives two offset points around the vertex; otherwise the layer's
            // intersections for the link toward vEnd are used.
            if (vStart.GetLinkedCount() > 1)
            {
                List<Vector2> extentPoints = ExtentPoint(vStart, vEnd);
                points.AddRange(extentPoints);
            }
            else
            {
                points.AddRange(opLayer.GetOpVertexIntersections(vStart, linkIndex));
            }
            return points;
        }
        protected List<Vector2> ExtentPoint(OperationVertex source, OperationVertex link)
        {
            Vector2 normal = CGMath.VectorNormal(link - source);
            // The two points are placed symmetrically about source, using the VectorNormal result
            // scaled by the width last set by Init.
            Vector2 xy0 = normal * m_fLineWidth;
            List<Vector2> points = new List<Vector2>();
            points.Add(source.GetVector() + xy0);
            points.Add(source.GetVector() - xy0);
            return points;
        }
        public Tristrip GetDrawData()
        {
            // Triangulates at most once per Init and returns the cached object after that.
            if (m_Tristrip == null)
            {
                m_Tristrip = m_Polygon != null ? m_Polygon.ToTristrip() : new Tristrip();
            }
            return m_Tristrip;
        }
        public Segment GetSegment()
        {
            return m_Segment;
        }
        public Polygon GetPolygon()
        {
            return m_Polygon;
        }
    }
}
