/*
 * Places a railing on a wall segment and keeps three things in step with its drag info: the
 * model's transform and child meshes, a subtractive CSG brush that cuts a box out of the wall
 * behind it, and its owner wall. Init is reached from OnInstantiated, OnMeshInited and
 * UpdateWithDragInfo. It takes the normal, the segment the rail belongs to and the spawn position
 * from the drag info, applies position, rotation and scale, then rebuilds the brush points.
 * Changes only set m_bDirty, and Tick re-submits the brush to the shared CSG model when that flag
 * is set. SerializeIn and SerializeOut store the attached segment as two vertex indices of the
 * floor's operation layer.
 */
using BooleanRT;

namespace MinoLix.Game
{
    /// <summary>
    /// GetDragInfo yields null when the spawn info's user data is not a WinDoor.Drag2DInfo, and
    /// most methods here read that info.
    /// </summary>
    public class Rail : Object3D, Draggable2DItem
    {
        /// <summary>
        /// These four children are found in OnMeshInited and stay null until then; SetScaleX and
        /// SetScaleY return early while any of them is null.
        /// </summary>
        protected UnityEngine.GameObject m_objHeader;
        protected UnityEngine.GameObject m_objPropLeft;
        protected UnityEngine.GameObject m_objPropRight;
        protected UnityEngine.GameObject m_objBody;
        /// <summary>
        /// Created lazily in InitWallHole and then reused; later calls rewrite only its thickness
        /// and face points.
        /// </summary>
        protected BrushData m_WallHole;
        /// <summary>
        /// Position along the segment the rail belongs to, as a fraction of the segment's length.
        /// For example, a point 1 from the start of a segment 4 long gives 0.25.
        /// </summary>
        protected float m_fRatio;
        /// <summary>
        /// These are unscaled mesh-bound heights of the body, the left post and the header, read
        /// once in OnMeshInited. SetScaleY uses them to place the body and the header.
        /// </summary>
        private float m_BodyHeight;
        private float m_PillarHeightLeft;
        private float m_PillarHeightUp;

        /// <summary>
        /// Extra clones of the left post and the body beyond the templates.
        /// RailOperation.AdjustRailObjList is always called on both lists with the same count.
        /// </summary>
        protected System.Collections.Generic.List<UnityEngine.GameObject> m_lstProp = new System.Collections.Generic.List<UnityEngine.GameObject>();
        protected System.Collections.Generic.List<UnityEngine.GameObject> m_lstBody = new System.Collections.Generic.List<UnityEngine.GameObject>();

        /// <summary>
        /// The facing direction in plan, taken from the drag info or from the reversed segment
        /// normal.
        /// </summary>
        protected UnityEngine.Vector2 m_vNormal = UnityEngine.Vector2.zero;
        /// <summary>
        /// Endpoints of the attached segment; both are zero when the rail has no segment.
        /// </summary>
        protected UnityEngine.Vector2 m_vBelongStart = UnityEngine.Vector2.zero;
        protected UnityEngine.Vector2 m_vBelongEnd = UnityEngine.Vector2.zero;

        /// <summary>
        /// Starts true so that the first Tick with a brush submits it.
        /// </summary>
        protected bool m_bDirty = true;
        /// <summary>
        /// Top of the wall hole; InitWallHole raises the bottom corners by this value minus the
        /// base height fAlign.
        /// </summary>
        protected float m_fUpWallHeight = 2.3f;

        public override void OnInstantiated()
        {
            base.OnInstantiated();

            if (null != m_GameObject)
            {
                m_GameObject.layer = UnityEngine.LayerMask.NameToLayer("SkirtingLineCheck");
            }

            // The rail is registered with the floor only when its owner is a wall.
            var wall = LogicObject.Cast<HouseManager.Wall>(m_Owner);
            if (null != wall)
            {
                wall.GetOwner<HouseManager.Floor>().AddRail(this);
            }

            // This may run before the mesh is loaded; InitWallHole then returns early, and the
            // Init in OnMeshInited builds the brush later.
            UpdateWithDragInfo();
        }

        public override void OnMeshInited(UnityEngine.GameObject obj)
        {
            base.OnMeshInited(obj);

            UnityEngine.Transform transObj = obj.transform;
            UnityEngine.Transform transHeader = transObj.Find("langan_shang");
            UnityEngine.Transform transPropLeft = transObj.Find("langan_zhu1");
            UnityEngine.Transform transPropRight = transObj.Find("langan_zhu2");
            UnityEngine.Transform transBody = transObj.Find("langan_zhong");
            // If any child is missing, the rail is marked invalid and nothing else is set, so
            // scaling does nothing afterwards.
            if (null == transBody || null == transHeader || null == transPropLeft || null == transPropRight)
            {
                m_bValid = false;
                return;
            }

            m_objHeader = transHeader.gameObject;
            m_objPropLeft = transPropLeft.gameObject;
            m_objPropRight = transPropRight.gameObject;
            m_objBody = transBody.gameObject;

            // The right post's height is never read; m_PillarHeightLeft serves for both posts.
            var headerMesh = m_objHeader.transform.GetComponent<UnityEngine.MeshFilter>().mesh;
            var propMesh = m_objPropLeft.transform.GetComponent<UnityEngine.MeshFilter>().mesh;
            var bodyMesh = m_objBody.transform.GetComponent<UnityEngine.MeshFilter>().mesh;

            m_BodyHeight = bodyMesh.bounds.size.y;
            m_PillarHeightLeft = propMesh.bounds.size.y;
            m_PillarHeightUp = headerMesh.bounds.size.y;

            // The children go on the Obstacle layer while the root uses SkirtingLineCheck; clones
            // made by RailOperation also get Obstacle.
            m_objHeader.layer = UnityEngine.LayerMask.NameToLayer("Obstacle");
            m_objPropLeft.layer = UnityEngine.LayerMask.NameToLayer("Obstacle");
            m_objPropRight.layer = UnityEngine.LayerMask.NameToLayer("Obstacle");
            m_objBody.layer = UnityEngine.LayerMask.NameToLayer("Obstacle");

            // Init runs again so that position, scale and the brush use the children just found.
            var wall = LogicObject.Cast<HouseManager.Wall>(m_Owner);
            if (null != wall)
            {
                Init(wall);
            }
        }

        public WinDoor.Drag2DInfo GetDragInfo()
        {
            return m_SpawnInfo.GetUserData() as WinDoor.Drag2DInfo;
        }

        public void UpdateWithDragInfo()
        {
            WinDoor.Drag2DInfo info = GetDragInfo();

            HouseManager.Wall wall = LogicObject.Cast<HouseManager.Wall>(m_Owner);
            if (null == wall)
            {
                return;
            }

            var floor = wall.GetOwner<HouseManager.Floor>();

            // When the drag info is attached to a segment other than the current wall's, ownership
            // moves to the floor's wall for that segment. The wall is then re-read from the new
            // owner before Init.
            if (null != info.m_Attached && !System.Object.ReferenceEquals(info.m_Attached, wall.GetSegment()))
            {
                SetOwner(floor.GetWall(info.m_Attached));
                wall = LogicObject.Cast<HouseManager.Wall>(m_Owner);
            }

            Init(wall);

            // Marks the brush for the next Tick and notifies observers of the drag.
            m_bDirty = true;
            Notify(new Draggable2DItemDragged());
        }

        public BrushData GetBrushData()
        {
            return m_WallHole;
        }

        public float GetRatio()
        {
            return m_fRatio;
        }

        /// <summary>
        /// Only stores the value; InitBelongInfo overwrites it on the next Init.
        /// </summary>
        public void SetRatio(float val)
        {
            m_fRatio = val;
        }

        public UnityEngine.Vector2 GetBelongEnd()
        {
            return m_vBelongEnd;
        }

        public UnityEngine.Vector2 GetBelongStart()
        {
            return m_vBelongStart;
        }

        public float GetUpWallHeight()
        {
            return m_fUpWallHeight;
        }

        protected void Init(HouseManager.Wall wall)
        {
            WinDoor.Drag2DInfo info = GetDragInfo();

            // A stored normal within 0.01 of zero falls back to the reverse of the wall segment's
            // normal.
            if (CGMath.IsZeroVector2(info.m_DragItemNormal, 0.01f))
            {
                m_vNormal = -wall.GetSegment().GetNormal();
            }
            else
            {
                m_vNormal = info.m_DragItemNormal;
            }

            // Must run before InitPosition, because it writes the spawn position that InitPosition
            // moves to.
            InitBelongInfo(info);

            // The transform steps are skipped before the game object exists, but the brush is
            // still attempted.
            if (null != m_GameObject)
            {
                InitPosition();
                InitRotation();
                InitScale();
            }

            InitWallHole(wall, info);
        }

        protected void InitWallHole(HouseManager.Wall wall, WinDoor.Drag2DInfo info)
        {
            // Until the mesh is initialised, the brush points are left unchanged.
            if (!m_bMeshInited)
            {
                return;
            }

            var floor = wall.GetOwner<HouseManager.Floor>();


            // zDelt pads the hole. It is 0.01 on straight walls and a fifth of the item's x size
            // on curved ones, so a size of 1.5 gives 0.3. fAlign is the rail's base height in
            // world terms: the floor's start height plus the base height.
            float fHalfWidth = info.GetWidth() * 0.5f;
            float zDelt = (wall.GetSegment().StructType == OM.SegmentStructType.Curver) ? info.m_vSize.x * 0.2f : 0.01f;
            float fAlign = floor.GetStartHeight() + info.GetBaseHeight();


            // The reference line passes through the drag start point on curved segments and
            // through the segment's start vertex otherwise. dirH, derived from the rail normal, is
            // the horizontal axis along which the hole's width runs.
            UnityEngine.Vector3 point = CGMath.Vector2ToVector3((wall.GetSegment().StructType == OM.SegmentStructType.Curver) ? info.m_StartPoint : wall.GetSegment().GetStart().GetVector(), fAlign);
            UnityEngine.Vector3 dirH = CGMath.Vector2ToVector3(-CGMath.VectorNormal(m_vNormal), 0f);

            // Projecting the rail position onto that line and lifting it by zDelt gives the middle
            // of the hole's bottom edge.
            UnityEngine.Vector3 origH = CGMath.ProjectPointToLine(point, dirH, m_GameObject.transform.position) + UnityEngine.Vector3.up * zDelt;

            // p1 and p2 lie half the width to either side. They are pushed along the normal by
            // half the wall thickness plus zDelt. p3 and p4 raise them by m_fUpWallHeight minus
            // fAlign. Example: width 1.2, thickness 0.24, straight wall gives corners 0.6 to
            // either side, shifted 0.13 along the normal.
            UnityEngine.Vector3 mainDir = dirH * fHalfWidth;
            UnityEngine.Vector3 wallDepDisp = CGMath.Vector2ToVector3(m_vNormal, 0f) * (wall.GetThickness() * 0.5f + zDelt);
            UnityEngine.Vector3 wallHeiDisp = UnityEngine.Vector3.up * (m_fUpWallHeight - fAlign);

            UnityEngine.Vector3 p1 = origH - mainDir + wallDepDisp;
            UnityEngine.Vector3 p2 = origH + mainDir + wallDepDisp;
            UnityEngine.Vector3 p3 = p1 + wallHeiDisp;
            UnityEngine.Vector3 p4 = p2 + wallHeiDisp;

            // Created once with subtract mode, the wall material, a name built from the game
            // object, the callback and the WallHole flag. UpdateBrush and DeleteMe later remove
            // the brush by that name.
            if (null == m_WallHole)
            {
                m_WallHole = new BrushData();
                m_WallHole.m_eCsgMode = Sellelia.SabreCSG.CSGMode.Subtract;
                m_WallHole.m_Material = DefaultProperty.WALL_MATERIAL;
                m_WallHole.name = "hole_" + m_GameObject.name;
                m_WallHole.m_cbOnCreate = OnPolygonCreate;
                m_WallHole.m_objOwner = this;
                m_WallHole.m_eFlag = BrushFlag.WallHole;
            }

            // The thickness is the negative of the wall thickness plus both pads (-0.26 in the
            // example). The face points run p1, p3, p4, p2, going round the rectangle.
            m_WallHole.m_fThickness = -wall.GetThickness() - zDelt * 2;
            m_WallHole.m_FacePoints = new System.Collections.Generic.List<UnityEngine.Vector3>() { p1, p3, p4, p2 };
        }

        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty())
            {
                UnityEngine.Debug.LogWarning("[Rail] change material failed");
                return;
            }

            // Data that is not a FlagPolygon goes to the base class. Otherwise the polygon's flag
            // selects what the shared CSG model recolours for this rail, and the house is marked
            // dirty.
            var flagPoly = data as FlagPolygon;
            if (null == flagPoly)
            {
                base.ChangeMaterialPure(mat, data);
                return;
            }

            PolygonFlag polyFlag = flagPoly.PolyFlag;
            var csg = CsgModelFactory.Get("HouseBspToWall");
            csg.ChangeMaterial(this, polyFlag, mat);

            Sington<HouseManager.House>.Instance().MarkDirty(true);
        }

        /// <summary>
        /// Brush callback: it tags each polygon the brush creates as RailHole and returns this rail
        /// as the owner.
        /// </summary>
        protected LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon)
        {
            polygon.PolyFlag = PolygonFlag.RailHole;
            return this;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Runs every tick but acts only when the flag is set and a brush exists.
            UpdateBrush();
        }

        public void MarkDirty()
        {
            m_bDirty = true;
        }

        protected void UpdateBrush()
        {
            if (m_bDirty && null != m_WallHole)
            {
                // Removes the brush by name before adding it again, then rebuilds the model and
                // clears the flag. With no brush yet, the flag stays set.
                var csg = CsgModelFactory.Get("HouseBspToWall");
                csg.RemoveBrush(m_WallHole.name);
                csg.AddBrush(m_WallHole);
                csg.UpdateBrushes(false, null);
                m_bDirty = false;
            }
        }

        public override void DeleteMe()
        {
            base.DeleteMe();

            // Removes the hole from the shared CSG model and asks the house to recreate. The
            // skirting line operation is marked dirty whether or not a brush existed.
            if (null != m_WallHole)
            {
                CsgModelFactory.Get("HouseBspToWall").RemoveBrush(m_WallHole.name);
                Sington<HouseManager.House>.Instance().MarkRecreate();
            }

            Sington<SkirtingLineOperation>.Instance().MarkDirty();
        }

        protected void InitBelongInfo(WinDoor.Drag2DInfo info)
        {
            if (null != info)
            {
                if (null != info.m_Attached)
                {
                    m_vBelongStart = info.m_Attached.GetStart().GetVector();
                    m_vBelongEnd = info.m_Attached.GetEnd().GetVector();
                }
                else
                {
                    m_vBelongStart = UnityEngine.Vector2.zero;
                    m_vBelongEnd = UnityEngine.Vector2.zero;
                }

                // Uses GetOwner<Wall>, so the rail must already be owned by a wall here.
                var floor = GetOwner<HouseManager.Wall>().GetOwner<HouseManager.Floor>();
                // The spawn position is the drag position raised to the floor's start height plus
                // the base height. For example, a start of 3.0 and a base of 0.9 give y = 3.9.
                UnityEngine.Vector3 pos = CGMath.Vector2ToVector3(info.GetvPos(), floor.GetStartHeight() + info.GetBaseHeight());

                m_SpawnInfo.SetPosition(pos);
                m_SpawnInfo.SetScale(info.GetScale());

                // Distance from the start divided by the segment's length: start (0,0), end (4,0)
                // and position (1,0) give 0.25. Distances are unsigned, and with no attached
                // segment the length is 0, so the float division gives infinity or NaN instead of
                // throwing.
                m_fRatio = UnityEngine.Vector2.Distance(info.GetvPos(), m_vBelongStart) / UnityEngine.Vector2.Distance(m_vBelongStart, m_vBelongEnd);
                return;
            }

            // Null info clears the belong points and leaves the ratio and spawn position
            // unchanged.
            m_vBelongStart = UnityEngine.Vector2.zero;
            m_vBelongEnd = UnityEngine.Vector2.zero;
        }

        protected void InitPosition()
        {
            // A null relativeTo means world space, so translating by the difference lands the
            // object on the spawn position.
            m_GameObject.transform.Translate(m_SpawnInfo.GetPosition() - m_GameObject.transform.position, null);
        }

        protected void InitRotation()
        {
            UnityEngine.Vector3 vTarget = CGMath.Vector2ToVector3(m_vNormal, 0.0f) + m_GameObject.transform.position;
            // Looks at a point one normal away in the horizontal plane, so the local forward axis
            // follows m_vNormal.
            m_GameObject.transform.LookAt(vTarget);
        }

        protected void InitScale()
        {
            UnityEngine.Vector3 vScale = m_SpawnInfo.GetScale();
            // Only z goes on the root. x and y are applied to the children by SetScaleX and
            // SetScaleY, which lay out posts and panels instead of stretching the whole model.
            m_GameObject.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, vScale.z);
            SetScaleX(vScale.x);
            SetScaleY(vScale.y);
        }

        public void SetGroundHeight(float fValue)
        {
            // Writes the new base height into the drag info, moves the object and rebuilds the
            // hole for the next Tick. Without a wall owner, only the drag info changes.
            GetDragInfo().SetBaseHeight(fValue);

            var wall = LogicObject.Cast<HouseManager.Wall>(m_Owner);
            if (null != wall)
            {
                var floor = wall.GetOwner<HouseManager.Floor>();
                UnityEngine.Vector3 vPos = CGMath.Vector2ToVector3(GetDragInfo().GetvPos(), floor.GetStartHeight() + fValue);
                m_SpawnInfo.SetPosition(vPos);
                InitPosition();

                InitWallHole(wall, GetDragInfo());
                MarkDirty();
            }
        }

        public void SetUpWallHeight(float fValue)
        {
            // The rebuild and RailWallHeightChanged happen only when the owner is a wall.
            // SerializeIn calls this before SetOwner.
            m_fUpWallHeight = fValue;

            var wall = LogicObject.Cast<HouseManager.Wall>(m_Owner);
            if (null != wall)
            {
                InitWallHole(wall, GetDragInfo());
                MarkDirty();
                Notify(new RailWallHeightChanged());
            }
        }

        public override void SetScale(UnityEngine.Vector3 vScale)
        {
            // The scale goes into the spawn info first, because OnScaleChanged copies it from
            // there.
            m_SpawnInfo.SetScale(vScale);
            OnScaleChanged();
        }

        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();

            WinDoor.Drag2DInfo info = GetDragInfo();
            if (null != info)
            {
                // The drag info gets the new scale and refreshed draw data before
                // UpdateWithDragInfo runs Init on it.
                info.m_vScale = m_SpawnInfo.GetScale();
                info.UpdateDrawData();
                UpdateWithDragInfo();
            }
        }

        protected void SetScaleX(float fScaleX)
        {
            if (null == m_objHeader || null == m_objPropLeft ||
                null == m_objBody || null == m_objPropRight)
            {
                return;
            }

            // Only the header is stretched; the posts and body panels are repositioned instead.
            m_objHeader.transform.localScale = new UnityEngine.Vector3(fScaleX, 1.0f, 1.0f);

            // The model's base x size times the scale, for example 1.2 × 1.5 = 1.8.
            float fRealWidth = m_SpawnInfo.GetSize().x * fScaleX;

            UnityEngine.Vector3 vLocalPos = m_objPropLeft.transform.localPosition;
            UnityEngine.Vector3 vBodyScale = m_objBody.transform.localScale;
            UnityEngine.Vector3 vBodyPos = m_objBody.transform.localPosition;

            // The end posts sit 0.1 in from each end, at ±(width/2 − 0.1), so a width of 1.8 gives
            // ±0.8.
            vLocalPos.x = fRealWidth / 2 - 0.1f;
            m_objPropRight.transform.localPosition = vLocalPos;

            vLocalPos.x = -vLocalPos.x;
            m_objPropLeft.transform.localPosition = vLocalPos;

            // Up to scale 1, all clones are destroyed and the single body panel spans the width
            // less 0.24, centred. A width of 1.0 gives a body x scale of 0.76 / RAIL_BODY_WIDTH.
            if (fScaleX <= 1.0f)
            {
                Sington<RailOperation>.Instance().AdjustRailObjList(ref m_lstBody, 0, null);
                Sington<RailOperation>.Instance().AdjustRailObjList(ref m_lstProp, 0, null);

                float fBodyX = (fRealWidth - 0.24f) / DefaultProperty.RAIL_BODY_WIDTH;
                vBodyScale.x = fBodyX;
                m_objBody.transform.localScale = vBodyScale;

                vBodyPos.x = 0;
                m_objBody.transform.localPosition = vBodyPos;

                return;
            }

            if (fScaleX > 1.0f)
            {
                // One extra post-and-panel pair per whole RAIL_ADDDELTA_X of scale beyond 1, plus
                // one. The cast truncates, so if the step were 0.5, scale 1.5 gives 2 and scale
                // 1.4 gives 1.
                int nNeedExtra = (int)((fScaleX - 1.0f) / DefaultProperty.RAIL_ADDDELTA_X) + 1;

                // Both lists get the same count, which the loop relies on when it indexes
                // m_lstBody by the post index.
                Sington<RailOperation>.Instance().AdjustRailObjList(ref m_lstProp, nNeedExtra, m_objPropLeft);
                Sington<RailOperation>.Instance().AdjustRailObjList(ref m_lstBody, nNeedExtra, m_objBody);

                // This is the spacing between post centres: the width less 0.2, split into count+1
                // gaps. A width of 1.8 with 2 extras gives 1.6/3 ≈ 0.533. Each panel fills its gap
                // less 0.1 and sits half a gap right of its post.
                float fPropOffsetZ = (fRealWidth - 0.2f) / (m_lstProp.Count + 1);
                float fBodyX = (fPropOffsetZ - 0.1f) / DefaultProperty.RAIL_BODY_WIDTH;
                vBodyScale.x = fBodyX;
                m_objBody.transform.localScale = vBodyScale;

                vBodyPos.x = m_objPropLeft.transform.localPosition.x + fPropOffsetZ / 2;
                m_objBody.transform.localPosition = vBodyPos;

                for (int i = 0; i < m_lstProp.Count; ++i)
                {
                    vLocalPos.x = m_objPropLeft.transform.localPosition.x + fPropOffsetZ * (i + 1);
                    m_lstProp[i].transform.localPosition = vLocalPos;
                    m_lstBody[i].transform.localScale = vBodyScale;

                    vBodyPos.x = m_lstProp[i].transform.localPosition.x + fPropOffsetZ / 2;
                    m_lstBody[i].transform.localPosition = vBodyPos;
                }
            }
        }

        protected void SetScaleY(float fScaleY)
        {
            if (null == m_objHeader || null == m_objPropLeft ||
                null == m_objBody || null == m_objPropRight)
            {
                return;
            }

            var vScaleProp = m_objPropLeft.transform.localScale;
            // The change from the posts' current y scale.
            float fOffset = fScaleY - vScaleProp.y;

            vScaleProp.y = fScaleY;
            m_objPropLeft.transform.localScale = vScaleProp;
            m_objPropRight.transform.localScale = vScaleProp;

            // After stretching, the body is centred at (post height − body height)/2 × y scale.
            // The header is placed at post height × y scale + half its own height. For post 1.0,
            // body 0.8, header 0.06 and scale 1.2, that gives 0.12 and 1.23.
            var vScaleBody = m_objBody.transform.localScale;
            vScaleBody.y = fScaleY;
            m_objBody.transform.localScale = vScaleBody;

            var vPos = m_objHeader.transform.localPosition;
            vPos.y += fOffset * DefaultProperty.RAIL_PROP_HEIGHT;
            m_objHeader.transform.localPosition = vPos;

            //Set relative body offset pos
            m_objBody.transform.localPosition = new UnityEngine.Vector3(m_objBody.transform.localPosition.x,
                (m_PillarHeightLeft - m_BodyHeight) / 2 * m_SpawnInfo.GetScale().y,
                m_objBody.transform.localPosition.z);

            //Set relative  header offset pos
            m_objHeader.transform.localPosition = new UnityEngine.Vector3(m_objHeader.transform.localPosition.x,
                m_SpawnInfo.GetScale().y * m_PillarHeightLeft + m_PillarHeightUp / 2,
                m_objHeader.transform.localPosition.z);

            // Clones get the same scale and height; their x positions come from SetScaleX, which
            // InitScale runs first.
            for (int i = 0; i < m_lstProp.Count; ++i)
            {
                m_lstProp[i].transform.localScale = vScaleProp;
                m_lstBody[i].transform.localScale = vScaleBody;

                //Set relative offset pos
                m_lstBody[i].transform.localPosition = new UnityEngine.Vector3(m_lstBody[i].transform.localPosition.x,
                    (m_PillarHeightLeft - m_BodyHeight) / 2 * m_SpawnInfo.GetScale().y,
                    m_lstBody[i].transform.localPosition.z);
            }
        }

        public override bool SerializeIn(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            WinDoor.Drag2DInfo info = GetDragInfo();
            if (null == info)
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] No drag rail info found!");
                DeleteMe();
                return false;
            }

            // Reads against the current floor's layer. Each failed step logs a warning, deletes
            // the rail and returns false.
            var floor = Sington<HouseManager.House>.Instance().GetCurrentFloor();
            OM.OperationLayer layer = floor.OpLayer;

            OM.OperationVertex Vkey1 = null;
            OM.OperationVertex Vkey2 = null;
            System.Xml.XmlNode objNode = parent.SelectSingleNode("RP");
            if (null == objNode)
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] wall node not found!");
                DeleteMe();
                return false;
            }

            string strV1Offset = MinoLix.DataMgr.XmlWrapper.GetNodeValue(objNode, "Start");
            string strV2Offset = MinoLix.DataMgr.XmlWrapper.GetNodeValue(objNode, "End");
            if (string.IsNullOrEmpty(strV1Offset) || string.IsNullOrEmpty(strV2Offset))
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] Invalid Wall read!");
                DeleteMe();
                return false;
            }

            try
            {
                // Start and End are indices into the layer's vertex list. A non-numeric or
                // out-of-range index throws and is caught below.
                System.Collections.Generic.List<OM.OperationVertex> ptList = layer.GetLayerVertexList();
                Vkey1 = ptList[int.Parse(strV1Offset)];
                Vkey2 = ptList[int.Parse(strV2Offset)];
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] Invalid segment point read: " + ex.Message);
                DeleteMe();
                return false;
            }

            OM.Segment segment = layer.GetSegment(Vkey1, Vkey2, false);
            if (null == segment)
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] Invalid Wall with null segment read!");
                DeleteMe();
                return false;
            }

            UnityEngine.Vector3 vPos = UnityEngine.Vector3.zero;
            if (!MinoLix.DataMgr.XmlWrapper.GetVector3(parent, "Location", out vPos))
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            // The base height is stored relative to the floor's start: a Location y of 3.9 on a
            // floor starting at 3.0 gives 0.9.
            info.m_fBaseHeight = vPos.y - floor.GetStartHeight();

            float fHeight = 0f;
            if (!MinoLix.DataMgr.XmlWrapper.GetFloat(parent, "UpWallHeight", out fHeight))
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] Invalid UpWallHeight!");
                DeleteMe();
                return false;
            }
            SetUpWallHeight(fHeight);

            UnityEngine.Quaternion qRot = UnityEngine.Quaternion.identity;
            if (!MinoLix.DataMgr.XmlWrapper.GetRotation(parent, "Rotation", out qRot))
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] Invalid rotation!");
                DeleteMe();
                return false;
            }

            UnityEngine.Vector3 vScale = UnityEngine.Vector3.one;
            if (!MinoLix.DataMgr.XmlWrapper.GetVector3(parent, "Scale", out vScale))
            {
                UnityEngine.Debug.LogWarning("[Rail.SerializeIn] Invalid scale!");
                DeleteMe();
                return false;
            }
            info.m_vScale = vScale;

            UnityEngine.Vector2 vNormal = UnityEngine.Vector2.zero;
            // A missing or near-zero Normal falls back to the reversed segment normal, the same
            // default Init uses.
            if (MinoLix.DataMgr.XmlWrapper.GetVector2(parent, "Normal", out vNormal))
            {
                if (!CGMath.IsZeroVector2(vNormal, 0.01f))
                {
                    info.m_DragItemNormal = vNormal;
                }
                else
                {
                    //default rail use the same normal
                    info.m_DragItemNormal = -segment.GetNormal();
                }
            }
            else
            {
                //default rail use the same normal
                info.m_DragItemNormal = -segment.GetNormal();
            }

            UnityEngine.Vector2 vStartPoint = UnityEngine.Vector2.zero;
            // CurverStartPoint is optional; when it is absent, info.m_StartPoint keeps its
            // previous value.
            if (MinoLix.DataMgr.XmlWrapper.GetVector2(parent, "CurverStartPoint", out vStartPoint))
            {
                info.m_StartPoint = vStartPoint;
            }

            // Owner, location and attachment are all set before UpdateWithDragInfo, so Init sees
            // the new wall and segment.
            SetOwner(floor.GetWall(segment));

            m_SpawnInfo.SetLocationInfo(vPos, qRot, vScale);

            m_GameObject.transform.position = vPos;
            m_GameObject.transform.localRotation = qRot;
            m_GameObject.transform.localScale = vScale;
            info.AttachSegment(segment, CGMath.Vector3ToVector2(vPos));
            UpdateWithDragInfo();

            // The model is then reloaded from the stored resource path under streaming assets.
            string strPath = MinoLix.FilePathMgr.FilePathManager.GetStreamingAssetPath(info.m_strResPath);
            Sington<SpawnManager>.Instance().ReplaceModel(this, strPath, info.m_vSize, info);
            return true;
        }

        public override void SerializeOut(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
        {
            WinDoor.Drag2DInfo info = GetDragInfo();
            // Requires a wall owner and an attached segment, and writes the elements SerializeIn
            // reads.
            var floor = LogicObject.Cast<HouseManager.Wall>(m_Owner).GetOwner<HouseManager.Floor>();

            MinoLix.DataMgr.XmlWrapper.CreateAttribute(doc, parent, "type", info.m_eType.ToString());
            MinoLix.DataMgr.XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());

            OM.OperationVertex v1 = info.m_Attached.GetStart();
            OM.OperationVertex v2 = info.m_Attached.GetEnd();
            // The segment ends are stored as vertex indices, matched by position within 0.001;
            // SerializeIn looks them up in the layer's vertex list.
            int kIndex1 = floor.OpLayer.GetVertexIndex(v1.GetVector(), 0.001f);
            int kIndex2 = floor.OpLayer.GetVertexIndex(v2.GetVector(), 0.001f);
            var node = MinoLix.DataMgr.XmlWrapper.CreateSubNode(doc, parent, "RP");
            MinoLix.DataMgr.XmlWrapper.CreateNode(doc, node, "Start", kIndex1.ToString());
            MinoLix.DataMgr.XmlWrapper.CreateNode(doc, node, "End", kIndex2.ToString());


            // Location comes from the spawn info, whose y includes the floor's start height;
            // SerializeIn subtracts that height back out.
            MinoLix.DataMgr.XmlWrapper.CreateVector3Node(doc, parent, "Location", m_SpawnInfo.GetPosition());
            MinoLix.DataMgr.XmlWrapper.CreateNode(doc, parent, "UpWallHeight", GetUpWallHeight().ToString());
            MinoLix.DataMgr.XmlWrapper.CreateRotationNode(doc, parent, "Rotation", m_SpawnInfo.GetRotation());
            MinoLix.DataMgr.XmlWrapper.CreateVector3Node(doc, parent, "Scale", m_SpawnInfo.GetScale());
            MinoLix.DataMgr.XmlWrapper.CreateVector2Node(doc, parent, "Normal", info.m_DragItemNormal);
            MinoLix.DataMgr.XmlWrapper.CreateVector2Node(doc, parent, "CurverStartPoint", info.m_StartPoint);
        }
    }
}
