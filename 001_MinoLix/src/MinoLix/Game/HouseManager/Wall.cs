/*
 * Builds and keeps the geometry of a wall that sits on one segment of its floor's operation layer,
 * along with the wall's height, its main or special flag and the material and room of each face.
 * Init collects the offset points at both ends of the segment. For a curved segment it splices
 * those points into the arc outline. It then stores a clockwise polygon, its area and its outline
 * lines, and a tristrip built from the polygon later on request. Face records are keyed by normal.
 * Init unmarks them, AddFace, ChangeFaceMateiral and SerializeIn mark them, and RemoveUnusedFace
 * then drops the ones nobody marked. XML save and load, and the thickness and length edits, go
 * through the floor's layer and the OpVertexManager singleton, and listeners are told about each
 * change.
 */
using MinoLix.DataMgr;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;
using PritaDex.OM.GPCWrapper;
using MinoLix.OM;
using MinoLix.UIMgr;
using PritaDex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// m_Owner must be a Floor: the constructor reads the floor's height, and Init, GetExtentions
    /// and the serializers cast the owner to Floor.
    /// </summary>
    public class Wall : LogicObject
    {
        /// <summary>
        /// Set by Init or SerializeIn. Init sets it to null when the owner floor has no operation
        /// layer. GetThickness, GetLength, SerializeOut and the face methods dereference it without
        /// a check.
        /// </summary>
        protected Segment m_Segment = null;
        /// <summary>
        /// Main and special are kept exclusive by the setters: SetMainWall always clears special,
        /// and SetSpecialWall(true) clears main.
        /// </summary>
        protected bool m_bMainWall = false;
        protected bool m_bSpecialWall = false;
        /// <summary>
        /// Area of the contour, computed when Init builds a polygon. Init does not reset it on the
        /// paths that build no polygon, so it keeps its earlier value there.
        /// </summary>
        protected float m_fAcreage = 0.0f;
        /// <summary>
        /// Replaced by the owner floor's height in the constructor. Later changed only through
        /// SetHeight.
        /// </summary>
        protected float m_fHeight = DefaultProperty.MIN_FLOOR_HEIGHT;
        /// <summary>
        /// The wall outline as one contour that Init puts in clockwise order. When it is null,
        /// IsValid reports false and GetDrawData returns an empty strip.
        /// </summary>
        protected Polygon m_Polygon = null;
        /// <summary>
        /// Cache for GetDrawData. Init clears it, so the strip is rebuilt from the new polygon on
        /// the next request.
        /// </summary>
        protected Tristrip m_Tristrip = null;
        /// <summary>
        /// Thickness read just before TrySetThickness changes the segment.
        /// UpdateWallHolesByThickness divides by it to get the hole scale factor.
        /// </summary>
        private float m_fThicknessBeforeChange = 0.0f;

        /// <summary>
        /// Outline edges to draw. For a straight segment, edges touching either segment endpoint
        /// are left out. For a curved segment, every contour edge is kept.
        /// </summary>
        protected List<Segment2D> m_drawLines = new List<Segment2D>();
        /// <summary>
        /// One record per face normal, holding material, owning room and the mapped mark that
        /// RemoveUnusedFace tests.
        /// </summary>
        protected List<FaceInfo> m_Faces = new List<FaceInfo>();
        protected List<Vector2> m_BezierCurverCtrlPoints = new List<Vector2>();
        /// <summary>
        /// For a straight segment, Init sets this pair to one start-side point and one end-side
        /// point that run parallel to the segment and span its length. If no pair qualifies, or the
        /// segment is curved, the earlier values stay.
        /// </summary>
        private Vector2 m_vInterStart = Vector2.zero;
        public Vector2 InterStart
        {
            get
            {
                return m_vInterStart;
            }
        }
        private Vector2 m_vInterEnd = Vector2.zero;
        public Vector2 InterEnd
        {
            get
            {
                return m_vInterEnd;
            }
        }
        /// <summary>
        /// Tolerance used by Init when comparing a candidate pair's distance with the segment
        /// length and when testing its cross product for zero.
        /// </summary>
        public const float PRECISION = 0.000001f;

        /// <summary>
        /// The wall takes the floor's current height. The constructor builds no geometry; Init must
        /// be called with a segment for that.
        /// </summary>
        public Wall(Floor floor)
        {
            m_Owner = floor;
            m_fHeight = floor.GetHeight();
        }

        /// <summary>
        /// Rebuilds all derived geometry from the segment and the neighbouring walls' offset
        /// points. The order is: discard old derived data, gather the end points, splice them into
        /// a contour, make it clockwise, then compute area and draw lines.
        /// </summary>
        public void Init(Segment segment)
        {
            // The tristrip cache, the old outline and the face marks are cleared first. After
            // this, only faces that are marked again survive RemoveUnusedFace.
            m_Tristrip = null;
            m_drawLines.Clear();
            ResetFaces();

            Floor pFloor = Cast<Floor>(m_Owner);
            OperationLayer workLayer = pFloor.OpLayer;
            // Without an operation layer no offset points can be found, so segment and polygon are
            // cleared and IsValid returns false.
            if (workLayer == null)
            {
                m_Segment = null;
                m_Polygon = null;
                return;
            }

            m_Segment = segment;
            List<Vector2> points = new List<Vector2>();
            // Only the Normal and Curver struct types are handled; for any other type the switch
            // builds nothing.
            switch (segment.StructType)
            {
                case SegmentStructType.Normal:
                    List<Vector2> startPoints = new List<Vector2>();
                    // The start vertex's points come first and the end vertex's points after them,
                    // so the concatenation runs around the wall as one closed loop.
                    startPoints = GetExtentions(segment.GetStart(), segment.GetEnd());
                    points.AddRange(startPoints);
                    List<Vector2> endPoints = new List<Vector2>();
                    endPoints = GetExtentions(segment.GetEnd(), segment.GetStart());
                    points.AddRange(endPoints);

                    // Pairs each start-side point with each end-side point. The loop does not
                    // break, so the last qualifying pair in loop order is the one kept.
                    for(int i = 0; i < startPoints.Count; ++i)
                    {
                        for(int j = 0; j < endPoints.Count; ++j)
                        {
                            // The cross product of the two unit directions is near zero only when
                            // the candidate pair runs parallel to the segment.
                            float fRet = CGMath.VectorCross((endPoints[j] - startPoints[i]).normalized, (m_Segment.GetStart().GetVector() - m_Segment.GetEnd().GetVector()).normalized);
                            // Example: segment (0,0)–(4,0), start points (0,0.1),(0,-0.1), end
                            // points (4,0.1),(4,-0.1). The pair (0,0.1)–(4,0.1) has distance 4 and
                            // cross 0, so it passes. The pair (0,0.1)–(4,-0.1) has distance about
                            // 4.005, exceeding the length by more than PRECISION, so it fails. The
                            // final kept pair is (0,-0.1)–(4,-0.1).
                            if( Vector2.Distance(startPoints[i], endPoints[j]) - Vector2.Distance(m_Segment.GetStart().GetVector(), m_Segment.GetEnd().GetVector()) <= PRECISION &&
                                Mathf.Abs(fRet) <= PRECISION)
                            {
                                m_vInterStart = startPoints[i];
                                m_vInterEnd = endPoints[j];
                            }
                        }
                    }

                    if (points.Count > 0)
                    {
                        m_Polygon = new Polygon();
                        m_Polygon.AddContour(new VertexList(points.ToArray()), false);

                        // Reversing here gives a clockwise winding whatever order the offset
                        // points arrived in. Area and the normals from edge directions then follow
                        // one winding.
                        if (!CGMath.IsPolygonInClockOrder(m_Polygon.Contour[0].ToPoints().ToList<Vector2>()))
                        {
                            m_Polygon.Contour[0].Reverse();
                        }

                        m_fAcreage = CGMath.PolyArea(m_Polygon.GetContour(0));
                        // Walks the points list rather than the possibly reversed contour,
                        // including the wrap-around edge from the last point to the first.
                        for(int i = 0; i < points.Count; ++i)
                        {
                            int j = (i + 1) % points.Count;
                            // An edge with an end within 0.0001 of a segment endpoint passes
                            // through a vertex centre, where GetExtentions inserted a corner. Such
                            // edges are not drawn as wall outline.
                            if( CGMath.IsZeroVector2(points[i] - m_Segment.GetStart().GetVector(), 0.0001f) ||
                                CGMath.IsZeroVector2(points[i] - m_Segment.GetEnd().GetVector(), 0.0001f) ||
                                CGMath.IsZeroVector2(points[j] - m_Segment.GetStart().GetVector(), 0.0001f) ||
                                CGMath.IsZeroVector2(points[j] - m_Segment.GetEnd().GetVector(), 0.0001f) )
                            {
                                continue;
                            }

                            Segment2D newDrawLine = new Segment2D(points[i], points[j]);
                            m_drawLines.Add(newDrawLine);
                        }
                    }
                    else
                    {
                        m_Polygon = null;
                    }
                    break;
                // A curved segment supplies its own offset outline (extLst) and arc points. The
                // end offset points from the neighbouring walls replace the arc-outline points
                // near each end.
                case SegmentStructType.Curver:
                    bool bRet = false;
                    List<Vector2> extLst = segment.GetCirclePartExtentionPoints();
                    List<Vector2> arcLst = segment.GetCirclePartPoints(out bRet);
                    List<Vector2> startLst = new List<Vector2>();
                    startLst = GetExtentions(segment.GetStart(), segment.GetEnd());
                    List<Vector2> endLst = new List<Vector2>();
                    endLst = GetExtentions(segment.GetEnd(), segment.GetStart());

                    // GetExtentionIndex searches only the first itemCount entries, half of the
                    // offset outline, and the tail trim below removes entries up to that same
                    // bound.
                    int itemCount = extLst.Count / 2;

                    // Decides which end is spliced at the tail of the first half and which at the
                    // front. If the arc starts at the segment start (within 0.01), end points go
                    // to the tail and start points to the front; otherwise the roles swap.
                    if(CGMath.IsZeroVector2(arcLst[0] - segment.GetStart().GetVector(), 0.01f))
                    {
                        // Only counts of 2 or 3 points per end are spliced. For any other count,
                        // extLst is used as the segment returned it.
                        if( startLst.Count == 2 &&
                            endLst.Count == 2)
                        {
                            int idx = 0, idx2 = 0;
                            // The list's winding decides which point is searched from the front
                            // half and which from the back half of the first itemCount entries.
                            if(CGMath.IsPolygonInClockOrder(extLst))
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], false);
                                // A search result of 0 is replaced by a default: 1 for a forward
                                // search, itemCount-1 for a backward one. A genuine match at index
                                // 0 is replaced the same way.
                                idx2 = 0 == idx2 ? itemCount - 1 : idx2;
                                idx = 0 == idx ? 1 : idx;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], true);
                                idx2 = 0 == idx2 ? 1 : idx2;
                                idx = 0 == idx ? itemCount - 1 : idx;
                            }

                            // The tail is trimmed before the front so idx2 still points into the
                            // unshifted list. Example: itemCount 6, 12 entries, idx 1, idx2 4.
                            // Removing 4..5 and inserting two end points keeps 12 entries.
                            // Removing 0..1 leaves 10, and adding startLst[1] in front and
                            // startLst[0] at the back gives 12 again.
                            extLst.RemoveRange(idx2, itemCount - idx2);
                            extLst.Insert(idx2, endLst[0]);
                            extLst.Insert(idx2 + 1, endLst[1]);

                            // Removes entries 0..idx. The start points then close the loop: one at
                            // the front and the rest appended at the back, so the last and first
                            // entries meet at the start end.
                            extLst.RemoveRange(0, idx + 1);
                            extLst.Insert(0, startLst[1]);
                            extLst.Add(startLst[0]);
                        }
                        else if (startLst.Count == 3 &&
                                    endLst.Count == 2)
                        {
                            int idx = 0, idx2 = 0;
                            if (CGMath.IsPolygonInClockOrder(extLst))
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], false);
                                idx2 = 0 == idx2 ? itemCount - 1: idx2;
                                idx = 0 == idx ? 1 : idx;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], true);
                                idx2 = 0 == idx2 ? 1 : idx2;
                                idx = 0 == idx ? itemCount - 1 : idx;
                            }

                            extLst.RemoveRange(idx2, itemCount - idx2);
                            extLst.Insert(idx2, endLst[0]);
                            extLst.Insert(idx2 + 1, endLst[1]);

                            extLst.RemoveRange(0, idx + 1);
                            extLst.Insert(0, startLst[2]);
                            extLst.Add(startLst[0]);
                            extLst.Add(startLst[1]);
                        }
                        else if (startLst.Count == 2 &&
                                    endLst.Count == 3)
                        {
                            int idx = 0, idx2 = 0;
                            if (CGMath.IsPolygonInClockOrder(extLst))
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], false);
                                idx2 = 0 == idx2 ? itemCount - 1 : idx2;
                                idx = 0 == idx ? 1 : idx;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], true);
                                idx2 = 0 == idx2 ? 1 : idx2;
                                idx = 0 == idx ? itemCount - 1 : idx;
                            }

                            extLst.RemoveRange(idx2, itemCount - idx2);
                            extLst.Insert(idx2, endLst[0]);
                            extLst.Insert(idx2 + 1, endLst[1]);
                            extLst.Insert(idx2 + 2, endLst[2]);

                            extLst.RemoveRange(0, idx + 1);
                            extLst.Insert(0, startLst[1]);
                            extLst.Add(startLst[0]);
                        }
                        else if (startLst.Count == 3 &&
                                    endLst.Count == 3)
                        {
                            int idx = 0, idx2 = 0;
                            if (CGMath.IsPolygonInClockOrder(extLst))
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], false);
                                idx2 = 0 == idx2 ? itemCount - 1 : idx2;
                                idx = 0 == idx ? 1 : idx;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[1], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[0], true);
                                idx2 = 0 == idx2 ? 1 : idx2;
                                idx = 0 == idx ? itemCount - 1 : idx;
                            }

                            extLst.RemoveRange(idx2, itemCount - idx2);
                            extLst.Insert(idx2, endLst[0]);
                            extLst.Insert(idx2 + 1, endLst[1]);
                            extLst.Insert(idx2 + 2, endLst[2]);

                            extLst.RemoveRange(0, idx + 1);
                            extLst.Insert(0, startLst[2]);
                            extLst.Add(startLst[0]);
                            extLst.Add(startLst[1]);
                        }
                    }
                    else
                    {
                        // Mirror of the branch above: start points are spliced at the cut found
                        // with startLst[0], and end points at the front cut found with endLst[1].
                        if (startLst.Count == 2 &&
                            endLst.Count == 2)
                        {
                            int idx = 0, idx2 = 0;
                            if (CGMath.IsPolygonInClockOrder(extLst))
                            {
                                // The search directions are the reverse of the arc-starts-at-start
                                // case, and so are the fallback values for a 0 result.
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], true);
                                idx = 0 == idx ? itemCount - 1 : idx;
                                idx2 = 0 == idx2 ? 1 : idx2;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], false);
                                idx = 0 == idx ? 1 : idx;
                                idx2 = 0 == idx2 ? itemCount - 1 : idx2;
                            }

                            // Example: itemCount 6, idx 3, idx2 1. Removing 3..5 and inserting the
                            // two start points leaves 11 entries. Removing 0..1 leaves 9, then
                            // endLst[1] goes in front and endLst[0] at the back.
                            extLst.RemoveRange(idx, itemCount - idx);
                            extLst.Insert(idx, startLst[0]);
                            extLst.Insert(idx + 1, startLst[1]);

                            extLst.RemoveRange(0, idx2 + 1);
                            extLst.Insert(0, endLst[1]);
                            extLst.Add(endLst[0]);
                        }
                        else if (endLst.Count == 3 &&
                                    startLst.Count == 2)
                        {
                            int idx = 0, idx2 = 0;
                            if (CGMath.IsPolygonInClockOrder(extLst))
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], true);
                                idx = 0 == idx ? itemCount - 1 : idx;
                                idx2 = 0 == idx2 ? 1 : idx2;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], false);
                                idx = 0 == idx ? 1 : idx;
                                idx2 = 0 == idx2 ? itemCount - 1 : idx2;
                            }

                            extLst.RemoveRange(idx, itemCount - idx);
                            extLst.Insert(idx, startLst[0]);
                            extLst.Insert(idx + 1, startLst[1]);

                            extLst.RemoveRange(0, idx2 + 1);
                            // With three end points, endLst[2] leads the list and endLst[0] and
                            // endLst[1] close it.
                            extLst.Insert(0, endLst[2]);
                            extLst.Add(endLst[0]);
                            extLst.Add(endLst[1]);
                        }
                        else if (endLst.Count == 2 &&
                                    startLst.Count == 3)
                        {
                            int idx = 0, idx2 = 0;
                            if (CGMath.IsPolygonInClockOrder(extLst))
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], true);
                                idx = 0 == idx ? itemCount - 1 : idx;
                                idx2 = 0 == idx2 ? 1 : idx2;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], false);
                                idx = 0 == idx ? 1 : idx;
                                idx2 = 0 == idx2 ? itemCount - 1 : idx2;
                            }


                            extLst.RemoveRange(idx, itemCount - idx);
                            extLst.Insert(idx, startLst[0]);
                            extLst.Insert(idx + 1, startLst[1]);
                            extLst.Insert(idx + 2, startLst[2]);

                            extLst.RemoveRange(0, idx2 + 1);
                            extLst.Insert(0, endLst[1]);
                            extLst.Add(endLst[0]);
                        }
                        else if (startLst.Count == 3 &&
                                    endLst.Count == 3)
                        {
                            int idx = 0, idx2 = 0;
                            if (CGMath.IsPolygonInClockOrder(extLst))
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], false);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], true);
                                idx = 0 == idx ? itemCount - 1 : idx;
                                idx2 = 0 == idx2 ? 1 : idx2;
                            }
                            else
                            {
                                idx = GetExtentionIndex(extLst, itemCount, startLst[0], true);
                                idx2 = GetExtentionIndex(extLst, itemCount, endLst[1], false);
                                idx = 0 == idx ? 1 : idx;
                                idx2 = 0 == idx2 ? itemCount - 1 : idx2;
                            }

                            extLst.RemoveRange(idx, itemCount - idx);
                            extLst.Insert(idx, startLst[0]);
                            extLst.Insert(idx + 1, startLst[1]);
                            extLst.Insert(idx + 2, startLst[2]);

                            extLst.RemoveRange(0, idx2 + 1);
                            extLst.Insert(0, endLst[2]);
                            extLst.Add(endLst[0]);
                            extLst.Add(endLst[1]);
                        }
                    }

                    // Unlike the straight case, every edge of the spliced list, including the
                    // wrap-around one, becomes a draw line.
                    if (extLst.Count > 0)
                    {
                        m_Polygon = new Polygon();
                        m_Polygon.AddContour(new VertexList(extLst.ToArray()), false);
                        if (!CGMath.IsPolygonInClockOrder(m_Polygon.Contour[0].ToPoints().ToList<Vector2>()))
                        {
                            m_Polygon.Contour[0].Reverse();
                        }

                        m_fAcreage = CGMath.PolyArea(m_Polygon.GetContour(0));
                        for(int i = 0; i < extLst.Count; ++i)
                        {
                            int j = (i + 1) % extLst.Count;
                            Segment2D newDrawLine = new Segment2D(extLst[i], extLst[j]);
                            m_drawLines.Add(newDrawLine);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns 0 when no edge matches, so the caller cannot tell "not found" from a match at 0.
        /// Example: count 6 scans edges starting at 0, 1, 2 forward, or ending at 5, 4, 3 backward.
        /// </summary>
        int GetExtentionIndex(List<Vector2> vLst, int count, Vector2 projectPoint, bool isOrder = true)
        {
            int iRet = 0;
            if(isOrder)
            {
                // Forward search: the first edge (i, i+1) in the front half of the first count
                // entries whose segment holds the projection of projectPoint (within 0.003) gives
                // i.
                for (int i = 0; i < count / 2; ++i)
                {
                    int j = i + 1;

                    Vector2 vDir = (vLst[j] - vLst[i]).normalized;
                    Vector2 projPt = CGMath.ProjectPointToLine(vLst[i], vDir, projectPoint);
                    if (CGMath.IsPointOnSegment(vLst[i], vLst[j], projPt, 0.003f))
                    {
                        iRet = i;
                        break;
                    }
                }
            }
            else
            {
                // Backward search: scans edge (i-1, i) from the end of the first count entries
                // down to count/2, and returns the edge's higher index i.
                for (int i = count - 1; i >= count / 2; --i)
                {
                    int j = i - 1;

                    Vector2 vDir = (vLst[i] - vLst[j]).normalized;
                    Vector2 projPt = CGMath.ProjectPointToLine(vLst[j], vDir, projectPoint);
                    if (CGMath.IsPointOnSegment(vLst[j], vLst[i], projPt, 0.003f))
                    {
                        iRet = i;
                        break;
                    }
                }
            }
           
            return iRet;
        }

        /// <summary>
        /// A wall is usable only with a live, valid segment and a built polygon, which Init does
        /// not produce without an operation layer.
        /// </summary>
        public bool IsValid()
        {
            if(null == m_Segment || 
                m_Segment.IsDelete() || 
                !m_Segment.IsValid() || 
                null == m_Polygon)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only for a wall with a segment that is not part of a closed ring. A wall without a
        /// segment counts as not single.
        /// </summary>
        public bool IsSingle()
        {
            if(null == m_Segment || m_Segment.IsInClosedRing())
            {
                return false;
            }

            return true;
        }

        public Segment GetSegment()
        {
            return m_Segment;
        }

        public Polygon GetPolygon()
        {
            return m_Polygon;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the wall's own list.
        /// </summary>
        public List<Vector2> GetBezierCurverCtrlPoints()
        {
            List<Vector2> lst = new List<Vector2>();
            lst.AddRange(m_BezierCurverCtrlPoints);
            return lst;
        }

        /// <summary>
        /// Built once per Init. When there is no polygon, an empty strip is cached and returned
        /// until the next Init.
        /// </summary>
        public Tristrip GetDrawData()
        {
            if (null == m_Tristrip)
            {
                m_Tristrip = null != m_Polygon ? m_Polygon.ToTristrip() : new Tristrip();
            }
            return m_Tristrip;
        }

        /// <summary>
        /// Returns the wall's own list; changes made by the caller change the wall's outline.
        /// </summary>
        public List<Segment2D> GetDrawLines()
        {
            return m_drawLines;
        }

        /// <summary>
        /// Setting main to either value also clears the special flag.
        /// </summary>
        public void SetMainWall(bool bMainWall)
        {
            m_bMainWall = bMainWall;
            m_bSpecialWall = false;
        }

        public bool IsMain()
        {
            return m_bMainWall;
        }

        /// <summary>
        /// Clearing special leaves the main flag as it was; only setting it clears main.
        /// </summary>
        public void SetSpecialWall(bool bSpecial)
        {
            m_bSpecialWall = bSpecial;
            if (m_bSpecialWall)
            {
                m_bMainWall = false;
            }
        }

        public bool IsSpecial()
        {
            return m_bSpecialWall;
        }

        public float GetHeight()
        {
            return m_fHeight;
        }

        /// <summary>
        /// Passes isDirty true, so the house is also asked to recreate its geometry.
        /// </summary>
        public void SetFloorHeight()
        {
            float floorHeight = GetOwner<Floor>().GetHeight();
            SetHeight(floorHeight, true);
        }

        /// <summary>
        /// The house is always told MarkDirty with isDirty, a recreate is requested only when
        /// isDirty is true, and WallHeightChanged is sent even if the height did not change.
        /// </summary>
        public void SetHeight(float height, bool isDirty = true)
        {
            m_fHeight = height;
            Sington<House>.Instance().MarkDirty(isDirty);
            if (isDirty)
                Sington<House>.Instance().MarkRecreate();
            Notify(new WallHeightChanged());
        }

        /// <summary>
        /// Only a special wall keeps its own height; any other wall ignores fHeight and takes the
        /// floor height.
        /// </summary>
        public void SetSpecialHeight(float fHeight)
        {
            if (IsSpecial())
            {
                SetHeight(fHeight);
            }
            else
            {
                SetFloorHeight();
            }
        }

        /// <summary>
        /// Thickness is the segment's extent, the value ThickeningSegment changes.
        /// </summary>
        public float GetThickness()
        {
            return m_Segment.GetExtent();
        }

        /// <summary>
        /// Measured from the two endpoint vertices alone.
        /// </summary>
        public float GetLength()
        {
            return CGMath.VectorSize(m_Segment.GetEnd() - m_Segment.GetStart());
        }

        public float GetAcreage()
        {
            return m_fAcreage;
        }

        /// <summary>
        /// True when both points lie on one and the same contour edge within 0.001. Example: on the
        /// edge (0,0)–(4,0), the points (1,0) and (3,0) give true, while (1,0) and (4,1) do not.
        /// </summary>
        public bool Contains(Vector2 vStart, Vector2 vEnd)
        {
            Vector2[] contour = m_Polygon.GetContour(0);

            if (null == contour)
            {
                return false;
            }

            for (int i = 0; i < contour.Length; ++i)
            {
                int j = (i + 1) % contour.Length;
                if (CGMath.IsPointOnSegment(contour[i], contour[j], vStart, 0.001f) &&
                    CGMath.IsPointOnSegment(contour[i], contour[j], vEnd, 0.001f))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Meant to follow Init plus the AddFace or material calls that re-mark faces. Calling it
        /// right after Init with no re-marking removes every face.
        /// </summary>
        public void RemoveUnusedFace()
        {
            m_Faces.RemoveAll(delegate (FaceInfo info)
            {
                return !info.m_bMapped;
            });
        }

        /// <summary>
        /// Returns the offset points around vStart for the link toward vEnd. With several links it
        /// joins the intersections for this link and the previous one and may add the vertex itself
        /// as a corner.
        /// </summary>
        protected List<Vector2> GetExtentions(OperationVertex vStart, OperationVertex vEnd)
        {
            Floor pFloor = Cast<Floor>(m_Owner);
            OperationLayer workLayer = pFloor.OpLayer;
            List<Vector2> extLst = new List<Vector2>();
            int index = vStart.GetLinkedIndex(vEnd);
            int count = vStart.GetLinkedCount();
            if (count > 1)
            {
                // The previous link index wraps around. Example: 3 links and index 0 give index2
                // 2.
                int index2 = index < 1 ? count - 1 : index - 1;
                List<Vector2> extLst1 = workLayer.GetOpVertexIntersections(vStart, index);
                AdjustPoints(extLst1, vStart.GetVector());
                extLst.AddRange(extLst1);

                // Remembers where the first group ends so a corner point can be inserted between
                // the two groups.
                int nCntBreak = extLst.Count;

                Vector2 vAIntersectOther = (vStart.GetVector() - extLst1[extLst1.Count - 1]).normalized;

                List<Vector2> extLst2 = workLayer.GetOpVertexIntersections(vStart, index2);
                AdjustPoints(extLst2, vStart.GetVector());
                extLst.AddRange(extLst2);

                Vector2 vAIntersectOtherNext = (extLst2[0] - vStart.GetVector()).normalized;

                // A non-zero cross product means the direction coming in from the first group's
                // last point and the one leaving toward the second group's first point turn at the
                // vertex. The vertex is then inserted as a corner; when they are collinear it is
                // not.
                float fRet = CGMath.VectorCross(vAIntersectOther, vAIntersectOtherNext);
                if (!CGMath.IsZeroFloat(fRet, 0.0001f))
                {
                    extLst.Insert(nCntBreak, vStart.GetVector());
                }
            }
            else
            {
                // With one link, the intersections are used as returned, without AdjustPoints or a
                // corner.
                extLst.AddRange(workLayer.GetOpVertexIntersections(vStart, index));
            }
            
            return extLst; 
        }

        /// <summary>
        /// Only acts on exactly two points whose joining line is perpendicular to the wall
        /// direction (dot product within 0.0001 of zero). It removes at most one of them: the first
        /// found farther from testPoint than half the thickness plus 0.001.
        /// </summary>
        protected void AdjustPoints(List<Vector2> testPoints, Vector2 testPoint)
        {
            if (2 != testPoints.Count)
            {
                return;
            }

            Vector2 vA = (testPoints[0] - testPoints[1]).normalized;
            Vector2 vB = m_Segment.GetDir();
            if (CGMath.IsZeroFloat(Vector2.Dot(vA, vB), 0.0001f))
            {
                // Example: thickness 0.24 gives a limit of 0.121, so a point 0.3 from the vertex
                // is removed while one 0.12 away stays.
                float fHalf = GetThickness() * 0.5f + 0.001f;
                if (Vector2.Distance(testPoint, testPoints[0]) > fHalf)
                {
                    testPoints.RemoveAt(0);
                }
                else if (Vector2.Distance(testPoint, testPoints[1]) > fHalf)
                {
                    testPoints.RemoveAt(1);
                }
            }
        }

        /// <summary>
        /// Only unmarks faces; removing them is left to RemoveUnusedFace.
        /// </summary>
        protected void ResetFaces()
        {
            for (int i = 0; i < m_Faces.Count; ++i)
            {
                m_Faces[i].m_bMapped = false;
            }
        }

        /// <summary>
        /// Writes the segment ends as vertex indices, looked up by position within 0.001 in the
        /// owner floor's layer. SerializeIn reads them back as positions in the current floor's
        /// vertex list.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            OperationVertex pStart = m_Segment.GetStart();
            OperationVertex pEnd = m_Segment.GetEnd();
            Floor floor = GetOwner<Floor>();
            int startIdx = floor.OpLayer.GetVertexIndex(pStart.GetVector(), 0.001f);
            int endIdx = floor.OpLayer.GetVertexIndex(pEnd.GetVector(), 0.001f);
            XmlNode wallNode = doc.CreateNode(XmlNodeType.Element, "Wall", null);
            parent.AppendChild(wallNode);
            XmlNode relatedPolygon = doc.CreateNode(XmlNodeType.Element, "RP", null);
            wallNode.AppendChild(relatedPolygon);
            XmlWrapper.CreateNode(doc, relatedPolygon, "Start", startIdx.ToString());
            XmlWrapper.CreateNode(doc, relatedPolygon, "End", endIdx.ToString());
            // Thickness and height are written with three decimals, e.g. 0.24 becomes "0.240".
            XmlWrapper.CreateNode(doc, wallNode, "Thickness", m_Segment.GetExtent().ToString("f3"));
            XmlWrapper.CreateNode(doc, wallNode, "Height", GetHeight().ToString("f3"));
            // The flags are written with bool.ToString, which bool.Parse in SerializeIn accepts.
            XmlWrapper.CreateNode(doc, wallNode, "MainWall", IsMain().ToString());
            XmlWrapper.CreateNode(doc, wallNode, "SpecialWall", IsSpecial().ToString());
            XmlNode curverCtrlPoints = doc.CreateNode(XmlNodeType.Element, "CtrlPoints", null);
            wallNode.AppendChild(curverCtrlPoints);
            for (int i = 0 ; i < m_Segment.m_CurverCtrlPoints.Count; ++i)
            {
                XmlWrapper.CreateVector3Node(doc, curverCtrlPoints, "CtrlPoint", m_Segment.m_CurverCtrlPoints[i].GetVector());
            }
            XmlNode facesElement = XmlWrapper.CreateSubNode(doc, wallNode, "Faces");
            for (int i = 0; i < m_Faces.Count; ++i)
            {
                XmlNode faceElement = XmlWrapper.CreateSubNode(doc, facesElement, "Face");
                m_Faces[i].SerializeOut(doc, faceElement);
            }
        }

        /// <summary>
        /// Resolves the segment first and returns false before changing any wall state if the
        /// indices or the segment are missing. Then it reads control points, flags, height and
        /// faces, and finally re-thickens the segment. It does not call Init, so the polygon and
        /// draw lines are not rebuilt here.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Indices are resolved against the floor the House reports as current, not against
            // this wall's owner.
            OperationLayer baseLayer = Sington<House>.Instance().GetCurrentFloor().OpLayer;
            OperationVertex vStart = null;
            OperationVertex vEnd = null;
            XmlNode relatedPolygon = parent.SelectSingleNode("RP");
            if (null != relatedPolygon)
            {
                string strStart = XmlWrapper.GetNodeValue(relatedPolygon, "Start");
                string strEnd = XmlWrapper.GetNodeValue(relatedPolygon, "End");
                if (string.IsNullOrEmpty(strStart) || string.IsNullOrEmpty(strEnd))
                {
                    UnityEngine.Debug.LogWarning("[Wall.SerializeIn] Invalid Wall read!");
                    return false;
                }

                // Each index is parsed and used as a position in the layer's vertex list.
                vStart = baseLayer.GetLayerVertexList()[int.Parse(strStart)];
                vEnd = baseLayer.GetLayerVertexList()[int.Parse(strEnd)];
            }

            // If there is no RP node, both vertices stay null and this lookup decides whether
            // loading continues.
            Segment pSegment = baseLayer.GetSegment(vStart, vEnd, false);
            if (null == pSegment)
            {
                UnityEngine.Debug.LogWarning("[Wall.SerializeIn] Invalid Wall with null segment read!");
                return false;
            }

            XmlNode curverCtrlPoints = parent.SelectSingleNode("CtrlPoints");
            Vector3 vPos = Vector3.zero;
            if (null != curverCtrlPoints)
            {
                XmlNodeList epoints = curverCtrlPoints.SelectNodes("CtrlPoint");
                foreach (XmlNode p in epoints)
                {
                    // Each pass reads its own point through a holder that contains only p.
                    XmlNode holder = p.OwnerDocument.CreateElement("CtrlPoints");
                    holder.AppendChild(p.CloneNode(true));
                    XmlWrapper.GetVector3(holder, "CtrlPoint", out vPos);
                    // Points are added to whatever control points the segment already holds; the
                    // list is not cleared first.
                    pSegment.m_CurverCtrlPoints.Add(new OperationVertex(vPos));
                }
            }

            string strThickness = XmlWrapper.GetNodeValue(parent, "Thickness");
            // Used when no thickness is stored; it is applied only at the end through
            // ThickeningSegment.
            float fThickness = DefaultProperty.WALL_THICKNESS;
            if (!string.IsNullOrEmpty(strThickness))
            {
                fThickness = float.Parse(strThickness);
            }

            // Height is read only when a SpecialWall node exists. Without one, the wall gets the
            // floor height and any stored Height is ignored.
            string strSpecialWall = XmlWrapper.GetNodeValue(parent, "SpecialWall");
            if (!string.IsNullOrEmpty(strSpecialWall))
            {
                bool isSpecial = bool.Parse(strSpecialWall);
                SetSpecialWall(isSpecial);
                string eachHeight = XmlWrapper.GetNodeValue(parent, "Height");
                if(string.IsNullOrEmpty(eachHeight))
                {
                    SetFloorHeight();
                }
                else
                {
                    float height = float.Parse(eachHeight);
                    // isDirty false marks the house dirty without requesting a recreate while
                    // loading.
                    SetHeight(height, false);
                }
            }
            else
            {
                SetSpecialWall(false);
                SetFloorHeight();
            }

            // The main flag is read only for non-special walls. A main wall always gets the floor
            // height, overriding any stored Height.
            if (!m_bSpecialWall)
            {
                string strMainWall = XmlWrapper.GetNodeValue(parent, "MainWall");
                if (string.IsNullOrEmpty(strMainWall))
                {
                    SetMainWall(false);
                }
                else
                {
                    bool isMain = bool.Parse(strMainWall);
                    SetMainWall(isMain);
                    if (isMain)
                    {
                        SetFloorHeight();
                    }
                }
            }

            XmlNode facesElement = parent.SelectSingleNode("Faces");
            if (null != facesElement)
            {
                XmlNodeList faces = facesElement.SelectNodes("Face");
                if (null != faces)
                {
                    // Existing faces are replaced only when a Faces node is present. A face whose
                    // normal matches one already read (within 0.0001) is skipped, so the first one
                    // wins.
                    m_Faces.Clear();
                    foreach (XmlNode fe in faces)
                    {
                        FaceInfo faceInfo = new FaceInfo();
                        faceInfo.SerializeIn(doc, fe);
                        FaceInfo faceInfoTemp = GetFaceInfo(faceInfo.m_vNormal);
                        if (null != faceInfoTemp)
                        {
                            faceInfo.m_bMapped = true;
                            continue;
                        }
                        else
                        {
                            // Every loaded face starts marked, so a RemoveUnusedFace before the
                            // next Init keeps them all.
                            faceInfo.m_bMapped = true;
                            m_Faces.Add(faceInfo);
                        }
                    }
                }
            }

            // Applies the loaded thickness to the segment, then marks the segment dirty and adopts
            // it as the wall's segment.
            Sington<OpVertexManager>.Instance().ThickeningSegment(baseLayer, pSegment, fThickness);
            pSegment.MarkDirty();
            m_Segment = pSegment;
            return true;
        }
        
        /// <summary>
        /// Returns the first contour edge, p1 to p2, whose normal (VectorNormal of p1 - p2) is
        /// within 0.01 of vNormal; returns null when nothing matches or there is no polygon.
        /// </summary>
        public Segment2D GetSegment2D(Vector2 vNormal)
        {
            if (null == m_Polygon)
            {
                return null;
            }
            for (int i = 0; i < m_Polygon.NofContours; ++i)
            {
                Vector2[] lines = m_Polygon.GetContour(i);
                for (int j = 0; j < lines.Length; ++j)
                {
                    Vector2 p1 = lines[j];
                    Vector2 p2 = lines[(j + 1) % lines.Length];
                    Vector2 vDirNormal = CGMath.VectorNormal(p1 - p2);
                    if (CGMath.IsZeroVector2(vDirNormal - vNormal, 0.01f))
                    {
                        return new Segment2D(p1, p2);
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Updates the face with a matching normal if there is one, otherwise appends a new face;
        /// either way the face ends up marked.
        /// </summary>
        public void AddFace(Vector3 vNormal, EmMaterial material, Room owner)
        {
            FaceInfo face = GetFaceInfo(vNormal);
            if (null != face)
            {
                face.m_Material = material;
                face.m_Owner = owner;
                face.m_bMapped = true;
                return;
            }
            FaceInfo newFace = new FaceInfo();
            newFace.m_vNormal = vNormal;
            newFace.m_Material = material;
            newFace.m_Owner = owner;
            newFace.m_bMapped = true;
            m_Faces.Add(newFace);
        }

        /// <summary>
        /// Matches normals within 0.0001 and returns the first match in list order.
        /// </summary>
        public FaceInfo GetFaceInfo(Vector3 vNormal)
        {
            List<FaceInfo> faces = m_Faces.Where(info => CGMath.IsZeroVector(vNormal - info.m_vNormal, 0.0001f)).ToList();
            if (null != faces && faces.Count > 0)
            {
                return faces[0];
            }
            return null;
        }

        /// <summary>
        /// Returns a new list, but its FaceInfo objects are the wall's own.
        /// </summary>
        public List<FaceInfo> GetFaces(Room room)
        {
            return m_Faces.Where(info => info.m_Owner == room).ToList();
        }

        public bool FaceToRoom(Room room)
        {
            for (int i = 0; i < m_Faces.Count; ++i)
            {
                if (m_Faces[i].m_Owner == room)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the list, not the FaceInfo objects inside it.
        /// </summary>
        public List<FaceInfo> GetAllFaces()
        {
            List<FaceInfo> lst = new List<FaceInfo>();
            lst.AddRange(m_Faces);
            return lst;
        }

        public Room GetFaceOwner(Vector3 vNormal)
        {
            List<FaceInfo> faces = m_Faces.Where(info => CGMath.IsZeroVector(vNormal - info.m_vNormal, 0.0001f)).ToList();
            if (null != faces && faces.Count > 0)
            {
                return faces[0].m_Owner;
            }
            return null;
        }

        public override void DeleteMe()
        {
            base.DeleteMe();
        }
        
        /// <summary>
        /// Counts distinct non-null owners; true only with two or more rooms.
        /// </summary>
        public bool IsSharedByRooms()
        {
            List<Room> rooms = new List<Room>();
            for (int i = 0; i < m_Faces.Count; ++i)
            {
                if (null != m_Faces[i].m_Owner)
                {
                    StaticFuncs.ListAddUnique(ref rooms, m_Faces[i].m_Owner);
                }
            }
            return rooms.Count > 1;
        }

        /// <summary>
        /// For a curved segment, a normal that matches one of the curve normals repaints every face
        /// on that side of the curve. Any other normal repaints only the one face that matches it.
        /// </summary>
        public void ChangeFaceMateiral(Vector3 vNormal, EmMaterial material)
        {
            switch (m_Segment.StructType)
            {
                case SegmentStructType.Normal:
                    ChangeSingleFaceMateiral(vNormal, material);
                    break;
                case SegmentStructType.Curver:
                    bool isConvave = false;
                    // isConvave selects the side: faces whose normal equals a curve normal, or
                    // faces whose normal is its negation.
                    if (IsOnCurverNormal(vNormal, out isConvave))
                    {
                        List<Vector2> lstNormals = m_Segment.GetCurverNormals();
                        for (int i = 0; i < m_Faces.Count; ++i)
                        {
                            for (int j = 0; j < lstNormals.Count; ++j)
                            {
                                // Only the face normal's 2D part is compared with the curve
                                // normals.
                                Vector2 vTemp = CGMath.Vector3ToVector2(m_Faces[i].m_vNormal);
                                if (isConvave)
                                {
                                    if (!CGMath.IsZeroVector(lstNormals[j] - vTemp, 0.0001f))
                                    {
                                        continue;
                                    }
                                    m_Faces[i].m_Material = material;
                                    m_Faces[i].m_bMapped = true;
                                    break;
                                }
                                else
                                {
                                    if (CGMath.IsZeroVector(lstNormals[j] + vTemp, 0.0001f))
                                    {
                                        m_Faces[i].m_Material = material;
                                        m_Faces[i].m_bMapped = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ChangeSingleFaceMateiral(vNormal, material);
                    }
                    break;
            }
        }

        /// <summary>
        /// Changes only an existing face with a matching normal; when none matches, no face is
        /// created.
        /// </summary>
        private void ChangeSingleFaceMateiral(Vector3 vNormal, EmMaterial material)
        {
            FaceInfo face = m_Faces.Find(test => CGMath.IsZeroVector(vNormal - test.m_vNormal, 0.0001f));
            if (null != face)
            {
                face.m_Material = material;
                face.m_bMapped = true;
            }
        }

        /// <summary>
        /// The first curve normal equal to the normal (within 0.001) sets isConvave true; the first
        /// one equal to its negation sets it false. Returns false when neither is found.
        /// </summary>
        public bool IsOnCurverNormal(Vector3 normal, out bool isConvave)
        {
            isConvave = false;
            List<Vector2> lstNormal = m_Segment.GetCurverNormals();
            for (int i = 0; i < lstNormal.Count; ++i)
            {
                if (CGMath.IsZeroVector(lstNormal[i] - CGMath.Vector3ToVector2(normal), 0.001f))
                {
                    isConvave = true;
                    return true;
                }
                else if (CGMath.IsZeroVector(lstNormal[i] + CGMath.Vector3ToVector2(normal), 0.001f))
                {
                    isConvave = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the wall's own list, not a copy.
        /// </summary>
        public List<FaceInfo> GetFaceInfos()
        {
            return m_Faces;
        }

        /// <summary>
        /// Compares owners by reference; a null owner selects the faces that have no room.
        /// </summary>
        public List<Vector3> GetFaceInfoNormals(LogicObject owner)
        {
            List<Vector3> lstNormals = new List<Vector3>();
            for (int i = 0; i < m_Faces.Count; ++i)
            {
                if (owner == m_Faces[i].m_Owner)
                {
                    lstNormals.Add(m_Faces[i].m_vNormal);
                }
            }
            return lstNormals;
        }

        /// <summary>
        /// The first test uses only vForward and the opening's forward, so it keeps either all
        /// faces or none. It keeps them when the two directions are within about 37 degrees of
        /// parallel or anti-parallel (|dot| &gt; 0.8 for unit vectors). Of those, the first face
        /// whose normal points against vForward (dot &lt; -0.8) is returned; otherwise the zero
        /// vector.
        /// </summary>
        public Vector3 GetFaceNormal(Vector3 vForward, WinDoorBase windoor)
        {
            List<FaceInfo> m_faceInfos = GetFaceInfos();
            List<FaceInfo> tempFaceInfo = new List<FaceInfo>();
            for (int i = 0; i < m_faceInfos.Count; ++i)
            {
                if (Vector3.Dot(vForward, windoor.GetTransform().forward) < -0.8f || Vector3.Dot(vForward, windoor.GetTransform().forward) > 0.8f )
                {
                    tempFaceInfo.Add(m_faceInfos[i]);
                }
            }
            for (int i = 0; i < tempFaceInfo.Count; ++i)
            {
                if (Vector3.Dot(vForward, tempFaceInfo[i].m_vNormal) < -0.8f)
                {
                    return tempFaceInfo[i].m_vNormal;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Ignores faces with no room and returns the first one facing even slightly against
        /// vForward (dot &lt; -0.001), or the zero vector if none does.
        /// </summary>
        public Vector3 GetFaceNormal(Vector3 vForward)
        {
            List<FaceInfo> m_faceInfos = GetFaceInfos();
            for (int i = 0; i < m_faceInfos.Count; ++i)
            {
                if (null == m_faceInfos[i].m_Owner)
                    continue;
                if (Vector3.Dot(vForward, m_faceInfos[i].m_vNormal) < -0.001f)
                {
                    return m_faceInfos[i].m_vNormal;
                }
            }
            return Vector3.zero;
        }

        public bool IsInClosedRing()
        {
            return GetSegment().IsInClosedRing();
        }

        /// <summary>
        /// True for a wall outside any closed ring, or one whose faces belong to more than one
        /// room.
        /// </summary>
        public bool IsInnerOrSingleWall()
        {
            bool bClosedRing = IsInClosedRing();
            bool bHasRoom = IsSharedByRooms();
            return !bClosedRing || bHasRoom;
        }

        /// <summary>
        /// The old thickness is recorded before the change. On success, floor brushes and hole
        /// depths are updated and listeners notified; on failure only the recorded value changes.
        /// OnFinishFloorDraw is handed to ThickeningSegment as its callback.
        /// </summary>
        public bool TrySetThickness(float fNewThickness)
        {
            Floor floor = GetOwner<Floor>();
            m_fThicknessBeforeChange = GetThickness();
            bool r = Sington<OpVertexManager>.Instance().
                ThickeningSegment(floor.OpLayer, GetSegment(), fNewThickness,
                    Sington<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
            if(r)
            {
                floor.UpdateBrushes(this);
                // The thickness read before thickening is used as the old value, giving the scale
                // ratio. For example, going from 0.2
                // to 0.3 scales each hole's depth by 1.5.
                UpdateWallHolesByThickness(fNewThickness);
                Notify(new WallThicknessChanged());
            }
            
            return r;
        }

        /// <summary>
        /// Scales the depth (z) of each wall hole on this floor that belongs to this wall by new /
        /// old thickness.
        /// </summary>
        private void UpdateWallHolesByThickness(float fNewValue)
        {
            float fOldThickness = m_fThicknessBeforeChange;
            List<WallHole> holeList = GetOwner<Floor>().GetWallHoles();
            float fScale = fNewValue / fOldThickness;
            foreach(WallHole hole in holeList)
            {
                if (hole.GetOwner<Wall>().Equals(this))
                {
                    hole.GetDragInfo().m_vScale.z *= fScale; 
                    hole.UpdateResize();
                }
            }
        }

        /// <summary>
        /// Delegates to StretchSegment with the same draw callback and notifies WallLengthChanged
        /// only on success.
        /// </summary>
        public bool TrySetLength(float fNewLength)
        {
            Floor floor = GetOwner<Floor>();
            bool r = Sington<OpVertexManager>.Instance().
                StretchSegment(floor.OpLayer, GetSegment(), fNewLength,
                    Sington<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
            if(r)
                Notify(new WallLengthChanged());
            return r;
        }

        /// <summary>
        /// Midpoint of the two endpoints, raised by half the wall height along the up axis, e.g.
        /// 1.4 for a height of 2.8.
        /// </summary>
        public Vector3 GetWallCenterPos()
        {
            return CGMath.Vector2ToVector3((m_Segment.GetStart().GetVector() + m_Segment.GetEnd().GetVector()) * 0.5f) + Vector3.up * m_fHeight * 0.5f;
        }
        
        /// <summary>
        /// Uses the axis-aligned bounding box of the contour. For a diagonal wall, x and z are the
        /// box sides, not its length and thickness.
        /// </summary>
        public Vector3 GetWallSize()
        {
            Rect rc = CGMath.GetBoxRect(GetPolygon().Contour[0].ToPoints());
            return new Vector3(rc.size.x, m_fHeight, rc.size.y);
        }

        /// <summary>
        /// True when the room's ring is among the rings the segment belongs to.
        /// </summary>
        public bool IsPartOfRoom(Room room)
        {
            Ring ring = room.GetRing();
            if (m_Segment.GetReleatedRings().Contains(ring))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies a material to one polygon of the wall's brush, then records it in the face data.
        /// For curved walls it also repaints, through the wall brush manager, every normal owned by
        /// the same room. An empty material, a missing FlagPolygon or a missing brush manager ends
        /// the call with no change.
        /// </summary>
        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty())
            {
                return;
            }
            FlagPolygon flagpoly = data as FlagPolygon;
            if(null == flagpoly)
            {
                UnityEngine.Debug.LogError("flagpoly is null, change material failed");
                return;
            }
            BrushManager manager = CsgModelFactory.Get(flagpoly);
            if(null == manager)
            {
                UnityEngine.Debug.LogError("brushmanager is null, change material failed");
                return;
            }
            bool bRet = manager.ChangeMaterial(flagpoly, mat);
            if (bRet)
            {
                Vector3 vNormal = flagpoly.GetNormal();
                ChangeFaceMateiral(vNormal, mat);
                FaceInfo faceinfo = GetFaceInfo(vNormal);
                // Collects all normals of the room that owns the painted face; the curved-wall
                // repaint below uses this list.
                List<Vector3> lstNormals = GetFaceInfoNormals(faceinfo.m_Owner);
                Segment pSegment = GetSegment();
                if (null != pSegment)
                {
                    if(pSegment.StructType == SegmentStructType.Curver)
                    {
                        BrushManager wallManager = CsgModelFactory.Get("HouseBspToWall");
                        wallManager.ChangeMaterial(this, lstNormals, flagpoly.PolyFlag, mat);
                    }
                }                
                
                // The house is marked dirty only when the brush manager reports the change
                // succeeded.
                Sington<House>.Instance().MarkDirty();
            }
            
        }
    }

}
