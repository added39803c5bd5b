/*
 * Keeps an editable planar graph of thick segments between linked vertices and finds the closed
 * rings it forms; segments in no ring wait in m_arrOpenRing until CombineOpenRings finds a path
 * that closes them. Inserting runs InsertLine, which returns indexes of existing segments to
 * split, then BreakupSegments, then CombineOpenRings. That order matters because the indexes go
 * stale once m_arrSegment changes. For each vertex, m_mapSegIntersects holds offset corner points
 * per gap between consecutive links, kept in step by LinkPoints, SimpleUnlinkPoints and
 * RecaculateIntersection. Test methods vet snaps, moves and thickness changes before anything
 * changes, and PostChanged rebuilds ring overlap and containment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MinoLix.DataMgr;
using PritaDex.Utility;
using LogUtils_X;
using UnityEngine;
using UnityEngine.Assertions;

using PritaDex.OM.GPCWrapper;
using MinoLix.Draw2D;

namespace MinoLix.OM
{
    public class OperationLayer
    {
        /// <summary>
        /// Callback handed this layer. Reset calls it after clearing; PostChanged calls it after
        /// rebuilding ring overlap but before rings and segments get their own PostChanged.
        /// </summary>
        public delegate void OnEndOperation(OperationLayer layer);

        /// <summary>
        /// Closed rings found in the graph. GetRingIndex reports positions in this list, and
        /// UpdateRings puts the first piece of a split ring into the old ring's slot, so the other
        /// rings keep their indexes.
        /// </summary>
        protected List<Ring> m_arrClosedRing = new List<Ring>();
        /// <summary>
        /// Rings that overlap each other, filled in both directions by AddOverlapRing during
        /// UpdateOverlapRings. MarkRingDirty follows these lists one level, so marking one ring
        /// also marks the rings listed for it.
        /// </summary>
        protected Dictionary<Ring, List<Ring>> m_mapOverlapRings = new Dictionary<Ring, List<Ring>>();
        /// <summary>
        /// Containment lists. AddContainRing(src, contain) stores src under the key contain, and
        /// TestRingContain(a, b) asks whether b is listed under a. Cleared and rebuilt by
        /// UpdateOverlapRings.
        /// </summary>
        protected Dictionary<Ring, List<Ring>> m_mapContainRings = new Dictionary<Ring, List<Ring>>();
        /// <summary>
        /// Segments that belong to no closed ring. AddNewSegment puts ring-less segments here, and
        /// UpdateOpenRings drops those that later join a ring or are deleted.
        /// </summary>
        protected List<Segment> m_arrOpenRing = new List<Segment>();
        /// <summary>
        /// Every live segment. InsertLine reports splits as indexes into this list, so entries must
        /// not be removed or reordered between that call and BreakupSegments. Pieces deleted during
        /// splitting are only marked and are swept out at the end of BreakupSegments.
        /// </summary>
        protected List<Segment> m_arrSegment = new List<Segment>();
        /// <summary>
        /// Vertex store that finds vertices by position within a tolerance and by Guid; rings and
        /// segments hold references to its OperationVertex objects.
        /// </summary>
        protected GuidVertexMap m_mapVertex = new GuidVertexMap();
        /// <summary>
        /// Corner outlines per vertex. Entry k holds the points where the offset edges of the
        /// segments to linked vertex k and linked vertex k+1 (wrapping) meet, so there is one entry
        /// per link. A vertex with a single link holds one entry with the two corner points of the
        /// squared end.
        /// </summary>
        protected Dictionary<OperationVertex, List<List<Vector2>>> m_mapSegIntersects = new Dictionary<OperationVertex, List<List<Vector2>>>();
        /// <summary>
        /// Snap radius of a vertex. SetPointRadius keeps m_fPointTolerance at twice this plus
        /// m_fPointEqualTolerance: 2 * 0.06 + 0.001 = 0.121, the starting value below.
        /// </summary>
        protected float m_fPointRadius = 0.06f;
        /// <summary>
        /// Distance under which two positions count as one vertex. It is used for snapping,
        /// duplicate checks and the near-miss bands in IsLineValid and TestCanMove.
        /// </summary>
        protected float m_fPointTolerance = 0.121f;
        protected List<Curver> m_arrCurver = new List<Curver>();
        /// <summary>
        /// Cosine limit for corners. Wherever two unit directions from one point have a dot product
        /// above this, the corner counts as too sharp and the edit is rejected. SetMaxCosine only
        /// accepts values in [0, 1].
        /// </summary>
        protected float m_fMaxCornerCosine = 0.966f;
        /// <summary>
        /// Threshold on the cosine between a neighbouring link and the drag normal in
        /// GetDragLineStartInfo. Within plus or minus this value the link counts as lying along the
        /// dragged segment, so that end slides straight along the normal.
        /// </summary>
        protected float COS_INTERVAL_15ON90 = 0.258819f;
        /// <summary>
        /// Upper length bound, only reported by GetSegmentMinMaxLength.
        /// </summary>
        protected float m_fMaxSegmentLength = 20f;
        /// <summary>
        /// Extent given to the pieces built by MakeNewSegment and SplitCurver when a line is
        /// inserted with splitting on.
        /// </summary>
        protected float m_fDefaultSegmentExtent = 0.12f;
        /// <summary>
        /// Preview segments from AddLineValidate. They are never linked into the graph or tested
        /// for intersection, and are only handed out by GetLayerTempSegmentList.
        /// </summary>
        protected List<Segment> m_temSegment = new List<Segment>();
        /// <summary>
        /// Tolerance for treating positions or distances as exactly equal, far smaller than
        /// m_fPointTolerance. It decides whether an intersection touches an endpoint and whether
        /// lines count as collinear in InsertLine.
        /// </summary>
        protected float m_fPointEqualTolerance = 0.001f;

        /// <summary>
        /// Leaves every container empty and the tolerances at their defaults; DeepCopy and
        /// DeepCopyTo fill such a layer.
        /// </summary>
        internal OperationLayer()
        {
        }
        /// <summary>
        /// Shares ring, segment and curve objects with layer; see Copy.
        /// </summary>
        public OperationLayer(OperationLayer layer)
        {
            Copy(layer);
        }
        /// <summary>
        /// Copies containers, not their contents. Each list and dictionary here is new, but the
        /// Ring, Segment and Curver objects, the List&lt;Ring&gt; values of the relation maps and
        /// the corner point lists are the same instances as in layer, so an edit through either
        /// layer changes both. Tolerances and the other float fields keep this instance's values.
        /// </summary>
        public void Copy(OperationLayer layer)
        {
            m_arrClosedRing = new List<Ring>(layer.m_arrClosedRing);
            m_mapOverlapRings = new Dictionary<Ring, List<Ring>>(layer.m_mapOverlapRings);
            m_mapContainRings = new Dictionary<Ring, List<Ring>>(layer.m_mapContainRings);
            m_arrOpenRing = new List<Segment>(layer.m_arrOpenRing);
            m_arrSegment = new List<Segment>(layer.m_arrSegment);
            m_mapVertex = new GuidVertexMap(layer.m_mapVertex);
            m_mapSegIntersects = new Dictionary<OperationVertex, List<List<Vector2>>>(layer.m_mapSegIntersects);
            m_arrCurver = new List<Curver>(layer.m_arrCurver);
            m_temSegment = new List<Segment>(layer.m_temSegment);
        }
        /// <summary>
        /// Copies through XML. layer is written into a fresh document and read back, so the new
        /// layer gets new vertex, ring and segment objects. Tolerances are not serialized and stay
        /// at their defaults. Ring overlap and containment stay empty until PostChanged.
        /// </summary>
        public static OperationLayer DeepCopy(OperationLayer layer)
        {
            OperationLayer input = new OperationLayer();
            var doc = new XmlDocument();
            var root = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(root);
            var opNode = doc.CreateNode(XmlNodeType.Element, "Operation", null);
            root.AppendChild(opNode);
            // SerializeOut writes its VertexList, CloseRings, Rings, Segments and Curvers nodes
            // directly under root, and SerializeIn reads them from root, so both calls must be
            // given the same parent.
            layer.SerializeOut(doc, root);
            input.SerializeIn(doc, root);
              // SerializeIn links points one at a time while loading; this pass clears and
              // recomputes every vertex's corners from sorted links, without the per-link
              // neighbour updates.
              input.RecaculateAllIntersection();
            return input;
        }
        /// <summary>
        /// Copies the object graph without XML. The vertex map is copied first, then rings are
        /// copied against the new vertices. Every later reference (relation maps, segment rings,
        /// open segments, corner lists) is remapped by looking up the copy with the same Guid, so
        /// lookups only succeed when copies keep their Guid. Lookups are linear, which makes the
        /// copy quadratic in ring and segment counts. Temporary segments and m_fPointEqualTolerance
        /// are not copied.
        /// </summary>
        public static OperationLayer DeepCopyTo(OperationLayer layer)
        {


            OperationLayer output = new OperationLayer();
            output.m_mapVertex = GuidVertexMap.DeepCopy(layer.m_mapVertex);
            var length = layer.m_arrClosedRing.Count;
            for (int i = 0; i < length; i++)
            {
                output.m_arrClosedRing.Add(Ring.DeepCopy(layer.m_arrClosedRing[i], output.m_mapVertex));
            }
            foreach (var item in layer.m_mapOverlapRings)
            {
                // A key ring whose copy cannot be found is dropped together with its whole list;
                // list members that cannot be found are skipped one by one below.
                Ring ring = layer.GetRingWithGuidFromNewLayer(item.Key.GetGuid(), output.m_arrClosedRing);
                if (ring != null)
                {
                    List<Ring> arrRing = new List<Ring>();
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        Ring temRing = layer.GetRingWithGuidFromNewLayer(item.Value[i].GetGuid(), output.m_arrClosedRing);
                        if (temRing != null)
                        {
                            arrRing.Add(temRing);
                        }
                    }
                    output.m_mapOverlapRings[ring] = arrRing;
                }
            }
            foreach (var item in layer.m_mapContainRings)
            {
                Ring ring = layer.GetRingWithGuidFromNewLayer(item.Key.GetGuid(), output.m_arrClosedRing);
                if (ring != null)
                {
                    List<Ring> arrRing = new List<Ring>();
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        Ring temRing = layer.GetRingWithGuidFromNewLayer(item.Value[i].GetGuid(), output.m_arrClosedRing);
                        if (temRing != null)
                        {
                            arrRing.Add(temRing);
                        }
                    }
                    output.m_mapContainRings[ring] = arrRing;
                }
            }
            length = layer.m_arrSegment.Count;
            for (int i = 0; i < length; i++)
            {
                List<Ring> arrRing = new List<Ring>();
                var rings = layer.m_arrSegment[i].GetReleatedRings();
                for (int j = 0; j < rings.Count; j++)
                {
                    // Each ring a segment belongs to is mapped to its copy before
                    // Segment.DeepCopy, so the new segment points at rings of the new layer.
                    arrRing.Add(layer.GetRingWithGuidFromNewLayer(rings[j].GetGuid(), output.m_arrClosedRing));
                }
                Segment seg = Segment.DeepCopy(layer.m_arrSegment[i], output.m_mapVertex, arrRing);
                output.m_arrSegment.Add(seg);
            }
            length = layer.m_arrOpenRing.Count;
            for (int i = 0; i < length; i++)
            {
                // Open segments are looked up among the copied segments, so the new open list
                // refers to the same objects as output.m_arrSegment.
                Segment oldSeg = layer.GetSegmentWithGuidFormNewLayer(layer.m_arrOpenRing[i].GetGuid(), output.m_arrSegment);
                output.m_arrOpenRing.Add(oldSeg);
            }
            foreach (var item in layer.m_mapSegIntersects)
            {
                // Corner lists are keyed by the new vertex with the same Guid. The inner point
                // lists are copied element by element, so the two layers can recompute corners
                // independently.
                OperationVertex newOP = output.m_mapVertex.GetVertex(item.Key.GetGuid());
                List<List<Vector2>> newVects = new List<List<Vector2>>();
                for (int i = 0, l = item.Value.Count; i < l; ++i)
                {
                    List<Vector2> vecttors = new List<Vector2>();
                    for (int j = 0, ll = item.Value[i].Count; j < ll; j++)
                    {
                        vecttors.Add(item.Value[i][j]);
                    }
                    newVects.Add(vecttors);
                }
                output.m_mapSegIntersects[newOP] = newVects;
            }
            

            length = layer.m_arrCurver.Count;
            for (int i = 0; i < length; i++)
            {
                output.m_arrCurver.Add(Curver.DeepCopy(layer.m_arrCurver[i]));
            }
 
            // Tuning values are copied last. m_fPointTolerance is copied as stored rather than
            // derived again from the radius.
            output.m_fMaxCornerCosine = layer.m_fMaxCornerCosine;
            output.COS_INTERVAL_15ON90 = layer.COS_INTERVAL_15ON90;
            output.m_fMaxSegmentLength = layer.m_fMaxSegmentLength;
            output.m_fDefaultSegmentExtent = layer.m_fDefaultSegmentExtent;
            output.m_fPointRadius = layer.m_fPointRadius;
            output.m_fPointTolerance = layer.m_fPointTolerance;

            return output;
        }
        /// <summary>
        /// Linear search by Guid; returns null when no ring in closedRing carries guid.
        /// </summary>
        private Ring GetRingWithGuidFromNewLayer(Guid guid, List<Ring> closedRing)
        {
            for (int i = 0; i < closedRing.Count; i++)
            {
                if (closedRing[i].GetGuid() == guid)
                {
                    return closedRing[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by Guid over allSegment; returns null when none matches.
        /// </summary>
        private Segment GetSegmentWithGuidFormNewLayer(Guid guid, List<Segment> allSegment)
        {
            for (int i = 0; i < allSegment.Count; i++)
            {
                if (allSegment[i].GetGuid() == guid)
                {
                    return allSegment[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Setting this does not touch m_fPointRadius, whereas SetPointRadius derives the tolerance
        /// from the radius.
        /// </summary>
        public float PointTolerance
        {
            get { return m_fPointTolerance; }
            set { m_fPointTolerance = value; }
        }
        /// <summary>
        /// Uses Ring.Equals, so the result follows however Ring defines equality; -1 when nothing
        /// matches.
        /// </summary>
        public int GetRingIndex(Ring ring)
        {
            for (int i = 0; i < m_arrClosedRing.Count; i++)
            {
                if (ring.Equals(m_arrClosedRing[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetSegmentIndex(Segment seg)
        {
            for (int i = 0; i < m_arrSegment.Count; i++)
            {
                if (seg.Equals(m_arrSegment[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// The default tolerance of 0.001 is independent of m_fPointTolerance. A point 0.05 away
        /// from a vertex is therefore not found here, even though it lies within the default point
        /// tolerance of 0.121.
        /// </summary>
        public int GetVertexIndex(Vector2 vPoint, float fTolerance = 0.001f)
        {
            return m_mapVertex.GetVertexIndex(vPoint, fTolerance);
        }

        /// <summary>
        /// Finishes a batch of edits. UpdateOverlapRings runs first because it may delete rings
        /// whose edges cross and add intersection rings. The callback then sees the final ring
        /// list, and only afterwards are rings and segments told to finish their own updates.
        /// </summary>
        public void PostChanged(OnEndOperation delegateOnEndOp = null)
        {
            UpdateOverlapRings();
            if (delegateOnEndOp != null)
            {
                delegateOnEndOp(this);
            }
            for (int i = 0; i < m_arrClosedRing.Count; i++)
            {
                m_arrClosedRing[i].PostChanged();
            }
            for (int i = 0; i < m_arrSegment.Count; i++)
            {
                m_arrSegment[i].PostChanged();
            }
        }

        /// <summary>
        /// Empties the graph. Each segment and ring is Delete()d before the lists are cleared, so
        /// objects still held elsewhere are marked as gone. Curves, temporary segments and the ring
        /// overlap and containment maps are left as they are.
        /// </summary>
        public void Reset(OnEndOperation delegateOnEndOp = null)
        {
            for (int i = 0; i < m_arrSegment.Count; i++)
            {
                m_arrSegment[i].Delete();
            }
            for (int i = 0; i < m_arrClosedRing.Count; i++)
            {
                m_arrClosedRing[i].Delete();
            }
            m_arrOpenRing.Clear();
            m_arrSegment.Clear();
            m_arrClosedRing.Clear();
            m_mapVertex.Clear();
            m_mapSegIntersects.Clear();
            if (delegateOnEndOp != null)
            {
                delegateOnEndOp(this);
            }
        }

        /// <summary>
        /// Returns -1 without inserting when the ends are within m_fPointTolerance of each other, 1
        /// when the end landed on an existing vertex, and 0 otherwise. The end is looked up before
        /// AddNewLine runs, because insertion creates a vertex there and the lookup would then
        /// always succeed.
        /// </summary>
        public int AddLine(Vector2 vStart, Vector2 vEnd, bool bBreakSeg = true)
        {
            if (CGMath.IsSameVector(vEnd, vStart, m_fPointTolerance))
            {
                return -1;
            }

            int nIndex = m_mapVertex.GetVertexIndex(vEnd, m_fPointTolerance);

            AddNewLine(vStart, vEnd, bBreakSeg);

            if (-1 != nIndex)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Same return codes as AddLine, but it only records a free-standing preview segment with
        /// zero extent in m_temSegment. Its vertices are new objects, not taken from m_mapVertex,
        /// and the graph itself is not changed.
        /// </summary>
        public int AddLineValidate(Vector2 vStart, Vector2 vEnd)
        {
            if (CGMath.IsSameVector(vEnd, vStart, m_fPointTolerance))
            {
                return -1;
            }

            int nIndex = m_mapVertex.GetVertexIndex(vEnd, m_fPointTolerance);

            var seg = new Segment(new OperationVertex(vStart, false), new OperationVertex(vEnd,false), 0.0f);
            AddTempSegment(seg);
            if (-1 != nIndex)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Adds an axis-aligned rectangle from two opposite corners. The corners must be more than
        /// 1.414 times m_fPointTolerance apart, which is 0.171 with defaults.
        /// </summary>
        public bool AddPolygon(Vector2 vLTCorner, Vector2 vRBCorner)
        {
            if (CGMath.IsSameVector(vLTCorner, vRBCorner, m_fPointTolerance * 1.414f))
            {
                return false;
            }
            Vector2 vRTCorner = new Vector2(vRBCorner.x, vLTCorner.y);
            Vector2 vLBCorner = new Vector2(vLTCorner.x, vRBCorner.y);

            // Each edge is split against the graph and its break map applied before the next edge
            // is inserted, because the map holds indexes into m_arrSegment that the next
            // InsertLine would make stale. Rings are closed only once, after all four edges.
            List<Segment> testList = null;
            var lstMap = InsertLine(vLTCorner, vRTCorner, out testList, true);
            if (lstMap != null)
            {
                BreakupSegments(lstMap);
            }
            lstMap = InsertLine(vRTCorner, vRBCorner, out testList, true);
            if (lstMap != null)
            {
                BreakupSegments(lstMap);
            }
            lstMap = InsertLine(vRBCorner, vLBCorner, out testList, true);
            if (lstMap != null)
            {
                BreakupSegments(lstMap);
            }
            lstMap = InsertLine(vLBCorner, vLTCorner, out testList, true);
            if (lstMap != null)
            {
                BreakupSegments(lstMap);
            }

            CombineOpenRings();
            return true;
        }

        /// <summary>
        /// Inserts each edge from arrVertex[i] to arrVertex[i+1]. No closing edge is added, so a
        /// closed outline needs its first point repeated at the end. A clockwise list is reversed
        /// in place, which changes the caller's list. Edges shorter than m_fPointTolerance are
        /// skipped. thickness only takes effect when bBreakSeg is false; split pieces get
        /// m_fDefaultSegmentExtent.
        /// </summary>
        public bool AddPolygon(List<Vector2> arrVertex, float thickness = 0.12f, bool bBreakSeg = true)
        {
            if (CGMath.IsPolygonInClockOrder(arrVertex)) //skip headed insert polygon
            {
                arrVertex.Reverse();
            }
            int nCount = arrVertex.Count - 1;
            for (int i = 0; i < nCount; ++i)
            {
                if (!CGMath.IsSameVector(arrVertex[i + 1], arrVertex[i], m_fPointTolerance))
                {
                    List<Segment> segList = null;
                    var lstMap = InsertLine(arrVertex[i], arrVertex[i + 1], out segList, bBreakSeg, thickness);
                    if (lstMap != null)
                    {
                        BreakupSegments(lstMap);
                    }
                }
            }
            CombineOpenRings();
            return true;
        }

        /// <summary>
        /// Inserts a curve's polyline like AddPolygon and rewrites the curve from the pieces
        /// produced. CurverPoints is cleared and refilled with the points SplitCurver reports for
        /// each edge, and split positions are appended to SplitPoints. The curve is then cut into
        /// separate Curver objects at those points. An edge whose segment already exists, or any
        /// edge when bBreakSeg is false, contributes no points because InsertLine returns before
        /// SplitCurver.
        /// </summary>
        public bool AddCurver(Curver curver, float thickness = 0.12f, bool bBreakSeg = true)
        {
            // Works on a copy because CurverPoints is cleared below and rebuilt.
            List<Vector2> arrVertex = new List<Vector2>(curver.CurverPoints);
            if (CGMath.IsPolygonInClockOrder(arrVertex)) //skip headed insert polygon
            {
                arrVertex.Reverse();
            }
            curver.CurverPoints.Clear();
            int nCount = arrVertex.Count - 1;
            for (int i = 0; i < nCount; ++i)
            {
                if (!CGMath.IsSameVector(arrVertex[i + 1], arrVertex[i], m_fPointTolerance))
                {
                    List<Vector2> newCurverPoints = null;
                    List<Vector2> splitPoints = null;

                    var lstMap = InsertLine(arrVertex[i], arrVertex[i + 1], out newCurverPoints, out splitPoints, bBreakSeg, thickness);
                    if (newCurverPoints != null)
                    {
                        curver.CurverPoints.AddRange(newCurverPoints);
                    }
                    if (splitPoints != null)
                    {
                        curver.SplitPoints.AddRange(splitPoints);
                    }

                    if (lstMap != null)
                    {
                        BreakupSegments(lstMap);
                    }
                }
            }
            // With one piece the passed-in curver itself is stored; with several, each piece is
            // wrapped in a new Curver and the passed-in object is not stored.
            var curvers = curver.Split();
            if (curvers.Count > 1)
            {
                for (int i = 0; i < curvers.Count; i++)
                {
                    Curver tempCurver = new Curver(curvers[i]);
                    AddCurverToList(tempCurver);
                }
            }
            else//只有一条curver
            {
                AddCurverToList(curver);
            }
            CombineOpenRings();
            return true;
        }

        /// <summary>
        /// Merges src into dest. Nothing happens unless both exist, are different objects and
        /// dest.Equals(src), so callers first give them matching positions. Every segment touching
        /// src is rewired to dest, ring vertex lists swap src for dest, and src leaves the vertex
        /// and corner maps. A ring may then pass dest twice, so SplitSelfIntersectedRings cuts it
        /// up before CombineOpenRings looks for new rings.
        /// </summary>
        public  void  CombinePoints(OperationVertex dest, OperationVertex src)
        {
            if (dest == null || src == null || dest == src)
            {
                return;
            }
            if (!dest.Equals(src))
            {
                return;
            }

            for (int i = 0; i < m_arrSegment.Count; i++)
            {
                OperationVertex pLink = null;

                // Only the endpoint equal to src is rewired. pLink is the segment's other end, the
                // neighbour whose link moves from src to dest.
                if (m_arrSegment[i].GetStart() == src)
                {

                    m_arrSegment[i].SetStart(dest);
                    pLink = m_arrSegment[i].GetEnd();
                }
                else if (m_arrSegment[i].GetEnd() == src)
                {
                    m_arrSegment[i].SetEnd(dest);
                    pLink = m_arrSegment[i].GetStart();
                }
                else
                {
                    continue;
                }

                // The neighbour drops src before gaining dest, so its link slots and corner
                // entries stay one per link. LinkPoints then recomputes the corner entries on both
                // sides of the new link, in both directions.
                SimpleUnlinkPoints(pLink, src);
                LinkPoints(dest, pLink);
                LinkPoints(pLink, dest);
                MarkSegmentDirty(m_arrSegment[i]);
            }
            // Rings are rewired after segments, so their vertex lists already refer to dest when
            // SplitSelfIntersectedRings looks for repeated vertices.
            for (int i = 0; i < m_arrClosedRing.Count; i++)
            {
                m_arrClosedRing[i].ReplacePoint(src, dest);
            }
            m_mapVertex.RemoveVertex(src);
            m_mapSegIntersects.Remove(src);
            SplitSelfIntersectedRings();
            CombineOpenRings();
        }

        /// <summary>
        /// 如果环上的两个点之间的线段相交，将环拆分为两个
        /// </summary>
        public void SplitSelfIntersectedRings()
        {
            // Runs SplitSelfIntersectedRing on each ring. The first piece reuses the same Ring
            // object, which stays at its index. The other pieces are collected and appended after
            // the loop, so the loop never visits them.
            List<Ring> arrNewRings = new List<Ring>();

            for (int i = 0; i < m_arrClosedRing.Count; i++)
            {
                List<Ring> arrSplitRing = new List<Ring>();

                SplitSelfIntersectedRing(m_arrClosedRing[i], arrSplitRing);

                if (arrSplitRing.Count > 1)
                {
                    arrSplitRing.Remove(m_arrClosedRing[i]);

                    arrNewRings.AddRange(arrSplitRing);
                }
            }
            m_arrClosedRing.AddRange(arrNewRings);
        }

        /// <summary>
        /// 如果环上的两个点之间的线段相交，将环拆分为两个
        /// </summary>
        protected void SplitSelfIntersectedRing(Ring resRing, List<Ring> destRings)
        {
            // Cuts a ring that passes one vertex twice. The closing repeat and back-to-back
            // duplicates are dropped, then the first vertex that reappears later is found. The
            // loop between its two visits becomes resRing (recreated in place), and the rest
            // becomes a new ring. Example: [x, a, b, c, a, d] gives resRing [a, b, c] and new ring
            // [x, a, d]. Only resRing is searched again; the new ring is added as it is.
            List<OperationVertex> ring = resRing.GetVertexArray();
            // A vertex list of five or fewer entries, closing repeat included, is kept whole.
            if (ring.Count <= 5)
            {
                destRings.Add(resRing);
                return;
            }

            // Dropping the closing repeat keeps the ring's start from matching its own copy at the
            // end as a repeated vertex.
            ring.RemoveAt(ring.Count - 1);
            for(int i = ring.Count - 1; i > 0; --i)
            {
                if(ring[i] == ring[i-1])
                {
                    ring.RemoveAt(i);
                }
            }

            int length = ring.Count - 1;
            bool isChanged = false;
            for (int i = 0; i < length; ++i)
            {
                var opi = ring[i];
                // Scanning j down from the end finds the farthest repeat of ring[i], so the loop
                // cut off into resRing is the longest one starting at i.
                for (int j = length; j > i; --j)
                {
                    var opj = ring[j];
                    if (opi == opj)
                    {
                        // GetRange(i, j - i) takes ring[i] up to ring[j-1]. ring[j], the repeat,
                        // stays in the remaining list and joins the two visits there.
                        List<OperationVertex> arrDestRing = ring.GetRange(i, j - i);
                        resRing.Recreate(arrDestRing, false);
                        ring.RemoveRange(i, j - i);

                        var newRing = Ring.Create(ring, false);
                        destRings.Add(newRing);
                        // Segments along the remaining list move from the old ring to the new one.
                        // UpdateSegmentRings wraps from the last vertex to the first because the
                        // list no longer ends with a repeat.
                        UpdateSegmentRings(ring, resRing, newRing);

                        isChanged = true;
                        break;
                    }
                }
                if (isChanged)
                {
                    break;
                }
            }
            if (isChanged)
            {
                SplitSelfIntersectedRing(resRing, destRings);
            }
            else
            {
                destRings.Add(resRing);
            }
        }

        /// <summary>
        /// For each consecutive pair, wrapping, the joining segment, if there is one, swaps oldRing
        /// for newRing. The local named start is the index of the next vertex.
        /// </summary>
        private void UpdateSegmentRings(List<OperationVertex> verts, Ring oldRing, Ring newRing)
        {
            for (int i = 0; i < verts.Count; ++i)
            {
                int start = (i + 1) % verts.Count;
                var seg = GetSegment(verts[i], verts[start]);
                if (seg != null)
                {
                    seg.RemoveRing(oldRing);
                    seg.AddReleatedRing(newRing);
                }
            }
        }

        /// <summary>
        /// Replaces seg by two segments meeting at point: one from seg's start, one from seg's end.
        /// Each has extent 0.12 rather than seg's extent and keeps seg's rings. point is then
        /// inserted into those rings, and any ring that now contains a chord is split. point must
        /// already be a vertex of the layer; it is not added to m_mapVertex here.
        /// </summary>
        public void SplitSegmentWithPoint(Segment seg, OperationVertex point)
        {
            SimpleUnlinkPoints(seg.GetStart(), seg.GetEnd());
            SimpleUnlinkPoints(seg.GetEnd(), seg.GetStart());
            AddNewSegment(new Segment(seg.GetStart(), point, 0.12f), seg.GetReleatedRings());
            AddNewSegment(new Segment(seg.GetEnd(), point, 0.12f), seg.GetReleatedRings());
            seg.Delete();
            m_arrSegment.Remove(seg);
            List<OperationVertex> lstPoints = new List<OperationVertex>();
            lstPoints.Add(point);
            List<Ring> arrRing = seg.GetReleatedRings();
            for (int i = 0; i < arrRing.Count; ++i)
            {
                arrRing[i].BreakupSegment(lstPoints, seg);
            }
            SplitRings(arrRing);
            CombineOpenRings();
        }
        /// <summary>
        /// Removes the segment and deletes every ring that used it. CombineOpenRings then looks for
        /// rings that the remaining open segments can still close.
        /// </summary>
        public void DeleteSegment(Segment segment)
        {
            PrivateDeleteSegment(segment);
            CombineOpenRings();
        }
        /// <summary>
        /// Removes a vertex. A point in the middle of a straight run is dissolved into one segment;
        /// any other point takes all its segments with it, as in PrivateDeletePoint.
        /// </summary>
        public void DeletePoint(OperationVertex point)
        {
            PrivateDeletePoint(point);
            CombineOpenRings();
        }
        /// <summary>
        /// True only for a vertex with exactly two links whose segments have equal extents (within
        /// 0.0001) and point in opposite directions, with a dot product below -0.9999. Example:
        /// vertices (0,0), (1,0), (2,0) give directions (-1,0) and (1,0) from the middle, dot -1,
        /// so the middle vertex can be removed by joining its neighbours.
        /// </summary>
        public bool IsDeletePointOnly(OperationVertex point)
        {
            List<OperationVertex> lstLinkedPoints = point.GetLinkedVertices();
            if (lstLinkedPoints.Count == 2)
            {
                Segment seg1 = GetSegment(lstLinkedPoints[0], point);
                Segment seg2 = GetSegment(lstLinkedPoints[1], point);
                if (seg1 == null || seg2 == null)
                {
                    Debug.LogError("Seg == null!");
                    return false;
                }
                if (!CGMath.IsZeroFloat(seg1.GetExtent() -seg2.GetExtent(), 0.0001f))
                {
                    return false;
                }
                Vector2 vDir1 = (lstLinkedPoints[0].GetVector() - point.GetVector()).normalized;
                Vector2 vDir2 = (lstLinkedPoints[1].GetVector() - point.GetVector()).normalized;
                if (Vector2.Dot(vDir1, vDir2) < -0.9999000000025262)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A segment can change length only if one of its ends is a dead end with a single link.
        /// </summary>
        public bool IsSegmentStretchable(Segment seg)
        {
            OperationVertex start = seg.GetStart();
            OperationVertex end = seg.GetEnd();
            return start.GetLinkedCount() == 1 || end.GetLinkedCount() == 1;
        }
        /// <summary>
        /// Outputs -1 for both bounds and returns false when the segment is not stretchable;
        /// otherwise the bounds are m_fPointTolerance and m_fMaxSegmentLength.
        /// </summary>
        public bool GetSegmentMinMaxLength(Segment seg, out float fMin, out float fMax)
        {
            fMin = fMax = -1.0f;
            if (!IsSegmentStretchable(seg))
            {
                return false;
            }
            fMin = m_fPointTolerance;
            fMax = m_fMaxSegmentLength;
            return true;
        }
        /// <summary>
        /// Mirrors every vertex across the vertical line x = center.x (Horizontal) or the
        /// horizontal line y = center.y (Vertical). Example: x = 3 with center.x = 1 becomes 3 - 2
        /// * (3 - 1) = -1. Rings are reversed afterwards because a mirror flips their winding. Any
        /// other type changes nothing.
        /// </summary>
        public void TurnOver(Vector2 center, TurnOverType type)
        {
            List<OperationVertex> arrValidPoints = GetLayerVertexList();
            if (type == TurnOverType.Horizontal)
            {
                for (int i = 0; i < arrValidPoints.Count; i++)
                {
                    Vector2 newPos = arrValidPoints[i].GetVector();
                    Vector2 NewPosition = newPos - 2 * (newPos.x - center.x) * Vector2.right;
                    UpdatePointPosition(arrValidPoints[i], NewPosition);
                }
                ReverseRing();
            }
            else if (type == TurnOverType.Vertical)
            {
                for (int i = 0; i < arrValidPoints.Count; i++)
                {
                    Vector2 newPos = arrValidPoints[i].GetVector();
                    Vector2 NewPosition = newPos - 2 * (newPos.y - center.y) * Vector2.up;
                    UpdatePointPosition(arrValidPoints[i], NewPosition);
                }
                ReverseRing();
            }
            else
            {
                return;
            }
        }
        private void ReverseRing()
        {
            for (int i = 0; i < m_arrClosedRing.Count; i++)
            {
                m_arrClosedRing[i].Reverse();
            }
        }
        /// <summary>
        /// A layer counts as valid once it has at least one closed ring; open segments alone do not
        /// count.
        /// </summary>
        public bool IsValid()
        {
            return m_arrClosedRing.Count > 0;
        }
        /// <summary>
        /// Extent of the segment joining the two vertices in either direction, or -1 when they are
        /// not joined.
        /// </summary>
        public float GetLineExtent(OperationVertex Start, OperationVertex End)
        {
            Segment seg = GetSegment(Start, End);
            if (seg != null)
            {
                return seg.GetExtent();
            }
            return -1.0f;
        }

        /// <summary>
        /// Snaps a point being placed and reports what it snapped to. First it looks for vertices
        /// sharing roughly an x or a y with vPoint. Unless one vertex matched on both axes, it then
        /// looks for the nearest segment whose thick body vPoint touches. vPoint is moved onto that
        /// segment and aligned to the found vertices. vFixed only counts when bFixed is true, and
        /// bIgnoreFixed leaves it out of the search. In the result, opX is the vertex whose y was
        /// taken and opY the one whose x was taken.
        /// </summary>
        public AdsorbInfo AdjustPoint(Vector2 vFixed, ref Vector2 vPoint, bool bFixed, bool bIgnoreFixed = false)
        {
            List<Vector2> arrVertexs = m_mapVertex.GetVectors();
            List<OperationVertex> arrVertex = m_mapVertex.GetVertexList();

            int point_in_cross_index = -1; // 和固定点的Y值对齐.
            if(bFixed) // (X,?) 点
            {
                // The fixed point takes part in the search even when it is not a vertex: its
                // position is appended to arrVertexs only, so that index has no entry in
                // arrVertex. It is either skipped in the search (bIgnoreFixed) or cleared from the
                // tags before arrVertex is read.
                point_in_cross_index = m_mapVertex.GetVertexIndex(vFixed, 0.010f);
                if(-1 == point_in_cross_index )
                {
                    arrVertexs.Add(vFixed);
                    point_in_cross_index = (arrVertexs.Count-1);
                }
            }

            // Two independent searches. nTagVerticalIndex is the vertex with x within tolerance
            // and the smallest |dy|; vPoint will take its x. nTagTerminalIndex is the vertex with
            // y within tolerance and the smallest |dx|; vPoint will take its y. Example with
            // tolerance 0.121: vertex (2, 5) and vPoint (2.05, 3) give |dx| = 0.05, so (2, 5)
            // becomes the vertical tag with |dy| = 2.
            bool bNeedAdsorbX = true;
            int nTagTerminalIndex = -1; // 以X为准为对齐
            float buffer_distance_between_tag_and_delay_point_x = 1e+8f;

            bool bNeedAdsorbY = true;
            int nTagVerticalIndex = -1; // 以Y准为对齐
            float buffer_distance_between_tag_and_delay_point_y = 1e+8f;

            for (int i = 0; i < arrVertexs.Count; ++i)
            {
                if (bFixed&&bIgnoreFixed && CGMath.IsZeroVector2(arrVertexs[i] - vFixed, m_fPointEqualTolerance)//当上一个点为固定点时，跳过固定点
                    )
                {
                    continue;
                }
                float fabsX = Mathf.Abs(arrVertexs[i].x - vPoint.x);// 如果2条线段的端点的X值 小于给定距离，则进行一定程度的吸附.
                float fabsY = Mathf.Abs(arrVertexs[i].y - vPoint.y);
            
                bool bIntangled_In_X = fabsX <= m_fPointTolerance;// X in tolerance.
                bool bIntangled_In_Y = fabsY <= m_fPointTolerance;// Y in tolerance.
                if (bIntangled_In_X || bIntangled_In_Y)
                {
                    //列表数据From多个vertex比较后的fixed point:
                    // 如果delayPoint与（列表）i数据点的2坐标中的 一个对应相等, 则取它与(列表)i数据点间 最短的距离.
                    // （最终，得到 最小的距离(和对应的那个分量)的数据.）

                    if (bNeedAdsorbX & bIntangled_In_X && fabsY < buffer_distance_between_tag_and_delay_point_y)
                    {
                        //1 更新比较最小距离数据——垂直方向上的点坐标（index 1）
                        nTagVerticalIndex = i;
                        buffer_distance_between_tag_and_delay_point_y = fabsY;

                        //2 目标点到固定点最小y距离 =0, 不用 再遍历(相交的)线段列表较近的点.
                        if (CGMath.IsZeroFloat(buffer_distance_between_tag_and_delay_point_y, m_fPointTolerance))
                        {
                            bNeedAdsorbX = false;
                        }
                    }
                    // 如果(列最小dy(与列表)i数据点 is 当前最小dy)：
                    if (bNeedAdsorbY & bIntangled_In_Y && fabsX < buffer_distance_between_tag_and_delay_point_x)
                    {
                        nTagTerminalIndex = i;
                        //更新比较最小距离数据——水平方向上的点坐标（index 0）
                        buffer_distance_between_tag_and_delay_point_x = fabsX;
                        if (CGMath.IsZeroFloat(buffer_distance_between_tag_and_delay_point_x, m_fPointTolerance))
                        {
                            bNeedAdsorbY = false;
                        }
                    }
                    // Each tag becomes final once IsZeroFloat accepts its best distance along the
                    // other axis at m_fPointTolerance. The loop stops when both tags are final.
                    if (!bNeedAdsorbX && !bNeedAdsorbY)
                    {
                        break;
                    }
                }
            }
            Segment seg = null;
            // The segment search runs when no vertex was tagged, or when two different vertices
            // were. Because && binds tighter than ||, it is skipped only when one vertex matched
            // on both axes, and vPoint then simply takes that vertex's x and y.
            if (nTagTerminalIndex == -1 && nTagVerticalIndex == -1 || nTagTerminalIndex != nTagVerticalIndex)
            {
                float fBufferDistanceToSegment = 100000000.0f;
                int nBufferSegmentIndex = -1;
                Vector2 vBufferSegmentIntersection = Vector2.zero;
                for (int i = 0; i < m_arrSegment.Count; ++i)
                {
                    Vector2 vSegStart = m_arrSegment[i].GetStart().GetVector();
                    Vector2 vSegEnd = m_arrSegment[i].GetEnd().GetVector();
                    if ( bFixed & bIgnoreFixed && (CGMath.IsSameVector(vSegStart, vFixed, m_fPointTolerance) ||
                        CGMath.IsSameVector(vSegEnd, vFixed, m_fPointTolerance)))
                    {
                        continue;
                    }
                    Vector3 vIntersection = Vector3.zero;
                    // A segment qualifies when vPoint lies within half its extent plus
                    // m_fPointRadius plus m_fPointEqualTolerance of its line, and the foot of the
                    // perpendicular lies between its ends. That second test holds when the vectors
                    // from the foot to both ends point apart, giving a dot product under 0.0001.
                    // Example: extent 0.12 gives a reach of 0.06 + 0.06 + 0.001 = 0.121.
                    float fDistance = CGMath.PointDistToLine(vSegStart, vSegEnd - vSegStart, vPoint, out vIntersection);
                    float fExt = m_arrSegment[i].GetExtent() * 0.5f;
                    if (CGMath.IsZeroFloat(fDistance, fExt + m_fPointRadius + m_fPointEqualTolerance) &&
                        Vector2.Dot(vSegStart - (Vector2)vIntersection, vSegEnd - (Vector2)vIntersection) < 0.0001f &&
                        fDistance < fBufferDistanceToSegment)
                    {
                        fBufferDistanceToSegment = fDistance;
                        nBufferSegmentIndex = i;
                        vBufferSegmentIntersection = vIntersection;
                    }
                }
                if (nBufferSegmentIndex != -1)
                {
                    // vPoint moves onto the nearest qualifying segment's centre line.
                    vPoint = vBufferSegmentIntersection;
                    Vector2 vIntersectionFromWhitelineTest = Vector2.zero;
                    seg = m_arrSegment[nBufferSegmentIndex];
                    //two point whiteline crossover, align current point to intersection
                    if (nTagTerminalIndex != -1 && arrVertexs[nTagTerminalIndex] == vFixed)
                    {
                        // When the fixed point itself was tagged, vPoint goes instead where the
                        // segment's line crosses the horizontal line (here) or the vertical line
                        // (below) through vFixed, so the new edge stays axis-aligned with it. A
                        // result equal to Vector2.zero is treated as no result.
                        CGMath.LineLineIntersection(seg.GetStart().GetVector(), seg.GetEnd().GetVector() - seg.GetStart().GetVector(), vFixed, Vector2.right, out vIntersectionFromWhitelineTest);
                    }
                    else if (nTagVerticalIndex != -1 && arrVertexs[nTagVerticalIndex] == vFixed)
                    {
                        CGMath.LineLineIntersection(seg.GetStart().GetVector(), seg.GetEnd().GetVector() - seg.GetStart().GetVector(), vFixed, Vector2.up, out vIntersectionFromWhitelineTest);
                    }
                    if (vIntersectionFromWhitelineTest != Vector2.zero)
                    {
                        vPoint = vIntersectionFromWhitelineTest;
                    }
                }
            }

            // With a snapped segment, taking the tagged vertex's y means sliding along the segment
            // to where it crosses that horizontal line. A segment that is itself nearly
            // horizontal, with |dot| within 0.01 of 1, is left alone. LineLineIntersection
            // returning 0 is taken as success. Without a segment, vPoint simply takes the tag's y.
            if (nTagTerminalIndex != -1) // 吸附水平线段的另外一个端点.
            {
                if (seg != null) // 靠近线段 & 判断线段是否为直线 & 如果当前线段的方向 之 矢量点积 不等于 1 (相交使用射线!!!!!!!!!!)
                {
                    if (!CGMath.IsZeroFloat(Mathf.Abs(Vector2.Dot(seg.GetDir(), Vector2.right)) - 1.0f, 0.01f))
                    {
                        Vector2 vNewIntersection;
                        // 射线相交.
                        int nResult = CGMath.LineLineIntersection( seg.GetStart().GetVector(),
                            seg.GetEnd().GetVector() - seg.GetStart().GetVector(), new Vector2(vPoint.x, arrVertexs[nTagTerminalIndex].y), Vector2.right,
                            out vNewIntersection);
                        if (nResult == 0)
                        {
                            vPoint = vNewIntersection;
                        }
                    }
                }
                else // 靠近 固定点（再靠近Y）
                {
                    vPoint.y = arrVertexs[nTagTerminalIndex].y;
                }
            }

            // Same as above for the tag whose x is taken, using a vertical line and skipping
            // nearly vertical segments.
            if (nTagVerticalIndex != -1)
            {
                if (seg != null)
                {
                    if (!CGMath.IsZeroFloat(Mathf.Abs(Vector2.Dot(seg.GetDir(), Vector2.up)) - 1.0f, 0.01f))
                    {
                        Vector2 vNewIntersection;
                        int nResult = CGMath.LineLineIntersection(seg.GetStart().GetVector(),
                            seg.GetEnd().GetVector() - seg.GetStart().GetVector(), new Vector2(arrVertexs[nTagVerticalIndex].x, vPoint.y), Vector2.up,
                            out vNewIntersection);
                        if (nResult == 0)
                        {
                            vPoint = vNewIntersection;
                        }
                    }
                }
                else
                {
                    vPoint.x = arrVertexs[nTagVerticalIndex].x;
                }
            }

            // When a fixed point is given and not ignored, matching it on both axes clears
            // bCeilOperation, and no vertices are reported. Otherwise tags that point at the fixed
            // point are dropped, so only other vertices are reported. vPoint keeps whatever
            // alignment was already applied.
            bool bCeilOperation = true;
            if (bFixed && !bIgnoreFixed)
            {
                if (nTagTerminalIndex == point_in_cross_index && nTagTerminalIndex == nTagVerticalIndex)
                {
                    bCeilOperation = false;
                }
                else
                {
                    if (nTagTerminalIndex == point_in_cross_index)
                    {
                        nTagTerminalIndex = -1;
                    }
                    if (nTagVerticalIndex == point_in_cross_index)
                    {
                        nTagVerticalIndex = -1;
                    }
                }
            }

            OperationVertex opX = null;
            OperationVertex opY = null;
            if (bCeilOperation)
            {
                if (nTagTerminalIndex != -1)
                {
                    opX = arrVertex[nTagTerminalIndex];
                }
                if (nTagVerticalIndex != -1)
                {
                    opY = arrVertex[nTagVerticalIndex];
                }
            }
            return new AdsorbInfo(seg, opX, opY, bCeilOperation);
        }
        /// <summary>
        /// Snaps a whole segment being dragged by vMoveDir, changing vMoveDir in place. First, any
        /// other vertex within half the extent plus radius plus tolerance of the moved line wins:
        /// vMoveDir is changed so the moved centre lines up with that vertex, bNeedTest is cleared,
        /// and the vertex is returned. Otherwise, unless bIsCeilOpera, the segment may snap flush
        /// against a thicker parallel axis-aligned segment, returning null. It also returns null
        /// when nothing snapped.
        /// </summary>
        public OperationVertex AdjustLine(Segment segment, ref Vector2 vMoveDir, ref bool bNeedTest, bool bIsCeilOpera = false)
        {
            if (segment == null)
            {
                return null;
            }
            OperationVertex opStart = segment.GetStart();
            OperationVertex opEnd = segment.GetEnd();
            Vector2 vStart = opStart.GetVector() + vMoveDir;
            Vector2 vEnd = opEnd.GetVector() + vMoveDir;
            Vector2 vCentral = (vStart + vEnd) * 0.5f;
            float fTolerance = segment.GetExtent() * 0.5f + m_fPointRadius + m_fPointEqualTolerance;
            //遍历查找距离这个线小于小于一定范围的点
            List<OperationVertex> arrVertex = m_mapVertex.GetVertexList();
            for (int i = 0; i < arrVertex.Count; ++i)
            {
                // Distance is measured to the moved line through vStart and vEnd. The segment's
                // own endpoints are skipped because they always lie on it.
                if (opStart != arrVertex[i] && opEnd != arrVertex[i] &&//端点异常
                    CGMath.IsZeroFloat(CGMath.PointDistToLine(vStart, vEnd - vStart, arrVertex[i].GetVector()), fTolerance))
                {
                    Vector2 vNewOffset = CGMath.ProjectPointToLine(vCentral, vMoveDir, arrVertex[i].GetVector());
                    // vCentral - vMoveDir is the starting centre. The new vMoveDir carries the
                    // centre from there to the projection of the vertex onto the line through
                    // vCentral along vMoveDir.
                    vMoveDir = vNewOffset - (vCentral - vMoveDir);
                    bNeedTest = false;
                    return arrVertex[i];
                }
            }

            //遍历查找距离这个线小于小于一定范围的线
            if (!bIsCeilOpera)
            {
                Vector2 vSegNormal = segment.GetNormal();
                for (int i = 0; i < m_arrSegment.Count; ++i)
                {
                    if (!segment.Equals(m_arrSegment[i]))
                    {
                        Vector2 vTarNormal = m_arrSegment[i].GetNormal();
                        // Only pairs that are both horizontal or both vertical are tried; a normal
                        // with a near-zero x or near-zero y component marks such a segment.
                        if ((CGMath.IsZeroFloat(vSegNormal.x, 0.01f) && CGMath.IsZeroFloat(vTarNormal.x, 0.01f)) ||
                            (CGMath.IsZeroFloat(vSegNormal.y, 0.01f) && CGMath.IsZeroFloat(vTarNormal.y, 0.01f)))//水平垂直线段
                        {
                            Vector2 vSegStart = m_arrSegment[i].GetStart().GetVector();
                            float fExt = m_arrSegment[i].GetExtent();
                            // fABS is half the amount by which the other segment is thicker.
                            // Example: other extent 0.24 and this one 0.12 give fABS = 0.06. The
                            // moved centre line is placed 0.06 past the other's centre line along
                            // the drag, so both leading faces sit 0.12 from that line and line up.
                            float d = fExt * 0.5f - CGMath.PointDistToLine(vStart, vEnd - vStart, vSegStart);
                            //一定情况下记性特殊处理
                            float fABS = (fExt - segment.GetExtent()) * 0.5f;
                            if (fABS > 0 && d >= -0.07f && d < 0.15f)
                            {
                                Vector2 vNewPos = CGMath.ProjectPointToLine(vCentral, vMoveDir, m_arrSegment[i].GetStart().GetVector());
                                vMoveDir = vNewPos + vMoveDir.normalized * fABS - (vCentral - vMoveDir);
                                bNeedTest = false;
                                return null;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Decides whether a line about to be drawn from vStart may be accepted. It fails if the
        /// line crosses an inner sample edge of any curve segment. It also fails if the line
        /// doubles back along a segment that vStart lies on. That is the case when the angle
        /// between vStart - vEnd and the direction from the segment toward vStart is under 15
        /// degrees.
        /// </summary>
        public bool IsNewLineValid(Vector2 vStart, Vector2 vEnd)
        {
            List<Segment> Segs = new List<Segment>();
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment curSegment = m_arrSegment[i];
                Vector2 vIntersection = Vector2.zero;
                if (curSegment.StructType == SegmentStructType.Curver)
                {
                    bool isCircliar = false;
                    List<Vector2> coordinates = curSegment.GetCirclePartPoints(out isCircliar);
                    // j runs from 1 to Count - 3, so the sample edges touching the curve's first
                    // and last samples are not tested.
                    for (int j = 1; j < coordinates.Count - 2; j++)
                    {
                        int nextIndex = j + 1;
                        int nIntersection = CGMath.SegmentsIntersection(coordinates[j], coordinates[nextIndex], vStart, vEnd,
                            out vIntersection, m_fPointEqualTolerance);
                        if (nIntersection == 0)
                        {
                            return false;
                        }
                    }
                }
                Vector2 vSegStart = curSegment.GetStart().GetVector();
                Vector2 vSegEnd = curSegment.GetEnd().GetVector();
                // Only segments that vStart lies on, within 0.0001, are kept for the angle test
                // below.
                if (CGMath.IsPointOnSegment(vSegStart, vSegEnd, vStart, 0.0001f))//只检测起点
                {
                    Segs.Add(curSegment);
                }                
            }

            foreach (var item in Segs)
            {
                // With several segments at vStart, the reference direction runs from each
                // segment's endpoint farther from vStart toward its nearer one.
                Vector2 vSegStart = item.GetStart().GetVector();
                Vector2 vSegEnd = item.GetEnd().GetVector();

                //获取角度最大的的方向
                Vector2 vSegDir = Vector2.Distance(vSegStart, vStart) >= Vector2.Distance(vSegEnd, vStart) ? vSegEnd - vSegStart : vSegStart - vSegEnd;
                
                //画到新线段端点上
                Vector2 vIntersection = CGMath.ProjectPointToLine(vSegStart, vSegDir, vEnd);

                //线段夹角
                Vector2 _vSegDir;
                // With one segment and vStart at an endpoint, the reference is the direction from
                // the other endpoint toward vStart. With vStart in the middle, it is the direction
                // from vEnd's projection onto the segment toward vStart. A line whose projection
                // lands on vStart, that is a perpendicular one, is accepted at once.
                if (Segs.Count == 1)
                {
                    if (CGMath.IsZeroVector2(vStart - vSegStart, m_fPointEqualTolerance))
                        _vSegDir = vStart - vSegEnd;
                    else if (CGMath.IsZeroVector2(vStart - vSegEnd, m_fPointEqualTolerance))
                        _vSegDir = vStart - vSegStart;
                    else
                    {
                        if (CGMath.IsZeroVector2(vStart - vIntersection, m_fPointEqualTolerance))
                            return true;
                        else
                            _vSegDir = vStart - vIntersection;
                    }
                }
                else
                    _vSegDir = vSegDir;
                // Example: a new line running back over the segment at 10 degrees fails; one
                // leaving at 90 degrees passes.
                float angle = Vector2.Angle((vStart - vEnd).normalized, _vSegDir);
                if (angle < 15f || angle > 345f)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks a candidate line against every segment. It rejects crossing a curve's inner
        /// sample edges, meeting a segment end-on at too sharp an angle, and crossing one at too
        /// sharp an angle. It also rejects near misses, where an endpoint sits between fExt (radius
        /// + 0.0001) and m_fPointTolerance from the other line: too far to merge, too close to look
        /// separate. With defaults that band runs from 0.0601 to 0.121.
        /// </summary>
        public bool IsLineValid(Vector2 vStart, Vector2 vEnd)
        {
            Rect mybound = new Segment2D(vStart, vEnd).GetBound();
            Vector2 testNormal = (vEnd - vStart).normalized;


            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment curSegment = m_arrSegment[i];
                Vector2 vIntersection = Vector2.zero;
                if (m_arrSegment[i].StructType == SegmentStructType.Curver)
                {
                    bool isCircliar = false;
                    List<Vector2> coordinates = curSegment.GetCirclePartPoints(out isCircliar);
                    for (int j = 1; j < coordinates.Count - 2; j++)
                    {
                        int nextIndex = j + 1;
                        int nCurverIntersection = CGMath.SegmentsIntersection(coordinates[j], coordinates[nextIndex], vStart, vEnd,
                            out vIntersection, m_fPointEqualTolerance);
                        if (nCurverIntersection == 0)
                        {
                            return false;
                        }
                    }
                }
                Vector2 vSegStart = curSegment.GetStart().GetVector();
                Vector2 vSegEnd = curSegment.GetEnd().GetVector();
                Vector2 vSegNormal = (vSegEnd - vSegStart).normalized;
                Rect segBound = new Segment2D(vSegStart, vSegEnd).GetBound();
                // Segments whose bounding box does not overlap the new line's box cannot meet it,
                // so the exact tests are skipped for them.
                if (segBound.min.x > mybound.max.x || segBound.max.x < mybound.min.x || segBound.min.y > mybound.max.y || segBound.max.y < mybound.min.y)
                {
                    continue;
                }
                // A result of 0 is handled as the lines meeting at vIntersection, -1 as parallel
                // lines, which are checked for being collinear further down.
                int nIntersection = CGMath.SegmentsIntersection(vSegStart, vSegEnd, vStart, vEnd, out vIntersection, m_fPointEqualTolerance);
                float fExt = m_fPointRadius + 0.0001f;
                if (nIntersection == 0)
                {
                    // The meeting point is an endpoint of either line, so the two touch end-on.
                    // The corner is too sharp when the new line's reversed direction lies within
                    // the cosine limit of the segment's start-to-end direction.
                    if (CGMath.IsZeroVector2(vIntersection - vSegStart, m_fPointEqualTolerance) ||
                        CGMath.IsZeroVector2(vIntersection - vSegEnd, m_fPointEqualTolerance) ||
                        CGMath.IsZeroVector2(vIntersection - vStart, m_fPointEqualTolerance) ||
                        CGMath.IsZeroVector2(vIntersection - vEnd, m_fPointEqualTolerance))//end intersect seg
                    {
                        if (Vector2.Dot((vStart - vEnd).normalized, vSegNormal) > m_fMaxCornerCosine)
                        {
                            return false;
                        }
                    }
                    else//line intersect seg
                    {
                        // A real crossing. The angles at the crossing are measured against the ray
                        // toward the segment's start. Then each endpoint of either line must lie
                        // outside the near-miss band around the other line.
                        Vector2 vTesterNormal = (vSegStart - vIntersection).normalized;
                        float nTesterMoveFwd = Vector2.Dot((vStart - vIntersection).normalized, vTesterNormal);
                        float nTesterMoveBck = Vector2.Dot((vEnd - vIntersection).normalized, vTesterNormal);
                        if (nTesterMoveFwd > m_fMaxCornerCosine || nTesterMoveBck > m_fMaxCornerCosine)
                        {
                            return false;
                        }
                        float d = CGMath.PointDistToLine(vStart, testNormal, vSegStart);
                        if (d > fExt && d < m_fPointTolerance)
                        {
                            return false;
                        }
                        d = CGMath.PointDistToLine(vStart, testNormal, vSegEnd);
                        if (d > fExt && d < m_fPointTolerance)
                        {
                            return false;
                        }
                        d = CGMath.PointDistToLine(vSegStart, vSegNormal, vStart);
                        if (d > fExt && d < m_fPointTolerance)
                        {
                            return false;
                        }
                        d = CGMath.PointDistToLine(vSegStart, vSegNormal, vEnd);
                        if (d > fExt && d < m_fPointTolerance)
                        {
                            return false;
                        }
                    }
                }
                else if (-1 == nIntersection)
                {
                    // Parallel lines matter only when collinear, with the new start on the
                    // segment's line. Then any endpoint pair closer than m_fPointTolerance but
                    // farther than fExt is a near miss.
                    if (CGMath.IsZeroFloat(CGMath.PointDistToLine(vSegStart, vSegNormal, vStart), m_fPointEqualTolerance))
                    {
                        float fDis = CGMath.VectorSize(vSegStart - vStart);
                        if (fDis > fExt && fDis < m_fPointTolerance)
                        {
                            return false;
                        }
                        fDis = CGMath.VectorSize(vSegEnd - vStart);
                        if (fDis > fExt && fDis < m_fPointTolerance)
                        {
                            return false;
                        }
                        fDis = CGMath.VectorSize(vSegStart - vEnd);
                        if (fDis > fExt && fDis < m_fPointTolerance)
                        {
                            return false;
                        }
                        fDis = CGMath.VectorSize(vSegEnd - vEnd);
                        if (fDis > fExt && fDis < m_fPointTolerance)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tests whether point may move to vNewPos. It fails if the new spot is within
        /// m_fPointTolerance on both axes of a linked vertex, or if two consecutive links would
        /// form a corner sharper than the cosine limit. It also fails if a moved edge crosses or
        /// runs into another segment, or if another vertex would end up nearly but not exactly on
        /// top of vNewPos.
        /// </summary>
        public bool TestCanMove(OperationVertex point, Vector2 vNewPos)
        {
            List<OperationVertex> arrPoints = m_mapVertex.GetVertexList();
            List<OperationVertex> arrLinkedPoints = point.GetLinkedVertices();
            if (arrLinkedPoints.Count > 0)
            {
                Vector2 vDir = arrLinkedPoints[0].GetVector() - vNewPos;

                // Consecutive link directions are compared pairwise in the stored link order: 0
                // with 1, 1 with 2, and the last with the first.
                Vector2 vNormalFirst = vDir.normalized, vNormal1 = vNormalFirst, vNormal2 = Vector2.zero;
                for (int i = 0; i < arrLinkedPoints.Count; ++i)
                {
                    Vector2 vSegDir = arrLinkedPoints[i].GetVector() - vNewPos;
                    if (Mathf.Abs(vSegDir.x) < m_fPointTolerance && Mathf.Abs(vSegDir.y) < m_fPointTolerance)
                    {
                        return false;
                    }
                    else if (arrLinkedPoints.Count < 2)
                    {
                        // With a single link there is no corner to test, so the loop ends after
                        // the distance check.
                        break;
                    }

                    int newIndex = (i + 1) % arrLinkedPoints.Count;
                    if (i < arrLinkedPoints.Count - 1)
                    {
                        vDir = arrLinkedPoints[newIndex].GetVector() - vNewPos;
                        vNormal2 = vDir.normalized;
                    }
                    else
                    {
                        vNormal2 = vNormalFirst;
                    }
                    if (Vector2.Dot(vNormal1, vNormal2) > m_fMaxCornerCosine)
                    {
                        return false;
                    }
                    vNormal1 = vNormal2;
                    // Linked vertices are taken out of arrPoints so the final proximity check
                    // ignores them.
                    arrPoints.Remove(arrLinkedPoints[i]);
                }
            }
            for (int i = 0; i < arrLinkedPoints.Count; ++i)
            {
                Vector2 vLineDir = arrLinkedPoints[i].GetVector() - vNewPos;
                Vector2 vNormal1 = vLineDir.normalized;
                for (int j = 0; j < m_arrSegment.Count; ++j)
                {
                    Segment curSegment = m_arrSegment[j];
                    // Segments touching the moved point move with it and are not tested.
                    if (curSegment.GetStart() == point || curSegment.GetEnd() == point)
                    {
                        continue;
                    }
                    Vector2 vInterSection = Vector2.zero;

                    int nIntersection = CGMath.SegmentsIntersection(vNewPos, arrLinkedPoints[i].GetVector(),
                        curSegment.GetStart().GetVector(), curSegment.GetEnd().GetVector(), out vInterSection, m_fPointEqualTolerance);
                    if (0 == nIntersection)
                    {
                        // The crossing is at vNewPos itself. The new edge must not leave too close
                        // in angle to either half of the segment it lands on.
                        if (CGMath.IsZeroVector2(vNewPos - vInterSection, m_fPointEqualTolerance))
                        {
                            Vector2 vDir1 = curSegment.GetStart().GetVector() - vInterSection;
                            Vector2 vDir2 = curSegment.GetEnd().GetVector() - vInterSection;
                            if (Vector2.Dot(vDir1.normalized, vNormal1) > m_fMaxCornerCosine || Vector2.Dot(vDir2.normalized, vNormal1) > m_fMaxCornerCosine)
                            {
                                return false;
                            }
                        }
                        else if (CGMath.IsZeroVector2(arrLinkedPoints[i].GetVector() - vInterSection, m_fPointEqualTolerance))
                        {
                            // The crossing is at the linked end. vWhiteDir is turned to point from
                            // the link along the segment, and -vNormal1 points from the link
                            // toward vNewPos; a dot above the limit means the two nearly overlap.
                            vLineDir = curSegment.GetEnd() - curSegment.GetStart();
                            Vector2 vWhiteDir = vLineDir.normalized;
                            if (arrLinkedPoints[i] == curSegment.GetEnd())
                            {
                                vWhiteDir = -vWhiteDir;
                            }
                            if (Vector2.Dot(vWhiteDir, -vNormal1) > m_fMaxCornerCosine)
                            {
                                return false;
                            }
                        }
                        else//line intersect seg
                        {
                            // Any crossing away from both ends of the new edge is refused.
                            return false;
                        }
                    }
                    else if (-1 == nIntersection)
                    {
                        // Collinear edges are refused when SegmentOverlapTest reports overlap at a
                        // distance below m_fPointEqualTolerance.
                        float fDistance = 0.0f;
                        //检查u是否接近原线段
                        if (CGMath.SegmentOverlapTest(vNewPos, arrLinkedPoints[i].GetVector(),
                            curSegment.GetStart().GetVector(), curSegment.GetEnd().GetVector(),
                            out fDistance) && fDistance < m_fPointEqualTolerance)
                        {
                            return false;
                        }
                    }
                }
            }

            //检查除被移动点相连的点之外的所有点是否接近移动后的线
            arrPoints.Remove(point);
            // A vertex fails only when both axis offsets lie strictly between 0.0001 and
            // m_fPointTolerance. Example with tolerance 0.121: an offset of (0.05, 0.03) fails,
            // while (0.05, 0) and (0, 0) pass.
            for (int i = 0; i < arrPoints.Count; ++i)
            {
                Vector2 vOffset = arrPoints[i].GetVector() - vNewPos;
                float fX = Mathf.Abs(vOffset.x);
                float fY = Mathf.Abs(vOffset.y);
                if (fX < m_fPointTolerance && fX > 0.0001f && fY < m_fPointTolerance && fY > 0.0001f)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Drags a whole segment by vMoveDir and commits the move only if every check passes. The
        /// segment is reverted temporarily when the move runs against its normal, so the rest of
        /// the code can assume a move along +normal. Every early return after that point must
        /// revert it back, or the stored start/end order stays flipped. bNeedTest is true unless
        /// given.
        /// </summary>
        public bool TestMove(Segment segment, Vector2 vMoveDir, bool bNeedTest = true)
        {
            // The move must be at least half the segment's extent plus m_fPointEqualTolerance,
            // 0.061 for extent 0.12, unless bNeedTest is false.
            float fExt = GetSegmentTolerance(segment) + m_fPointEqualTolerance;
            if (CGMath.VectorSize(vMoveDir) < fExt && bNeedTest)
            {
                return false;
            }
            OperationVertex opStart = segment.GetStart();
            OperationVertex opEnd = segment.GetEnd();
            Vector2 vSegNormal = CGMath.VectorNormal(opEnd - opStart);
            // A cosine within 0.0001 of zero means the drag runs along the segment itself, which
            // would not shift the line, so it is refused.
            float cosBetweenSegAndMove = Vector2.Dot(vMoveDir.normalized, vSegNormal);
            bool bSwapStar2End = false;
            if (cosBetweenSegAndMove < -0.0001f)
            {
                segment.Revert();
                bSwapStar2End = true;
                opStart = segment.GetStart();
                opEnd = segment.GetEnd();
                vSegNormal = -vSegNormal;
            }
            else if (cosBetweenSegAndMove < 0.0001f)
            {
                return false;
            }
            Segment preSegment, forwardSegment;
            Vector2 vSegPreNormal, vSegForwardNormal;
            // Slide data for each end. The end call passes the negated normal, so its roles mirror
            // the start call. preSegment and endForwardSegment are the neighbours lying ahead of
            // the move, and forwardSegment and endPreSegment those behind. vSegPreNormal and
            // vSegEndForwardNormal are the slide directions, both with a positive component along
            // the move.
            GetDragLineStartInfo(opStart, opEnd, vSegNormal, out preSegment, out forwardSegment, out vSegPreNormal, out vSegForwardNormal);
            Segment endPreSegment, endForwardSegment;
            Vector2 vSegEndPreNormal, vSegEndForwardNormal;
            GetDragLineStartInfo(opEnd, opStart, -vSegNormal, out endPreSegment, out endForwardSegment, out vSegEndPreNormal, out vSegEndForwardNormal);
            Vector2 vPreStart = opStart.GetVector();
            Vector2 vForwardEnd = opEnd.GetVector();
            Vector2 vNewStart;
            // Each new end is where the moved line crosses the line through the old end along its
            // slide direction. Example: segment (0,0)-(4,0) moved by (0,1), with an upright
            // neighbour at the start, has slide direction (0,1) and new start (0,1).
            CGMath.LineLineIntersection(vPreStart + vMoveDir, vForwardEnd - vPreStart, vPreStart, vSegPreNormal, out vNewStart);
            Vector2 vNewEnd;
            CGMath.LineLineIntersection(vForwardEnd + vMoveDir, vPreStart - vForwardEnd, vForwardEnd, vSegEndForwardNormal, out vNewEnd);
            // Fails for a move that would bring the segment onto the segment opposite it.
            if (!TestSegmentCanMoveToSegment(segment, preSegment, endForwardSegment, vNewStart, vSegPreNormal, vNewEnd, vSegEndForwardNormal))
            {
                if (bSwapStar2End)
                {
                    segment.Revert();
                }
                return false;
            }
            // Fails when the sliding ends would converge too far.
            if (!TestSegmentCanMoveToPoint(segment, vMoveDir, preSegment, endForwardSegment, vNewStart, vSegPreNormal, vNewEnd, vSegEndForwardNormal))
            {
                if (bSwapStar2End)
                {
                    segment.Revert();
                }
                return false;
            }
            // Every other segment is checked against three paths: the moved segment and the paths
            // both ends travel. The neighbours at either end are skipped because they meet those
            // paths by construction.
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment testSeg = m_arrSegment[i];
                if (testSeg != segment && testSeg != preSegment && testSeg != endForwardSegment && testSeg != forwardSegment && testSeg != endPreSegment)
                {
                    if (!TestSegmentIntersect(m_arrSegment[i], vNewStart, vNewEnd, GetSegmentTolerance(segment)))
                    {
                        if (bSwapStar2End)
                        {
                            segment.Revert();
                        }
                        return false;
                    }
                    // Each end's travel path is checked with the half extent of the neighbour it
                    // slides along, or the point radius when there is none.
                    if (!TestSegmentIntersect(m_arrSegment[i], vPreStart, vNewStart, GetSegmentTolerance(preSegment)))
                    {
                        if (bSwapStar2End)
                        {
                            segment.Revert();
                        }
                        return false;
                    }
                    if (!TestSegmentIntersect(m_arrSegment[i], vForwardEnd, vNewEnd, GetSegmentTolerance(endForwardSegment)))
                    {
                        if (bSwapStar2End)
                        {
                            segment.Revert();
                        }
                        return false;
                    }
                }
            }
            // All checks passed. The new ends are reused, moved or created as vertices, then the
            // start and the end are rewired in that order; each call may change links that the
            // other reads.
            OperationVertex ptFwd = CreateDragLinePoint(opStart, vNewStart, preSegment, forwardSegment);
            OperationVertex ptBck = CreateDragLinePoint(opEnd, vNewEnd, endForwardSegment, endPreSegment);
            MoveSegmentPoint(segment, ptFwd, preSegment, forwardSegment, true);
            MoveSegmentPoint(segment, ptBck, endForwardSegment, endPreSegment, false);
            if (bSwapStar2End)
            {
                segment.Revert();
            }
            return true;
        }
        /// <summary>
        /// Sets the segment's extent to fNewThickness unless it grows and some vertex beside it
        /// would end up too close. Only vertices whose projection falls on the segment and that are
        /// not collinear with its ends count. The nearest must be at least fNewThickness / 2 + 2 *
        /// m_fPointRadius + m_fPointEqualTolerance away. Example: 0.24 with radius 0.06 needs
        /// 0.241. On success both ends' corners are recomputed.
        /// </summary>
        public bool TestCanExtent(Segment seg, float fNewThickness)
        {
            OperationVertex opStart = seg.GetStart();
            OperationVertex opEnd = seg.GetEnd();
            List<OperationVertex> arrAllPoints = m_mapVertex.GetVertexList();
            Vector2 vPointsNormal = seg.GetDir();
            //遍历查找距离这个线小于小于一定范围的点
            float dist = 100000000.0f;
            for (int i = 0; i < arrAllPoints.Count; ++i)
            {
                // Vertices at an endpoint's position, or on the segment's line (cross product of
                // the two directions near zero), are skipped.
                if (opStart.GetVector() != arrAllPoints[i].GetVector() && opEnd.GetVector() != arrAllPoints[i].GetVector() && //端点异常
                    !CGMath.IsZeroFloat(CGMath.VectorCross((opStart.GetVector() - arrAllPoints[i].GetVector()).normalized, (opEnd.GetVector() - arrAllPoints[i].GetVector()).normalized), 0.0001f))
                {
                    Vector2 vProjectionPoint = CGMath.ProjectPointToLine(opStart.GetVector(), (opEnd.GetVector() - opStart.GetVector()).normalized, arrAllPoints[i].GetVector());
                    // PointSegmentTest returning -1 is taken to mean the projection falls outside
                    // the segment.
                    if (CGMath.PointSegmentTest(opStart.GetVector(), opEnd.GetVector(), vProjectionPoint) == -1)
                        continue;
                    float fD = CGMath.PointDistToLine(opStart.GetVector(), vPointsNormal, arrAllPoints[i].GetVector());
                    if (fD < dist)
                    {
                        dist = fD;
                    }
                }
            }
            float fTolerance = fNewThickness / 2.0f + m_fPointRadius * 2.0f + m_fPointEqualTolerance;
            if (dist < fTolerance && seg.GetExtent() < fNewThickness)
            {
                return false;
            }
            seg.SetExtent(fNewThickness);
            RecaculateIntersection(opStart);
            RecaculateIntersection(opEnd);
            return true;
        }

        /// <summary>
        /// Moving a vertex changes its own corner outline and the slots facing it at every linked
        /// vertex; RecaculateIntersection updates both.
        /// </summary>
        public void UpdatePointPosition(OperationVertex point, Vector2 vPos)
        {
            point.SetVector(vPos);
            RecaculateIntersection(point);
        }
        /// <summary>
        /// Recomputes the corners at both ends after a segment's extent or shape changed.
        /// </summary>
        public void UpdateSegmentStruct(Segment seg)
        {
            RecaculateIntersection(seg.GetStart());
            RecaculateIntersection(seg.GetEnd());
        }

        public List<OperationVertex> GetLayerVertexList()
        {
            return m_mapVertex.GetVertexList();
        }
        /// <summary>
        /// Returns a new list, so callers may add or remove entries without affecting the layer;
        /// the Segment objects themselves are shared.
        /// </summary>
        public List<Segment> GetLayerSegmentList()
        {
            List<Segment> arrSegments = new List<Segment>();
            arrSegments.AddRange(m_arrSegment);
            return arrSegments;
        }

        /// <summary>
        /// New list of the preview segments recorded by AddLineValidate.
        /// </summary>
        public List<Segment> GetLayerTempSegmentList()
        {
            List<Segment> arrSegments = new List<Segment>();
            arrSegments.AddRange(m_temSegment);
            return arrSegments;
        }
        public List<Ring> GetLayerClosedRingList()
        {
            List<Ring> arrClosedRing = new List<Ring>();
            arrClosedRing.AddRange(m_arrClosedRing);
            return arrClosedRing;
        }

        public List<Segment> GetLayerOpenRingList()
        {
            List<Segment> arrOpenRing = new List<Segment>();
            arrOpenRing.AddRange(m_arrOpenRing);
            return arrOpenRing;
        }

        /// <summary>
        /// Clamps the radius to at least 0.0005 and derives the tolerance from it. Example: 0.05
        /// gives 2 * 0.05 + 0.001 = 0.101.
        /// </summary>
        public void SetPointRadius(float fRadius)
        {
            if (fRadius < 0.0005f)
            {
                fRadius = 0.0005f;
            }
            m_fPointRadius = fRadius;
            m_fPointTolerance = 2.0f * m_fPointRadius + m_fPointEqualTolerance;
        }
        public float GetPointRadius()
        {
            return m_fPointRadius;
        }
        public float GetPointTolerace()
        {
            return m_fPointTolerance;
        }
        /// <summary>
        /// Values outside [0, 1] are ignored and the old limit stays. A larger value rejects fewer
        /// corners, allowing sharper ones.
        /// </summary>
        public void SetMaxCosine(float fCornerCosine)
        {
            if (fCornerCosine < 0.0f || fCornerCosine > 1.0f)
            {
                return;
            }
            m_fMaxCornerCosine = fCornerCosine;
        }
        /// <summary>
        /// Negative extents below -0.0001 are ignored; the value applies only to segments created
        /// afterwards.
        /// </summary>
        public void SetDefaultExtent(float fExtent)
        {
            if (fExtent < -0.0001f)
            {
                return;
            }
            m_fDefaultSegmentExtent = fExtent;
        }
        public float GetDefaultSegmentExtent()
        {
            return m_fDefaultSegmentExtent;
        }

        /// <summary>
        /// Builds the outline of a ring as points. A straight edge contributes its starting vertex;
        /// a curve edge contributes all its sample points, reversed when they do not start at this
        /// vertex (0.01 tolerance). Every ring edge needs a segment in m_arrSegment, since for an
        /// edge without one GetSegment returns null and reading StructType throws.
        /// </summary>
        public List<Vector2> GetPolyon(Ring ring)
        {
            List<OperationVertex> vertices = ring.GetVertexArray();
            var points = new List<Vector2>();
            // Polygon should always be closed ring.
            int maxLoop = vertices.Count - 1;
            for (int i = 0; i < maxLoop; i++)
            {
                int nextIndex = (i + 1) % vertices.Count;
                Segment seg = GetSegment(vertices[i], vertices[nextIndex]);
                switch (seg.StructType)
                {
                    case SegmentStructType.Normal:
                        {
                            points.Add(vertices[i].GetVector());
                            break;
                        }
                    case SegmentStructType.Curver:
                        {
                            bool isCircliar = false;
                            var arr = seg.GetCirclePartPoints(out isCircliar);
                            if (!CGMath.IsZeroVector2(arr[0] - vertices[i].GetVector(), 0.01f))
                            {
                                arr.Reverse();
                            }
                            points.AddRange(arr);
                            break;
                        }
                }
            }
            return points;
        }

        /// <summary>
        /// Returns a copy of the corner points between links vPre and vNext at vMid. vNext must be
        /// the link right after vPre in vMid's order, or this throws. Example: with links [A, B,
        /// C], vPre = C and vNext = A give slot 2, since (2 + 1) % 3 = 0.
        /// </summary>
        public List<Vector2> GetSegmentIntersections(OperationVertex vPre, OperationVertex vMid, OperationVertex vNext)
        {
            if (!m_mapSegIntersects.ContainsKey(vMid))
            {
                throw new System.Exception("[OperationLayer.GetSegmentIntersections] Attempt to get intersection with invalid operation vertex");
            }

            int nPreIndex = vMid.GetLinkedIndex(vPre);
            int nNextIndex = vMid.GetLinkedIndex(vNext);

            if (nPreIndex < 0 || nNextIndex < 0 || (nPreIndex + 1) % vMid.GetLinkedCount() != nNextIndex)
            {
                throw new System.Exception("[OperationLayer.GetSegmentIntersections] Attempt to get intersection with invalid connected operation vertex");
            }
            return new List<Vector2>(m_mapSegIntersects[vMid][nPreIndex]);
        }

        /// <summary>
        /// An unknown vertex throws, while an out-of-range slot just yields an empty list.
        /// </summary>
        public List<Vector2> GetOpVertexIntersections(OperationVertex vMid, int nIndex)
        {
            if (!m_mapSegIntersects.ContainsKey(vMid))
            {
                throw new System.Exception("[OperationLayer.GetOpVertexIntersections] Attempt to get intersection with invalid operation vertex");
            }
            if (nIndex < 0 || nIndex >= m_mapSegIntersects[vMid].Count)
            {
                return new List<Vector2>();
            }
            return new List<Vector2>(m_mapSegIntersects[vMid][nIndex]);
        }

        /// <summary>
        /// Finds the segment joining the two vertices in either direction, comparing by identity,
        /// with a linear scan. With bSetStart, a segment found the other way round is reversed in
        /// place so vPoint1 becomes its start, which changes the stored segment for every user.
        /// </summary>
        public Segment GetSegment(OperationVertex vPoint1, OperationVertex vPoint2, bool bSetStart = false)
        {
            int index = m_arrSegment.FindIndex((seg) =>
            {
                if (seg.GetStart() == vPoint1 && seg.GetEnd() == vPoint2)
                {
                    return true;
                }
                else if (seg.GetEnd() == vPoint1 && seg.GetStart() == vPoint2)
                {
                    if (bSetStart)
                    {
                        seg.Revert();
                    }
                    return true;
                }
                return false;
            });
            if (index < 0)
            {
                return null;
            }
            return m_arrSegment[index];
        }

        /// <summary>
        /// Writes vertices first, as positions in m_mapVertex order, then rings as vertex indexes,
        /// so SerializeIn can resolve indexes after loading the vertices. Ring vertices are looked
        /// up by position, not identity; one that finds no index is left out with an error logged.
        /// Each open segment is written as two index nodes, followed by segment and curve data.
        /// </summary>
        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            List<Vector2> arrVertex = m_mapVertex.GetVectors();
            XmlNode vertexList = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
            parent.AppendChild(vertexList);

            for (int i = 0; i < arrVertex.Count; ++i)
            {
                XmlNode Vertex = doc.CreateNode(XmlNodeType.Element, "Vertex", null);
                vertexList.AppendChild(Vertex);
                XmlWrapper.CreateNode(doc, Vertex, "x", arrVertex[i].x.ToString());
                XmlWrapper.CreateNode(doc, Vertex, "y", arrVertex[i].y.ToString());
            }

            //序列化封闭环
            XmlNode CloseRings = doc.CreateNode(XmlNodeType.Element, "CloseRings", null);
            parent.AppendChild(CloseRings);
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                XmlNode Ring = doc.CreateNode(XmlNodeType.Element, "Ring", null);
                CloseRings.AppendChild(Ring);
                List<OperationVertex> arrVertices = m_arrClosedRing[i].GetVertexArray();
                // Count - 1 leaves out the closing repeat; SerializeIn wraps from the last stored
                // vertex back to the first.
                for (int j = 0; j < arrVertices.Count - 1; ++j)
                {
                    Vector2 pos = arrVertices[j].GetVector();
                    int nIndex = m_mapVertex.GetVertexIndex(pos, m_fPointEqualTolerance);
                    if (-1 != nIndex)
                    {
                        XmlNode VertexIndex = doc.CreateNode(XmlNodeType.Element, "Vertex", null);
                        Ring.AppendChild(VertexIndex);
                        // The element names carry the position j, but SerializeIn reads only each
                        // child's inner text, so the node order is what matters.
                        XmlWrapper.CreateNode(doc, VertexIndex, "VI" + j, "" + nIndex);
                    }
                    else
                    {
                        Debug.LogError(" ~~~~ m_arrClosedRing" + "      index " + " == -1 ~~~~");
                    }
                }
            }
            //序列化开环
            XmlNode Rings = doc.CreateNode(XmlNodeType.Element, "Rings", null);
            parent.AppendChild(Rings);
            for (int i = 0; i < m_arrOpenRing.Count; ++i)
            {
                XmlNode Ring = doc.CreateNode(XmlNodeType.Element, "Ring", null);
                Rings.AppendChild(Ring);
                int nIndex = m_mapVertex.GetVertexIndex(m_arrOpenRing[i].GetStart().GetVector(), 0.0001f);
                if (-1 != nIndex)
                {
                    XmlWrapper.CreateNode(doc, Ring, "VI" + i, "" + nIndex);
                    nIndex = m_mapVertex.GetVertexIndex(m_arrOpenRing[i].GetEnd().GetVector(), 0.0001f);
                    XmlWrapper.CreateNode(doc, Ring, "VI" + i, "" + nIndex);
                }
                else
                {
                    Debug.LogError(" ~~~~ m_arrOpenRing" + "      index " + " == -1 ~~~~");
                }
            }

            SerializeOutSegments(doc, parent);
            SerializeOutCurvers(doc, parent);
        }
        /// <summary>
        /// Rebuilds the layer from nodes under parent. Vertices are added in stored order so ring
        /// indexes match. Closed rings are recreated and their edges found or created as segments
        /// of extent 0.12, stored open segments are added, then segment data and curves are loaded.
        /// Returns whether any closed ring exists. A vertex with an empty coordinate resets the
        /// layer and returns false; a ring with a bad index, or one Ring.Create reports invalid, is
        /// skipped with a warning.
        /// </summary>
        public bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            XmlNode operation = parent;
            if (operation != null)
            {
                // Only the vertex map is cleared here. Segments and curves already in the layer
                // stay; DeepCopy always loads into a fresh layer.
                m_mapVertex.Clear();
                XmlNodeList VertexList = operation.SelectSingleNode("VertexList").SelectNodes("Vertex");
                if (VertexList != null)
                {
                    foreach (XmlNode Vertex in VertexList)
                    {
                        string x = XmlWrapper.GetNodeValue(Vertex, "x");
                        string y = XmlWrapper.GetNodeValue(Vertex, "y");
                        if (x != "" && y != "")
                        {
                            Vector2 v = new Vector2(float.Parse(x), float.Parse(y));
                            // Vertices are appended in stored order, so an index N read below
                            // means the Nth Vertex node.
                            m_mapVertex.PrivateAddVertex(v);
                        }
                        else
                        {
                            Debug.LogError("Invalid operation point.");
                            Reset();
                            return false;
                        }
                    }
                }

                //解析封闭环
                XmlNode closeRings = parent.SelectSingleNode("CloseRings");
                if (closeRings != null)
                {
                    m_arrClosedRing.Clear();
                    XmlNodeList ringList = closeRings.SelectNodes("Ring");
                    if (ringList != null)
                    {
                        foreach (XmlNode ri in ringList)
                        {
                            List<OperationVertex> opList = new List<OperationVertex>();
                            bool bInvalidRing = false;
                            foreach (XmlNode pn in ri.ChildNodes)
                            {
                                string strIndex = pn.InnerText;
                                int nIndex = 0;
                                // Each child's inner text is a vertex index. A non-number, or an
                                // index outside the loaded vertices, rejects the whole ring.
                                if (int.TryParse(strIndex, out nIndex) && nIndex > -1 && nIndex < m_mapVertex.GetVertexList().Count)
                                {
                                    opList.Add(m_mapVertex[nIndex]);
                                }
                                else
                                {
                                    Debug.LogWarning("Invalid ring point index: " + strIndex);
                                    bInvalidRing = true;
                                    break;
                                }
                            }
                            if (bInvalidRing)
                            {
                                Debug.LogWarning("Invalid closed ring found, skipped.");
                                continue;
                            }
                            var cr = Ring.Create(opList, true);
                            if (!cr.IsValid())
                            {
                                Debug.LogWarning("Invalid closed ring found, skipped.");
                                continue;
                            }
                            m_arrClosedRing.Add(cr);
                            for (int i = 0; i < opList.Count; ++i)
                            {
                                // The stored list has no closing repeat, so the edge from the last
                                // vertex back to the first comes from the wrap-around index. An
                                // edge already created by an earlier ring only gains this ring. A
                                // new edge is added linked, with extent 0.12 until
                                // SerializeInAndSortSegments loads its stored data.
                                int nextIndex = (i + 1) % opList.Count;
                                Segment seg = GetSegment(opList[i], opList[nextIndex]);
                                if (seg != null)
                                {
                                    seg.AddReleatedRing(cr);
                                }
                                else
                                {
                                    Segment newSeg = new Segment(opList[i], opList[nextIndex], 0.12f);
                                    List<Ring> rings = new List<Ring>();
                                    rings.Add(cr);
                                    AddNewSegment(newSeg, rings);
                                }
                            }
                        }
                    }
                }

                //解析开环
                XmlNode rings1 = parent.SelectSingleNode("Rings");
                if (rings1 != null)
                {
                    m_arrOpenRing.Clear();
                    XmlNodeList ringList1 = rings1.SelectNodes("Ring");
                    if (ringList1 != null)
                    {
                        foreach (XmlNode ri1 in ringList1)
                        {
                            List<OperationVertex> opList1 = new List<OperationVertex>();
                            bool bInvalidRing = false;
                            foreach (XmlNode pn in ri1.ChildNodes)
                            {
                                string strIndex = pn.InnerText;
                                int nIndex = 0;
                                if (int.TryParse(strIndex, out nIndex) && nIndex > -1 && nIndex < m_mapVertex.GetVertexList().Count)
                                {
                                    opList1.Add(m_mapVertex[nIndex]);
                                }
                                else
                                {
                                    Debug.LogWarning("Invalid segment point index: " + strIndex);
                                    bInvalidRing = true;
                                    break;
                                }
                            }
                            if (bInvalidRing)
                            {
                                Debug.LogWarning("Invalid segment points.");
                                continue;
                            }
                            // Open rings are stored as single segments, so exactly two indexes are
                            // required. AddNewSegment ignores a pair that is already linked, such
                            // as an edge already added by a closed ring.
                            if (opList1.Count != 2)
                            {
                                Debug.LogWarning("Invalid segment found, count is not 2, skipped.");
                                continue;
                            }
                            Segment testSeg = new Segment(opList1[0], opList1[1], 0.12f);
                            AddNewSegment(testSeg, null);
                        }
                    }
                }

                // Segment data is matched only after every segment exists. Curves are appended to
                // m_arrCurver without clearing it first.
                SerializeInAndSortSegments(doc, parent);
                SerializeInCurvers(doc, parent);
            }
            return m_arrClosedRing.Count > 0;
        }

        /// <summary>
        /// Matches each stored segment to a live one by Equals and loads its data. The stored order
        /// replaces m_arrSegment only when every live segment was matched; otherwise the matched
        /// ones go first, in stored order, before the unmatched ones. Scanning stops at the first
        /// stored segment with no match.
        /// </summary>
        private void SerializeInAndSortSegments(XmlDocument doc, XmlNode parent)
        {
            XmlNode segmentNode = parent.SelectSingleNode("Segments");
            if (segmentNode != null)
            {
                XmlNodeList segmentList = segmentNode.SelectNodes("Segment");
                if (segmentList != null)
                {
                    List<Segment> arrTempSegments = new List<Segment>();
                    for (int i = 0; i < segmentList.Count; ++i)
                    {
                        XmlNode seg = segmentList[i];
                        Vector2 start, end;
                        XmlWrapper.GetVector2(seg, "Start", out start);
                        XmlWrapper.GetVector2(seg, "End", out end);
                        // A probe segment with throwaway vertices at the stored positions; the
                        // live segment is found through Segment.Equals.
                        Segment testSeg = new Segment(new OperationVertex(start, false), new OperationVertex(end, false), 0.12f);
                        Segment curSeg = m_arrSegment.Find((s) => { return s.Equals(testSeg); });
                        if (curSeg == null)
                        {
                            break;
                        }
                        else
                        {
                            curSeg.SerializeIn(doc, seg);
                            arrTempSegments.Add(curSeg);
                            // Removing each match keeps a later stored entry from matching the
                            // same segment again.
                            m_arrSegment.Remove(curSeg);
                        }
                    }
                    if (m_arrSegment.Count <= 0)
                    {
                        m_arrSegment = arrTempSegments;
                    }
                    else
                    {
                        m_arrSegment.InsertRange(0, arrTempSegments);
                    }
                }
            }
        }
        /// <summary>
        /// Appends one new Curver per stored Curver node.
        /// </summary>
        private void SerializeInCurvers(XmlDocument doc, XmlNode parent)
        {
            XmlNode curverNode = parent.SelectSingleNode("Curvers");
            if (curverNode != null)
            {
                XmlNodeList curverList = curverNode.SelectNodes("Curver");
                if (curverList != null)
                {
                    for (int i = 0; i < curverList.Count; ++i)
                    {
                        XmlNode curverXml = curverList[i];
                        Curver curver = new Curver();
                        curver.SerializeIn(doc, curverXml);
                        m_arrCurver.Add(curver);
                    }
                }
            }
        }
        /// <summary>
        /// Segments are written in list order, which SerializeInAndSortSegments restores.
        /// </summary>
        private void SerializeOutSegments(XmlDocument doc, XmlNode parent)
        {
            XmlNode segments = doc.CreateNode(XmlNodeType.Element, "Segments", null);
            parent.AppendChild(segments);
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                XmlNode seg = XmlWrapper.CreateSubNode(doc, segments, "Segment");
                m_arrSegment[i].SerializeOut(doc, seg);
            }
        }
        private void SerializeOutCurvers(XmlDocument doc, XmlNode parent)
        {
            XmlNode curvers = doc.CreateNode(XmlNodeType.Element, "Curvers", null);
            parent.AppendChild(curvers);
            for (int i = 0; i < m_arrCurver.Count; ++i)
            {
                XmlNode curve = XmlWrapper.CreateSubNode(doc, curvers, "Curver");
                m_arrCurver[i].SerializeOut(doc, curve);
            }
        }
        /// <summary>
        /// Reads the overlap map as last built by UpdateOverlapRings in PostChanged; edits since
        /// then are not reflected.
        /// </summary>
        public bool TestRingOverlap(Ring src, Ring test)
        {
            return m_mapOverlapRings.ContainsKey(src) &&
            m_mapOverlapRings[src].Contains(test);
        }

        /// <summary>
        /// Null-safe. Like TestRingOverlap, it reflects the last UpdateOverlapRings.
        /// </summary>
        public bool TestRingContain(Ring src, Ring test)//src包含test
        {
            if (src == null || test == null)
            {
                return false;
            }

            return m_mapContainRings.ContainsKey(src) &&
                m_mapContainRings[src].Contains(test);
        }

        /// <summary>
        /// Splits seg at the point nearest vPos. A straight segment projects vPos onto its line; a
        /// curve projects it onto the first sample edge that contains the projection, or else the
        /// last edge tried. If a vertex already sits within m_fPointTolerance of the result,
        /// nothing changes and segList comes back empty. Otherwise a new vertex replaces seg with
        /// two segments of the same extent, both ending at the new vertex. Every ring of seg gets
        /// the vertex inserted between seg's ends.
        /// </summary>
        public void BreakSegment(Segment seg, Vector2 vPos, out List<Segment> segList)
        {
            OperationVertex vLinkedStart = seg.GetStart();
            OperationVertex vLinkedEnd = seg.GetEnd();
            SegmentStructType t = seg.StructType;
            switch (t)
            {
                case SegmentStructType.Normal:
                    {
                        vPos = CGMath.ProjectPointToLine(vLinkedStart.GetVector(), seg.GetDir(), vPos);
                    }
                    break;
                case SegmentStructType.Curver:
                    {
                        var projection = vPos;
                        for (int idx = 0; idx < seg.CurverPoints.Count - 1; idx++)
                        {
                            int nextIdx = idx + 1;
                            var dir = (seg.CurverPoints[nextIdx] - seg.CurverPoints[idx]).normalized;
                            projection = CGMath.ProjectPointToLine(seg.CurverPoints[idx], dir, vPos);
                            if (CGMath.IsPointOnSegment(seg.CurverPoints[idx], seg.CurverPoints[nextIdx], projection, 0.0001f))
                            {
                                break;
                            }
                        }
                        vPos = projection;                       
                    }
                    break;
                default:
                    break;
            }
            segList = new List<Segment>();
            // The existing-vertex check runs before any change, so a break onto an existing vertex
            // leaves seg intact.
            if (m_mapVertex.GetVertexIndex(vPos, m_fPointTolerance) >= 0)
            {
                return;
            }
            OperationVertex midVertex = m_mapVertex.AddVertex(vPos);
            seg.Delete();
            m_arrSegment.Remove(seg);
            m_arrOpenRing.Remove(seg);
            SimpleUnlinkPoints(vLinkedStart, vLinkedEnd);
            SimpleUnlinkPoints(vLinkedEnd, vLinkedStart);
            Segment newSeg1 = new Segment(vLinkedStart, midVertex, seg.GetExtent());
            Segment newSeg2 = new Segment(vLinkedEnd, midVertex, seg.GetExtent());
            // Curve halves stay curves. The half whose fixed end matches the first or last sample,
            // within 0.01, takes the neighbouring sample as its control point.
            if (seg.StructType == SegmentStructType.Curver)
            {
                List<Vector2> coordinates = seg.CurverPoints;
                if (CGMath.IsZeroVector2(vLinkedStart.GetVector() - coordinates[0], 0.01f))
                {
                    newSeg1.StructType = SegmentStructType.Curver;
                    newSeg1.CircleCurverCtrlPoint = new OperationVertex(coordinates[1]);
                }
                else if (CGMath.IsZeroVector2(vLinkedStart.GetVector() - coordinates[coordinates.Count - 1], 0.01f))
                {
                    newSeg1.StructType = SegmentStructType.Curver;
                    newSeg1.CircleCurverCtrlPoint = new OperationVertex(coordinates[coordinates.Count - 2]);
                }
                if (CGMath.IsZeroVector2(vLinkedEnd.GetVector() - coordinates[0], 0.01f))
                {
                    newSeg2.StructType = SegmentStructType.Curver;
                    newSeg2.CircleCurverCtrlPoint = new OperationVertex(coordinates[1]);
                }
                else if (CGMath.IsZeroVector2(vLinkedEnd.GetVector() - coordinates[coordinates.Count - 1], 0.01f))
                {
                    newSeg2.StructType = SegmentStructType.Curver;
                    newSeg2.CircleCurverCtrlPoint = new OperationVertex(coordinates[coordinates.Count - 2]);
                }
            }




            // Both halves inherit seg's rings. Since both run toward the new vertex, ring order
            // comes from InsertPoint rather than from segment direction.
            List<Ring> arrRings = seg.GetReleatedRings();
            AddNewSegment(newSeg1, arrRings);
            AddNewSegment(newSeg2, arrRings);
            for (int i = 0; i < arrRings.Count; i++)
            {
                arrRings[i].InsertPoint(vLinkedStart, vLinkedEnd, midVertex);
            }
            segList.Add(newSeg1);
            segList.Add(newSeg2);

        }

        /// <summary>
        /// Shortens the segment at nIndex to run from its start to Vertex, and adds a piece from
        /// Vertex to the old end, appended at the end of m_arrSegment. The piece is skipped if
        /// Vertex is already linked to the end. When Vertex is already linked to the start, the
        /// segment is only marked deleted. Deleted segments stay in the list so other indexes in a
        /// break map keep pointing at the same segments; BreakupSegments removes them afterwards.
        /// </summary>
        protected void SplitSegment(int nIndex, OperationVertex Vertex)
        {
            if (nIndex < 0 || nIndex >= m_arrSegment.Count)
            {
                return;
            }
            Segment curSeg = m_arrSegment[nIndex];
            if (curSeg.GetStart() == Vertex || curSeg.GetEnd() == Vertex)
            {
                return;
            }
            // Both directions are unlinked first, so the link slots and corner entries of the old
            // span are gone before the new links are made.
            SimpleUnlinkPoints(curSeg.GetStart(), curSeg.GetEnd());
            SimpleUnlinkPoints(curSeg.GetEnd(), curSeg.GetStart());
            OperationVertex curEnd = curSeg.GetEnd();
            if (!Vertex.IsLinked(curEnd))

            {
                AddNewSegment(new Segment(Vertex, curEnd, curSeg.Extent), curSeg.GetReleatedRings());
            }
            if (Vertex.IsLinked(curSeg.GetStart()))
            {
                curSeg.Delete();
                return;
            }
            // The segment object is kept and shortened, so rings and other holders still refer to
            // a live segment; MarkDirty flags its changed geometry.
            curSeg.MarkDirty();
            curSeg.SetEnd(Vertex);
            LinkPoints(curSeg.GetStart(), Vertex);
            LinkPoints(curSeg.GetEnd(), curSeg.GetStart());
        }

        /// <summary>
        /// Applies a break map from InsertLine. Each key is an index into m_arrSegment, and its
        /// value the one or two vertices at which that segment must be cut. Rings that used the
        /// segment get the points inserted, and the segment is cut with SplitSegment. Deleted
        /// pieces are then swept out of the segment and open lists, and rings dirtied by single
        /// cuts are checked for chords.
        /// </summary>
        protected void BreakupSegments(Dictionary<int, List<OperationVertex>> mapBreakSegs)
        {
            List<Ring> arrDirtyRing = new List<Ring>();
            foreach (var item in mapBreakSegs)
            {
                if (item.Value.Count < 2)
                {
                    for (int i = 0; i < m_arrClosedRing.Count; i++)
                    {
                        if (m_arrClosedRing[i].BreakupSegment(item.Value, m_arrSegment[item.Key])
                            && !arrDirtyRing.Contains(m_arrClosedRing[i]))
                        {
                            arrDirtyRing.Add(m_arrClosedRing[i]);
                        }
                    }
                    SplitSegment(item.Key, item.Value[0]);
                }
                else
                {
                    List<Ring> arrRingRecord = new List<Ring>();
                    for (int i = 0; i < m_arrClosedRing.Count; i++)
                    {
                        if (m_arrClosedRing[i].BreakupSegment(item.Value, m_arrSegment[item.Key]))
                        {
                            arrRingRecord.Add(m_arrClosedRing[i]);
                        }
                    }
                    // Two cut points must be applied from the segment's start outward, because the
                    // second cut goes into the piece SplitSegment appended last. Example: segment
                    // (0,0)-(10,0) with points (3,0) and (6,0): (0,0)-(3,0) dot (6,0)-(3,0) is -9,
                    // so the cut at (3,0) comes first, then the appended (3,0)-(10,0) is cut at
                    // (6,0).
                    Vector2 vSeg = m_arrSegment[item.Key].GetStart() - item.Value[0];
                    Vector2 testDir = item.Value[1] - item.Value[0];
                    float testAngle = Vector2.Dot(vSeg, testDir);
                    if (testAngle < 0.0f)
                    {
                        SplitSegment(item.Key, item.Value[0]);
                        SplitSegment(m_arrSegment.Count - 1, item.Value[1]);
                    }
                    else
                    {
                        SplitSegment(item.Key, item.Value[1]);
                        SplitSegment(m_arrSegment.Count - 1, item.Value[0]);
                    }
                    for (int i = 0; i < arrRingRecord.Count; i++)
                    {
                        UpdateSegmentInfo(arrRingRecord[i]);
                    }
                }
            }
            // Removed from the end backwards, so RemoveAt does not shift entries still to be
            // visited.
            List<Segment> arrRemovedSegment = new List<Segment>();
            for (int i = m_arrSegment.Count - 1; i > -1; --i)
            {
                if (m_arrSegment[i].IsDelete())
                {
                    arrRemovedSegment.Add(m_arrSegment[i]);
                    m_arrSegment.RemoveAt(i);
                }
            }
            for (int i = 0; i < arrRemovedSegment.Count; ++i)
            {
                m_arrOpenRing.Remove(arrRemovedSegment[i]);
            }
            SplitRings(arrDirtyRing);
        }
        /// <summary>
        /// Splits a ring at chords. If two vertices that are not neighbours along the ring are
        /// directly linked, the ring is cut in two along that link, and both parts are checked
        /// again. For i = 0, the chord search skips the last real vertex, a neighbour of vertex 0;
        /// the closing repeat of vertex 0 is never part of a new ring.
        /// </summary>
        protected bool SplitClosedRing(Ring ring, ref List<Ring> NewRings)
        {
            // Returns false only when NewRings is null. Otherwise it returns true, with NewRings
            // holding either ring itself or the pieces it was cut into.
            if (NewRings == null)
            {
                return false;
            }
            List<OperationVertex> vertices = ring.GetVertexArray();
            int nCount = vertices.Count;
            int maxLoop = nCount - 1;
            for (int i = 0; i < maxLoop; ++i)
            {
                // Example: ring [a, b, c, d, a] has nCount 5 and maxLoop 4. For i = 0 only j = 2
                // is tried, for i = 1 only j = 3. If a is linked to c, the pieces are [a, b, c]
                // and [a, c, d].
                int upperLimit = (i == 0) ? (maxLoop - 1) : maxLoop;
                // Starting at i + 2 skips the direct neighbour, which is always linked.
                for (int j = i + 2; j < upperLimit; ++j)
                {
                    if (vertices[i].IsLinked(vertices[j]))
                    {
                        List<OperationVertex> arrNewVertex = new List<OperationVertex>();
                        for (int k = i; k <= j; ++k)
                        {
                            arrNewVertex.Add(vertices[k]);
                        }
                        Ring ringi = Ring.Create(arrNewVertex, false);
                        Assert.IsNotNull(ringi);
                        // Each piece is split again on its own, so a ring with several chords ends
                        // up fully divided.
                        if (ringi.IsValid())
                        {
                            SplitClosedRing(ringi, ref NewRings);
                        }
                        arrNewVertex.Clear();
                        for (int k = 0; k <= i; ++k)
                        {
                            arrNewVertex.Add(vertices[k]);
                        }
                        // The second piece keeps vertices 0..i and j..maxLoop-1, leaving out those
                        // between the chord's ends.
                        for (int k = j; k < maxLoop; ++k)
                        {
                            arrNewVertex.Add(vertices[k]);
                        }
                        Ring ringj = Ring.Create(arrNewVertex, false);
                        Assert.IsNotNull(ringj);
                        if (ringj != null && ringj.IsValid())
                        {
                            SplitClosedRing(ringj, ref NewRings);
                        }
                        return true;
                    }
                }
            }
            NewRings.Add(ring);
            return true;
        }
        /// <summary>
        /// The first new ring takes the old ring's slot and the others are appended, so other rings
        /// keep their indexes; the old ring is Delete()d. Nothing happens if ring is absent or
        /// there are no new rings.
        /// </summary>
        protected void UpdateRings(ref List<Ring> OldRings, Ring ring, List<Ring> NewRings)
        {
            int nIndex = OldRings.FindIndex((item) => { return item == ring; });
            if (nIndex < 0 || nIndex >= OldRings.Count ||
                NewRings.Count < 1)
            {
                return;
            }
            OldRings[nIndex].Delete();
            OldRings[nIndex] = NewRings[0];
            for (int i = 1; i < NewRings.Count; ++i)
            {
                OldRings.Add(NewRings[i]);
            }
        }
        /// <summary>
        /// Only rings marked dirty are checked, and only a split into two or more pieces changes
        /// anything; the pieces are then registered on their segments.
        /// </summary>
        protected void SplitRings(List<Ring> ClosedRings)
        {
            for (int i = 0; i < ClosedRings.Count; ++i)
            {
                Ring ring = ClosedRings[i];
                if (ring.IsDirty())
                {
                    List<Ring> NewRings = new List<Ring>();
                    if (SplitClosedRing(ring, ref NewRings) && NewRings.Count > 1)
                    {
                        UpdateRings(ref m_arrClosedRing, ClosedRings[i], NewRings);
                        for (int j = 0; j < NewRings.Count; j++)
                        {
                            UpdateSegmentInfo(NewRings[j]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finished segments are collected first and removed afterwards, since removing while
        /// indexing forward would skip entries.
        /// </summary>
        protected void UpdateOpenRings()
        {
            List<Segment> arrSegs = new List<Segment>();
            for (int i = 0; i < m_arrOpenRing.Count; ++i)
            {
                if (m_arrOpenRing[i].IsInClosedRing() || m_arrOpenRing[i].IsDelete())
                {
                    arrSegs.Add(m_arrOpenRing[i]);
                }
            }
            for (int i = 0; i < arrSegs.Count; ++i)
            {
                m_arrOpenRing.Remove(arrSegs[i]);
            }
        }

        /// <summary>
        /// Adds seg to the graph unless its ends are the same vertex or already linked, so
        /// AddNewSegment never puts a second segment between two linked vertices. The segment is
        /// stored before linking because LinkPoints looks it up to read its extent. With no rings
        /// given it becomes open; otherwise it is tagged with each ring.
        /// </summary>
        public void AddNewSegment(Segment seg, List<Ring> ReleatedClosedRings)
        {
            OperationVertex vLinkedStart = seg.GetStart();
            OperationVertex vLinkedEnd = seg.GetEnd();
            if (vLinkedStart.IsLinked(vLinkedEnd) || vLinkedStart == vLinkedEnd)
            {
                return;
            }
            m_arrSegment.ListAdd(seg);
            seg.MarkAsNew();
            LinkPoints(vLinkedStart, vLinkedEnd);
            LinkPoints(vLinkedEnd, vLinkedStart);

            if (ReleatedClosedRings == null || ReleatedClosedRings.Count == 0)
            {
                m_arrOpenRing.Add(seg);
            }
            else
            {
                for (int i = 0; i < ReleatedClosedRings.Count; i++)
                {
                    seg.AddReleatedRing(ReleatedClosedRings[i]);
                }
            }
        }

        //add curver to arrCurver
        public void AddCurverToList(Curver curver)
        {
            // Stores the curve without inserting any segments; AddCurver inserts them before
            // calling this.
            m_arrCurver.Add(curver);
        }


        public List<Curver> GetCurvers()
        {
            List<Curver> arrCurvers = new List<Curver>();
            arrCurvers.AddRange(m_arrCurver);
            return arrCurvers;
        }

        /// <summary>
        /// Removes the curve from the list only; its segments stay in the graph.
        /// </summary>
        public void RemoveCurver(Curver curver)
        {
            if (m_arrCurver.Contains(curver))
            {
                m_arrCurver.Remove(curver);
            }
        }
        //get segments of curver
        public List<Segment> GetCurverSegmes(Curver curver)
        {
            // Collects live segments matching each pair of consecutive curve points, including the
            // pair from the last point back to the first. Matching uses Segment.Equals against
            // probe segments, and each live segment is listed once.
            List<Segment> arrSegments = new List<Segment>();

            var count = curver.CurverPoints.Count;
            for (int i = 0; i < count; i++)
            {
                int nextIndex = (i + 1) % count;
                Segment seg = new Segment(new OperationVertex(curver.CurverPoints[i]), new OperationVertex(curver.CurverPoints[nextIndex]), 0.12f);
                for (int j = 0; j < m_arrSegment.Count; ++j)
                {
                    if (m_arrSegment[j].Equals(seg) && !arrSegments.Contains(m_arrSegment[j]))
                    {
                        arrSegments.Add(m_arrSegment[j]);
                    }
                }
            }

            return arrSegments;
        }
        // All segments of curver
        public List<Segment> GetAllCurverSegmes()
        {
            // Same as GetCurverSegmes over all stored curves, with no duplicates across curves.
            List<Segment> arrSegments = new List<Segment>();

            for (int t = 0; t < m_arrCurver.Count; t++)
            {
                var count = m_arrCurver[t].CurverPoints.Count;
                for (int i = 0; i < count; i++)
                {
                    int nextIndex = (i + 1) % count;
                    Segment seg = new Segment(new OperationVertex(m_arrCurver[t].CurverPoints[i]), new OperationVertex(m_arrCurver[t].CurverPoints[nextIndex]), 0.12f);
                    for (int j = 0; j < m_arrSegment.Count; ++j)
                    {
                        if (m_arrSegment[j].Equals(seg) && !arrSegments.Contains(m_arrSegment[j]))
                        {
                            arrSegments.Add(m_arrSegment[j]);
                        }
                    }
                }
            }

            return arrSegments;
        }

        /// <summary>
        /// Drops every open segment from the graph: each is removed from m_arrSegment and its two
        /// ends unlink each other. The vertices stay in m_mapVertex.
        /// </summary>
        public void ClearOpenRings()
        {
            if (m_arrOpenRing == null || m_arrOpenRing.Count == 0)
            {
                return;
            }
            for (int i = 0; i < m_arrOpenRing.Count; ++i)
            {
                Segment seg = m_arrOpenRing[i];
                for (int j = 0; j < m_arrSegment.Count; ++j)
                {
                    if (seg == m_arrSegment[j])
                    {
                        seg.GetStart().PopLinked(seg.GetEnd());
                        seg.GetEnd().PopLinked(seg.GetStart());
                        m_arrSegment.RemoveAt(j);
                        break;
                    }
                }
            }
            m_arrOpenRing.Clear();
        }

        /// <summary>
        /// Stores a preview segment without linking it into the graph.
        /// </summary>
        public void AddTempSegment(Segment seg)
        {
            m_temSegment.ListAdd(seg);
        }

        /// <summary>
        /// Recomputes the corner outlines at both ends of a curve, the same as for any segment.
        /// </summary>
        public void RecaculateIntersectionWithCurver(OperationVertex start, OperationVertex end)
        {
            RecaculateIntersection(start);
            RecaculateIntersection(end);
        }

        /// <summary>
        /// Creates the chain of new segments from SplitInfo.m_Start through the sorted split points
        /// to m_End, all with m_fDefaultSegmentExtent, and lists them in order in lstSeg. Sorting
        /// is needed only with two or more points. A piece whose ends are already linked is listed
        /// but not added by AddNewSegment.
        /// </summary>
        protected void MakeNewSegment(SegmentSplitInfo SplitInfo, out List<Segment> lstSeg)
        {
            lstSeg = new List<Segment>();
            if (SplitInfo.m_arrSegmentPoint.Count == 0)
            {
                Segment seg = new Segment(SplitInfo.m_Start, SplitInfo.m_End, m_fDefaultSegmentExtent);
                lstSeg.Add(seg);
                AddNewSegment(seg, null);
                return;
            }
            if (SplitInfo.m_arrSegmentPoint.Count == 1)
            {
                Segment seg = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
                lstSeg.Add(seg);
                AddNewSegment(seg, null);
                seg = new Segment(SplitInfo.m_arrSegmentPoint[0], SplitInfo.m_End, m_fDefaultSegmentExtent);
                lstSeg.Add(seg);
                AddNewSegment(seg, null);
                return;
            }
            SplitInfo.SortSplitPoints();

            Segment tSeg = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
            lstSeg.Add(tSeg);
            AddNewSegment(tSeg, null);
            for (int i = 1; i < SplitInfo.m_arrSegmentPoint.Count; ++i)
            {
                Segment mSeg = new Segment(SplitInfo.m_arrSegmentPoint[i - 1], SplitInfo.m_arrSegmentPoint[i], m_fDefaultSegmentExtent);
                lstSeg.Add(mSeg);
                AddNewSegment(mSeg, null);
            }
            int nLast = SplitInfo.m_arrSegmentPoint.Count - 1;
            Segment tSeg1 = new Segment(SplitInfo.m_arrSegmentPoint[nLast], SplitInfo.m_End, m_fDefaultSegmentExtent);
            lstSeg.Add(tSeg1);
            AddNewSegment(tSeg1, null);
        }

        /// <summary>
        /// Builds the same chain as MakeNewSegment but reports positions instead of segments.
        /// Example with split points p0, p1, p2: lstVec2 is start, p0, p0, p1, p1, p2, end and
        /// splitPoints is p0, p0, p1, p1, p2. With no split points only the start is reported, and
        /// the next edge supplies the end.
        /// </summary>
        protected void SplitCurver(SegmentSplitInfo SplitInfo, out List<Vector2> lstVec2, out List<Vector2> splitPoints)
        {
            lstVec2 = new List<Vector2>();
            splitPoints = new List<Vector2>();
            if (SplitInfo.m_arrSegmentPoint.Count == 0)
            {
                Segment seg = new Segment(SplitInfo.m_Start, SplitInfo.m_End, m_fDefaultSegmentExtent);
                AddNewSegment(seg, null);
                lstVec2.Add(SplitInfo.m_Start.GetVector());
                return;
            }
            if (SplitInfo.m_arrSegmentPoint.Count == 1)
            {
                Segment seg = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
                AddNewSegment(seg, null);
                seg = new Segment(SplitInfo.m_arrSegmentPoint[0], SplitInfo.m_End, m_fDefaultSegmentExtent);
                AddNewSegment(seg, null);
                lstVec2.Add(SplitInfo.m_Start.GetVector());
                lstVec2.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());
                lstVec2.Add(SplitInfo.m_End.GetVector());
                splitPoints.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());
                return;
            }
            SplitInfo.SortSplitPoints();

            Segment tSeg = new Segment(SplitInfo.m_Start, SplitInfo.m_arrSegmentPoint[0], m_fDefaultSegmentExtent);
            AddNewSegment(tSeg, null);
            lstVec2.Add(SplitInfo.m_Start.GetVector());
            lstVec2.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());
            splitPoints.Add(SplitInfo.m_arrSegmentPoint[0].GetVector());
            for (int i = 1; i < SplitInfo.m_arrSegmentPoint.Count; ++i)
            {
                Segment mSeg = new Segment(SplitInfo.m_arrSegmentPoint[i - 1], SplitInfo.m_arrSegmentPoint[i], m_fDefaultSegmentExtent);
                AddNewSegment(mSeg, null);
                lstVec2.Add(SplitInfo.m_arrSegmentPoint[i - 1].GetVector());
                lstVec2.Add(SplitInfo.m_arrSegmentPoint[i].GetVector());
                splitPoints.Add(SplitInfo.m_arrSegmentPoint[i - 1].GetVector());
                splitPoints.Add(SplitInfo.m_arrSegmentPoint[i].GetVector());
            }
            lstVec2.Add(SplitInfo.m_End.GetVector());
            int nLast = SplitInfo.m_arrSegmentPoint.Count - 1;
            Segment tSeg1 = new Segment(SplitInfo.m_arrSegmentPoint[nLast], SplitInfo.m_End, m_fDefaultSegmentExtent);
            AddNewSegment(tSeg1, null);
        }
        /// <summary>
        /// Keeps closing rings until nothing changes. After pruning, the first open segment whose
        /// ends are joined by a shortest path of three or more vertices becomes a ring. The scan
        /// then restarts, because that ring takes segments out of the open list.
        /// </summary>
        protected void CombineOpenRings()
        {
            bool bChanged = false;
            do
            {
                UpdateOpenRings();
                bChanged = false;
                for (int i = 0; i < m_arrOpenRing.Count; ++i)
                {
                    OperationVertex vStart = m_arrOpenRing[i].GetStart();
                    OperationVertex vEnd = m_arrOpenRing[i].GetEnd();
                    List<OperationVertex> arrPath = m_mapVertex.GetShortestPath(vStart, vEnd);
                    if (arrPath.Count > 2)
                    {

                        Ring ring1 = Ring.Create(arrPath, false);
                        if (ring1.IsValid())
                        {
                            m_arrClosedRing.Add(ring1);
                            UpdateSegmentInfo(ring1);
                            bChanged = true;
                            break;
                        }
                    }
                }
            } while (bChanged);
        }
        /// <summary>
        /// Tags the segment on each edge of ring with it. The vertex array is closed, so Count - 1
        /// edges cover the loop.
        /// </summary>
        protected void UpdateSegmentInfo(Ring ring)
        {
            List<OperationVertex> verts = ring.GetVertexArray();
            int maxLoop = verts.Count - 1;
            for (int i = 0; i < maxLoop; i++)
            {
                Segment SegmentTempKill = GetSegment(verts[i], verts[i + 1]);
                if (SegmentTempKill != null)
                {
                    SegmentTempKill.AddReleatedRing(ring);
                }
            }
        }



        /// <summary>
        /// With bBreakSeg false the segment is added without splitting and CombineOpenRings is not
        /// run, so it stays open until a later insertion or deletion closes rings.
        /// </summary>
        protected void AddNewLine(Vector2 vStart, Vector2 vEnd, bool bBreakSeg = true)
        {
            List<Segment> testList = null;
            var lstMap = InsertLine(vStart, vEnd, out testList, bBreakSeg);
            if (bBreakSeg)
            {
                if (lstMap != null)
                {
                    BreakupSegments(lstMap);
                }
                CombineOpenRings();
            }
        }
        /// <summary>
        /// Adds the line from vStart to vEnd, split wherever it meets the graph, and returns which
        /// existing segments must be cut: keys are indexes into m_arrSegment, values the cut
        /// vertices. Returns null if the two end vertices are already joined, or if bBreakSeg is
        /// false, in which case one unsplit segment of thickness is added. New segments are created
        /// only after the scan, by MakeNewSegment, so they are appended behind every index in the
        /// map.
        /// </summary>
        protected Dictionary<int, List<OperationVertex>> InsertLine(Vector2 vStart,
            Vector2 vEnd, out List<Segment> lstSeg, bool bBreakSeg = true,
            float thickness = 0.12f)
        {
            lstSeg = null;
            // The ends become vertices first, and their stored positions are used from here on, so
            // the line runs between the vertices actually in the map.
            OperationVertex vLinkedStart = m_mapVertex.AddVertex(vStart);
            OperationVertex vLinkedEnd = m_mapVertex.AddVertex(vEnd);

            if (GetSegment(vLinkedStart, vLinkedEnd) != null)
            {
                return null;
            }

            Vector2 vLineStart = vLinkedStart.GetVector();
            Vector2 vLineEnd = vLinkedEnd.GetVector();
            if (!bBreakSeg)
            {
                var seg = new Segment(vLinkedStart, vLinkedEnd, thickness);
                AddNewSegment(seg, null);
                return null;
            }
            SegmentSplitInfo SplitInfo = new SegmentSplitInfo(vLinkedStart, vLinkedEnd);
            Dictionary<int, List<OperationVertex>> mapBreakSegs = new Dictionary<int, List<OperationVertex>>();
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment curSeg = m_arrSegment[i];
                Vector2 vIntersection = Vector2.zero;

                int nIntersection = CGMath.SegmentsIntersection(curSeg.GetStart().GetVector(), curSeg.GetEnd().GetVector(),
                    vLineStart, vLineEnd, out vIntersection, m_fPointEqualTolerance);
                // Crossing at a point with no vertex yet. If the point is within tolerance of the
                // existing segment's own end, the new line just passes through that end. Otherwise
                // a vertex is made there, the existing segment is marked for cutting, and the new
                // line is split there too.
                if (0 == nIntersection)
                {
                    OperationVertex Intersection = m_mapVertex[vIntersection];
                    if (null == Intersection)
                    {
                        if (CGMath.IsSameVector(vIntersection, curSeg.GetStart().GetVector(), m_fPointTolerance))
                        {
                            SplitInfo.AddSplitPoint(curSeg.GetStart());
                            continue;
                        }
                        else if (CGMath.IsSameVector(vIntersection, curSeg.GetEnd().GetVector(), m_fPointTolerance))
                        {
                            SplitInfo.AddSplitPoint(curSeg.GetEnd());
                            continue;
                        }
                        OperationVertex Vertex = m_mapVertex.AddVertex(vIntersection);

                        mapBreakSegs[i] = new OperationVertex[] { Vertex }.ToList();
                        SplitInfo.AddSplitPoint(Vertex);
                    }
                    else
                    {
                        // A vertex already sits at the crossing. If it is none of the four ends,
                        // only the new line is split there. If it is one of them and the lines
                        // share no end, either a new end lies on the existing segment, which is
                        // cut there, or an existing end lies on the new line, which is split
                        // there. Lines sharing an end need nothing.
                        if (Intersection != vLinkedStart && Intersection != vLinkedEnd && Intersection != curSeg.GetStart() && Intersection != curSeg.GetEnd())
                        {
                            SplitInfo.AddSplitPoint(Intersection);
                        }
                        else
                        {
                            // The lines share no endpoint, so the vertex at the crossing is an end
                            // of one line lying on the other.
                            if (vLinkedStart != curSeg.GetStart() && vLinkedStart != curSeg.GetEnd() && vLinkedEnd != curSeg.GetStart() && vLinkedEnd != curSeg.GetEnd())
                            {
                                if (Intersection == vLinkedEnd)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedEnd }.ToList();
                                }
                                else if (Intersection == curSeg.GetStart())
                                {
                                    SplitInfo.AddSplitPoint(curSeg.GetStart());
                                }
                                else if (Intersection == curSeg.GetEnd())
                                {
                                    SplitInfo.AddSplitPoint(curSeg.GetEnd());
                                }
                                else
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart }.ToList();
                                }
                            }
                        }
                    }
                }
                else if (-1 == nIntersection)
                {
                    // Parallel case. Only collinear segments matter, tested by the new start's
                    // distance from the existing line.
                    Vector2 curDir = vLineEnd - vLineStart;
                    Vector2 vSegStart = curSeg.GetStart().GetVector();
                    Vector2 vSegEnd = curSeg.GetEnd().GetVector();
                    float fDistance = CGMath.PointDistToLine(vSegStart, vSegEnd - vSegStart, vLineStart);
                    if (CGMath.IsZeroFloat(fDistance, m_fPointEqualTolerance))
                    {

                        Vector2 vSegDir = vSegEnd - vSegStart;
                        bool bChanged = false;
                        // The local copies of the existing segment's ends are swapped to run the
                        // same way as the new line. bChanged remembers the swap so the right
                        // vertex object is picked below.
                        if (Vector2.Dot(curDir, vSegDir) < 0)
                        {
                            vSegDir = vSegStart;
                            vSegStart = vSegEnd;
                            vSegEnd = vSegDir;
                            bChanged = true;
                        }

                        // Lines that merely meet end to end need no change. Below, the new line is
                        // shortened wherever it runs over the existing segment, and the existing
                        // segment is cut where a new end lies inside it.
                        if (!CGMath.IsZeroVector2(vLineStart - vSegEnd, m_fPointEqualTolerance) &&
                            !CGMath.IsZeroVector2(vLineEnd - vSegStart, m_fPointEqualTolerance))
                        {
                            if (CGMath.IsZeroVector2(vLineStart - vSegStart, m_fPointEqualTolerance))
                            {
                                // Same start. If the new end lies strictly inside the existing
                                // segment, the new line is fully covered: the segment is only cut
                                // at the new end and the scan returns without creating segments.
                                // Otherwise the new line starts again at the existing segment's
                                // far end.
                                if (Vector2.Dot(vSegStart - vLineEnd, vSegEnd - vLineEnd) < 0.0f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedEnd }.ToList();
                                    return mapBreakSegs;
                                }
                                vLinkedStart = (bChanged == false ? curSeg.GetEnd() : curSeg.GetStart());
                                vLineStart = vLinkedStart.GetVector();
                                SplitInfo.SetStart(vLinkedStart);
                                continue;
                            }
                            else if (CGMath.IsZeroVector2(vLineEnd - vSegEnd, m_fPointEqualTolerance))
                            {
                                if (Vector2.Dot(vSegStart - vLineStart, vSegEnd - vLineStart) < 0.0f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart }.ToList();
                                    return mapBreakSegs;
                                }
                                vLinkedEnd = (bChanged == false ? curSeg.GetStart() : curSeg.GetEnd());
                                vLineEnd = vLinkedEnd.GetVector();
                                SplitInfo.SetEnd(vLinkedEnd);
                                continue;
                            }
                            else
                            {
                                // fStartPointDis is negative when vLineEnd lies strictly inside
                                // the oriented segment, fEndPointDis when vLineStart does.
                                // Example: existing (0,0)-(4,0) and new (2,0)-(6,0) give
                                // fStartPointDis = (-6)(-2) = 12 and fEndPointDis = (-2)(2) = -4.
                                // The existing segment is cut at (2,0), and the new line now
                                // starts at (4,0), leaving (4,0)-(6,0) to add.
                                float fStartPointDis = Vector2.Dot(vSegStart - vLineEnd, vSegEnd - vLineEnd);
                                float fEndPointDis = Vector2.Dot(vSegStart - vLineStart, vSegEnd - vLineStart);
                                if (fStartPointDis < -0.0001f && fEndPointDis < -0.0001f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart, vLinkedEnd }.ToList();
                                    return mapBreakSegs;
                                }
                                else if (fStartPointDis > 0.0001f && fEndPointDis > 0.0001f)
                                {
                                    // Neither new end lies inside. If the existing segment's start
                                    // lies between the new ends, the whole existing segment sits
                                    // inside the new line, which is split at both of its ends.
                                    if (Vector2.Dot(vLineStart - vSegStart, vLineEnd - vSegStart) < 0.0f)
                                    {
                                        SplitInfo.AddSplitPoint(curSeg.GetStart());
                                        SplitInfo.AddSplitPoint(curSeg.GetEnd());
                                    }
                                }
                                else if (fEndPointDis < -0.0001f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart }.ToList();
                                    vLinkedStart = (bChanged == false ? curSeg.GetEnd() : curSeg.GetStart());
                                    vLineStart = vLinkedStart.GetVector();
                                    SplitInfo.SetStart(vLinkedStart);
                                }
                                else if (fEndPointDis > 0.0001f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedEnd }.ToList();
                                    vLinkedEnd = (bChanged == false ? curSeg.GetStart() : curSeg.GetEnd());
                                    vLineEnd = vLinkedEnd.GetVector();
                                    SplitInfo.SetEnd(vLinkedEnd);
                                }
                                else
                                {
                                    // Ends touching within 0.0001 leave no part to add. The end is
                                    // set to the start, and when IsValid then fails the scan
                                    // stops.
                                    SplitInfo.SetEnd(SplitInfo.m_Start);
                                }
                                if (!SplitInfo.IsValid())
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Only a SplitInfo still valid after the scan produces segments.
            if (SplitInfo.IsValid())
            {
                MakeNewSegment(SplitInfo, out lstSeg);
            }
            return mapBreakSegs;
        }
        /// <summary>
        /// Same classification as the other InsertLine overload, for curve polylines. Instead of
        /// returning segments it reports, through SplitCurver, the positions of the pieces and the
        /// split points, which AddCurver writes back into the curve.
        /// </summary>
        protected Dictionary<int, List<OperationVertex>> InsertLine(Vector2 vStart,
            Vector2 vEnd, out List<Vector2> curverPoints,out List<Vector2> splitPoints, bool bBreakSeg = true,
            float thickness = 0.12f)
        {
            curverPoints = null;
            splitPoints = null;
            OperationVertex vLinkedStart = m_mapVertex.AddVertex(vStart);
            OperationVertex vLinkedEnd = m_mapVertex.AddVertex(vEnd);

            if (GetSegment(vLinkedStart, vLinkedEnd) != null)
            {
                return null;
            }

            Vector2 vLineStart = vLinkedStart.GetVector();
            Vector2 vLineEnd = vLinkedEnd.GetVector();

            if (!bBreakSeg)
            {
                var seg = new Segment(vLinkedStart, vLinkedEnd, thickness);
                AddNewSegment(seg, null);
                return null;
            }
            SegmentSplitInfo SplitInfo = new SegmentSplitInfo(vLinkedStart, vLinkedEnd);
            Dictionary<int, List<OperationVertex>> mapBreakSegs = new Dictionary<int, List<OperationVertex>>();
            for (int i = 0; i < m_arrSegment.Count; ++i)
            {
                Segment curSeg = m_arrSegment[i];
                Vector2 vIntersection = Vector2.zero;

                int nIntersection = CGMath.SegmentsIntersection(curSeg.GetStart().GetVector(), curSeg.GetEnd().GetVector(),
                    vLineStart, vLineEnd, out vIntersection, m_fPointEqualTolerance);
                if (0 == nIntersection)
                {
                    OperationVertex Intersection = m_mapVertex[vIntersection];
                    if (null == Intersection)
                    {
                        if (CGMath.IsSameVector(vIntersection, curSeg.GetStart().GetVector(), m_fPointTolerance))
                        {
                            SplitInfo.AddSplitPoint(curSeg.GetStart());
                            continue;
                        }
                        else if (CGMath.IsSameVector(vIntersection, curSeg.GetEnd().GetVector(), m_fPointTolerance))
                        {
                            SplitInfo.AddSplitPoint(curSeg.GetEnd());
                            continue;
                        }
                        OperationVertex Vertex = m_mapVertex.AddVertex(vIntersection);

                        mapBreakSegs[i] = new OperationVertex[] { Vertex }.ToList();
                        SplitInfo.AddSplitPoint(Vertex);
                    }
                    else
                    {
                        if (Intersection != vLinkedStart && Intersection != vLinkedEnd && Intersection != curSeg.GetStart() && Intersection != curSeg.GetEnd())
                        {
                            SplitInfo.AddSplitPoint(Intersection);
                        }
                        else
                        {
                            if (vLinkedStart != curSeg.GetStart() && vLinkedStart != curSeg.GetEnd() && vLinkedEnd != curSeg.GetStart() && vLinkedEnd != curSeg.GetEnd())
                            {
                                if (Intersection == vLinkedEnd)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedEnd }.ToList();
                                }
                                else if (Intersection == curSeg.GetStart())
                                {
                                    SplitInfo.AddSplitPoint(curSeg.GetStart());
                                }
                                else if (Intersection == curSeg.GetEnd())
                                {
                                    SplitInfo.AddSplitPoint(curSeg.GetEnd());
                                }
                                else
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart }.ToList();
                                }
                            }
                        }
                    }
                }
                else if (-1 == nIntersection)
                {
                    // Collinear overlap is handled as in the other overload; its early returns
                    // leave curverPoints null, so AddCurver adds no points for that edge.
                    Vector2 curDir = vLineEnd - vLineStart;
                    Vector2 vSegStart = curSeg.GetStart().GetVector();
                    Vector2 vSegEnd = curSeg.GetEnd().GetVector();
                    float fDistance = CGMath.PointDistToLine(vSegStart, vSegEnd - vSegStart, vLineStart);
                    if (CGMath.IsZeroFloat(fDistance, m_fPointEqualTolerance))
                    {

                        Vector2 vSegDir = vSegEnd - vSegStart;
                        bool bChanged = false;
                        if (Vector2.Dot(curDir, vSegDir) < 0)
                        {
                            vSegDir = vSegStart;
                            vSegStart = vSegEnd;
                            vSegEnd = vSegDir;
                            bChanged = true;
                        }

                        if (!CGMath.IsZeroVector2(vLineStart - vSegEnd, m_fPointEqualTolerance) &&
                            !CGMath.IsZeroVector2(vLineEnd - vSegStart, m_fPointEqualTolerance))
                        {
                            if (CGMath.IsZeroVector2(vLineStart - vSegStart, m_fPointEqualTolerance))
                            {
                                if (Vector2.Dot(vSegStart - vLineEnd, vSegEnd - vLineEnd) < 0.0f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedEnd }.ToList();
                                    return mapBreakSegs;
                                }
                                vLinkedStart = (bChanged == false ? curSeg.GetEnd() : curSeg.GetStart());
                                vLineStart = vLinkedStart.GetVector();
                                SplitInfo.SetStart(vLinkedStart);
                                continue;
                            }
                            else if (CGMath.IsZeroVector2(vLineEnd - vSegEnd, m_fPointEqualTolerance))
                            {
                                if (Vector2.Dot(vSegStart - vLineStart, vSegEnd - vLineStart) < 0.0f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart }.ToList();
                                    return mapBreakSegs;
                                }
                                vLinkedEnd = (bChanged == false ? curSeg.GetStart() : curSeg.GetEnd());
                                vLineEnd = vLinkedEnd.GetVector();
                                SplitInfo.SetEnd(vLinkedEnd);
                                continue;
                            }
                            else
                            {
                                float fStartPointDis = Vector2.Dot(vSegStart - vLineEnd, vSegEnd - vLineEnd);
                                float fEndPointDis = Vector2.Dot(vSegStart - vLineStart, vSegEnd - vLineStart);
                                if (fStartPointDis < -0.0001f && fEndPointDis < -0.0001f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart, vLinkedEnd }.ToList();
                                    return mapBreakSegs;
                                }
                                else if (fStartPointDis > 0.0001f && fEndPointDis > 0.0001f)
                                {
                                    if (Vector2.Dot(vLineStart - vSegStart, vLineEnd - vSegStart) < 0.0f)
                                    {
                                        SplitInfo.AddSplitPoint(curSeg.GetStart());
                                        SplitInfo.AddSplitPoint(curSeg.GetEnd());
                                    }
                                }
                                else if (fEndPointDis < -0.0001f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedStart }.ToList();
                                    vLinkedStart = (bChanged == false ? curSeg.GetEnd() : curSeg.GetStart());
                                    vLineStart = vLinkedStart.GetVector();
                                    SplitInfo.SetStart(vLinkedStart);
                                }
                                else if (fEndPointDis > 0.0001f)
                                {
                                    mapBreakSegs[i] = new OperationVertex[] { vLinkedEnd }.ToList();
                                    vLinkedEnd = (bChanged == false ? curSeg.GetStart() : curSeg.GetEnd());
                                    vLineEnd = vLinkedEnd.GetVector();
                                    SplitInfo.SetEnd(vLinkedEnd);
                                }
                                else
                                {
                                    SplitInfo.SetEnd(SplitInfo.m_Start);
                                }
                                if (!SplitInfo.IsValid())
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (SplitInfo.IsValid())
            {
                SplitCurver(SplitInfo, out curverPoints,out splitPoints);
            }
            return mapBreakSegs;
        }



        /// <summary>
        /// Inserts a corner entry at slot nIndex, creating the vertex's list on first use. Later
        /// slots shift up by one, matching a link inserted at the same index.
        /// </summary>
        protected void AddPointIntersect(OperationVertex vOp, int nIndex, List<Vector2> vList)
        {
            if (!m_mapSegIntersects.ContainsKey(vOp))
            {
                m_mapSegIntersects[vOp] = new List<List<Vector2>>();
            }
            m_mapSegIntersects[vOp].Insert(nIndex, vList);
        }
        /// <summary>
        /// Replaces one slot. The vertex must already have a list, or this throws.
        /// </summary>
        protected void ReplacePointIntersect(OperationVertex vOp, int nIndex, List<Vector2> vList)
        {
            if (!m_mapSegIntersects.ContainsKey(vOp))
            {
                throw new System.Exception("[OperationLayer.ReplacePointIntersect] Attempt to replace a nonexistence operation vertex intersections, please ensure you have used AddPointIntersect adding a vertex intersection");
            }
            m_mapSegIntersects[vOp][nIndex] = vList;
        }
        /// <summary>
        /// Corner point between two segments meeting at vMid. The pre segment's side line, offset
        /// by fPreExt along its normal, is intersected with the next segment's side line, offset by
        /// fNextExt along its negated normal. When the segments run straight through, with
        /// directions summing to zero, the side lines are parallel. The point is then placed beside
        /// vMid instead: one point for equal half extents, two when they differ.
        /// </summary>
        protected List<Vector2> GetIntersections(OperationVertex vPre, OperationVertex vMid,
            OperationVertex vNext, float fPreExt, float fNextExt)
        {
            List<Vector2> arrIntersections = new List<Vector2>();
            Vector2 vPreDir = (vPre - vMid).normalized;
            Vector2 vNextDir = (vNext - vMid).normalized;
            Vector2 vPreNormal = CGMath.VectorNormal(vPreDir);
            Vector2 vNextNormal = -CGMath.VectorNormal(vNextDir);
            // Example: vMid (0,0), vPre (-1,0), vNext (1,0) and half extents of 0.06 on both sides
            // give one point 0.06 from vMid along the pre segment's normal.
            if (CGMath.IsZeroVector2(vPreDir + vNextDir, 0.0001f))
            {
                if (CGMath.IsZeroFloat(fPreExt - fNextExt, 0.0001f))
                {
                    arrIntersections.Add(vMid.GetVector() + vPreNormal * fPreExt);
                }
                else
                {
                    arrIntersections.Add(vMid.GetVector() + vPreNormal * fPreExt);
                    arrIntersections.Add(vMid.GetVector() + vPreNormal * fNextExt);
                }
                return arrIntersections;
            }
            Vector2 vIntersection = Vector2.zero;
            CGMath.LineLineIntersection(vMid.GetVector() + vPreNormal * fPreExt, vPreDir,
            vMid.GetVector() + vNextNormal * fNextExt, vNextDir, out vIntersection);
            arrIntersections.Add(vIntersection);
            return arrIntersections;
        }

        /// <summary>
        /// Like GetIntersections, but where a segment at vMid is a curve, its direction comes from
        /// the curve's first or last sub-segment starting at vMid. The corner therefore follows the
        /// curve as it leaves the vertex rather than the straight chord to the far vertex. The same
        /// parallel rule then applies.
        /// </summary>
        protected List<Vector2> GetIntersectionsWithCurver(OperationVertex vPre, OperationVertex vMid,
    OperationVertex vNext, float fPreExt, float fNextExt)
        {
            List<Vector2> arrIntersections = new List<Vector2>();
            var segMidPre = GetSegment(vPre, vMid);
            var segMidNext = GetSegment(vNext, vMid);
            Vector2 vPreDir = (vPre - vMid).normalized;
            Vector2 vNextDir = (vNext - vMid).normalized;
            Vector2 vPreNormal = CGMath.VectorNormal(vPreDir);
            Vector2 vNextNormal = -CGMath.VectorNormal(vNextDir);
            // Curve before vMid and straight segment after: only the pre direction is replaced.
            // The next branch handles the mirror case.
            if (segMidPre.StructType == SegmentStructType.Curver && segMidNext.StructType == SegmentStructType.Normal)
            {
                if (segMidPre.CurverStartSegment != null)
                {
                    if (vMid.Equals(segMidPre.CurverStartSegment.GetStart()))
                    {
                        vPreDir = (segMidPre.CurverStartSegment.GetEnd() - vMid).normalized;
                        vPreNormal = CGMath.VectorNormal(vPreDir);
                    }
                    else if (vMid.Equals(segMidPre.CurverEndSegment.GetStart()))
                    {
                        vPreDir = (segMidPre.CurverEndSegment.GetEnd() - vMid).normalized;
                        vPreNormal = CGMath.VectorNormal(vPreDir);
                    }
                }
            }
            else if (segMidPre.StructType == SegmentStructType.Normal && segMidNext.StructType == SegmentStructType.Curver)
            {
                if (segMidNext.CurverStartSegment != null)
                {
                    if (vMid.Equals(segMidNext.CurverStartSegment.GetStart()))
                    {
                        vNextDir = (segMidNext.CurverStartSegment.GetEnd() - vMid).normalized;
                        vNextNormal = -CGMath.VectorNormal(vNextDir);
                    }
                    else if (vMid.Equals(segMidNext.CurverEndSegment.GetStart()))
                    {
                        vNextDir = (segMidNext.CurverEndSegment.GetEnd() - vMid).normalized;
                        vNextNormal = -CGMath.VectorNormal(vNextDir);
                    }
                }
            }
            else if (segMidPre.StructType == SegmentStructType.Curver && segMidNext.StructType == SegmentStructType.Curver
                && segMidNext.CurverStartSegment != null && segMidPre.CurverStartSegment != null)
            {
                if (vMid.Equals(segMidPre.CurverStartSegment.GetStart()) && vMid.Equals(segMidNext.CurverStartSegment.GetStart()))
                {
                    vPreDir = (segMidPre.CurverStartSegment.GetEnd() - vMid).normalized;
                    vPreNormal = CGMath.VectorNormal(vPreDir);
                    vNextDir = (segMidNext.CurverStartSegment.GetEnd() - vMid).normalized;
                    vNextNormal = -CGMath.VectorNormal(vNextDir);
                }
                else if (vMid.Equals(segMidPre.CurverEndSegment.GetStart()) && vMid.Equals(segMidNext.CurverEndSegment.GetStart()))
                {
                    vPreDir = (segMidPre.CurverEndSegment.GetEnd() - vMid).normalized;
                    vPreNormal = CGMath.VectorNormal(vPreDir);
                    vNextDir = (segMidNext.CurverEndSegment.GetEnd() - vMid).normalized;
                    vNextNormal = -CGMath.VectorNormal(vNextDir);
                }
                // This check is a separate if, so for two curves it is evaluated even after the
                // pair above matched.
                if (vMid.Equals(segMidPre.CurverStartSegment.GetStart()) && vMid.Equals(segMidNext.CurverEndSegment.GetStart()))
                {
                    vPreDir = (segMidPre.CurverStartSegment.GetEnd() - vMid).normalized;
                    vPreNormal = CGMath.VectorNormal(vPreDir);
                    vNextDir = (segMidNext.CurverEndSegment.GetEnd() - vMid).normalized;
                    vNextNormal = -CGMath.VectorNormal(vNextDir);
                }
                else if (vMid.Equals(segMidPre.CurverEndSegment.GetStart()) && vMid.Equals(segMidNext.CurverStartSegment.GetStart()))
                {
                    vPreDir = (segMidPre.CurverEndSegment.GetEnd() - vMid).normalized;
                    vPreNormal = CGMath.VectorNormal(vPreDir);
                    vNextDir = (segMidNext.CurverStartSegment.GetEnd() - vMid).normalized;
                    vNextNormal = -CGMath.VectorNormal(vNextDir);
                }
            }
            if (CGMath.IsZeroVector2(vPreDir + vNextDir, 0.0001f))
            {
                if (CGMath.IsZeroFloat(fPreExt - fNextExt, 0.0001f))
                {
                    arrIntersections.Add(vMid.GetVector() + vPreNormal * fPreExt);
                }
                else
                {
                    arrIntersections.Add(vMid.GetVector() + vPreNormal * fPreExt);
                    arrIntersections.Add(vMid.GetVector() + vPreNormal * fNextExt);
                }
                return arrIntersections;
            }
            Vector2 vIntersection = Vector2.zero;
            CGMath.LineLineIntersection(vMid.GetVector() + vPreNormal * fPreExt, vPreDir,
            vMid.GetVector() + vNextNormal * fNextExt, vNextDir, out vIntersection);
            arrIntersections.Add(vIntersection);
            return arrIntersections;
        }

        /// <summary>
        /// End cap for a vertex with one link: the two points half the extent away on either side,
        /// across the link direction. Example: source (0,0), link (2,0) and fExt 0.06 give (0,
        /// 0.06) and (0, -0.06).
        /// </summary>
        protected List<Vector2> ExtentPoint(OperationVertex source, OperationVertex link, float fExt)
        {
            Vector2 vDir = CGMath.VectorNormal(link - source).normalized * fExt;
            List<Vector2> vIntersection = new List<Vector2>();
            vIntersection.Add(source.GetVector() + vDir);
            vIntersection.Add(source.GetVector() - vDir);
            return vIntersection;
        }
        /// <summary>
        /// Adds vLinked to vSrc's links and updates the corner entries on both sides of the new
        /// link; the joining segment must already be in m_arrSegment. A first link gets an end cap.
        /// Otherwise the slot between the previous link and the new one is replaced, and a slot
        /// between the new one and the next is inserted. Example: links [A, C] with B inserted at
        /// 1: slot 0 becomes A-B and a new slot 1 holds B-C, next to C-A. Exceptions are logged,
        /// not thrown.
        /// </summary>
        public void LinkPoints(OperationVertex vSrc, OperationVertex vLinked)
        {
            try
            {
                Segment segTarget = GetSegment(vSrc, vLinked);
                float fExt = segTarget.GetExtent() * 0.5f;
                int linkIndex = vSrc.PushLinked(vLinked);
                if (linkIndex == 0)
                {
                    List<Vector2> arrIntersection = ExtentPoint(vSrc, vLinked, fExt);
                    AddPointIntersect(vSrc, 0, arrIntersection);
                }
                else
                {
                    OperationVertex vPre = vSrc.GetPreLinked(linkIndex);
                    OperationVertex vNext = vSrc.GetNextLinked(linkIndex);
                    Segment segFoward = GetSegment(vPre, vSrc);
                    Segment segBack = GetSegment(vNext, vSrc);
                    float fPreExt = segFoward.GetExtent() * 0.5f;
                    float fNextExt = segBack.GetExtent() * 0.5f;
                    List<Vector2> intersectionLeft = GetIntersectionsWithCurver(vPre, vSrc, vLinked, fPreExt, fExt);
                    List<Vector2> intersectionRight = GetIntersectionsWithCurver(vLinked, vSrc, vNext, fExt, fNextExt);
                    ReplacePointIntersect(vSrc, linkIndex - 1, intersectionLeft);
                    AddPointIntersect(vSrc, linkIndex, intersectionRight);
                    segFoward.MarkDirty();
                    segBack.MarkDirty();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[OperationLayer.LinkPoints] exception:" + e.Message + "\n" + e.StackTrace);
            }
        }
        /// <summary>
        /// Removes the link and its slot without recomputing the neighbouring corner, so callers
        /// recompute corners or relink afterwards. Failures are logged.
        /// </summary>
        protected void SimpleUnlinkPoints(OperationVertex vSrc, OperationVertex vUnlinked)
        {
            try
            {
                int nIndex = vSrc.PopLinked(vUnlinked);
                if (nIndex > -1)
                {
                    m_mapSegIntersects[vSrc].RemoveAt(nIndex);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[OperationLayer.SimpleUnlinkPoints] exception:" + e.Message);
            }
        }
        /// <summary>
        /// Removes a link and repairs the corner list. The slot of the removed link is dropped, and
        /// the slot before it, which now spans the two links that became adjacent, is recomputed. A
        /// vertex left with no links loses its entry; one left with one link gets an end cap. For
        /// index 0 the wrap-around slot, the last one, is recomputed.
        /// </summary>
        protected void UnlinkPoints(OperationVertex vSrc, OperationVertex vUnlinked)
        {
            try
            {
                int nIndex = vSrc.PopLinked(vUnlinked);
                if (nIndex < 0)
                {
                    return;
                }
                List<OperationVertex> arrLinkedPoints = vSrc.GetLinkedVertices();
                if (arrLinkedPoints.Count < 1)
                {
                    m_mapSegIntersects.Remove(vSrc);
                    return;
                }
                List<Vector2> arrIntersection = null;
                if (arrLinkedPoints.Count < 2)
                {
                    Segment seg = GetSegment(arrLinkedPoints[0], vSrc);
                    arrIntersection = ExtentPoint(vSrc, arrLinkedPoints[0],
                        seg.GetExtent() * 0.5f);
                    seg.MarkDirty();
                }
                else
                {
                    int nPre = (0 == nIndex ? arrLinkedPoints.Count - 1 : nIndex - 1);
                    // After the pop, the former next link has shifted down to nIndex, wrapping to
                    // 0 when the removed link was last.
                    int nNext = (0 == nIndex ? 0 : nIndex % arrLinkedPoints.Count);
                    Segment segFoward = GetSegment(arrLinkedPoints[nPre], vSrc);
                    Segment segBack = GetSegment(arrLinkedPoints[nNext], vSrc);
                    arrIntersection = GetIntersectionsWithCurver(arrLinkedPoints[nPre], vSrc, arrLinkedPoints[nNext],
                        segFoward.GetExtent() * 0.5f, segBack.GetExtent() * 0.5f);
                    segFoward.MarkDirty();
                    segBack.MarkDirty();
                }
                if (0 == nIndex)
                {
                    var arr = m_mapSegIntersects[vSrc];
                    arr.RemoveAt(0);
                    arr[arr.Count - 1] = arrIntersection;
                }
                else
                {
                    var arr = m_mapSegIntersects[vSrc];
                    arr.RemoveAt(nIndex);
                    arr[nIndex - 1] = arrIntersection;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[OperationLayer.UnlinkPoints] exception:" + e.Message);
            }
        }
        /// <summary>
        /// Rebuilds point's corner list from scratch after sorting its links, so slot i lies
        /// between link i and link i + 1, wrapping. A vertex with no entry in m_mapSegIntersects is
        /// left alone. Unless bRecaculateLinks is false, each linked vertex then updates the slots
        /// facing point.
        /// </summary>
        protected void RecaculateIntersection(OperationVertex point, bool bRecaculateLinks = true)
        {

            if (!m_mapSegIntersects.ContainsKey(point))
            {
                return;
            }

            // Sorting first keeps the slot order in step with the link order that the other corner
            // methods index by.
            point.Sort();

            List<List<Vector2>> vs = m_mapSegIntersects[point];
            List<OperationVertex> arrLinkedPoints = point.GetLinkedVertices();
            vs.Clear();
            
            if (arrLinkedPoints.Count < 1)
            {
                return;
            }
            if (arrLinkedPoints.Count < 2)
            {
                Segment seg = GetSegment(arrLinkedPoints[0], point);
                vs.Add(ExtentPoint(point, arrLinkedPoints[0],
                    seg.GetExtent() * 0.5f));
                // Marking segments dirty spreads to their rings and to the rings overlapping
                // those.
                MarkSegmentDirty(seg);
            }
            else
            {
                for (int i = 0; i < arrLinkedPoints.Count; ++i)
                {
                    OperationVertex vNext = arrLinkedPoints[(i + 1) % arrLinkedPoints.Count];
                    Segment segFoward = GetSegment(point, arrLinkedPoints[i]);
                    Segment segBack = GetSegment(point, vNext);
                    float fExtFoward = segFoward.GetExtent() * 0.5f, fExtBack = segBack.GetExtent() * 0.5f;
                    List<Vector2> arrIntersection = GetIntersectionsWithCurver(arrLinkedPoints[i], point,
                        vNext, fExtFoward, fExtBack);
                    vs.Add(arrIntersection);
                    MarkSegmentDirty(segFoward);

                }
            }

            //添加子相关数据
            if (bRecaculateLinks)
            {
                for (int i = 0; i < arrLinkedPoints.Count; ++i)
                {
                    RecaculateIntersectionWithPoint(arrLinkedPoints[i], point);
                }
            }
        }

        /// <summary>
        /// Creates an entry for every vertex right before rebuilding it, since
        /// RecaculateIntersection skips vertices without one. Neighbour updates are off because
        /// every vertex is rebuilt anyway.
        /// </summary>
        public void RecaculateAllIntersection()
        {
            m_mapSegIntersects.Clear();
            List<OperationVertex> arrVertices = m_mapVertex.GetVertexList();
            //就是这里重新计算了所有点
            for (int i = 0; i < arrVertices.Count; ++i)
            {
                m_mapSegIntersects[arrVertices[i]] = new List<List<Vector2>>();
                RecaculateIntersection(arrVertices[i], false);
            }
        }

        /// <summary>
        /// Updates only the two slots at source on either side of link, after link moved. With
        /// three or more links the move may change the link order, so the links are re-sorted, and
        /// a changed position of link triggers a full rebuild instead. With two links both slots
        /// are replaced, since they are the slot before link and the slot after it.
        /// </summary>
        protected void RecaculateIntersectionWithPoint(OperationVertex source, OperationVertex link)
        {
            if (!m_mapSegIntersects.ContainsKey(source) ||
                !source.IsLinked(link))
            {
                return;
            }
            List<OperationVertex> arrLinkedPoints = source.GetLinkedVertices();
            int nLinkIndex = source.GetLinkedIndex(link);
            if (arrLinkedPoints.Count < 2)
            {
                Segment seg = GetSegment(source, link);
                List<Vector2> arrIntersection = ExtentPoint(source, link,
    seg.GetExtent() * 0.5f);
                ReplacePointIntersect(source, 0, arrIntersection);
                MarkSegmentDirty(seg);
            }
            else
            {
                if (arrLinkedPoints.Count > 2)
                {
                    if (nLinkIndex == 0)
                    {
                        // At index 0 the link's predecessor before and after sorting is compared;
                        // a different predecessor forces a full rebuild.
                        OperationVertex tempPre = arrLinkedPoints[(nLinkIndex - 1 + arrLinkedPoints.Count) % arrLinkedPoints.Count];
                        source.Sort();
                        OperationVertex tempZeroPre = source.GetPreLinked(nLinkIndex);
                        if (tempPre != tempZeroPre)
                        {
                            RecaculateIntersection(source, false);
                            return;
                        }
                    }
                    else
                    {
                        source.Sort();
                        if (source.GetLinkedIndex(link) != nLinkIndex)
                        {
                            RecaculateIntersection(source, false);
                            return;
                        }
                    }
                }
                int nPreIndex = (nLinkIndex == 0 ?
                    arrLinkedPoints.Count - 1 : (nLinkIndex - 1));
                int nNextIndex = (nLinkIndex + 1) % arrLinkedPoints.Count;
                Segment segPreSrc = GetSegment(arrLinkedPoints[nPreIndex],

                    source);
                Segment segNextSrc = GetSegment(arrLinkedPoints[nNextIndex], source);
                Segment segSrcLink = GetSegment(source, link);
                float fSrcExt = segSrcLink.GetExtent() * 0.5f;
                float fPreExt = segPreSrc.GetExtent() * 0.5f;
                float fNextExt = segNextSrc.GetExtent() * 0.5f;
                List<Vector2> arrIntersectionLeft = GetIntersectionsWithCurver(arrLinkedPoints[nPreIndex],
                    source, link, fPreExt, fSrcExt);
                List<Vector2> arrIntersectionRight = GetIntersectionsWithCurver(link, source,
                    arrLinkedPoints[nNextIndex], fSrcExt, fNextExt);
                ReplacePointIntersect(source, nPreIndex, arrIntersectionLeft);
                ReplacePointIntersect(source, nLinkIndex, arrIntersectionRight);
                MarkSegmentDirty(segPreSrc);
                MarkSegmentDirty(segNextSrc);
                MarkSegmentDirty(segSrcLink);
            }
        }

        /// <summary>
        /// Describes how one end of a dragged segment slides. Start is that end, End the other, and
        /// vSegNormal the drag direction as a normal. The first two outputs are the neighbouring
        /// segments ahead of the move and behind it, each reversed if needed so Start is its start.
        /// The last two are slide directions, the third pointing ahead. A neighbour within
        /// COS_INTERVAL_15ON90 of perpendicular to the normal counts as lying along the segment and
        /// is not returned.
        /// </summary>
        private void GetDragLineStartInfo(OperationVertex Start, OperationVertex End, Vector2 vSegNormal,
            out Segment MoveForward, out Segment MoveBack, out Vector2 vForward, out Vector2 vBack)
        {
            int index = Start.GetLinkedIndex(End);
            OperationVertex preLink = Start.GetPreLinked(index);
            OperationVertex forwardLink = Start.GetNextLinked(index);
            // Start has at most one link besides End.
            if (preLink == forwardLink)
            {
                // Start is a dead end, so it slides straight along the normal.
                if (preLink == End)
                {
                    MoveForward = null;
                    MoveBack = null;
                    vForward = vSegNormal;
                    vBack = -vSegNormal;
                    return;
                }
                Vector2 vOffset = forwardLink - Start;
                Vector2 vDir = vOffset.normalized;
                float fCosine = Vector2.Dot(vDir, vSegNormal);
                if (CGMath.IsZeroFloat(fCosine, COS_INTERVAL_15ON90))
                {
                    MoveForward = null;
                    MoveBack = null;
                    vForward = vSegNormal;
                    vBack = -vSegNormal;
                    return;
                }
                // The other link points along the move, so Start slides along it toward that
                // vertex and the segment is returned first. Otherwise the link points back, Start
                // slides along its extension away from it, and the segment is returned second.
                if (fCosine > COS_INTERVAL_15ON90)
                {
                    MoveForward = GetSegment(Start, forwardLink, true);
                    MoveBack = null;
                    vForward = vDir;
                    vBack = -vDir;
                    return;
                }
                else
                {
                    MoveForward = null;
                    MoveBack = GetSegment(Start, preLink, true);
                    vForward = -vDir;
                    vBack = vDir;
                    return;
                }
            }
            else
            {
                // Three or more links: the links on either side of End are judged separately.
                Vector2 vOffset = forwardLink - Start;
                vForward = vOffset.normalized;
                vOffset = preLink - Start;
                vBack = vOffset.normalized;
                float fForward = Vector2.Dot(vForward, vSegNormal);
                float fBack = Vector2.Dot(vBack, vSegNormal);
                if (CGMath.IsZeroFloat(fForward, COS_INTERVAL_15ON90))
                {
                    vForward = vSegNormal;
                    MoveForward = null;
                }
                else if (fForward > COS_INTERVAL_15ON90)
                {
                    MoveForward = GetSegment(Start, forwardLink, true);
                }
                else
                {
                    MoveForward = null;
                    vForward = -vForward;
                }
                if (CGMath.IsZeroFloat(fBack, COS_INTERVAL_15ON90))
                {
                    vBack = -vSegNormal;
                    MoveBack = null;
                    return;
                }
                else if (fBack > COS_INTERVAL_15ON90)
                {
                    MoveBack = null;
                    vBack = -vBack;
                }
                else
                {
                    MoveBack = GetSegment(Start, preLink, true);
                }
            }
        }
        /// <summary>
        /// Decides which vertex the dragged end becomes at vNewPoint. With a segment ahead,
        /// reaching its far end within tolerance reuses that vertex. With fewer than three links,
        /// or exactly three where the segment behind is collinear with the one ahead, the end just
        /// moves. Otherwise a new vertex is made and the old one stays for its other links. With
        /// nothing ahead, a vertex with two links and nothing behind gets a new vertex, and an
        /// existing vertex at the spot is reused. More than two links get a new vertex, and
        /// anything else moves in place.
        /// </summary>
        private OperationVertex CreateDragLinePoint(OperationVertex point, Vector2 vNewPoint, Segment ForwardSegment,
            Segment BackSegment)
        {
            if (ForwardSegment != null)
            {
                if (CGMath.IsSameVector(vNewPoint, ForwardSegment.GetEnd().GetVector(), m_fPointTolerance))
                {
                    return ForwardSegment.GetEnd();
                }
                if (point.GetLinkedCount() < 3)
                {
                    point.SetVector(vNewPoint);
                    return point;
                }
                else
                {
                    if (BackSegment != null && point.GetLinkedCount() == 3
                        && CGMath.IsZeroFloat(CGMath.VectorCross(BackSegment.GetDir(), ForwardSegment.GetDir()), 0.01f))
                    {
                        point.SetVector(vNewPoint);
                        return point;
                    }
                    return m_mapVertex.AddVertex(vNewPoint);
                }
            }
            else
            {
                if ((null == BackSegment && point.GetLinkedCount() == 2))
                {
                    return m_mapVertex.AddVertex(vNewPoint);
                }
                List<OperationVertex> arrTemp = m_mapVertex.GetVertexList();
                arrTemp.Remove(point);
                int nIndex = arrTemp.FindIndex(test => CGMath.IsSameVector(vNewPoint, test.GetVector(), m_fPointTolerance));
                if (nIndex != -1)
                {
                    return arrTemp[nIndex];
                }
                if (point.GetLinkedCount() > 2)
                {
                    return m_mapVertex.AddVertex(vNewPoint);
                }
                point.SetVector(vNewPoint);
                return point;
            }
        }
        /// <summary>
        /// Rewires one end of segment onto ptNew. If ptNew is the same vertex, the end moved in
        /// place and only its corners are redone. If ptNew is new or a segment lies ahead, the
        /// segment end moves to ptNew. The segment ahead is then absorbed when ptNew is its far
        /// end, or else shortened to start at ptNew, its cut-off part kept as a new segment. With
        /// nothing ahead, a connecting segment to ptNew is added. An existing vertex with nothing
        /// ahead is merged through CombinePoints.
        /// </summary>
        protected void MoveSegmentPoint(Segment segment, OperationVertex ptNew,
            Segment segForward, Segment segBack, bool bMoveStart)
        {
            OperationVertex start = segment.GetStart();
            OperationVertex end = segment.GetEnd();
            OperationVertex ptMove = bMoveStart ? segment.GetStart() : segment.GetEnd();
            bool bSmoothCorner = true;
            // bSmoothCorner stays true unless the old vertex has more than two links and its
            // neighbours on either side of the segment's link are not collinear with it. When
            // false, the old vertex is kept below instead of dissolved.
            if (ptMove.GetLinkedCount() > 2)
            {
                OperationVertex ptCombin = bMoveStart ? end : start;
                int nLinkIndex = ptMove.GetLinkedIndex(ptCombin);
                if (nLinkIndex >= 0)
                {
                    OperationVertex pt1 = ptMove.GetPreLinked(nLinkIndex);
                    OperationVertex pt2 = ptMove.GetNextLinked(nLinkIndex);
                    if (pt1 != null && pt2 != null)
                    {
                        List<Vector2> testVertex = new List<Vector2>();
                        testVertex.Add(pt1.GetVector());
                        testVertex.Add(ptMove.GetVector());
                        testVertex.Add(pt2.GetVector());
                        if (!CGMath.IsVerticesCollinear(testVertex))
                        {
                            bSmoothCorner = false;
                        }
                    }
                }
            }
            if (ptNew == ptMove)
            {
                RecaculateIntersection(ptNew, false);
                return;
            }
            // ptNew has no links yet, or the end slides onto a segment ahead.
            if (ptNew.GetLinkedCount() == 0 || segForward != null)
            {
                SimpleUnlinkPoints(segment.GetEnd(), segment.GetStart());
                SimpleUnlinkPoints(segment.GetStart(), segment.GetEnd());
                if (bMoveStart)
                {
                    segment.SetStart(ptNew);
                    LinkPoints(ptNew, segment.GetEnd());
                    LinkPoints(segment.GetEnd(), ptNew);
                }
                else
                {
                    segment.SetEnd(ptNew);
                    LinkPoints(segment.GetStart(), ptNew);
                    LinkPoints(ptNew, segment.GetStart());
                }
                MarkSegmentDirty(segment);
                if (segForward != null)
                {
                    OperationVertex segStart = segForward.GetStart();
                    OperationVertex segEnd = segForward.GetEnd();
                    // ptNew is the far end of the segment ahead, so the end has reached it.
                    if (segForward.GetEnd() == ptNew)
                    {
                        // The old vertex is dissolved. The segment ahead is deleted, a collinear
                        // segment behind is extended to start at ptNew, rings drop or replace the
                        // old vertex, and the vertex leaves the maps.
                        if (bSmoothCorner)
                        {
                            SimpleUnlinkPoints(ptMove, segForward.GetEnd());
                            SimpleUnlinkPoints(segForward.GetEnd(), ptMove);
                            segForward.Delete();
                            m_arrSegment.Remove(segForward);
                            if (segBack != null && CGMath.IsZeroFloat(CGMath.VectorCross(segBack.GetDir(), segForward.GetDir()), 0.0001f))
                            {
                                SimpleUnlinkPoints(segBack.GetEnd(), segBack.GetStart());
                                SimpleUnlinkPoints(segBack.GetStart(), segBack.GetEnd());
                                segBack.SetStart(ptNew);
                                LinkPoints(ptNew, segBack.GetEnd());
                                LinkPoints(segBack.GetEnd(), ptNew);
                                MarkSegmentDirty(segBack);
                            }
                            List<Ring> arrRings = segment.GetReleatedRings();
                            List<Ring> arrTemp1 = segForward.GetReleatedRings();
                            List<Ring> arrSegRing = new List<Ring>();
                            arrSegRing.AddRange(arrRings);
                            for (int i = 0; i < arrTemp1.Count; i++)
                            {
                                arrSegRing.ListAddUnique(arrTemp1[i]);
                            }
                            for (int i = 0; i < arrSegRing.Count; i++)
                            {
                                Ring ring = arrSegRing[i];
                                if (ring.Contains(segStart, segEnd))
                                {
                                    arrSegRing[i].RemovePoint(ptMove);
                                    MarkRingDirty(arrSegRing[i]);
                                }
                                else if (ring.Contains(start, end))
                                {
                                    arrSegRing[i].ReplacePoint(ptMove, segEnd);
                                    MarkRingDirty(arrSegRing[i]);
                                }
                            }
                            m_mapVertex.RemoveVertex(ptMove);
                            m_mapSegIntersects.Remove(ptMove);
                        }
                        else
                        {
                            RecaculateIntersection(ptNew, false);
                            RecaculateIntersection(ptMove, false);
                        }
                    }
                    else
                    {
                        // The segment ahead is cut at ptNew. A new segment keeps the part from the
                        // old vertex to ptNew with the same extent, and the segment ahead now
                        // starts at ptNew.
                        SimpleUnlinkPoints(segForward.GetStart(), segForward.GetEnd());
                        SimpleUnlinkPoints(segForward.GetEnd(), segForward.GetStart());
                        Segment seg = new Segment(segForward.GetStart(), ptNew);
                        AddNewSegment(seg, null);
                        seg.SetExtent(segForward.GetExtent());
                        OperationVertex vPreTemp = segForward.GetStart();
                        segForward.SetStart(ptNew);
                        LinkPoints(ptNew, segForward.GetEnd());
                        LinkPoints(segForward.GetEnd(), ptNew);
                        RecaculateIntersection(vPreTemp, false);
                        List<Ring> arrRings = segment.GetReleatedRings();
                        List<Ring> arrTemp1 = segForward.GetReleatedRings();
                        List<Ring> arrSegRing = new List<Ring>();
                        arrSegRing.AddRange(arrRings);
                        for (int i = 0; i < arrTemp1.Count; i++)
                        {
                            arrSegRing.ListAddUnique(arrTemp1[i]);
                        }
                        // Rings using both segments now cut the corner through ptNew. Rings using
                        // only one of them gain ptNew between that segment's ends and also own the
                        // new piece.
                        for (int i = 0; i < arrSegRing.Count; i++)
                        {
                            Ring ring = arrSegRing[i];
                            bool bContainOld = ring.Contains(start, end);
                            bool bContainSeg = ring.Contains(segStart, segEnd);
                            if (bContainOld && bContainSeg)
                            {
                                arrSegRing[i].ReplacePoint(segStart, ptNew);
                                MarkRingDirty(arrSegRing[i]);
                            }
                            else if (bContainOld)
                            {
                                arrSegRing[i].InsertPoint(end, start, ptNew);
                                seg.AddReleatedRing(arrSegRing[i]);
                                MarkRingDirty(arrSegRing[i]);
                            }
                            else if (bContainSeg)
                            {
                                arrSegRing[i].InsertPoint(segStart, segEnd, ptNew);
                                seg.AddReleatedRing(arrSegRing[i]);
                                MarkRingDirty(arrSegRing[i]);
                            }
                        }
                    }
                    UpdateOpenRings();
                }
                else
                {
                    // Nothing lies ahead and ptNew is new. A segment from the old vertex to ptNew,
                    // with the dragged segment's extent, bridges the gap, and rings of the dragged
                    // segment gain ptNew.
                    Segment seg = new Segment(ptMove, ptNew, segment.Extent);
                    AddNewSegment(seg, null);
                    List<Ring> arrRings = segment.GetReleatedRings();
                    if (arrRings.Count > 0)
                    {
                        for (int i = 0; i < arrRings.Count; ++i)
                        {
                            arrRings[i].InsertPoint(end, start, ptNew);
                            seg.AddReleatedRing(arrRings[i]);
                            MarkRingDirty(arrRings[i]);
                        }
                    }
                    CombineOpenRings();
                }
                RecaculateIntersection(ptNew, false);
            }
            else
            {
                // ptMove first takes ptNew's position, because CombinePoints does nothing for
                // vertices that are not Equal.
                ptMove.SetVector(ptNew.GetVector());
                CombinePoints(ptNew, ptMove);
            }
        }
        /// <summary>
        /// Half the extent, or the point radius when there is no segment, as for an end that slides
        /// with no neighbour.
        /// </summary>
        protected float GetSegmentTolerance(Segment seg)
        {
            if (seg == null)
            {
                return m_fPointRadius;
            }
            return seg.GetExtent() * 0.5f;
        }
        /// <summary>
        /// Checks a dragged segment against the segment opposite it. This applies only when both
        /// ends have a neighbour ahead and those neighbours' far ends are joined by a target
        /// segment. It fails when both new ends reach or pass those far ends, or come within the
        /// summed half extents plus tolerance of the target's line. Example: the bottom edge of a 4
        /// by 2 rectangle moved up 1.95 with extents 0.12 leaves 0.05, under 0.121, and fails.
        /// </summary>
        protected bool TestSegmentCanMoveToSegment(Segment moveSeg, Segment StartAlongSeg, Segment EndAlongSeg,
            Vector2 vNewStart, Vector2 vStartMoveDir, Vector2 vNewEnd, Vector2 vEndMoveDir)
        {
            if (moveSeg == null)
            {
                return false;
            }
            if (StartAlongSeg == null || EndAlongSeg == null)
            {
                return true;
            }
            if (!StartAlongSeg.GetEnd().IsLinked(EndAlongSeg.GetEnd()))
            {
                return true;
            }
            Segment segTarget = GetSegment(StartAlongSeg.GetEnd(), EndAlongSeg.GetEnd());
            Vector2 vTargetDir = segTarget.GetDir();
            float fTolerance = GetSegmentTolerance(segTarget) + GetSegmentTolerance(moveSeg) + m_fPointEqualTolerance;
            Vector2 disDir = (StartAlongSeg.GetEnd().GetVector() - vNewStart).normalized;
            bool bOverlapTestStart = (Vector2.Dot(vStartMoveDir, disDir) < 0.0001f);
            if (!bOverlapTestStart)
            {
                if (CGMath.PointDistToLine(segTarget.GetStart().GetVector(), vTargetDir, vNewStart) < fTolerance)
                {
                    bOverlapTestStart = true;
                }
            }
            disDir = (EndAlongSeg.GetEnd().GetVector() - vNewEnd).normalized;

            bool bOverlapTestEnd = (Vector2.Dot(vEndMoveDir, disDir) < 0.0001f);
            if (!bOverlapTestEnd)
            {
                if (CGMath.PointDistToLine(segTarget.GetStart().GetVector(), vTargetDir, vNewEnd) < fTolerance)
                {
                    bOverlapTestEnd = true;
                }
            }
            if (bOverlapTestStart & bOverlapTestEnd)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks the shape left when both ends slide. It fails when the new ends coincide within
        /// tolerance or the segment would point the other way. If the slide lines meet ahead of the
        /// midpoint, the ends converge, and it fails when they meet at an end already. It also
        /// fails when the first point from NearbyLineIntersection is not ahead of the midpoint, or
        /// lies within the segment's half extent plus tolerance of its line. Parallel slide lines,
        /// or lines meeting behind the midpoint, pass.
        /// </summary>
        protected bool TestSegmentCanMoveToPoint(Segment moveSeg, Vector2 vMoveDir, Segment StartAlongSeg, Segment EndAlongSeg,
            Vector2 vNewStart, Vector2 vStartMoveDir, Vector2 vNewEnd, Vector2 vEndMoveDir)
        {
            if (CGMath.IsSameVector(vNewStart, vNewEnd, m_fPointTolerance))
            {
                return false;
            }
            Vector2 vSegDir = moveSeg.GetDir();
            Vector2 vNewDir = (vNewEnd - vNewStart).normalized;
            if (Vector2.Dot(vSegDir, vNewDir) < 0.0001f)
            {
                return false;
            }
            Vector2 vIntersection = Vector2.zero;
            if (CGMath.LineLineIntersection(vNewStart, vStartMoveDir, vNewEnd, vEndMoveDir, out vIntersection) != 0)
            {
                return true;
            }
            if (CGMath.IsSameVector(vNewStart, vIntersection, m_fPointTolerance) || CGMath.IsSameVector(vNewEnd, vIntersection, m_fPointTolerance))
            {
                return false;
            }
            Vector2 vSegStart = moveSeg.GetStart().GetVector();
            Vector2 vSegEnd = moveSeg.GetEnd().GetVector();
            Vector2 vMid = (vSegStart + vSegEnd) * 0.5f;
            float fBehindCos = Vector2.Dot((vIntersection - vMid).normalized, vMoveDir);
            if (fBehindCos < -0.0001f)
            {
                return true;
            }
            float fDirTolerance = GetSegmentTolerance(StartAlongSeg);
            float fDisTolerance = GetSegmentTolerance(EndAlongSeg);
            float fSegTolerance = GetSegmentTolerance(moveSeg);
            List<Vector2> arrPoints = CGMath.NearbyLineIntersection(vSegStart, vIntersection, vSegEnd, fDirTolerance, fDisTolerance, true);
            if (Vector2.Dot((arrPoints[0] - vMid).normalized, vMoveDir) < 0.0001f)
            {
                return false;
            }
            if (CGMath.PointDistToLine(vSegStart, vSegDir, arrPoints[0]) < fSegTolerance + m_fPointEqualTolerance)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks a path from vNewStart to vNewEnd against testSeg, or against each edge of its
        /// sampled outline if it is a curve. A crossing is allowed only at an end of the path, and
        /// only if the path leaves wider than the cosine limit from both directions of the tested
        /// edge. Collinear overlap fails when SegmentOverlapTest reports a distance below the
        /// path's half thickness plus testSeg's plus m_fPointEqualTolerance.
        /// </summary>
        protected bool TestSegmentIntersect(Segment testSeg, Vector2 vNewStart, Vector2 vNewEnd, float fMoveThickness)
        {
            Vector2 vIntersection = Vector2.zero;
            if (testSeg.StructType == SegmentStructType.Curver)
            {
                bool isClicla = false;
                List<Vector2> coordinates = testSeg.GetCirclePartPoints(out isClicla);
                for (int i = 0; i < coordinates.Count - 1; i++)
                {
                    int j = i + 1;
                    int nIntersection = CGMath.SegmentsIntersection(vNewStart, vNewEnd, coordinates[i], coordinates[j],
                        out vIntersection, m_fPointEqualTolerance);
                    if (nIntersection == 0)
                    {
                        //检验串点
                        bool bFormStart = CGMath.IsZeroVector2(vNewStart - vIntersection, m_fPointEqualTolerance);
                        if (!bFormStart && !CGMath.IsZeroVector2(vNewEnd - vIntersection, m_fPointEqualTolerance))
                        {
                            return false;
                        }

                        //检验突出
                        Vector2 vDir1 = bFormStart ? (vNewEnd - vNewStart).normalized : (vNewStart - vNewEnd).normalized;
                        Vector2 vDir2 = (coordinates[i] - vIntersection).normalized;
                        if (Vector2.Dot(vDir1, vDir2) > m_fMaxCornerCosine)
                        {
                            return false;
                        }
                        Vector2 vDir3 = (coordinates[j] - vIntersection).normalized;
                        if (Vector2.Dot(vDir1, vDir3) > m_fMaxCornerCosine)
                        {
                            return false;
                        }
                    }
                    else if (-1 == nIntersection)
                    {
                        float fDistance = 0.0f;
                        if (CGMath.SegmentOverlapTest(coordinates[i], coordinates[j],
                            vNewStart, vNewEnd, out fDistance))
                        {
                            float fTestThickness = GetSegmentTolerance(testSeg);
                            float fClearance = fMoveThickness + fTestThickness + m_fPointEqualTolerance;
                            if (fDistance < fClearance)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            else
            {
                int nIntersection = CGMath.SegmentsIntersection(vNewStart, vNewEnd, testSeg.GetStart().GetVector(),
                testSeg.GetEnd().GetVector(), out vIntersection, m_fPointEqualTolerance);
                if (nIntersection == 0)
                {
                    //检验串点
                    bool bFormStart = CGMath.IsZeroVector2(vNewStart - vIntersection, m_fPointEqualTolerance);
                    if (!bFormStart && !CGMath.IsZeroVector2(vNewEnd - vIntersection, m_fPointEqualTolerance))
                    {
                        return false;
                    }

                    //检验突出
                    Vector2 vDir1 = bFormStart ? (vNewEnd - vNewStart).normalized : (vNewStart - vNewEnd).normalized;
                    Vector2 vDir2 = (testSeg.GetStart().GetVector() - vIntersection).normalized;
                    if (Vector2.Dot(vDir1, vDir2) > m_fMaxCornerCosine)
                    {
                        return false;
                    }
                    Vector2 vDir3 = (testSeg.GetEnd().GetVector() - vIntersection).normalized;
                    if (Vector2.Dot(vDir1, vDir3) > m_fMaxCornerCosine)
                    {
                        return false;
                    }
                }
                else if (-1 == nIntersection)
                {
                    float fDistance = 0.0f;
                    if (CGMath.SegmentOverlapTest(testSeg.GetStart().GetVector(), testSeg.GetEnd().GetVector(),
                        vNewStart, vNewEnd, out fDistance))
                    {
                        float fTestThickness = GetSegmentTolerance(testSeg);
                        float fClearance = fMoveThickness + fTestThickness + m_fPointEqualTolerance;
                        if (fDistance < fClearance)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Records that contain holds src and marks the pair as overlapping both ways. If a ring
        /// already listed under contain holds src itself, src is not added directly, so it stays
        /// listed only under the nearer ring. This only sees pairs recorded earlier, so the result
        /// depends on the order of calls.
        /// </summary>
        protected void AddContainRing(Ring src, Ring contain)
        {
            if (m_mapContainRings.ContainsKey(contain))
            {
                List<Ring> arrRings = m_mapContainRings[contain];
                bool isRspSelf = false;
                for (int i = 0; i < arrRings.Count; ++i)
                {
                    if (m_mapContainRings.ContainsKey(arrRings[i]))
                    {
                        if (m_mapContainRings[arrRings[i]].Contains(src))
                        {
                            isRspSelf = true;
                            break;
                        }
                    }
                }
                if (!isRspSelf)
                {
                    AddOverlapRing(src, contain);
                    AddOverlapRing(contain, src);
                    m_mapContainRings[contain].Add(src);
                }
            }
            else
            {
                AddOverlapRing(src, contain);
                AddOverlapRing(contain, src);
                m_mapContainRings[contain] = new List<Ring>() { src };
            }
        }
        /// <summary>
        /// Creates the list for src on first use.
        /// </summary>
        protected void AddOverlapRing(Ring src, Ring overlap)
        {
            if (m_mapOverlapRings.ContainsKey(src))
            {
                m_mapOverlapRings[src].Add(overlap);
            }
            else
            {
                m_mapOverlapRings[src] = new List<Ring>() { overlap };
            }
        }
        /// <summary>
        /// Rebuilds overlap and containment for all rings. Each pair with overlapping bounds is
        /// tested both ways. If the test reports crossing edges, the later ring is deleted and
        /// removed. One-way results record containment; two-way results record overlap and add the
        /// rings formed by the intersection. Finally every segment's ring list is rebuilt from the
        /// ring vertex lists.
        /// </summary>
        protected void UpdateOverlapRings()
        {
            m_mapOverlapRings.Clear();
            m_mapContainRings.Clear();

            List<Rect> arrBounds = new List<Rect>();
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                arrBounds.Add(m_arrClosedRing[i].GetBound());
            }
            List<Ring> arrIntersectionRing = new List<Ring>();
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                Ring ringCur = m_arrClosedRing[i];
                for (int j = i + 1; j < m_arrClosedRing.Count; ++j)
                {
                    if (arrBounds[i].Overlaps(arrBounds[j]))
                    {
                        Ring ringTest = m_arrClosedRing[j];
                        bool isIntersction = false;
                        bool isCurInTest = ringCur.TestOverlap(ringTest, out isIntersction);
                        if (isIntersction)
                        {
                            ringTest.Delete();
                            // The bounds list is trimmed in step and j is stepped back, so the
                            // ring that moved into slot j is tested next.
                            m_arrClosedRing.RemoveAt(j);
                            arrBounds.RemoveAt(j);
                            j--;
                            continue;
                        }
                        bool isTestInCur = ringTest.TestOverlap(ringCur, out isIntersction);
                        if (isCurInTest && !isTestInCur)
                        {
                            AddContainRing(ringCur, ringTest);
                        }
                        else if (isTestInCur && !isCurInTest)
                        {
                            AddContainRing(ringTest, ringCur);
                        }
                        else if (isCurInTest && isTestInCur)
                        {
                            AddOverlapRing(ringCur, ringTest);
                            AddOverlapRing(ringTest, ringCur);
                            List<Ring> arrRingInsertions = GetRingIntersections(ringCur, ringTest);
                            arrIntersectionRing.AddRange(arrRingInsertions);
                        }
                    }
                }
            }
            // Intersection rings are added after the pair loop, so they are not tested against
            // other rings in this pass.
            m_arrClosedRing.AddRange(arrIntersectionRing);
            // Ring tags on ring edges are cleared for all rings first and added back in a second
            // pass. Clearing and adding ring by ring would wipe the tags of earlier rings on
            // shared edges.
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                List<OperationVertex> testArray = m_arrClosedRing[i].GetVertexArray();
                for (int j = 0; j < testArray.Count - 1; ++j)
                {
                    Segment seg = GetSegment(testArray[j], testArray[j + 1]);
                    if (seg != null)
                    {
                        seg.ClearReletedRing();
                    }
                }
            }
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                List<OperationVertex> testArray = m_arrClosedRing[i].GetVertexArray();
                for (int j = 0; j < testArray.Count - 1; ++j)
                {
                    Segment seg = GetSegment(testArray[j], testArray[j + 1]);
                    if (seg != null)
                    {
                        seg.AddReleatedRing(m_arrClosedRing[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Intersects the two rings' polygons with GpcWrapper.Clip. Each outer contour is turned
        /// clockwise and mapped to existing vertices by position, dropping points without a vertex
        /// and repeats. It becomes a ring unless an equal ring already exists. New rings are tagged
        /// on their edges, wrapping from the last vertex to the first, and recorded as contained by
        /// both input rings.
        /// </summary>
        protected List<Ring> GetRingIntersections(Ring ring, Ring testRing)
        {
            List<Ring> arrRing = new List<Ring>();
            Polygon p1 = new Polygon();
            p1.AddContour(new VertexList(ring.GetPolyon(false).ToArray()), false);
            Polygon p2 = new Polygon();
            p2.AddContour(new VertexList(testRing.GetPolyon(false).ToArray()), false);

            Polygon res = GpcWrapper.Clip(GpcOperation.Intersection, p1, p2);
            if (res != null)
            {
                for (int i = 0; i < res.NofContours; ++i)
                {
                    if (!res.ContourIsHole[i])
                    {
                        List<OperationVertex> arrNewVertex = new List<OperationVertex>();
                        List<Vector2> ps = res.GetContour(i).ToList();
                        if (!CGMath.IsPolygonInClockOrder(ps))
                        {
                            ps.Reverse();
                        }

                        for (int j = 0; j < ps.Count; ++j)
                        {
                            OperationVertex op = m_mapVertex[ps[j]];
                            if (op != null)
                            {
                                arrNewVertex.ListAddUnique(op);
                            }
                        }
                        if (!ContainsRing(arrNewVertex))
                        {
                            Ring ringi = Ring.Create(arrNewVertex, false);
                            if (ringi.IsValid())
                            {
                                for (int j = 0; j < arrNewVertex.Count; ++j)
                                {
                                    int testIndex = (j + 1) % arrNewVertex.Count;
                                    Segment seg = GetSegment(arrNewVertex[j], arrNewVertex[testIndex]);
                                    if (null != seg)
                                    {
                                        seg.AddReleatedRing(ringi);
                                    }
                                }
                                arrRing.Add(ringi);
                                AddContainRing(testRing, ringi);
                                AddContainRing(ring, ringi);
                            }
                        }
                    }
                }
            }
            return arrRing;
        }
        /// <summary>
        /// True when some existing ring is TestEqual to the vertex list.
        /// </summary>
        protected bool ContainsRing(List<OperationVertex> arrVertex)
        {
            for (int i = 0; i < m_arrClosedRing.Count; ++i)
            {
                if (m_arrClosedRing[i].TestEqual(arrVertex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Dirtiness spreads from a segment to its rings, and from each of them to the rings
        /// overlapping it.
        /// </summary>
        protected void MarkSegmentDirty(Segment seg)
        {
            seg.MarkDirty();
            List<Ring> arrRings = seg.GetReleatedRings();
            for (int i = 0; i < arrRings.Count; ++i)
            {
                MarkRingDirty(arrRings[i]);
            }
        }
        /// <summary>
        /// Spreads only one level: rings overlapping the overlapping rings are not marked.
        /// </summary>
        protected void MarkRingDirty(Ring ring)
        {
            ring.MarkDirty();
            if (m_mapOverlapRings.ContainsKey(ring))
            {
                List<Ring> arrRings = m_mapOverlapRings[ring];
                for (int i = 0; i < arrRings.Count; ++i)
                {
                    arrRings[i].MarkDirty();
                }
            }
        }


        /// <summary>
        /// Only removes the ring from the list; segments still list it and the relation maps still
        /// mention it until DeleteIncidenceRelatoinOfRing runs.
        /// </summary>
        public void RemoveRing(Ring ring)
        {
            if (m_arrClosedRing.Contains(ring))
            {
                m_arrClosedRing.Remove(ring);
            }
        }
        /// <summary>
        /// Removes the ring from every overlap and containment list and drops its own keys.
        /// </summary>
        public void DeleteIncidenceRelatoinOfRing(Ring ring)
        {
            foreach (var item in m_mapOverlapRings)
            {
                List<Ring> arr = item.Value;
                if (arr.Contains(ring))
                {
                    arr.Remove(ring);
                }
            }
            foreach (var item in m_mapContainRings)
            {
                List<Ring> arr = item.Value;
                if (arr.Contains(ring))
                {
                    arr.Remove(ring);
                }
            }
            if (m_mapOverlapRings.ContainsKey(ring))
            {
                m_mapOverlapRings.Remove(ring);
            }
            if (m_mapContainRings.ContainsKey(ring))
            {
                m_mapContainRings.Remove(ring);
            }
        }
        /// <summary>
        /// Deletes seg and every ring that used it. The other segments of those rings recompute
        /// their ring tags and become open if no ring remains, so CombineOpenRings can rebuild
        /// rings afterwards. Then both ends are unlinked. An end left with no links is removed from
        /// the vertex and corner maps; otherwise its corners are recomputed.
        /// </summary>
        protected void PrivateDeleteSegment(Segment seg)
        {
            OperationVertex vSrcPoint = seg.GetStart();
            OperationVertex vTarPoint = seg.GetEnd();
            List<Ring> arrRings = seg.GetReleatedRings();
            MarkSegmentDirty(seg);
            seg.Delete();
            m_arrSegment.Remove(seg);
            for (int i = 0; i < arrRings.Count; ++i)
            {
                arrRings[i].Delete();
                m_arrClosedRing.Remove(arrRings[i]);
                List<OperationVertex> arrVertices = arrRings[i].GetVertexArray();
                for (int j = 1; j < arrVertices.Count; ++j)
                {
                    Segment seg1 = GetSegment(arrVertices[j - 1], arrVertices[j]);
                    if (seg1 != null)
                    {
                        seg1.UpdateReleated();
                        if (!seg1.IsInClosedRing())
                        {
                            m_arrOpenRing.ListAddUnique(seg1);
                        }
                    }
                }
            }
            SimpleUnlinkPoints(vSrcPoint, vTarPoint);
            SimpleUnlinkPoints(vTarPoint, vSrcPoint);
            if (vSrcPoint.GetLinkedCount() < 1)
            {
                m_mapVertex.RemoveVertex(vSrcPoint);
                m_mapSegIntersects.Remove(vSrcPoint);
            }
            else
            {
                RecaculateIntersection(vSrcPoint, false);
            }
            if (vTarPoint.GetLinkedCount() < 1)
            {
                m_mapVertex.RemoveVertex(vTarPoint);
                m_mapSegIntersects.Remove(vTarPoint);
            }
            else
            {
                RecaculateIntersection(vTarPoint, false);
            }
        }
        /// <summary>
        /// A mid-point of a straight run is dissolved: its two segments are replaced by one segment
        /// of seg1's extent joining the neighbours, in seg1's rings, and the point leaves every
        /// ring. Any other point is removed together with all its segments through
        /// PrivateDeleteSegment.
        /// </summary>
        protected void PrivateDeletePoint(OperationVertex point)
        {
            if (!IsDeletePointOnly(point))
            {
                List<OperationVertex> arrVertices = point.GetLinkedVertices();
                for (int i = 0; i < arrVertices.Count; ++i)
                {
                    PrivateDeleteSegment(GetSegment(point, arrVertices[i]));
                }
                m_mapVertex.RemoveVertex(point);
                m_mapSegIntersects.Remove(point);
                return;
            }
            List<OperationVertex> arrLinkedPoints = point.GetLinkedVertices();
            Segment seg1 = GetSegment(point, arrLinkedPoints[0]);
            Segment seg2 = GetSegment(point, arrLinkedPoints[1]);
            seg1.Delete();
            m_arrSegment.Remove(seg1);
            seg2.Delete();
            m_arrSegment.Remove(seg2);
            // The neighbours drop the point before AddNewSegment links them to each other, so
            // their link slots and corner entries match when the new link is inserted.
            SimpleUnlinkPoints(arrLinkedPoints[0], point);
            SimpleUnlinkPoints(arrLinkedPoints[1], point);
            List<Ring> arrRings = seg1.GetReleatedRings();
            for (int i = 0; i < arrRings.Count; ++i)
            {
                arrRings[i].RemovePoint(point);
                MarkRingDirty(arrRings[i]);

            }
            AddNewSegment(new Segment(arrLinkedPoints[0], arrLinkedPoints[1], seg1.GetExtent()), seg1.GetReleatedRings());
            m_mapVertex.RemoveVertex(point);
            m_mapSegIntersects.Remove(point);

        }
        /// <summary>
        /// Preview for DeletePoint. For a mid-point of a straight run it returns the two segments
        /// and, through seg, the segment that would replace them; that segment is not added or
        /// linked. Returns null otherwise.
        /// </summary>
        public List<Segment> GetSegmentFromPoint(OperationVertex point, out Segment seg)
        {
            seg = null;
            if (IsDeletePointOnly(point))
            {
                List<Segment> segTemp = new List<Segment>();

                List<OperationVertex> arrLinkedPoints = point.GetLinkedVertices();
                Segment seg1 = GetSegment(point, arrLinkedPoints[0]);
                Segment seg2 = GetSegment(point, arrLinkedPoints[1]);
                segTemp.Add(seg1);
                segTemp.Add(seg2);
                seg = new Segment(arrLinkedPoints[0], arrLinkedPoints[1], seg1.GetExtent());
                return segTemp;
            }
            return null;
        }

    }
}
