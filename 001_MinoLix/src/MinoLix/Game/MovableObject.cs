/*
 * Moves a placed 3D object by mouse drag and fits it to floors, walls and ceilings. OnMoveBegin
 * records the object's current attachment and the offset between its position and the point under
 * the cursor. On each OnMoving call, a ray is cast from the mouse. The candidate point slides
 * along the grabbed surface while the cursor stays on it. A floor object is then snapped against
 * room walls, or the point is passed to the Adjust*Location method for its place type, which sets
 * height, rotation and distance from the wall. OnMoveEnd commits the pose and attaches the object
 * to what it was last moved onto. m_HitResult, m_LastHitResult and m_vOriginalOffset carry state
 * between frames, so OnMoveBegin must run before OnMoving.
 */
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.WallFace;
using Gamelogic.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace MinoLix.Game
{
    public class MovableObject : Object3D
    {
        /// <summary>
        /// Ignores initRay and casts its own ray from the current mouse position. It returns false
        /// on a miss, but the notification flag and m_LastMoveOn are already set by then.
        /// </summary>
        public override bool OnMoveBegin(Ray initRay, Vector3 vHit)
        {
            // Turned back on in OnMoveEnd, so the drag runs with this flag off.
            IsNotifyAction = false;
            // Kept as the attach target in case nothing else is moved onto during the drag.
            m_LastMoveOn = GetAttached();

            if (HitCheck.HSRaycast(CameraMgr.CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out m_HitResult, CanHitLayers()))
            {
                m_LastHitResult = m_HitResult;
                m_vOriginalOffset = Vector3.zero;
                // Wall objects take the offset from the fresh ray hit, and other objects from the
                // caller's vHit. Example: position (2,0,3) with vHit (2.5,0,3) gives offset
                // (-0.5,0,0), so the grab point stays under the cursor.
                if (GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
                {
                    m_vOriginalOffset = GetPosition() - m_HitResult.HitInfo.point;
                }
                else
                {
                    m_vOriginalOffset = GetPosition() - vHit;
                }

                return true;
            }
                
            return false;
        }

        public override bool OnMoving()
        {
            // Does nothing while the mouse has not moved or while Ctrl is held.
            if (CGMath.IsZeroVector(InputController.Instance().GetMouseMoveDelta()) || InputController.Instance().OnCtrlKeyState)
                return false;

            Ray ray = CameraMgr.CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            if (HitCheck.HSRaycast(ray, out m_HitResult, CanHitLayers()))
            {
                // A hit on an outer wall top is refused, but it is still stored as the last hit so
                // that CanMoveOnPlane compares against it on the next frame.
                if (m_HitResult.HitPolyon != null && m_HitResult.HitPolyon.PolyFlag == PolygonFlag.OuterWallTop)
                {
                    m_LastHitResult = m_HitResult;
                    return false;
                }

                Vector3 vNewPosition = m_HitResult.HitInfo.point;
                PlaceType placeType = GetSpawnInfo().GetPlaceType();
                if (placeType == PlaceType.Wall)
                {
                    // Wall objects follow the hit point shifted by the grab offset.
                    vNewPosition = m_HitResult.HitInfo.point + m_vOriginalOffset;
                }
                else
                {
                    bool bInnerObjectHit = false;

                    // While the cursor stays on the same surface as on the last frame, and that
                    // surface's expected normal matches the hit normal within 0.1, the ray is cut
                    // against a plane through the grab point. The object then slides on that plane
                    // instead of jumping to surface features.
                    if (CanMoveOnPlane())
                    {
                        Vector3 vFitNormal = Vector3.zero;
                        if (GetHitResultNormal(m_HitResult, out vFitNormal))
                        {
                            Vector3 vMouseNormal = m_HitResult.HitInfo.normal;
                            if (CGMath.IsZeroVector(vFitNormal - vMouseNormal, 0.1f))
                            {
                                // The grab point: the object position minus the offset recorded in
                                // OnMoveBegin.
                                Vector3 vHitPoint = GetPosition() - m_vOriginalOffset;
                                Vector3 vNewPos = Vector3.zero;
                                // Only a positive result is taken as a usable intersection.
                                if (CGMath.LinePlaneIntersect(ray.origin, ray.direction, new Plane(vFitNormal, vHitPoint), out vNewPos) > 0)
                                {
                                    vNewPosition = vNewPos + m_vOriginalOffset;
                                    bInnerObjectHit = true;
                                }
                            }
                        }
                    }

                    // When sliding on the plane is not possible, the offset is dropped, so the
                    // object's own position moves to the hit point.
                    if (!bInnerObjectHit)
                        m_vOriginalOffset = Vector3.zero;
                }

                // Updated before the early returns below, so that the next frame's same-surface
                // test uses this hit.
                m_LastHitResult = m_HitResult;
                // Moves of 0.001 units or less are ignored.
                if (Vector3.Distance(vNewPosition, GetPosition()) <= 0.001f)
                    return false;

                // Snapping against room walls is tried for single floor objects and may already
                // set rotation and position. When it succeeds, the grab offset is taken again from
                // the new position and no attach target is kept.
                if (!(this is ObjectGroup) && TestAdjoinFloorObjToWall(m_HitResult, vNewPosition))
                {
                    m_vOriginalOffset = GetPosition() - m_HitResult.HitInfo.point;
                    m_LastMoveOn = null;
                    return true;
                }

                // If the place type has no branch below, the unadjusted candidate position is
                // used.
                bool bSnap = true;
                Quaternion qRot = GetRotation();
                if ((this is ObjectGroup) || InputController.Instance().OnAltKeyState)
                {
                    // Groups, and any object while Alt is held, get only the group adjustment,
                    // which keeps their spawn height in top-view states.
                    bSnap = AdjustObjectGroupLocation(m_HitResult, ref vNewPosition, ref qRot);
                }
                else if (placeType == PlaceType.Floor)
                {
                    bSnap = AdjustFloorLocation(m_HitResult, ref vNewPosition, ref qRot);
                }
                else if (placeType == PlaceType.Wall)
                {
                    bSnap = AdjustWallLocation(m_HitResult, ref vNewPosition, ref qRot, ray);
                }
                else if (placeType == PlaceType.Ceiling || placeType== PlaceType.DropCeiling)
                {
                    bSnap = AdjustCeilingLocation(m_HitResult, ref vNewPosition, ref qRot);                    
                }

                // Nothing is moved when the adjuster refuses the location.
                if (bSnap)
                {
                    SetPosition(vNewPosition);
                    SetRotation(qRot);
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// True only when this hit and the last one are on the same Object3D, on polygons with the
        /// same flag, or on the same custom mesh. These are checked in that order, and a mix of
        /// kinds gives false.
        /// </summary>
        protected bool CanMoveOnPlane()
        {
            bool bRet = false;
            if (m_LastHitResult.HitObject3D != null && m_HitResult.HitObject3D != null)
            {
                bRet = m_LastHitResult.HitObject3D == m_HitResult.HitObject3D;
            }
            else if (m_LastHitResult.HitPolyon != null && m_HitResult.HitPolyon != null)
            {
                bRet = m_LastHitResult.HitPolyon.PolyFlag == m_HitResult.HitPolyon.PolyFlag;
            }
            else if (m_LastHitResult.HitCustomMesh != null && m_HitResult.HitCustomMesh != null)
            {
                bRet = m_LastHitResult.HitCustomMesh == m_HitResult.HitCustomMesh;
            }

            return bRet;
        }

        /// <summary>
        /// Derives the expected surface normal. A polygon gives its own normal, and a zero normal
        /// fails. A floor object gives up, a ceiling or drop-ceiling object gives down, and a wall
        /// object gives its root's forward axis in world space. A custom mesh gives its normal. Any
        /// other place type gives false.
        /// </summary>
        protected bool GetHitResultNormal(HitResult result, out Vector3 vNormal)
        {
            vNormal = Vector3.zero;

            if (result.HitPolyon != null)
            {
                vNormal = result.HitPolyon.GetNormal();
                return (vNormal != Vector3.zero);
            }
            else if (result.HitObject3D != null)
            {
                PlaceType objectPlaceType = result.HitObject3D.GetSpawnInfo().GetPlaceType();
                if (objectPlaceType == PlaceType.Floor)
                {
                    vNormal = Vector3.up;
                    return true;
                }
                else if (objectPlaceType == PlaceType.Ceiling || objectPlaceType == PlaceType.DropCeiling)
                {
                    vNormal = Vector3.down;
                    return true;
                }
                else if (objectPlaceType == PlaceType.Wall)
                {
                    GameObject root = result.HitObject3D.GetRoot();
                    if (root == null)
                        return false;

                    vNormal = root.transform.localToWorldMatrix.MultiplyVector(Vector3.forward).normalized;
                    return true;
                }
            }
            else if (result.HitCustomMesh != null)
            {
                vNormal = result.HitCustomMesh.GetNormal();
                return true;
            }

            return false;
        }
       

        /// <summary>
        /// Reapplies the current pose now that IsNotifyAction is true again.
        /// </summary>
        public override void OnMoveEnd()
        {
            IsNotifyAction = true;
            SetPosition(GetPosition());
            SetRotation(GetRotation());

            // Skipped only when the target's GetAttached() is this object. A null target is still
            // passed to TryAttach.
            if (m_LastMoveOn == null || m_LastMoveOn.GetAttached() != this)
            {
                TryAttach(m_LastMoveOn);
            }
        }

        #region Operator position of Object3D
        /// <summary>
        /// Position minus grab point. While it is zero, the object's position follows the hit point
        /// directly.
        /// </summary>
        protected Vector3 m_vOriginalOffset = Vector3.zero;
        /// <summary>
        /// The hit from the current frame.
        /// </summary>
        protected HitResult m_HitResult;
        /// <summary>
        /// The object being rested on, used as the attach target in OnMoveEnd. Polygon and wall
        /// snaps clear it.
        /// </summary>
        protected Object3D m_LastMoveOn;
        /// <summary>
        /// The hit from the previous frame, compared with m_HitResult in CanMoveOnPlane.
        /// </summary>
        protected HitResult m_LastHitResult;

        protected bool AdjustObjectGroupLocation(HitResult hit, ref Vector3 vPos, ref Quaternion qRot)
        {
            // In the two top-view states the ray comes from above, so height is kept from spawn
            // info and only x and z follow the cursor. This method always accepts.
            if (Sington<MinoLix.StatMgr.StateMgr>.Instance().GetCurState() is TopViewState
                || Sington<MinoLix.StatMgr.StateMgr>.Instance().GetCurState() is DropCeilingPreviewTopViewState)
            {
                float yPos = GetSpawnInfo().GetPosition().y;
                vPos.y = yPos;
            }

            return true;
        }

        /// <summary>
        /// Sets height, and for wall contact also rotation, for a floor object. It works by hit
        /// kind: a bare polygon, an Object3D, or a custom mesh. It refuses outer-ceiling polygons
        /// and hits with none of these kinds.
        /// </summary>
        protected bool AdjustFloorLocation(HitResult hit, ref Vector3 vPos, ref Quaternion qRot)
        {
            if (hit.HitObject3D == null && hit.HitPolyon != null)
            {
                if (hit.HitPolyon.PolyFlag == PolygonFlag.Wall || hit.HitPolyon.PolyFlag == PolygonFlag.OuterWall || hit.HitPolyon.PolyFlag == PolygonFlag.OuterWallSide)
                {
                    // On a wall face, the object is turned to the wall normal and pushed along it
                    // until its depth midpoint lies half the scaled depth away from the plane.
                    // Example: depth 0.6, scale 1, current distance 0.1 gives offset normal × 0.2,
                    // so the position ends 0.3 from the wall.
                    Vector3 vNormal = hit.HitPolyon.GetNormal();
                    RotateToVector(vNormal, ref qRot);

                    Vector3 size = GetSpawnInfo().GetSize();
                    float distance = hit.HitPolyon.Polygon.Plane.GetDistanceToPoint(vPos);
                    float moveDistance = size.z * Mathf.Abs(GetAbsScale().z) * 0.5f;
                    Vector3 adjustOffset = vNormal * (moveDistance  - distance);
                    vPos = vPos + adjustOffset;

                    Wall wall = hit.HitPolyon.ObjRelated as Wall;
                    // Inner and outer walls put the object on their floor's start height, raised
                    // by any area there. The outer wall side uses the floor of the related wall.
                    if (hit.HitPolyon.PolyFlag == PolygonFlag.Wall || hit.HitPolyon.PolyFlag == PolygonFlag.OuterWall)
                    {
                        Floor floor = hit.HitPolyon.ObjRelated.GetOwner<Floor>();
                        vPos.y = floor.GetStartHeight();
						vPos = AreaOperation.Instance().RaiseByArea(this.GetOwner<Room>(), vPos);
                    }
                    else
                    {
                        vPos.y = wall.GetOwner<Floor>().GetStartHeight();
                    }

                    // Try adjoin wall.
                    TestAdjoinFloorObjToWall(hit, vPos);
                }
                else if (hit.HitPolyon.PolyFlag == PolygonFlag.Ceiling || hit.HitPolyon.PolyFlag == PolygonFlag.OuterWallTop)
                {
                    // Move to Floor top.
                    vPos.y = hit.HitPolyon.ObjRelated.GetOwner<Floor>().GetStartHeight();
                }
                else if (hit.HitPolyon.PolyFlag == PolygonFlag.OuterCeiling)
                {
                    // Placing on an outer ceiling is refused.
                    return false;
                }
                else
                {
                    if (hit.HitPolyon.PolyFlag == PolygonFlag.WallHole)
                    {
                        // Over a wall hole, the hit height is kept.
                        vPos.y = hit.HitInfo.point.y;
                    }
                    else
                    {
                        // For other polygons: the owning floor's start height if there is one. For
                        // an area, the current floor's start height plus the area's maximum
                        // height. Otherwise the current floor's start height. Example: start 3.0
                        // and area max 0.2 give y 3.2.
                        var polyRelated = hit.HitPolyon.ObjRelated;
                        var floor = polyRelated != null ? polyRelated.GetOwner<Floor>() : null;
                        bool bCalculated = false;
                        if (polyRelated != null)
                        {
                            if (floor != null)
                            {
                                vPos.y = floor.GetStartHeight();
                                bCalculated = true;
                            }
                            else if (polyRelated is Area)
                            {
                                var area = polyRelated as Area;
                                floor = House.Instance().GetCurrentFloor();
                                vPos.y = floor.GetStartHeight() + area.GetMaxHeight();
                                bCalculated = true;
                            }
                        }
                        if (!bCalculated)
                        {
                            floor = House.Instance().GetCurrentFloor();
                            vPos.y = floor.GetStartHeight();
                        }
                    }
                }

                // Polygon hits never leave an attach target.
                m_LastMoveOn = null;
                return true;
            }
            else if (hit.HitObject3D != null)
            {
                //必须是从上往下投射的才有效
                if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0f)
                {
                    // On the top of a ceiling-type object, the object drops to floor level instead
                    // of stacking. On any other object it rests at the hit height and that object
                    // becomes the attach target. Hits that do not face up leave the height
                    // unchanged but still accept.
                    var hitObjPlaceType = hit.HitObject3D.GetSpawnInfo().GetPlaceType();
                    if (hitObjPlaceType == PlaceType.Ceiling || hitObjPlaceType == PlaceType.DropCeiling)
                    {
                        var floor = House.Instance().GetCurrentFloor();
                        vPos.y = floor.GetStartHeight();
                    }
                    else
                    {
                        vPos.y = hit.HitInfo.point.y;
                        m_LastMoveOn = hit.HitObject3D;
                    }
                }
                return true;
            }
            else if (hit.HitCustomMesh != null)
            {
                // On an area mesh the hit height is used. A wall face area is handled like a wall
                // polygon: facing, push out by half depth, floor height, area raise and wall snap.
                if (hit.HitCustomMesh.Owner is Area)
                {
                    vPos.y = hit.HitInfo.point.y;
                }
                else if (hit.HitCustomMesh.Owner is WallFaceArea)
                {
                    var wallFaceArea = hit.HitCustomMesh.Owner as WallFaceArea;
                    Vector3 vNormal = wallFaceArea.GetNormal();
                    RotateToVector(vNormal,ref qRot);

                    Vector3 size = GetSpawnInfo().GetSize();
                    float distance = wallFaceArea.GetFacePlane().GetDistanceToPoint(vPos);
                    float moveDistance = size.z * Mathf.Abs(GetAbsScale().z) * 0.5f;
                    Vector3 adjustOffset = vNormal * (moveDistance - distance);
                    vPos = vPos + adjustOffset;

                    Floor floor = House.Instance().GetCurrentFloor();
                    vPos.y = floor.GetStartHeight();
                    vPos = AreaOperation.Instance().RaiseByArea(this.GetOwner<Room>(), vPos);
                    TestAdjoinFloorObjToWall(hit, vPos);
                }
                m_LastMoveOn = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fits a ceiling object. The height is normally the ceiling height (floor start plus floor
        /// height) minus the thickness of any drop ceiling hit. Example: start 3.0, height 2.8 and
        /// thickness 0.1 give y 5.7.
        /// </summary>
        protected bool AdjustCeilingLocation(HitResult hit, ref Vector3 vPos, ref Quaternion qRot)
        {
            if (hit.HitObject3D == null && hit.HitPolyon != null)
            {
                PolygonFlag polyFlag = hit.HitPolyon.PolyFlag;
                // Besides ceiling, floor and area polygons, the flags that
                // DropCeiling.CanMoveInDropCeiling accepts are also allowed.
                if (polyFlag == PolygonFlag.Ceiling 
                    || polyFlag == PolygonFlag.Floor 
                    || polyFlag == PolygonFlag.Area 
                    || DropCeilings.DropCeiling.CanMoveInDropCeiling(polyFlag))
                {
                    m_LastMoveOn = null;
                    float thk = 0;
                    var polyRelated = hit.HitPolyon.ObjRelated;
                    Floor floor = null;
                    if(polyRelated is Room)
                    {
                        floor = (polyRelated as Room).GetOwner<Floor>();
                    }
                    else if (polyRelated is Area)
                    {
                        floor = AreaOperation.Instance().GetTile(polyRelated as Area).GetOwner<Room>().GetOwner<Floor>();
                    }
                    else if (polyRelated is DropCeilings.DropCeiling || polyRelated is DropCeilings.SimpleDropCeiling)
                    {
                        floor = House.Instance().GetCurrentFloor();

                        // A full drop ceiling gives its own thickness. A simple one gives its
                        // minimum thickness on an indented face, and its data thickness otherwise.
                        DropCeilings.DropCeiling dropCeiling = polyRelated as DropCeilings.DropCeiling;
                        if(dropCeiling != null)
                        {
                            thk = dropCeiling.Thickness;
                        }
                        else
                        {
                            var simpleDropCeiling = polyRelated as DropCeilings.SimpleDropCeiling;

                            //缩进的情况下更新高度计算增高
                            if (polyFlag == PolygonFlag.SC_Indent)
                            {
                                thk = simpleDropCeiling.BspMinThickness;
                            }
                            else
                            {
                                thk = simpleDropCeiling.Data.Thickness;
                            }
                        }
                    }
                    else 
                    {
                        floor = House.Instance().GetCurrentFloor();
                    }

                    // If no floor is found, the candidate height is left as it is.
                    if (floor != null)
                    {
                        vPos.y = floor.GetStartHeight() + floor.GetHeight() - thk;
                    }

                    return true;
                }
                else if (polyFlag == PolygonFlag.OuterWallTop)
                {
                    // On an outer wall top, the ceiling height of that wall's floor is used, with
                    // no thickness subtracted.
                    LogicObject hitPolyRelated = hit.HitPolyon.ObjRelated;
                    if (hitPolyRelated != null)
                    {
                        Floor floor = hitPolyRelated.GetOwner<Floor>();
                        if (floor != null)
                        {
                            vPos.y = floor.GetStartHeight() + floor.GetHeight();
                        }
                    }
                    return true;
                }
            }
            else if (hit.HitObject3D != null)
            {
                // Moving over the same object as before keeps the candidate and does not recompute
                // height.
                if (m_LastMoveOn == hit.HitObject3D)
                    return true;

                PlaceType objectPlaceType = hit.HitObject3D.GetSpawnInfo().GetPlaceType();
                if (objectPlaceType == PlaceType.Ceiling)
                {
                    m_LastMoveOn = hit.HitObject3D;
                    vPos.y = hit.HitInfo.point.y;
                }
                else if (objectPlaceType == PlaceType.DropCeiling)
                {
                    //吊顶上不能放置吊顶
                    if (GetSpawnInfo().GetPlaceType() == PlaceType.DropCeiling)
                        return false;

                    //需要放置在下面
                    if(Vector3.Dot(hit.HitInfo.normal, Vector3.down).Equals(1))
                    {
                        // Only a face whose normal points straight down can hold the object, and
                        // then the drop ceiling becomes the attach target.
                        m_LastMoveOn = hit.HitObject3D;
                        vPos.y = hit.HitInfo.point.y;
                    }
                }
                else
                {
                    // For other objects, the ceiling height of the owning room's floor is used, or
                    // of the current floor when there is no room.
                    Room hitRoom = hit.HitObject3D.GetOwner<Room>();
                    if (hitRoom != null)
                    {
                        Floor floor = hitRoom.GetOwner<Floor>();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                    else
                    {
                        Floor floor = House.Instance().GetCurrentFloor();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                }
                return true;
            }
            else if(hit.HitCustomMesh!=null)
            {
                // On an area mesh, the ceiling height of the owning room's floor is used. If the
                // tile or room is missing, the move is refused.
                if (hit.HitCustomMesh.Owner is Area)
                {
                    var tileArea = AreaOperation.Instance().GetTile(hit.HitCustomMesh.Owner as Area);
                    if (tileArea != null)
                    {
                        var room = tileArea.GetOwner<Room>();
                        if (room != null)
                        {
                            var floor = room.GetOwner<Floor>();
                            vPos.y = floor.GetStartHeight() + floor.GetHeight();
                            return true;
                        }
                    }
                } 
            }
            return false;
        }

        /// <summary>
        /// Fits a wall-mounted object. On a wall face it turns to the normal, lies flush with the
        /// plane and is clamped to the wall's height band. On holes and flues it only turns and is
        /// moved along the normal. On other objects it only turns or is attached. Area meshes and
        /// unknown hits are refused.
        /// </summary>
        protected bool AdjustWallLocation(HitResult hit, ref Vector3 vPos, ref Quaternion qRot, Ray ray)
        {
			if (hit.HitObject3D == null && hit.HitPolyon != null)
			{
				if (hit.HitPolyon.PolyFlag == PolygonFlag.Wall || hit.HitPolyon.PolyFlag == PolygonFlag.OuterWall)
				{
					Vector3 vNormal = hit.HitPolyon.GetNormal().normalized;
					RotateToVector(vNormal, ref qRot);

					var wall = hit.HitPolyon.ObjRelated as Wall;

					// Adjust Wall Pos.
                    float distance = hit.HitPolyon.Polygon.Plane.GetDistanceToPoint(vPos);
                    float moveDistance = 0;
                    // moveDistance is 0, so the point is projected onto the wall plane.
                    vPos = vPos + vNormal * (moveDistance - distance);

                    Floor floor = wall.GetOwner<Floor>();
                    float height = GetSpawnInfo().GetSize().y * GetSpawnInfo().GetAbsScale().y;
                    // The check subtracts the object's scaled height from its y for the bottom
                    // bound and uses y itself for the top bound. Example: floor start 0, height
                    // 0.5, y 0.3 becomes 0.5. With wall height 2.8, y 3.0 becomes 2.8.
                    if (vPos.y - height < floor.GetStartHeight())
                    {
                        vPos.y = floor.GetStartHeight()+ height;
                    }
                    else if (vPos.y > floor.GetStartHeight() + wall.GetHeight())
                    {
                        vPos.y = floor.GetStartHeight() + wall.GetHeight();
                    }
                 
                    // The wall segment on the side the normal faces keeps the object's width
                    // inside the wall.
                    Segment2D seg = wall.GetSegment2D(CGMath.Vector3ToVector2(vNormal));
					AdjoinWallObjToWall(seg, ref vPos);
					m_LastMoveOn = null;
                    return true;
                }
                else if (hit.HitPolyon.PolyFlag == PolygonFlag.WallHole || hit.HitPolyon.PolyFlag == PolygonFlag.Flue)
                {
					RotateToVector(hit.HitPolyon.GetNormal(), ref qRot);

					float distance = hit.HitPolyon.Polygon.Plane.GetDistanceToPoint(vPos);
                    float moveDistance = 0;
                    Vector3 adjustOffset = hit.HitPolyon.GetNormal().normalized * (moveDistance - distance);
                    // The offset would put the point on the hole or flue plane. For a wall hole
                    // its sign is reversed.
                    if (hit.HitPolyon.PolyFlag == PolygonFlag.WallHole)
                    {
                        adjustOffset = -adjustOffset;
                    }
                    vPos = vPos + adjustOffset;
                    m_LastMoveOn = null;
					return true;
                }
                return false;
            }
			else if (hit.HitObject3D != null)
			{
				// 判定墙面是否有附加墙，有的话，就调整
				if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.DoorAndWindow)
				{
					// A door or window only turns the object to the face of its wall that the ray
					// sees. The position is not changed.
					var wall = hit.HitObject3D.GetOwner<Wall>();
					if (wall != null)
					{
						Vector3 vNormal = wall.GetFaceNormal(ray.direction.normalized);
						RotateToVector(vNormal, ref qRot);
					}
					m_LastMoveOn = null;
				}
                else if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
                {
					if (hit.HitObject3D == null || null == hit.HitObject3D.GetRoot())
                        return false;
					// The object attaches to a wall object only when the hit face points the same
					// way as that object's forward axis.
					if (Vector3.Dot(hit.HitObject3D.GetRoot().transform.localToWorldMatrix.MultiplyVector(Vector3.forward).normalized, hit.HitInfo.normal) > 0.0001f)
						m_LastMoveOn = hit.HitObject3D;
                }
				return true;
			}
            else if (hit.HitCustomMesh != null)
            {
                if (hit.HitCustomMesh.Owner is Area)
                {
                    return false;
                }
                else if (hit.HitCustomMesh.Owner is WallFaceArea)
                {
                    // On a wall face area the object turns, is kept within the base segment, then
                    // is made flush with the face plane.
                    var wall = (hit.HitCustomMesh.Owner as WallFaceArea);
					RotateToVector(wall.GetNormal(), ref qRot);
					AdjoinWallObjToWall(wall.BaseSeg, ref vPos);

					float distance = wall.GetFacePlane().GetDistanceToPoint(vPos);
					float moveDistance = 0;
					Vector3 adjustOffset = wall.GetNormal().normalized * (moveDistance - distance);
					vPos = vPos + adjustOffset;

					m_LastMoveOn = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The incoming qRot is ignored. RotateTowards with a 360-degree limit always reaches
        /// toRot, so the result is the look rotation of target, whatever the current facing.
        /// </summary>
        protected void RotateToVector(Vector3 target, ref Quaternion qRot)
        {
            Quaternion fromRot = Quaternion.LookRotation(GetRoot().transform.forward);
            Quaternion toRot = Quaternion.LookRotation(target);
            qRot = Quaternion.RotateTowards(fromRot, toRot, 360);
        }

        /// <summary>
        /// Snaps a floor object against room walls. It is skipped with Alt held, for non-floor
        /// objects, for hits that are neither polygon nor custom mesh, and when there is no room or
        /// inner polygon. Every edge of the room's inner contours is tested against the object's
        /// footprint at the new position. Crossing edges are collected, up to two. The object is
        /// turned to face the first edge unless it already faces one of them. It is then pushed
        /// onto that edge, and onto the second edge too when the two form a right-angle corner.
        /// Returns true when one or two edges were found.
        /// </summary>
        protected bool TestAdjoinFloorObjToWall(HitResult hit, Vector3 vNewPosition)
        {
            if (InputController.Instance().OnAltKeyState)
                return false;
            if (GetSpawnInfo().GetPlaceType() != PlaceType.Floor)
                return false;
            if (hit.HitPolyon == null && hit.HitCustomMesh == null)
                return false;

            Room room = GetOwner<Room>();
            if (room == null)
                return false;

            PritaDex.OM.GPCWrapper.Polygon innerPoly = room.GetInnerPolygon();
            if (innerPoly == null)
                return false;

            Vector2 vPos = CGMath.Vector3ToVector2(vNewPosition);
            List<Vector2> boundBox = GetFloorObjBoundBox(vPos);
            if (boundBox.Count != 4)
                return false;

            bool bIntersectionWithFace = false;      // 是否相交轴线墙
            bool bResult = false;
            List<Segment2D> segList = new List<Segment2D>();
            for (int i = 0; i < innerPoly.NofContours; i++)
            {
                bool bHole = innerPoly.ContourIsHole[i];
                // Hole contours are walked in reverse, so their edges run in the same sense as the
                // outer contour and give normals of the same kind.
                List<Vector2> cont = innerPoly.GetContour(i).ToList();
                for (int j = 0; j < cont.Count; j++)
                {
                    Segment2D wallSeg = null;
                    if (bHole)
                    {
                        wallSeg = new Segment2D(cont[(j + 1) % cont.Count], cont[j]);
                    }
                    else
                    {
                        wallSeg = new Segment2D(cont[j], cont[(j + 1) % cont.Count]);
                    }

                    for (int n = 0; n < boundBox.Count; n++)
                    {
                        Vector2 vIntersection;
                        int ret = CGMath.SegmentsIntersection(wallSeg.m_vStart, wallSeg.m_vEnd, boundBox[n], boundBox[(n + 1) % boundBox.Count], out vIntersection);
                        // A result of 0 is taken as a crossing. One crossing footprint edge is
                        // enough to collect a wall edge.
                        if (ret == 0)
                        {
                            // 处理朝向是否一致，如果不一致的话，就没有调整的机会
                            if (!bIntersectionWithFace)
                            {
                                Vector3 vForward = GetTransform().forward;
                                Vector3 vNormal = CGMath.Vector2ToVector3(wallSeg.GetNormal());
                                // Marks that the object already faces the normal of a crossing
                                // wall, which blocks the rotation below.
                                if (CGMath.IsZeroFloat((Vector3.Dot(vForward, vNormal) - 1)))
                                    bIntersectionWithFace = true;
                            }
                            segList.Add(wallSeg);
                            break;
                        }
                    }
                    // Scanning stops at two edges, so a corner is the most that is handled.
                    if (segList.Count >= 2)
                    {
                        bResult = true;
                        break;
                    }
                }
                if (bResult) break;
            }

            if (segList.Count > 0 && segList.Count <= 2)
            {
                Segment2D intersectionSegment = segList[0];
                // 如果相交指相交了一个任意的线段，才改变朝向
                if (!bIntersectionWithFace)
                {
                    Quaternion qRot = Quaternion.identity;
                    Vector3 vNormal = CGMath.Vector2ToVector3(intersectionSegment.GetNormal());
                    RotateToVector(vNormal, ref qRot);
                    SetRotation(qRot);
                }

				AdjoinFloorObjToWall(ref vNewPosition, intersectionSegment);

                if (segList.Count == 2)
                {
                    // A corner needs the two edges to share an endpoint within 0.01 and to be
                    // perpendicular within 0.01 on the dot product.
                    if (CGMath.IsZeroVector2((intersectionSegment.m_vStart - segList[1].m_vEnd), 0.01f) 
                        || CGMath.IsZeroVector2((intersectionSegment.m_vEnd - segList[1].m_vStart), 0.01f))
                    {
                        Vector2 dir1 = intersectionSegment.Direction();
                        Vector2 dir2 = segList[1].Direction();
                        if (CGMath.IsZeroFloat(Vector2.Dot(dir1, dir2), 0.01f))
                        {
							AdjoinFloorObjToWall(ref vNewPosition, segList[1]);
                        }
                    }
				}
                
                return true;
            }


            return false;
        }

		/// <summary>
		/// Keeps a wall object's width within the wall segment. The point is projected onto the
		/// wall line, and the object's half-width is laid out along its right axis. If either end
		/// overhangs the segment beyond 0.01, the object slides so that its edge meets the nearer
		/// segment end. Example: a segment from (0,0) to (4,0), width 1 and hit x 3.8 give x 3.5.
		/// When nothing overhangs, vPos is not moved onto the line, and y is always kept.
		/// </summary>
		protected void AdjoinWallObjToWall(Segment2D seg, ref Vector3 vPos)
		{
			if (seg == null)
				return;
			Vector2 wallLineDir = seg.Direction();
			Vector2 hitPoint = CGMath.Vector3ToVector2(vPos);
			hitPoint = CGMath.ProjectPointToLine(seg.m_vStart, wallLineDir, hitPoint);				// 要投射的点 
			Vector2 myDir = CGMath.Vector3ToVector2(GetTransform().right).normalized;
            float width = GetSpawnInfo().GetSize().x; 
            float scale = GetSpawnInfo().GetAbsScale().x;
            float length = width * scale * 0.5f;
			Vector2 vStart = hitPoint - myDir * length;
			Vector2 vEnd = hitPoint + myDir * length;

            // 如果两端点没有投射在墙上就吸附墙
            if (!CGMath.IsPointOnSegmentByDistance(seg.m_vStart, seg.m_vEnd, vStart, 0.01f) || !CGMath.IsPointOnSegmentByDistance(seg.m_vStart, seg.m_vEnd, vEnd, 0.01f) )
            {
                float dis1 = Vector2.Distance(hitPoint, seg.m_vEnd);
                float dis2 = Vector2.Distance(hitPoint, seg.m_vStart);
                if(dis1 > dis2)
                {
					hitPoint = seg.m_vStart + wallLineDir * length;			// 要投射的点
                }
                else
                {
                    hitPoint = seg.m_vEnd - wallLineDir * length;           // 要投射的点
                }

				vPos = CGMath.Vector2ToVector3(hitPoint, vPos.y);
			}
		}

        /// <summary>
        /// Finds the room under a hit from a room or area polygon, or from an area's custom mesh.
        /// Gives null for anything else.
        /// </summary>
        protected Room GetHitRoom(HitResult hit)
        {
            Room hitRoom = null;
            if (hit.HitPolyon != null)
            {
                LogicObject polyRelated = hit.HitPolyon.ObjRelated;
                if (polyRelated is Room)
                {
                    hitRoom = polyRelated as Room;
                }
                else if (polyRelated is Area)
                {
                    hitRoom = AreaOperation.Instance().GetAreaOwnerRoom(polyRelated as Area);
                }
            }
            else if(hit.HitCustomMesh != null)
            {
                var area = hit.HitCustomMesh.Owner as Area;
                if(area != null)
                {
                    hitRoom = AreaOperation.Instance().GetAreaOwnerRoom(area);
                }
            }
            return hitRoom;
        }

        /// <summary>
        /// Moves a floor object flush against a wall segment. A side against the wall (forward
        /// perpendicular to the normal) is offset by half the scaled width. A front or back against
        /// it (dot ±1) is offset by half the scaled depth. At other angles the object is not moved.
        /// Example: depth 0.6 facing the wall ends 0.3 from the line.
        /// </summary>
        protected void AdjoinFloorObjToWall(ref Vector3 vNewPosition, Segment2D wallSeg)
        {
            Vector3 vWallNormal = CGMath.Vector2ToVector3(wallSeg.GetNormal());        
            
            float offset = 0;
            float dot = Vector3.Dot(GetTransform().forward, vWallNormal);
            bool bInRightAngle = false;

            var spawninfo = GetSpawnInfo();
            var size = spawninfo.GetSize();
            var myScale = spawninfo.GetAbsScale();

            if (CGMath.IsZeroFloat(dot))
            {
                offset = size.x * myScale.x * 0.5f;
                bInRightAngle = true;
            }
            else if (CGMath.IsZeroFloat(Mathf.Abs(dot) - 1))
            {
                //调整前朝向相同或背面，沿着位置固定朝墙体移动
                offset =size.z * myScale.z * 0.5f;
                bInRightAngle = true;
            }

            // 如果接近垂直，才调整位置
            if(bInRightAngle)
            {
                Vector2 vPos = CGMath.Vector3ToVector2(vNewPosition);
                Vector2 projectedPoint = CGMath.ProjectPointToLine(wallSeg.m_vStart, wallSeg.Direction(), vPos);

                // The object is not moved when its projection falls off the segment, as beyond a
                // wall's end.
                if (!CGMath.IsPointOnSegmentByDistance(wallSeg.m_vStart, wallSeg.m_vEnd, projectedPoint, 0.01f))
                {
                    return;
                }

                Vector3 vProjectedPoint = CGMath.Vector2ToVector3(projectedPoint, GetPosition().y);
                vNewPosition = vProjectedPoint + vWallNormal * offset;
                // Applies the position at once, keeping the current height, and also writes it
                // back to the caller.
                SetPosition(vNewPosition);
            }
        }

        /// <summary>
        /// Returns the four corners of the scaled footprint around the given 2D point, in the order
        /// front-right, front-left, back-right, back-left relative to forward. The list is empty
        /// when forward has no 2D component, and the caller then gives up because the count is not
        /// 4.
        /// </summary>
        protected List<Vector2> GetFloorObjBoundBox(Vector2 vNewPosition)
        {
            List<Vector2> objBound = new List<Vector2>();

            Vector2 forwardDir = CGMath.Vector3ToVector2(GetTransform().forward).normalized;

            if (!CGMath.IsZeroVector2(forwardDir))
            {
                var size = GetSpawnInfo().GetSize();
                size.Scale(GetSpawnInfo().GetAbsScale());
                // Halves the scaled size, so size.x and size.z are half-extents.
                size.Scale(new Vector3(0.5f, 0.5f, 0.5f));

                Vector2 vNormal = CGMath.VectorNormal(forwardDir);
                Vector2 pnt1 = vNewPosition + forwardDir * size.z + vNormal * size.x;
                Vector2 pnt2 = vNewPosition + forwardDir * size.z - vNormal * size.x;
                Vector2 pnt3 = vNewPosition - forwardDir * size.z + vNormal * size.x;
                Vector2 pnt4 = vNewPosition - forwardDir * size.z - vNormal * size.x;

                objBound.Add(pnt1);
                objBound.Add(pnt2);
                objBound.Add(pnt3);
                objBound.Add(pnt4);
            }

            return objBound;
        }
        #endregion

    }
}
