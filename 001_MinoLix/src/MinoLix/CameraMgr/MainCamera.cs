/*
 * Two enums name the camera view modes and the directions a camera moves in, with None as each
 * one's zero, default value.
 */
namespace MinoLix.CameraMgr
{
    public enum CameraState
    {
        None,
        TwoDView,
        TopView,
        Overlook,
        Roam
    }	

    public enum CameraMoveState
    {
        None,
        Forward,
        Back,
        Right,
        Left,
        Up,
        Down,
    }
		
}
