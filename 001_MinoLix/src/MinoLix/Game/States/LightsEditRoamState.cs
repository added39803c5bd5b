/*
 * Runs the light editor's walk-through view. On entering, it switches to the roam camera and shows
 * the ceiling, drop ceilings, decorative lights and furniture, with the outdoor sky shown unless
 * it is forced hidden. A right drag turns the roam camera, starting from the position the base
 * state recorded at the press, and held W, S, A, D move it. Both input handlers report the input
 * as handled even when they do nothing with it.
 */
using UnityEngine;
using MinoLix.StatMgr;
using MinoLix.CameraMgr;
using MinoLix.UIMgr;
using MinoLix.Main;
using MinoLix.LightsEdit;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.States
{
    /// <summary>
    /// The light editor's walk-through: the shared roam camera, with ceiling, drop ceilings and
    /// decorative lights shown. A right drag turns the camera and W/A/S/D walk; the outdoor sky
    /// follows the editor's outdoor toggle.
    /// </summary>
    class LightsEditRoamState : LightsEditState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            SaveState saveState = PreState as SaveState;
            // Coming back from a save that was entered from this state keeps the camera and
            // visibility set up before the save.
            if (saveState != null && saveState.PreState == this)
            {
                return;
            }
            Sington<CameraManager>.Instance().SwitchCamera(CameraState.Roam);
            LightsEditView view = Sington<UIController>.Instance().GetView<LightsEditView>();
            view.ShowDropCelling(true);
            view.ShowDecorativeLighting(true);
            view.ShowFurnitures(true);
            Sington<LevelManager>.Instance().ShowLevel(!Sington<LevelManager>.Instance().ForceHideOutDoorSky, true);
            Sington<House>.Instance().ShowCeiling(true);
            Sington<House>.Instance().UpdateOuterWallTransparency(false);
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (PressedKey.PK_RightMouseButton == ePressedKey)
            {
                // Pixel delta since the press or the last move; storing pos makes the next move
                // relative to this one.
                Vector2 rot = (Vector2)pos - m_vRightPos;
                m_vRightPos = pos;
                m_bMovingCamera = true;
                Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam).CameraRotation(rot);
            }
            return true;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            if (base.OnKeyHold(key, eKeyStat))
            {
                return true;
            }
            // Movement keys act only when the key state is PK_Unknown; other states are still
            // reported as handled.
            if (PressedKey.PK_Unknown == eKeyStat)
            {
                // Moves the roam controller fetched by its state, not the current camera.
                CameraController roam = Sington<CameraManager>.Instance().GetCtrl(CameraState.Roam);
                switch (key)
                {
                    case KeyCode.W:
                        roam.CameraPositionMove(CameraMoveState.Forward);
                        break;
                    case KeyCode.S:
                        roam.CameraPositionMove(CameraMoveState.Back);
                        break;
                    case KeyCode.A:
                        roam.CameraPositionMove(CameraMoveState.Left);
                        break;
                    case KeyCode.D:
                        roam.CameraPositionMove(CameraMoveState.Right);
                        break;
                }
            }
            return true;
        }
    }
}
