/*
 * Roam render mode, using the one shared roam camera. On entry it shows ceilings, drop ceilings,
 * decorative lighting, window/door and furniture shadows, and calls
 * UpdateOuterWallTransparency(false). Coming from a ThreeDState other than RoamState,
 * InitCameraInfo places the camera in the largest room on the current floor. Coming from RoamState
 * keeps the camera pose, and from any other state the camera is only switched. For ThreeDState
 * predecessors, a StateCallBackFunc passed as UserData is invoked last. Right-drag rotates by the
 * raw pixel delta, and W/A/S/D step the roam controller.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix;
using MinoLix.StatMgr;
using MinoLix.CameraMgr;
using MinoLix.RenderView;
using MinoLix.UIMgr;
using MinoLix.Main;
using MinoLix.Game.HouseManager;
using PritaDex.OM.GPCWrapper;

namespace MinoLix.Game.States
{
    class Render_RoamState : RenderState
    {
        public Render_RoamState()
        {
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            SaveState saveState = PreState as SaveState;
            // Re-entry from a save started in this state keeps the current view and skips both the
            // scene setup and the callback.
            if (saveState != null && saveState.PreState == this)
            {
                return;
            }


            if (PreState is ThreeDState)
            {
                if (!(PreState is RoamState))//ThreeDState'sub-state share one Roam.
                {
                    Sington<CameraManager>.Instance().SwitchCamera(CameraState.Roam);
                    InitCameraInfo();
                }
            }
            else
            {
                Sington<CameraManager>.Instance().SwitchCamera(CameraState.Roam);
            }


            RenderIn3DView renderView = Sington<UIController>.Instance().GetView<RenderIn3DView>();
            renderView.ShowDropCelling(true);
            renderView.ShowDecorativeLighting(true);
            renderView.ShowFurnitures(true);
            Sington<LevelManager>.Instance().ShowLevel(true, true);
            Sington<House>.Instance().ShowCeiling(true);
            Sington<House>.Instance().UpdateOuterWallTransparency(false);
            
            Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, true));
            Sington<ShadowManager>.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));

            if (PreState is ThreeDState)
            {
                // The callback runs after the scene setup, so it sees the roam camera already
                // switched and placed.
                StateCallBackFunc callBack = UserData as StateCallBackFunc;
                if (callBack !=null)
                {
                    callBack();
                }
            }
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            switch (ePressedKey)
            {
                case PressedKey.PK_RightMouseButton:
                    // Unlike in overlook mode, the delta is passed unscaled and on both axes, so
                    // vertical drag is not filtered out here.
                    Vector2 rot = (Vector2)pos - m_vRightPos;
                    m_vRightPos = pos;
                    m_bMovingCamera = true;

                    Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraRotation(rot);
                    break;
                default:
                    break;
            }

            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // Keys act only when eKeyStat is PK_Unknown. These hold handlers do not set
            // m_bMovingCamera, though OnKeyUp clears it.
            if (PressedKey.PK_Unknown == eKeyStat)
            {
                switch (key)
                {
                    case KeyCode.W:
                        Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Forward);
                        break;
                    case KeyCode.A:
                        Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Left);
                        break;
                    case KeyCode.S:
                        Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Back);
                        break;
                    case KeyCode.D:
                        Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Right);
                        break;
                    default:
                        break;
                }
            }

            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            switch (key)
            {
                case KeyCode.W:
                case KeyCode.A:
                case KeyCode.S:
                case KeyCode.D:
                    m_bMovingCamera = false;
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// If camElevation is a boxed float, it replaces the euler x of the computed rotation. Null
        /// or any other value keeps the rotation from LookRotation unchanged.
        /// </summary>
        public void InitCameraInfo(object camElevation = null)
        {
            RoamCamera roamCam = Sington<CameraManager>.Instance().Current as RoamCamera;
            // Returns early if the current camera is not a RoamCamera, so
            // SwitchCamera(CameraState.Roam) has to be called before this method.
            if (roamCam == null)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not find roam camera.");
                return;
            }

            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            List<Room> currentRooms = currentFloor.GetRooms();
            if (currentRooms == null || currentRooms.Count == 0)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not find room on current floor.");
                return;
            }
            // Picks the room with the largest GetAcreage. Because the comparison is strict, the
            // earlier room wins a tie.
            Room furthestRoom = currentRooms[0];
            float maxAcreage = furthestRoom.GetAcreage();
            //Compare other rooms
            for (int i = 1; i < currentRooms.Count; ++i)
            {
                float acreage = currentRooms[i].GetAcreage();
                if (acreage > maxAcreage)
                {
                    furthestRoom = currentRooms[i];
                    maxAcreage = acreage;
                }
            }
            //Get biggest polygon.
            Polygon furthestPoly = furthestRoom.GetInnerPolygon();
            Vector2[] biggestPoly = null;
            // Takes the first contour that is not a hole as the room outline.
            for (int i = 0; i < furthestPoly.NofContours; ++i)
            {
                if (furthestPoly.ContourIsHole[i] == false)
                {
                    biggestPoly = furthestPoly.GetContour(i);
                    break;
                }
            }
            
            List<Vector2> polyPoints = biggestPoly.ToList<Vector2>();
            //Merge collinear points for convenient calculate.
            polyPoints = CGMath.MergeCollinearPoints(polyPoints, 0.0001f);
            // Merges points within 0.001 of each other. If fewer than 3 points remain, there is no
            // corner to place the camera at.
            CGMath.MergeSamePoints(ref polyPoints, 0.001f);
            if (polyPoints.Count < 3)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not location avater's position.");
                return;
            }

            //Find a rightangle.
            float maxCross = -10;
            Vector2 dir1 = Vector2.right;
            //Maybe reverse will be correct.
            Vector2 dir2 = Vector2.down;
            int index = 0;
            // For each vertex, v1 points to the next vertex and v2 to the previous one. The vertex
            // with the largest CGMath.VectorCross above 0.0001 is kept. If no vertex qualifies,
            // index stays 0 and dir1 and dir2 keep their defaults, right and down.
            for (int i = 0; i < polyPoints.Count; ++i)
            {
                int pre = (i == 0) ? (polyPoints.Count - 1) : (i - 1);
                int after = (i + 1) % polyPoints.Count;

                Vector2 v1 = polyPoints[after] - polyPoints[i];
                Vector2 v2 = polyPoints[pre] - polyPoints[i];

                float cross = CGMath.VectorCross(v1, v2);
                if (cross > 0.0001f && cross > maxCross)
                {
                    maxCross = cross;
                    dir1 = v1;
                    dir2 = v2;
                    index = i;
                }
            }
            
            // The camera stands 1 unit from the chosen corner along the bisector of its two edges
            // and looks along that bisector. Edges (2,0) and (0,2) give inner (0.707, 0.707), and
            // the defaults give (0.707, -0.707).
            Vector2 inner = (dir2 + dir1).normalized;
            float offset = 1.0f;
            Vector3 camPos = CGMath.Vector2ToVector3(polyPoints[index] + inner.normalized * offset, currentFloor.GetStartHeight());
            roamCam.SetPosition(camPos);
            Quaternion rot = Quaternion.LookRotation(CGMath.Vector2ToVector3(inner, 0), Vector3.up);

            //We always use one roam camera, So we need recover the elevation.
            if (camElevation is float)
            {
                Vector3 eular = rot.eulerAngles;
                eular.x = (float)camElevation;
                roamCam.SetEulerRotation(eular);
            }
            else
            {
                roamCam.SetEulerRotation(rot.eulerAngles);
            }
        }
    }
}
