/*
 * Drives a first-person walking camera whose parent object carries a Unity CharacterController.
 * Mouse deltas accumulate into pitch and yaw angles that the camera eases toward. Move commands
 * set a velocity in moveDirection that persists between calls, gains gravity on each call and is
 * applied through CharacterController.Move. The position and eye-height helpers convert between
 * floor heights and the controller's capsule geometry.
 */
using UnityEngine;
using MinoLix.Game;

namespace MinoLix.CameraMgr
{
    public class RoamCamera : CameraController
    {
        public CharacterController Character { get; set; }
        public float m_MoveSpeed = 2.0f;
        public float m_RotationSpeed = 10.0f;
        public float m_jumpSpeed = 1.2f;
        /// <summary>
        /// Downward acceleration in units per second squared, subtracted from the vertical speed on
        /// each CameraPositionMove call.
        /// </summary>
        float gravity = 20.0f;
        /// <summary>
        /// Velocity kept across calls, so a walk or jump started on the ground carries on while
        /// airborne.
        /// </summary>
        Vector3 moveDirection = Vector3.zero;
        /// <summary>
        /// Accumulated pitch and yaw in degrees, used as the target orientation by CameraRotation.
        /// </summary>
        private float m_camXRot;
        private float m_camYRot;
        /// <summary>
        /// Throws when the camera object's parent has no CharacterController, so an instance is
        /// never built without one.
        /// </summary>
        public RoamCamera(GameObject obj, CameraState state) : base(obj, state)
        {
            Character = CameraObj.transform.parent.GetComponent<CharacterController>();

            if (null == Character)
            {
                throw new System.Exception("[RoamCamera] roam camera must be attached with a CharacterController");
            }
        }

        public override void CameraRotation(Vector3 deltaPos)
        {
            if (CameraObj != null)
            {
                // Deltas of 2 or less horizontally and 3 or less vertically are ignored, so slight
                // mouse drift does not turn the view.
                if (Mathf.Abs(deltaPos.x) > 2)
                {
                    m_camYRot += deltaPos.x * (Time.deltaTime * DefaultProperty.ROMA_ROTATE_SPEED);
                    m_camYRot = CGMath.ClampAngle(m_camYRot, -360f, 360f);
                }
                if (Mathf.Abs(deltaPos.y) > 3)
                {
                    m_camXRot -= deltaPos.y * (Time.deltaTime * DefaultProperty.ROMA_ROTATE_SPEED);
                    // Pitch is limited to 85 degrees up or down, so the view cannot tip over the
                    // vertical.
                    m_camXRot = CGMath.ClampAngle(m_camXRot, -85f, 85f);
                }

                Vector3 eluro = new Vector3(m_camXRot, m_camYRot, 0);
                // Quaternion.Lerp clamps t to 1. At 60 fps, t is about 0.83 and the view nearly
                // snaps to the target; at 50 fps or slower, it snaps fully.
                CameraObj.transform.localRotation = Quaternion.Lerp(CameraObj.transform.rotation, Quaternion.Euler(eluro), Time.deltaTime * 50f);
            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }
        /// <summary>
        /// Input changes the velocity only while grounded. In the air, and for states with no case
        /// here such as Down, the previous moveDirection is kept. Directions come from the camera's
        /// own transform, so pitching the camera also tilts the walking direction.
        /// </summary>
        public override void CameraPositionMove(CameraMoveState moveState)
        {
            if (CameraObj != null)
            {
                if (Character != null)
                {
                    if (Character.isGrounded)
                    {
                        switch (moveState)
                        {
                            case CameraMoveState.Forward:
                                {
                                    moveDirection = new Vector3(0, 0, 1);
                                    //默认像机方向是在子节点
                                    moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                    // At m_MoveSpeed 2, this is 2 units per second along the
                                    // camera's forward axis; it is scaled by Time.deltaTime only
                                    // at Move.
                                    moveDirection *= m_MoveSpeed;
                                }
                                break;
                            case CameraMoveState.Back:
                                {
                                    moveDirection = new Vector3(0, 0, -1);
                                    moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                    moveDirection *= m_MoveSpeed;
                                }
                                break;
                            case CameraMoveState.Right:
                                {
                                    moveDirection = new Vector3(1, 0, 0);
                                    moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                    moveDirection *= m_MoveSpeed;
                                }
                                break;
                            case CameraMoveState.Left:
                                {
                                    moveDirection = new Vector3(-1, 0, 0);
                                    moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                    moveDirection *= m_MoveSpeed;
                                }
                                break;
                            case CameraMoveState.Up:
                                {
                                    // Up starts from a still axis, as the other cases start from
                                    // their own, then sets the vertical speed to the jump speed.
                                    moveDirection = new Vector3(0, 0, 0);
                                    moveDirection = CameraObj.transform.TransformDirection(moveDirection);
                                    moveDirection *= m_MoveSpeed;
                                    moveDirection.y = m_jumpSpeed;
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // Gravity is applied on each call, grounded or not: at a deltaTime of 0.02,
                    // the vertical speed drops by 0.4 per call.
                    moveDirection.y -= gravity * Time.deltaTime;
                    Character.Move(moveDirection * Time.deltaTime);
                }
            }
            else
            {
                Debug.LogWarning("[RoamCamera.CameraPositionMove] Current camera is null.");
            }
        }
        /// <summary>
        /// Only sets the vertical speed; the jump takes effect on the next CameraPositionMove,
        /// which applies moveDirection.
        /// </summary>
        public override void CameraJump()
        {
            moveDirection.y = m_jumpSpeed;
        }
        /// <summary>
        /// Treats vLocation as a floor point: raising it by height/2 - center.y + skinWidth puts
        /// the capsule's bottom skinWidth above it. With height 1.8, center.y 0 and skinWidth 0.08,
        /// the transform is lifted by 0.98.
        /// </summary>
        public override void SetPosition(Vector3 vLocation)
        {
            vLocation.y += (Character.height / 2 - Character.center.y + Character.skinWidth);
            Character.transform.position = vLocation;
        }
        /// <summary>
        /// The local y becomes fHeight minus half the capsule height: with height 1.8, an fHeight
        /// of 1.6 gives a local y of 0.7.
        /// </summary>
        public void SetCameraHeight(float fHeight)
        {
            // 做一个换算，避免玩家输入高度过高，导致看不到人
            fHeight = (fHeight - Character.height / 2);
            CameraObj.transform.localPosition = new Vector3(CameraObj.transform.localPosition.x, fHeight, CameraObj.transform.localPosition.z);
        }
        public float GetCameraHeight()
        {
            // Adds the half height back, so a value set through SetCameraHeight reads back
            // unchanged.
            return CameraObj.transform.localPosition.y + Character.height / 2;
        }
        /// <summary>
        /// Syncs the accumulated angles, so the next CameraRotation continues from the new
        /// orientation instead of easing back to the old one.
        /// </summary>
        public override void SetEulerRotation(Vector3 vEulerAngles)
        {
            base.SetEulerRotation(vEulerAngles);
            m_camXRot = vEulerAngles.x;
            m_camYRot = vEulerAngles.y;
        }
        /// <summary>
        /// Looks the component up again on each call rather than returning the Character property.
        /// </summary>
        public CharacterController GetCharacterController()
        {

            return CameraObj.transform.parent.GetComponent<CharacterController>();
        }
    }
}
