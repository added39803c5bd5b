/*
 * Keeps one controller per CameraState in a dictionary that the controllers fill themselves
 * through RegistCameraCtrl, and tracks which state is current. SwitchCamera is the only place the
 * current state changes. It enables the chosen controller's camera and disables every other
 * registered one, after which Current and GetCamera resolve through that state. The Roam helpers
 * bypass the current state and act on the Roam controller's camera.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game;
using MinoLix.Tool;

namespace MinoLix.CameraMgr
{
    //相机的状态控制
    public class CameraManager : Sington<CameraManager>
    {
        private Dictionary<CameraState, CameraController> m_Ctrl = new Dictionary<CameraState, CameraController>();
        /// <summary>
        /// Starts as None, so Current and GetCamera return null until SwitchCamera is called.
        /// </summary>
        private CameraState m_eCurrentCamera = CameraState.None;
        /// <summary>
        /// 当前正在控制的相机
        /// </summary>
        public CameraController Current
        {
            get { return GetCtrl(m_eCurrentCamera); }
        }
        /// <summary>
        /// 获取摄像机的状态
        /// </summary>
        /// <returns></returns>
        public CameraState GetCurrentCameraState()
        {
            return m_eCurrentCamera;
        }


        /// <summary>
        /// 注册相机控制
        /// </summary>
        /// <param name="state"></param>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool RegistCameraCtrl(CameraState state, CameraController ctrl)
        {
            // The first registration for a state wins. A null controller or a repeated state is
            // refused with false, and the dictionary is left unchanged.
            if(ctrl == null || m_Ctrl.ContainsKey(state))
            {
                return false;
            }
            m_Ctrl.Add(state, ctrl);
            return true;
        }

        public CameraController GetCtrl(CameraState state)
        {
            CameraController ctrl = null;
            // TryGetValue leaves ctrl null for an unregistered state, so callers get null rather
            // than an exception.
            m_Ctrl.TryGetValue(state, out ctrl);
            return ctrl;
        }

        public Camera GetCamera()
        {
            CameraController ctrl = GetCtrl(m_eCurrentCamera);
            if(ctrl == null)
            {
                return null;
            }
            return ctrl.GetCamera();
        }

        public void OpenRoamCameraBlurEdge(bool isOpen)
        {
            // Neither the Roam controller nor its camera is checked here, so Roam must be
            // registered with a live camera before this is called. Only a missing BlurEffect
            // component is tolerated.
            BlurEffect blurComp = GetCtrl(CameraState.Roam).GetCamera().gameObject.GetComponent<BlurEffect>();
            if (blurComp != null)
            {
                blurComp.enabled = isOpen;
            }
        }

        public void SetRoamCameraFOV(float fov)
        {
            // The camera is checked but the controller is not, so this needs a registered Roam
            // controller.
            Camera cam = GetCtrl(CameraState.Roam).GetCamera();
            if (cam != null)
            {
                cam.fieldOfView = fov;
            }
        }

        public void ResetRoamCameraFOV()
        {
            Camera cam = GetCtrl(CameraState.Roam).GetCamera();
            if (cam != null)
            {
                cam.fieldOfView = DefaultProperty.DEFAULT_FOV;
            }
        }

        /// <summary>
        /// 摄像机跳转(包含禁用的动作)
        /// </summary>
        /// <param name="camState"></param>
        public void SwitchCamera(CameraState camState)
        {
            // Every registered controller is visited: the match is enabled and recorded as
            // current, and all others are disabled. If camState is not registered, all cameras end
            // up disabled and the current state keeps its old value. Example: with Roam and one
            // other state registered, SwitchCamera(Roam) disables the other camera and makes Roam
            // current.
            foreach(CameraState cs in m_Ctrl.Keys)
            {
                CameraController ctrl = null;
                if(cs == camState)
                {
                    m_Ctrl.TryGetValue(camState, out ctrl);
                    ctrl.CameraEnabled(true);
                    m_eCurrentCamera = camState;
                }
                else
                {
                    m_Ctrl.TryGetValue(cs, out ctrl);
                    ctrl.CameraEnabled(false);
                }
            }
        }
    }
}
