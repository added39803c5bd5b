/*
 * Holds one tiled region of a wall face: its outline with holes (m_InnerPoly), its tile settings
 * (TileData) and its layout (LayoutData), which TileMgr turns into a TileZone. Edits go through
 * RefreshTileZone, which drops the old zone, builds a new one from the outline, cuts the holes out
 * and rebuilds the zone structure. RequestRebuildTileZoneObj then builds the mesh once every
 * material slot has a material, and stands the mesh up along the base segment. Materials load
 * asynchronously through MaterialManager, and their callbacks trigger the refresh; when several
 * slots load together, m_AutoChangeMatCnt counts them. On load, SerializeIn reads the outline
 * before the tile data pack, so any refresh it triggers already sees the holes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using MinoLix.Game.HouseManager;
using PritaDex.OM.GPCWrapper;
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.TileSpace;
using MinoLix.DataMgr;
using MinoLix.StatMgr;

namespace MinoLix.WallFace
{
    /// <summary>
    /// 艺术墙内部区域
    /// </summary>
    public class WallFaceArea : BaseArea
    {
        /// <summary>
        /// The wall segment the region stands on; its start, direction and normal place and orient
        /// the tile mesh and the face plane.
        /// </summary>
        private Segment2D m_baseSeg;
        private TileData m_tileData;
        private LayoutData m_layoutData;
        private MinoLix.TileSpace.TileZone m_tileZone;
        /// <summary>
        /// Set by SerializeIn when the file is not a temp XML; the first full material refresh
        /// after loading then also requests the mesh rebuild and clears this flag.
        /// </summary>
        private bool m_bAutoCreateObjInLoadHpack = false;
        /// <summary>
        /// Counts material slots that are ready during a batch load started by InitTileDataMats; it
        /// is reset to zero after the refresh it triggers.
        /// </summary>
        private int m_AutoChangeMatCnt = 0;

        // 构造
        public WallFaceArea(Segment2D baseSeg)
        {
            m_baseSeg = baseSeg;
        }

        // 基础线段
        public Segment2D BaseSeg
        {
            get { return m_baseSeg; }
        }

        // 贴图数据
        public MinoLix.TileSpace.TileData TileData
        {
            get { return m_tileData; }
            set { m_tileData = value; }
        }

        // 布局数据
        public MinoLix.TileSpace.LayoutData LayoutData
        {
            get 
            {
                // Created on first read, so callers such as Alignment and Offset can write into it
                // before any layout was assigned.
                if (m_layoutData == null)
                {
                    m_layoutData = new MinoLix.TileSpace.LayoutData();
                }
                return m_layoutData;
            }
            set { m_layoutData = value; }
        }

        // 铺砖区
        public TileZone TileZone
        {
            get { return m_tileZone; }
            set { m_tileZone = value; }
        }

        public bool CanCreateTileZone
        {
            // Because the LayoutData getter creates a layout when none is set, this is in effect a
            // check that TileData is assigned.
            get { return TileData != null && LayoutData != null; }
        }

        /// <summary>
        /// 对齐方式
        /// </summary>
        public AreaAlignment Alignment
        {
            get
            {
                return LayoutData.Alignment;
            }
            set
            {
                LayoutData.Alignment = value;
            }
        }

        /// <summary>
        /// 旋转角度
        /// </summary>
        public float RotateAngle
        {
            get
            {
                return LayoutData.RotationAngle;
            }
            set
            {
                LayoutData.RotationAngle = value;
            }
        }

        /// <summary>
        /// 厚度
        /// </summary>
        public float Thinkness
        {
            // This and the other TileData-backed properties below dereference TileData, so they
            // require it to be assigned first.
            get { return TileData.SideData.Height; }
            set { TileData.SideData.Height = value; }
        }

        /// <summary>
        /// 缝隙颜色
        /// </summary>
        public UnityEngine.Color GapColor
        {
            get { return TileData.GapData.Color; }
            set { TileData.GapData.Color = value; }
        }

        /// <summary>
        /// 缝隙宽度
        /// </summary>
        public float GapWidth
        {
            get { return TileData.GapData.Width; }
            set { TileData.GapData.Width = value; }
        }

        /// <summary>
        /// 偏移
        /// </summary>
        public Vector2 Offset
        {
            get { return LayoutData.Offset; }
            set { LayoutData.Offset = value; }
        }

        /// <summary>
        /// U轴比例
        /// </summary>
        public float UScale
        {
            get { return TileData.XScale; }
            set { TileData.XScale = value; }
        }

        /// <summary>
        /// V轴比例
        /// </summary>
        public float VScale
        {
            get { return TileData.YScale; }
            set { TileData.YScale = value; }
        }

        /// <summary>
        /// 设置开洞多边形
        /// </summary>
        /// <param name="polygon"></param>
        public void SetInnerPolygon(Polygon polygon)
        {
            // Each contour is made clockwise: contours already clockwise are kept, and the others
            // are reversed and written back into the passed polygon, so the caller's object is
            // changed too.
            for (int i = 0; i < polygon.NofContours; i++)
            {
                List<UnityEngine.Vector2> points = polygon.Contour[i].ToPoints().ToList();
                if (!CGMath.IsPolygonInClockOrder(points))
                {
                    points.Reverse();
                    polygon.Contour[i] = new VertexList(points.ToArray());
                }
            }

            // Stores the caller's polygon itself; holes added later by AddHoleContour go into it.
            m_InnerPoly = polygon;
        }

        /// <summary>
        /// 添加洞轮廓
        /// </summary>
        /// <param name="holeContour"></param>
        public void AddHoleContour(VertexList holeContour)
        {
            // Applies the same clockwise normalisation as SetInnerPolygon to this one contour;
            // m_InnerPoly must already be set by SetInnerPolygon or SerializeInPolygon.
            List<UnityEngine.Vector2> points = holeContour.ToPoints().ToList();
            if (!CGMath.IsPolygonInClockOrder(points))
            {
                points.Reverse();
                holeContour = new VertexList(points.ToArray());
            }

            m_InnerPoly.AddContour(holeContour, true);
        }

        /// <summary>
        /// 获取法线
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3 GetNormal()
        {
            return m_baseSeg.GetNormal().Vector2ToVector3();
        }

        /// <summary>
        /// 删除逻辑对象
        /// </summary>
        public override void DeleteMe()
        {
            // Releases the tiles after the base deletion; ClearTileZone checks for null, so this
            // also works for regions that never built a zone.
            base.DeleteMe();
            ClearTileZone();
        }

        public List<string> GetMatGuids()
        {
            List<string> guids = new List<string>();
            // Guids are reported only while a zone exists; with no zone the list is empty even if
            // TileData holds materials.
            if (TileZone != null)
            {
                guids = TileData.MatData.GetGuids();
            }
            return guids;
        }
        #region 贴图区域

        /// <summary>
        /// 创建TileZone
        /// </summary>
        public void CreateTileZone()
        {
            // Builds the zone from the region's points and the current TileData and LayoutData;
            // holes are applied afterwards by ClipTileZoneHole, not here.
            TileZone = TileMgr.Instance().CreateTileZone(GetInnerPoints(), TileData, LayoutData);
        }

        /// <summary>
        /// 刷新铺砖区
        /// </summary>
        public void RefreshTileZone()
        {
            // Clearing first means a region that can no longer create a zone ends up with no zone
            // rather than a stale one.
            ClearTileZone();

            if (!CanCreateTileZone)
            {
                return;
            }

            CreateTileZone();
            // Must follow CreateTileZone, because it writes the hole list into the new zone's
            // LayoutData.
            ClipTileZoneHole();

            // The zone is handed to TileMgr as its current zone before the structure rebuild runs.
            TileMgr.Instance().SetTileZone(TileZone);
            TileMgr.Instance().RebuildTileZoneStructure(null, GpcOperation.Intersection);
        }

        /// <summary>
        /// 拷贝贴图区
        /// </summary>
        public void CopyTileZone(TileData tileData, LayoutData layoutData)
        {
            // The given objects are stored as they are; unlike the load path, no Copy() is taken.
            TileData = tileData;
            LayoutData = layoutData;

            // When any slot lacks a material, the loads started by InitTileDataMats also refresh
            // from their callbacks; RefreshTileZone below runs in either case.
            if (!IsTileDataMaterialsVaild())
            {
                InitTileDataMats();
            }

            RefreshTileZone();
        }

        /// <summary>
        /// 裁剪铺砖区的洞
        /// </summary>
        private void ClipTileZoneHole()
        {
            // A new dictionary is created on every call, so holes from an earlier refresh are not
            // carried over.
            TileZone.LayoutData.DicClipPolygon = new Dictionary<Polygon, GpcOperation>();
            // Contour 0 alone is the outline, so holes can exist only when there is more than one
            // contour.
            if (m_InnerPoly.NofContours > 1)
            {
                for (int i = 0; i < m_InnerPoly.NofContours; i++)
                {
                    if (m_InnerPoly.ContourIsHole[i])
                    {
                        UnityEngine.Vector2[] points = m_InnerPoly.GetContour(i);
                        //反着
                        Polygon clipPoly = new Polygon();
                        // Each hole becomes its own polygon added as a solid contour, so the
                        // Difference operation removes its area from the tiles.
                        clipPoly.AddContour(new VertexList(points), false);
                        TileZone.LayoutData.DicClipPolygon.Add(clipPoly, GpcOperation.Difference);
                    }
                }
            }
        }

        /// <summary>
        /// 请求重建铺砖区模型
        /// </summary>
        public void RequestRebuildTileZoneObj()
        {
            if (TileZone != null)
            {
                // The rebuild runs as a coroutine because materials may still be loading; with no
                // zone, nothing is started.
                StartCoroutine(OnRebuildTileZoneObj());
            }
        }

        /// <summary>
        /// 重建铺砖区模型回调
        /// </summary>
        /// <returns></returns>
        IEnumerator OnRebuildTileZoneObj()
        {
            // Polls once per frame until every material slot is ready or 3 seconds of frame time
            // pass; at 60 frames a second that is about 180 checks. If the limit is reached, the
            // mesh is not rebuilt and nothing is reported.
            float limitTime = 3.0f;
            float timer = 0.0f;
            while (timer < limitTime)
            {
                timer += Time.deltaTime;
                if (IsTileDataMaterialsVaild())
                {
                    RebuildTileZoneObj();
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// 判断贴图纹理是否都设置了
        /// </summary>
        /// <returns></returns>
        private bool IsTileDataMaterialsVaild()
        {
            // An empty slot list counts as valid. A slot fails when its material is null or
            // IsEmpty(), and the first failure ends the scan.
            bool bResult = true;
            List<MatData.MatInfo> matInfos = TileData.MatData.MatInfos;
            for (int i = 0; i < matInfos.Count; i++)
            {
                MatData.MatInfo info = matInfos[i];
                if (info.Material == null || info.Material.IsEmpty())
                {
                    bResult = false;
                    break;
                }
            }
            return bResult;
        }

        /// <summary>
        /// 重建铺砖区模型
        /// </summary>
        private void RebuildTileZoneObj()
        {
            // Sets this zone as TileMgr's current zone before building, as RefreshTileZone does
            // before its structure rebuild.
            TileMgr.Instance().SetTileZone(TileZone);
            TileMgr.Instance().RebuildTileZoneU3DObj(this);
            // The mesh is stood up and its shadow casting turned off only when the build produced
            // an object.
            if (TileZone.U3DObject != null)
            {
                TurnTileZoneObjToWall();
                TileZone.CastShadow(false);
            }
        }

        /// <summary>
        /// 删除碰撞体
        /// </summary>
        private void CloseCollider()
        {
            // Disables, rather than destroys, every MeshCollider under the mesh;
            // TileZone.U3DObject must exist.
            MeshCollider[] cs = TileZone.U3DObject.GetComponentsInChildren<MeshCollider>();
            foreach (MeshCollider cc in cs)
            {
                cc.enabled = false;
            }
        }

        /// <summary>
        /// 将铺砖区物体垂直立起来
        /// </summary>
        private void TurnTileZoneObjToWall()
        {
            UnityEngine.Vector3 start = m_baseSeg.m_vStart.Vector2ToVector3();
            UnityEngine.Vector3 dir = m_baseSeg.Direction().Vector2ToVector3().normalized;
            // Read before position is overwritten: this is the mesh's offset in the flat layout,
            // which is rotated below and added back.
            UnityEngine.Vector3 centerPos = TileZone.U3DObject.transform.localPosition;

            TileZone.U3DObject.transform.position = start;

            // alphaRot turns +X onto the segment direction; betaRot then turns -90 degrees about
            // that direction, lifting the flat layout onto the wall plane.
            Quaternion alphaRot = Quaternion.FromToRotation(Vector3.right, dir);
            Quaternion betaRot = Quaternion.AngleAxis(-90, dir);

            Matrix4x4 alphaMat = default(Matrix4x4);
            alphaMat.SetTRS(Vector3.zero, alphaRot, Vector3.one);

            Matrix4x4 betaMat = default(Matrix4x4);
            betaMat.SetTRS(Vector3.zero, betaRot, Vector3.one);

            // Applies the same two rotations to the offset, alpha first. For a segment along +X,
            // alpha is the identity and beta maps a flat offset (2, 0, 1) to (2, 1, 0), so depth
            // in the layout becomes height on the wall.
            centerPos = betaMat.MultiplyPoint(alphaMat.MultiplyPoint(centerPos));


            // betaRot * alphaRot applies alpha first, matching the offset above, and keeps any
            // rotation the object already had.
            TileZone.U3DObject.transform.rotation = betaRot * alphaRot * TileZone.U3DObject.transform.rotation;
            // The final position is the segment start plus the rotated offset.
            TileZone.U3DObject.transform.position = TileZone.U3DObject.transform.position + centerPos;
        }

        /// <summary>
        /// 设置Material对象
        /// </summary>
        /// <param name="mat"></param>
        /// <param name="index"></param>
        public bool ChangeTileMaterial(EmMaterial mat, int index)
        {
            // A null material is rejected with a logged error and a false result; index must be a
            // valid slot of MatData.MatInfos.
            if (mat == null)
            {
                Debug.LogError("[Area.ChangeMaterial] can't change material. because of mat or tilezone is null");
                return false;
            }

            // The slot takes the new guid and material before the asynchronous load;
            // ChangeTileMaterialPure then counts that load toward the batch refresh.
            MatData.MatInfo matInfo = TileData.MatData.MatInfos[index];
            matInfo.Guid = mat.AssetID;
            matInfo.Material = mat;
            MaterialManager.Instance().AsyncLoadMaterial(mat, this, ChangeTileMaterialPure, index);
            return true;
        }

        /// <summary>
        /// 设置Material对象回调
        /// </summary>
        /// <param name="mat"></param>
        /// <param name="data"></param>
        protected void ChangeTileMaterialPure(EmMaterial mat, object data)
        {
            // 贴图缺失是不更新
            if (mat.IsEmpty())
            {
                Debug.LogError("[Area.ChangeMaterial] can't change tilezone's material, because of material is empty or default!");
                return;
            }

            // Refreshes only once successful loads, plus the slots InitTileDataMats skipped for a
            // short guid, reach the slot count; empty materials never count, so one failed load
            // can keep the refresh from happening.
            m_AutoChangeMatCnt++;
            if (m_AutoChangeMatCnt >= TileData.MatData.MatInfos.Count)
            {
                RefreshTileZone();
                // After a file load, the first complete batch also requests the mesh rebuild,
                // once.
                if (m_bAutoCreateObjInLoadHpack)
                {
                    RequestRebuildTileZoneObj();
                    m_bAutoCreateObjInLoadHpack = false;
                }
                // Reset so that the next batch load counts from zero.
                m_AutoChangeMatCnt = 0;
            }
        }

        /// <summary>
        /// 除了设置TileZone的材质外,还会设置Tiledata默认的材质
        /// 贴图材质设置，不能有空指针设置，容错处理
        /// </summary>
        public bool ChangeTileDataMaterial(EmMaterial mat, int index)
        {
            // Unlike ChangeTileMaterial, this keeps the current material object, replacing only
            // the guid until the load finishes.
            if (mat == null)
            {
                Debug.LogError("[Area.ChangeMaterial] can't change material. because of mat or tilezone is null");
                return false;
            }

            MatData.MatInfo matInfo = TileData.MatData.MatInfos[index];
            MatData.MatInfo newMatInfo = new MatData.MatInfo
            {
                Material = matInfo.Material,
                Guid = mat.AssetID
            };
            TileData.MatData.MatInfos[index] = newMatInfo;
            // Unlike ChangeTileMaterial, this callback refreshes on every load and does not use
            // m_AutoChangeMatCnt.
            MaterialManager.Instance().AsyncLoadMaterial(mat, this, ChangeTileDataMaterialPure, index);
            return true;
        }

        /// <summary>
        /// 设置Material对象回调
        /// </summary>
        /// <param name="mat"></param>
        /// <param name="data"></param>
        protected void ChangeTileDataMaterialPure(EmMaterial mat, object data)
        {
            //加载贴图材质的容错处理增加判断
            if (mat.IsEmpty())
            {
                Debug.LogError("[Area.ChangeMaterial] can't change tilezone's material, because of material is empty or default!");
                return;
            }

            // data is the slot index passed to AsyncLoadMaterial; it is unboxed here to find the
            // slot the loaded material belongs to.
            int index = (int)data;
            MatData.MatInfo matInfo = TileData.MatData.MatInfos[index];
            matInfo.Guid = mat.AssetID;
            matInfo.Material = mat;

            // Every successful load rebuilds the zone, so n slots loading cause up to n refreshes.
            RefreshTileZone();
        }

        /// <summary>
        /// 清空TileZone
        /// </summary>
        public void ClearTileZone()
        {
            if (TileZone != null)
            {
                // The tiles are cleared before the reference is dropped; a later CreateTileZone
                // makes a new zone.
                TileZone.ClearTiles();
                TileZone = null;
            }
        }

        /// <summary>
        /// 初始化TileData的材质
        /// </summary>
        private void InitTileDataMats()
        {
            // Which loading path runs depends on whether the wall-face tool state is the current
            // state.
            var curState = StateMgr.Instance().GetCurState();
            bool isWallFaceToolState = curState is WallFaceToolEnterState;

            var matInfos = TileData.MatData.MatInfos;
            if (!isWallFaceToolState)
            {
                // Outside that state, slots whose guid is shorter than 5 characters are never
                // loaded, so they count as ready at once; inside it, ChangeTileDataMaterial
                // refreshes per load and nothing is counted.
                m_AutoChangeMatCnt += matInfos.Count(info => info.Guid.Length < 5);
            }
            for (int i = 0; i < matInfos.Count; i++)
            {
                // Only guids of 5 or more characters start a load.
                if (matInfos[i].Guid.Length >= 5)
                {
                    //如果Material为Empty，则对话框显示的“正在下载资源”, 如果为defaul或true则显示Material的名称
                    EmMaterial mat = new EmMaterial(matInfos[i].Guid);

                    //只有艺术墙状态进入wallface才出现这种情况
                    if (isWallFaceToolState)
                    {
                        ChangeTileDataMaterial(mat, i);
                    }
                    else
                    {
                        ChangeTileMaterial(mat, i);
                    }
                }
            }

            // Covers batches where the counter is already full here. For example, 3 slots all with
            // short guids push the counter to 3, which meets the count and refreshes here. With 4
            // slots and one short guid, the counter starts at 1 and the three load callbacks raise
            // it to 4.
            if (!isWallFaceToolState && matInfos.Count > 0 && m_AutoChangeMatCnt >= matInfos.Count)
            {
                RefreshTileZone();
                if (m_bAutoCreateObjInLoadHpack)
                {
                    RequestRebuildTileZoneObj();
                    m_bAutoCreateObjInLoadHpack = false;
                }
                m_AutoChangeMatCnt = 0;
            }
        }
        #endregion // 贴图区域

        #region xml 文件读取

        // 开始保存xml文件
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlNode areaNode = doc.CreateNode(XmlNodeType.Element, "WallFaceArea", null);
            parent.AppendChild(areaNode);
            // The area is written as a WallFaceArea element holding its outline and, when TileData
            // exists, only a TileDataPackGuid key; the tile data itself goes to TileDataManager
            // under that key.
            SerializeOutPolygon(doc, areaNode);
            SerializeOutTileDataPack(doc, areaNode);
        }

        // 开始读取xml文件
        public override bool SerializeIn(XmlDocument doc, XmlNode areaNode)
        {
            //只有艺术墙主线儿进入保存文件存在的材料才立即生成,子线儿进入时后续手动生成
            if (!WallFaceOperation.Instance().IsTempXml)
            {
                m_bAutoCreateObjInLoadHpack = true;
            }

            // The outline is read first because loading the tile data pack can refresh the zone,
            // and that refresh needs the region points and holes.
            SerializeInPolygon(doc, areaNode);
            SerializeInTileDataPack(doc, areaNode);
            return true;
        }

        /// <summary>
        /// 序列化TileDataPack
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeOutTileDataPack(XmlDocument doc, XmlNode parent)
        {
            if (!CanCreateTileZone)
            {
                return;
            }

            // A new key is made on every save. Copies of TileData and LayoutData are stored, so
            // later edits to the area leave the saved pack unchanged.
            string key = System.Guid.NewGuid().ToString();
            XmlWrapper.CreateNode(doc, parent, "TileDataPackGuid", key);

            TileDataPack pack = new TileDataPack()
            {
                TileData = TileData.Copy(),
                LayoutData = LayoutData.Copy()
            };
            TileDataManager.Instance().AddSaveTileDataPack(key, pack);
        }

        /// <summary>
        /// 序列化多边形
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeOutPolygon(XmlDocument doc, XmlNode parent)
        {
            // Writes a Polygon node with OuterPoly and HolePoly children. Each contour becomes a
            // VertexList of point nodes, filed under HolePoly or OuterPoly according to
            // ContourIsHole.
            XmlNode polygonNode = doc.CreateNode(XmlNodeType.Element, "Polygon", null); //多边形结点
            parent.AppendChild(polygonNode);

            XmlNode outerNode = doc.CreateNode(XmlNodeType.Element, "OuterPoly", null);
            polygonNode.AppendChild(outerNode);

            XmlNode holeNode = doc.CreateNode(XmlNodeType.Element, "HolePoly", null);
            polygonNode.AppendChild(holeNode);

            // 保存多边形轮廓信息
            for (int i = 0; i < m_InnerPoly.NofContours; i++)
            {
                bool isHole = m_InnerPoly.ContourIsHole[i];
                XmlNode vertexListNode = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
                if (isHole)
                {
                    holeNode.AppendChild(vertexListNode);
                }
                else
                {
                    outerNode.AppendChild(vertexListNode);
                }

                UnityEngine.Vector2[] vertices = m_InnerPoly.GetContour(i);
                for(int j = 0; j < vertices.Length; j++)
                {
                    XmlWrapper.CreateVector2Node(doc, vertexListNode, "point", vertices[j]);
                }
            }
        }

        /// <summary>
        /// 反序列化TileDataPack
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeInTileDataPack(XmlDocument doc, XmlNode parent)
        {
            string tileDataPackGuid = XmlWrapper.GetNodeValue(parent, "TileDataPackGuid");
            // A missing key or an unknown pack leaves TileData unset, so no zone is created for
            // this area.
            if (string.IsNullOrEmpty(tileDataPackGuid))
            {
                return;
            }

            TileDataPack pack = TileDataManager.Instance().GetTileDataPack(tileDataPackGuid);
            if (pack == null)
            {
                return;
            }

            // Copies are taken so this area shares no objects with the pack kept by
            // TileDataManager.
            TileData = pack.TileData.Copy();
            LayoutData = pack.LayoutData.Copy();

            // Runs before any refresh so that the tile parameters always have a type.
            InitTileDataParamsDataType();

            if (!IsTileDataMaterialsVaild())
            {
                // In this path the refresh, and the mesh rebuild driven by
                // m_bAutoCreateObjInLoadHpack, happen from the load callbacks.
                InitTileDataMats();
            }
            else
            {
                RefreshTileZone();

                // With all materials already present, the mesh is built immediately, but only for
                // a non-temp XML, the same condition that sets m_bAutoCreateObjInLoadHpack.
                if (!WallFaceOperation.Instance().IsTempXml)
                {
                    RebuildTileZoneObj();
                }
            }
        }

        /// <summary>
        /// 反序列化多边形
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeInPolygon(XmlDocument doc, XmlNode parent)
        {

            // The Polygon node, the OuterPoly node with its VertexList, and the HolePoly node must
            // all be present.
            XmlNode polygonNode = parent.SelectSingleNode("Polygon");

            List<Vector2> outerList = new List<Vector2>();
            XmlNode outNode = polygonNode.SelectSingleNode("OuterPoly");
            // Only the first VertexList under OuterPoly is read; it becomes contour 0, a non-hole
            // contour.
            XmlNode outListNode = outNode.SelectSingleNode("VertexList");
            XmlNodeList outPointNodes = outListNode.SelectNodes("point");
            for (int i = 0; i < outPointNodes.Count; i++)
            {
                Vector2 v = Vector2.zero;
                XmlWrapper.GetVector2(outPointNodes[i], out v);
                outerList.Add(v);
            }
            // A new polygon replaces any earlier outline.
            m_InnerPoly = new Polygon();
            m_InnerPoly.AddContour(new VertexList(outerList.ToArray()), false);

            XmlNode holeNode = polygonNode.SelectSingleNode("HolePoly");
            XmlNodeList holeListNode = holeNode.SelectNodes("VertexList");
            if (holeListNode != null)
            {
                for (int i = 0; i < holeListNode.Count; i++)
                {
                    List<Vector2> holeList = new List<Vector2>();

                    outPointNodes = holeListNode[i].SelectNodes("point");
                    for (int j = 0; j < outPointNodes.Count; j++)
                    {
                        Vector2 v = Vector2.zero;
                        XmlWrapper.GetVector2(outPointNodes[j], out v);
                        holeList.Add(v);
                    }

                    // Each VertexList under HolePoly is added as a hole contour, in file order.
                    m_InnerPoly.AddContour(new VertexList(holeList.ToArray()), true);
                }
            }
        }

        /// <summary>
        /// 初始化贴砖数据类型
        /// </summary>
        private void InitTileDataParamsDataType()
        {
            // A null or empty type is replaced by a fixed default type name.
            if (string.IsNullOrEmpty(TileData.TileParamsData.Type))
            {
                TileData.TileParamsData.Type = "lianxuzhipu";
            }
        }

        /// <summary>
        /// 获取面的平面
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Plane GetFacePlane()
        {
            UnityEngine.Vector3 normal = GetNormal();
            // The plane passes through the segment start pushed out along the normal by the tile
            // thickness, so it lies on the tile surface; TileData must be set.
            UnityEngine.Vector3 point = m_baseSeg.m_vStart.Vector2ToVector3() + normal * Thinkness;
            return new UnityEngine.Plane(normal, point);
        }
        #endregion
    }
}
