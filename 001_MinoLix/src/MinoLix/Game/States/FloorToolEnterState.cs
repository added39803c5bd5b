/*
 * Top-view entry state of the floor tool. On return from FloorTileEditState it rebuilds the house
 * and re-clips all areas, but only when the house reports a pending recreate. From any other state
 * it hides the ceiling and passes that state to both floor views. In both cases it frames the top
 * camera on the floor, hides furniture, drop ceilings, lighting and shadows, and shows its own
 * view. Exit keeps the 3D items hidden when heading into FloorTileEditState, so they stay hidden
 * across the round trip.
 */
using UnityEngine;
using MinoLix.Tool;
using MinoLix.CameraMgr;
using MinoLix.Edit3D;
using MinoLix.Main;
using MinoLix.Impl;
using MinoLix.Asset;
using MinoLix.Structure;
using MinoLix.Touch;
using MinoLix.UI3D;
using MinoLix.UIMgr;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.Event;
using MinoLix.Game.RightMenu;
using MinoLix.Game.HouseManager;
using MinoLix.Game.MoveObject;
using MinoLix.Game.SelectObjects;
using MinoLix.Game.WinDoorManager;
using MinoLix.FloorTile;
using MinoLix.StatMgr;

namespace MinoLix.Game.States
{
	/// <summary>
	/// 地板工具入口状态
	/// </summary>
	internal class FloorToolEnterState : BaseState
	{
		/// <summary>
		/// World point under the cursor at the last middle press or drag step, used to pan
		/// incrementally.
		/// </summary>
		protected Vector3 m_vPressedInWorld = Vector3.zero;

		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);
			// 上一状态是地块编辑界面
			if(PreState is FloorTileEditState)
			{
				if(House.Instance().IsWillRecreate())
				{	// 场景若正在重建，说明用户通过地板编辑器重新设置了楼层空壳，此时应更新状态参数
					// 重绘地板以及区域默认天花板和背景
					House.Instance().Create();
					// 区域裁剪
					AreaOperation.Instance().ClipAllAreas();
				}
			}
			else
			{
				House.Instance().ShowCeiling(false);
				// Runs only when not returning from tile editing, so the stored previous state
				// stays the one from before the floor tool.
				UIController.Instance().GetView<FloorToolEnterView>().SetPreState(PreState);
				UIController.Instance().GetView<FloorTileEditView>().SetPreState(PreState);	// 保存场景状态
			}
			// The camera switch precedes InitCameraPos, which only acts when the current
			// controller is a TopViewCamera.
			CameraManager.Instance().SwitchCamera(CameraState.TopView);
			InitCameraPos();
			LevelManager.Instance().ShowLevel(false, true);
			Edit3DView view = UIController.Instance().GetView<Edit3DView>();
			view.ShowFurnitures(false);
			view.ShowDropCelling(false);
			view.ShowDecorativeLighting(false);
			ShadowManager.Instance().UpdateShadow(new ShadowCommand(MinoLix.Main.ShadowType.WinDoor, false));
			ShadowManager.Instance().UpdateShadow(new ShadowCommand(MinoLix.Main.ShadowType.Furniture, false));	
			UIHelper.Instance().ShowFloorToolEnterView(true);
		}

		public override void Exit(BaseState NextState)
		{
			base.Exit(NextState);
			if(!(NextState is FloorTileEditState))
			{
				Edit3DView view = UIController.Instance().GetView<Edit3DView>();
				view.ShowFurnitures(true);
				view.ShowDropCelling(true);
				view.ShowDecorativeLighting(true);
			}
			UIHelper.Instance().ShowFloorToolEnterView(false);
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
			SpawnManager.Instance().Tick(deltaTime);	// 模型进入场景做渐变显示
			// Shadow updates keep running each tick while this state is active.
			ShadowManager.Instance().Tick();
		}

		public override bool OnLButtonDown(Vector3 pos)
		{
			// Left clicks are consumed and do nothing in this state.
			return true;
		}

		public override bool OnLButtonUp(Vector3 pos)
		{
			return true;
		}

		#region 2D视图操作
		public override bool OnMButtonDown(Vector3 pos)
		{
			TopViewCamera camCtrl = CameraManager.Instance().Current as TopViewCamera;
			if(camCtrl == null)
			{
				return false;
			}
			m_vPressedInWorld = camCtrl.GetCamera().ScreenToWorldPoint(pos);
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
				Vector3 offset = camCtrl.GetCamera().ScreenToWorldPoint(pos) - m_vPressedInWorld;
				camCtrl.SetMoveDistance(new Vector2(-offset.x, -offset.z));
				camCtrl.CameraPositionMove(CameraMoveState.None);
				m_vPressedInWorld = camCtrl.GetCamera().ScreenToWorldPoint(pos);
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

		private void InitCameraPos()
		{
			// Sizes orthographicSize to 0.7 times the larger floor dimension and centres the
			// camera over the floor rectangle while keeping its height.
			TopViewCamera camCtrl = CameraManager.Instance().Current as TopViewCamera;
			if(camCtrl == null)
			{
				return;
			}
			Camera camera = camCtrl.GetCamera();
			if(camera != null)
			{
				Rect rect = House.Instance().GetCurrentFloor().GetBound();
				float height = rect.max.y - rect.min.y;
				float width = rect.max.x - rect.min.x;
				if(width <= height)
				{
					camera.orthographicSize = height * 0.70f;
				}
				else
				{
					camera.orthographicSize = width * 0.70f;
				}

				Vector3 center = CGMath.Vector2ToVector3(rect.center);
				camera.transform.position = new Vector3(center.x, camera.transform.position.y, center.z);
			}
		}
		#endregion
	}
}
