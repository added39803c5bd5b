/*
 * Builds dimension labels (SegmentDescribe) for a tile selected inside a room, and turns lengths
 * typed into those labels into geometry changes. Init sets the room and the length converter, and
 * ShowDescribe then rebuilds all labels: one self label per tile edge, plus, for tiles other than
 * the room's MainTile, gap labels measured from each axis-aligned edge to the nearest facing edge
 * of another sub-tile and, unless the tile counts as surrounded, to the room boundary. Typing into
 * a gap label translates that edge. BeginEdit on a selected edge makes its two neighbours' labels
 * editable, and typing there slides the selected edge along them. Each accepted edit writes
 * vertices back and calls RecreateTile, which rebuilds the tile through the room, sets HasRecreate
 * and NewTile, and temp-saves; a rejected edit restores the label text and logs a message.
 */
using System.Collections.Generic;
using System.Linq;
using MinoLix.DescribeMgr;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using PritaDex.OM.GPCWrapper;
using MinoLix.HUD;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.FloorTile
{
    public class TileDistanceManager : Sington<TileDistanceManager>
    {
        #region Variables
        /// <summary>
        /// Grey colour passed to every label created here.
        /// </summary>
        private Color32 caliberRule = new Color32(179, 179, 179, 255);

        /// <summary>
        /// Converter handed to every SegmentDescribe; it must be set through Init before
        /// ShowDescribe.
        /// </summary>
        private DelMeterToScreen m_delMeterToScreen;    //毫米-屏幕转换
        private Room m_CurrentRoom;                 //当前房间

        private TileArea m_SelectedTile;                      //选中的图块

        /// <summary>
        /// Computed once per ShowDescribe by IsSurroundedByTile; when true, gaps to the room
        /// boundary are skipped for every edge.
        /// </summary>
        private bool m_bSurrounded;

        /// <summary>
        /// Edge picked in BeginEdit, with its previous and next edges in the tile's segment list
        /// (wrapping around at both ends).
        /// </summary>
        private Segment m_SelectedSeg;                  //选中线段
        private Segment m_LastSeg;                      //前一线段
        private Segment m_NextSeg;                      //后一线段

        /// <summary>
        /// Labels of the previous and next edges, taken from m_lstSelfSegDes at the same indices as
        /// the edges.
        /// </summary>
        private SegmentDescribe m_LastDes;              //前一线段说明
        private SegmentDescribe m_NextDes;              //后一线段说明

        /// <summary>
        /// Self labels are added in the same order as the layer's segment list; BeginEdit relies on
        /// this index match. Gap labels accumulate across all edges of one ShowDescribe.
        /// </summary>
        private List<SegmentDescribe> m_lstSelfSegDes = new List<SegmentDescribe>();    //自身线段的说明集合
        private List<SegmentDescribe> m_lstOtherSegDes = new List<SegmentDescribe>();   //外界线段的说明集合

        /// <summary>
        /// Scratch list refilled by SetOtherSegList for one edge at a time; it holds at most two
        /// measure segments, one to another tile and one to the room boundary.
        /// </summary>
        private List<Segment> m_lstOtherSegs = new List<Segment>();                     //外界线段集合
        /// <summary>
        /// Cached room boundary edges from outer and hole contours, rebuilt by SetRoomSegs only
        /// when empty or after Init.
        /// </summary>
        private List<Segment> m_RoomOuterSegs = new List<Segment>();
        private List<Segment> m_RoomHoleSegs = new List<Segment>();

        private TileArea m_NewTile;                         //重置的图块

        /// <summary>
        /// Set true by RecreateTile; code here never sets it back to false, so callers reset it
        /// through the setter.
        /// </summary>
        private bool m_bRecreate;                       //是否被重置

        /// <summary>
        /// Raised by Init so the next SetRoomSegs rebuilds the boundary cache for the new room.
        /// </summary>
        private bool m_bChangeRoom = false;

        public bool HasRecreate
        {
            get { return m_bRecreate; }
            set { m_bRecreate = value; }
        }

        public TileArea NewTile
        {
            get { return m_NewTile; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Does not clear existing labels or the selected tile; only swaps the room and marks the
        /// boundary cache stale.
        /// </summary>
        public void Init(Room room, DelMeterToScreen delMeterToScreen)
        {
            m_CurrentRoom = room;
            m_delMeterToScreen = delMeterToScreen;

            m_bChangeRoom = true;
        }

        /// <summary>
        /// Builds one segment per contour edge, starting from the last point so that the closing
        /// edge comes first: points [A,B,C] give C→A, A→B, B→C. Hole contours are reversed
        /// beforehand, so their edges run opposite to their stored order.
        /// </summary>
        public void SetRoomSegs()
        {
            // Rebuilds only when the cache is empty or Init was called since the last build.
            if (m_RoomOuterSegs.Count <= 0 || m_bChangeRoom)
            {
                m_RoomOuterSegs.Clear();
                m_RoomHoleSegs.Clear();
                var polygon = m_CurrentRoom.GetInnerPolygon();
                for (int i = 0; i < polygon.NofContours; i++)
                {
                    var isHole = polygon.ContourIsHole[i];
                    var pointList = polygon.GetContour(i).ToList();
                    if (isHole)
                    {
                        pointList.Reverse();
                    }
                    var point2 = pointList[pointList.Count - 1];
                    foreach (var point1 in pointList)
                    {
                        Segment seg = new Segment(new OperationVertex(point2), new OperationVertex(point1), 0.12f);
                        if (isHole)
                        {
                            m_RoomHoleSegs.Add(seg);
                        }
                        else
                        {
                            m_RoomOuterSegs.Add(seg);
                        }
                        point2 = point1;
                    }
                }
                m_bChangeRoom = false;
            }
        }

        public void ShowDescribe(TileArea tile)
        {
            // Clear runs first, destroying old labels and dropping the selected tile, so a null
            // tile or missing room leaves nothing displayed.
            Clear();
            if (m_CurrentRoom != null && tile != null)
            {
                m_SelectedTile = tile;

                // Computed before the edge loop because SetOtherSegList reads it for each edge.
                m_bSurrounded = IsSurroundedByTile();

                var segLst = m_SelectedTile.Layer.GetLayerSegmentList();
                for (int i = 0; i < segLst.Count; i++)
                {
                    var line = segLst[i];
                    SetSelfDescribe(line);

                    // Refills m_lstOtherSegs with the gap segments for this edge only.
                    SetOtherSegList(line);
                    for (int j = 0; j < m_lstOtherSegs.Count; j++)
                    {
                        var seg = m_lstOtherSegs[j];
                        //设置外界说明
                        var segDes = SetOtherDescribe(seg);
                        // Each gap label's callback captures this iteration's gap segment and tile
                        // edge; accepted input moves that edge, and anything else falls through to
                        // the rejection at the end.
                        segDes.BeginEdit(new UIEventListener.InputOnEndEdit((strValue) =>
                        {
                            float fValue = 0f;
                            // Input is in display units: a typed value v is accepted when 0 ≤ v <
                            // 10·UNIT_RATIO and becomes v / UNIT_RATIO in model units.
                            if (float.TryParse(strValue.ToString(), out fValue) && fValue < 10f * DefaultProperty.UNIT_RATIO && fValue >= 0f)
                            {
                                fValue /= DefaultProperty.UNIT_RATIO;

                                float fLength = seg.Length;

                                // A value equal to the current gap (within 0.001) returns without
                                // touching geometry or the label text.
                                if ((fValue - fLength).IsZeroFloat(0.001f))
                                {
                                    return;
                                }

                                // TempDir is the tile edge's normal, set when the gap segment was
                                // built, so both endpoints shift by TempDir·(new − old). For
                                // example, a gap of 1.0 retyped as 0.6 shifts the edge by −0.4
                                // along the normal.
                                Vector2 vOffet = -seg.TempDir * (fLength - fValue);
                                Vector2 vStart = line.GetStart().GetVector() + vOffet;
                                Vector2 vEnd =line.GetEnd().GetVector() + vOffet;

                                // Shrinking a gap is always accepted; growing it is accepted only
                                // if both moved endpoints stay inside the room.
                                if ((fValue > fLength && m_CurrentRoom.IsPointInRoom(vStart, false) && m_CurrentRoom.IsPointInRoom(vEnd, false)) || fValue < fLength)
                                {
                                    line.GetStart().SetVector(vStart);
                                    line.GetEnd().SetVector(vEnd);
                                    // RecreateTile reads the layer's vertex list, so the endpoints
                                    // must be written before the call.
                                    RecreateTile();
                                    return;
                                }
                            }
                            // Rejection path: the label reverts to its current value and an error
                            // message is logged.
                            segDes.OnRefreshText();
                            Sington<UIHelper>.Instance().LogMessage("该长度将会导致错误，请重新设置！", MessageColor.Black);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// 设置自身长度说明
        /// </summary>
        /// <param name="seg"></param>
        private void SetSelfDescribe(Segment seg)
        {
            SegmentDescribe segDes = new SegmentDescribe(m_SelectedTile, seg, caliberRule, 0.15f, m_delMeterToScreen);

            m_lstSelfSegDes.Add(segDes);
        }

        /// <summary>
        /// 设置外界长度说明
        /// </summary>
        /// <param name="seg"></param>
        private SegmentDescribe SetOtherDescribe(Segment seg)
        {
            SegmentDescribe segDes = new SegmentDescribe(m_SelectedTile, seg, caliberRule, 0, m_delMeterToScreen);
            // Gap labels hide their side part and are refreshed at creation, unlike self labels.
            segDes.HideSide();
            segDes.OnRefresh();

            m_lstOtherSegDes.Add(segDes);

            return segDes;
        }

        /// <summary>
        /// 开始编辑
        /// </summary>
        /// <param name="selectedSeg"></param>
        public void BeginEdit(Segment selectedSeg)
        {
            // All self labels leave edit mode first, so only the newest selection's neighbours end
            // up editable.
            EndEdit();

            if (selectedSeg != null && m_SelectedTile != null)
            {
                // Main-tile edges cannot be edited; in that case m_SelectedSeg is not updated.
                if (m_CurrentRoom.MainTile == m_SelectedTile)
                {
                    return;
                }

                m_SelectedSeg = selectedSeg;

                var segLst = m_SelectedTile.Layer.GetLayerSegmentList();

                // Neighbour indices wrap around: with 4 edges, index 0 gives last 3 and next 1,
                // and index 3 gives last 2 and next 0. A segment missing from the list (index −1)
                // maps to last = Count−1 and next = 0.
                var index = segLst.IndexOf(selectedSeg);

                var iLastIndex = index <= 0 ? segLst.Count - 1 : index - 1;
                var iNextIndex = index >= segLst.Count - 1 ? 0 : index + 1;

                m_LastSeg = segLst[iLastIndex];
                m_NextSeg = segLst[iNextIndex];

                // Valid only while m_lstSelfSegDes was built by ShowDescribe for this same tile.
                m_LastDes = m_lstSelfSegDes[iLastIndex];
                m_NextDes = m_lstSelfSegDes[iNextIndex];

                m_LastDes.BeginEdit(OnEditLastLine);
                m_NextDes.BeginEdit(OnEditNextLine);
            }
        }

        /// <summary>
        /// 结束编辑
        /// </summary>
        public void EndEdit()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].EndEdit();
            }
        }

        /// <summary>
        /// 设置外界线段集合
        /// </summary>
        /// <param name="line"></param>
        private void SetOtherSegList(Segment line)
        {
            // Cleared on every call, so a main tile or a non-axis-aligned edge leaves the list
            // empty.
            m_lstOtherSegs.Clear();

            if (m_CurrentRoom.MainTile == m_SelectedTile)
            {
                return;
            }

            // Only edges whose direction is within 0.01 of up, down, left or right get gap labels.
            var vDir = line.GetDir();
            var dir = GetDir(vDir);
            if (dir != Direction.None)
            {
                SetOtherTileSegDes(line, dir);
                if (!m_bSurrounded)
                {
                    SetRoomSegDes(line, dir);
                }
            }
        }

        /// <summary>
        /// 判断是否当前图块被其他图块包围
        /// </summary>
        /// <returns></returns>
        private bool IsSurroundedByTile()
        {
            // Compares only contour 0 of each outer polygon, and returns true at the first other
            // sub-tile for which the scanline test passes with the selected tile's points as the
            // receiver.
            var points = m_SelectedTile.OuterPoly.GetContour(0).ToList();

            var tiles = m_CurrentRoom.GetSubTiles();
            for (int i = 0; i < tiles.Count; i++)
            {
                var tile = tiles[i];

                if (tile != m_SelectedTile)
                {
                    var temp = tile.OuterPoly.GetContour(0).ToList();

                    if (points.IsPolygonInPolygonByScanline(temp))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 设置其他图块与当前图块的说明
        /// </summary>
        /// <param name="line"></param>
        /// <param name="dir"></param>
        private void SetOtherTileSegDes(Segment line, Direction dir)
        {
            // Searches other sub-tiles for the nearest edge parallel or antiparallel to this one.
            // Tiles for which the scanline test passes in the reverse argument order from
            // IsSurroundedByTile are skipped. Each candidate's start must lie on the side of v1
            // opposite the edge normal (for a normal pointing up, vMapStart.y ≤ v1.y).
            var v1 = line.GetStart().GetVector();
            var v2 = line.GetEnd().GetVector();

            var vLineDir = line.GetDir();

            var lineDir = GetDir(line.GetNormal());

            var bFind = false;
            // Sentinel minimum: gaps of 9999 or more are never chosen.
            var fMin = 9999f;
            var vNewStart = Vector2.zero;
            var vNewEnd = Vector2.zero;

            var points = m_SelectedTile.OuterPoly.GetContour(0).ToList();

            var tiles = m_CurrentRoom.GetSubTiles();
            for (int j = 0; j < tiles.Count; j++)
            {
                var tile = tiles[j];
                if (tile == m_SelectedTile)
                {
                    continue;
                }
                var temp = tile.OuterPoly.GetContour(0).ToList();
                if (temp.IsPolygonInPolygonByScanline(points))
                {
                    continue;
                }

                var lines = tile.Layer.GetLayerSegmentList();
                for (int i = 0; i < lines.Count; i++)
                {
                    var seg = lines[i];

                    var vMapStart = seg.GetStart().GetVector();
                    var vMapEnd = seg.GetEnd().GetVector();

                    var vMapLineDir = seg.GetDir();

                    if ((vMapLineDir + vLineDir).IsZeroVector2(0.01f) || (vMapLineDir - vLineDir).IsZeroVector2(0.01f))
                    {
                        if (IsPointInPointDir(vMapStart, v1, lineDir))
                        {
                            float center = 0;
                            //判断方向
                            if (dir == Direction.Up || dir == Direction.Down)
                            {
                                //y轴
                                if (TestIntersection(v1.y, v2.y, vMapStart.y, vMapEnd.y, out center))
                                {   //x轴
                                    float length = Mathf.Abs(vMapStart.x - v1.x);
                                    if (length < fMin)
                                    {
                                        Vector2 vNewStartTmp = new Vector2(v1.x, center);
                                        Vector2 vNewEndTmp = new Vector2(vMapStart.x, center);
                                        // A nearer candidate is kept only if the measure line
                                        // crosses no other edge; this edge and the candidate edge
                                        // are ignored in that check.
                                        if (!IsSegBreakedByOtherSegment(vNewStartTmp, vNewEndTmp, line, seg))
                                        {
                                            fMin = length;
                                            vNewStart = vNewStartTmp;
                                            vNewEnd = vNewEndTmp;

                                            bFind = true;
                                        }
                                    }
                                }
                            }
                            else if (dir == Direction.Left || dir == Direction.Right)
                            {
                                if (TestIntersection(v1.x, v2.x, vMapStart.x, vMapEnd.x, out center))
                                {
                                    float length = Mathf.Abs(vMapStart.y - v1.y);
                                    if (length < fMin)
                                    {
                                        Vector2 vNewStartTmp = new Vector2(center, v1.y);
                                        Vector2 vNewEndTmp = new Vector2(center, vMapStart.y);
                                        if (!IsSegBreakedByOtherSegment(vNewStartTmp, vNewEndTmp, line, seg))
                                        {
                                            fMin = length;
                                            vNewStart = vNewStartTmp;
                                            vNewEnd = vNewEndTmp;

                                            bFind = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (bFind)
            {
                // At most one tile gap per edge; TempDir carries the edge normal that the edit
                // callback shifts along.
                var newSeg = new Segment(new OperationVertex(vNewStart), new OperationVertex(vNewEnd), 0.12f);
                newSeg.TempDir = line.GetNormal();
                m_lstOtherSegs.Add(newSeg);
            }
        }

        /// <summary>
        /// 设置房间与当前图块的说明
        /// </summary>
        /// <param name="line"></param>
        /// <param name="dir"></param>
        private void SetRoomSegDes(Segment line, Direction dir)
        {
            // Refreshes the boundary cache first. Unlike the tile search, only antiparallel room
            // edges qualify, and there is no side test. A room edge must strictly straddle the
            // midpoint of the tile edge; mere overlap is not enough.
            SetRoomSegs();

            var v1 = line.GetStart().GetVector();
            var v2 = line.GetEnd().GetVector();

            var vLineDir = line.GetDir();

            var bFind = false;
            var fMin = 9999f;
            var vNewStart = Vector2.zero;
            var vNewEnd = Vector2.zero;

            var segLst = new List<Segment>(m_RoomOuterSegs);
            segLst.AddRange(m_RoomHoleSegs);
            for (int j = 0; j < segLst.Count; j++)
            {
                var seg = segLst[j];
                var vMapStart = seg.GetStart().GetVector();
                var vMapEnd = seg.GetEnd().GetVector();

                if ((seg.GetDir() + vLineDir).IsZeroVector2(0.01f))
                {
                    if (dir == Direction.Up || dir == Direction.Down)
                    {
                        //y轴
                        float center = (v1.y + v2.y) / 2;
                        // Example: a tile edge at x=1 spanning y 0..4 has midpoint 2, so a room
                        // edge spanning y from −1 to 5 at x=−2 qualifies and gives the measure
                        // (1,2)→(−2,2) with length 3.
                        if ((vMapStart.y < center && vMapEnd.y > center) || (vMapEnd.y < center && vMapStart.y > center))
                        {
                            //x轴
                            float length = Mathf.Abs((vMapStart.x - v1.x));
                            if (length < fMin)
                            {
                                Vector2 vNewStartTmp = new Vector2(v1.x, center);
                                Vector2 vNewEndTmp = new Vector2(vMapStart.x, center);
                                // Only the tile edge is ignored here; room hole edges are still
                                // checked inside IsSegBreakedByOtherSegment.
                                if (!IsSegBreakedByOtherSegment(vNewStartTmp, vNewEndTmp, line))
                                {
                                    fMin = length;
                                    vNewStart = vNewStartTmp;
                                    vNewEnd = vNewEndTmp;

                                    bFind = true;
                                }
                            }
                        }
                    }
                    else if (dir == Direction.Left || dir == Direction.Right)
                    {
                        //x轴
                        float center = (v1.x + v2.x) / 2;
                        if ((vMapStart.x < center && vMapEnd.x > center) || (vMapEnd.x < center && vMapStart.x > center))
                        {
                            //y轴
                            float length = Mathf.Abs((vMapStart.y - v1.y));
                            if (length < fMin)
                            {
                                Vector2 vNewStartTmp = new Vector2(center, v1.y);
                                Vector2 vNewEndTmp = new Vector2(center, vMapStart.y);
                                if (!IsSegBreakedByOtherSegment(vNewStartTmp, vNewEndTmp, line))
                                {
                                    fMin = length;
                                    vNewStart = vNewStartTmp;
                                    vNewEnd = vNewEndTmp;

                                    bFind = true;
                                }
                            }
                        }
                    }
                }
            }

            if (bFind)
            {
                var newSeg = new Segment(new OperationVertex(vNewStart), new OperationVertex(vNewEnd), 0.12f);
                newSeg.TempDir = line.GetNormal();
                m_lstOtherSegs.Add(newSeg);
            }
        }

        /// <summary>
        /// 编辑上一线段
        /// </summary>
        /// <param name="strValue"></param>
        private void OnEditLastLine(string strValue)
        {
            // The previous edge keeps its start and takes the typed length along its own
            // direction, which gives the new start of the selected edge. The new end is where a
            // line from there along the selected edge meets the next edge's line traced back from
            // its fixed end. Accepted input lies strictly between 0.1 and lastLength + 10 in model
            // units.
            var lastStart = m_LastSeg.GetStart().GetVector();

            var lastLength = m_LastSeg.Length;

            float fValue = 0f;
            if (float.TryParse(strValue.ToString(), out fValue) && fValue < (lastLength + 10f) * DefaultProperty.UNIT_RATIO && fValue > 0.1f * DefaultProperty.UNIT_RATIO)
            {
                fValue /= DefaultProperty.UNIT_RATIO;

                //相同数值取消编辑
                if ((fValue - lastLength).IsZeroFloat(0.001f))
                {
                    return;
                }

                var vLastDir = m_LastSeg.GetDir();

                // Example: a previous edge from (0,0) pointing up with length 2, retyped as 3,
                // gives a new start of (0,3).
                Vector2 vTempStart = lastStart + vLastDir * fValue;
                if (m_CurrentRoom.IsPointInRoom(vTempStart, false))
                {
                    var nextEnd = m_NextSeg.GetEnd().GetVector();

                    var nextDir = -m_NextSeg.GetDir();

                    var vCurDir = m_SelectedSeg.GetDir();

                    Vector2 vTempEnd;
                    // Only an intersection result of 0 is accepted; anything else falls through to
                    // the rejection message.
                    if (CGMath.LineLineIntersection(vTempStart, vCurDir, nextEnd, nextDir, out vTempEnd, 0.0001f) == 0)
                    {
                        // Both new corners must lie inside the room, and the selected edge and the
                        // remaining next edge must each stay longer than 0.1.
                        if (m_CurrentRoom.IsPointInRoom(vTempEnd, false) && Vector2.Distance(vTempStart, vTempEnd) > 0.1f && Vector2.Distance(vTempEnd, nextEnd) > 0.1f)
                        {
                            // All four shared endpoints are written so that the neighbouring edges
                            // stay joined before the tile is rebuilt.
                            m_SelectedSeg.GetStart().SetVector(vTempStart);
                            m_SelectedSeg.GetEnd().SetVector(vTempEnd);

                            m_LastSeg.GetEnd().SetVector(vTempStart);
                            m_NextSeg.GetStart().SetVector(vTempEnd);

                            RecreateTile();

                            return;
                        }
                    }
                }
            }

            m_LastDes.OnRefreshText();
            Sington<UIHelper>.Instance().LogMessage("该长度将会导致错误，请重新设置！", MessageColor.Black);
        }

        /// <summary>
        /// 设置下一线段
        /// </summary>
        /// <param name="strValue"></param>
        private void OnEditNextLine(string strValue)
        {
            // Mirror of OnEditLastLine: the next edge keeps its end and is traced back by the
            // typed length to get the selected edge's new end, and the new start comes from
            // meeting the previous edge's line.
            var nextEnd = m_NextSeg.GetEnd().GetVector();

            var nextLength = m_NextSeg.Length;

            float fValue = 0f;
            if (float.TryParse(strValue.ToString(), out fValue) && fValue < (nextLength + 10f) * DefaultProperty.UNIT_RATIO && fValue > 0.1f * DefaultProperty.UNIT_RATIO)
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                //相同数值取消编辑
                if ((fValue - nextLength).IsZeroFloat(0.001f))
                {
                    return;
                }

                var vNextDir = -m_NextSeg.GetDir();

                Vector2 vTempEnd = nextEnd + vNextDir * fValue;
                if (m_CurrentRoom.IsPointInRoom(vTempEnd, false))
                {
                    var lastStart = m_LastSeg.GetStart().GetVector();

                    var lastDir = m_LastSeg.GetDir();

                    var vCurDir = m_SelectedSeg.GetDir();

                    Vector2 vTempStart;
                    if (CGMath.LineLineIntersection(vTempEnd, -vCurDir, lastStart, lastDir, out vTempStart, 0.0001f) == 0)
                    {
                        // The selected edge and the shortened previous edge must each stay longer
                        // than 0.1, and both new corners must be inside the room.
                        if (m_CurrentRoom.IsPointInRoom(vTempStart, false) && Vector2.Distance(vTempStart, vTempEnd) > 0.1f && Vector2.Distance(lastStart, vTempStart) > 0.1f)
                        {
                            m_SelectedSeg.GetStart().SetVector(vTempStart);
                            m_SelectedSeg.GetEnd().SetVector(vTempEnd);

                            m_NextSeg.GetStart().SetVector(vTempEnd);
                            m_LastSeg.GetEnd().SetVector(vTempStart);

                            RecreateTile();
                            return;
                        }
                    }
                }
            }

            m_NextDes.OnRefreshText();

            Sington<UIHelper>.Instance().LogMessage("该长度将会导致错误，请重新设置！", MessageColor.Black);
        }

        /// <summary>
        /// 重置图块
        /// </summary>
        private void RecreateTile()
        {
            // Rebuilds the tile's outer polygon as a single non-hole contour from the layer
            // vertices, asks the room for a rebuilt tile, records it in NewTile, sets HasRecreate
            // and temp-saves.
            var vertexLst = m_SelectedTile.Layer.GetLayerVertexList();
            var vectorList = new List<Vector2>();
            for (int i = 0; i < vertexLst.Count; i++)
            {
                vectorList.Add(vertexLst[i].GetVector());
            }
            var poVertexList1 = new VertexList(vectorList.ToArray());
            var poly1 = new Polygon();
            poly1.AddContour(poVertexList1, false);

            m_SelectedTile.OuterPoly = poly1;

            m_NewTile = m_CurrentRoom.RecreateTile(m_SelectedTile);
            m_bRecreate = true;

            Sington<AreaOperation>.Instance().TempSave();
        }

        /// <summary>
        /// Destroys every label and drops the selected tile and edge. The neighbour edges, their
        /// labels and the gap-segment list are left as they are.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnDestroy();
            }

            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnDestroy();
            }

            m_lstSelfSegDes.Clear();
            m_lstOtherSegDes.Clear();

            m_SelectedTile = null;
            m_SelectedSeg = null;
        }

        public void OnShowSelfSeg()
        {
            for (var i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnShow();
            }
        }

        public void OnShowOtherSeg()
        {
            for (var i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnShow();
            }
        }

        public void OnHideSelfSeg()
        {
            for (var i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnHide();
            }
        }

        public void OnHideOtherSeg()
        {
            for (var i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnHide();
            }
        }

        public Segment GetSelectedSeg()
        {
            return m_SelectedSeg;
        }

        /// <summary>
        /// Flattens the coloured 2D segments of every self label into one new list on each call.
        /// </summary>
        public List<ColorSegment2D> GetSelfColSeg2DList()
        {
            List<ColorSegment2D> colLst = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                colLst.AddRange(m_lstSelfSegDes[i].GetColorSegment2D());
            }

            return colLst;
        }

        public List<ColorSegment2D> GetOtherColSeg2DList()
        {
            List<ColorSegment2D> colLst = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                colLst.AddRange(m_lstOtherSegDes[i].GetColorSegment2D());
            }

            return colLst;
        }

        #region 数学计算

        /// <summary>
        /// 判断2个线段是否相交
        /// </summary>
        /// <param name="a1"></param>
        /// <param name="a2"></param>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <param name="vCenter"></param>
        /// <returns></returns>
        private bool TestIntersection(float a1, float a2, float b1, float b2, out float vCenter)
        {
            // 1D interval overlap: [0,4] and [2,6] overlap on [2,4], giving center 3. Intervals
            // that only touch, such as [0,2] and [2,5], count as not overlapping.
            vCenter = 0f;

            float fSmallA = a1 < a2 ? a1 : a2;
            float fSmallB = b1 < b2 ? b1 : b2;

            float fBigA = a1 > a2 ? a1 : a2;
            float fBigB = b1 > b2 ? b1 : b2;

            if (fSmallB >= fBigA || fBigB <= fSmallA)
            {
                return false;
            }
            else
            {
                float fTemp1 = fSmallA > fSmallB ? fSmallA : fSmallB;
                float fTemp2 = fBigA < fBigB ? fBigA : fBigB;

                vCenter = (fTemp1 + fTemp2) / 2;

                return true;
            }
        }

        /// <summary>
        /// Classifies a vector as one of the four axis directions when the difference is within
        /// 0.01; anything else is None.
        /// </summary>
        private Direction GetDir(Vector2 vDir)
        {
            Direction dir = Direction.None;
            if ((vDir - Vector2.up).IsZeroVector2(0.01f))
            {
                dir = Direction.Up;
            }
            else if ((vDir - Vector2.down).IsZeroVector2(0.01f))
            {
                dir = Direction.Down;
            }
            else if ((vDir - Vector2.left).IsZeroVector2(0.01f))
            {
                dir = Direction.Left;
            }
            else if ((vDir - Vector2.right).IsZeroVector2(0.01f))
            {
                dir = Direction.Right;
            }

            return dir;
        }

        /// <summary>
        /// True when point2 lies in direction dir from point1, inclusive; None always gives false.
        /// </summary>
        private bool IsPointInPointDir(Vector2 point1, Vector2 point2, Direction dir)
        {
            if (dir == Direction.Up)
            {
                return point2.y >= point1.y;
            }
            else if (dir == Direction.Down)
            {
                return point2.y <= point1.y;
            }
            else if (dir == Direction.Left)
            {
                return point2.x <= point1.x;
            }
            else if (dir == Direction.Right)
            {
                return point2.x >= point1.x;
            }

            return false;
        }

        /// <summary>
        /// 判断当前线段是否被覆盖
        /// </summary>
        /// <param name="vStart"></param>
        /// <param name="vEnd"></param>
        /// <param name="ignoreLines"></param>
        /// <returns></returns>
        private bool IsSegBreakedByOtherSegment(Vector2 vStart, Vector2 vEnd, params Segment[] ignoreLines)
        {
            bool bBreaked = false;

            // The end is pulled 0.001 toward the start, so a measure line that only touches its
            // target at the far end does not count as crossing it.
            vEnd += (vStart - vEnd).normalized * 0.001f;

            // Every sub-tile's edges are checked, including the selected tile's other edges,
            // except the ignored ones; an intersection result of 0 counts as a crossing.
            var tiles = m_CurrentRoom.GetSubTiles();
            for (int j = 0; j < tiles.Count; j++)
            {
                var lines = tiles[j].Layer.GetLayerSegmentList();
                for (int i = 0; i < lines.Count; i++)
                {
                    var seg = lines[i];
                    bool bIgnored = false;
                    for (int gs = 0; gs < ignoreLines.Length; gs++)
                    {
                        if (seg == ignoreLines[gs])
                        {
                            bIgnored = true;
                            break;
                        }
                    }
                    if (bIgnored)
                    {
                        continue;
                    }

                    var vMapStart = seg.GetStart().GetVector();
                    var vMapEnd = seg.GetEnd().GetVector();

                    Vector2 vIntersection;
                    if (CGMath.SegmentsIntersection(vStart, vEnd, vMapStart, vMapEnd, out vIntersection, 0f, 0.001f) == 0)
                    {
                        bBreaked = true;
                        break;
                    }
                }
            }

            // Room hole edges are always checked and are never in the ignore list.
            for (int i = 0; i < m_RoomHoleSegs.Count; i++)
            {
                var seg = m_RoomHoleSegs[i];
                var vMapStart = seg.GetStart().GetVector();
                var vMapEnd = seg.GetEnd().GetVector();

                Vector2 vIntersection;
                if (CGMath.SegmentsIntersection(vStart, vEnd, vMapStart, vMapEnd, out vIntersection, 0f, 0.001f) == 0)
                {
                    bBreaked = true;
                    break;
                }
            }

            return bBreaked;
        }

        #endregion

        #endregion
    }
}
