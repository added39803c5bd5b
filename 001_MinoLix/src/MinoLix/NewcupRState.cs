/*
 * Puts the newer cupboard editor into a walk-through camera mode on the current floor. On entry it
 * switches to the roam camera and places it. It then shows the ceiling, drop ceiling and lighting
 * strips, hides furniture, keeps outer walls opaque, enables window/door and furniture shadows,
 * and finally runs any callback passed as entry data. Right-drag turns the roam camera, held
 * W/A/S/D step it, and every key-down is reported handled. InitCameraInfo puts the camera 1 unit
 * from a corner of the floor's largest room, with an optional pitch.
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
    class NewcupRState : NewCupboardEditState
    {
        // camElevation : [float] or [null]
        public NewcupRState() : base() { }

        public override void Enter(StatMgr.BaseState PreState,object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState save_state = PreState as SaveState;
            // The full setup runs unless the previous state is a SaveState whose PreState is this
            // instance; that case comes back from a save started here and leaves the scene
            // untouched.
            if (save_state == null || (save_state != null && save_state.PreState != this))
            {
                // 切换视角
                CameraManager.Instance().SwitchCamera(CameraState.Roam);

                // The house's InitCamera flag forces one default placement and is then cleared, so
                // later entries depend only on UserData.
                if (House.Instance().InitCamera)
                {
                    InitCameraInfo();
                    House.Instance().InitCamera = false;    // 隐藏房间时初始化为true
                }

                // A boxed float restores the default spot with that pitch; false keeps the current
                // camera; true, null, a callback or any other value gives the default placement.
                // Only a real float matches, so a boxed int such as 30 falls to the default
                // branch.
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
                NewCupboardEditModel model = UIController.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>();
                // The flag is set before PostChanged so the published change includes it.
                model.IsCameraSwitch = true; // 相机切换
                model.PostChanged();

                // 设置吊顶状态
                NewCupboardEditView view = UIController.Instance().GetView<NewCupboardEditView>();
                view.ShowDropCelling(true);

                // 设置光带状态
                view.ShowDecorativeLighting(true);

                //设置家具状态
                view.ShowFurnitures(false);

                // 设置吊顶显隐
                House.Instance().ShowCeiling(true);
                // 漫游模式设置为外墙可视
                House.Instance().UpdateOuterWallTransparency(false);
                // 设置门窗外阴影类型
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.WinDoor, true));
                ShadowManager.Instance().UpdateShadow(new ShadowCommand(ShadowType.Furniture, true));
                // Runs after the camera, display and shadow settings; a callback passed as
                // UserData also led to default camera placement above.
                StateCallBackFunc stateCallBackFunc = UserData as StateCallBackFunc;
                if (stateCallBackFunc != null)
                {
                    stateCallBackFunc();
                }
            }
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // If the base handler takes the move, the camera does not rotate.
            if (base.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            if (ePressedKey == PressedKey.PK_RightMouseButton)
            {
                // The delta is measured from the last recorded position, which is then updated, so
                // each event rotates only by new movement: (200,80) to (190,84) gives (-10,4).
                Vector2 mDelta = (Vector2)pos - m_vRightPos;
                m_vRightPos = pos;
                m_bMovingCamera = true;
                CameraManager.Instance().GetCtrl(CameraState.Roam).CameraRotation(mDelta);
            }
            // Every move is reported handled, with or without a button held.
            return true;
        }

        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            // All key-downs are consumed here without reaching the base handler.
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if(base.OnKeyHold(key,eKeyStat)){
                return true;
            }
            // Movement happens only in the key-down phase, one step per call through the roam
            // controller; other keys are still reported handled.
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
            // Does nothing unless the roam camera is current, which Enter ensures by switching
            // first.
            RoamCamera roam_camera = CameraManager.Instance().Current as RoamCamera;
            if (roam_camera == null)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not find roam camera.");
                return;
            }

            Floor floor = House.Instance().GetCurrentFloor();
            // An empty room list leaves the camera where it is. Ties keep the earliest room.
            List<Room> list_room = floor.GetRooms();
            if (list_room.Count == 0)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] current floor has no rooms.");
                return;
            }
            // Linear scan on GetAcreage with strict >; areas 8, 15, 15 select the second room.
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
            // The first contour not marked as a hole is taken as the room outline.
            for (int i = 0; i < pl.NofContours; ++i)
            {
                if (!pl.ContourIsHole[i])
                {
                    contour = pl.GetContour(i);
                    break;
                }
            }

            // Collinear (0.0001) and near-duplicate (0.001) points are merged so that straight or
            // zero-length corners do not take part in the corner search; under 3 points remain
            // means no corner can be chosen.
            List<Vector2> list_poins = CGMath.MergeCollinearPoints(contour.ToList(), 0.0001f);
            CGMath.MergeSamePoints(ref list_poins, 0.001f);
            if (list_poins.Count < 3)
            {
                Debug.LogWarning("[Roam.InitCameraInfo] can not location avater's position.");
                return;
            }

            // The scan keeps the vertex with the largest VectorCross of its edge to the next point
            // and its edge to the previous point, counting only values above 0.0001, and the
            // earliest wins on ties. With no qualifying vertex, vertex 0 and the default edges
            // right and down are used, giving about (0.707,-0.707).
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
            // Heading comes from cam_dir with world up; a float camElevation overwrites only the x
            // Euler angle, the pitch, so 20 looks 20 degrees down along the same heading.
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
