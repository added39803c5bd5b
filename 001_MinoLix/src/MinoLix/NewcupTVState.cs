/*
 * Top-down editing state for the cupboard editor, built on NewCupboardEditState. Entering switches
 * to the top-view camera, frames the current floor and hides ceilings, lighting, furniture and
 * shadows, then runs a callback passed as user data. That setup is skipped when returning from a
 * SaveState whose previous state was this one. Dragging with the middle button pans the
 * orthographic camera by the world-space change since the last event, scrolling steps the camera
 * forward or back, and Exit closes the control panel.
 */
using UnityEngine;
using System;
using LitJson;

using MinoLix.Game.States;
using MinoLix.CameraMgr;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.CupboardTool;
using MinoLix.EventsFramework;
using MinoLix.Game.Interaction;
using MinoLix.Homemaking;
using MinoLix.Game.HouseManager;
namespace MinoLix
{
    class NewcupTVState : NewCupboardEditState
    {
        /// <summary>
        /// World point under the cursor when the middle button was pressed, then updated on each
        /// move so panning uses step-by-step deltas.
        /// </summary>
        private Vector3 m_vPressedInWorld = Vector3.zero;

        public NewcupTVState()
            : base()
        {

        }

        public override void Enter(BaseState PreState, System.Object UserData)
        {
            base.Enter(PreState, UserData);

            SaveState ss = PreState as SaveState;
            // Skips the camera and visibility setup when coming back from saving this same state,
            // so the view the user left is kept.
            if (ss == null || (ss != null && ss.PreState != this))
            {
                Sington<CameraManager>.Instance().SwitchCamera(CameraState.TopView);

                Sington<MinoLix.Main.LevelManager>.Instance().ShowLevel(false, true);
                InitCameraPos();
                Sington<UIController>.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>().IsCameraSwitch = true;
                Sington<UIController>.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>().PostChanged();
                //hide dropped celling
                Sington<UIController>.Instance().GetView<NewCupboardEditView>().ShowDropCelling(false);
                //hide decorative lighting
                Sington<UIController>.Instance().GetView<NewCupboardEditView>().ShowDecorativeLighting(false);
                //hide furniture
                Sington<UIController>.Instance().GetView<NewCupboardEditView>().ShowFurnitures(false);
                //hide windoor shadow
                Sington<MinoLix.Main.ShadowManager>.Instance().UpdateShadow(new MinoLix.Main.ShadowCommand(MinoLix.Main.ShadowType.WinDoor, false));
                //hide furniture shadow
                Sington<MinoLix.Main.ShadowManager>.Instance().UpdateShadow(new MinoLix.Main.ShadowCommand(MinoLix.Main.ShadowType.Furniture, false));

                // The user data is invoked only when it is a StateCallBackFunc, and only on the
                // full-setup path.
                StateCallBackFunc callback = UserData as StateCallBackFunc;
                if (callback != null)
                    callback();
            }
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            Sington<UIController>.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>().m_bShowCtrlPanel = false;
        }

        public override bool OnLButtonDown(UnityEngine.Vector3 pos)
        {
            base.OnLButtonDown(pos);
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            base.OnLButtonUp(pos);

            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            base.OnMButtonDown(pos);

            TopViewCamera cam = Sington<CameraManager>.Instance().Current as TopViewCamera;
            // Panning needs the top-view camera; with any other camera the press is reported as
            // not handled.
            if (cam == null) return false;

            m_vPressedInWorld = cam.GetCamera().ScreenToWorldPoint(pos);

            return true;
        }

        public override bool OnMouseMove(UnityEngine.Vector3 pos, PressedKey ePressedKey)
        {
            // The base class gets the event first; middle-drag panning runs only when the base
            // declines it.
            if (base.OnMouseMove(pos, ePressedKey)) return true;
            if (ePressedKey == PressedKey.PK_MiddleMouseButton)
            {
                TopViewCamera cam = Sington<CameraManager>.Instance().Current as TopViewCamera;
                if (cam == null) return false;
                // For example, if the press mapped to world (2,0,5) and the cursor is now at
                // (3,0,4), cur is (1,0,-1) and the move distance passed is (-1,1), opposite to the
                // drag.
                Vector3 cur = cam.GetCamera().ScreenToWorldPoint(pos) - m_vPressedInWorld;
                cam.SetMoveDistance(new Vector2(-cur.x, -cur.z));
                cam.CameraPositionMove(CameraMoveState.None);

                // The point is sampled again after the move, so the next event measures only new
                // motion.
                m_vPressedInWorld = cam.GetCamera().ScreenToWorldPoint(pos);
                m_bMovingCamera = true;
            }
            if (m_bRightButtonDown)
            {

            }
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            if (base.OnMouseScroll(delta)) return true;
            // Zooming is suppressed while any button is held, but the event is still reported as
            // handled.
            if (m_bRightButtonDown || m_bLeftButtonDown || m_bMidButtonDown) return true;
            // Mathf.Sign returns 1 for zero, so a zero delta moves the camera forward.
            if (Mathf.Sign(delta) > 0)
            {
                Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
            }
            else
            {
                Sington<CameraManager>.Instance().Current.CameraPositionMove(CameraMoveState.Back);
            }

            return true;
        }

        public void InitCameraPos()
        {
            TopViewCamera cam = Sington<CameraManager>.Instance().Current as TopViewCamera;
            if (cam == null) return;

            Camera p = cam.GetCamera();
            if (p != null)
            {
                // Fits the orthographic size to the larger side of the floor bound: a bound 10
                // wide in x and 6 in y gives max(10,6)*0.7 = 7. The bound's centre, through
                // CGMath.Vector2ToVector3, supplies the camera's x and z, and its height is kept.
                UnityEngine.Rect rect = Sington<House>.Instance().GetCurrentFloor().GetBound();
                float wall_width = (rect.max.y - rect.min.y);
                float wall_height = (rect.max.x - rect.min.x);
                if (wall_height <= wall_width)
                    p.orthographicSize = wall_width * 0.7f;
                else
                    p.orthographicSize = wall_height * 0.7f;

                Vector3 rectPos = CGMath.Vector2ToVector3(rect.center, 0);
                p.transform.position = new Vector3(rectPos.x, p.transform.position.y, rectPos.z);
            }
        }
    }
}
