/*
 * Each frame, turns this object to face the camera manager's camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


using MinoLix;

namespace MinoLix.Game
{
    public class LookAtCamera : MonoBehaviour
    {
        void Update()
        {
            transform.LookAt(Sington<CameraMgr.CameraManager>.Instance().GetCamera().transform);
        }
    }
}
