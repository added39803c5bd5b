/*
 * A free-moving camera controller that fills in the base hooks. CameraRotate orbits the camera
 * around a given point, and CameraRotation turns it in place by adding scaled input to its Euler
 * angles. The two CameraPositionMove overloads either translate by a drag delta or step along the
 * camera's own axes. Orbiting and keyed stepping are scaled by Time.deltaTime, so they are meant
 * to be called once per frame while the input lasts.
 */
using UnityEngine;
using MinoLix.Game;

namespace MinoLix.CameraMgr
{
    public class OverlookCamera : CameraController
    {
        private bool m_bLockVertical = false;       //锁定垂直轴向
        public bool IsLockVertical
        {
            get
            {
                return m_bLockVertical;
            }
            set
            {
                m_bLockVertical = value;
            }
        }

        /// <summary>
        /// Units per second for keyed movement. At 60 frames per second, one frame moves 20 ×
        /// (1/60) ≈ 0.33 units.
        /// </summary>
        private float m_MoveSpeed = 20f;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="state"></param>
        public OverlookCamera(GameObject obj, CameraState state) : base(obj, state)
        {
        }
        public override void CameraRotate(Vector3 deltaPos, Vector3 lookAtPos)
        {
            if (CameraObj != null)
            {
                // The absolute values only gate each axis, so a zero component skips its rotation
                // while the sign of the raw value still sets the direction.
                float durX = Mathf.Abs(deltaPos.x);
                float durY = Mathf.Abs(deltaPos.y);
                if (durX > 0)
                {
                    // Yaw orbits lookAtPos around world up by Time.deltaTime ×
                    // OVERLOOK_ROTATE_SPEED × deltaPos.x degrees.
                    CameraObj.transform.RotateAround(lookAtPos, Vector3.up, Time.deltaTime * DefaultProperty.OVERLOOK_ROTATE_SPEED * deltaPos.x);
                }
                if (durY > 0)
                {
                    // The right axis is read after the yaw step, so pitch uses the freshly turned
                    // orientation. MultiplyVector ignores translation and gives a world-space
                    // direction.
                    Vector3 rotatePtX = CameraObj.transform.localToWorldMatrix.MultiplyVector(Vector3.right);
                    // The pitch angle takes the opposite sign to deltaPos.y.
                    CameraObj.transform.RotateAround(lookAtPos, rotatePtX, -Time.deltaTime * DefaultProperty.OVERLOOK_ROTATE_SPEED * deltaPos.y);
                }
            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }

        public override void CameraRotation(Vector3 deltaPos)
        {
            Vector3 deltaEuler = GetEulerRotation();
            // The input is scaled down tenfold, so a delta of (20, 10) becomes (2, 1): yaw (Euler
            // y) grows by 2 and pitch (Euler x) shrinks by 1.
            deltaPos *= 0.1f;
            deltaPos.x = CGMath.ClampAngle(deltaPos.x, -360f, 360f);
            deltaPos.y = CGMath.ClampAngle(deltaPos.y, -90f, 90f);

            deltaEuler.x -= deltaPos.y;
            deltaEuler.y += deltaPos.x;
            deltaEuler.x = CGMath.ClampAngle(deltaEuler.x, -360f, 360f);
            deltaEuler.y = CGMath.ClampAngle(deltaEuler.y, -360f, 360f);

            // SetEulerRotation drops roll, so only pitch and yaw survive.
            SetEulerRotation(deltaEuler);
        }

        public override void CameraPositionMove(Vector3 deltaPos, Space space)
        {
            if (CameraObj != null)
            {
                // The delta is negated, so the camera moves opposite to the input. The space
                // argument picks whether the axes are the camera's own or the world's.
                CameraObj.transform.Translate(-deltaPos, space);
            }
        }

        public override void CameraPositionMove(CameraMoveState moveState)
        {
            if( CameraObj != null)
            {
                // Each case adds one of the camera's direction vectors times deltaTime ×
                // m_MoveSpeed. Back, Left and Down reuse forward, right and up with a factor of
                // -1, and any other state leaves the camera in place.
                switch(moveState)
                {
                    case CameraMoveState.Forward:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.forward * Time.deltaTime * m_MoveSpeed;
                        break;
                    case CameraMoveState.Back:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.forward * Time.deltaTime * m_MoveSpeed * (-1);
                        break;
                    case CameraMoveState.Right:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.right * Time.deltaTime * m_MoveSpeed;
                        break;
                    case CameraMoveState.Left:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.right * Time.deltaTime * m_MoveSpeed * (-1);
                        break;
                    case CameraMoveState.Up:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.up * Time.deltaTime * m_MoveSpeed;
                        break;
                    case CameraMoveState.Down:
                        CameraObj.transform.localPosition = CameraObj.transform.localPosition + CameraObj.transform.up * Time.deltaTime * m_MoveSpeed * (-1);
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
    }
}
