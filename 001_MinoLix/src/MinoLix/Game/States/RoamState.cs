/*
 * Drives the roaming first-person 3D view. On entry it switches to the roam camera, may place it
 * in the largest room of the current floor, shows the ceiling, furniture and lighting layers, and
 * refreshes shadows. While the state is active, right-drag rotates the camera, held W/A/S/D keys
 * move it, and held arrow keys nudge a wall-mounted object. A right click on a ceiling that did
 * not end a drag opens the ceiling menu for the room under the cursor. The drag and release
 * handlers share m_bMovingCamera, so ending a rotation does not also open that menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.Edit3D;
using MinoLix.Game.RightMenu;
using MinoLix.UIMgr;
using MinoLix.Main;
using MinoLix.CameraMgr;
using MinoLix.VRCamera;
using PritaDex.OM.GPCWrapper;


namespace MinoLix.Game.States
{
    class RoamState : ThreeDState
    {
        public RoamState() : base()
        { }


        public override void Enter(StatMgr.BaseState PreState, System.Object UserData)
        {
            base.Enter(PreState, UserData);

            // SaveState.Enter records the state it came from. A SaveState whose PreState is this
            // state therefore means a save started here is coming back, and the early return
            // leaves the camera and views as they were before saving.
            SaveState saveState = PreState as SaveState;
            if(saveState != null && saveState.PreState == this)
            {
                // Return from 3ds max. Do Nothing.
                return;
            }

            CameraManager.Instance().SwitchCamera(CameraState.Roam);
            // House.InitCamera is a one-shot flag that is cleared right after the camera is
            // placed, so only the first entry after it is set repositions the camera.
            if(House.Instance().InitCamera)
            {
                InitCameraInfo();
                House.Instance().InitCamera = false;
            }

            // UserData can ask for a further camera reset: a float is used as the pitch angle,
            // true resets with the default orientation, and false only logs. If InitCamera was
            // also set, the camera is placed twice and the second placement wins.
            if(UserData != null && UserData is float)
            {
                InitCameraInfo(UserData);
            }
            else if(UserData != null && UserData is bool)
            {
                if(!(bool)UserData)
                {
                    Debug.Log("In RoamState, Stop Camera initialize");
                }
                else
                {
                    InitCameraInfo();
                }
            }
            MinoLix.Main.LevelManager.Instance().ShowLevel(true);
            Edit3DModel model = UIController.Instance().GetModel<Edit3DView, Edit3DModel>();
            model.IsCameraSwitch = true;
            model.PostChanged();

            Edit3DView view = UIController.Instance().GetView<Edit3DView>();
            view.ShowDropCelling(true);
            view.ShowDecorativeLighting(true);
            view.ShowFurnitures(true);

            // Show Ceiling.
            House.Instance().ShowCeiling(true);
            // Reset Outer Wall Transparency
            House.Instance().UpdateOuterWallTransparency(false);

            // Refresh shadow
            ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, true));
            ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));

            // The callback runs last, once camera, views, ceiling and shadows are set up, so it
            // can rely on the roam scene being ready.
            if (UserData is StateCallBackFunc)
            {
                StateCallBackFunc callbackfunc = UserData as StateCallBackFunc;
                if (callbackfunc != null)
                {
                    callbackfunc();
                }
            }
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            // A release that ends a right-drag rotation is consumed here, so finishing a camera
            // turn does not open the ceiling menu.
            if(m_bMovingCamera)
            {
                m_bMovingCamera = false;
                return true;
            }
            Room room = HitCeiling();
            if(room != null)
            {
                RightMenuParamter param;
                param = new RightMenuParamter();
                param.userData = room;
                RightMenuImplement.Instance().ShowMenu(ERightContentType.Ceiling, param, "顶面");
            }
            // base.OnRButtonUp still runs after the ceiling menu is shown, and its result becomes
            // this method's result.
            return base.OnRButtonUp(pos);
        }

        /// <summary>
        /// Casts from Input.mousePosition, not the pos argument. It returns a room only when the
        /// hit under HitCheck.DefaultCheckedLayers is a polygon flagged as ceiling; any other hit,
        /// or no hit, gives null.
        /// </summary>
        private Room HitCeiling()
        {
            HitResult hitResult;
            Ray ray = CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            if(HitCheck.HSRaycast(ray, out hitResult, HitCheck.DefaultCheckedLayers))
            {
                if(hitResult.HitPolyon != null && hitResult.HitPolyon.PolyFlag == PolygonFlag.Ceiling)
                {
                    Vector2 hitPoint = CGMath.Vector3ToVector2(hitResult.HitInfo.point);
                    return GetHoverOnRoom(hitPoint);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first room in GetRooms order whose outline contains the point by the
        /// scan-line test. With overlapping rooms the earlier one wins, and a point outside every
        /// room gives null.
        /// </summary>
        private Room GetHoverOnRoom(Vector2 point)
        {
            List<Room> roomList = House.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < roomList.Count; i++)
            {
                if (roomList[i].IsPointInRoomByScanLine(point))
                {
                    return roomList[i];
                }
            }

            return null;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if(base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            if(ePressedKey == PressedKey.PK_RightMouseButton)
            {
                // The rotation uses the screen-space delta since the last stored position. Storing
                // pos makes the next move relative to this one, and the flag tells OnRButtonUp
                // that the coming release ends a drag.
                Vector3 newPos = pos - m_vRightPos;
                m_vRightPos = pos;
                m_bMovingCamera = true;

                CameraManager.Instance().GetCtrl(CameraState.Roam).CameraRotation(newPos);
            }
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if(base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // Only held keys act. W/A/S/D move the roam camera one step per call, and every held
            // key also goes to ArrowMove, which ignores all keys but the arrows.
            if(PressedKey.PK_Down == eKeyStat)
            {
                switch(key)
                {
                    case KeyCode.A:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Right);
                        break;
                    case KeyCode.W:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Forward);
                        break;
                    case KeyCode.S:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Back);
                        break;
                    default:
                        break;
                }

                ArrowMove(key);
                return true;
            }

            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if(base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            // Releasing a movement key clears the drag flag, so the next right-button release can
            // open the ceiling menu.
            switch(key)
            {
                case KeyCode.A:
                case KeyCode.D:
                case KeyCode.W:
                case KeyCode.S:
                    m_bMovingCamera = false;
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Moves the object picked by the base class only if ValidArrowMove passes and the object
        /// is placed on a wall. Directions follow the object's own axes, so left and right slide
        /// along the wall and up and down change its height.
        /// </summary>
        protected override bool ArrowMove(KeyCode key)
        {
            if(!ValidArrowMove())
            {
                return false;
            }
            if(m_arrowMoveObj.GetSpawnInfo().GetPlaceType() != PlaceType.Wall)
            {
                return false;
            }
            Vector3 dir = new Vector3();
            switch(key)
            {
                case KeyCode.LeftArrow:
                    dir = m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.RightArrow:
                    dir = -m_arrowMoveObj.GetTransform().right;
                    break;
                case KeyCode.UpArrow:
                    dir = m_arrowMoveObj.GetTransform().up;
                    break;
                case KeyCode.DownArrow:
                    dir = -m_arrowMoveObj.GetTransform().up;
                    break;
                default:
                    return false;
            }

            // Speed is 0.5 units per second scaled by frame time. At 60 fps deltaTime is about
            // 0.0167, so each held frame moves the object about 0.0083.
            Vector3 newPos = m_arrowMoveObj.GetPosition() + 0.5f * dir * Time.deltaTime;
            m_arrowMoveObj.SetPosition(newPos);

            return true;
        }

        /// <summary>
        /// Places the roam camera one unit inside a corner of the largest room on the current
        /// floor, facing into the room. When camElevation is a float it replaces only the pitch,
        /// the x Euler angle, of the resulting rotation.
        /// </summary>
        public void InitCameraInfo(object camElevation = null)
        {
            RoamCamera roamCamera = CameraManager.Instance().Current as RoamCamera;
            if (roamCamera == null)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not find roam camera.");
                return;
            }
            Floor floor = House.Instance().GetCurrentFloor();
            List<Room> rooms = floor.GetRooms();
            // Indexing rooms[0] requires the current floor to have at least one room; an empty
            // floor leaves the camera where it is.
            if (rooms == null || rooms.Count == 0)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] current floor has no room.");
                return;
            }
            Room room = rooms[0];
            float acreage = room.GetAcreage();
            // The strict comparison keeps the earlier room when two rooms have equal area.
            for (int i = 1; i < rooms.Count; i++)
            {
                float cur = rooms[i].GetAcreage();
                if (cur > acreage)
                {
                    room = rooms[i];
                    acreage = cur;
                }
            }
            Polygon polygon = room.GetInnerPolygon();
            Vector2[] outerContours = null;
            // The first contour that is not a hole is taken as the room outline.
            for(int i = 0; i < polygon.NofContours;++i)
            {
                if(!polygon.ContourIsHole[i])
                {
                    outerContours = polygon.GetContour(i);
                    break;
                }
            }

            // Collinear and near-duplicate points are merged so that straight runs and tiny edges
            // do not yield extra corners. Fewer than three remaining points cannot form a corner,
            // so the camera stays where it is.
            List<Vector2> verts = CGMath.MergeCollinearPoints(outerContours.ToList(), 0.0001f);
            CGMath.MergeSamePoints(ref verts, 0.001f);
            if(verts.Count < 3)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not location avater's position.");
                return;
            }

            float maxCross = -10;
            Vector2 target = Vector2.right;
            Vector2 prev = Vector2.down;
            int pos = 0;
            // At each vertex the edges to the next and previous vertices are crossed, and the
            // vertex with the largest cross above 0.0001 is kept, which skips straight or
            // near-degenerate corners. If none qualifies, pos stays 0 and the default right and
            // down vectors are used as the two edges.
            for(int i = 0;i< verts.Count;++i)
            {
                int prev_index = i == 0 ? verts.Count - 1 : i - 1;
                int next_index = (i + 1) % verts.Count;
                Vector2 prev_vector = verts[next_index] - verts[i];
                Vector2 next_vector = verts[prev_index] - verts[i];
                float cross = CGMath.VectorCross(prev_vector, next_vector);
                if (cross > 0.0001f && cross > maxCross)
                {
                    maxCross = cross;
                    target = prev_vector;
                    prev = next_vector;
                    pos = i;
                }
            }

            // The camera direction is the normalized sum of the two edge vectors. Example: corner
            // (0,0) with edges (4,0) and (0,4) gives dir (0.707,0.707), so the camera stands at
            // (0.707,0.707) at the floor's start height and looks along that diagonal.
            Vector2 dir = (prev + target).normalized;
            float show = 1;
            Vector3 newPos = CGMath.Vector2ToVector3(verts[pos] + dir.normalized * show, floor.GetStartHeight());
            roamCamera.SetPosition(newPos);
            Quaternion qurt = Quaternion.LookRotation(CGMath.Vector2ToVector3(dir, 0));
            if(camElevation is float)
            {
                Vector3 eulerAngles = qurt.eulerAngles;
                eulerAngles.x = (float)camElevation;
                roamCamera.SetEulerRotation(eulerAngles);
            }
            else
            {
                roamCamera.SetEulerRotation(qurt.eulerAngles);
            }
        }
    }
}
