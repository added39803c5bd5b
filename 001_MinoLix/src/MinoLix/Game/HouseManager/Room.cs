/*
 * Room models one enclosed area on a floor. It takes its polygon from a closed ring in the floor's
 * operation layer, keeps floor and ceiling materials, and turns its outlines into additive and
 * subtractive CSG brush data. A separate operation layer holds drop-ceiling outlines, and
 * CreateDropCeiling rebuilds DropCeiling objects from that layer's closed rings, then cuts
 * overlapping ones against each other. Automatic lighting either places spot and area lights along
 * the outline or splits the outline into rectangular light areas that drive paired area lights.
 * Tiles, wall-face area groups, skirting lines and a ceiling line hang off the room, and
 * SerializeOut/SerializeIn write and read them under one Room element, linking the ring back by
 * its index in the floor's closed-ring list.
 */
namespace MinoLix.Game.HouseManager
{
    using DropCeilings;
    using PritaDex.OM.GPCWrapper;
    using MinoLix.MathEx;
    using MinoLix.OM;
    using MinoLix.Tool;
    using PritaDex.Utility;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using UnityEngine;

    /// <summary>
    /// Room state shared by the geometry, lighting, tiling and XML code below; m_InnerPoly,
    /// m_ReleatedRing, m_Owner and m_fRealAcreage are not declared here, so they come from
    /// BaseArea.
    /// </summary>
    public class Room : BaseArea
    {
        /// <summary>
        /// Ceiling outline: a copy of m_InnerPoly made by ResetCeilingPoly, optionally clipped by
        /// ClipCeilingPoly. CreateBrushDatas and OrderingPolygon both read it, so it must be set
        /// before either runs.
        /// </summary>
        protected PritaDex.OM.GPCWrapper.Polygon m_CeilingPoly;
        /// <summary>
        /// Axis-aligned bounds of the room points, set in Init. Its min is the UV origin for
        /// brushes, its center places the central light in AutoLights, and it is the label position
        /// when the polygon has no contour.
        /// </summary>
        protected Rect m_InnerBox;
        /// <summary>
        /// Init fills a default into each material only while the field is still null, so a
        /// material assigned earlier is kept.
        /// </summary>
        protected EmMaterial m_CeilingMaterial;
        protected EmMaterial m_FloorMaterial;
        /// <summary>
        /// Rebuilt from scratch by CreateBrushDatas; GetPieceCount counts its additive entries to
        /// decide whether a material change must be pushed to the CSG model.
        /// </summary>
        protected List<BrushData> m_arrBrushData = new List<BrushData>();
        /// <summary>
        /// Returned by RoomName and written to XML under the type node.
        /// </summary>
        protected string m_strRoomName = "未命名";
        /// <summary>
        /// Lets AutoLights run; AutoLights clears it at its end through DisableAutoLight, so it
        /// runs once unless called with bReset.
        /// </summary>
        protected bool m_bAutoLight = true;
        /// <summary>
        /// Drop ceilings built from closed rings of the drop-ceiling layer; CreateDropCeiling
        /// rebuilds this list and DeleteDropCeil removes single entries.
        /// </summary>
        protected List<DropCeiling> m_lstDropCeils = new List<DropCeiling>();

        #region 吊顶
        /// <summary>
        /// Created lazily by GetDropCeilsLayer and replaced by ClearDropCeils and
        /// SerializeInDropCeilingOperation; all three give it extent 0.001 and point tolerance
        /// 0.03, so the settings should be kept in step.
        /// </summary>
        protected OperationLayer m_DropCeilLayer = null;// 吊顶编辑层
        /// <summary>
        /// Brush UVs are based at the bounding box's lower-left corner, so texture placement
        /// follows the room's extent rather than the world origin.
        /// </summary>
        public Vector2 UvBase { get { return m_InnerBox.min; } }
        /// <summary>
        /// Returns the drop-ceiling layer and creates it on first use. Methods that read
        /// m_DropCeilLayer directly, such as DeleteDropCeil and GetCurverFromDropCeil, rely on this
        /// or on deserialization having created it first.
        /// </summary>
        public OperationLayer GetDropCeilsLayer()
        {
            if (m_DropCeilLayer == null)
            {
                m_DropCeilLayer = new OperationLayer();
                m_DropCeilLayer.SetDefaultExtent(0.001f);
                m_DropCeilLayer.PointTolerance = 0.03f;
            }
            return m_DropCeilLayer;
        }
        /// <summary>
        /// Replaces the layer reference only; m_lstDropCeils is left as it is.
        /// </summary>
        public void SetDropCeilsLayer(OperationLayer layer) { m_DropCeilLayer = layer; }
        /// <summary>
        /// Deletes the last ceiling in the list. The list must not be empty: on an empty list the
        /// index is -1 and the indexer throws.
        /// </summary>
        public void RemovLastDropCeil()
        {
            DeleteDropCeil(m_lstDropCeils[m_lstDropCeils.Count - 1]);
        }
        /// <summary>
        /// Tears down one ceiling in order: its matching curve and the length input view, its
        /// CeilingManager entry, its height and polygon annotations, its edges and orphaned
        /// vertices in the layer, then the list entry and the object, and finally marks the
        /// drop-ceiling operation dirty. It uses m_DropCeilLayer directly, so the layer must
        /// already exist.
        /// </summary>
        public void DeleteDropCeil(DropCeiling ceil)
        {
            // Looked up before the ring is dismantled, because GetCurverFromDropCeil matches
            // curves against the ring's current segments in the layer.
            Curver curver = GetCurverFromDropCeil(ceil);
            if (curver != null)
            {
                // The length input view is hidden only when a curve is found.
                Sington<UIHelper>.Instance().ShowLengthInputView(false);
                m_DropCeilLayer.RemoveCurver(curver);
            }
            Sington<CeilingManager>.Instance().RemoveCeiling(ceil);
            // 删除吊顶高度标注
            Sington<DescribeMgr.DropCeilDescribrMgr>.Instance().RemoveDescribe(this, ceil);
            // 删除吊顶多边形标注
            Sington<DescribeMgr.DescribeManager>.Instance().RemoveDropCeilsDescribe(ceil);
            // DeleteSegmentOfRing reads the ring's vertex list and the layer's segments, so it
            // runs while the ceiling still holds its ring and before DeleteMe.
            DeleteSegmentOfRing(ceil.GetRing());
            m_DropCeilLayer.RemoveRing(ceil.GetRing());
            m_lstDropCeils.Remove(ceil);
            // DeleteMe runs only after the manager, the annotations, the layer and the list no
            // longer refer to the ceiling.
            ceil.DeleteMe();
            Sington<DropCeilOpera>.Instance().MarkDirty(true);
        }
        /// <summary>
        /// Detaches a ring's edges from the layer. An edge still shared by another ring only drops
        /// this ring. Every edge used by this ring alone is deleted.
        /// Afterwards, vertices left with fewer than two links are deleted one at a time from the
        /// end of the list until none remain.
        /// </summary>
        public void DeleteSegmentOfRing(Ring ring)
        {
            // Pairs consecutive vertices (i, i + 1); no pair from the last vertex back to the
            // first is formed in this loop.
            List<OperationVertex> ptas = ring.GetVertexArray();
            List<Segment> segToDeleteArr = new List<Segment>();
            // 删除线段，注意第一个线段
            for (int i = 0; i < ptas.Count - 1; i++)
            {
                OperationVertex pta = ptas[i];
                OperationVertex ptb = ptas[i + 1];
                // A null result means the pair has no segment in this layer, and the pair is
                // skipped.
                Segment seg = m_DropCeilLayer.GetSegment(pta, ptb, false);
                if (seg != null)
                {
                    // Fewer than two related rings means the segment belongs to this ring alone;
                    // it is queued and deleted after the loop.
                    if (seg.GetReleatedRings().Count < 2)
                    {
                        segToDeleteArr.Add(seg);
                    }
                    else
                    {
                        seg.RemoveRing(ring);
                    }
                }
            }
            // The ring is removed from the layer before any queued segment is deleted.
            m_DropCeilLayer.RemoveRing(ring);
            for (int i = 0; i < segToDeleteArr.Count; i++)
            {
                m_DropCeilLayer.DeleteSegment(segToDeleteArr[i]);
            }
            // 从矢量点集中，删除无相邻边的点
            List<OperationVertex> pta2 = ring.GetVertexArray();
            while (true)
            {
                // FindLast scans from the end, and the scan repeats after every deletion. For
                // example, if three vertices each end up with fewer than two links, they are
                // deleted last to first over three passes and the fourth pass finds none.
                OperationVertex pto = pta2.FindLast(p => p.GetLinkedCount() < 2);
                if (pto == null)
                {
                    break;
                }
                else
                {
                    m_DropCeilLayer.DeletePoint(pto);
                    pta2.Remove(pto);
                }
            }
        }
        /// <summary>
        /// Returns the live list; callers that add or remove ceilings while iterating should use
        /// GetCopyDropCeils, since changing a List during foreach throws.
        /// </summary>
        public List<DropCeiling> GetDropCeils() { return m_lstDropCeils; }
        public List<DropCeiling> GetCopyDropCeils() { return new List<DropCeiling>(m_lstDropCeils); }
        /// <summary>
        /// Finds the first curve in the drop-ceiling layer that reports every consecutive edge of
        /// the ceiling's ring as lying on it; returns null when none does, including when the layer
        /// has no curves.
        /// </summary>
        public Curver GetCurverFromDropCeil(DropCeiling ceil)
        {
            List<Curver> curvers = m_DropCeilLayer.GetCurvers();
            List<OperationVertex> ptas = ceil.GetRing().GetVertexArray();
            for (int i = 0; i < curvers.Count; i++)
            {
                bool bOK = true;
                List<Vector2> lstPts = curvers[i].CurverPoints;
                for (int j = 0; j < ptas.Count - 1; j++)
                {
                    OperationVertex pta = ptas[j];
                    OperationVertex ptb = ptas[j + 1];
                    Segment seg = m_DropCeilLayer.GetSegment(pta, ptb, false);
                    if (!curvers[i].IsSegmentOn(seg))
                    {
                        bOK = false;
                        break;
                    }
                }
                // A ring with fewer than two vertices forms no pairs, so bOK stays true and the
                // first curve in the layer is returned.
                if (bOK)
                {
                    return curvers[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Appends without any duplicate check, unlike AddDropCeil, which goes through
        /// ListAddUnique.
        /// </summary>
        public void SetDropCeils(List<DropCeiling> lstDropCeilings)
        {
            m_lstDropCeils.AddRange(lstDropCeilings);
        }
        public void AddDropCeil(DropCeiling dropCeiling) { m_lstDropCeils.ListAddUnique(dropCeiling); }
        /// <summary>
        /// Destroys every ceiling, then swaps in a fresh layer with the same extent and tolerance
        /// GetDropCeilsLayer uses, and empties the list. The old layer object is only replaced, not
        /// cleared.
        /// </summary>
        public void ClearDropCeils()
        {
            for (int i = 0; i < m_lstDropCeils.Count; i++)
            {
                m_lstDropCeils[i].Destroy();
            }
            m_DropCeilLayer = new OperationLayer();
            m_DropCeilLayer.PointTolerance = 0.03f;
            m_DropCeilLayer.SetDefaultExtent(0.001f);

            m_lstDropCeils.Clear();
        }
        /// <summary>
        /// Destroys each entry that is the same reference as dropCeiling, then removes the first
        /// such entry from the list; a ceiling not in the list is left alone.
        /// </summary>
        public void ClearDropCeils(DropCeiling dropCeiling)
        {
            int nIndex = -1;

            for (int i = 0; i < m_lstDropCeils.Count; i++)
            {
                if (m_lstDropCeils[i] == dropCeiling)
                {
                    m_lstDropCeils[i].Destroy();
                    nIndex = i;
                }
            }

            if (nIndex != -1)
            {

                m_lstDropCeils.Remove(dropCeiling);
            }
        }


        #endregion

        #region 属性
        /// <summary>
        /// Setting the name always sends RoomNameChanged, even when the new value equals the old
        /// one.
        /// </summary>
        public string RoomName
        {
            get { return m_strRoomName; }
            set
            {
                m_strRoomName = value;
                this.Notify(new RoomNameChanged());
            }
        }
        // 房间地板
        public EmMaterial HSFloorMaterial
        {
            get
            {
                return m_FloorMaterial;
            }
            set
            {
                m_FloorMaterial = value;
            }
        }
        // 房间吊顶
        public EmMaterial HSCeilingMaterial
        {
            // Read-only here; the ceiling material changes through ChangeMaterialPure with
            // PolygonFlag.Ceiling, through Init's default, or when read from XML.
            get
            {
                return m_CeilingMaterial;
            }
        }
        #endregion

        // 瓷砖区域
        protected List<TileArea> m_SubTiles = new List<TileArea>();
        // 灯光区域
        public List<Vector2[]> m_LightsRectArea = new List<Vector2[]>();

        /// <summary>
        /// Only records the owning floor; the polygon, box and materials stay unset until Init
        /// runs.
        /// </summary>
        public Room(Floor owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// Rebuilds the room from a closed ring. It clears the brush data, and if the owning floor
        /// has no operation layer it unlinks the ring and stops, leaving the previous polygon and
        /// box in place. Otherwise it stores the ring, builds m_InnerPoly as one non-hole contour
        /// from the layer's points, recomputes the box, fills missing materials and recomputes the
        /// label position.
        /// </summary>
        public override void Init(Ring ring)
        {
            m_arrBrushData.Clear();

            var owner = LogicObject.Cast<Floor>(m_Owner);
            var opLayer = owner.OpLayer;
            if (opLayer == null)
            {
                m_ReleatedRing = null;
                return;
            }

            m_ReleatedRing = ring;

            // The layer's points for this ring feed both the contour and the bounding box, so the
            // two describe the same outline.
            var arrPoints = opLayer.GetPolyon(ring).ToArray();
            m_InnerPoly = new PritaDex.OM.GPCWrapper.Polygon();
            m_InnerPoly.AddContour(new VertexList(arrPoints), false);
            m_InnerBox = CGMath.GetBoxRect(arrPoints);
            if (m_CeilingMaterial == null)
            {
                m_CeilingMaterial = DefaultProperty.CEILING_MATERIAL;
            }
            if (m_FloorMaterial == null)
            {
                // A non-empty house-wide floor material id is resolved from resources; otherwise
                // the built-in default floor material is used.
                m_FloorMaterial = string.IsNullOrEmpty(Sington<House>.Instance().FloorMaterial) ? DefaultProperty.FLOOR_MATERIAL :
                    DefaultProperty.GetDefaultMaterialFromResource(Sington<House>.Instance().FloorMaterial);
            }

            // Runs last because it reads the freshly built m_InnerPoly and m_InnerBox.
            ResetRoomInfo();
        }
        private bool m_bEditName = false;
        public bool bEditName
        {
            get { return m_bEditName; }
            set { m_bEditName = value; }
        }

        /// <summary>
        /// Anchor point returned by Position; ResetRoomInfo recomputes it.
        /// </summary>
        Vector2 m_vec2Pos = Vector2.zero;

        /// <summary>
        /// Chooses an interior anchor. For a convex outline it is the center of its points; for a
        /// concave one it is the center of the largest convex piece from Polygon2Convex, so an
        /// L-shaped room is anchored inside one arm, not at the average of all corners, which can
        /// fall outside. Without a contour the box center is used.
        /// </summary>
        public void ResetRoomInfo()
        {
            if (m_InnerPoly.Contour != null)
            {
                // Collinear points within 0.0001 are merged first, so a straight wall split into
                // several vertices still tests as convex.
                var ptsList = CGMath.MergeCollinearPoints(m_InnerPoly.GetContourNotHole(0).ToList(), 0.0001f);
                Vector2 center = Vector2.zero;
                int cornerCount = 0;
                if (CGMath.IsConvexPoly(ptsList, out cornerCount))
                {
                    center = CGMath.GetCenterPoint(ptsList);
                }
                else
                {
                    List<List<Vector2>> ptsArr = new List<List<Vector2>>();
                    CGMath.Polygon2Convex(ptsList, ref ptsArr);
                    // If decomposition yields no pieces, center stays Vector2.zero and becomes the
                    // position.
                    if (ptsArr.Count > 0)
                    {
                        // Only a strictly larger area replaces the current piece, so on ties the
                        // earliest piece is kept.
                        var area = CGMath.PolyArea(ptsArr[0].ToArray());
                        int nIndexBig = 0;
                        for (int i = 1; i < ptsArr.Count; i++)
                        {
                            var newArea = CGMath.PolyArea(ptsArr[i].ToArray());
                            if (newArea > area)
                            {
                                area = newArea;
                                nIndexBig = i;
                            }
                        }
                        center = CGMath.GetCenterPoint(ptsArr[nIndexBig]);
                    }
                }
                m_vec2Pos = center;
            }
            else
            {
                m_vec2Pos = m_InnerBox.center;
            }

        }


        public Vector2 Position
        {
            get { return m_vec2Pos; }
        }

        /// <summary>
        /// Soft delete: after the base deletion the room is queued on its floor's will-delete list,
        /// and Recover takes it off again.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();

            var ownerFloor = this.GetOwner<Floor>();
            if (ownerFloor != null)
            {
                ownerFloor.AddWillDeleteRoom(this);
            }
        }

        /// <summary>
        /// Mirrors DeleteMe by removing the room from the floor's will-delete list after the base
        /// recovery.
        /// </summary>
        public override void Recover()
        {
            base.Recover();

            var ownerFloor = this.GetOwner<Floor>();
            if (ownerFloor != null)
            {
                ownerFloor.RemoveWillDeleteRoom(this);
            }
        }
        /// <summary>
        /// Hard teardown. It deletes the wall-face groups, detaches furniture owned by this room
        /// (the furniture itself is kept), deletes all tiles, then destroys the skirting lines and
        /// the ceiling line.
        /// </summary>
        public override void ForceDestroy()
        {
            base.ForceDestroy();
            this.DeleteAllWallFaceAreaGroup();
            var ownerFloor = this.GetOwner<Floor>();
            if (ownerFloor != null)
            {
                var furniture = ownerFloor.GetFurnitures();
                for (int i = 0; i < furniture.Count; i++)
                {
                    if (furniture[i].GetOwner<Room>() == this)
                    {
                        furniture[i].SetOwner(null);
                    }
                }
            }
            // GetAllTile returns a new list, so the DeleteMe calls cannot change the list being
            // walked; it is walked from the end.
            var tiles = GetAllTile();
            for (int i = tiles.Count - 1; i > -1; i--)
            {
                tiles[i].DeleteMe();
            }
            // The fields are cleared here because the tiles were deleted through their own
            // DeleteMe, not through DeleteTile.
            m_MainTile = null;
            m_SubTiles.Clear();
            DestroySkirtintLines();
            DeleteCeilingLine();
        }

        public Rect GetInnerBox()
        {
            return m_InnerBox;
        }

        /// <summary>
        /// Starts the ceiling outline as a copy of the inner polygon; call this before
        /// ClipCeilingPoly, which clips whatever m_CeilingPoly currently holds.
        /// </summary>
        public void ResetCeilingPoly()
        {
            m_CeilingPoly = m_InnerPoly.Copy();
        }

        /// <summary>
        /// Replaces the ceiling outline with the GPC result of the given operation between the
        /// current outline and srcPoly, so repeated calls build on each other.
        /// </summary>
        public void ClipCeilingPoly(GpcOperation GpeOpe, PritaDex.OM.GPCWrapper.Polygon srcPoly)
        {
            m_CeilingPoly = GpcWrapper.Clip(GpeOpe, m_CeilingPoly, srcPoly);
        }

        /// <summary>
        /// Regenerates brush data on every call and returns a new list of it, so callers can change
        /// the list without touching m_arrBrushData.
        /// </summary>
        public List<BrushData> GetBrushDatas()
        {
            List<BrushData> arrDatas = new List<BrushData>();
            CreateBrushDatas();
            arrDatas.AddRange(m_arrBrushData);
            return arrDatas;
        }

        /// <summary>
        /// True when the segment vStart to vEnd overlaps any contour edge, holes included, and the
        /// overlap test reports a value below 0.0001. The modulo closes each contour by pairing its
        /// last vertex with the first.
        /// </summary>
        public bool TestIfRoomLine(Vector2 vStart, Vector2 vEnd)
        {
            if (m_InnerPoly == null)
            {
                return false;
            }

            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                Vector2[] arrVertors = m_InnerPoly.GetContour(i);
                for (int j = 0; j < arrVertors.Length; j++)
                {
                    Vector2 v1 = arrVertors[j];
                    Vector2 v2 = arrVertors[(j + 1) % arrVertors.Length];
                    // This initial value is overwritten by the out parameter of SegmentOverlapTest
                    // before it is compared.
                    float fEpsilon = 0.0001f;
                    if (CGMath.SegmentOverlapTest(v1, v2, vStart, vEnd, out fEpsilon) && fEpsilon < 0.0001f)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tests every edge of every contour, holes included, so a point on a hole's boundary also
        /// counts as on the room line.
        /// </summary>
        public bool IsPointOnLine(Vector2 vPos, float fEpsilon = 0.0001f)
        {
            if (m_InnerPoly == null)
            {
                return false;
            }

            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                Vector2[] arrVertors = m_InnerPoly.GetContour(i);
                for (int j = 0; j < arrVertors.Length; j++)
                {
                    Vector2 v1 = arrVertors[j];
                    Vector2 v2 = arrVertors[(j + 1) % arrVertors.Length];
                    if (CGMath.IsPointOnSegment(v1, v2, vPos, fEpsilon))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns at the first contour, in stored order, that contains the point: false if that
        /// contour is a hole, true if it is an outer contour. With bIgnoreHole set, holes are
        /// skipped and only outer contours decide.
        /// </summary>
        public bool IsPointInRoomByScanLine(Vector2 vPos, bool bIgnoreHole = false)
        {
            if (m_InnerPoly == null)
            {
                return false;
            }

            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                if (bIgnoreHole && m_InnerPoly.ContourIsHole[i])
                {
                    continue;
                }

                Vector2[] arrVertors = m_InnerPoly.GetContour(i);
                if (m_InnerPoly.ContourIsHole[i])
                {
                    if (CGMath.IsPointInPolygonByScanline(vPos, arrVertors.ToList()))
                    {
                        return false;
                    }
                }
                else
                {
                    if (CGMath.IsPointInPolygonByScanline(vPos, arrVertors.ToList()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stricter than the scan-line version: the point must lie inside every outer contour,
        /// tested with a side check at 0.0001, and inside no hole, tested at 0.001. A polygon with
        /// no contours skips the loop and returns true.
        /// </summary>
        public bool IsPointInRoom(Vector2 vPos, bool bIgnoreHole = false)
        {
            if (m_InnerPoly == null)
            {
                return false;
            }

            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                if (bIgnoreHole && m_InnerPoly.ContourIsHole[i])
                {
                    continue;
                }

                Vector2[] arrVertors = m_InnerPoly.GetContour(i);
                if (m_InnerPoly.ContourIsHole[i])
                {
                    if (CGMath.IsPointInPolygon(vPos, arrVertors.ToList(), 0.001f))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!CGMath.IsPointInPolygonByScanlineAndCheckSide(vPos, arrVertors.ToList(), 0.0001f))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs OrderingPolygon before computing the acreage, so m_CeilingPoly must already be set.
        /// </summary>
        public void Caculate3DData()
        {
            OrderingPolygon();
            CaculateAcreage();
        }



        /// <summary>
        /// Writes a Room element holding version 1000, names, area, both materials and the ring
        /// index, then the drop-ceiling operation, tiles, wall faces and the ceiling-line flag. The
        /// ring index only finds the same ring on load if the floor rebuilds its closed-ring list
        /// in the same order.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlNode nodeRoom = doc.CreateNode(XmlNodeType.Element, "Room", null);
            parent.AppendChild(nodeRoom);

            // SerializeIn compares this version string against 1000 to choose SerializeInV1000.
            DataMgr.XmlWrapper.CreateNode(doc, nodeRoom, "version", "1000");
            DataMgr.XmlWrapper.CreateNode(doc, nodeRoom, "Name", m_strName);
            // The room's display name goes under type, and SerializeInV1000 reads it back from
            // there into m_strRoomName.
            DataMgr.XmlWrapper.CreateNode(doc, nodeRoom, "type", m_strRoomName);
            DataMgr.XmlWrapper.CreateNode(doc, nodeRoom, "area", m_fRealAcreage.ToString());
            {
                XmlNode nodeFloorMaterial = doc.CreateNode(XmlNodeType.Element, "FloorMaterial", null);
                nodeRoom.AppendChild(nodeFloorMaterial);
                // Both materials are dereferenced, so Init or deserialization must have set them
                // before saving.
                m_FloorMaterial.SerializeOut(doc, nodeFloorMaterial);
            }
            {
                XmlNode nodeCeilingMaterial = doc.CreateNode(XmlNodeType.Element, "CeilingMaterial", null);
                nodeRoom.AppendChild(nodeCeilingMaterial);
                m_CeilingMaterial.SerializeOut(doc, nodeCeilingMaterial);
            }

            // Records this ring's position in the floor's closed-ring list; a RingIndex node is
            // written for every entry equal to the ring, and none if it is not found.
            var idxRings = LogicObject.Cast<Floor>(m_Owner).OpLayer.GetLayerClosedRingList();
            for (int i = 0; i < idxRings.Count; i++)
            {
                if (m_ReleatedRing.Equals(idxRings[i]))
                {
                    XmlNode nodeIdx = doc.CreateNode(XmlNodeType.Element, "RingIndex", null);
                    nodeRoom.AppendChild(nodeIdx);
                    DataMgr.XmlWrapper.CreateNode(doc, nodeIdx, "Index", i.ToString());
                }
            }

            SerializeOutDropCeilingOperation(doc, nodeRoom);
            SerializeOutRoomTile(doc, nodeRoom);
            SerializeOutWallFaceAreaGroup(doc, nodeRoom);
            // 保存顶线
            SerializeOutCeilingLine(doc, nodeRoom);
        }

        /// <summary>
        /// Writes the drop-ceiling layer only if it has been created; on load,
        /// SerializeInDropCeilingOperation creates a layer either way.
        /// </summary>
        protected void SerializeOutDropCeilingOperation(XmlDocument doc, XmlNode parent)
        {
            if (m_DropCeilLayer != null)
            {
                XmlNode nodeOp = doc.CreateNode(XmlNodeType.Element, "DropCeilingOperation", null);
                parent.AppendChild(nodeOp);

                m_DropCeilLayer.SerializeOut(doc, nodeOp);
            }
        }
        /// <summary>
        /// Writes one Polygon node per ceiling, skipping deleted ceilings and those whose ring
        /// index is negative.
        /// </summary>
        public void SerializeOutDropCeilingPolygon(XmlDocument doc, XmlNode parent)
        {
            List<DropCeiling> ceilings = GetDropCeils();
            for (int i = 0; i < ceilings.Count; i++)
            {
                DropCeiling ceiling = ceilings[i];
                if (!(ceiling.IsDeleted() || ceiling.GetRingIndex() < 0))
                {
                    XmlNode nodeOp = doc.CreateNode(XmlNodeType.Element, "Polygon", null);
                    parent.AppendChild(nodeOp);
                    ceiling.SerializeOut(doc, nodeOp);
                }
            }
        }
        /// <summary>
        /// Builds a standalone document whose Root holds the layer and a Polygons list, the layout
        /// SerializeInDropCeilingDataFromDoc reads.
        /// </summary>
        public void SerializeOutDropCeilingDataToDoc(XmlDocument doc)
        {
            XmlNode nodeRoot = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(nodeRoot);

            SerializeOutDropCeilingOperation(doc, nodeRoot);
            XmlNode nodeTiles = doc.CreateNode(XmlNodeType.Element, "Polygons", null);
            nodeRoot.AppendChild(nodeTiles);
            SerializeOutDropCeilingPolygon(doc, nodeTiles);
        }
        /// <summary>
        /// Loads a document from SerializeOutDropCeilingDataToDoc. The current ceilings are
        /// destroyed and the layer replaced, the saved layer and polygons are read, and
        /// CreateDropCeiling then reconciles the read ceilings with the new layer's rings, adding
        /// any that are missing.
        /// </summary>
        public void SerializeInDropCeilingDataFromDoc(XmlDocument doc)
        {
            ClearDropCeils();
            XmlNode nodeRoot = doc.SelectSingleNode("Root");
            SerializeInDropCeilingOperation(doc, nodeRoot);
            SerializeInDropCeilingPolygon(doc, nodeRoot);
            CreateDropCeiling();
        }
        /// <summary>
        /// Clears this room's ceilings from CeilingManager before reading, then creates an
        /// ownerless DropCeiling for every Polygon node whose type is DropCeiling; other types are
        /// ignored.
        /// </summary>
        protected void SerializeInDropCeilingPolygon(XmlDocument doc, XmlNode parent)
        {
            XmlNode nodePolygons = parent.SelectSingleNode("Polygons");
            if (nodePolygons != null)
            {
                XmlNodeList nodePolygonList = nodePolygons.SelectNodes("Polygon");
                if (nodePolygonList != null)
                {
                    Sington<CeilingManager>.Instance().RemoveCeilingAtRoom(this);
                    foreach (XmlNode nodePolygon in nodePolygonList)
                    {
                        string type = DataMgr.XmlWrapper.GetNodeValue(nodePolygon, "type");
                        if (type == "DropCeiling")
                        {
                            DropCeiling ceil = new DropCeiling(null);
                            ceil.SerializeIn(doc, nodePolygon);
                            m_lstDropCeils.Add(ceil);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// A missing or empty version, or any version up to 1000, goes to the V1000 reader; a
        /// larger version is logged and false is returned. A non-numeric version makes int.Parse
        /// throw.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            string version = DataMgr.XmlWrapper.GetNodeValue(parent, "version");
            if (string.IsNullOrEmpty(version) || (int.Parse(version) <= 1000))
            {
                return SerializeInV1000(doc, parent);
            }
            else
            {
                Debug.Log("[Room.SerializeIn] 不支持的版本 : " + version);
            }

            return false;
        }

        /// <summary>
        /// Restores name, area and materials, re-links the ring by index into the floor's current
        /// closed-ring list and marks it dirty, then reads drop ceilings, tiles, wall faces and the
        /// ceiling-line flag. Without a RingIndex node it logs and returns false, with the name,
        /// area and materials already set.
        /// </summary>
        private bool SerializeInV1000(XmlDocument doc, XmlNode parent)
        {
            m_strRoomName = DataMgr.XmlWrapper.GetNodeValue(parent, "type");
            // Both ToString in SerializeOut and float.Parse here use the current culture for the
            // area text.
            m_fRealAcreage = float.Parse(DataMgr.XmlWrapper.GetNodeValue(parent, "area"));
            DataMgr.XmlWrapper.GetMaterial(parent, "FloorMaterial", out m_FloorMaterial);
            if (m_FloorMaterial.IsEmpty())
            {
                ChangeMaterial(m_FloorMaterial, PolygonFlag.Floor);
            }

            DataMgr.XmlWrapper.GetMaterial(parent, "CeilingMaterial", out m_CeilingMaterial);
            if (m_CeilingMaterial.IsEmpty())
            {
                ChangeMaterial(m_CeilingMaterial, PolygonFlag.Ceiling);
            }

            XmlNode nodeRingIndex = parent.SelectSingleNode("RingIndex");
            if (nodeRingIndex == null)
            {
                Debug.LogError(GetName() + " RingIndexNode is NULL!");
                return false;
            }

            int nRingIndex = int.Parse(DataMgr.XmlWrapper.GetNodeValue(nodeRingIndex, "Index"));
            var idxRings = LogicObject.Cast<Floor>(m_Owner).OpLayer.GetLayerClosedRingList();
            // nRingIndex must lie within the list built from the floor's current layer, otherwise
            // the indexer throws.
            m_ReleatedRing = idxRings[nRingIndex];
            m_ReleatedRing.MarkDirty();
            SerializeInDropCeilingOperation(doc, parent);
            SerializeInRoomTile(doc, parent);
            SerializeInWallFaceAreaGroup(doc, parent);
            SerializeInCeilingLine(doc, parent);
            return true;
        }

        /// <summary>
        /// Always replaces the drop-ceiling layer with a fresh one using the same extent and
        /// tolerance as GetDropCeilsLayer, reads it from the DropCeilingOperation child, and calls
        /// PostChanged with null afterwards.
        /// </summary>
        protected void SerializeInDropCeilingOperation(XmlDocument doc, XmlNode parent)
        {
            m_DropCeilLayer = new OperationLayer();
            XmlNode nodeOp = parent.SelectSingleNode("DropCeilingOperation");
            m_DropCeilLayer.SetDefaultExtent(0.001f);
            m_DropCeilLayer.PointTolerance = 0.03f;
            m_DropCeilLayer.SerializeIn(doc, nodeOp);
            m_DropCeilLayer.PostChanged(null);
        }

        /// <summary>
        /// Accepts either a PolygonFlag or a FlagPolygon as data; anything else, or an empty
        /// material, leaves the room unchanged. Floor and ceiling materials are stored, and pushed
        /// to the HouseBsp CSG model only when the brush data holds an additive brush of that kind,
        /// so before CreateBrushDatas has run the change is only recorded.
        /// </summary>
        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty())
            {
                return;
            }

            PolygonFlag eFlag = PolygonFlag.None;
            if (data is PolygonFlag)
            {
                eFlag = (PolygonFlag)data;
            }
            else
            {
                FlagPolygon fp = data as FlagPolygon;
                if (fp == null)
                {
                    return;
                }

                eFlag = fp.PolyFlag;
            }

            switch (eFlag)
            {
                case PolygonFlag.Floor:
                case PolygonFlag.Ceiling:
                    if (eFlag == PolygonFlag.Floor)
                    {
                        m_FloorMaterial = mat;
                        if (GetPieceCount(BrushFlag.Floor) >= 1)
                        {
                            CsgModelFactory.Get("HouseBsp").ChangeMaterial(this, eFlag, mat);
                        }
                    }
                    else if (eFlag == PolygonFlag.Ceiling)
                    {
                        m_CeilingMaterial = mat;
                        if (GetPieceCount(BrushFlag.Ceiling) >= 1)
                        {
                            CsgModelFactory.Get("HouseBsp").ChangeMaterial(this, eFlag, mat);
                        }
                    }
                    // Only floor changes refresh the map texture; both kinds mark the house dirty.
                    if (eFlag == PolygonFlag.Floor)
                        MainGameLoop.Get().UpdateMapTexture();

                    Sington<House>.Instance().MarkDirty();
                    break;
                default:
                    // Flags other than Floor and Ceiling only log a warning.
                    UnityEngine.Debug.LogWarningFormat("[Room.ChangeMaterialPure] mismatch polygon flag: {0}", eFlag);
                    break;
            }
        }

        public void DisableAutoLight()
        {
            m_bAutoLight = false;
        }

        /// <summary>
        /// Adds lights just below the top of the floor: one area light over the box center, then,
        /// for every edge longer than 1 on every contour, a spot light at its midpoint plus pairs
        /// spaced by WALL_SPOTLIGHT_GAP on both sides. It runs only while auto lighting is enabled
        /// unless bReset is true, and disables auto lighting at the end, so a later call without
        /// bReset does nothing.
        /// </summary>
        public void AutoLights(bool bReset = false)
        {
            if (!m_bAutoLight && !bReset)
            {
                return;
            }

            Floor floor = this.GetOwner<Floor>();

            //中间聚光灯
            Vector3 vPos = CGMath.Vector2ToVector3(m_InnerBox.center, floor.GetStartHeight() + floor.GetHeight() - 0.05f);
            Object3D.Spawn<EmLight>(this, "", Vector3.zero, vPos,
                DefaultProperty.LIGHT_DIRECTION, Vector3.one,
                new LightInfo(UnityEngine.LightType.Area));

            //内墙壁平行灯
            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                List<Vector2> arrPots = m_InnerPoly.GetContour(i).ToList();
                // Merging collinear points makes a straight wall drawn with several vertices one
                // edge, so its lights are spread over its full length instead of per short piece.
                arrPots = CGMath.MergeCollinearPoints(arrPots, 0.0001f);
                // Hole contours flip the normal offset, so lights on those edges move to the
                // opposite side compared with outer contours.
                float flag = m_InnerPoly.ContourIsHole[i] ? -1 : 1;
                for (int j = 0; j < arrPots.Count; j++)
                {
                    int another = (j + 1) % arrPots.Count;
                    Vector2 vEdge = arrPots[another] - arrPots[j];
                    float len = vEdge.magnitude;
                    if (len > 1f)
                    {
                        Vector2 vOffset = CGMath.VectorNormal(vEdge.normalized) * flag;
                        // Edge midpoint moved 0.05 along the edge's normal, with the direction set
                        // by flag.
                        Vector2 vCenter = (arrPots[another] + arrPots[j]) * 0.5f + vOffset * 0.05f;
                        float fHeight = floor.GetStartHeight() + floor.GetHeight() - 0.05f;
                        vPos = CGMath.Vector2ToVector3(vCenter, fHeight);
                        Object3D.Spawn<EmLight>(this, "", Vector3.zero, vPos,
                            DefaultProperty.LIGHT_DIRECTION, Vector3.one,
                            new LightInfo(UnityEngine.LightType.Spot));

                        float fGap = DefaultProperty.WALL_SPOTLIGHT_GAP;
                        // Number of extra pairs on each side of the midpoint. For an edge of
                        // length 4 and a gap of 1, (2 - 0.5) / 1 = 1.5 truncates to 1, giving
                        // lights at the midpoint and 1 either side of it, three in all.
                        int pieceCount = (int)((len * 0.5f - fGap * 0.5f) / fGap);
                        for (int k = 0; k < pieceCount; k++)
                        {
                            Vector2 vNextOffset = vEdge.normalized * fGap * (k + 1);
                            vPos = CGMath.Vector2ToVector3(vCenter + vNextOffset, fHeight);
                            Object3D.Spawn<EmLight>(this, "", Vector3.zero, vPos,
                        DefaultProperty.LIGHT_DIRECTION, Vector3.one,
                        new LightInfo(UnityEngine.LightType.Spot));
                            vPos = CGMath.Vector2ToVector3(vCenter - vNextOffset, fHeight);
                            Object3D.Spawn<EmLight>(this, "", Vector3.zero, vPos,
                        DefaultProperty.LIGHT_DIRECTION, Vector3.one,
                        new LightInfo(UnityEngine.LightType.Spot));
                        }
                    }
                }
            }
            DisableAutoLight();
        }
        // 获取房间顶点
        public Vector2[] GetRoomPoints()
        {
            // Returns the first non-hole contour of m_InnerPoly, or null when the polygon is null
            // or every contour is a hole.
            Vector2[] arrPts = null;
            if (m_InnerPoly != null)
            {
                for (int i = 0; i < m_InnerPoly.NofContours; i++)
                {
                    if (!m_InnerPoly.ContourIsHole[i])
                    {
                        arrPts = m_InnerPoly.GetContour(i);
                        return arrPts;
                    }
                }
            }
            return arrPts;
        }
        /// <summary>
        /// Same selection as GetRoomPoints for any polygon: the first non-hole contour, or null
        /// when Contour is null or all contours are holes. pol itself must not be null.
        /// </summary>
        public Vector2[] GetPolygonVec2(PritaDex.OM.GPCWrapper.Polygon pol)
        {
            Vector2[] arrPts = null;
            if (pol.Contour != null)
            {
                for (int i = 0; i < pol.Contour.Length; i++)
                {
                    if (!pol.ContourIsHole[i])
                    {
                        arrPts = pol.GetContour(i);
                        return arrPts;
                    }
                }
            }
            return arrPts;
        }

        // 打灯规则
        public void AutoRoomAreaLight()
        {
            // Fills light areas from the outer contour according to its vertex count: triangles
            // get none, quads are kept whole or split in two, outlines with more than four points
            // go to AnalysisRect, and fewer than three points only log.
            Vector2[] arrPts = GetRoomPoints();
            PritaDex.OM.GPCWrapper.Polygon poly = new PritaDex.OM.GPCWrapper.Polygon();
            if (arrPts != null)
            {
                poly.AddContour(new VertexList(arrPts), false);
                switch (arrPts.Length)
                {
                    // Triangles add no light area.
                    case 3:
                        break;
                    case 4:
                        Dictionary<int, Vector2> corners = null;
                        // A quad with at least three near-right turns counts as a rectangle and is
                        // used whole.
                        int reusltangleCount = RectAngle(arrPts, out corners);
                        if (reusltangleCount >= 3)
                        {
                            AddLightArea(arrPts);
                        }
                        else
                        {
                            // Picks the corner whose recorded edge vector is shortest; nIndex
                            // stays -1 only when no corner was recorded.
                            Vector2 vEdgeMin = new Vector2(100000000.0f, 100000000.0f);
                            int nIndex = -1;
                            foreach (int key in corners.Keys)
                            {
                                if (corners[key].magnitude < vEdgeMin.magnitude)
                                {
                                    vEdgeMin = corners[key];
                                    nIndex = key;
                                }
                            }
                            if (nIndex != -1)
                            {
                                // Neighbour indices wrap around the four points: for nIndex 0,
                                // nNext is 1, nNextTwo 2, nPre 3 and nPreTwo 2.
                                int nNext = (nIndex + 1) % arrPts.Length;
                                int nNextTwo = (nNext + 1) % arrPts.Length;
                                int nPre = nIndex == 0 ? arrPts.Length - 1 : nIndex - 1;
                                int nPreTwo = nPre == 0 ? arrPts.Length - 1 : nPre - 1;
                                Vector2[] arrPtsOne = null;
                                Vector2[] arrPtsTwo = null;
                                // With recorded corners on both sides, the split follows the
                                // neighbour with the shorter recorded edge: a four-point piece at
                                // nIndex and a triangle for the rest. Points such as
                                // arrPts[nIndex] + corners[nNext] are new corners made by shifting
                                // a vertex by a recorded edge vector.
                                if (corners.ContainsKey(nNext) && corners.ContainsKey(nPre))
                                {
                                    if (corners[nNext].magnitude < corners[nPre].magnitude)
                                    {
                                        arrPtsOne = new Vector2[] { arrPts[nIndex], arrPts[nNext], arrPts[nNextTwo], arrPts[nIndex] + corners[nNext] };
                                        arrPtsTwo = new Vector2[] { arrPts[nIndex] + corners[nNext], arrPts[nNextTwo], arrPts[nPre] };
                                    }
                                    else
                                    {
                                        arrPtsOne = new Vector2[] { arrPts[nPre] + corners[nIndex], arrPts[nPre], arrPts[nIndex], arrPts[nNext] };
                                        arrPtsTwo = new Vector2[] { arrPts[nPre] + corners[nIndex], arrPts[nPreTwo], arrPts[nPre] };
                                    }
                                }
                                else if (corners.ContainsKey(nPre))
                                {
                                    // Only the previous neighbour is a recorded corner, so the
                                    // four-point piece is made by shifting arrPts[nNext] back by
                                    // that corner's edge vector.
                                    arrPtsOne = new Vector2[] { arrPts[nNext], arrPts[nNext] - corners[nPre], arrPts[nPre], arrPts[nIndex] };
                                    arrPtsTwo = new Vector2[] { arrPts[nNext] - corners[nPre], arrPts[nNext], arrPts[nPreTwo] };
                                }
                                else if (corners.ContainsKey(nNext))
                                {
                                    // Only the next neighbour is a recorded corner: the four-point
                                    // piece matches the shorter-next case above, and the triangle
                                    // closes through nIndex and nPre.
                                    arrPtsOne = new Vector2[] { arrPts[nIndex], arrPts[nNext], arrPts[nNextTwo], arrPts[nIndex] + corners[nNext] };
                                    arrPtsTwo = new Vector2[] { arrPts[nIndex] + corners[nNext], arrPts[nIndex], arrPts[nPre] };
                                }
                                AddLightArea(arrPtsOne);
                                AddLightArea(arrPtsTwo);
                            }
                            else
                            {
                                AddLightArea(arrPts);
                            }
                        }
                        break;
                    default:
                        // The default branch covers both more than four points and fewer than
                        // three.
                        if (arrPts.Length > 4)
                        {
                            AnalysisRect(poly);
                        }
                        if (arrPts.Length < 3)
                        {
                            Debug.Log("Polygon 不合法");
                        }
                        break;
                }
            }
        }

        // 根据坐标点判断是否有四个角是直角
        public int RectAngle(Vector2[] points, out Dictionary<int, Vector2> cornner)
        {
            // Counts turns where consecutive edges are near perpendicular. The dot product uses
            // raw edge vectors, so the ±0.45 window depends on edge length: edges (1,0) and
            // (0.3,1) give 0.3 and count, while (10,0) and (0.3,1) give 3 and do not. Each counted
            // turn records the edge from i under key i and the next edge under key next, unless
            // the key is already taken.
            int reslutCount = 0;
            cornner = new Dictionary<int, Vector2>();

            for (int i = 0; i < points.Length; i++)
            {
                int next = (i + 1) % points.Length;
                int nextNext = (i + 2) % points.Length;
                Vector2 vEdge = points[next] - points[i];
                Vector2 vEdgeNext = points[nextNext] - points[next];
                if (Vector2.Dot(vEdge, vEdgeNext) < 0.45f && Vector2.Dot(vEdge, vEdgeNext) > -0.45f)
                {
                    reslutCount++;
                    if (!cornner.ContainsKey(i))
                    {
                        cornner[i] = vEdge;
                    }
                    if (!cornner.ContainsKey(next))
                    {
                        cornner[next] = vEdgeNext;
                    }
                }
            }
            return reslutCount;
        }

        /// <summary>
        /// Splits an outline into rectangular light areas. It merges collinear points, finds a
        /// short edge with FindSide, builds a rectangle off that edge, records it, subtracts it
        /// from the polygon and recurses on the clockwise remainder, until a four-point remainder
        /// is recorded or no rectangle can be built. An outline with at most one right-angle turn
        /// is recorded whole.
        /// </summary>
        public void AnalysisRect(PritaDex.OM.GPCWrapper.Polygon polygon)
        {
            Vector2[] ptarrs = CGMath.MergeCollinearPoints(GetPolygonVec2(polygon).ToList(), 0.0001f).ToArray();
            Dictionary<int, Vector2> dic = null;
            int rectColunt = RectAngle(ptarrs, out dic);
            // Every turn is a right angle, so the rectangle may also be built from one
            // neighbouring side alone.
            if (rectColunt == ptarrs.Length) //最外围正好是一个矩形
            {
                List<int> Index = new List<int>();
                int index = -1;
                // FindSide returns the short edge and sets index to its end vertex; a neighbouring
                // edge is used as a rectangle side only if it runs along this normal with a dot of
                // at least 0.55.
                Vector2 vSide = CGMath.VectorNormal(FindSide(ptarrs, out index, Index));
                int nNext = (index + 1) % ptarrs.Length;
                int nPre = index == 0 ? ptarrs.Length - 1 : index - 1;
                int nPreTwo = nPre == 0 ? ptarrs.Length - 1 : nPre - 1;
                Vector2[] pts = null;
                if (index != -1)
                {
                    // When both neighbouring edges qualify, the shorter one sets the rectangle's
                    // depth, so the cut piece is bounded by the nearer side.
                    if (Vector2.Dot((ptarrs[nNext] - ptarrs[index]).normalized, vSide) >= 0.55f && Vector2.Dot((ptarrs[nPreTwo] - ptarrs[nPre]).normalized, vSide) >= 0.55f)
                    {
                        if ((ptarrs[nNext] - ptarrs[index]).magnitude <= (ptarrs[nPreTwo] - ptarrs[nPre]).magnitude)
                        {
                            pts = new Vector2[] { ptarrs[nNext], ptarrs[nNext] + (ptarrs[nPre] - ptarrs[(index)]), ptarrs[nPre], ptarrs[index] };
                        }
                        else
                        {
                            pts = new Vector2[] { ptarrs[nPreTwo] - (ptarrs[nPre] - ptarrs[(index)]), ptarrs[nPreTwo], ptarrs[nPre], ptarrs[(index)] };
                        }
                    }
                    else
                    {
                        if (Vector2.Dot((ptarrs[nNext] - ptarrs[index]).normalized, vSide) >= 0.55f)
                        {
                            pts = new Vector2[] { ptarrs[nPre], ptarrs[index], ptarrs[nNext], ptarrs[nNext] + ptarrs[nPre] - ptarrs[index] };
                        }
                        else if (Vector2.Dot((ptarrs[nPreTwo] - ptarrs[nPre]).normalized, vSide) >= 0.55f)
                        {
                            pts = new Vector2[] { ptarrs[nPreTwo], ptarrs[nPre], ptarrs[index], ptarrs[(index)] + ptarrs[nPreTwo] - ptarrs[nPre] };
                        }
                    }
                }
                PritaDex.OM.GPCWrapper.Polygon polygon1 = new PritaDex.OM.GPCWrapper.Polygon();
                if (pts != null)
                {
                    AddLightArea(pts);
                    polygon1.AddContour(new VertexList(pts), false);
                    // The remainder is the GPC difference between the current polygon and the
                    // recorded rectangle, and only its first non-hole contour is carried forward.
                    PritaDex.OM.GPCWrapper.Polygon remainPolygon = GpcWrapper.Clip(GpcOperation.Difference, polygon, polygon1);
                    Vector2[] Result = GetPolygonVec2(remainPolygon);
                    if (Result != null)
                    {
                        List<Vector2> copyResult = CGMath.MergeCollinearPoints(Result.ToList(), 0.0001f);
                        // The remainder is put in clockwise order before its point count is
                        // checked and before it is wrapped for the recursive call.
                        if (CGMath.IsPolygonInClockOrder(copyResult))
                        {
                            Result = copyResult.ToArray();
                        }
                        else
                        {
                            Result = Enumerable.Reverse(copyResult).ToArray();
                        }

                        // Four points: the remainder is recorded and analysis stops. More than
                        // four: recurse. Fewer: nothing more is added.
                        if (Result.Length == 4)
                        {
                            AddLightArea(Result);
                            return;
                        }
                        else if (Result.Length > 4)
                        {
                            PritaDex.OM.GPCWrapper.Polygon newPolygon = new PritaDex.OM.GPCWrapper.Polygon();
                            newPolygon.AddContour(new VertexList(Result), false);
                            AnalysisRect(newPolygon);
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            else if (rectColunt != ptarrs.Length && rectColunt > 1)
            {
                // Some but not all turns are right angles: the same rectangle cut is tried, but
                // only when both neighbouring edges run along the normal; otherwise nothing is
                // recorded for this outline.
                List<int> Index = new List<int>();
                int index = -1;
                Vector2 vSide = CGMath.VectorNormal(FindSide(ptarrs, out index, Index));
                int nNext = (index + 1) % ptarrs.Length;
                int nPre = index == 0 ? ptarrs.Length - 1 : index - 1;
                int nPreTwo = nPre == 0 ? ptarrs.Length - 1 : nPre - 1;
                Vector2[] pts = null;
                if (index != -1)
                {
                    if (Vector2.Dot((ptarrs[nNext] - ptarrs[index]).normalized, vSide) >= 0.55f)
                    {
                        if (Vector2.Dot((ptarrs[nPreTwo] - ptarrs[nPre]).normalized, vSide) >= 0.55f)
                        {
                            if ((ptarrs[nNext] - ptarrs[index]).magnitude <= (ptarrs[nPreTwo] - ptarrs[nPre]).magnitude)
                            {
                                pts = new Vector2[] { ptarrs[nNext], ptarrs[nNext] + (ptarrs[nPre] - ptarrs[(index)]), ptarrs[nPre], ptarrs[index] };
                            }
                            else
                            {
                                pts = new Vector2[] { ptarrs[nPreTwo] - (ptarrs[nPre] - ptarrs[(index)]), ptarrs[nPreTwo], ptarrs[nPre], ptarrs[(index)] };
                            }
                        }
                    }
                    PritaDex.OM.GPCWrapper.Polygon polygon1 = new PritaDex.OM.GPCWrapper.Polygon();
                    if (pts != null)
                    {
                        AddLightArea(pts);
                        polygon1.AddContour(new VertexList(pts), false);
                        PritaDex.OM.GPCWrapper.Polygon remainPolygon = GpcWrapper.Clip(GpcOperation.Difference, polygon, polygon1);
                        Vector2[] Result = GetPolygonVec2(remainPolygon);
                        if (Result != null)
                        {
                            List<Vector2> copyResult = CGMath.MergeCollinearPoints(Result.ToList(), 0.0001f);
                            if (CGMath.IsPolygonInClockOrder(copyResult))
                            {
                                Result = copyResult.ToArray();
                            }
                            else
                            {
                                Result = Enumerable.Reverse(copyResult).ToArray();
                            }

                            if (Result.Length == 4)
                            {
                                AddLightArea(Result);
                                return;
                            }
                            else if (Result.Length > 4)
                            {
                                PritaDex.OM.GPCWrapper.Polygon newPolygon = new PritaDex.OM.GPCWrapper.Polygon();
                                newPolygon.AddContour(new VertexList(Result), false);
                                AnalysisRect(newPolygon);
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                // At most one right-angle turn: the whole merged outline becomes one light area.
                AddLightArea(ptarrs);
                return;
            }
        }

        /// <summary>
        /// 生成面光源
        /// </summary>
        public void SpawnAreaLight(Vector2[] rectPoints)
        {


            // Spawns two area lights for a four-point area: one at the bounding-box center 0.1
            // below the floor's top, rotated 90 degrees about X, and one 0.7 lower, rotated -90.
            // Nothing is spawned unless the area exceeds 1 and both checked sides exceed 0.5.
            Floor floor = this.GetOwner<Floor>();
            Rect rect = GetRect(rectPoints);
            Vector3 vPos = CGMath.Vector2ToVector3(rect.center, floor.GetStartHeight() + floor.GetHeight() - 0.1f);
            float squareArea = CGMath.PolyArea(rectPoints);
            if (rectPoints.Length == 4)
            {
                float dis12 = Vector2.Distance(rectPoints[0], rectPoints[1]);
                float dis41 = Vector2.Distance(rectPoints[3], rectPoints[0]);
                float ProportionWidthHight = dis12 / dis41;
                // The light keeps the side ratio but covers half the area. Sides 4 and 2 with area
                // 8 give ratio 2, width sqrt(4 / 2) ≈ 1.41 and hight 4 / 1.41 ≈ 2.83, whose
                // product is 4 and whose ratio is 2.
                float width = Mathf.Sqrt((squareArea * 0.5f) / ProportionWidthHight);
                float hight = (squareArea * 0.5f) / width;
                if (squareArea > 1f && dis41 > 0.5f && dis12 > 0.5f)
                {
                    EmLight areaLight = CreatAreaLights(vPos, this);
                    Quaternion qRotation = Quaternion.Euler(90, 0, 0);
                    SetAreaLightAttribute(areaLight, qRotation, hight, width, this, squareArea, 0, LightKind.One);
                    EmLight AreaLightLine = CreatAreaLights(new Vector3(vPos.x, vPos.y - 0.7f, vPos.z), this);
                    Quaternion qRotationTwo = Quaternion.Euler(-90, 0, 0);
                    SetAreaLightAttribute(AreaLightLine, qRotationTwo, hight, width, this, squareArea, 0, LightKind.Two);
                }
            }
        }

        /// <summary>
        /// 生成面光源 分解房间的时候用
        /// </summary>
        public void SpawnAreaLight(Vector2[] rectPoints, Rect rect)
        {
            // Used when rooms are split: position and side lengths come from the given rect, while
            // the area still comes from rectPoints, so a non-rectangular piece gets a light shaped
            // like its bounds and sized by its polygon area.
            Floor floor = this.GetOwner<Floor>();
            Vector3 vPos = CGMath.Vector2ToVector3(rect.center, floor.GetStartHeight() + floor.GetHeight() - 0.1f);
            float squareArea = CGMath.PolyArea(rectPoints);

            // Corners are listed so that dis12 runs from min y to max y (the rect's height) and
            // dis41 from min x to max x (its width).
            Vector2[] rectCornerPoints = new Vector2[]{new Vector2(rect.min.x,rect.min.y),
                                                    new Vector2(rect.min.x,rect.max.y),
                                                    new Vector2(rect.max.x,rect.max.y),
                                                    new Vector2(rect.max.x,rect.min.y),};
            float dis12 = Vector2.Distance(rectCornerPoints[0], rectCornerPoints[1]);
            float dis41 = Vector2.Distance(rectCornerPoints[3], rectCornerPoints[0]);
            float ProportionWidthHight = dis12 / dis41;
            float width = Mathf.Sqrt((squareArea * 0.5f) / ProportionWidthHight);
            float hight = (squareArea * 0.5f) / width;
            if (squareArea > 1f && dis12 > 0.5f && dis41 > 0.5f)
            {
                EmLight areaLight = CreatAreaLights(vPos, this);
                Quaternion qRotation = Quaternion.Euler(90, 0, 0);
                SetAreaLightAttribute(areaLight, qRotation, hight, width, this, squareArea, 0, LightKind.One);
                EmLight AreaLightLine = CreatAreaLights(new Vector3(vPos.x, vPos.y - 0.7f, vPos.z), this);
                Quaternion qRotationTwo = Quaternion.Euler(-90, 0, 0);
                SetAreaLightAttribute(AreaLightLine, qRotationTwo, hight, width, this, squareArea, 0, LightKind.Two);
            }
        }
        /// <summary>
        /// Selects which intensity table SetAreaLightAttribute applies; both SpawnAreaLight
        /// overloads use One for the upper light and Two for the lower one.
        /// </summary>
        public enum LightKind
        {
            One,
            Two,
            Three,
            Four
        }

        /// <summary>
        /// 生成面光源
        /// </summary>
        private EmLight CreatAreaLights(Vector3 vPos, Room room)
        {
            // Spawns an area light owned by room at vPos with identity rotation and unit scale;
            // SetAreaLightAttribute applies the real rotation and size afterwards.
            EmLight AreaLight = null;
            AreaLight = Object3D.Spawn<EmLight>(room, "", Vector3.zero, vPos,
                Quaternion.identity, Vector3.one, new LightInfo(UnityEngine.LightType.Area));
            return AreaLight;
        }

        /// <summary>
        /// 设置灯光属性
        /// </summary>
        private void SetAreaLightAttribute(EmLight areaLight, Quaternion qRotation, float width, float height, Room room, float roomArea, float windowArea, LightKind kind, bool isOutWall = true)
        {
            //一个灯
            float BiggestWindowsArea = GetBiggestWindowsAreaFromRoom(this);
            // Every kind sets height, width and rotation, then picks an intensity from bands: One
            // and Two by roomArea and the room's window total, Three by windowArea, the window
            // total and isOutWall, Four by roomArea and windowArea with the same inputs. For
            // example, kind One with roomArea 8 and a window total of 4 falls in the 5 to 10 band
            // with a total of at least 3, giving 3.
            switch (kind)
            {
                case LightKind.One:
                    areaLight.SetHeight(height);
                    areaLight.SetWidth(width);
                    areaLight.SetRotation(qRotation);
                    // Rooms under 3 get a fixed 1 whatever the windows.
                    if (roomArea < 3f)
                    {
                        areaLight.SetIntensity(1f);

                    }
                    else if (roomArea >= 3f && roomArea <= 5f)
                    {
                        if (BiggestWindowsArea < 3f)
                        {
                            areaLight.SetIntensity(1.5f);
                        }
                        else
                        {
                            areaLight.SetIntensity(2f);
                        }
                    }
                    else if (roomArea > 5f && roomArea <= 10f)
                    {
                        if (BiggestWindowsArea < 3f)
                        {
                            areaLight.SetIntensity(2f);
                        }
                        else
                        {
                            areaLight.SetIntensity(3f);
                        }
                    }
                    else if (roomArea > 10f && roomArea <= 20f)
                    {
                        // In the 10 to 20 band, a window total strictly between 3 and 10 gets 3.5,
                        // the highest value in this band.
                        if (BiggestWindowsArea < 3f)
                        {
                            areaLight.SetIntensity(2f);
                        }
                        else if (BiggestWindowsArea > 3f && BiggestWindowsArea < 10f)
                        {
                            areaLight.SetIntensity(3.5f);
                        }
                        else
                        {
                            areaLight.SetIntensity(2.8f);
                        }
                    }
                    else if (roomArea > 20f)
                    {
                        // Rooms over 20 get 5 whatever the windows.
                        areaLight.SetIntensity(5f);
                    }
                    break;
                case LightKind.Two:
                    areaLight.SetHeight(height);
                    areaLight.SetWidth(width);
                    areaLight.SetRotation(qRotation);
                    // The lower light is much dimmer than the upper one in each band, and in the
                    // middle bands a window total above 10 dims it further.
                    if (roomArea < 3f)
                    {
                        areaLight.SetIntensity(0.2f);
                    }
                    else if (roomArea > 3f && roomArea <= 5f)
                    {
                        areaLight.SetIntensity(0.5f);
                    }
                    else if (roomArea > 5f && roomArea <= 10f)
                    {
                        if (BiggestWindowsArea > 10f)
                        {
                            areaLight.SetIntensity(0.56f);
                        }
                        else
                        {
                            areaLight.SetIntensity(0.7f);
                        }
                    }
                    else if (roomArea > 10f && roomArea <= 20f)
                    {
                        if (BiggestWindowsArea > 10f)
                        {
                            areaLight.SetIntensity(0.8f);
                        }
                        else
                        {
                            areaLight.SetIntensity(1f);
                        }
                    }
                    else
                    {
                        areaLight.SetIntensity(1f);
                    }
                    break;
                case LightKind.Three:
                    areaLight.SetHeight(height);
                    areaLight.SetWidth(width);
                    areaLight.SetRotation(qRotation);
                    // Kind Three ignores roomArea; windowArea picks the band, and within each band
                    // isOutWall true gives the higher value of the pair.
                    if (windowArea < 3f)
                    {
                        if (isOutWall == false)
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(0.8f);
                            }
                            else
                            {
                                areaLight.SetIntensity(1f);
                            }
                        }
                        else
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.6f);
                            }


                            else
                            {
                                areaLight.SetIntensity(2f);
                            }
                        }

                    }
                    else if (windowArea >= 3f && windowArea <= 5f)
                    {
                        if (isOutWall == false)
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.2f);
                            }
                            else
                            {
                                areaLight.SetIntensity(1.5f);
                            }
                        }
                        else
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.6f);
                            }
                            else
                            {
                                areaLight.SetIntensity(2f);
                            }
                        }
                    }
                    else if (windowArea > 5f && windowArea <= 10f)
                    {
                        if (isOutWall == false)
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.6f);
                            }
                            else
                            {
                                areaLight.SetIntensity(2f);
                            }
                        }
                        else
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(3.2f);
                            }
                            else
                            {
                                areaLight.SetIntensity(4f);
                            }
                        }
                    }
                    else if (windowArea > 10f)
                    {
                        areaLight.SetIntensity(4f);
                    }
                    break;
                case LightKind.Four:
                    areaLight.SetHeight(height);
                    areaLight.SetWidth(width);
                    areaLight.SetRotation(qRotation);
                    // Kind Four tests roomArea for its first band and windowArea for the later
                    // ones.
                    if (roomArea < 3f)
                    {
                        if (isOutWall == false)
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(0.8f);
                            }
                            else
                            {
                                areaLight.SetIntensity(1f);
                            }
                        }
                        else
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.6f);
                            }
                            else
                            {
                                areaLight.SetIntensity(2f);
                            }
                        }

                    }
                    else if (windowArea >= 3f && windowArea <= 5f)
                    {
                        if (isOutWall == false)
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.2f);
                            }
                            else
                            {
                                areaLight.SetIntensity(1.5f);
                            }
                        }
                        else
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.6f);
                            }
                            else
                            {
                                areaLight.SetIntensity(2f);
                            }
                        }
                    }
                    else if (windowArea > 5f && windowArea <= 10f)
                    {
                        if (isOutWall == false)
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(1.6f);
                            }
                            else
                            {
                                areaLight.SetIntensity(2f);
                            }
                        }
                        else
                        {
                            if (BiggestWindowsArea > 10f)
                            {
                                areaLight.SetIntensity(3.2f);
                            }
                            else
                            {
                                areaLight.SetIntensity(4f);
                            }
                        }
                    }
                    else
                    {
                        areaLight.SetIntensity(4f);
                    }
                    break;
            }
        }

        /// <summary>
        /// 获取窗户面积
        /// </summary>
        public float GetBiggestWindowsAreaFromRoom(Room room)
        {
            // Adds up size.x·scale.x·size.y·scale.y over every window and movable door from
            // GetWinDoors whose spawn user data is a Drag2DInfo, so a 1.5 by 2 opening at unit
            // scale contributes 3. The result is a total and is 0 when there are none.
            List<Game.WinDoor.WinDoorBase> winDoorlist = GetWinDoors();
            float yuanjuzhong = 0f;
            if (winDoorlist.Count > 0)
            {
                for (int i = 0; i < winDoorlist.Count; i++)
                {
                    Game.WinDoor.Drag2DInfo infoWindowsDrag = winDoorlist[i].GetSpawnInfo().GetUserData()
                        as Game.WinDoor.Drag2DInfo;
                    if (infoWindowsDrag != null)
                    {
                        Vector3 size = infoWindowsDrag.GetSize();
                        Vector3 scale = infoWindowsDrag.GetScale();
                        float area = size.x * scale.x * size.y * scale.y;
                        yuanjuzhong = yuanjuzhong + area;
                    }
                }
            }
            return yuanjuzhong;
        }

        /// <summary>
        /// 得到房间里的窗户和门
        /// </summary>
        public List<Game.WinDoor.WinDoorBase> GetWinDoors()
        {
            List<Game.WinDoor.WinDoorBase> winDoorlist = new List<Game.WinDoor.WinDoorBase>();
            // Asks the house's current floor, not this room's owner floor, for the openings
            // attached to this room.
            List<Game.WinDoor.WinDoorBase> winDoorlistBase = Sington<House>.Instance().GetCurrentFloor().GetWinDoorsFromRoom(this);
            if (winDoorlistBase.Count > 0)
            {
                for (int i = 0; i < winDoorlistBase.Count; i++)
                {
                    Game.WinDoor.Drag2DInfo infoBase = winDoorlistBase[i].GetDragInfo();
                    // Keeps French, bay and normal windows and movable doors; other drag types are
                    // dropped.
                    if (infoBase.m_eType == Game.WinDoor.DragType.FrenchWindow ||
                        infoBase.m_eType == Game.WinDoor.DragType.BayWindow ||
                        infoBase.m_eType == Game.WinDoor.DragType.NormalWindow ||
                        infoBase.m_eType == Game.WinDoor.DragType.MoveableDoor)
                    {
                        winDoorlist.Add(winDoorlistBase[i]);
                    }
                }
            }
            return winDoorlist;
        }

        /// <summary>
        /// Finds the shortest edge whose end vertex is not yet excluded, returns that edge vector
        /// and sets index to its end vertex. If the edge after it or before it does not run along
        /// the edge's normal (dot below 0.55), that vertex is added to listIndex and the search
        /// repeats. When every vertex is excluded, index stays -1, nPre becomes -2, the range check
        /// fails and Vector2.zero is returned.
        /// </summary>
        public Vector2 FindSide(Vector2[] points, out int index, List<int> listIndex)
        {
            index = -1;
            Vector2 vMinEdge = new Vector2(100000000.0f, 100000000.0f);
            int nNext = -1;
            for (int i = 0; i < points.Length; i++)
            {
                nNext = (i + 1) % points.Length;
                // Edges are excluded by their end vertex index.
                if (IsIndexExite(nNext, listIndex))
                {
                    continue;
                }
                Vector2 vEdge = points[nNext] - points[i];

                // Only a strictly shorter edge replaces the current one, so the first of equally
                // short edges wins.
                if (vMinEdge.magnitude > vEdge.magnitude)
                {
                    vMinEdge = vEdge;
                    index = nNext;
                }
            }
            Vector2 vEdgeNormal = CGMath.VectorNormal(vMinEdge);
            int nNextNext = (index + 1) % points.Length;
            int nPre = index == 0 ? points.Length - 1 : index - 1;
            int nPrePre = nPre == 0 ? points.Length - 1 : nPre - 1;
            if (nNextNext >= points.Count() || nNextNext < 0 || nPre >= points.Count() || nPre < 0 || nPrePre >= points.Count() || nPrePre < 0 || index >= points.Count() || index < 0)
            {
                return Vector2.zero;
            }

            // The next edge is tested as a raw vector, so its length scales the dot, while the
            // edge before is normalized first.
            if (Vector2.Dot(points[nNextNext] - points[index], vEdgeNormal) < 0.55f || Vector2.Dot((points[nPrePre] - points[nPre]).normalized, vEdgeNormal) < 0.55f)
            {
                listIndex.Add(index);
                return FindSide(points, out index, listIndex);
            }
            return vMinEdge;
        }

        /// <summary>
        /// Axis-aligned bounds of the given points; with an empty array min stays at 1e8 and max at
        /// -1e8.
        /// </summary>
        public Rect GetRect(Vector2[] rectPoints)
        {
            Rect uvRect = new Rect();
            Vector2 vMin = new Vector2(100000000.0f, 100000000.0f);
            Vector2 vMax = -vMin;
            for (int i = 0; i < rectPoints.Length; i++)
            {
                vMin.x = Mathf.Min(vMin.x, rectPoints[i].x);
                vMin.y = Mathf.Min(vMin.y, rectPoints[i].y);
                vMax.x = Mathf.Max(vMax.x, rectPoints[i].x);
                vMax.y = Mathf.Max(vMax.y, rectPoints[i].y);
            }
            uvRect.min = vMin;
            uvRect.max = vMax;
            return uvRect;
        }

        /// <summary>
        /// Linear membership test over listIndex, the same result as listIndex.Contains(index).
        /// </summary>
        public bool IsIndexExite(int index, List<int> listIndex)
        {
            for (int i = 0; i < listIndex.Count; i++)
            {
                var indexOf = listIndex[i];
                if (index == indexOf)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Counts brush entries with the given flag in additive CSG mode; ChangeMaterialPure uses
        /// this to tell whether a floor or ceiling brush exists yet.
        /// </summary>
        protected int GetPieceCount(BrushFlag eFlag)
        {
            var found = m_arrBrushData.Where(data => data.m_eFlag == eFlag && data.m_eCsgMode == Sellelia.SabreCSG.CSGMode.Add).ToList();
            if (found == null)
            {
                return 0;
            }

            return found.Count;
        }

        /// <summary>
        /// Rebuilds m_arrBrushData from two CreateRoomBrush passes: the floor from m_InnerPoly at
        /// the floor's start height, and the ceiling from m_CeilingPoly at start height plus floor
        /// height plus one layer thickness and the minimum brush height. Floor entries come first.
        /// </summary>
        protected void CreateBrushDatas()
        {
            if (m_arrBrushData.Count > 0)
            {
                m_arrBrushData.Clear();
            }

            Floor floor = this.GetOwner<Floor>();
            List<BrushData> arrDatas = CreateRoomBrush(floor, m_InnerPoly, BrushFlag.Floor, floor.GetStartHeight(), DefaultProperty.LAYER_THICKNESS);
            float fCeilingHeight = floor.GetStartHeight() + floor.GetHeight()+ DefaultProperty.LAYER_THICKNESS + DefaultProperty.MIN_BRUSH_HEIGHT;
            List<BrushData> arrCeilingDatas = CreateRoomBrush(floor, m_CeilingPoly, BrushFlag.Ceiling, fCeilingHeight, DefaultProperty.LAYER_THICKNESS);
            m_arrBrushData.AddRange(arrDatas);
            m_arrBrushData.AddRange(arrCeilingDatas);
        }

        /// <summary>
        /// Lifts a convex 2D outline to fStartHeight and wraps it as brush data with negative
        /// thickness, the material and name for eFlag, UVs based at UvBase with V along forward,
        /// and OnPolygonCreate as the creation callback.
        /// </summary>
        protected BrushData CreateFaceBrush(Floor floor, List<Vector2> convexPoly, BrushFlag eFlag, bool bAdd, float fStartHeight, float fThickness)
        {
            Vector3[] arrVPoints = new Vector3[convexPoly.Count];
            for (int i = 0; i < convexPoly.Count; i++)
            {
                arrVPoints[i] = CGMath.Vector2ToVector3(convexPoly[i], fStartHeight);
            }

            BrushData data = new BrushData();
            data.m_objOwner = this;
            data.m_eFlag = eFlag;
            data.m_eCsgMode = (bAdd ? Sellelia.SabreCSG.CSGMode.Add : Sellelia.SabreCSG.CSGMode.Subtract);
            data.m_FacePoints = arrVPoints.ToList();
            data.m_fThickness = -fThickness;
            string strNamePostFix = null;
            switch (eFlag)
            {
                case BrushFlag.Floor:
                    strNamePostFix = "floor_";

                    data.m_Material = m_FloorMaterial;
                    break;
                case BrushFlag.Ceiling:
                    strNamePostFix = "ceiling_";

                    data.m_Material = m_CeilingMaterial;
                    break;
            }
            // OnPolygonCreate classifies faces by testing this name with Contains("floor") and
            // Contains("ceiling"), so the prefixes must stay in step with it. For any other flag
            // the prefix is null, the name is just add or sub, and no material is set.
            data.name = bAdd ? strNamePostFix + "add" : strNamePostFix + "sub";
            data.m_cbOnCreate = OnPolygonCreate;

            data.m_bUseUV = true;
            data.m_vV = Vector3.forward;
            data.m_vBase = CGMath.Vector2ToVector3(UvBase, 0f);
            return data;
        }


        /// <summary>
        /// Classifies faces of additive brushes by normal: an upward face is Floor on a floor brush
        /// and OuterCeiling otherwise, a downward face is Ceiling on a ceiling brush and OuterFloor
        /// otherwise, and other faces of ceiling brushes are CeilingSide. The room is returned only
        /// when the resulting flag lies in the enum range Floor through CeilingSide; subtractive
        /// brushes always get null.
        /// </summary>
        LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon)
        {
            if (inst.m_eCsgMode == Sellelia.SabreCSG.CSGMode.Add)
            {
                // Up and down are matched within 0.0001, so only faces flat to that tolerance
                // count as floor or ceiling faces.
                if (CGMath.IsZeroVector(polygon.Polygon.Plane.normal - Vector3.up, 0.0001f))
                {
                    if (inst.name.Contains("floor"))
                    {
                        polygon.PolyFlag = PolygonFlag.Floor;
                    }
                    else
                    {
                        polygon.PolyFlag = PolygonFlag.OuterCeiling;
                    }
                }
                else if (CGMath.IsZeroVector(polygon.Polygon.Plane.normal - Vector3.down, 0.0001f))
                {
                    if (inst.name.Contains("ceiling"))
                    {
                        polygon.PolyFlag = PolygonFlag.Ceiling;
                    }
                    else
                    {
                        polygon.PolyFlag = PolygonFlag.OuterFloor;
                    }
                }
                else if (inst.name.Contains("ceiling"))
                {
                    polygon.PolyFlag = PolygonFlag.CeilingSide;
                }

                if (polygon.PolyFlag >= PolygonFlag.Floor && polygon.PolyFlag <= PolygonFlag.CeilingSide)
                {
                    return this;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits each contour of poly into convex pieces: outer contours become additive brushes,
        /// holes subtractive ones. Special walls not shared with another room add further additive
        /// brushes flagged Ceiling, one per straight wall and one per resolved piece of a curved
        /// wall. Additive entries precede hole entries in the result.
        /// </summary>
        protected List<BrushData> CreateRoomBrush(Floor floor, PritaDex.OM.GPCWrapper.Polygon poly, BrushFlag eFlag, float fStartHeight, float fThickness)
        {
            List<BrushData> arrDatasAll = new List<BrushData>();
            List<BrushData> arrDatas = new List<BrushData>();
            List<BrushData> arrDatasHole = new List<BrushData>();
            // 处理内部多边形洞
            for (int i = 0; i < poly.NofContours; i++)
            {
                BrushData data = null;
                if (!poly.ContourIsHole[i])
                {
                    Vector2[] arrPoints = poly.Contour[i].ToPoints();
                    List<List<Vector2>> arrFaceList = new List<List<Vector2>>();
                    // 转换成convex polygons
                    CGMath.Polygon2Convex(arrPoints.ToList(), ref arrFaceList);
                    for (int j = 0; j < arrFaceList.Count; j++)
                    {
                        data = CreateFaceBrush(floor, arrFaceList[j], eFlag, true, fStartHeight, fThickness);
                        arrDatas.Add(data);
                    }
                }
                else
                {
                    Vector2[] arrPoints = poly.Contour[i].ToPoints();
                    List<List<Vector2>> arrFaceList = new List<List<Vector2>>();
                    // 转换成convex polygons
                    CGMath.Polygon2Convex(arrPoints.ToList(), ref arrFaceList);
                    for (int j = 0; j < arrFaceList.Count; j++)
                    {
                        data = CreateFaceBrush(floor, arrFaceList[j], eFlag, false, fStartHeight, fThickness);
                        arrDatasHole.Add(data);
                    }
                }
            }

            // 处理曲面墙隔断
            List<Wall> arrOutWall = GetOutSpecialWall();
            // Walls from GetOutSpecialWall use this call's start height and thickness whatever
            // eFlag is.
            for (int i = 0; i < arrOutWall.Count; i++)
            {
                List<Vector2> lstPoints = arrOutWall[i].GetPolygon().Contour[0].ToPoints().ToList();
                Segment seg = arrOutWall[i].GetSegment();
                SegmentStructType structType = seg.StructType;
                // Segment types other than Normal and Curver add no brush.
                switch (structType)
                {
                    case SegmentStructType.Normal:
                        {
                            BrushData data = CreateFaceBrush(floor, lstPoints, BrushFlag.Ceiling, true, fStartHeight, fThickness);
                            arrDatas.Add(data);
                        }
                        break;
                    case SegmentStructType.Curver:
                        // A curved wall is resolved by the floor into several polygons, each
                        // becoming its own brush.
                        List<Floor.WallFacePolygonData> arrOutWallDatas = floor.ResolveCurverWall(lstPoints, seg);
                        List<BrushData> arrTempBrushDatas = new List<BrushData>();
                        for (int j = 0; j < arrOutWallDatas.Count; j++)
                        {
                            List<Vector2> Vector2Points = arrOutWallDatas[j].m_Polygon;
                            BrushData data = CreateFaceBrush(floor, Vector2Points, BrushFlag.Ceiling, true, fStartHeight, fThickness);
                            arrTempBrushDatas.Add(data);
                        }
                        arrDatas.AddRange(arrTempBrushDatas);
                        break;
                }
            }
            arrDatasAll.AddRange(arrDatas);
            arrDatasAll.AddRange(arrDatasHole);
            return arrDatasAll;
        }

        /// <summary>
        /// Merges near-duplicate points (0.001) in every contour of m_InnerPoly and m_CeilingPoly
        /// and reverses any contour that is not clockwise, so every contour, hole or outer, ends up
        /// clockwise.
        /// </summary>
        public void OrderingPolygon()
        {
            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                m_InnerPoly.Contour[i].Merge(0.001f);
                if (!CGMath.IsPolygonInClockOrder(m_InnerPoly.GetContour(i).ToList()))
                {
                    m_InnerPoly.Contour[i].Reverse();
                }
            }

            for (int i = 0; i < m_CeilingPoly.NofContours; i++)
            {
                m_CeilingPoly.Contour[i].Merge(0.001f);
                if (!CGMath.IsPolygonInClockOrder(m_CeilingPoly.GetContour(i).ToList()))
                {
                    m_CeilingPoly.Contour[i].Reverse();
                }
            }
        }

        /// <summary>
        /// 增加点到集合中
        /// </summary>
        private void AddLightArea(Vector2[] points)
        {

            // Contains on arrays compares references, so only the very same array is rejected;
            // another array with equal points is still added.
            if (!m_LightsRectArea.Contains(points))
            {
                m_LightsRectArea.Add(points);
            }

        }
        /// <summary>
        /// Returns a new list that shares the stored point arrays.
        /// </summary>
        public List<Vector2[]> GetLightAreas()
        {
            List<Vector2[]> vecRectAreaPoint = new List<Vector2[]>();
            vecRectAreaPoint.AddRange(m_LightsRectArea);
            return vecRectAreaPoint;
        }

        /// <summary>
        /// Collects lamp-trough data from the ceilings CeilingManager lists for this room, not from
        /// m_lstDropCeils, and only from ceilings with IsAttachLamp set.
        /// </summary>
        public List<DropCeilings.LampTroughData> GetLightTroughDatas() {
            List<DropCeilings.DropCeiling> ceilings = Sington<DropCeilings.CeilingManager>.Instance().GetCeilingAtOwner(this);
            List<DropCeilings.LampTroughData> datas = new List<DropCeilings.LampTroughData>();
            for (int i = 0; i < ceilings.Count; i++) {
                if (ceilings[i].IsAttachLamp) {
                    datas.AddRange(ceilings[i].GetLampTroughData());
                }
            }
            return datas;
        }

        public void ClearLightAreas()
        {
            m_LightsRectArea.Clear();
        }

        /// <summary>
        /// True as soon as any wall facing this room is special and not shared by rooms, the same
        /// test GetOutSpecialWall uses.
        /// </summary>
        public bool IsBalcony()
        {
            List<Wall> walls = this.GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                if (!walls[i].IsSharedByRooms() && walls[i].IsSpecial())
                {
                    return true;
                }
            }

            return false;
        }

        // 创建吊顶格子
        public void CreateDropCeiling()
        {
            // Reconciles ceilings with the drop-ceiling layer's closed rings. Existing ceilings
            // are kept, re-initialized when their ring is dirty, or removed from CeilingManager
            // when the ring is no longer valid; each ceiling's ring is struck from the ring list,
            // and every remaining valid ring gets a new ceiling whose lamp setting comes from the
            // edit view model. SplitDropCeils then resolves overlaps.
            DropCeilingEditModel model = Sington<UIMgr.UIController>.Instance().GetModel<DropCeilingEditView, DropCeilingEditModel>();
            List<Ring> ptry = GetDropCeilsLayer().GetLayerClosedRingList();
            // The list is copied and the field cleared so surviving ceilings are re-added in their
            // original order.
            List<DropCeiling> lstDropCeils = new List<DropCeiling>(m_lstDropCeils);
            m_lstDropCeils.Clear();

            for (int i = 0; i < lstDropCeils.Count; i++)
            {
                var ceil = lstDropCeils[i];
                Ring ring = ceil.GetRing();

                // A ceiling whose ring is null is not re-added.
                if (ring != null)
                {
                    if (ring.IsDirty())
                    {
                        ceil.Init(ring);
                        if (!ceil.IsRingValid())
                        {
                            Sington<CeilingManager>.Instance().RemoveCeiling(ceil);
                            
                        }
                        else
                        {
                            m_lstDropCeils.Add(ceil);
                        }
                    }
                    else
                    {
                        m_lstDropCeils.Add(ceil);
                    }
                }

                // Removing every existing ceiling's ring from ptry keeps those rings from getting
                // a second ceiling in the loop below.
                ptry.Remove(ring);
            }

            for (int i = 0; i < ptry.Count; i++)
            {
                if (ptry[i].IsValid())
                {
                    DropCeiling newCeil = new DropCeiling(this);
                    newCeil.IsAttachLamp = model.IsAttachLamp;
                    newCeil.Init(ptry[i]);
                    // A new ceiling whose ring fails IsRingValid after Init is not kept.
                    if (newCeil.IsRingValid())
                    {
                        m_lstDropCeils.Add(newCeil);
                    }
                }
            }

            SplitDropCeils();
        }

        /// <summary>
        /// Compares by reference against every layer segment lying along any curve; that list is
        /// rebuilt on each call.
        /// </summary>
        public bool IsSegmentOnCurver(Segment seg)
        {
            List<Segment> segs = GetAllCurverSegment();
            for (int i = 0; i < segs.Count; i++)
            {
                if (seg == segs[i])
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For each consecutive pair of curve points, last back to first included, builds a
        /// temporary segment (passing 0.12 to its constructor) and collects every layer segment
        /// that Equals reports as matching; a layer segment can be added more than once if several
        /// pairs match it.
        /// </summary>
        public List<Segment> GetSegmentFromCurver(Curver curver, List<Segment> allSegs)
        {
            List<Segment> segs = new List<Segment>();
            List<Vector2> ptsCurver = curver.CurverPoints;
            int size = ptsCurver.Count;
            for (int i = 0; i < size; i++)
            {
                int next = (i + 1) % size;
                Segment tempSeg = new Segment(new OperationVertex(ptsCurver[i], false), new OperationVertex(ptsCurver[next], false), 0.12f);
                for (int j = 0; j < allSegs.Count; j++)
                {
                    if (allSegs[j].Equals(tempSeg))
                    {
                        segs.Add(allSegs[j]);
                    }
                }
            }
            return segs;
        }
        /// <summary>
        /// Concatenates the matches for every curve in the layer; duplicates across curves are
        /// kept.
        /// </summary>
        public List<Segment> GetAllCurverSegment()
        {
            List<Segment> segs = new List<Segment>();
            List<Segment> allSeg = GetDropCeilsLayer().GetLayerSegmentList();
            List<Curver> ptsCurverArr = GetDropCeilsLayer().GetCurvers();
            for (int i = 0; i < ptsCurverArr.Count; i++)
            {
                List<Segment> ptsTemp = GetSegmentFromCurver(ptsCurverArr[i], allSeg);
                segs.AddRange(ptsTemp);
            }
            return segs;
        }
        /// <summary>
        /// Compares each pair of ceilings once (i &lt; j). If the first containment test holds, A
        /// is cut by B's polygon; if the reverse test holds, B is cut by A's; if the rings only
        /// overlap, each is cut by the other, with A's polygon fetched before A is cut so B is cut
        /// with what GetInnerPolygon returned at that point.
        /// </summary>
        protected void SplitDropCeils()
        {
            // Fewer than two ceilings form no pair.
            if (m_lstDropCeils.Count < 2)
            {
                return;
            }

            OperationLayer dropCeilLayer = GetDropCeilsLayer();
            for (int i = 0; i < m_lstDropCeils.Count - 1; i++)
            {
                DropCeiling ceilA = m_lstDropCeils[i];

                for (int j = i + 1; j < m_lstDropCeils.Count; j++)
                {
                    DropCeiling ceilB = m_lstDropCeils[j];
                    if (dropCeilLayer.TestRingContain(ceilB.GetRing(), ceilA.GetRing()))
                    {
                        ceilA.Cut(ceilB.GetInnerPolygon());
                    }
                    else if (dropCeilLayer.TestRingContain(ceilA.GetRing(), ceilB.GetRing()))
                    {
                        ceilB.Cut(ceilA.GetInnerPolygon());
                    }
                    else if (dropCeilLayer.TestRingOverlap(ceilA.GetRing(), ceilB.GetRing()))
                    {
                        var pA = ceilA.GetInnerPolygon();
                        ceilA.Cut(ceilB.GetInnerPolygon());
                        ceilB.Cut(pA);
                    }
                }
            }
        }

        /// <summary>
        /// Walls facing this room that are special and not shared by rooms; CreateRoomBrush adds
        /// extra brushes for them.
        /// </summary>
        protected List<Wall> GetOutSpecialWall()
        {
            List<Wall> arrWall = new List<Wall>();
            List<Wall> walls = this.GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                if (walls[i].IsSpecial() && !walls[i].IsSharedByRooms())
                {
                    arrWall.Add(walls[i]);
                }
            }

            return arrWall;
        }

        /// <summary>
        /// Filters the owner floor's walls by FaceToRoom; a wall facing two rooms appears in both
        /// rooms' lists.
        /// </summary>
        public List<Wall> GetWalls()
        {
            List<Wall> arrWall = new List<Wall>();
            Floor floor = this.GetOwner<Floor>();
            List<Wall> walls = floor.GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                Wall wall = walls[i];
                if (wall.FaceToRoom(this))
                {
                    arrWall.Add(wall);
                }
            }

            return arrWall;
        }

        /// <summary>
        /// Gathers only the faces each wall reports for this room.
        /// </summary>
        public List<FaceInfo> GetFaceInfos()
        {
            List<FaceInfo> faceInfos = new List<FaceInfo>();
            List<Wall> walls = this.GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                faceInfos.AddRange(walls[i].GetFaces(this));
            }

            return faceInfos;
        }

        /// <summary>
        /// Filters all house furniture, groups included, by owner room; each call scans the whole
        /// house.
        /// </summary>
        public List<Object3D> GetRoomFurnituresIncludeGroup(bool bIgnoreVisible = false)
        {
            List<Object3D> arrFitting = Sington<House>.Instance().GetAllFurnituresIncludeGroup(bIgnoreVisible);
            List<Object3D> arrRoomFurniture = new List<Object3D>();
            foreach (var fitting in arrFitting)
            {
                if (this == fitting.GetOwner<Room>())
                {
                    arrRoomFurniture.Add(fitting);
                }
            }

            return arrRoomFurniture;
        }

        public List<Furniture> GetRoomFurnitures(bool bIgnoreVisible = false)
        {
            List<Furniture> arrFitting = Sington<House>.Instance().GetAllFurnitures(bIgnoreVisible);
            List<Furniture> arrRoomFurniture = new List<Furniture>();
            foreach (var fitting in arrFitting)
            {
                if (this == fitting.GetOwner<Room>())
                {
                    arrRoomFurniture.Add(fitting);
                }
            }

            return arrRoomFurniture;
        }

        /// <summary>
        /// Each object group's owner is resolved through the house's GetObjectOwner.
        /// </summary>
        public List<ObjectGroup> GetRoomObjGroups()
        {
            List<ObjectGroup> arrObjectGroup = Sington<House>.Instance().GetAllObjGroup();
            List<ObjectGroup> arrRoomObjGroup = new List<ObjectGroup>();
            foreach (var fitting in arrObjectGroup)
            {
                Floor floor;
                var owner = Sington<House>.Instance().GetObjectOwner(fitting, out floor);
                if (this == owner)
                {
                    arrRoomObjGroup.Add(fitting);
                }
            }

            return arrRoomObjGroup;
        }

        public List<TileSpace.TileZone> GetRoomTileZones()
        {
            // Tile zones from floor tile areas come first, then those of non-null wall-face areas
            // in groups that are not deleted.
            List<TileSpace.TileZone> tileZones = new List<TileSpace.TileZone>();
            List<Area> arrAreas = GetAllArea();
            List<WallFace.WallFaceAreaGroup> wallFaceArs = this.GetWallFaceAreaGroupList();
            for (int i = 0; i < arrAreas.Count; i++)
            {
                if (arrAreas[i].TileZone != null)
                {
                    tileZones.Add(arrAreas[i].TileZone);
                }

            }
            for (int i = 0; i < wallFaceArs.Count; i++)
            {
                List<WallFace.WallFaceArea> ars = wallFaceArs[i].GetAllWallFaceArea();
                for (int j = 0; j < ars.Count; j++)
                {
                    WallFace.WallFaceArea ar = ars[j];
                    if (ar != null && ar.TileZone != null)
                    {
                        tileZones.Add(ar.TileZone);
                    }
                }
            }
            return tileZones;
        }

        /// <summary>
        /// A group belongs to this room when its main item's owner, as resolved by the house, is
        /// this room.
        /// </summary>
        public List<Game.Main.Group> GetRoomGroups()
        {
            List<Game.Main.Group> arrGroup = Sington<House>.Instance().GetAllGroup();
            List<Game.Main.Group> arrRoomGroup = new List<Game.Main.Group>();
            foreach (Game.Main.Group group in arrGroup)
            {
                Floor floor;
                var owner = Sington<House>.Instance().GetObjectOwner(group.MainItem, out floor);
                if (this == owner)
                {
                    arrRoomGroup.Add(group);
                }
            }
            return arrRoomGroup;
        }

        //---------------------------------------------------------------------------瓷砖系统

        public bool HasTiles()
        {
            // True if a main tile or any sub tile is referenced; deletion state is not checked.
            return m_MainTile != null || m_SubTiles.Count > 0;
        }

        /// <summary>
        /// Returns a copy, so adding to it does not register a tile; AddSubTile does.
        /// </summary>
        public List<TileArea> GetSubTiles()
        {
            List<TileArea> arrSubTiles = new List<TileArea>();
            arrSubTiles.AddRange(m_SubTiles);
            return arrSubTiles;
        }

        public void AddSubTile(TileArea tileArea)
        {
            m_SubTiles.ListAddUnique(tileArea);
        }

        //瓷砖数据
        protected TileArea m_MainTile = null;
        /// <summary>
        /// Plain field access; setting it does not delete the previous main tile, which DeleteTile
        /// and ClearAllTiles handle.
        /// </summary>
        public TileArea MainTile
        {
            get
            {
                return m_MainTile;
            }
            set
            {
                m_MainTile = value;
            }
        }

        // 获得最大的CreateIndex
        public int GetMaxCreateIndex()
        {
            // Largest CreateIndex over main and sub tiles; -1 when there are no tiles, and also
            // when no index is above -1.
            List<TileArea> tiles = GetAllTile();
            if (tiles.Count > 0)
            {
                int maxIndex = -1;
                for (int i = 0; i < tiles.Count; i++)
                {
                    if (tiles[i].CreateIndex > maxIndex)
                    {
                        maxIndex = tiles[i].CreateIndex;
                    }
                }
                return maxIndex;
            }
            else
            {
                return -1;
            }

        }

        // 获得房间内所有铺瓷砖的面积
        public List<Area> GetAllArea()
        {
            // Main tile areas come first, then each sub tile's in list order.
            List<Area> arrArea = new List<Area>();
            if (m_MainTile != null)
            {
                arrArea.AddRange(m_MainTile.GetAllAreas());
            }

            if (m_SubTiles.Count > 0)
            {
                for (int i = 0; i < m_SubTiles.Count; i++)
                {
                    arrArea.AddRange(m_SubTiles[i].GetAllAreas());
                }
            }

            return arrArea;
        }
        /// <summary>
        /// 获取铺设波打线的区域
        /// </summary>
        public List<Area> GetWaveLineArea()
        {
            // Only tiles whose wave lines exist contribute areas.
            List<Area> arrArea = new List<Area>();
            if (m_MainTile != null && m_MainTile.WaveLines.Exist)
            {
                arrArea.AddRange(m_MainTile.WaveLines.GetAreas());
            }

            if (m_SubTiles.Count > 0)
            {
                for (int i = 0; i < m_SubTiles.Count; i++)
                {
                    if (m_SubTiles[i].WaveLines.Exist)
                    {
                        arrArea.AddRange(m_SubTiles[i].WaveLines.GetAreas());
                    }
                }
            }

            return arrArea;
        }

        /// <summary>
        /// Same as GetAllArea without the main tile.
        /// </summary>
        public List<Area> GetSubAreas()
        {
            List<Area> arrArea = new List<Area>();

            if (m_SubTiles.Count > 0)
            {
                for (int i = 0; i < m_SubTiles.Count; i++)
                {
                    arrArea.AddRange(m_SubTiles[i].GetAllAreas());
                }
            }

            return arrArea;
        }

        /// <summary>
        /// Sorts m_SubTiles in place by CreateIndex, so later list-order reads also see that order;
        /// List.Sort is not stable, so sub tiles with equal indices may change places.
        /// </summary>
        public List<Area> GetAllAreaByCreateIndex()
        {
            List<Area> arrArea = new List<Area>();
            if (m_MainTile != null)
            {
                arrArea.AddRange(m_MainTile.GetAllAreas());
            }

            if (m_SubTiles.Count > 0)
            {
                m_SubTiles.Sort(delegate (TileArea x, TileArea y)
                {
                    return x.CreateIndex.CompareTo(y.CreateIndex);
                });

                for (int i = 0; i < m_SubTiles.Count; i++)
                {
                    arrArea.AddRange(m_SubTiles[i].GetAllAreas());
                }
            }

            return arrArea;
        }

        // 获得房间内所有的Tile
        public List<TileArea> GetAllTile()
        {
            // New list with the main tile first, then the sub tiles.
            List<TileArea> arrTiles = new List<TileArea>();
            if (m_MainTile != null)
            {
                arrTiles.Add(m_MainTile);
            }

            if (m_SubTiles.Count > 0)
            {
                arrTiles.AddRange(m_SubTiles);
            }

            return arrTiles;
        }

        /// <summary>
        /// Deletes every sub tile, then the main tile, and clears both references; the bound i is
        /// read once, before the loop starts.
        /// </summary>
        public void ClearAllTiles()
        {
            for (int i = m_SubTiles.Count, j = 0; j < i; j++)
            {
                m_SubTiles[j].DeleteMe();
            }
            m_SubTiles.Clear();
            if (m_MainTile != null)
            {
                m_MainTile.DeleteMe();
                m_MainTile = null;
            }
        }

        /// <summary>
        /// A sub tile is removed from the list before its DeleteMe; the main tile is deleted and
        /// the field cleared; a tile that is neither is still deleted.
        /// </summary>
        public void DeleteTile(TileArea tileArea)
        {
            if (m_SubTiles.Contains(tileArea))
            {
                m_SubTiles.Remove(tileArea);
                tileArea.DeleteMe();
            }
            else if (this.MainTile == tileArea)
            {
                tileArea.DeleteMe();
                this.MainTile = null;
            }
            else
            {
                tileArea.DeleteMe();
            }
        }

        /// <summary>
        /// Looks up the tile that owns the area through AreaOperation; false for null, unknown
        /// areas and sub tiles.
        /// </summary>
        public bool IsMainTile(Area area)
        {
            if (area != null)
            {
                TileArea tileArea = Sington<Game.AreaOpe.AreaOperation>.Instance().GetTile(area);
                if (tileArea != null)
                {
                    return tileArea == this.MainTile;
                }
            }

            return false;
        }

        // 重新应用到当前TileArea的所有Tile上
        public void UpdateAllTile()
        {
            // Sets this room as the operation's current room before anything is recreated, then
            // recreates the main tile and each sub tile.
            Sington<Game.AreaOpe.AreaOperation>.Instance().CurOperationRoom = this;
            if (MainTile != null)
            {
                RecreateTile(MainTile);
            }

            for (int i = 0; i < m_SubTiles.Count; i++)
            {
                RecreateTile(m_SubTiles[i]);
            }
        }

        /// <summary>
        /// Rebuilds a tile against the current room outline and carries over its wave lines,
        /// material, tile zone, area properties and pave style, then deletes the old tile; every
        /// old value is read before DeleteTile runs. If no new tile can be made, the old one is
        /// deleted and null is returned.
        /// </summary>
        public TileArea RecreateTile(TileArea oldTile)
        {
            if (oldTile != null)
            {
                TileArea newTile = null;
                //旧的主tile，需要用主tile的方式来创建
                if (oldTile == this.MainTile)
                {
                    // The main tile is rebuilt from the whole inner polygon.
                    newTile = CreateRoomTile();
                }
                else
                {
                    //是附属Tile，直接切割房间小的多边形来进行铺设。
                    newTile = RecreateSubTile(oldTile);
                }

                if (newTile == null)
                {
                    DeleteTile(oldTile);
                    return null;
                }

                //复制旧tile的属性到新的tile上面
                if (oldTile.WaveLines.Exist)
                {
                    WaveLines lines = oldTile.WaveLines;
                    List<string> mats = lines.GetMatIdList();
                    FloorTile.PaveStyle style = lines.PaveStyle;
                    //先生成波打线
                    newTile.WaveLines.TileData = lines.TileData.Copy();
                    Sington<Game.AreaOpe.AreaOperation>.Instance().CreateWaveLines(newTile, style, newTile.WaveLines.YScale, mats, lines.TileData.InitWidth, lines.TileData.InitLength);
                }

                //材质
                string matId = oldTile.InnerArea.AreaMaterial.AssetID;
                // An empty asset id leaves the new tile with the material it was created with.
                if (!string.IsNullOrEmpty(matId))
                {
                    newTile.InnerArea.ChangeMaterial(new EmMaterial(matId), null);
                }
                //缝隙
                if (oldTile.InnerArea.TileZone != null)
                {
                    Sington<Game.AreaOpe.AreaOperation>.Instance().CopyTileZone(newTile.InnerArea, oldTile.InnerArea);
                }
                //流水坡
                Sington<Game.AreaOpe.AreaOperation>.Instance().CopyAreaProperty(newTile.InnerArea, oldTile.InnerArea);

                newTile.PaveStyle = oldTile.PaveStyle;
                DeleteTile(oldTile);
                return newTile;
            }

            return null;
        }

        /// <summary>
        /// Uses the first area created from m_InnerPoly, so CreateAreas must return at least one
        /// area or the index throws; the new tile gets the room's floor material.
        /// </summary>
        public TileArea CreateRoomTile()
        {
            TileArea tileArea = null;
            //直接使用这样的一个Polygon来创建Area
            List<Area> newInnerAreas = Sington<Game.AreaOpe.AreaOperation>.Instance().CreateAreas(m_InnerPoly);
            tileArea = TileArea.Create(this, newInnerAreas[0], true);
            if (tileArea != null)
            {
                tileArea.InnerArea.ChangeMaterial(m_FloorMaterial, null);
            }

            return tileArea;
        }

        /// <summary>
        /// Cuts the room polygon with the old tile's first outer contour, uses the first resulting
        /// area and keeps the old CreateIndex; returns null when the cut yields nothing.
        /// </summary>
        private TileArea RecreateSubTile(TileArea tile)
        {
            TileArea tileArea = null;
            List<Vector2> pointAreas = tile.OuterPoly.Contour[0].ToPoints().ToList();
            List<Area> newInnerAreas = Sington<Game.AreaOpe.AreaOperation>.Instance().CreateAreaByCutRoomPoly(pointAreas);
            if (newInnerAreas.Count > 0)
            {
                tileArea = TileArea.Create(this, newInnerAreas[0], false);
                if (tileArea != null)
                {
                    tileArea.CreateIndex = tile.CreateIndex;
                }
            }

            return tileArea;
        }

        /// <summary>
        /// Deletes existing tiles first, then reads an optional MainTile and an optional SubTile
        /// list; each tile's owner is set before it reads itself.
        /// </summary>
        protected void SerializeInRoomTile(XmlDocument doc, XmlNode parent)
        {
            ClearAllTiles();
            XmlNode nodeRoomTile = parent.SelectSingleNode("RoomTile");
            if (nodeRoomTile != null)
            {
                XmlNode nodeMainTile = nodeRoomTile.SelectSingleNode("MainTile");
                if (nodeMainTile != null)
                {
                    TileArea area = new TileArea();
                    area.SetOwner(this);
                    area.SerializeIn(doc, nodeMainTile);
                    MainTile = area;
                }
                XmlNode nodeSubTiles = nodeRoomTile.SelectSingleNode("SubTiles");
                if (nodeSubTiles != null)
                {
                    XmlNodeList nodeSubTileList = nodeSubTiles.SelectNodes("SubTile");
                    if (nodeSubTileList != null && nodeSubTileList.Count > 0)
                    {
                        // The list is replaced only when sub tiles are present; otherwise the list
                        // emptied by ClearAllTiles stays.
                        m_SubTiles = new List<TileArea>();
                        foreach (XmlNode nodeSubTile in nodeSubTileList)
                        {
                            TileArea area = new TileArea();
                            area.SetOwner(this);
                            area.SerializeIn(doc, nodeSubTile);
                            m_SubTiles.Add(area);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A MainTile node is written whenever a main tile exists, with content only if it is not
        /// deleted; deleted sub tiles are skipped, and SubTiles is written whenever the list is
        /// non-empty.
        /// </summary>
        protected void SerializeOutRoomTile(XmlDocument doc, XmlNode parent)
        {
            XmlNode nodeRoomTile = doc.CreateNode(XmlNodeType.Element, "RoomTile", null);
            parent.AppendChild(nodeRoomTile);

            if (MainTile != null)
            {
                XmlNode nodeMainTile = DataMgr.XmlWrapper.CreateSubNode(doc, nodeRoomTile, "MainTile");
                if (!MainTile.IsDeleted())
                {
                    MainTile.SerializeOut(doc, nodeMainTile);
                }
            }
            int max = m_SubTiles.Count;
            if (max > 0)
            {
                XmlNode nodeSubTiles = DataMgr.XmlWrapper.CreateSubNode(doc, nodeRoomTile, "SubTiles");
                for (int i = 0; i < max; i++)
                {
                    if (!m_SubTiles[i].IsDeleted())
                    {
                        XmlNode node = DataMgr.XmlWrapper.CreateSubNode(doc, nodeSubTiles, "SubTile");
                        m_SubTiles[i].SerializeOut(doc, node);
                    }
                }
            }
        }

        /// <summary>
        /// Stores only whether a ceiling line exists, as 1 or 0; the line's data is not saved.
        /// </summary>
        protected void SerializeOutCeilingLine(XmlDocument doc, XmlNode parent)
        {
            XmlNode nodeCeilingLine = doc.CreateNode(XmlNodeType.Element, "CeilingLine", null);
            parent.AppendChild(nodeCeilingLine);
            int nValue = m_CeilingLine == null ? 0 : 1;
            DataMgr.XmlWrapper.CreateNode(doc, nodeCeilingLine, "IsCreate", nValue.ToString());
        }

        /// <summary>
        /// A value of 1 sets the create flag and marks CeilingLineOperation dirty; no ceiling line
        /// object is spawned here.
        /// </summary>
        protected void SerializeInCeilingLine(XmlDocument doc, XmlNode parent)
        {
            XmlNode nodeCeilingLine = parent.SelectSingleNode("CeilingLine");
            if (nodeCeilingLine != null)
            {
                XmlNode node = nodeCeilingLine.SelectSingleNode("IsCreate");

                if (node != null && node.InnerText == "1")
                {
                    m_bCreateCeilingLine = true;
                    Sington<CeilingLineOperation>.Instance().MarkDirty();
                }
            }
        }

        /// <summary>
        /// Standalone tile document with a single Root, the layout SerializeInRoomTileFromDoc
        /// reads.
        /// </summary>
        public void SerializeOutRoomTileToDoc(XmlDocument doc)
        {
            XmlNode nodeRoot = doc.CreateNode(XmlNodeType.Element, "Root", null);
            doc.AppendChild(nodeRoot);

            SerializeOutRoomTile(doc, nodeRoot);
        }

        /// <summary>
        /// Replaces this room's tiles with those in the document's Root.
        /// </summary>
        public void SerializeInRoomTileFromDoc(XmlDocument doc)
        {
            XmlNode nodeRoot = doc.SelectSingleNode("Root");
            SerializeInRoomTile(doc, nodeRoot);
        }
        //-----------------------------------瓷砖结束

        //——-----------------------------wallface
        protected List<WallFace.WallFaceAreaGroup> m_lstWallFaceAreaGroup = new List<WallFace.WallFaceAreaGroup>();

        /// <summary>
        /// Adds one group per WallFaceAreaGroup node to the existing list; the list is not cleared
        /// first.
        /// </summary>
        protected void SerializeInWallFaceAreaGroup(XmlDocument doc, XmlNode parent)
        {
            XmlNode WallFaceNode = parent.SelectSingleNode("WallFace");
            if (WallFaceNode != null)
            {
                XmlNodeList WallFaceAreaGroupArr = WallFaceNode.SelectNodes("WallFaceAreaGroup");
                for (int i = 0; i < WallFaceAreaGroupArr.Count; i++)
                {
                    WallFace.WallFaceAreaGroup br = new WallFace.WallFaceAreaGroup(this);
                    br.SerializeIn(doc, WallFaceAreaGroupArr[i]);
                    this.AddWallFaceAreaGroup(br);
                }
            }
        }

        /// <summary>
        /// Writes every non-deleted group under one WallFace node, which is written even when no
        /// group qualifies.
        /// </summary>
        protected void SerializeOutWallFaceAreaGroup(XmlDocument doc, XmlNode parent)
        {
            XmlNode WallFaceNode = doc.CreateNode(XmlNodeType.Element, "WallFace", null);
            parent.AppendChild(WallFaceNode);
            for (int i = 0; i < m_lstWallFaceAreaGroup.Count; i++)
            {
                WallFace.WallFaceAreaGroup br = m_lstWallFaceAreaGroup[i];
                if (!br.IsDeleted())
                {
                    br.SerializeOut(doc, WallFaceNode);
                }
            }
        }

        /// <summary>
        /// Excludes deleted groups; GetAllWallFaceAreaGroup includes them.
        /// </summary>
        public List<WallFace.WallFaceAreaGroup> GetWallFaceAreaGroupList()
        {
            List<WallFace.WallFaceAreaGroup> arrWallArea = new List<WallFace.WallFaceAreaGroup>();
            for (int i = 0; i < m_lstWallFaceAreaGroup.Count; i++)
            {
                WallFace.WallFaceAreaGroup br = m_lstWallFaceAreaGroup[i];
                if (!br.IsDeleted())
                {
                    arrWallArea.Add(br);
                }
            }
            return arrWallArea;
        }

        /// <summary>
        /// Matches on the base segment with 0.001 tolerance and returns the first non-deleted
        /// match, or null.
        /// </summary>
        public WallFace.WallFaceAreaGroup GetWallFaceAreaGroupBySegment2D(Segment2D seg2d)
        {
            List<WallFace.WallFaceAreaGroup> arrWallArea = this.GetWallFaceAreaGroupList();
            for (int i = 0; i < arrWallArea.Count; i++)
            {
                WallFace.WallFaceAreaGroup br = arrWallArea[i];
                if (seg2d.EqualsWithTolerance(br.BaseSeg, 0.001f))
                {
                    return br;
                }
            }
            return null;
        }

        public List<WallFace.WallFaceAreaGroup> GetAllWallFaceAreaGroup()
        {
            return new List<WallFace.WallFaceAreaGroup>(m_lstWallFaceAreaGroup);
        }

        public void AddWallFaceAreaGroup(WallFace.WallFaceAreaGroup areaGroup)
        {
            m_lstWallFaceAreaGroup.ListAddUnique(areaGroup);
        }

        /// <summary>
        /// Each group is deleted through DeleteMe before the list is emptied.
        /// </summary>
        public void DeleteAllWallFaceAreaGroup()
        {
            for (int i = 0; i < m_lstWallFaceAreaGroup.Count; i++)
            {
                m_lstWallFaceAreaGroup[i].DeleteMe();
            }
            m_lstWallFaceAreaGroup.Clear();
        }

        /// <summary>
        /// Deletes each non-deleted group whose base segment matches no edge of the room's current
        /// merged outline within 0.001. bInvalid is set when a matching edge is found, and only
        /// groups with no match are deleted; they are marked deleted, not removed from the list.
        /// </summary>
        public void RemoveInvalidWallFaceAreaGroup()
        {
            List<Vector2> vPoints = this.GetInnerPoints();
            if (vPoints.Count > 0)
            {
                vPoints = CGMath.MergeCollinearPoints(vPoints, 0.0001f);

                // Appending the first point closes the outline, so the edge from the last point
                // back to the first is compared too.
                vPoints.Add(vPoints[0]);

                List<WallFace.WallFaceAreaGroup> arrWallFaceAreaInner = this.GetWallFaceAreaGroupList();
                for (int i = 0; i < arrWallFaceAreaInner.Count; i++)
                {
                    bool bInvalid = false;
                    WallFace.WallFaceAreaGroup wallFaceAreaGroup = arrWallFaceAreaInner[i];
                    for (int j = 0; j < vPoints.Count - 1; j++)
                    {
                        Vector2 v0 = vPoints[j];
                        Vector2 v1 = vPoints[j + 1];
                        Segment2D seg2d = new Segment2D(v0, v1);
                        if (seg2d.EqualsWithTolerance(wallFaceAreaGroup.BaseSeg, 0.001f))
                        {
                            bInvalid = true;
                            break;
                        }
                    }

                    if (!bInvalid)
                    {
                        wallFaceAreaGroup.DeleteMe();
                    }
                }

            }


        }

        /// <summary>
        /// Removes from the list only; the group itself is not deleted here.
        /// </summary>
        public void RemoveWallFaceAreaGroup(WallFace.WallFaceAreaGroup areaGroup)
        {
            m_lstWallFaceAreaGroup.Remove(areaGroup);
        }
        //------------------------------ wallface结束

        // 踢脚线
        protected List<SkirtingLine> m_SkirtingLines = new List<SkirtingLine>();

        /// <summary>
        /// Destroys each skirting line through SpawnManager before emptying the list.
        /// </summary>
        public void DestroySkirtintLines()
        {
            for (int i = 0; i < m_SkirtingLines.Count; i++)
            {
                Sington<SpawnManager>.Instance().Destroy(m_SkirtingLines[i]);
            }

            m_SkirtingLines.Clear();
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<SkirtingLine> GetSkirtingLines()
        {
            return m_SkirtingLines;
        }

        public void AddSkirtingLine(SkirtingLine skirtingLine)
        {
            m_SkirtingLines.ListAddUnique(skirtingLine);
        }

        public bool HasSkirtingLines()
        {
            return (m_SkirtingLines.Count > 0);
        }

        #region 顶线
        //顶线
        protected List<CeilingLineData> m_CeilingLineDatas = new List<CeilingLineData>();
        /// <summary>
        /// Spawned ceiling line object; null when none exists, which SerializeOutCeilingLine
        /// records as 0.
        /// </summary>
        protected CeilingLine m_CeilingLine;
        /// <summary>
        /// Set when a ceiling line is created or the saved flag is 1; cleared when an existing line
        /// is deleted.
        /// </summary>
        private bool m_bCreateCeilingLine;
        public CeilingLine GetCeilingLine()
        {
            return m_CeilingLine;
        }

        /// <summary>
        /// Appends to any existing data; DeleteCeilingLine is what clears it.
        /// </summary>
        public void SetCeilingLineDatas(List<CeilingLineData> clDatas)
        {
            m_CeilingLineDatas.AddRange(clDatas);
        }

        public List<CeilingLineData> GetCeilingLineDatas()
        {
            return m_CeilingLineDatas;
        }

        public bool IsExistCeilingLine()
        {
            if (m_CeilingLine != null)
            {
                return true;
            }

            return false;
        }

        public bool IsCreateCeilingLine()
        {
            return m_bCreateCeilingLine;
        }

        /// <summary>
        /// The data list is always cleared; the game object is destroyed and the flag reset only
        /// when a line exists.
        /// </summary>
        public void DeleteCeilingLine()
        {
            m_CeilingLineDatas.Clear();
            if (m_CeilingLine != null)
            {
                GameObject.Destroy(m_CeilingLine.GetGameObject().gameObject);
                m_bCreateCeilingLine = false;
                m_CeilingLine = null;
            }
        }

        /// <summary>
        /// Spawns the line only if CeilingLineOperation could build data for this room; otherwise a
        /// message is shown and the state is unchanged.
        /// </summary>
        public void CreateCeilingLine()
        {
            if (Sington<CeilingLineOperation>.Instance().CreateCeilingLineDatasByRoom(this))
            {
                m_bCreateCeilingLine = true;
                m_CeilingLine = CeilingLine.SpawnCeilingLine(this);
            }
            else
            {
                Sington<UIHelper>.Instance().LogMessage("创建顶线失败", HUD.MessageColor.Black);
            }
        }
        #endregion 

        /*获得封闭图形的点*/
        public List<Vector2> GetInnerContourPoints()
        {
            // Builds the room outline from the wall segments facing this room. It returns null if
            // any wall is curved or the segments do not chain; otherwise it chains them with
            // SortSeg2Ds and lists each segment's end, then start, skipping points already
            // present.
            List<Wall> walls = this.GetWalls();
            List<Vector2> Points = new List<Vector2>();
            List<Segment2D> lstSegs = new List<Segment2D>();
            for (int i = 0; i < walls.Count; i++)
            {
                Wall wall = walls[i];
                if (wall.GetSegment().StructType == SegmentStructType.Curver)
                {
                    return null;
                }
                List<FaceInfo> faceinfos = wall.GetFaceInfos();
                for (int j = 0; j < faceinfos.Count; j++)
                {
                    FaceInfo faceInfo = faceinfos[j];
                    if (faceInfo.m_Owner == this)
                    {
                        Vector3 direction = faceInfo.m_vNormal;
                        // The face normal picks which side of the wall the segment is taken from.
                        Segment2D seg2d = wall.GetSegment2D(CGMath.Vector3ToVector2(direction).normalized);
                        if (seg2d != null)
                        {
                            lstSegs.Add(seg2d);
                        }
                    }
                }
            }
            lstSegs = SortSeg2Ds(lstSegs);
            if (lstSegs == null)
            {
                return null;
            }
            // For chained segments A (p0 to p1), C (p2 to p0), B (p1 to p2) this yields p1, p0,
            // p2, since repeated points are skipped by Vector2.Equals.
            for (int i = 0; i < lstSegs.Count; i++)
            {
                if (!Points.Contains(lstSegs[i].m_vEnd))
                {
                    Points.Add(lstSegs[i].m_vEnd);
                }
                if (!Points.Contains(lstSegs[i].m_vStart))
                {
                    Points.Add(lstSegs[i].m_vStart);
                }
            }
            return Points;
        }

        /// <summary>
        /// 获取房间内，所有用来导出OBJ数据的表面所关联的3D对象
        /// </summary>
        public List<GameObject> GetExportableVisibelMeshesTile()
        {
            // Collects the Unity objects of tile zones from floor areas and wall-face areas, in
            // the same order as GetRoomTileZones.
            List<GameObject> gameObjects = new List<GameObject>();
            List<Area> arrAreas = GetAllArea();
            List<WallFace.WallFaceAreaGroup> wallFaceArs = this.GetWallFaceAreaGroupList();

            for (int i = 0; i < arrAreas.Count; i++)
            {
                if (arrAreas[i].TileZone != null)
                {
                    gameObjects.Add(arrAreas[i].TileZone.U3DObject);
                }
            }

            for (int i = 0; i < wallFaceArs.Count; i++)
            {
                List<WallFace.WallFaceArea> ars = wallFaceArs[i].GetAllWallFaceArea();
                for (int j = 0; j < ars.Count; j++)
                {
                    WallFace.WallFaceArea ar = ars[j];
                    if (ar != null && ar.TileZone != null)
                    {
                        gameObjects.Add(ar.TileZone.U3DObject);
                    }
                }
            }

            return gameObjects;
        }




        /// <summary>
        /// Chains segments backward: starting from the first, it keeps taking the segment whose end
        /// lies within 0.01 per axis of the current segment's start. For A (p0 to p1), B (p1 to
        /// p2), C (p2 to p0) it returns A, C, B. Matched segments are removed from the caller's
        /// list, and null is returned as soon as nothing continues the chain.
        /// </summary>
        private List<Segment2D> SortSeg2Ds(List<Segment2D> seg2Ds)
        {
            List<Segment2D> lstReturnSeg2Ds = new List<Segment2D>();
            int size = seg2Ds.Count;
            if (size > 0)
            {
                lstReturnSeg2Ds.Add(seg2Ds[0]);
                int index = 0;
                while (lstReturnSeg2Ds.Count < size)
                {
                    bool staus = false;
                    for (int i = 0; i < seg2Ds.Count; i++)
                    {
                        if (CGMath.IsZeroFloat(lstReturnSeg2Ds[index].m_vStart.x - seg2Ds[i].m_vEnd.x, 0.01f) && CGMath.IsZeroFloat(lstReturnSeg2Ds[index].m_vStart.y - seg2Ds[i].m_vEnd.y, 0.01f))
                        {
                            lstReturnSeg2Ds.Add(seg2Ds[i]);
                            seg2Ds.RemoveAt(i);
                            index++;
                            staus = true;
                            break;
                        }
                    }
                    if (staus == false)
                    {
                        return null;// 解决在闭合的break边不闭合返回null
                    }
                }
            }
            return lstReturnSeg2Ds;
        }
        /// <summary>
        /// 获取用已经导出文件的家具guid和数量
        /// </summary>
        public Dictionary<string, int> GetRoomFurnitureGUIDAndNumber()
        {
            // Counts room furniture per resource GUID, so two pieces of the same resource give one
            // entry with count 2. Every piece's spawn user data must be a
            // DatabaseTableObj.Resource, since the cast result is dereferenced.
            Dictionary<string, int> dicGuidNo = new Dictionary<string, int>();
            List<Furniture> roomFurnitures = GetRoomFurnitures();
            for (int i = 0; i < roomFurnitures.Count; i++)
            {
                string guid = (roomFurnitures[i].GetSpawnInfo().GetUserData() as DatabaseTableObj.Resource).Guid;
                if (dicGuidNo.ContainsKey(guid))
                {
                    int annumbel = dicGuidNo[guid];
                    annumbel++;
                    dicGuidNo[guid] = annumbel;
                }
                else
                {
                    dicGuidNo.Add(guid, 1);
                }
            }
            return dicGuidNo;
        }
    }
}
