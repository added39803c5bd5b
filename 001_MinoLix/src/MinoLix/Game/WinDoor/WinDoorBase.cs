/*
 * Represents a window or door set into a wall: it places its model from a 2D drag record kept as
 * the spawn info's user data, and keeps a subtracting CSG brush that cuts the wall hole in the
 * "HouseBspToWall" model. OnInstantiated and OnMeshInited register the object and call Init
 * (directly or through UpdateWithDragInfo), which derives the facing normal, the spawn position,
 * scale and ratio along the wall, the transform, and the hole geometry. Geometry changes only set
 * m_bDirty; the brush is re-sent to the CSG model on the next Tick. SerializeIn and SerializeOut
 * store the wall as two vertex indices of the floor's operation layer, plus placement, resource
 * and hole materials. IsFacingOuter classifies the wall side by raycasting along the normal.
 */
using Sellelia.SabreCSG;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using MinoLix.Main;
using MinoLix.DataMgr;
using MinoLix.OM;
using MinoLix.UIMgr;
using MinoLix.ResLoader;
using MinoLix.FilePathMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Draw2D;

namespace MinoLix.Game.WinDoor
{
    [Selection(SelectMask.WinDoor) ]
    public class WinDoorBase : Object3D, Draggable2DItem
    {
        /// <summary>
        /// Axis whose scale sign QuickRotateforSingleDoor flips next; each call flips that axis and
        /// switches to the other state.
        /// </summary>
        public enum RotateAroundState
        {
            State_X,
            State_Z,
        };
   
        /// <summary>
        /// Facing direction on the floor plane. Init takes it from the drag info's normal, or uses
        /// the negated segment normal when that is zero. It drives LookAt, the hole's offset and
        /// the raycasts.
        /// </summary>
        protected Vector2       m_vNormal           = Vector2.zero;
        /// <summary>
        /// Endpoints of the attached segment, or zero when the drag info has no attached segment;
        /// used for m_fRatio.
        /// </summary>
        protected Vector2       m_vBelongStart      = Vector2.zero;
        protected Vector2       m_vBelongEnd        = Vector2.zero;
        /// <summary>
        /// Starts true, so the first Tick after the hole brush exists sends it to the CSG model.
        /// </summary>
        protected bool          m_bDirty            = true;

        /// <summary>
        /// Materials for the hole's side faces and bottom face, applied in OnPolygonCreate;
        /// replaced by ChangeMaterialPure and by SerializeIn.
        /// </summary>
        protected EmMaterial m_WallHoleMaterial = DefaultProperty.WALL_MATERIAL;
        protected EmMaterial m_WallHoleBottomMaterial = DefaultProperty.WALL_MATERIAL;

        /// <summary>
        /// Created on first InitWallHole after the mesh is ready; its name "hole_" plus the object
        /// name is the key used to remove it from the CSG model.
        /// </summary>
        protected BrushData m_WallHole;

        protected bool m_bRotatable;
        protected RotateAroundState     m_eRotState;

        /// <summary>
        /// Distance from the item's 2D position to the belong start, divided by the segment length,
        /// set in InitBelongInfo.
        /// </summary>
        protected float m_fRatio;

		protected List<FaceInfo> m_Faces = new List<FaceInfo>();
		/// <summary>
		/// Filled with the AssetID and size in SerializeIn; its Guid is written back as AssetID in
		/// SerializeOut.
		/// </summary>
		protected MinoLix.DatabaseTableObj.Resource m_Resource;
        public MinoLix.DatabaseTableObj.Resource Resource
        {
            get { return m_Resource; }
            set { m_Resource = value; }
        }
        public float GetRatio()
        {
            return m_fRatio;
        }
        public void SetRatio( float val )
        {
            m_fRatio = val;
        }
        public void SetRotateAroundState(RotateAroundState state)
        {
            m_eRotState = state;
        }
        public RotateAroundState GetRotateAroundState()
        {
            return m_eRotState;
        }
        public Vector2 WinDoorNormal
        {
            get
            {
                return m_vNormal;
            }
            set
            {
                m_vNormal = value;
            }
        }
        /// <summary>
        /// Registers with the owning wall's floor before UpdateWithDragInfo positions the object
        /// and builds the hole; OnLoadFailure undoes the registration.
        /// </summary>
        public override void OnInstantiated()
        {
            base.OnInstantiated();
            // 避免被地板遮挡住
            if (m_GameObject != null)
                m_GameObject.layer = LayerMask.NameToLayer("SkirtingLineCheck");
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Floor floor = wall.GetOwner<Floor>();
                floor.AddWinDoor(this);
            }
            UpdateWithDragInfo();
        }
        /// <summary>
        /// Only direct children get the WinDoor layer when any exist; the root keeps its layer in
        /// that case. Init runs again here now that the mesh exists, because InitWallHole does
        /// nothing while m_bMeshInited is false.
        /// </summary>
        public override void OnMeshInited( GameObject obj )
        {
            base.OnMeshInited(obj);
            // 门窗本身的层修改为 WinDoor
            Transform t = m_MeshRoot.transform;
            if (t.childCount > 0)
            {
                for (int i = 0; i < t.childCount; ++i)
                {
                    t.GetChild(i).gameObject.layer = LayerMask.NameToLayer("WinDoor");
                }
            }
            else
            {
                m_MeshRoot.layer = LayerMask.NameToLayer("WinDoor");
            }
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Init(wall);
            }
            // 门窗阴影初始化
            if (!Sington<ShadowManager>.Instance().IsShowShadow(ShadowType.WinDoor))
            {
                EnableShadow(false);
                UpdateShadow();
            }
        }
        /// <summary>
        /// Reverses the floor registration made in OnInstantiated, so a failed load leaves no
        /// window or door on the floor.
        /// </summary>
        public override void OnLoadFailure()
        {
            base.OnLoadFailure();
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Floor floor = wall.GetOwner<Floor>();
                floor.RemoveWinDoor(this);
            }
        }

        /// <summary>
        /// Runs every frame, but UpdateBrush only touches the CSG model when the dirty flag is set.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            UpdateBrush();
        }

        /// <summary>
        /// Does nothing in this class; QuickRotateforSingleDoor and QuickRotateForDoubleDoor are
        /// the helpers available to overrides.
        /// </summary>
        public virtual void QuickRotate()
        {
        }
        public virtual bool IsRotatable()
        {
            return m_bRotatable;
        }
        /// <summary>
        /// Copies the new spawn scale into the drag info and redraws its 2D data.
        /// UpdateWithDragInfo then moves the model and rebuilds the hole to the new size.
        /// </summary>
        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();
            Drag2DInfo dragInfo = GetDragInfo();
            if (dragInfo != null)
            {
                dragInfo.m_vScale = m_SpawnInfo.GetScale();
                dragInfo.UpdateDrawData();
                UpdateWithDragInfo();
            }
        }
        /// <summary>
        /// Flips x and z alternately. Starting at scale (1,1,1) in State_X, successive calls give
        /// (-1,1,1), (-1,1,-1), (1,1,-1), and then (1,1,1) again, so four calls return to the
        /// start.
        /// </summary>
        protected void QuickRotateforSingleDoor()
        {
            if (m_eRotState == RotateAroundState.State_X)
            {
                Vector3 v = m_SpawnInfo.GetScale();
                v.x *= -1;
                SetScale(v);
                m_eRotState = RotateAroundState.State_Z;
            }
            else if (RotateAroundState.State_Z == m_eRotState)
            {
                Vector3 v = m_SpawnInfo.GetScale();
                v.z *= -1;
                SetScale(v);
                m_eRotState = RotateAroundState.State_X;
            }
        }
        /// <summary>
        /// Flips only z, so two calls restore the scale; m_eRotState is left untouched.
        /// </summary>
        protected void QuickRotateForDoubleDoor()
        {
            Vector3 v = m_SpawnInfo.GetScale();
            v.z *= -1;
            SetScale(v);
        }

        /// <summary>
        /// fValue is relative to the floor: with a floor start height of 3.0 and fValue 0.9, the
        /// world y becomes 3.9. The hole is rebuilt and marked dirty only when the owner is a wall,
        /// but listeners are notified either way.
        /// </summary>
        public void SetGroundHeight(float fValue)
        {
            GetDragInfo().SetBaseHeight(fValue);

            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall != null)
            {
                Floor floor = wall.GetOwner<Floor>();
                Vector3 location = CGMath.Vector2ToVector3(GetDragInfo().GetvPos(), floor.GetStartHeight() + fValue);
                m_SpawnInfo.SetPosition(location);
                InitPosition();
                InitWallHole(wall, GetDragInfo());
                MarkDirty();
            }
            Notify(new Draggable2DItemDragged());
        }
        /// <summary>
        /// Height above the floor's start height, as stored in the drag info.
        /// </summary>
        public float GetGroundHeight()
        {
            return GetDragInfo().GetBaseHeight();
        }
        // 如果孔洞不对。需要重新进行 InitWallHole
        public void UpdateWallData()
        {
            Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall == null)
            {
                return;
            }
            Init(wall);
        }
        /// <summary>
        /// Many callers dereference this directly, so the spawn user data must be a Drag2DInfo
        /// before they run.
        /// </summary>
        public virtual Drag2DInfo GetDragInfo()
        {
            return m_SpawnInfo.GetUserData() as Drag2DInfo;
        }
        /// <summary>
        /// Rebinds to another wall if needed, rebuilds everything through Init and sets the dirty
        /// flag so the hole brush is re-sent on the next Tick.
        /// </summary>
        public virtual void UpdateWithDragInfo()
        {
            Drag2DInfo dragInfo = GetDragInfo();

			Wall wall = LogicObject.Cast<Wall>(m_Owner);
            if (wall == null)
            {
                return;
            }
            Floor floor = wall.GetOwner<Floor>();
            // The drag info can point at a different segment after a drag; ownership then moves to
            // the floor's wall for that segment before Init uses it.
            if (dragInfo.m_Attached != null &&
                dragInfo.m_Attached != wall.GetSegment())
            {
                SetOwner(floor.GetWall(dragInfo.m_Attached));
				wall = LogicObject.Cast<Wall>(m_Owner);
            }

            if (wall != null)
            {
                Init(wall);
            }

            if (dragInfo.m_eType == DragType.SingleDoor)
            {
                Sington<WinDoorOperation>.Instance().UpdateSingleDoorType(this);
            }
            Notify(new Draggable2DItemDragged());
            m_bDirty = true;
            // Refreshes the 2D view's divide-wall lines to reflect the new placement.
            Sington<UIController>.Instance().GetView<Draw2DView>().UpdateDivideWallDesLine();

        }
        /// <summary>
        /// Removes the hole brush by name and asks the house to recreate. Skirting and ceiling
        /// lines are marked dirty in every case, even when no hole was built.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            if (m_WallHole != null)
            {
                CsgModelFactory.Get("HouseBspToWall").RemoveBrush(m_WallHole.name);
                Sington<MinoLix.Game.HouseManager.House>.Instance().MarkRecreate();
            }
            Sington<SkirtingLineOperation>.Instance().MarkDirty();
            Sington<CeilingLineOperation>.Instance().MarkDirty();
        }
        /// <summary>
        /// Order matters: the normal must exist before InitBelongInfo and InitRotation, and
        /// InitBelongInfo sets the spawn position and scale that InitPosition and InitScale copy.
        /// Transform steps are skipped without a game object, but InitWallHole still runs.
        /// </summary>
        protected virtual void Init(Wall wall)
        {
            Drag2DInfo dragInfo = GetDragInfo();
            if (CGMath.IsZeroVector2(dragInfo.m_DragItemNormal))
            {
                m_vNormal = ((-1) * wall.GetSegment().GetNormal());
            }
            else
            {
                m_vNormal = dragInfo.m_DragItemNormal;
            }
            InitBelongInfo(dragInfo);

            if (m_GameObject != null)
            {
                InitPosition();
                InitRotation();
                InitScale();
            }
            InitWallHole(wall,dragInfo);
        }
        /// <summary>
        /// Called for each polygon the hole brush creates. A polygon whose normal is within 0.0001
        /// of straight up is the bottom: (0,1,0) gives a dot of 1 and is the bottom, while (1,0,0)
        /// gives 0 and is a side.
        /// </summary>
        protected virtual LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon)
        {
            // 窗或门的底面那个面不算孔洞，单独处理
            if (CGMath.IsZeroFloat(Vector3.Dot(polygon.GetNormal(), Vector3.up) - 1f, 0.0001f))
            {
                polygon.PolyFlag = PolygonFlag.WinDoorHoleBottom;
                polygon.SetMaterial(m_WallHoleBottomMaterial);
            }
            else
            {
                polygon.PolyFlag = PolygonFlag.WinDoorHole;
                polygon.SetMaterial(m_WallHoleMaterial);
            }

            return this;
        }

        /// <summary>
        /// Returns with the brush untouched until the mesh is initialised. It throws when the drag
        /// info or segment is null. It only updates the brush data; the CSG model sees it after the
        /// dirty flag is set and UpdateBrush runs.
        /// </summary>
        protected virtual void InitWallHole( Wall wall,Drag2DInfo info )
        {
            if (!m_bMeshInited)
            {
                return;
            }
            Segment seg = wall.GetSegment();
			if (info == null) 
			{
				throw new System.Exception("[WinDoorBase InitWallHole] info is null");
			}
			if (seg == null) 
			{
				throw new System.Exception("[WinDoorBase InitWallHole] seg is null");
			}
			Floor floor = wall.GetOwner<Floor>();
            float width = info.GetWidth() * 0.5f;
            // Margin past each wall face: 0.01 for straight walls, or a fifth of the item's x size
            // on curved ones (size.x 1.2 gives 0.24).
            float moveDistance = seg.StructType == SegmentStructType.Curver ? info.m_vSize.x * 0.2f : 0.01f;
            float height = floor.GetStartHeight() + info.GetBaseHeight();
            // The base point lies on the wall line at sill height. A curved segment uses the drag
            // info's start point, since its own start vertex need not lie on that line.
            Vector3 vBasePos = CGMath.Vector2ToVector3( (seg.StructType == SegmentStructType.Curver ? info.m_StartPoint : seg.GetStart().GetVector()), height);

            Vector3 up = Vector3.up;
            Vector3 dir = CGMath.Vector2ToVector3((-1) * CGMath.VectorNormal(m_vNormal),0f);
   
            // dir comes from the normal through CGMath.VectorNormal. The model's position is
            // projected onto the line through the base point along dir and raised 0.01; the hole
            // spans plus and minus half the width along dir from there.
            Vector3 pos = CGMath.ProjectPointToLine(vBasePos, dir, m_GameObject.transform.position) + up * 0.01f;
            Vector3 right = dir * width;

            // The quad is pushed out on the normal side by half the wall thickness plus the
            // margin. For a 0.24 wall this is 0.13, and the depth of -(0.24 + 0.02) = -0.26 spans
            // 0.02 more than the wall.
            Vector3 toWall = CGMath.Vector2ToVector3(m_vNormal, 0f) * (wall.GetThickness()*0.5f + moveDistance);
            Vector3 vOffset = up * info.GetHeight();

            Vector3 vStart = pos - right + toWall;
            Vector3 vEnd = pos + right + toWall;
            Vector3 vStartHeight = vStart + vOffset;
            Vector3 vEndHeight = vEnd + vOffset;
            // Created once; later calls only refresh the material, depth and face points, so the
            // name and creation callback stay fixed.
            if (m_WallHole == null)
            {
                m_WallHole = new BrushData();
                m_WallHole.m_eCsgMode = CSGMode.Subtract;
                m_WallHole.m_Material = DefaultProperty.WALL_MATERIAL;
                m_WallHole.name = "hole_" + m_GameObject.name;
                m_WallHole.m_cbOnCreate = this.OnPolygonCreate;
                m_WallHole.m_objOwner = this;
                m_WallHole.m_eFlag = BrushFlag.WallHole;
            }

            m_WallHole.m_Material = m_WallHoleMaterial;
            m_WallHole.m_fThickness = -wall.GetThickness() - moveDistance * 2;
            m_WallHole.m_FacePoints = new List<Vector3>() { vStart, vStartHeight, vEndHeight, vEnd };
        }
        // 用来计算位置信息，假设门窗变化，计算出门窗在墙面的相对位置
        protected virtual void InitBelongInfo(Drag2DInfo info)
        {
            if (info != null)
            {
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
                Wall wall = (Wall)GetOwner<Wall>();
                Floor floor = wall.GetOwner<Floor>();
                Vector3 location = CGMath.Vector2ToVector3(info.GetvPos(), floor.GetStartHeight() + info.GetBaseHeight());
                m_SpawnInfo.SetPosition(location);
                m_SpawnInfo.SetScale(info.GetScale());
                // For example, start (0,0), end (4,0) and position (1,0) give a ratio of 1/4 =
                // 0.25.
                m_fRatio = Vector2.Distance(info.GetvPos(), m_vBelongStart) / Vector2.Distance(m_vBelongStart, m_vBelongEnd);
            }
            else
            {
                m_vBelongStart = Vector2.zero;
                m_vBelongEnd = Vector2.zero;
            }
        }

        /// <summary>
        /// Translate with a null relativeTo moves in world space, so the object ends up at the
        /// spawn position.
        /// </summary>
        protected virtual void InitPosition()
        {
            m_GameObject.transform.Translate(m_SpawnInfo.GetPosition() - m_GameObject.transform.position, null);
        }
        /// <summary>
        /// Looks at a point one unit along the normal, so the model's forward axis faces m_vNormal.
        /// </summary>
        protected virtual void InitRotation()
        {
            Vector3 front = CGMath.Vector2ToVector3(m_vNormal, 0f) + m_GameObject.transform.position;
            m_GameObject.transform.LookAt(front);
        }
        protected virtual void InitScale()
        {
            m_GameObject.transform.localScale = m_SpawnInfo.GetScale();
        }

        /// <summary>
        /// Remove-then-add replaces any copy registered under the same name before the model's
        /// brushes are rebuilt; clearing the flag stops repeat rebuilds each Tick.
        /// </summary>
        protected virtual void UpdateBrush()
        {
            if (m_bDirty && m_WallHole != null)
            {
                CsgModelFactory.Get("HouseBspToWall").RemoveBrush(m_WallHole.name);
                CsgModelFactory.Get("HouseBspToWall").AddBrush(m_WallHole);
                CsgModelFactory.Get("HouseBspToWall").UpdateBrushes(true);
                m_bDirty = false;
            }
        }
        public void MarkDirty()
        {
            m_bDirty = true;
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
        public bool IsDirty()
        {
            return m_bDirty;
        }
        /// <summary>
        /// An empty material is rejected with a warning. Data that is not a FlagPolygon goes to the
        /// base handling. For hole polygons, the flag picks which stored material is replaced; any
        /// other flag changes nothing here but is still passed to the CSG model.
        /// </summary>
        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            if (mat.IsEmpty())
            {
                Debug.LogWarning("[WindoorBase] change material failed");
                return;
            }
            FlagPolygon polygon = data as FlagPolygon;
            if (polygon == null)
            {
                base.ChangeMaterialPure(mat, data);
                return;
            }
            PolygonFlag mark = polygon.PolyFlag;
            switch (mark)
            {
                case PolygonFlag.WinDoorHole:
                    {
                        m_WallHoleMaterial = mat;
                    }
                    break;
                case PolygonFlag.WinDoorHoleBottom:
                    {
                        m_WallHoleBottomMaterial = mat;
                    }
                    break;
            }
            CsgModelFactory.Get("HouseBspToWall").ChangeMaterial(this, mark, mat);

            // 标记墙面对应的BSP重建
            Sington<House>.Instance().MarkDirty(true);
        }
        /// <summary>
        /// Casts two rays along the normal, front and back. On a wall not shared by rooms, the
        /// outward direction is simply the normal, isDouble is set when one ray hits Boundary and
        /// the other BSP, and the result is whether the wall is in a closed ring. Otherwise, a
        /// Boundary hit closer than 7 marks that side as outside, and the nearer one wins when both
        /// qualify.
        /// </summary>
        public bool IsFacingOuter(out Vector3 vDirToOuter, out bool isOutWall, out bool isDouble)
        {
            vDirToOuter = Vector3.zero;      // 主要是区分里外
            isOutWall = false;               // 是否外墙一侧
            isDouble = false;                // 同时在里外的边上

            // m_vNormal射线   
            if (!(m_Owner is Wall))
            {
                return false;
            }

            Vector3 vDirFront = CGMath.Vector2ToVector3(m_vNormal, 0f);

            Vector3 center = GetPosition();
            SpawnInfo spawn = GetSpawnInfo();
            // For example, size y 2.0 and scale y 1.1 give a height of 2.2, so the rays start 1.65
            // above the position.
            float height = spawn.GetSize().y* spawn.GetScale().y;
            
            center.y += height * 3 / 4f;
            Ray rayFront = new Ray(center, vDirFront);
            Ray rayBack = new Ray(center, (-1) * vDirFront);
            RaycastHit hitFront;
            // When a ray hits nothing, its hit's collider stays null; every check below tests for
            // that first.
            Physics.Raycast(rayFront, out hitFront, 10000f, HitCheck.OuterWinDoorCheckedLayers);
            RaycastHit hitBack;
            Physics.Raycast(rayBack, out hitBack, 10000f, HitCheck.OuterWinDoorCheckedLayers);

            Wall wall = m_Owner as Wall;        // 垂直方向

            // 墙体不属于内外墙
            if (!wall.IsSharedByRooms())
            {
                vDirToOuter = CGMath.Vector2ToVector3(m_vNormal, 0f);
                isOutWall = true;

                //面朝外射线击中房间
                if (hitFront.collider != null && hitFront.collider.gameObject.layer == LayerMask.NameToLayer("Boundary") &&
                    hitBack.collider != null && hitBack.collider.gameObject.layer == LayerMask.NameToLayer("BSP"))
                {
                    isDouble = true;
                }
                else if (hitFront.collider != null && hitFront.collider.gameObject.layer == LayerMask.NameToLayer("BSP") &&
                    hitBack.collider != null && hitBack.collider.gameObject.layer == LayerMask.NameToLayer("Boundary"))
                {
                    isDouble = true;
                }
                return wall.IsInClosedRing();
            }

            // Both rays hitting BSP means the item sits between rooms with no outside in either
            // direction.
            if (hitFront.collider != null && hitFront.collider.gameObject.layer == LayerMask.NameToLayer("BSP") &&
              hitBack.collider != null && hitBack.collider.gameObject.layer == LayerMask.NameToLayer("BSP"))
            {
                vDirToOuter = Vector3.zero;
                return false;
            }


            // 对应内线与外线的判断 如果都击中 选近的
            float fFront = 0.0f;
            bool bFrontOutside = false;
            if (hitFront.collider != null && hitFront.collider.gameObject.layer == LayerMask.NameToLayer("Boundary"))
            {
                fFront = Vector3.Distance(center, hitFront.point);
                if (fFront < 7f)
                {
                    bFrontOutside = true;
                    vDirToOuter = vDirFront;
                }
            }
            bool bBackOutside = false;
            if (hitBack.collider != null && hitBack.collider.gameObject.layer == LayerMask.NameToLayer("Boundary"))
            {
                float fBack = Vector3.Distance(center, hitBack.point);
                if (fBack < 7f)
                {
                    bBackOutside = true;
                    // With a front Boundary hit at 5 and a back one at 3, the back is nearer, so
                    // the outward direction is the reverse of the normal.
                    if (!bFrontOutside || fBack < fFront)
                    {
                        vDirToOuter = (-1f) * vDirFront;
                    }
                }
            }

            return bFrontOutside || bBackOutside;
        }

        /// <summary>
        /// True when the wall's segment belongs to fewer than two rooms; false for a non-wall owner
        /// or a missing segment.
        /// </summary>
        public bool IsEntryDoor()
        {
            if (!(m_Owner is Wall))
            {
                return false;
            }
            Wall wall = m_Owner as Wall;
            if (wall == null)
            {
                return false;
            }
            Segment seg = wall.GetSegment();
            if (seg == null)
            {
                return false;
            }
            if (seg.GetOwnerRooms().Count < 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True if any room sharing the segment has exactly one of the two names; the match is
        /// exact, with no trimming or case folding.
        /// </summary>
        public bool IsKitchenOrBathroom()
        {
            if (!(m_Owner is Wall))
            {
                return false;
            }
            Wall wall = m_Owner as Wall;
            if (wall == null)
            {
                return false;
            }
            Segment seg = wall.GetSegment();
            if (seg == null)
            {
                return false;
            }
            List<Room> rooms = seg.GetOwnerRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                string name = rooms[i].RoomName;
                if (name.Equals("厨房") || name.Equals("卫生间"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every failure path logs a warning, deletes the object and returns false. Steps run in
        /// order: wall from vertex indices, placement, normal, resource, materials, then owner,
        /// transform, attachment and model loading.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();
			// Replaced before any check, so a failed load still discards the previous resource.
			m_Resource = new MinoLix.DatabaseTableObj.Resource();
            if (info == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] No drag window&door info found!");
                DeleteMe();
                return false;
            }
            // Vertex indices resolve against the house's current floor, so that floor must be the
            // one being loaded.
            Floor currFloor = Sington<House>.Instance().GetCurrentFloor();
            OperationLayer layer = currFloor.OpLayer;

            // 读取/恢复关联信息
            OperationVertex start = null;
            OperationVertex end = null;
            XmlNode wallNode = parent.SelectSingleNode("RP");
            if (wallNode == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] wall node not found!");
                DeleteMe();
                return false;
            }
            string strStart = XmlWrapper.GetNodeValue(wallNode, "Start");
            string strEnd = XmlWrapper.GetNodeValue(wallNode, "End");
            if (string.IsNullOrEmpty(strStart) || string.IsNullOrEmpty(strEnd))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid Wall read!");
                DeleteMe();
                return false;
            }
            // A non-numeric or out-of-range index throws here and is reported as an invalid
            // segment point.
            try
            {
                List<OperationVertex> vertList = layer.GetLayerVertexList();
                start = vertList[int.Parse(strStart)];
                end = vertList[int.Parse(strEnd)];
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid segment point read: " + e.Message);
                DeleteMe();
                return false;
            }

            Segment seg = layer.GetSegment(start, end);
            if (seg == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid Wall with null segment read!");
                DeleteMe();
                return false;
            }

            Vector3 location = Vector3.zero;
            if (!(XmlWrapper.GetVector3(parent, "Location", out location)))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid location!");
                DeleteMe();
                return false;
            }
            // The stored location is in world space. With y 3.9 and a floor start height of 3.0,
            // the base height becomes 0.9.
            info.m_fBaseHeight = location.y - currFloor.GetStartHeight();

            Quaternion quatRot = Quaternion.identity;
            if (!(XmlWrapper.GetRotation(parent, "Rotation", out quatRot)))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid rotation!");
                DeleteMe();
                return false;
            }

            Vector3 scale = Vector3.one;
            if (!(XmlWrapper.GetVector3(parent, "Scale", out scale)))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid scale!");
                DeleteMe();
                return false;
            }

            info.m_vScale = scale;
            Vector2 normal = Vector2.zero;
            // A missing normal, or one within 0.01 of zero, falls back to the negated segment
            // normal, which is the same default Init uses.
            if (XmlWrapper.GetVector2(parent, "Normal", out normal))
            {
                if (!CGMath.IsZeroVector2(normal,0.01f))
                {
                    info.m_DragItemNormal = normal;
                }
                else
                {
                    info.m_DragItemNormal = (-1)* seg.GetNormal();
                }
            }
            else
            {
                info.m_DragItemNormal = (-1) * seg.GetNormal();
            }

            Vector2 curverStartPoint = Vector2.zero;
            if (XmlWrapper.GetVector2(parent, "CurverStartPoint", out curverStartPoint))
            {
                info.m_StartPoint = curverStartPoint;
            }

            XmlNode resNode = parent.SelectSingleNode("Resource");
            if (resNode == null)
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Resource node not found!");
                DeleteMe();
                return false;
            }
            info.m_strResPath = XmlWrapper.GetNodeValue(resNode, "Name");
            if (string.IsNullOrEmpty(info.m_strResPath))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid resource name found!");
                DeleteMe();
                return false;
            }
            if (!XmlWrapper.GetVector3(resNode, "Size", out info.m_vSize))
            {
                Debug.LogWarning("[WinDoorBase.SerializeIn] Invalid size!");
                DeleteMe();
                return false;
            }

            bool resFromCloud = false;
			string strResID = XmlWrapper.GetNodeValue (resNode, "AssetID");
			if (string.IsNullOrEmpty (strResID)) {
				resFromCloud = false;
				//没有AssetID，使用本地资源，将资源路径的前缀去掉
				int index = System.IO.Path.GetDirectoryName(info.m_strResPath).LastIndexOf ("WinDoor");
				if (index > 0) {
					info.m_strResPath = info.m_strResPath.Substring (index);
				}
			} else {
				// With an AssetID, the model comes from the resource GUID, and the size saved in
				// the file is copied into m_Resource.
				resFromCloud = true;
				m_Resource.Guid = strResID;
				m_Resource.X = info.m_vSize.x;
				m_Resource.Y = info.m_vSize.y;
				m_Resource.Z = info.m_vSize.z;
				info.m_resGuid = strResID;
			}

            // 读取材质信息
            MaterialSerializeIn(resNode);

            // 设置信息
            Wall wall = currFloor.GetWall(seg);
            // Ownership must be set before UpdateWithDragInfo, which returns early unless the
            // owner is a wall.
            SetOwner(wall);

            // 根据存的信息算出隔离区位置
            m_SpawnInfo.SetSize(info.m_vSize);
            // Saved values are applied directly first; UpdateWithDragInfo then recomputes the
            // placement from the attached segment.
            m_SpawnInfo.SetLocationInfo(location, quatRot, scale);
            m_GameObject.transform.position = location;
            m_GameObject.transform.localRotation = quatRot;
            m_GameObject.transform.localScale = scale;

            // 关联对象
            info.AttachSegment(seg, CGMath.Vector3ToVector2(location));

            // 设置正确的位置信息，避免误差
            UpdateWithDragInfo();

            // Re-stores the same drag info object that GetDragInfo returned at the start.
            GetSpawnInfo().SetUserData(info);
            // 创建模型
            if (resFromCloud)
            {
                // Cloud models start a placeholder load at the saved size and initialise
                // asynchronously; local ones are resolved under the streaming assets path and
                // swapped in directly.
                StartLoading(info.m_vSize, m_SpawnInfo.GetPlaceType());
                Sington<SpawnManager>.Instance().StartToInitModelAsync(this, m_Resource, info);
            }
            else
            {
                string resName = FilePathManager.GetStreamingAssetPath(info.m_strResPath);
                Sington<SpawnManager>.Instance().ReplaceModel(this, resName, info.m_vSize, info);
            }

			// Optional hole materials, read last; absent entries keep the current ones, which
			// OnPolygonCreate applies when the hole polygons are created.
			EmMaterial winmearial = null;
			XmlWrapper.GetMaterial(parent, "WallHoleMaterial", out winmearial);
			if (winmearial != null) {
				m_WallHoleMaterial = winmearial;
			}

			EmMaterial winbottommaterial = null;
			XmlWrapper.GetMaterial(parent, "WallHoleBottomMaterial", out winbottommaterial);
			if (winbottommaterial != null) {
				m_WallHoleBottomMaterial = winbottommaterial;
			}
            return true;
        }

        /// <summary>
        /// Mirror of SerializeIn. It needs a Wall owner and an attached segment, whose endpoints
        /// are written as indices found in the floor's operation layer with a 0.001 tolerance.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            Drag2DInfo info = GetDragInfo();
            Floor currFloor = LogicObject.Cast<Wall>(m_Owner).GetOwner<Floor>();
            // 写入墙面信息
            XmlWrapper.CreateAttribute(doc, parent, "type", info.m_eType.ToString());
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName.ToString());
            OperationVertex start = info.m_Attached.GetStart();
            OperationVertex end = info.m_Attached.GetEnd();
            int startIdx = currFloor.OpLayer.GetVertexIndex(start.GetVector(), 0.001f);
            int endIdx = currFloor.OpLayer.GetVertexIndex(end.GetVector(), 0.001f);
            XmlNode relateNode = XmlWrapper.CreateSubNode(doc, parent, "RP");
            XmlWrapper.CreateNode(doc, relateNode, "Start", startIdx.ToString());
            XmlWrapper.CreateNode(doc, relateNode, "End", endIdx.ToString());
            XmlWrapper.CreateVector3Node(doc, parent, "Location", m_SpawnInfo.GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", m_SpawnInfo.GetRotation());
            XmlWrapper.CreateVector3Node(doc, parent, "Scale", m_SpawnInfo.GetScale());
            XmlWrapper.CreateVector2Node(doc, parent, "Normal", info.m_DragItemNormal);
            XmlWrapper.CreateVector2Node(doc, parent, "CurverStartPoint", info.m_StartPoint);
            XmlNode resNode = XmlWrapper.CreateSubNode(doc, parent, "Resource");
            // An empty AssetID makes SerializeIn take the local-path branch on load.
            string strResId = "";
            if (m_Resource != null)
            {
                strResId = m_Resource.Guid;
            }
            XmlWrapper.CreateNode(doc, resNode, "AssetID", strResId);
            XmlWrapper.CreateNode(doc, resNode, "Name", info.m_strResPath);
            XmlWrapper.CreateVector3Node(doc, resNode, "Size", m_SpawnInfo.GetSize());
            // 材质信息写入
            MaterialSerializeOut(doc, resNode);

            XmlWrapper.CreateNode(doc, parent, "Business", "");

			// Both hole materials are written under their own element names, which SerializeIn
			// reads back as optional.
			XmlNode windoormaterial = doc.CreateNode (XmlNodeType.Element, "WallHoleMaterial", null);
			parent.AppendChild (windoormaterial);
			m_WallHoleMaterial.SerializeOut (doc, windoormaterial);
			XmlNode windoorbottommaterial = doc.CreateNode (XmlNodeType.Element, "WallHoleBottomMaterial", null);
			parent.AppendChild (windoorbottommaterial);
			m_WallHoleBottomMaterial.SerializeOut (doc, windoorbottommaterial);
        }
	}
}
