/*
 * Puts the cupboard editor into a walk-through camera mode on the current floor. On entry it
 * switches to the roam camera and places it. It then turns on the ceiling, drop ceiling, lighting
 * strips and furniture, makes the outer walls opaque, enables window/door and furniture shadows,
 * and finally runs any callback passed as entry data. Right-drag turns the roam camera, held
 * W/A/S/D move it, and every key-down is reported handled. InitCameraInfo puts the camera 1 unit
 * from a corner of the floor's largest room, looking along that corner's edge-sum direction, with
 * an optional pitch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.CupboardTool;
using MinoLix.Game;
using MinoLix.CameraMgr;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using PritaDex.OM.GPCWrapper;
using MinoLix.Main;
using Tween;

namespace MinoLix
{
    class CupRState : CupboardEditState
    {
        // camElevation : [float] or [null]
        public CupRState() : base() { }

        public override void Enter(StatMgr.BaseState PreState,object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState save_state = PreState as SaveState;
            // Setup is skipped only when the previous state is a SaveState whose own PreState is
            // this instance, so returning from a save started here keeps the camera and scene
            // exactly as they were; any other previous state, including null, runs the full setup.
            if (save_state == null || (save_state != null && save_state.PreState != this))
            {
                // 切换视角到房间视角
                CameraManager.Instance().SwitchCamera(CameraState.Roam);

                // House.InitCamera asks for one default placement; the flag is cleared right
                // after, so later entries rely only on the UserData branch below.
                if (House.Instance().InitCamera)
                {
                    InitCameraInfo();
                    House.Instance().InitCamera = false;    // 隐藏房间时初始化为true
                }

                // UserData picks the camera setup: a boxed float gives the default spot with that
                // pitch, false leaves the camera untouched, and true or any other value, including
                // null or a callback, gives the default placement. A boxed int or double is not a
                // float here, so a UserData of 30 takes the default branch.
                if (UserData != null && UserData is float)
                {
                    // 初始化视角，即恢复视角
                    InitCameraInfo(UserData);
                }
                else if (UserData != null && UserData is bool)
                {
                    if (!((bool)UserData))
                    {
                        Debug.Log("In RoamState, Stop Camera initialize");
                    }
                    else
                    {
                        InitCameraInfo();
                    }
                }
                else
                {
                    InitCameraInfo();
                }

                // 设置楼层状态
                LevelManager.Instance().ShowLevel(true, true);

                // 设置漫游状态
                CupboardEditModel model = UIController.Instance().GetModel<CupboardEditView, CupboardEditModel>();
                // IsCameraSwitch is set before PostChanged, so the published change already
                // carries the flag.
                model.IsCameraSwitch = true; // 相机切换
                model.PostChanged();

                // 设置吊顶状态
                CupboardEditView view = UIController.Instance().GetView<CupboardEditView>();
                view.ShowDropCelling(true);

                // 设置光带状态
                view.ShowDecorativeLighting(true);

                //设置家具状态
                view.ShowFurnitures(true);

                // 设置吊顶显隐
                House.Instance().ShowCeiling(true);
                // 漫游模式设置为外墙可视
                House.Instance().UpdateOuterWallTransparency(false);
                // 设置门窗外阴影类型
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, true));
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));
                // The callback runs last, after the camera, display and shadow settings are
                // applied; a callback passed as UserData has also taken the default camera branch
                // above.
                StateCallBackFunc stateCallBackFunc = UserData as StateCallBackFunc;
                if (stateCallBackFunc != null)
                {
                    stateCallBackFunc();
                }
            }
        }

        public override void Exit(StatMgr.BaseState NextState)
        {
            
            base.Exit(NextState);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // When the base handler consumes the move, no camera rotation happens.
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            if (ePressedKey == PressedKey.PK_RightMouseButton)
            {
                // Only the movement since the previous event is used, because m_vRightPos is moved
                // to the current position each time; going from (100,50) to (112,47) rotates by
                // (12,-3).
                Vector2 mDelta = (Vector2)pos - m_vRightPos;
                m_vRightPos = pos;
                m_bMovingCamera = true;
                CameraManager.Instance().GetCtrl(CameraState.Roam).CameraRotation(mDelta);
            }
            // The move is reported handled in every case, even with no button held.
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // Every key-down is consumed here without calling the base handler.
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if(base.OnKeyHold(key,eKeyStat)){
                return true;
            }
            // Only the key-down phase moves the camera, one step per call through the roam
            // controller; other keys and phases still report the event as handled.
            if (eKeyStat == PressedKey.PK_KeyDown)
            {
                switch (key)
                {
                    case KeyCode.W:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Forward);
                        break;
                    case KeyCode.S:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Back);
                        break;
                    case KeyCode.A:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        CameraManager.Instance().GetCtrl(CameraState.Roam).CameraPositionMove(CameraMoveState.Right);
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// 初始化漫游相机位置和转角，键盘快捷键F触发
        /// </summary>
        /// <param name="camElevation">存在：为进入按键F情况下调整相机仰角的仰角大小</param>
        public void InitCameraInfo(object camElevation = null)
        {
            // Works only while the roam camera is current, which is why Enter switches cameras
            // before calling this.
            RoamCamera roam_camera = CameraManager.Instance().Current as RoamCamera;
            if (roam_camera == null)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not find roam camera.");
                return;
            }

            // If the floor has no rooms, the camera is left as it is. Rooms with equal area keep the
            // earliest one in the list.
            Floor floor = House.Instance().GetCurrentFloor();
            List<Room> list_room = floor.GetRooms();
            if (list_room.Count == 0)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] no room on current floor.");
                return;
            }
            // Linear scan on GetAcreage; with areas 12, 20, 20 the second room is chosen.
            Room biggest_room = list_room[0];
            float value_biggest_room = biggest_room.GetAcreage();
            for (int i = 1; i < list_room.Count; i++)
            {
                float value_cur = list_room[i].GetAcreage();
                if (value_cur > value_biggest_room)
                {
                    biggest_room = list_room[i];
                    value_biggest_room = value_cur;
                }
            }

            Polygon pl = biggest_room.GetInnerPolygon();
            Vector2[] contour = null;
            // The first contour not flagged as a hole is used as the room's outline.
            for (int i = 0; i < pl.NofContours; ++i)
            {
                if (!pl.ContourIsHole[i])
                {
                    contour = pl.GetContour(i);
                    break;
                }
            }

            // Collinear points (tolerance 0.0001) and near-duplicate points (0.001) are removed
            // first, so straight-through or zero-length corners do not compete below; fewer than 3
            // remaining points cannot form a corner.
            List<Vector2> list_poins = CGMath.MergeCollinearPoints(contour.ToList(), 0.0001f);
            CGMath.MergeSamePoints(ref list_poins, 0.001f);
            if (list_poins.Count < 3)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not location avater's position.");
                return;
            }

            // Starting at -10, the scan keeps the vertex with the largest VectorCross of its edge
            // to the next point and its edge to the previous point, accepting only values above
            // 0.0001; strict > keeps the earliest on ties. If none qualify, vertex 0 is used with
            // the default edges right and down, giving a direction of about (0.707,-0.707).
            float eps_y = -10.0f;
            Vector2 firstv = Vector2.right;
            Vector2 secondv = Vector2.down;
            int min_index = 0;  // 凸包点
            for (int i = 0; i < list_poins.Count; i++)
            {
                int first_index = (i == 0) ? (list_poins.Count - 1) : (i - 1);
                int second_index = (i + 1) % list_poins.Count;
                Vector2 first_dir = list_poins[second_index] - list_poins[i];
                Vector2 second_dir = list_poins[first_index] - list_poins[i];
                float cross_value = CGMath.VectorCross(first_dir, second_dir);
                if (cross_value > 0.0001f && cross_value > eps_y)
                {
                    eps_y = cross_value;
                    firstv = first_dir;   // 顺时针
                    secondv = second_dir;
                    min_index = i;
                }
            }

            // 角度
            Vector2 cam_dir = (secondv + firstv).normalized;
            float cam_dist = 1.0f;
            Vector3 cam_pos = CGMath.Vector2ToVector3(list_poins[min_index] + cam_dir.normalized * cam_dist, floor.GetStartHeight());

            roam_camera.SetPosition(cam_pos);
            // Heading comes from cam_dir with world up; a float camElevation replaces only the x
            // Euler angle, so 15 tilts the view 15 degrees downward while keeping the heading.
            Quaternion rot = Quaternion.LookRotation(CGMath.Vector2ToVector3(cam_dir, 0), Vector3.up);
            if (camElevation is float)
            {
                Vector3 v = rot.eulerAngles;
                v.x = (float)camElevation;
                roam_camera.SetEulerRotation(v);
            }
            else
            {
                roam_camera.SetEulerRotation(rot.eulerAngles);
            }
        }
    }
}
