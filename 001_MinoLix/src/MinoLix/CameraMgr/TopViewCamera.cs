/*
 * Controls an orthographic top-down camera. Forward and Back zoom by changing orthographicSize in
 * steps of 0.5. Any other state pans by the distance stored earlier through SetMoveDistance. The
 * current zoom can be read as a ratio to the size at construction.
 */
using UnityEngine;

namespace MinoLix.CameraMgr
{
    public class TopViewCamera : CameraController
    {
        private float m_fMinSize = 2f;
        private float m_fDeltaSize = 0.5f;
        private Vector2 m_vMotion = Vector2.zero;
        public float m_fInitOrthographicSize = 5f;
        public TopViewCamera(GameObject obj, CameraState state) : base(obj, state)
        {
            // Records the camera's starting size, replacing the field's default of 5, as the
            // reference for GetOrthographicCoefficient.
            m_fInitOrthographicSize = obj.GetComponent<Camera>().orthographicSize;
        }
        public override void CameraPositionMove(CameraMoveState moveState)
        {
            if (CameraObj != null)
            {
                switch (moveState)
                {
                    case CameraMoveState.Forward:
                        {
                            // The check runs before subtracting, so the size steps 2.5 to 2.0,
                            // then 2.0 passes the test and drops to 1.5, where zooming in stops.
                            if (GetCamera().orthographicSize > m_fMinSize - 0.0001f)
                            {
                                GetCamera().orthographicSize -= m_fDeltaSize;
                            }
                        }
                        break;
                    case CameraMoveState.Back:
                        {
                            // Zooming out has no upper bound.
                            GetCamera().orthographicSize += m_fDeltaSize;
                        }
                        break;
                    default:
                        {
                            Vector3 vPosInitPos = CameraObj.transform.localPosition;
                            vPosInitPos += CameraObj.transform.up * m_vMotion.y;
                            vPosInitPos += CameraObj.transform.right * m_vMotion.x;
                            CameraObj.transform.localPosition = vPosInitPos;
                        }
                        break;
                }
            }
            else
            {
                Debug.Log("当前像机为空");
            }
        }
        public void SetMoveDistance(Vector2 vDist)
        {
            m_vMotion = vDist;
        }
        public float GetOrthographicCoefficient()
        {
            // For example, a starting size of 5 and a current size of 2.5 give 0.5.
            return GetCamera().orthographicSize / m_fInitOrthographicSize;
        }
    }
}
