/*
 * Top-view state for a selected drop ceiling. Entry frames the top camera on the current floor,
 * hides furniture, drop ceilings and decorative lighting in the 3D view, and turns off window/door
 * and furniture shadows. Exit shows those three view groups again. Middle-drag pans the camera by
 * the world-space cursor movement tracked in m_vPos, and the scroll wheel moves the camera forward
 * or back.
 */
using UnityEngine;
using MinoLix.CameraMgr;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.SelectObjects;
using MinoLix.Game.AreaOpe;
using MinoLix.Main;
using MinoLix.UIMgr;
using MinoLix.StatMgr;
using MinoLix.Edit3D;

namespace MinoLix.Game.States
{
	internal class DropCeillingSelectedState : BaseState
	{
		/// <summary>
		/// World point under the cursor at the last middle press or drag step.
		/// </summary>
		protected Vector3 m_vPos = Vector3.zero;

		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);
			CameraManager.Instance().SwitchCamera(CameraState.TopView);
			InitCameraPos();
			LevelManager.Instance().ShowLevel(false,true);
			Edit3DView view = UIController.Instance().GetView<Edit3DView>();
			view.ShowFurnitures(false);
			view.ShowDropCelling(false);
			view.ShowDecorativeLighting(false);
			ShadowManager.Instance().UpdateShadow(new ShadowCommand(MinoLix.Main.ShadowType.WinDoor, false));
			ShadowManager.Instance().UpdateShadow(new ShadowCommand(MinoLix.Main.ShadowType.Furniture, false));
		}

		public override void Exit(BaseState NextState)
		{
			Edit3DView view = UIController.Instance().GetView<Edit3DView>();
			view.ShowFurnitures(true);
			view.ShowDropCelling(true);
			view.ShowDecorativeLighting(true);
			base.Exit(NextState);
		}

		#region 2D视图操作
		public override bool OnMButtonDown(Vector3 pos)
		{
			TopViewCamera camCtrl = CameraManager.Instance().Current as TopViewCamera;
			if(camCtrl == null)
			{
				return false;
			}
			m_vPos = camCtrl.GetCamera().ScreenToWorldPoint(pos);
			return true;
		}

		public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
		{
			if(base.OnMouseMove(pos, ePressedKey))
			{
				return true;
			}
			if(ePressedKey == PressedKey.PK_MiddleMouseButton)
			{
				TopViewCamera camCtrl = CameraManager.Instance().Current as TopViewCamera;
				if(camCtrl == null)
				{
					return false;
				}
				// Change in the cursor's world point since the previous event; it is negated on x
				// and z so that the scene follows the cursor.
				Vector3 offset = camCtrl.GetCamera().ScreenToWorldPoint(pos) - m_vPos;
				camCtrl.SetMoveDistance(new Vector2(-offset.x, -offset.z));
				camCtrl.CameraPositionMove(CameraMoveState.None);
				// Re-sampled after the camera has moved, so the next step measures only new
				// movement.
				m_vPos = camCtrl.GetCamera().ScreenToWorldPoint(pos);
			}
			return true;
		}

		public override bool OnMouseScroll(float delta)
		{
			if(Mathf.Sign(delta) > 0)
			{
				CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
			}
			else
			{
				CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Back);
			}
			return true;
		}

		/// <summary>
		/// Uses the TopView controller directly rather than the current one. orthographicSize
		/// becomes 0.55 times the larger of floor width and height, so a 10 by 6 floor gives 5.5,
		/// and the camera is centred on the floor while keeping its height.
		/// </summary>
		public void InitCameraPos()
		{
			Camera camera = (CameraManager.Instance().GetCtrl(CameraState.TopView) as TopViewCamera).GetCamera();
			if(camera != null)
			{
				Rect rect = House.Instance().GetCurrentFloor().GetBound();
				float height = rect.max.y - rect.min.y;
				float width = rect.max.x - rect.min.x;
				if(width <= height)
				{
					camera.orthographicSize = height * 0.55f;
				}
				else
				{
					camera.orthographicSize = width * 0.55f;
				}

				Vector3 center = CGMath.Vector2ToVector3(rect.center);
				camera.transform.position = new Vector3(center.x, camera.transform.position.y, center.z);
			}
		}
		#endregion
	}
}
