/*
 * Moves a camera object along its own forward and right axes at 0.5 units per second for Forward,
 * Back, Right and Left; other states, including Up and Down, are ignored.
 */
using UnityEngine;

namespace MinoLix.CameraMgr
{
    public class TwoDCamera : CameraController
    {
        private float m_MoveSpeed = 0.5f;
        /// <summary>
        /// Adds no setup beyond the base CameraController constructor.
        /// </summary>
        public TwoDCamera(GameObject obj, CameraState state) : base(obj, state)
        {
        }
        /// <summary>
        /// Logs and returns when there is no camera object.
        /// </summary>
        public override void CameraPositionMove(CameraMoveState moveState)
        {
            if (CameraObj != null)
            {
                switch (moveState)
                {
                    case CameraMoveState.Forward:
                        {
                            // The step is scaled by Time.deltaTime: at 50 fps it is 0.5 × 0.02 =
                            // 0.01 units per call.
                            CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.forward * Time.deltaTime * m_MoveSpeed;
                        }
                        break;
                    case CameraMoveState.Back:
                        {
                            CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.forward * Time.deltaTime * m_MoveSpeed * -1f;
                        }
                        break;
                    case CameraMoveState.Right:
                        {
                            CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.right * Time.deltaTime * m_MoveSpeed;
                        }
                        break;
                    case CameraMoveState.Left:
                        {
                            CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.right * Time.deltaTime * m_MoveSpeed * -1f;
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }
        /// <summary>
        /// Restores the starting speed of 0.5.
        /// </summary>
        public void ResteMoveSpeed()
        {
            m_MoveSpeed = 0.5f;
        }
    }
}
