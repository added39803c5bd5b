/*
 * Builds an opening in a wall, or a filled block when marked convex, as a four-corner CSG brush
 * derived from the object's drag info. OnInstantiated registers the hole with its floor and calls
 * UpdateWithDragInfo. That method moves the hole to the wall of the attached segment when the two
 * differ, rebuilds the geometry through Init, notifies listeners and marks the house for
 * recreation. When the brush creates polygons, it calls back OnPolygonCreate, which tags each one
 * as bottom or side and picks the matching material. SerializeIn and SerializeOut read and write
 * the same XML nodes, and SerializeIn ends by running the same rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.DataMgr;
using MinoLix.OM;
using MinoLix.QM;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using Sellelia.SabreCSG;
using MinoLix.LogUtils;


namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Sent by SetConvex after the CSG mode has been switched and the brush rebuilt.
    /// </summary>
    public class WallHoleConvexChanged : ObservedEvent
    {

    }

    /// <summary>
    /// Its geometry lives in the drag info held in the spawn info's user data, so every rebuild
    /// starts from GetDragInfo.
    /// </summary>
    public class WallHole : Object3D, Draggable2DItem
    {


        /// <summary>
        /// Copied from the drag info in InitBelongInfo, and written back as the y of Location in
        /// SerializeOut.
        /// </summary>
        protected float m_fBaseHeight = 0.0f;

        /// <summary>
        /// Side-face material. OnPolygonCreate applies it to every polygon whose normal does not
        /// point straight up.
        /// </summary>
        protected EmMaterial m_Material = DefaultProperty.WALL_MATERIAL;
        /// <summary>
        /// Applied to the upward-facing polygons that OnPolygonCreate tags as WallHoleBottom.
        /// </summary>
        protected EmMaterial m_BottomMaterial = DefaultProperty.WALL_MATERIAL;

        /// <summary>
        /// A horizontal direction. It offsets the face off the wall centre and sets the rotation in
        /// SetTransform.
        /// </summary>
        protected Vector2 m_vNormal = Vector2.zero;
        //BrushData
        protected BrushData m_WallHole = null;

        /// <summary>
        /// End points of the attached segment, or zero vectors when there is none; m_fRatio is
        /// measured along them.
        /// </summary>
        protected Vector2 m_vBelongStart = Vector2.zero;
        protected Vector2 m_vBelongEnd = Vector2.zero;
        /// <summary>
        /// Distance from the segment start to the drag position, divided by the segment length.
        /// </summary>
        protected float m_fRatio = 0.0f;

        /// <summary>
        /// Chooses between adding and subtracting the brush, and changes how the brush thickness is
        /// signed.
        /// </summary>
        protected bool m_bConvex = false;

        public float GetRatio()
        {
            return m_fRatio;
        }

        public void SetRatio(float val)
        {
            m_fRatio = val;
        }

        public WinDoor.Drag2DInfo GetDragInfo()
        {
            // The as cast yields null when the user data is not a Drag2DInfo; several callers
            // check for that.
            return m_SpawnInfo.GetUserData() as WinDoor.Drag2DInfo;
        }

        public BrushData GetBrushData()
        {
            return m_WallHole;
        }


        public Vector2 GetBelongStart()
        {
            return m_vBelongStart;
        }

        public Vector2 GetBelongEnd()
        {
            return m_vBelongEnd;
        }

        public float GetBaseHeight()
        {
            return m_fBaseHeight;
        }

        public void SetBaseHeight(float value)
        {
            m_fBaseHeight = value;
        }

        //墙上的孔的尺寸和功能的初始化
        protected virtual void Init(Wall wall)
        {
            // Reads the drag info without a null check, then refreshes the segment data and the
            // brush. Callers such as UpdateWithDragInfo depend on the owner already being the
            // right wall.
            WinDoor.Drag2DInfo info = GetDragInfo();

            m_vNormal = info.m_DragItemNormal;
            InitBelongInfo(info);
           
            InitWallHole(wall, info);
           
        }

        protected virtual void InitBelongInfo(WinDoor.Drag2DInfo info)
        {
            if (info != null)
            {
                m_fBaseHeight = info.GetBaseHeight();
                if (info.m_Attached != null)
                {
                    m_vBelongStart = info.m_Attached.GetStart().GetVector();
                    m_vBelongEnd = info.m_Attached.GetEnd().GetVector();
                }
                else
                {
                    m_vBelongStart = Vector2.zero;
                    m_vBelongEnd = Vector2.zero;
                }

                // For example, start (0,0), end (4,0) and position (1,0) give 1 / 4 = 0.25.
                m_fRatio = Vector2.Distance(info.GetvPos(), m_vBelongStart) / Vector2.Distance(m_vBelongStart, m_vBelongEnd);
            }
            else
            {
                m_fBaseHeight = 0.0f;
                m_vBelongStart = Vector2.zero;
                m_vBelongEnd = Vector2.zero;
            }
        }

        //计算孔的位置和朝向
        protected void InitWallHole(Wall wall, WinDoor.Drag2DInfo info)
        {
            // Works out the hole's bottom centre and four face corners in world space, then
            // creates or refreshes the brush and the transform.
            m_vNormal = info.m_DragItemNormal;
            Floor floor = wall.GetOwner<Floor>();

            float fHalfWidth = info.GetWidth() * 0.5f;
            float fHeight = info.GetHeight();


            // Curved walls push the face further out by 20% of the drag size x, so a size x of 0.5
            // adds 0.1. Straight walls add nothing.
            float fThicknessOffset = (wall.GetSegment().StructType == SegmentStructType.Curver ? info.m_vSize.x * 0.2f : 0.0f);

            float fHeightOffset = floor.GetStartHeight() + info.m_fBaseHeight ;

            // Keeps the bottom from going below the floor: with a floor start of 3 and a base
            // height of -0.2, the result 2.8 is raised to 3.
            fHeightOffset = fHeightOffset >= floor.GetStartHeight() ? fHeightOffset : floor.GetStartHeight();

            // The reference point on the wall line is the stored curve start for curved walls and
            // the segment start otherwise, set at the hole's bottom height.
            Vector3 vPos = CGMath.Vector2ToVector3((wall.GetSegment().StructType == SegmentStructType.Curver ? info.m_StartPoint : wall.GetSegment().GetStart().GetVector()), fHeightOffset);

            Vector3 vRight = CGMath.Vector2ToVector3(-CGMath.VectorNormal(m_vNormal), 0.0f);
            // Projecting the drag position onto the line through vPos along vRight gives the
            // bottom centre used for both the corners and the transform.
            Vector3 vCenter = CGMath.ProjectPointToLine(vPos, vRight, CGMath.Vector2ToVector3(info.m_vPos, 0.0f)) + Vector3.up * 0.0f;

            // A half-width offset along vRight, not a point; the corners sit at the centre plus or
            // minus it.
            Vector3 vLeft = vRight * fHalfWidth;

            // Moves the face along the normal by half the wall thickness plus the curve offset: a
            // wall 0.24 thick gives 0.12 on a straight wall.
            Vector3 vOffset = CGMath.Vector2ToVector3(m_vNormal, 0.0f) * (wall.GetThickness() * 0.5f + fThicknessOffset);

            // A negative hole thickness puts the face on the opposite side of the wall.
            if (info.GetWallHoleThick() < 0.0f)
            {
                vOffset = -vOffset;
            }

            Vector3 vUp = Vector3.up * fHeight ;

            Vector3 vCornerLeftDown = (vCenter - vLeft) + vOffset;

            Vector3 vCornerRightDown = (vCenter + vLeft) + vOffset;

            Vector3 vCornerLeftUp = (vCornerLeftDown + vUp );

            // The top corners are the bottom corners raised by the height. Next, both tops are
            // capped at the floor's top, so a hole never extends above the storey.
            Vector3 vCornerRightUp = (vCornerRightDown + vUp);


            //预防墙孔出现比地面高的情况
            if (vCornerLeftUp.y > floor.GetStartHeight() + floor.GetHeight())
                vCornerLeftUp.y = vCornerRightUp.y = floor.GetStartHeight() + floor.GetHeight();

            // The brush is created once and reused by later rebuilds. Its name comes from GetName,
            // and DeleteMe uses that name to remove it.
            if (m_WallHole == null)
            {
                m_WallHole = new BrushData();
                m_WallHole.name = "csg_" + GetName();
                m_WallHole.m_cbOnCreate = this.OnPolygonCreate;
                m_WallHole.m_objOwner = this;
                m_WallHole.m_eFlag = BrushFlag.WallHole;
            }

            m_WallHole.m_Material = m_Material;

            //填洞模式
            m_WallHole.m_eCsgMode = m_bConvex ? CSGMode.Add : CSGMode.Subtract;

            // Convex holes add the brush with the signed drag thickness, while others subtract it
            // with the sign flipped. When the depth reaches the wall thickness, twice the curve
            // offset is also removed: thick 0.3, wall 0.24 and offset 0.1 give -0.3 - 0.2 = -0.5.
            m_WallHole.m_fThickness = m_bConvex ? info.GetWallHoleThick() : Mathf.Abs(info.GetWallHoleThick()) < wall.GetThickness() ? -info.GetWallHoleThick() : -info.GetWallHoleThick() - fThicknessOffset * 2.0f;

            // Corner order is left-down, left-up, right-up, right-down, going around the face.
            m_WallHole.m_FacePoints = new List<Vector3>() { vCornerLeftDown, vCornerLeftUp, vCornerRightUp, vCornerRightDown };

            // The rotation looks along the normal, and the drag scale becomes the spawn size.
            SetTransform(vCenter, info.m_vScale, CGMath.Vector2ToVector3(m_vNormal, 0.0f));
        }

        public override void OnInstantiated()
        {
            base.OnInstantiated();

            if (m_GameObject != null)
                m_GameObject.layer = LayerMask.NameToLayer("SkirtingLineCheck");

            // Only a hole owned by a Wall is registered with that wall's floor, but the rebuild
            // runs either way and returns early without a wall.
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Floor floor = wall.GetOwner<Floor>();
                floor.AddWallHole(this);
            }

            UpdateWithDragInfo();
        }

        /// <summary>
        /// Removes the brush from the wall CSG model by name and schedules a house rebuild when a
        /// brush exists. The ceiling-line operation is marked dirty in all cases.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            if (m_WallHole != null)
            {
                CsgModelFactory.Get("HouseBspToWall").RemoveBrush(m_WallHole.name);
                Sington<House>.Instance().MarkRecreate();
            }
            Sington<CeilingLineOperation>.Instance().MarkDirty();
        }

        protected virtual LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon)
        {
            // A face whose normal matches up within 0.0001 is the opening's bottom. Every other
            // face, including a downward one, is tagged as a side.
            if (CGMath.IsZeroFloat(Vector3.Dot(polygon.GetNormal(), Vector3.up) - 1.0f, 0.0001f))
            {
                polygon.PolyFlag = PolygonFlag.WallHoleBottom;
                polygon.SetMaterial(m_BottomMaterial);
            }
            else
            {
                polygon.PolyFlag = PolygonFlag.WallHole;
                polygon.SetMaterial(m_Material);
            }
           

            // Returns the hole itself as the logic object that owns the new polygon.
            return this;
        }

        public void UpdateWithDragInfo()
        {
            WinDoor.Drag2DInfo info = GetDragInfo();
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall == null) return;

            Floor floor = wall.GetOwner<Floor>();

            // When the drag info is attached to another segment, the hole is moved to that
            // segment's wall before rebuilding.
            if (info.m_Attached != null && info.m_Attached != wall.GetSegment())
            {
                SetOwner(floor.GetWall(info.m_Attached));
                wall = LogicObject.Cast<Wall>(m_Owner);
            }

            Init(wall);

            {
                Notify(new Draggable2DItemDragged());
            }

            // Refreshes the 2D view's wall-division lines, then asks the house to rebuild its
            // geometry.
            Sington<UIController>.Instance().GetView<Draw2DView>().UpdateDivideWallDesLine();

            Sington<House>.Instance().MarkRecreate();
        }
                
        public Vector2 GetNormal()
        {
            return m_vNormal;
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Each required piece that is missing or unreadable (drag info, RP node, vertex
            // indices, segment, Location, Size) deletes the hole and returns false.
            WinDoor.Drag2DInfo info = GetDragInfo();
            if (info == null)
            {
                UnityEngine.Debug.LogWarning("[WinDoorBase.SerializeIn] No drag window&door info found!");
                DeleteMe();
                return false;
            }

            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            OperationLayer layer = floor.OpLayer;

            OperationVertex snapStart = null, snapEnd = null;

            XmlNode wallNode = parent.SelectSingleNode("RP");
            if (wallNode == null)
            {
                UnityEngine.Debug.LogWarning("[WinDoorBase.SerializeIn] wall node not found!");
                DeleteMe();
                return false;
            }

            string strIndexStart = XmlWrapper.GetNodeValue(wallNode, "Start");
            string strIndexEnd = XmlWrapper.GetNodeValue(wallNode, "End");

            if (string.IsNullOrEmpty(strIndexStart) || string.IsNullOrEmpty(strIndexEnd))
            {
                UnityEngine.Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid Wall read!");
                DeleteMe();
                return false;
            }

            try
            {
                List<OperationVertex> vertexList = layer.GetLayerVertexList();
                // A non-numeric or out-of-range index throws, and the catch below treats it like
                // any other bad read.
                snapStart = vertexList[int.Parse(strIndexStart)];
                snapEnd = vertexList[int.Parse(strIndexEnd)];
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid segment point read: " + ex.Message);
                DeleteMe();
                return false;
            }
            Segment seg = layer.GetSegment(snapStart, snapEnd);
            if (seg == null)
            {
                UnityEngine.Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid Wall with null segment read!");
                DeleteMe();
                return false;
            }
            Vector2 vNormal = Vector2.zero;
            // A missing or zero Normal falls back to the reversed segment normal.
            if (XmlWrapper.GetVector2(parent, "Normal", out vNormal))
            {
                if (!CGMath.IsZeroVector2(vNormal))
                {
                    info.m_DragItemNormal = vNormal;
                }
                else
                {
                    info.m_DragItemNormal = -seg.GetNormal();
                }
            }
            else
            {
                info.m_DragItemNormal = -seg.GetNormal();
            }


            
            Vector2 vCurverPoint = Vector2.zero;
            // CurverStartPoint is optional; without it the drag info keeps its current start
            // point.
            if (XmlWrapper.GetVector2(parent, "CurverStartPoint", out vCurverPoint))
            {
                info.m_StartPoint = vCurverPoint;
            }
           


            Vector3 location = Vector3.zero;
            if (!XmlWrapper.GetVector3(parent, "Location", out location))
            {
                UnityEngine.Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            // Only the y of Location becomes the base height; x and z go to AttachSegment below as
            // a 2D position.
            info.m_fBaseHeight = location.y;

            Vector3 size = Vector3.one;
            if (!XmlWrapper.GetVector3(parent, "Size", out size))
            {
                UnityEngine.Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }

            info.m_vScale = size;

            m_bConvex = false;
            string strConvex = null;
            strConvex = XmlWrapper.GetNodeValue(parent, "Convex");
            if (!string.IsNullOrEmpty(strConvex))
            {
                // When parsing fails, TryParse leaves m_bConvex false, so unreadable text reads as
                // a concave hole.
                bool.TryParse(strConvex, out m_bConvex);
            }

            

            // The owner is changed before the segment is attached, so UpdateWithDragInfo finds a
            // matching wall and does not move the hole again.
            SetOwner(floor.GetWall(seg));
            info.AttachSegment(seg, CGMath.Vector3ToVector2(location));

           EmMaterial material = null;
            // Both materials are optional; when they are absent, the current ones stay in place.
            XmlWrapper.GetMaterial(parent, "GlobalMaterial", out material);
            if (material != null)
                m_Material = material;

            EmMaterial bottomMaterial = null;
            XmlWrapper.GetMaterial(parent, "BottomMaterial", out bottomMaterial);
            if (bottomMaterial != null)
                m_BottomMaterial = bottomMaterial;

            UpdateWithDragInfo();

            return true;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            WinDoor.Drag2DInfo info = GetDragInfo();
            Floor floor = LogicObject.Cast<Wall>(m_Owner).GetOwner<Floor>();
            // Location pairs the 2D drag position with m_fBaseHeight, mirroring how SerializeIn
            // splits it apart.
            Vector3 vPos = CGMath.Vector2ToVector3(info.m_vPos, m_fBaseHeight);

            XmlWrapper.CreateAttribute(doc, parent, "type", info.m_eType.ToString());
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());

            OperationVertex vertexStart = info.m_Attached.GetStart();
            OperationVertex vertexEnd = info.m_Attached.GetEnd();

            // Vertex positions become indices into the layer's vertex list, which SerializeIn
            // indexes to find the segment again.
            int nIndexStart = floor.OpLayer.GetVertexIndex(vertexStart.GetVector());
            int nIndexEnd = floor.OpLayer.GetVertexIndex(vertexEnd.GetVector());

            XmlWrapper.CreateVector3Node(doc, parent, "Size", info.m_vScale);
            XmlWrapper.CreateVector3Node(doc, parent, "Location", vPos);
            XmlWrapper.CreateNode(doc, parent, "Convex", m_bConvex.ToString());
            XmlWrapper.CreateVector2Node(doc, parent, "Normal", info.m_DragItemNormal);
            XmlWrapper.CreateVector2Node(doc, parent, "CurverStartPoint", info.m_StartPoint);

            XmlNode wallNode = XmlWrapper.CreateSubNode(doc, parent, "RP");
            XmlWrapper.CreateNode(doc, wallNode, "Start", nIndexStart.ToString());
            XmlWrapper.CreateNode(doc, wallNode, "End", nIndexEnd.ToString());

            XmlNode materialNode = doc.CreateNode(XmlNodeType.Element, "GlobalMaterial", null);
            parent.AppendChild(materialNode);
            m_Material.SerializeOut(doc, materialNode);

            XmlNode bottomMaterialNode = doc.CreateNode(XmlNodeType.Element, "BottomMaterial", null);
            parent.AppendChild(bottomMaterialNode);
            m_BottomMaterial.SerializeOut(doc, bottomMaterialNode);
        }

        public virtual void UpdateResize()
        {
            // Updates the drag info's draw data before the rebuild reads it.
            GetDragInfo().UpdateDrawData();
            UpdateWithDragInfo();
        }

        public void SetDragInfoScale(Vector3 vScale)
        {
            WinDoor.Drag2DInfo info = GetDragInfo();
            // Without drag info, nothing changes and no rebuild happens.
            if (info != null)
            {
                info.SetScale(vScale);
                UpdateResize();
            }
        }

        public void SetDragInfoBaseHeight(float height)
        {
            WinDoor.Drag2DInfo info = GetDragInfo();
            if (info != null)
            {
                info.SetBaseHeight(height);
                UpdateResize();
            }
        }

        //设置凸洞还是凹洞
        public void SetConvex(bool bConvex)
        {
            // Changes the fill mode and rebuilds only the brush through InitWallHole, not the
            // segment data. It then notifies listeners and marks the house dirty and for
            // recreation.
            WinDoor.Drag2DInfo info = GetDragInfo();

            m_bConvex = bConvex;

            //如果是设置凹洞并且墙厚度大于窗户尺寸厚度，自动调整厚度
            if (!m_bConvex && info.m_Attached != null)
            {
                // When making the hole concave, its depth is capped at the attached segment's
                // extent.
                if (info.m_Attached.GetExtent() < info.m_vScale.z)
                    info.m_vScale.z = info.m_Attached.GetExtent();
            }

            InitWallHole(m_Owner as Wall, info);

            Notify(new WallHoleConvexChanged());
            Sington<House>.Instance().MarkDirty(true);
            Sington<House>.Instance().MarkRecreate();
        }

        public bool IsConvex()
        {
            return m_bConvex;
        }

        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            // Empty materials are ignored. Other polygon flags leave both fields alone, but the
            // material is still passed to the CSG model.
            if (mat.IsEmpty()) return;

            FlagPolygon flagPoly = data as FlagPolygon;
            if (flagPoly == null)
            {
                Debug.LogError("flagpoly is null, change material failed");
                return;
            }
            var flag = flagPoly.PolyFlag;
            switch (flag)
            {
                case PolygonFlag.WallHole:
                    m_Material = mat;
                    break;

                case PolygonFlag.WallHoleBottom:
                    m_BottomMaterial = mat;
                    break;
            }

            CsgModelFactory.Get("HouseBspToWall").ChangeMaterial(this, flag, mat);

            Sington<House>.Instance().MarkDirty(true);
        }


        private void SetTransform(Vector3 vPos, Vector3 vSize, Vector3 vNormal)
        {
            // Applies the size, position and look rotation that InitWallHole computed.
            m_SpawnInfo.SetSize(vSize);
            SetPosition(vPos);
            SetRotation(Quaternion.LookRotation(vNormal));
        }

    }


}
