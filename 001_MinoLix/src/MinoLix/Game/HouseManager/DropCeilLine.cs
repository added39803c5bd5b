/*
 * Builds a drawable outline around one segment of an operation layer, for an object owned by a
 * room. Init gathers points at both ends of the segment through GetExtentions and turns them into
 * one clockwise polygon and a list of outline segments. GetDrawData then triangulates that polygon
 * on first request and caches the result until the next Init. Init must run before the draw
 * methods, and GetExtentions depends on the layer Init stores.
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
    public class DropCeilLine : LogicObject
    {
        protected Vector2 m_vStart = Vector2.zero;
        protected Vector2 m_vEnd = Vector2.zero;
        /// <summary>
        /// Exposed only through Width; the outline offset in GetExtentions uses its own fixed 0.02
        /// instead.
        /// </summary>
        protected float m_fLineWidth;
        protected Color m_cLine;
        protected Tristrip m_Tristrip;
        protected Segment m_Segment;
        protected Polygon m_Polygon;
        protected List<Segment2D> m_drawLines = new List<Segment2D>();
        protected OperationLayer m_Layer;

        public DropCeilLine(Room room)
        {
            m_Owner = room;
        }

        public void Init(Segment segment, OperationLayer layer)
        {
            // Dropping the cached tristrip makes GetDrawData rebuild from the new polygon, and
            // clearing the line list stops repeated Init calls from piling up segments.
            m_Tristrip = null;
            m_drawLines.Clear();
            // Stored before GetExtentions runs, because its single-link branch queries this layer.
            m_Layer = layer;
            m_Segment = segment;
            List<Vector2> points = new List<Vector2>();
            List<Vector2> extentions = new List<Vector2>();
            extentions = GetExtentions(segment.GetStart(), segment.GetEnd());
            points.AddRange(extentions);
            List<Vector2> reverseExtentions = new List<Vector2>();
            // The reverse call collects the points at the segment's end vertex, looking back
            // toward the start, so the two lists together surround the segment.
            reverseExtentions = GetExtentions(segment.GetEnd(), segment.GetStart());
            points.AddRange(reverseExtentions);
            if (points.Count > 0)
            {
                m_Polygon = new Polygon();
                m_Polygon.AddContour(new VertexList(points.ToArray()), false);
                // A counter-clockwise contour is reversed, so the polygon is clockwise whatever
                // order the end points arrived in.
                if (!CGMath.IsPolygonInClockOrder(m_Polygon.Contour[0].ToPoints().ToList()))
                {
                    m_Polygon.Contour[0].Reverse();
                }
                // Edges touching the middle point of each end's list are skipped. Example: with
                // four points index 2 is skipped, so of edges 0-1, 1-2 and 2-3 only 0-1 is kept;
                // with two points index 1 is skipped and that end adds no edge.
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
                // The closing edges join the last point of each end to the first point of the
                // other, and they are added only when both ends have at least two points.
                if (extentions.Count > 1 && reverseExtentions.Count > 1)
                {
                    m_drawLines.Add(new Segment2D(extentions[extentions.Count - 1], reverseExtentions[0]));
                    m_drawLines.Add(new Segment2D(reverseExtentions[reverseExtentions.Count - 1], extentions[0]));
                }
            }
            else
            {
                // With no points at either end there is no polygon, and GetDrawData then returns
                // an empty tristrip.
                m_Polygon = null;
            }
        }
        protected List<Vector2> GetExtentions(OperationVertex vStart, OperationVertex vEnd)
        {
            List<Vector2> points = new List<Vector2>();
            // Identifies which link of vStart leads to vEnd; only the layer query below uses it.
            int linkIndex = vStart.GetLinkedIndex(vEnd);
            // A vertex with more than one link gets two points offset by 0.02 on either side of
            // it; a vertex with one link or none takes its points from the layer's intersections
            // for that link instead.
            if (vStart.GetLinkedCount() > 1)
            {

                List<Vector2> extentPoints = ExtentPoint(vStart, vEnd, 0.02f);
                points.AddRange(extentPoints);
            }
            else
            {
                points.AddRange(m_Layer.GetOpVertexIntersections(vStart, linkIndex));
            }
            return points;
        }
        protected List<Vector2> ExtentPoint(OperationVertex source, OperationVertex link, float fWidth)
        {
            // The two points sit on opposite sides of source, offset by the vector VectorNormal
            // returns for link - source, scaled by fWidth.
            Vector2 normal = CGMath.VectorNormal(link - source);
            Vector2 xy0 = normal * fWidth;
            List<Vector2> points = new List<Vector2>();
            points.Add(source.GetVector() + xy0);
            points.Add(source.GetVector() - xy0);
            return points;
        }
        public Tristrip GetDrawData()
        {
            // The triangulation runs once per Init; later calls return the same cached object.
            if (m_Tristrip == null)
            {
                m_Tristrip = m_Polygon != null ? m_Polygon.ToTristrip() : new Tristrip();
            }
            return m_Tristrip;
        }
        /// <summary>
        /// Returns the live list, so the next Init also clears the list a caller is holding.
        /// </summary>
        public List<Segment2D> GetDrawLines() { return m_drawLines; }
        public float Width
        {
            get { return m_fLineWidth; }
            set { m_fLineWidth = value; }
        }
        public Color LineColor
        {
            get { return m_cLine; }
            set { m_cLine = value; }
        }
        public Vector2 Start
        {
            get { return m_vStart; }
        }
        public Vector2 End
        {
            get { return m_vEnd; }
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
