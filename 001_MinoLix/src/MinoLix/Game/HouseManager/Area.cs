/*
 * Models a floor area bounded by a closed ring and turns it into CSG brushes, floor tiling and
 * saved XML. BaseArea keeps a clockwise copy of the ring as a clippable polygon and computes its
 * area. Area adds the material, UV placement and an optional tile zone. Init sets the polygon, the
 * bounding box and a centred UV base, then ResetAreaInfo fixes the area and the on-screen label
 * position. CreateBrushData splits contours into convex pieces for CSG, and OnPolygonCreate maps
 * the resulting top faces back to the area. Material changes finish in asynchronous load
 * callbacks. FaceInfo holds per-face material and skirting-line settings.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PritaDex.Utility;
using UnityEngine;
using System.Linq;
using MinoLix.OM;
using PritaDex.OM.GPCWrapper;
using Polygon = PritaDex.OM.GPCWrapper.Polygon;
using MinoLix.TileSpace;
using MinoLix.DatabaseTableObj;
using Sellelia.SabreCSG;
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
using MinoLix.DescribeMgr;
using MinoLix.UIMgr;
using MinoLix.DataMgr;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Holds the ring an area was built from and a polygon derived from it that later cuts can
    /// shrink while the ring stays as drawn.
    /// </summary>
    public class BaseArea : LogicObject
    {
        protected Ring m_ReleatedRing = null;
        /// <summary>
        /// Clipped copy of the ring outline; may hold several contours, including holes, after Cut
        /// calls.
        /// </summary>
        protected Polygon m_InnerPoly = null;
        /// <summary>
        /// Cached area; only CaculateAcreage writes it, so it goes stale after a Cut until that
        /// runs again.
        /// </summary>
        protected float m_fRealAcreage = 0f;

        /// <summary>
        /// Builds the polygon from the ring's outline, reversing it when needed so the single
        /// contour starts out clockwise.
        /// </summary>
        public virtual void Init(Ring ring)
        {
            m_ReleatedRing = ring;
            List<Vector2> tempList = ring.GetPolyon(false);
            if (!CGMath.IsPolygonInClockOrder(tempList))
            {
                tempList.Reverse();
            }
            Vector2[] tProfile = tempList.ToArray();
            m_InnerPoly = new Polygon();
            m_InnerPoly.AddContour(new VertexList(tProfile));
        }

        public Ring GetRing()
        {
            return m_ReleatedRing;
        }
        public bool IsRingValid()
        {
            return m_ReleatedRing != null && m_ReleatedRing.IsValid() && !m_ReleatedRing.IsDelete();
        }

        public List<OperationVertex> GetOperationVertexs()
        {
            return m_ReleatedRing.GetVertexArray();
        }
        /// <summary>
        /// Returns a copy so callers can clip or edit the result without changing this area's
        /// shape.
        /// </summary>
        public Polygon GetInnerPolygon()
        {
            if (m_InnerPoly == null)
            {
                return null;
            }
            return m_InnerPoly.Copy();
        }

        public List<Vector2> GetInnerPoints()
        {
            return m_InnerPoly.GetContourNotHole(0).ToList();
        }

        /// <summary>
        /// Replaces the polygon with itself minus the given one, for example to carve out space
        /// another object occupies; the cached acreage is not refreshed here.
        /// </summary>
        public void Cut(Polygon polygon)
        {
            m_InnerPoly = GpcWrapper.Clip(GpcOperation.Difference, m_InnerPoly, polygon);
        }
        /// <summary>
        /// Same as Cut but with any GPC operation, such as union or intersection, instead of
        /// difference.
        /// </summary>
        public void Cut(Polygon polygon, GpcOperation ope)
        {
            m_InnerPoly = GpcWrapper.Clip(ope, m_InnerPoly, polygon);
        }

        /// <summary>
        /// Adds the area of every outer contour and subtracts each hole. For example, an outer
        /// contour of 10 and a hole of 2 give 8.
        /// </summary>
        protected float CaculateAcreage()
        {
            m_fRealAcreage = 0f;
            for (int i = 0; i < m_InnerPoly.NofContours; ++i)
            {
                if (m_InnerPoly.ContourIsHole[i])
                {
                    m_fRealAcreage -= CGMath.PolyArea(m_InnerPoly.GetContour(i));
                }
                else
                {
                    m_fRealAcreage += CGMath.PolyArea(m_InnerPoly.GetContour(i));
                }
            }
            return m_fRealAcreage;
        }
        /// <summary>
        /// Returns the cached value without recomputing; use GetRealtimeAcreage after the polygon
        /// has changed.
        /// </summary>
        public float GetAcreage() { return m_fRealAcreage; }
        public float GetRealtimeAcreage()
        {
            CaculateAcreage();
            return m_fRealAcreage;
        }

        /// <summary>
        /// Triangulates the current polygon for drawing; returns null before Init has run.
        /// </summary>
        public Tristrip GetDrawData()
        {
            if (m_InnerPoly == null)
            {
                return null;
            }
            return m_InnerPoly.ToTristrip();
        }
    }

    /// <summary>
    /// Floor area with a material, UV mapping, an optional tile zone and XML persistence.
    /// </summary>
    public class Area : BaseArea
    {
        private OperationLayer m_layer = new OperationLayer();
        /// <summary>
        /// Material of the top face; ChangeMaterial swaps it and ChangeMaterialPure may roll it
        /// back to m_oldAreaMaterial.
        /// </summary>
        private EmMaterial m_material;

        // the material ofset
        private float m_UOffset = 0f;
        private float m_VOffset = 0f;
        private float m_angle = 0f;
        /// <summary>
        /// Raw UV anchor without offsets; the UvBase getter adds UOffset and VOffset on top.
        /// </summary>
        private Vector2 m_uvBase = Vector2.zero;
        /// <summary>
        /// Texture direction vector; brushes receive it rotated by UvRotateQua.
        /// </summary>
        private Vector3 m_V = Vector3.forward;
        private bool m_bIsCorner = false;

        /// <summary>
        /// Label position computed by ResetAreaInfo, in screen units rather than meters.
        /// </summary>
        public Vector2 ScreenPosition => m_vec2Pos;

        public TileZone TileZone
        {
            get { return m_tileZone; }
            set { m_tileZone = value; }
        }

        /// <summary>
        /// With no tile zone this returns a fresh empty TileData on every read, so changes made
        /// through it are lost.
        /// </summary>
        public TileData TileData
        {
            get
            {
                if (m_tileZone == null)
                {
                    return new TileData();
                }
                return m_tileZone.TileData;
            }
        }

        /// <summary>
        /// Prefers the tile zone's layout. Without a zone it falls back to a local layout created
        /// on first read, and the setter writes to whichever one applies.
        /// </summary>
        public LayoutData TileLayoutData
        {
            get
            {
                if (TileZone != null && TileZone.LayoutData != null)
                    return TileZone.LayoutData;
                if (m_layOutData == null)
                    m_layOutData = new LayoutData();
                return m_layOutData;
            }
            set
            {
                if (TileZone != null)
                    TileZone.LayoutData = value;
                else
                    m_layOutData = value;
            }
        }

        public float UScale
        {
            get { return m_UScale; }
            set { m_UScale = value; }
        }
        public float VScale
        {
            get { return m_VScale; }
            set { m_VScale = value; }
        }

        public Vector3 V
        {
            get { return m_V; }
            set { m_V = value; }
        }

        /// <summary>
        /// Maps the raw anchor back to one of the nine box anchors within 0.001. The first match
        /// wins and anything else reports Center. Offsets are ignored because m_uvBase is compared,
        /// not UvBase.
        /// </summary>
        public AreaAlignment Alignment
        {
            get
            {
                if (CGMath.IsZeroVector2(m_uvBase - Box.UpLeft, 0.001f))
                { return AreaAlignment.UpLeft; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.Up, 0.001f))
                { return AreaAlignment.Up; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.UpRight, 0.001f))
                { return AreaAlignment.UpRight; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.Left, 0.001f))
                { return AreaAlignment.Left; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.Center, 0.001f))
                { return AreaAlignment.Center; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.Right, 0.001f))
                { return AreaAlignment.Right; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.DownLeft, 0.001f))
                { return AreaAlignment.DownLeft; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.Down, 0.001f))
                { return AreaAlignment.Down; }
                if (CGMath.IsZeroVector2(m_uvBase - Box.DownRight, 0.001f))
                { return AreaAlignment.DownRight; }
                return AreaAlignment.Center;
            }

            set
            {
                switch (value)
                {
                    case AreaAlignment.UpLeft: UvBase = Box.UpLeft; break;
                    case AreaAlignment.Up: UvBase = Box.Up; break;
                    case AreaAlignment.UpRight: UvBase = Box.UpRight; break;
                    case AreaAlignment.Left: UvBase = Box.Left; break;
                    case AreaAlignment.Center: UvBase = Box.Center; break;
                    case AreaAlignment.Right: UvBase = Box.Right; break;
                    case AreaAlignment.DownLeft: UvBase = Box.DownLeft; break;
                    case AreaAlignment.Down: UvBase = Box.Down; break;
                    case AreaAlignment.DownRight: UvBase = Box.DownRight; break;
                }
            }
        }

        public BoundBox Box { get; set; }

        public float UOffset
        {
            get { return m_UOffset; }
            set { m_UOffset = value; }
        }

        public float VOffset
        {
            get { return m_VOffset; }
            set { m_VOffset = value; }
        }

        /// <summary>
        /// Only values above 360 are wrapped: 450 becomes 90 and 360 stays 360, while negative
        /// angles pass through unchanged. Each assignment also rebuilds the UV rotation about the
        /// up axis.
        /// </summary>
        public float Angle
        {
            get { return m_angle; }
            set
            {
                m_angle = value;
                if (m_angle > 360f)
                {
                    m_angle = m_angle % 360;
                }

                UvRotateQua = Quaternion.AngleAxis(Angle, Vector3.up);
            }
        }

        public Quaternion UvRotateQua
        {
            get { return m_uvRotateQua; }
            set
            {
                m_uvRotateQua = value;
            }
        }

        /// <summary>
        /// The getter adds the offsets but the setter stores the value raw, so reading UvBase and
        /// assigning it back shifts the anchor by UOffset and VOffset.
        /// </summary>
        public Vector2 UvBase
        {
            get
            {
                return new Vector2(m_uvBase.x + UOffset, m_uvBase.y + VOffset);
            }
            set
            {
                m_uvBase = value;
            }
        }

        public string AreaName
        {
            get { return m_strAreaName; }
            set { m_strAreaName = value; }
        }

        public float Thinkness
        {
            get { return m_fThinkness; }
            set { m_fThinkness = value; }
        }

        public bool IsCorner
        {
            get { return m_bIsCorner; }
            set { m_bIsCorner = value; }
        }

        public TileStyleInfo StyleInfo
        {
            get { return m_StyleInfo; }
            set { m_StyleInfo = value; }
        }
        public string TileDataPackGuid
        {
            get { return m_TileDataPackGuid; }
            set { m_TileDataPackGuid = value; }
        }


        private Vector2 m_vec2Pos = Vector2.zero;
        private string m_strAreaName = "未命名";
        /// <summary>
        /// Default slab thickness; SerializeIn enforces a minimum of 0.002, and ClearTileZone
        /// overwrites it with the tile height.
        /// </summary>
        private float m_fThinkness = 0.005f;
        private float m_UScale = 1.0f;
        private float m_VScale = 1.0f;

        private Quaternion m_uvRotateQua = Quaternion.identity;

        private string m_TileDataPackGuid = "";
        private TileZone m_tileZone;
        private TileStyleInfo m_StyleInfo;
        private LayoutData m_layOutData;
        /// <summary>
        /// Counts finished tile-material loads so that the tile zone is rebuilt once, after all of
        /// them complete.
        /// </summary>
        private int m_AutoChangeMatCnt = 0;
        /// <summary>
        /// Material to restore if an asynchronous material change delivers an empty material.
        /// </summary>
        private EmMaterial m_oldAreaMaterial;

        public Area()
        {
            m_material = DefaultProperty.FLOOR_MATERIAL;
            m_oldAreaMaterial = m_material;
        }

        /// <summary>
        /// Order matters: the box needs the polygon built by base.Init, and ResetAreaInfo needs
        /// both.
        /// </summary>
        public override void Init(Ring ring)
        {
            base.Init(ring);
            Box = new BoundBox(m_InnerPoly.GetContour(0));
            m_uvBase = Box.Center;
            ResetAreaInfo();
        }

        /// <summary>
        /// Recomputes the area and places the label at the centroid of the first non-hole contour.
        /// If every contour is a hole, contour 0 is used. A supplied converter replaces the default
        /// meter-to-screen mapping.
        /// </summary>
        public void ResetAreaInfo(Func<Vector2, Vector2> delMeterToScreen = null)
        {
            CaculateAcreage();
            int contourIndex = 0;
            for (int i = 0; i < m_InnerPoly.NofContours; ++i)
            {
                if (m_InnerPoly.ContourIsHole[i] == false)
                {
                    contourIndex = i;
                    break;
                }
            }
            
            // Collinear points are merged with a 0.0001 tolerance before taking the centroid.
            Vector2 posInMeter = CGMath.GetCenterOfGravityPoint(m_InnerPoly.GetContour(contourIndex).ToList().MergeCollinearPoints(0.0001f));
            posInMeter = null == delMeterToScreen ? MeterToScreen(posInMeter) : delMeterToScreen(posInMeter);
            m_vec2Pos = posInMeter;
        }

        /// <summary>
        /// Flips y and scales by pixels per meter around the edit view's centre. With 100 pixels
        /// per meter and centre (400,300), the point (1,2) becomes (1,-2), then (100,-200), then
        /// (500,100).
        /// </summary>
        private Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            var center = Sington<UIController>.Instance().GetView<FloorTileEditView>().GetModel().Cast<FloorTileEditModel>();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer.x *= center.GetPixelPerMeter();
            ptInOpLayer.y *= center.GetPixelPerMeter();
            return ptInOpLayer + center.GetCenter();
        }

        /// <summary>
        /// Besides the base cleanup, this removes the room description and clears the tiles.
        /// Clearing also resets Thinkness to the tile height.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            Sington<DescribeManager>.Instance().RemoveRoomDescribe(this);
            ClearTileZone();
            m_StyleInfo = null;
        }

        public OperationLayer AreaLayer
        {
            get { return m_layer; }
            set { m_layer = value; }
        }

        /// <summary>
        /// With tiles present the tile side height is the top; otherwise it is the slab thickness.
        /// </summary>
        public float GetMaxHeight()
        {
            if (TileZone != null)
            {
                return TileData.SideData.Height;
            }
            return Thinkness;
        }

        /// <summary>
        /// Returns every tile material GUID when tiled, or just the area material's asset ID.
        /// </summary>
        public List<string> GetMatGuids()
        {
            var retList = new List<string>();
            if (TileZone != null)
            {
                retList = TileData.MatData.GetGuids();
            }
            else
            {
                retList.Add(AreaMaterial.AssetID);
            }
            return retList;
        }
        public EmMaterial AreaMaterial
        {
            get { return m_material; }
            set { m_material = value; }
        }

        // generate a face for drawing   
        public List<BrushData> GetBrushDatas(Floor floor)
        {
            return CreateBrushData(floor);
        }

        /// <summary>
        /// Each contour is made clockwise and split into convex pieces, and each piece becomes one
        /// brush. Outer contours give Add brushes only when there is no tile zone, and holes always
        /// give Subtract brushes. Every hole brush comes after all outer brushes in the returned
        /// list.
        /// </summary>
        protected List<BrushData> CreateBrushData(Floor floor)
        {
            List<BrushData> tBrushList = new List<BrushData>();

            List<BrushData> tAdd = new List<BrushData>();
            List<BrushData> tSub = new List<BrushData>();

            // Works on the stored polygon rather than a copy, so reversed contours are written
            // back into the area's own shape.
            Polygon poly = m_InnerPoly;
            for (int i = 0; i < poly.NofContours; ++i)
            {
                if (CGMath.IsPolygonInClockOrder(poly.Contour[i].ToPoints().ToList()) == false)
                {
                    poly.Contour[i].Reverse();
                }

                BrushData areaBrush = null;
                Vector2[] points = poly.Contour[i].ToPoints();
                List<List<Vector2>> partitionConvexPoly = new List<List<Vector2>>();
                CGMath.Polygon2Convex(points.ToList(), ref partitionConvexPoly);
                if (poly.ContourIsHole[i] == false)
                {
                    for (int j = 0; j < partitionConvexPoly.Count; ++j)
                    {
                        CreateBrushes(floor, partitionConvexPoly[j], TileZone == null, out areaBrush);
                        tAdd.Add(areaBrush);
                    }
                }
                else
                {
                    for (int j = 0; j < partitionConvexPoly.Count; ++j)
                    {
                        CreateBrushes(floor, partitionConvexPoly[j], false, out areaBrush);
                        tSub.Add(areaBrush);
                    }
                }
            }
            tBrushList.AddRange(tAdd);
            tBrushList.AddRange(tSub);
            return tBrushList;
        }

        /// <summary>
        /// Lifts the convex piece to the floor's start height and fills in a brush of the slab
        /// thickness. The UV direction is rotated by UvRotateQua, and the base includes the
        /// offsets.
        /// </summary>
        protected void CreateBrushes(Floor floor, List<Vector2> convexPoly, bool bAdd, out BrushData areaBrush)
        {
            Vector3[] topPoints = new Vector3[convexPoly.Count];
            for (int j = 0; j < convexPoly.Count; ++j)
            {
                topPoints[j] = CGMath.Vector2ToVector3(convexPoly[j], floor.GetStartHeight());
            }
            areaBrush = new BrushData();
            areaBrush.m_objOwner = this;
            areaBrush.m_eFlag = BrushFlag.Area;
            CSGMode eCsgMode = bAdd ? CSGMode.Add : CSGMode.Subtract;
            areaBrush.m_eCsgMode = eCsgMode;
            areaBrush.m_FacePoints = topPoints.ToList();
            areaBrush.m_fThickness = this.m_fThinkness;
            areaBrush.name = bAdd ? "area_add" : "area_sub";
            areaBrush.m_Material = AreaMaterial;
            // The CSG side calls back here for each polygon it creates, so the top faces can be
            // traced to this area.
            areaBrush.m_cbOnCreate = this.OnPolygonCreate;

            areaBrush.m_vV = UvRotateQua * this.m_V;
            areaBrush.m_vBase = CGMath.Vector2ToVector3(UvBase, 0f);
            areaBrush.m_uvQua = Quaternion.identity;
            areaBrush.m_bUseUV = true;
            areaBrush.m_uvScale = new Vector2(m_UScale, m_VScale);
        }

        /// <summary>
        /// For Add brushes, an upward-facing polygon from a brush whose name contains "area" is
        /// tagged Area, and tagged polygons report this area as their owner. All other polygons
        /// return null.
        /// </summary>
        private LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon)
        {
            if (inst.m_eCsgMode == CSGMode.Add)
            {
                if (CGMath.IsZeroVector(polygon.GetNormal() - Vector3.up, 0.0001f) && inst.name.Contains("area"))
                {
                    polygon.PolyFlag = PolygonFlag.Area;
                }
                if (polygon.PolyFlag == PolygonFlag.Area)
                {
                    return this;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes type and name, then a Shape node with the UV parameters, the top material and the
        /// vertices. The vertices come from the ring, not the clipped polygon, so cuts are not
        /// stored.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateNode(doc, parent, "type", StaticFuncs.GetPureTypeName(this.GetType()));
            XmlWrapper.CreateNode(doc, parent, "name", AreaName);
            XmlNode Shape = doc.CreateNode(XmlNodeType.Element, "Shape", null);
            XmlWrapper.CreateAttribute(doc, Shape, "type", "VertexList");
            parent.AppendChild(Shape);

            XmlWrapper.CreateNode(doc, Shape, "Thickness", Thinkness.ToString());
            XmlWrapper.CreateNode(doc, Shape, "UOffset", UOffset.ToString());
            XmlWrapper.CreateNode(doc, Shape, "VOffset", VOffset.ToString());
            XmlWrapper.CreateNode(doc, Shape, "UScale", UScale.ToString());
            XmlWrapper.CreateNode(doc, Shape, "VScale", VScale.ToString());
            XmlWrapper.CreateNode(doc, Shape, "Angle", Angle.ToString());
            XmlWrapper.CreateRotationNode(doc, Shape, "UvRotateQua", UvRotateQua);
            XmlWrapper.CreateNode(doc, Shape, "IsCorner", IsCorner.ToString());
            XmlWrapper.CreateVector2Node(doc, Shape, "UvBase", m_uvBase);
            XmlWrapper.CreateVector3Node(doc, Shape, "V", m_V);

            XmlNode mats = doc.CreateNode(XmlNodeType.Element, "Materials", null);
            Shape.AppendChild(mats);

            XmlNode top = doc.CreateNode(XmlNodeType.Element, "TopFace", null);
            mats.AppendChild(top);
            XmlNode Material = doc.CreateNode(XmlNodeType.Element, "Material", null);
            top.AppendChild(Material);
            AreaMaterial.SerializeOut(doc, Material);

            XmlNode vertexList = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
            Shape.AppendChild(vertexList);
            List<OperationVertex> list = m_ReleatedRing.GetVertexArray();
            int nSize = list.Count;
            for (int i = 0; i < nSize; ++i)
            {
                XmlNode vertex = doc.CreateNode(XmlNodeType.Element, "Vertex", null);
                vertexList.AppendChild(vertex);
                XmlWrapper.CreateNode(doc, vertex, "x", (list[i].GetVector().x).ToString());
                XmlWrapper.CreateNode(doc, vertex, "y", (list[i].GetVector().y).ToString());
            }

            // Each save creates a new GUID and registers copies of the tile data and layout under
            // it with TileDataManager; the XML holds only the GUID.
            if (TileZone != null)
            {
                // 生成序列化所需GUID
                TileDataPackGuid = System.Guid.NewGuid().ToString();
                XmlWrapper.CreateNode(doc, Shape, "TileDataPackGuid", TileDataPackGuid);
                // 临时保存TileData
                Sington<TileDataManager>.Instance().AddSaveTileDataPack(TileDataPackGuid,
                    new TileDataPack()
                    {
                        TileData = m_tileZone.TileData.Copy(),
                        LayoutData = TileLayoutData.Copy(),
                    });
            }
        }
        /// <summary>
        /// Reads the fields in a fixed order. A vertex missing x or y makes it return false after
        /// the earlier fields have already been applied.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            AreaName = XmlWrapper.GetNodeValue(parent, "name");
            XmlNode shape = parent.SelectSingleNode("Shape");
            if (null != shape)
            {
                XmlNode mats = shape.SelectSingleNode("Materials");
                if (null != mats)
                {
                    XmlNode top = mats.SelectSingleNode("TopFace");
                    if (null != top)
                    {
                        XmlWrapper.GetMaterial(top, "Material", out m_material);
                        if (m_material.IsEmpty())
                            ChangeMaterial(m_material);
                    }
                }

                Vector3 vV = Vector3.zero;
                if (XmlWrapper.GetVector3(shape, "V", out vV))
                {
                    m_V = vV;
                }

                float fTemp = 0f;
                if (!XmlWrapper.GetFloat(shape, "Thickness", out fTemp))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid Thinkness!");
                }
                // Thickness is clamped from below: a stored 0.001 loads as 0.002.
                float InvalidThickness = 0.002f;
                Thinkness = fTemp < InvalidThickness ? InvalidThickness : fTemp;

                fTemp = 0f;
                if (!XmlWrapper.GetFloat(shape, "UOffset", out fTemp))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid UOffset!");
                }
                UOffset = fTemp;

                fTemp = 0f;
                if (!XmlWrapper.GetFloat(shape, "VOffset", out fTemp))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid VOffset!");
                }
                VOffset = fTemp;

                fTemp = 1f;
                if (!XmlWrapper.GetFloat(shape, "UScale", out fTemp))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid UScale!");
                }
                UScale = fTemp;

                fTemp = 1f;
                if (!XmlWrapper.GetFloat(shape, "VScale", out fTemp))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid UScale!");
                }
                VScale = fTemp;

                fTemp = 0f;
                if (!XmlWrapper.GetFloat(shape, "Angle", out fTemp))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid Angle!");
                }
                // Setting Angle also rebuilds UvRotateQua; the stored quaternion read next
                // overwrites that result, so the saved rotation wins.
                Angle = fTemp;

                Quaternion uvRotate = Quaternion.identity;
                if (!XmlWrapper.GetRotation(shape, "UvRotateQua", out uvRotate))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid UvRotateQua!");
                }
                UvRotateQua = uvRotate;

                string tIsCornerStr = XmlWrapper.GetNodeValue(shape, "IsCorner");
                if (string.IsNullOrEmpty(tIsCornerStr))
                {
                    IsCorner = false;
                }
                else
                {
                    // bool.Parse throws on text other than True or False, in any casing.
                    IsCorner = bool.Parse(tIsCornerStr);
                }

                XmlNode vertexList = shape.SelectSingleNode("VertexList");
                if (null != vertexList)
                {
                    XmlNodeList nodes = vertexList.SelectNodes("Vertex");
                    List<Vector2> vecList = new List<Vector2>();
                    bool bSucceed = true;
                    if (null != nodes)
                    {
                        foreach (XmlNode node in nodes)
                        {
                            string strX = XmlWrapper.GetNodeValue(node, "x");
                            string strY = XmlWrapper.GetNodeValue(node, "y");
                            if (strX != "" && strY != "")
                            {
                                vecList.Add(new Vector2(float.Parse(strX), float.Parse(strY)));
                            }
                            else
                            {
                                bSucceed = false;
                                Debug.LogWarning("[Area.SerializeIn] Invalid operation point.");
                                break;
                            }
                        }
                    }
                    if (false == bSucceed)
                    {
                        return false;
                    }
                    // The saved points are added as one polygon, and Init runs for each valid
                    // closed ring found. With several rings the last one defines the area.
                    m_layer.PointTolerance = 0;
                    m_layer.AddPolygon(vecList, 0, false);
                    List<Ring> listRing = m_layer.GetLayerClosedRingList();
                    for (int i = 0; i < listRing.Count; ++i)
                    {
                        if (listRing[i].IsValid())
                        {
                            Init(listRing[i]);
                            listRing[i].MarkDirty();
                        }
                    }
                }

                // Files that carry a tile pack GUID only record it here. Older files with a
                // TileInfoId instead build style info and an optional layout, then start a
                // coroutine that initializes the model.
                var tileDataPackGuid = XmlWrapper.GetNodeValue(shape, "TileDataPackGuid");
                if (!string.IsNullOrEmpty(tileDataPackGuid))
                {
                    TileDataPackGuid = tileDataPackGuid;
                }
                else
                {
                    //兼容之前版本
                    string tTileInfoId = XmlWrapper.GetNodeValue(shape, "TileInfoId");
                    if (!string.IsNullOrEmpty(tTileInfoId))
                    {
                        if (StyleInfo == null)
                            StyleInfo = new TileStyleInfo();
                        StyleInfo.Guid = tTileInfoId;
                        string layOutData = XmlWrapper.GetNodeValue(shape, "LayOutData");
                        if (!string.IsNullOrEmpty(layOutData))
                            TileLayoutData = LayoutData.DeSerialize(layOutData);
                        StartCoroutine(Sington<AreaOperation>.Instance().InitializeModel(this));
                    }
                }

                // Read after Init because Init resets the anchor to the box centre; reading it
                // earlier would be overwritten.
                Vector2 vUvBase = Vector2.zero;
                if (XmlWrapper.GetVector2(shape, "UvBase", out vUvBase))
                {
                    m_uvBase = vUvBase;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the tile zone on the outer contour of the current polygon, keeping the current
        /// tile data and the old zone's layout. The arguments read m_tileZone before it is
        /// replaced.
        /// </summary>
        public void RefreshTileZone()
        {
            if (m_tileZone != null)
            {
                //瓷砖数据结构
                m_tileZone.ClearTiles();
                m_tileZone = Sington<TileMgr>.Instance().CreateTileZone(GetInnerPolygon().GetContour(0).ToList(), this.TileData, m_tileZone.LayoutData);
                Sington<TileMgr>.Instance().RebuildTileZoneStructure();
            }
        }

        /// <summary>
        /// Hands the zone to TileMgr and rebuilds only the 3D objects.
        /// </summary>
        public void RebuildTileZoneObj()
        {
            Sington<TileMgr>.Instance().SetTileZone(m_tileZone);
            Sington<TileMgr>.Instance().RebuildTileZoneU3DObj(this);
        }

        /// <summary>
        /// Rebuilds the tile structure, and the 3D objects only when asked.
        /// </summary>
        public void RefreshTileZoneObj(bool bRebuild3D)
        {
            Sington<TileMgr>.Instance().SetTileZone(m_tileZone);
            Sington<TileMgr>.Instance().RebuildTileZoneStructure();
            if (bRebuild3D)
            {
                Sington<TileMgr>.Instance().RebuildTileZoneU3DObj(this);
            }
        }

        /// <summary>
        /// Stores the new material in the slot at index, which must be in range, then loads it
        /// asynchronously. The index is passed through as the callback data.
        /// </summary>
        public bool ChangeTileMaterial(EmMaterial mat, int index)
        {
            if (mat == null || m_tileZone == null)
            {
                Debug.LogError("[Area.ChangeMaterial] can't change material. because of mat or tilezone is null");
                return false;
            }
            var matInfo = m_tileZone.TileData.MatData.MatInfos[index];
            matInfo.Guid = mat.AssetID;
            matInfo.Material = mat;
            Sington<MaterialManager>.Instance().AsyncLoadMaterial(mat, this as ICoroutineTool,
                ChangeTileMaterialPure, index);
            return true;
        }

        /// <summary>
        /// An empty material stops here without counting. Otherwise, once as many loads have
        /// finished as there are material slots, the zone is rebuilt and the counter resets. With
        /// three slots, the third callback triggers the rebuild.
        /// </summary>
        protected void ChangeTileMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty())
            {
                Debug.LogError("[Area.ChangeMaterial] can't change tilezone's material, because of material is empty or default!");
                return;
            }

            m_AutoChangeMatCnt++;
            if (m_AutoChangeMatCnt >= m_tileZone.TileData.MatData.MatInfos.Count)
            {
                RefreshTileZone();
                RebuildTileZoneObj();
                m_AutoChangeMatCnt = 0;
            }

            MainGameLoop.Get().UpdateMapTexture();
        }

        /// <summary>
        /// Assigns the material immediately and keeps the previous one so that ChangeMaterialPure
        /// can restore it. PolygonFlag.Area is passed as the data, so only area faces are affected.
        /// </summary>
        public override bool ChangeMaterial(EmMaterial mat, object data = null)
        {
            m_oldAreaMaterial = AreaMaterial;
            AreaMaterial = mat;
            return base.ChangeMaterial(mat, PolygonFlag.Area);
        }

        /// <summary>
        /// Runs once the material has loaded. An empty material reverts to the kept one. The data,
        /// either a FlagPolygon or a PolygonFlag, picks which faces of the house CSG model get the
        /// material; with other data it returns and leaves the new material assigned.
        /// </summary>
        protected override void ChangeMaterialPure(EmMaterial mat, object data = null)
        {
            if (mat.IsEmpty())
            {
                AreaMaterial = m_oldAreaMaterial;
                m_oldAreaMaterial = null;
                return;
            }
            PolygonFlag polyFlag;
            var poly = data as FlagPolygon;
            if (poly != null)
            {
                polyFlag = poly.PolyFlag;
            }
            else if (data is PolygonFlag)
            {
                polyFlag = (PolygonFlag)data;
            }
            else
            {
                return;
            }
            m_oldAreaMaterial = null;
            CsgModelFactory.Get("HouseBsp").ChangeMaterial(this, polyFlag, mat);
            Sington<House>.Instance().MarkDirty(true);

            MainGameLoop.Get().UpdateMapTexture();
        }

        /// <summary>
        /// Keeps the tile height as the slab thickness before dropping the zone.
        /// </summary>
        public void ClearTileZone()
        {
            if (m_tileZone != null)
            {
                Thinkness = m_tileZone.TileData.SideData.Height;
                m_tileZone.ClearTiles();
                m_tileZone = null;
            }
        }
    }

    /// <summary>
    /// Per-face settings: material, normal, whether it is mapped, and whether a skirting line may
    /// be generated.
    /// </summary>
    public class FaceInfo
    {
        public Room m_Owner;

        /// <summary>
        /// Reads false whenever the face has no owner room, whatever value was stored.
        /// </summary>
        public bool AllowCreateSkirtingLine
        {
            get { return m_Owner != null && m_bAllowCreateSkirtingLine; }
            set { m_bAllowCreateSkirtingLine = value; }
        }
        private bool m_bAllowCreateSkirtingLine = true;

        public EmMaterial m_Material;
        public bool m_bMapped;

        public Vector3 m_vNormal = Vector3.zero;

        /// <summary>
        /// The Exist value goes through bool.Parse, which throws on anything other than True or
        /// False.
        /// </summary>
        public void SerializeIn(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.GetVector3(parent, "Normal", out m_vNormal);
            XmlWrapper.GetMaterial(parent, "Material", out m_Material);

            XmlNode temp = parent.SelectSingleNode("Skirtingline");
            if (null != temp)
            {
                string tDeleted = XmlWrapper.GetNodeValue(temp, "Exist");
                AllowCreateSkirtingLine = bool.Parse(tDeleted);
            }
        }

        /// <summary>
        /// Writes the getter's value, so a face without an owner saves Exist as False.
        /// </summary>
        public void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateVector3Node(doc, parent, "Normal", m_vNormal);
            XmlWrapper.CreateMaterialNode(doc, parent, "Material", m_Material);
            XmlNode temp = XmlWrapper.CreateSubNode(doc, parent, "Skirtingline");
            XmlWrapper.CreateNode(doc, temp, "Exist", AllowCreateSkirtingLine.ToString());
        }
    }

    /// <summary>
    /// Carries a message describing why loading a floor failed.
    /// </summary>
    public class LoadFloorException : Exception
    {
        public LoadFloorException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Carries no data; observers learn only that the event occurred.
    /// </summary>
    public class FloorHeightIsSetEvent : ObservedEvent
    {

    }
}
