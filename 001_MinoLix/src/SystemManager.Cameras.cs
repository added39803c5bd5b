using MinoLix.CameraMgr;
using UnityEngine;

/// <summary>
/// The scene's game-area cameras and their controllers: one per CameraState, made on Awake before
/// the game loop starts, so the states can switch between them.
/// </summary>
public partial class SystemManager
{
    [SerializeField]
    private Camera m_TwoDCamera = null;
    [SerializeField]
    private Camera m_TopViewCamera = null;
    [SerializeField]
    private Camera m_OverlookCamera = null;
    /// <summary>
    /// The walker the roam camera rides on; the camera is its child "RoamCamera".
    /// </summary>
    [SerializeField]
    private CharacterController m_RoamCharacter = null;

    /// <summary>
    /// The top view's controller; the 3D views read its orthographic scale from it.
    /// </summary>
    public TopViewCamera m_TopViewCamerCtrl = null;

    partial void InitCameraCtrls()
    {
        new TwoDCamera(m_TwoDCamera.gameObject, CameraState.TwoDView);
        m_TopViewCamerCtrl = new TopViewCamera(m_TopViewCamera.gameObject, CameraState.TopView);
        new OverlookCamera(m_OverlookCamera.gameObject, CameraState.Overlook);
        new RoamCamera(m_RoamCharacter.transform.Find("RoamCamera").gameObject, CameraState.Roam);
    }
}
