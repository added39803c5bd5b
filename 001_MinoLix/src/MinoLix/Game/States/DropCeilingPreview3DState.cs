using UnityEngine;
using MinoLix.CameraMgr;
using MinoLix.StatMgr;
using MinoLix.Tool;

namespace MinoLix.Game.States
{
	/// <summary>
	/// 吊顶3D预览状态: the base of the drop-ceiling preview states (roam, overlook, top view).
	/// It shows the preview view while any of them is current and keeps track of the mouse
	/// buttons held; the subclasses move the camera.
	/// </summary>
	public class DropCeilingPreview3DState : BaseState
	{
		protected bool m_bLeftButtonDown;
		protected bool m_bRightButtonDown;
		protected bool m_bMidButtonDown;
		/// <summary>
		/// Set by a subclass while a drag moves the camera, so the release is not taken as a click.
		/// </summary>
		protected bool m_bMovingCamera;
		/// <summary>
		/// Where the middle button was pressed.
		/// </summary>
		protected Vector2 m_vMidPos = Vector2.zero;
		/// <summary>
		/// Last mouse position of a right-button drag.
		/// </summary>
		protected Vector2 m_vRightPos = Vector2.zero;
		/// <summary>
		/// The object the arrow keys move; set by ValidArrowMove.
		/// </summary>
		protected MovableObject m_arrowMoveObj;

		/// <summary>
		/// Shows the preview view, unless coming from another preview state, which keeps it.
		/// </summary>
		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);
			m_bLeftButtonDown = m_bRightButtonDown = m_bMidButtonDown = m_bMovingCamera = false;
			if (!(PreState is DropCeilingPreview3DState))
			{
				UIHelper.Instance().ShowDropCeilingPreview3DView(true);
			}
		}

		/// <summary>
		/// Hides the preview view, unless going to another preview state.
		/// </summary>
		public override void Exit(BaseState NextState)
		{
			base.Exit(NextState);
			if (!(NextState is DropCeilingPreview3DState))
			{
				UIHelper.Instance().ShowDropCeilingPreview3DView(false);
			}
		}

		public override bool OnLButtonDown(Vector3 pos)
		{
			m_bLeftButtonDown = true;
			return false;
		}

		public override bool OnLButtonUp(Vector3 pos)
		{
			m_bLeftButtonDown = false;
			return false;
		}

		public override bool OnRButtonDown(Vector3 pos)
		{
			m_bRightButtonDown = true;
			m_vRightPos = pos;
			return false;
		}

		public override bool OnRButtonUp(Vector3 pos)
		{
			m_bRightButtonDown = false;
			m_bMovingCamera = false;
			return false;
		}

		public override bool OnMButtonDown(Vector3 pos)
		{
			m_bMidButtonDown = true;
			m_vMidPos = pos;
			return false;
		}

		public override bool OnMButtonUp(Vector3 pos)
		{
			m_bMidButtonDown = false;
			m_bMovingCamera = false;
			return false;
		}

		/// <summary>
		/// For the perspective previews: a right-button drag turns the current camera by the
		/// mouse movement. False for any other button.
		/// </summary>
		protected bool RotateCamera(Vector3 pos, PressedKey ePressedKey)
		{
			if (ePressedKey != PressedKey.PK_RightMouseButton)
			{
				return false;
			}
			Vector2 delta = (Vector2)pos - m_vRightPos;
			m_vRightPos = pos;
			CameraManager.Instance().Current.CameraRotation(delta);
			m_bMovingCamera = true;
			return true;
		}

		/// <summary>
		/// For the perspective previews: the wheel moves the current camera forward (up) or back,
		/// and W, S, A, D held move it forward, back, left and right. False for other keys.
		/// </summary>
		protected bool MoveCamera(float delta, KeyCode key)
		{
			CameraMoveState state = CameraMoveState.None;
			if (delta != 0)
			{
				state = delta > 0 ? CameraMoveState.Forward : CameraMoveState.Back;
			}
			else if (key == KeyCode.W)
			{
				state = CameraMoveState.Forward;
			}
			else if (key == KeyCode.S)
			{
				state = CameraMoveState.Back;
			}
			else if (key == KeyCode.A)
			{
				state = CameraMoveState.Left;
			}
			else if (key == KeyCode.D)
			{
				state = CameraMoveState.Right;
			}
			if (state == CameraMoveState.None)
			{
				return false;
			}
			CameraManager.Instance().Current.CameraPositionMove(state);
			return true;
		}

		/// <summary>
		/// Moves the arrow-key object for key; the base moves nothing.
		/// </summary>
		protected virtual bool ArrowMove(KeyCode key)
		{
			return false;
		}

		/// <summary>
		/// True when a movable object is selected; it becomes the arrow-key object.
		/// </summary>
		protected bool ValidArrowMove()
		{
			m_arrowMoveObj = Sington<SelectionManager>.Instance().Selected0 as MovableObject;
			return m_arrowMoveObj != null;
		}

		/// <summary>
		/// Selects a copy just made and shows its move axis.
		/// </summary>
		public void AfterCopyObj(Object3D obj3D)
		{
			Sington<SelectionManager>.Instance().Select(obj3D);
			Sington<Axis3D>.Instance().ShowAxis(obj3D, Axis3D.EAxisType.AT_Move);
		}
	}
}
