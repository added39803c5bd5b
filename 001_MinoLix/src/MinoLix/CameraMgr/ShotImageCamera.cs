/*
 * A free camera for taking pictures: drag deltas orbit it around a focus point or pan it, and move
 * commands fly it at a fixed speed along its own axes. It acts on its own transform and keeps no
 * state beyond the two speed constants.
 */
using UnityEngine;

namespace MinoLix.CameraMgr
{
    public class ShotImageCamera : MonoBehaviour
    {
        private const float m_MoveSpeed = 15f;
        private const float m_RotateSpeed = 30f;
        /// <summary>
        /// The horizontal delta orbits around the world up axis through lookAtPos. The vertical
        /// delta tilts around the camera's own right axis, so the pitch axis follows the current
        /// heading. The rate is 30 degrees per second per unit of delta.
        /// </summary>
        public void Rotate(Vector3 deltaPos,Vector3 lookAtPos)
        {
            float fDeltaPosX = Mathf.Abs(deltaPos.x);
            float fDeltaPosY = Mathf.Abs(deltaPos.y);
            if (fDeltaPosX > 0)
            {
                transform.RotateAround(lookAtPos, Vector3.up, Time.deltaTime * m_RotateSpeed * deltaPos.x);
            }
            if(fDeltaPosY > 0)
            {
                Vector3 vX = transform.localToWorldMatrix.MultiplyVector(Vector3.right);
                transform.RotateAround(lookAtPos, vX, -Time.deltaTime * m_RotateSpeed * deltaPos.y);
            }
        }
        /// <summary>
        /// Translates opposite to the delta, so the scene follows the drag.
        /// </summary>
        public void Move(Vector3 deltaPos,Space space)
        {
            transform.Translate(-deltaPos, space);
        }
        /// <summary>
        /// Moves 15 units per second along the camera's forward, right or up axis; unknown states
        /// do nothing.
        /// </summary>
        public void CameraPositionMove(CameraMoveState moveState)
        {
            switch (moveState)
            {
                case CameraMoveState.Forward:
                    {
                        transform.localPosition += transform.forward * Time.deltaTime * m_MoveSpeed;
                    }
                    break;
                case CameraMoveState.Back:
                    {
                        transform.localPosition += transform.forward * Time.deltaTime * m_MoveSpeed * -1f;
                    }
                    break;
                case CameraMoveState.Right:
                    {
                        transform.localPosition += transform.right * Time.deltaTime * m_MoveSpeed;
                    }
                    break;
                case CameraMoveState.Left:
                    {
                        transform.localPosition += transform.right * Time.deltaTime * m_MoveSpeed * -1f;
                    }
                    break;
                case CameraMoveState.Up:
                    {
                        transform.localPosition += transform.up * Time.deltaTime * m_MoveSpeed;
                    }
                    break;
                case CameraMoveState.Down:
                    {
                        transform.localPosition += transform.up * Time.deltaTime * m_MoveSpeed * -1f;
                    }
                    break;

                default:
                    break;               
            }
        }
    }
}
