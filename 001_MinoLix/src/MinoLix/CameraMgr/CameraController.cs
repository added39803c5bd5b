/*
 * Base for game-area camera controllers. Each instance wraps one GameObject that carries a Camera,
 * and its constructor registers the instance with the CameraManager singleton under a CameraState
 * so the manager can switch between controllers later. The position and rotation helpers work on
 * the camera transform's local values. When the camera is missing, the setters do nothing and the
 * getters return Vector3.zero. The movement and rotation hooks are empty virtual methods that
 * subclasses fill in.
 */
using UnityEngine;

namespace MinoLix.CameraMgr
{
    /// <summary>
    /// 相机控制类，游戏区相机
    /// </summary>
    public abstract class CameraController
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="obj"></param>
        public CameraController(GameObject obj, CameraState state)
        {
            CameraObj = obj;
            // The result of RegistCameraCtrl is dropped. If this state already has a controller,
            // the manager keeps the earlier one, and this instance can never be switched to
            // through the manager.
            Sington<CameraManager>.Instance().RegistCameraCtrl(state, this);
        }
        /// <summary>
        /// 当前控制的相机
        /// </summary>
        protected GameObject CameraObj
        {
            get;
            set;
        }

        public void CameraEnabled(bool isEnabled)
        {
            // Toggles both the GameObject and its Camera component, so enabling again restores
            // rendering even if the component had been switched off on its own. The object must
            // carry a Camera, because GetComponent returns null otherwise.
            CameraObj.SetActive(isEnabled);
            CameraObj.GetComponent<Camera>().enabled = isEnabled;
        }
        /// <summary>
        /// 相机是否已经激活
        /// </summary>
        /// <returns></returns>
        public bool IsEnabled()
        {
            // Reports only the GameObject's own active flag. An inactive parent or a disabled
            // Camera component does not change the result.
            return CameraObj.activeSelf;
        }
        /// <summary>
        /// 获取相机
        /// </summary>
        /// <returns></returns>
        public Camera GetCamera()
        {
            // Unity's bool conversion also treats a destroyed GameObject as false, so this returns
            // null for a destroyed camera object as well as for an unset one.
            if( !CameraObj)
            {
                return null;
            }
            return CameraObj.GetComponent<Camera>();
        }
        /// <summary>
        /// 相机位置移动
        /// </summary>
        /// <param name="deltaPos">相机移动的距离</param>
        public virtual void CameraPositionMove(Vector3 deltaPos, Space space)
        {
        }

        /// <summary>
        /// Does nothing here; only overriding controllers react to stepwise movement.
        /// </summary>
        public virtual void CameraPositionMove(CameraMoveState moveState)
        {
        }
        /// <summary>
        /// 相机旋转
        /// </summary>
        /// <param name="deltaPos">相机旋转的距离</param>
        public virtual void CameraRotate(Vector3 deltaPos, Vector3 lookAtPos)
        {
        }

        public virtual void CameraRotation(Vector3 deltaPos)
        {
        }

        /// <summary>
        /// 相机跳动
        /// </summary>
        public virtual void CameraJump()
        {
        }

        public virtual void SetPosition(Vector3 vLocation)
        {
            Camera cam = GetCamera();
            if(cam != null)
            {
                // Writes localPosition, so the value is relative to the camera's parent.
                cam.transform.localPosition = vLocation;
            }
        }

        public virtual Vector3 GetPosition()
        {
            Camera cam = GetCamera();
            if (cam != null)
            {
                return cam.transform.localPosition;
            }
            // A missing camera reads as the origin, which callers cannot tell apart from a camera
            // that really sits at the local origin.
            return Vector3.zero;
        }

        public virtual void SetEulerRotation(Vector3 vEulerAngles)
        {
            Camera cam = GetCamera();
            if(cam != null)
            {
                
                // Roll is always dropped. The parameter is a copied struct, so the caller's vector
                // keeps its z. Example: (30, 45, 10) is applied as (30, 45, 0).
                vEulerAngles.z = 0.0f;
                cam.transform.localEulerAngles = vEulerAngles;
            }
        }

        public virtual Vector3 GetEulerRotation()
        {
            Camera cam = GetCamera();
            if (cam != null)
            {
                return cam.transform.localEulerAngles;
            }
            return Vector3.zero;
        }

        public virtual void ActiveSSAOEffect(bool bActive)
        {
            // Uses Unity's bool test on CameraObj before calling GetComponent. When either the
            // object or the ScreenSpaceAmbientOcclusion component is missing, the call changes
            // nothing.
            UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion ssao = CameraObj?CameraObj.GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>():null;
            if(ssao != null)
            {
                ssao.enabled = bActive;
            }
        }
    }
}
