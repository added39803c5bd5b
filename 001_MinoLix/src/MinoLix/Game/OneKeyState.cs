/*
 * Internal states None, OneKeyVR and OneKeyVRRoam, numbered 0 to 2.
 */
namespace MinoLix.Game
{
	///状态机状态定义
	internal  enum OneKeyState
	{
		None, // 无状态
		OneKeyVR,
		OneKeyVRRoam
	}
}
