using UnityEngine;
using MinoLix.CameraMgr;
using MinoLix.StatMgr;

namespace MinoLix.Game.States
{
	/// <summary>
	/// 吊顶漫游预览: the drop-ceiling preview through the Roam camera. A right-button drag turns
	/// the camera, the wheel and W, S, A, D move it.
	/// </summary>
	public class DropCeilingPreviewRoamState : DropCeilingPreview3DState
	{
		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);
			CameraManager.Instance().SwitchCamera(CameraState.Roam);
		}

		public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
		{
			return RotateCamera(pos, ePressedKey);
		}

		public override bool OnMouseScroll(float delta)
		{
			return MoveCamera(delta, KeyCode.None);
		}

		public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
		{
			return MoveCamera(0, key);
		}
	}
}
