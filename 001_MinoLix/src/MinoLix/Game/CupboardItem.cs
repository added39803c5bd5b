/*
 * A cupboard part that can be placed, dragged, rotated, scaled, hidden, restored and attached to
 * another cupboard part. Its spawn place type decides its rotation axis and angle, and which
 * Adjust method positions it while dragging. A drag runs in order. OnMoveBegin stores the offset
 * from the hit point and turns off action notification. OnMoving raycasts on each mouse move and
 * applies the adjusted pose. OnMoveEnd turns notification back on, reapplies the pose and calls
 * TryAttach. The Adjust methods snap the part onto a plane built from points that CupboardEditView
 * gives for the part under the cursor. They record that part's resource Guid and distance as
 * strings. DeleteMe and Recover hide and show the GameObject and notify observers rather than
 * destroying it.
 */
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.CupboardTool;
using MinoLix.Game.HammerItem;
using MinoLix.UIMgr;
using UnityEngine;
using MinoLix.Game.States;
using MinoLix.DatabaseTableObj;
using System.Collections.Generic;

namespace MinoLix.Game
{
    /// <summary>
    /// SetScale sends this event instead of Obj3DScaled when the item is the main cupboard.
    /// </summary>
    public class GroupScaled : ObservedEvent
    {
    }

    [Selection(SelectMask.Cupboard)]
    public class CupboardItem : MovableObject
    {
        public bool IsAnimating;
        /// <summary>
        /// Chooses which scale event SetScale sends.
        /// </summary>
        public bool IsMainCup;
        public bool IsTableBoard;
        /// <summary>
        /// Set to true in OnMeshInited.
        /// </summary>
        public bool IsItemInited;

        /// <summary>
        /// AttachObjGuid and AttachDistance are written by the Adjust methods. The distance is the
        /// float distance to the hit part as text, measured from this part's position before the
        /// current move step is applied.
        /// </summary>
        public string AttachObjGuid = "";
        public string AttachDistance = "";

        public Transform Parent
        {
            get;
            set;
        }

        public Group BelongGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Wall, handle and door-face parts turn about Vector3.forward, floor and ceiling parts
        /// about Vector3.up, and any other place type gets a zero axis.
        /// </summary>
        public override Vector3 GetRotateAxis()
        {
            switch (this.GetSpawnInfo().GetPlaceType())
            {
                case PlaceType.Wall:
                {
                    return Vector3.forward;
                }
                case PlaceType.Floor:
                {
                    return Vector3.up;
                }
                case PlaceType.Ceiling:
                case PlaceType.DropCeiling:
                {
                    return Vector3.up;
                }
                case PlaceType.FCL_Handle:
                {
                    return Vector3.forward;
                }
                case PlaceType.FCL_DoorFace:
                {
                    return Vector3.forward;
                }
                default:
                {
                    return Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Reads the Euler component that matches GetRotateAxis from the local rotation. Unity
        /// reports this as 0 to 360, so a floor part turned -90 degrees about y returns 270.
        /// Returns 0 with no GameObject or for any other place type.
        /// </summary>
        public override float GetAxisAngle()
        {
            if (null == m_GameObject)
            {
                return 0f;
            }

            switch (this.GetSpawnInfo().GetPlaceType())
            {
                case PlaceType.Wall://animate on wall Z axis
                {
                    return m_GameObject.transform.localRotation.eulerAngles.z;
                }
                case PlaceType.Floor:
                case PlaceType.Ceiling:
                case PlaceType.DropCeiling:
                {
                    return m_GameObject.transform.localRotation.eulerAngles.y;
                }
                case PlaceType.FCL_Handle:
                {
                    return m_GameObject.transform.localRotation.eulerAngles.z;
                }
                case PlaceType.FCL_DoorFace:
                {
                    return m_GameObject.transform.localRotation.eulerAngles.z;
                }
                default:
                {
                    return 0f;
                }
            }
        }

        public virtual void RotateAround(float fAngle)
        {
            if (null == m_GameObject)
            {
                return;
            }

            // The axis comes from GetRotateAxis, so the rotation follows the place type.
            SetRotation(fAngle, this.GetRotateAxis());
        }

        public override int CanHitLayers()
        {
            return HitCheck.DragCheckLayers;
        }

        public override void SetScale(Vector3 vScale)
        {
            if (null == m_GameObject)
            {
                return;
            }

            // The transform and the spawn info both get the new scale, so saved state matches what
            // is shown.
            m_GameObject.transform.localScale = vScale;
            m_SpawnInfo.SetScale(vScale);

            if (IsMainCup)
            {
                Notify(new GroupScaled());
            }
            else
            {
                Notify(new Obj3DScaled());
            }

            OnScaleChanged();
        }

        public override void OnInstantiated()
        {
            base.OnInstantiated();

            // Loading starts only when the spawn info holds a nonzero size.
            if (m_SpawnInfo.GetSize() != Vector3.zero)
            {
                StartLoading(m_SpawnInfo.GetSize(), m_SpawnInfo.GetPlaceType());
            }
        }

        public override void DeleteMe()
        {
            // This is a soft delete: the item is flagged, observers are told, it is deselected
            // (which hides the assist axis) and it is hidden. Recover reverses this but does not
            // reselect it.
            m_bDeleteMe = true;
            Notify(new ObjDeleteEvent());
            this.SelectMe(false);
            if (m_GameObject != null)
                m_GameObject.SetActive(false);
        }

        public override void SelectMe(bool bSelect)
        {
            base.SelectMe(bSelect);

            TryShowAxis(bSelect);
        }

        private void TryShowAxis(bool bShow)
        {
            var stateCur = Sington<MinoLix.StatMgr.StateMgr>.Instance().GetCurState();
            // The assist axis appears only when selecting in a CupboardBaseState other than
            // NewCupboardEditState, and only if the group's main item is floor-placed. It is
            // attached to that main item, not to this part. Selecting in any other case leaves the
            // axis as it was, and deselecting hides it.
            if (bShow && stateCur is CupboardBaseState && !(stateCur is NewCupboardEditState))
            {
                var belongGroup = this.BelongGroup;
                if (belongGroup != null)
                {
                    if (belongGroup.MainItem.GetSpawnInfo().GetPlaceType() == PlaceType.Floor)
                    {
                        CupboardItem mainItem = belongGroup.MainItem;
                        Sington<MoveObjAxisManager>.Instance().ShowAssistAxis(mainItem);
                    }
                }
            }
            else
            {
                Sington<MoveObjAxisManager>.Instance().HideAssisAxis();
            }
        }

        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);

            IsItemInited = true;
        }

        //撤销删除操作
        public override void Recover()
        {
            m_bDeleteMe = false;
            Notify(new ObjRecoverEvent());
            if (m_GameObject != null)
                m_GameObject.SetActive(true);
        }

        //设置材质替换信息（工程读档）
        public void MaterialSerializeIn(MinoLix.Game.Main.SingleDetailInfo single)
        {
            // Entries are loaded only when the list is non-empty.
            if (single.m_lstMats.Count > 0)
            {
                MaterialSerializeIn(single.m_lstMats);
            }
        }

        //设置材质替换信息
        public void MaterialSerializeIn(List<global::MatPartInfo> lstInfo)
        {
            // Each entry becomes a material override keyed by its converted ID. Negative IDs or
            // sub-IDs are skipped with a warning. An ID already present in
            // m_dictChangeMaterialInfo makes Dictionary.Add throw ArgumentException.
            foreach (global::MatPartInfo info in lstInfo)
            {
                EmMaterial material = new EmMaterial(info.AssetId, info.Name, info.Bussiness);
                int key = System.Convert.ToInt32(info.ID);
                int subid = System.Convert.ToInt32(info.SubID);
                if (key >= 0 && subid >= 0)
                {
                    m_dictChangeMaterialInfo.Add(key, new Object3DMaterialInfo(null, material, info.PartName, subid, this));
                }
                else
                {
                    UnityEngine.Debug.LogWarning("[CupboardItem.MaterialSerializeIn] Invalid change material info: "+m_strName);
                }
            }
        }

        /// <summary>
        /// Loads the same material overrides as MaterialSerializeIn(SingleDetailInfo), with the
        /// same rules for each entry.
        /// </summary>
        public void LoadMatRes(MinoLix.Game.Main.SingleDetailInfo singleInfo)
        {
            if (singleInfo.m_lstMats.Count > 0)
            {
                List<global::MatPartInfo> lstInfo = singleInfo.m_lstMats;
                if (lstInfo != null)
                {
                    foreach (global::MatPartInfo info in lstInfo)
                    {
                        EmMaterial material = new EmMaterial(info.AssetId, info.Name, info.Bussiness);
                        int key = System.Convert.ToInt32(info.ID);
                        int subid = System.Convert.ToInt32(info.SubID);
                        string partName = info.PartName;
                        if (key >= 0 && subid >= 0)
                        {
                            m_dictChangeMaterialInfo.Add(key, new Object3DMaterialInfo(null, material, partName, subid, this));
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning("[Object3D.MaterialSerializeIn] Invalid change material info: "+m_strName);
                        }
                    }
                }
            }
        }

        public override bool OnMoveBegin(Ray initRay, Vector3 vHit)
        {
            // Action notification stays off until OnMoveEnd, and m_LastMoveOn starts empty for
            // each drag.
            IsNotifyAction = false;
            m_LastMoveOn = null;
            m_vOriginalOffset = Vector3.zero;

            // Wall parts raycast again from the current mouse position and take the offset from
            // that hit. If the ray misses, the offset stays zero. Other types use vHit directly.
            if (GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
            {
                if (HitCheck.HSRaycast(Sington<MinoLix.CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out m_HitResult, CanHitLayers()))
                {
                    m_vOriginalOffset = this.GetPosition() - m_HitResult.HitInfo.point;
                }
            }
            else
            {
                m_vOriginalOffset = this.GetPosition() - vHit;
            }
            return true;
        }

        public override bool OnMoving()
        {
            // A mouse delta that CGMath.IsZeroVector treats as zero (tolerance 1) ends the step
            // with no change.
            if (CGMath.IsZeroVector(Sington<InputController>.Instance().GetMouseMoveDelta(), 1f))
            {
                return false;
            }

            Ray ray = Sington<MinoLix.CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            if (HitCheck.HSRaycast(ray, out m_HitResult, HitCheck.DragCheckLayers))
            {
                if (m_HitResult.HitPolyon != null)
                {
                    // Hits on the top of an outer wall are rejected.
                    if (m_HitResult.HitPolyon.PolyFlag == PolygonFlag.OuterWallTop)
                    {
                        return false;
                    }
                }

                Vector3 newPos = m_HitResult.HitInfo.point;
                PlaceType ePlaceType = GetSpawnInfo().GetPlaceType();
                if (ePlaceType == PlaceType.Wall)
                {
                    newPos = m_HitResult.HitInfo.point + m_vOriginalOffset;
                }
                else
                {
                    bool bSettle = false;
                    // Parts that can move on a plane keep their grab offset only while the hit
                    // normal is within 0.1 of GetHitResultNormal. The ray is then intersected with
                    // the plane through the grab point. For example, a part grabbed 0.2 to the
                    // side keeps that offset while sliding across surfaces facing the same way.
                    if (CanMoveOnPlane())
                    {
                        Vector3 vHitNormal = Vector3.zero;
                        if (GetHitResultNormal(m_HitResult, out vHitNormal))
                        {
                            Vector3 vHitResultNormal = m_HitResult.HitInfo.normal;
                            if (CGMath.IsZeroVector(vHitNormal - vHitResultNormal, 0.1f))
                            {
                                Vector3 pointOnPlane = GetPosition() - m_vOriginalOffset;
                                Vector3 vIntersect = Vector3.zero;
                                if (CGMath.LinePlaneIntersect(ray.origin, ray.direction, 
                                    new Plane(vHitNormal, pointOnPlane), out vIntersect, 0.01f) > 0)
                                {
                                    newPos = vIntersect + m_vOriginalOffset;
                                    bSettle = true;
                                }
                            }
                        }
                    }

                    if (!bSettle)
                    {
                        // Without a plane hit, the offset is dropped, so this step and later ones
                        // follow the raw hit point.
                        m_vOriginalOffset = Vector3.zero;
                    }
                }

                // Moves of 0.001 units or less are ignored.
                if (Vector3.Distance(newPos, GetPosition()) <= 0.001f)
                {
                    return false;
                }

                // When TestAdjoinFloorObjToWall returns true, the offset is re-derived from the
                // current position and the step counts as moved, with no Adjust method called.
                if (this.TestAdjoinFloorObjToWall(m_HitResult, newPos))
                {
                    m_vOriginalOffset = GetPosition() - m_HitResult.HitInfo.point;
                    return true;
                }

                bool bRet = true;
                Quaternion newRot = GetRotation();
                // Each place type picks its snapping method, which may change newPos and newRot. A
                // door face uses AdjustWallCupLocation over a wall-placed object and
                // AdjustDoorfaceLocation over any other object. It keeps the raw pose when no
                // Object3D is hit. Other types also keep the raw pose.
                if (ePlaceType == PlaceType.Floor)
                {
                    bRet = AdjustFloorLocation(m_HitResult, ref newPos, ref newRot);
                }
                else if (ePlaceType == PlaceType.Wall)
                {
                    bRet = AdjustWallLocation(m_HitResult, ref newPos, ref newRot, ray);
                }
                else if (ePlaceType == PlaceType.Ceiling || ePlaceType == PlaceType.DropCeiling)
                {
                    bRet = AdjustCeilingLocation(m_HitResult, ref newPos, ref newRot);
                }
                else if (ePlaceType == PlaceType.FCL_Handle)
                {
                    bRet = AdjustHandlerLocation(m_HitResult, m_vOriginalOffset, out newPos, ref newRot);
                }
                else if (ePlaceType == PlaceType.FCL_DoorFace && m_HitResult.HitObject3D != null && m_HitResult.HitObject3D.GetSpawnInfo().GetPlaceType() != PlaceType.Wall)
                {
                    bRet = AdjustDoorfaceLocation(m_HitResult, m_vOriginalOffset, out newPos, ref newRot);
                }
                else if (ePlaceType == PlaceType.FCL_DoorFace && m_HitResult.HitObject3D != null && m_HitResult.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
                {
                    bRet = AdjustWallCupLocation(m_HitResult, out newPos, ref newRot);
                }
                else if (ePlaceType == PlaceType.FCL_Drawer)
                {
                    bRet = AdjustDrawerLocation(m_HitResult, m_vOriginalOffset, out newPos, ref newRot);
                }

                // The new pose is applied only when the chosen method accepts it.
                if (bRet)
                {
                    SetPosition(newPos);
                    SetRotation(newRot);
                    return true;
                }
            }
            return false;
        }

        public override void OnMoveEnd()
        {
            IsNotifyAction = true;
            // The final pose is reapplied now that IsNotifyAction is true again. Then TryAttach
            // gets the part recorded in m_LastMoveOn.
            SetPosition(GetPosition());
            SetRotation(GetRotation());
            TryAttach(m_LastMoveOn);
        }

        /// <summary>
        /// Copies the rotation of the CupboardItem under the cursor and projects the hit point onto
        /// the plane through the first three GetStartPoint points. Unity's Plane keeps a normal n
        /// and distance d with n·x + d = 0, so ProjectOnPlane minus d·n lands on that plane. For
        /// example, with n = (0,0,1), d = -2 and a hit at (1,1,2.3), the result is (1,1,0) +
        /// (0,0,2) = (1,1,2). Returns false only when no Object3D was hit.
        /// </summary>
        public bool AdjustDoorfaceLocation(HitResult hit, Vector3 Offset, out Vector3 vPos, ref Quaternion qRot)
        {
            vPos = hit.HitInfo.point + Offset;
            if (hit.HitObject3D != null)
            {
                CupboardItem CupTopObject = hit.HitObject3D as CupboardItem;
                CupboardItem CupObject = this as CupboardItem;

                if (CupTopObject != null && CupObject != null)
                {
                    Vector3[] pPos;
                    Sington<UIController>.Instance().GetView<CupboardEditView>().GetStartPoint(CupTopObject, out pPos);
                    Plane plane = new Plane();
                    plane.Set3Points(pPos[0], pPos[1], pPos[2]);
                    qRot = CupTopObject.GetRotation();

                    vPos = Vector3.ProjectOnPlane(hit.HitInfo.point, plane.normal) - plane.distance * plane.normal;
                    if (hit.HitObject3D == null)
                    {
                        vPos = hit.HitInfo.point + Offset;
                        qRot = CupTopObject.GetRotation();
                    }
                    CupObject.AttachObjGuid = (CupTopObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                    string d = Vector3.Distance(CupTopObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                    CupObject.AttachDistance = d;
                }
                else
                {
                    // When the hit object is not a CupboardItem, the position falls back to the
                    // spawn info position.
                    vPos = CupObject.GetSpawnInfo().GetPosition();
                    if (CupTopObject != null)
                    {
                        qRot = CupTopObject.GetRotation();
                        CupObject.AttachObjGuid = (CupTopObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                        string d = Vector3.Distance(CupTopObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                        CupObject.AttachDistance = d;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Snaps only onto a CupboardItem whose place type is FCL_DoorFace, using the same plane
        /// projection as AdjustDoorfaceLocation. Over any other CupboardItem, it keeps the spawn
        /// position but still copies that item's rotation and attach data.
        /// </summary>
        public bool AdjustHandlerLocation(HitResult hit, Vector3 Offset, out Vector3 vPos, ref Quaternion qRot)
        {
            vPos = hit.HitInfo.point + Offset;
            if (hit.HitObject3D != null)
            {
                CupboardItem CupFrontObject = hit.HitObject3D as CupboardItem;
                CupboardItem CupObject = this as CupboardItem;

                if (CupFrontObject != null && CupObject != null && CupFrontObject.GetSpawnInfo().GetPlaceType() == PlaceType.FCL_DoorFace)
                {
                    Vector3[] pPos;
                    Sington<UIController>.Instance().GetView<CupboardEditView>().GetStartPoint(CupFrontObject, out pPos);
                    Plane plane = new Plane();
                    plane.Set3Points(pPos[0], pPos[1], pPos[2]);
                    qRot = CupFrontObject.GetRotation();

                    vPos = Vector3.ProjectOnPlane(hit.HitInfo.point, plane.normal) - plane.distance * plane.normal;
                    CupObject.AttachObjGuid = (CupFrontObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                    string d = Vector3.Distance(CupFrontObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                    CupObject.AttachDistance = d;
                }
                else
                {
                    vPos = CupObject.GetSpawnInfo().GetPosition();
                    if (CupFrontObject != null)
                    {
                        qRot = CupFrontObject.GetRotation();
                        CupObject.AttachObjGuid = (CupFrontObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                        string d = Vector3.Distance(CupFrontObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                        CupObject.AttachDistance = d;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Projects onto the hit part's start plane, then moves back along this part's own local +Z
        /// by half its scaled depth minus 0.001. For example, with size z 0.5 and scale z 1, halfZ
        /// is 0.25 and the move is 0.249.
        /// </summary>
        public bool AdjustDrawerLocation(HitResult hit, Vector3 Offset, out Vector3 vPos, ref Quaternion qRot)
        {
            vPos = hit.HitInfo.point + Offset;
            if (hit.HitObject3D != null)
            {
                CupboardItem CupSideObject = hit.HitObject3D as CupboardItem;
                CupboardItem CupObject = this as CupboardItem;

                if (CupSideObject != null && CupObject != null)
                {
                    var offsetVal = 0.001f;
                    Vector3[] pPos;
                    Sington<UIController>.Instance().GetView<CupboardEditView>().GetStartPoint(CupSideObject, out pPos);
                    Plane plane = new Plane();
                    plane.Set3Points(pPos[0], pPos[1], pPos[2]);
                    var offset = CupObject.GetTransform().TransformVector(new Vector3(0, 0, 1)).normalized;
                    var halfZ = CupObject.GetScale().z * CupObject.GetSpawnInfo().GetSize().z / 2;
                    qRot = CupSideObject.GetRotation();
                    vPos = Vector3.ProjectOnPlane(hit.HitInfo.point, plane.normal) - plane.distance * plane.normal - offset * (halfZ - offsetVal);
                    CupObject.AttachObjGuid = (CupSideObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                    string d = Vector3.Distance(CupSideObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                    CupObject.AttachDistance = d;
                }
                else
                {
                    vPos = CupObject.GetSpawnInfo().GetPosition();
                    if (CupSideObject != null)
                    {
                        qRot = CupSideObject.GetRotation();
                        CupObject.AttachObjGuid = (CupSideObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                        string d = Vector3.Distance(CupSideObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                        CupObject.AttachDistance = d;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used for door faces over a wall-placed part. Its plane comes from GetTopPoints rather
        /// than GetStartPoint, with no offset applied. In the fallback it records attach data but,
        /// unlike the other Adjust methods, does not copy the rotation.
        /// </summary>
        public bool AdjustWallCupLocation(HitResult hit, out Vector3 vPos, ref Quaternion qRot)
        {
            vPos = hit.HitInfo.point;
            if (hit.HitObject3D != null)
            {
                CupboardItem CupSideObject = hit.HitObject3D as CupboardItem;
                CupboardItem CupObject = this as CupboardItem;

                if (CupSideObject != null && CupObject != null)
                {
                    Vector3[] pPos;
                    Sington<UIController>.Instance().GetView<CupboardEditView>().GetTopPoints(CupSideObject, out pPos);
                    Plane plane = new Plane();
                    plane.Set3Points(pPos[0], pPos[1], pPos[2]);
                    qRot = CupSideObject.GetRotation();
                    vPos = Vector3.ProjectOnPlane(hit.HitInfo.point, plane.normal) - plane.distance * plane.normal;
                    CupObject.AttachObjGuid = (CupSideObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                    string d = Vector3.Distance(CupSideObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                    CupObject.AttachDistance = d;
                }
                else
                {
                    vPos = CupObject.GetSpawnInfo().GetPosition();
                    if (CupSideObject != null)
                    {
                        CupObject.AttachObjGuid = (CupSideObject.GetSpawnInfo().GetUserData() as Resource).Guid;
                        string d = Vector3.Distance(CupSideObject.GetTransform().position, CupObject.GetTransform().position).ToString();
                        CupObject.AttachDistance = d;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
