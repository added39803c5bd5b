/*
 * Runs the top-down drop-ceiling preview. On entry it frames the orthographic top camera on the
 * current floor's bounds and resets the 2D canvas, and every render draws wall dimension describes
 * mapped from meters to screen pixels through MeterToScreen. That mapping rests on shared state:
 * m_vCenter, the screen position of the world origin, and m_fPixelScale, the zoom factor. Pan,
 * scroll zoom and centering each update these two fields in step with the camera. Init only sets a
 * flag, and the next OnRender performs the centering after the camera has been framed.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Edit3D;
using MinoLix.Draw2D;
using MinoLix.Game.RoomVertexMove;
using MinoLix.Point;
using MinoLix.Main;
using MinoLix.Impl;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.MoveObject;
using MinoLix.Game.WinDoorManager;
using MinoLix.StatMgr;
using MinoLix.CameraMgr;
using MinoLix.DropCeilings;
using MinoLix.UIMgr;
using MinoLix.MainBar;
using MinoLix.DescribeMgr;
using MinoLix.Structure;

namespace MinoLix.Game.States
{
	public class DropCeilingPreviewTopViewState : DropCeilingPreview3DState
	{
		/// <summary>
		/// Set by Init and cleared by the next OnRender, so centering runs exactly once, in the
		/// first render after entry.
		/// </summary>
		private bool m_bAdjustToCenter = false;
		/// <summary>
		/// World point under the cursor at the last middle-button event; each drag step pans the
		/// camera by the difference to the current point and then replaces it.
		/// </summary>
		private Vector3 m_vPressedInWorld = Vector3.zero;
		private float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
		private float m_fPixelScale = 1.0f;		// 当前尺寸和未缩放尺寸的比例
		private Vector2 m_vCenter = Vector2.zero;	// 画布中心
		/// <summary>
		/// Snapshot of m_vCenter taken at middle-button press; UpdateCanvasCenter adds the total
		/// mouse offset to it instead of accumulating per-move deltas.
		/// </summary>
		private Vector2 m_vCanvasCenter = Vector2.zero;
		private Vector2 m_vOldCenter = Vector2.zero;	// 原画布中心

		Color32 col = new Color32(0x7F, 0x7F, 0x7F, 255);	// 30%灰
		public DropCeilingPreviewTopViewState()
		{
			
		}

		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);
			// Skips re-initialisation when returning from a SaveState that was entered from this
			// state, so the view and its listing survive a save round trip.
			if(!(PreState is SaveState)||((SaveState)PreState).PreState != this)
			{
				// The camera switch must come before Init, because InitCameraPos only acts when
				// the current controller is a TopViewCamera.
				CameraManager.Instance().SwitchCamera(CameraState.TopView);
				Init();
				LevelManager.Instance().ShowLevel(false,true);
				House.Instance().ShowCeiling(false);
				House.Instance().UpdateOuterWallTransparency(false);
				DropCeilingPreview3DView view = UIController.Instance().GetView<DropCeilingPreview3DView>();
				view.ResetShowListing();
			}
		}

		public override void Exit(BaseState NextState)
		{
			base.Exit(NextState);
			// Hides the wall describes that DrawDescribes created and showed while this state was
			// active.
			DescribeManager.Instance().ShowSegDescribe(false);
		}

		public override void OnRender()
		{
			base.OnRender();
			if(m_bAdjustToCenter)
			{
				AdjustToCenter();
				m_bAdjustToCenter = false;
			}
			DrawDescribes();
		}

		// 调整到画布中心
		private void AdjustToCenter()
		{
			// Sets m_fPixelScale from the floor bounds first, then maps the floor center with that
			// scale and moves m_vCenter by its gap to the screen center. Example: on a 1920x1080
			// screen, a floor center landing at (800,600) shifts m_vCenter by (160,-60).
			Floor floor = House.Instance().GetCurrentFloor();
			float fWidth = Screen.width;
			float fHeight = Screen.height;
			float fExtent = 0.0f;

			// 比较宽高比例进行缩放
			Rect rect = floor.GetBound();
			SetScaleSize(rect, fWidth, fHeight, fExtent);
			Vector2 vCanvasCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			m_vOldCenter = vCanvasCenter;	// 记录缩放前画布中心
			// This mapping must come after SetScaleSize so that the floor center is projected at
			// the new scale.
			Vector2 vHouseCenter = MeterToScreen(CGMath.Vector3ToVector2(floor.GetCenter()));
			Vector2 offset = vCanvasCenter - vHouseCenter;
			m_vCenter += offset;
		}

		// 调整到户型图中心
		public void AdjustToHouse()
		{
			#region 调整偏移
			// Shifts m_vCenter by how far the screen center has moved since the last recorded one,
			// then rescales through WallScroll. Example: a width change from 1600 to 1920 moves
			// the center 160 px right.
			Vector2 vStart = m_vOldCenter;
			Vector2 vEnd = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			m_vOldCenter = vEnd;	// 记录上次中心点
			Vector2 vOffset = vEnd - vStart;
			m_vCenter += vOffset;	// 3d view时，画布会缩放，绘制坐标要偏移回去
			WallScroll();
			#endregion
		}

		/// <summary>
		/// 根据用户的 floor 和 显示区域，调整比例。
		/// floorRect 用户floor边界
		/// fWidth fHeight 显示region
		/// </summary>
		private void SetScaleSize(Rect floorRect, float fWidth, float fHeight, float fExtent = 0.0f)
		{
			// Picks the axis on which the floor fills the display proportionally more, then scales
			// the top camera's visible range on that axis to the display size. With
			// orthographicSize 5, aspect 16/9 and m_fPixelPerMeter 100, the ranges are 1000 by
			// about 1778, so a wide floor on a 1920-wide screen gives a scale of about 1.08.
			float fVerRange, fHorRange;		// 横坐标和纵坐标的范围
			// 画布缩放比例
			float fScale = 1.0f;
			Camera camera = CameraManager.Instance().GetCtrl(CameraState.TopView).GetCamera();
			fVerRange = camera.orthographicSize * 2.0f *  m_fPixelPerMeter;	// 原始画布尺寸，竖
			fHorRange = fVerRange * camera.aspect;	// 原始画布尺寸，横

			float fHouseWToCanvasWScale = floorRect.width / fWidth;
			float fHouseHToCanvasHScale = floorRect.height / fHeight;
			if(fHouseWToCanvasWScale > fHouseHToCanvasHScale)
			{
				fScale = fWidth / (fHorRange + fExtent);
			}
			else
			{
				fScale = fHeight / (fVerRange + fExtent);
			}
			// Passes the difference, so that ScalePixel's addition leaves m_fPixelScale equal to
			// fScale.
			float fScaleFactor = fScale - m_fPixelScale;
			ScalePixel(fScaleFactor);
		}

		private void ScalePixel(float fScale)
		{
			float fNewScale = m_fPixelScale + fScale;
			m_fPixelScale = fNewScale;
		}

		private void DrawDescribes()
		{
			// Creates a center-line describe for any wall that lacks one, then on every call
			// re-projects that describe's segments with MeterToScreen and draws grey copies. The
			// describe's own segment data stays in meters.
			List<Wall> walls = House.Instance().GetCurrentFloor().GetWalls();
			for(int i = 0; i < walls.Count; ++i)
			{
				// 添加墙体标注
				if(!DescribeManager.Instance().CheckSegDescribe(walls[i]))
				{
					WallSegmentDescribe des = new WallSegmentDescribe(walls[i], walls[i].GetSegment(), col, WallDesLineType.Center, 0.3f, null);
					DescribeManager.Instance().AddSegmentDescribe(walls[i], des);
					DescribeManager.Instance().SetSegDesInter(walls[i], walls[i].InterStart, walls[i].InterEnd);
				}
				// Hands this view's MeterToScreen to the describe, so it is positioned with the
				// current pan and zoom.
				DescribeManager.Instance().GetSegmentDescribe(walls[i]).ShowWithSpecificMeterToScreen(MeterToScreen);
				List<ColorSegment2D> lines = DescribeManager.Instance().GetSegDescript(walls[i]);
				List<ColorSegment2D> newLines = new List<ColorSegment2D>();
				for(int j = 0; j < lines.Count; ++j)
				{
					ColorSegment2D line = new ColorSegment2D(new Segment2D(lines[j].m_vStart, lines[j].m_vEnd), Color.grey);
					line.m_vStart = MeterToScreen(line.m_vStart);
					line.m_vEnd = MeterToScreen(line.m_vEnd);
					newLines.Add(line);
				}
				GLDraw.DrawLine2Ds(newLines.ToArray());
			}
		}

		private Vector2 MeterToScreen(Vector2 vec)
		{
			// Negates y, scales by pixels-per-meter times the zoom, then offsets by m_vCenter.
			// Example: (2,1) at 100 px/m, scale 1.5 and center (960,540) maps to (1260,390).
			vec.y = -vec.y;
			vec *= m_fPixelPerMeter * m_fPixelScale;	// 右乘，相当于求xi-axj+b
			return vec + m_vCenter ;
		}

		#region 2D视图操作
		public override bool OnLButtonDown(Vector3 pos)
		{
			base.OnLButtonDown(pos);
			return true;
		}

		public override bool OnLButtonUp(Vector3 pos)
		{
			base.OnLButtonUp(pos);
			return true;
		}

		public override bool OnMButtonDown(Vector3 pos)
		{
			base.OnMButtonDown(pos);
			// The press position and the canvas center are both recorded here, so a drag pans
			// relative to the press point. The flag is set before the camera check and blocks
			// scroll zoom while the button is held.
			m_bMidButtonDown = true;
			m_vCanvasCenter = m_vCenter;
			m_vMidPos = pos;
			TopViewCamera camCtrl = CameraManager.Instance().Current as TopViewCamera;
			if(camCtrl == null)
			{
				return false;
			}
			m_vPressedInWorld = camCtrl.GetCamera().ScreenToWorldPoint(pos);
			return true;
		}

		public override bool OnMButtonUp(Vector3 pos)
		{
			base.OnMButtonUp(pos);
			m_bMidButtonDown = false;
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
				// Pans the camera against the cursor's world movement so the point under the
				// cursor stays put. It then re-samples that point with the moved camera, so the
				// next move is incremental.
				Vector3 offset = camCtrl.GetCamera().ScreenToWorldPoint(pos) - m_vPressedInWorld;
				camCtrl.SetMoveDistance(new Vector2(-offset.x, -offset.z));
				camCtrl.CameraPositionMove(CameraMoveState.None);
				m_vPressedInWorld = camCtrl.GetCamera().ScreenToWorldPoint(pos);
				m_bMovingCamera = true;
				UpdateCanvasCenter(pos);
			}
			return true;
		}

		public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
		{
			if(base.OnKeyHold(key, eKeyStat))
			{
				return true;
			}

			if(eKeyStat == PressedKey.PK_None)
			{
				// Arrow keys move an object only when no other key state is reported.
				ArrowMove(key);
				return true;
			}

			return true;
		}

		protected override bool ArrowMove(KeyCode key)
		{
			if(!ValidArrowMove())
				return false;

			// 限制只能移动天花板上的物体
			var spawnInfo = m_arrowMoveObj.GetSpawnInfo();
			var placeType = spawnInfo.GetPlaceType();
			if(placeType != PlaceType.DropCeiling && placeType != PlaceType.Ceiling)
				return false;

			Camera camera = CameraManager.Instance().Current.GetCamera();
			Vector3 v = camera.transform.right;
			Vector3 u = camera.transform.up;
			Vector3 dir;
			switch (key)
			{
				case KeyCode.LeftArrow:
					dir = - v;
					break;
				case KeyCode.RightArrow:
					dir = v;
					break;
				case KeyCode.UpArrow:
					dir = u;
					break;
				case KeyCode.DownArrow:
					dir = - u;
					break;
				default:
					return false;
			}
			Vector3 pos = m_arrowMoveObj.GetPosition() + 0.5f * dir * Time.deltaTime;
			m_arrowMoveObj.SetPosition(pos);

			return true;
		}

		private void UpdateCanvasCenter(Vector2 pos)
		{
			Vector2 vOffset = pos - m_vMidPos;
			m_vCenter = m_vCanvasCenter + vOffset;
		}

		public override bool OnMouseScroll(float delta)
		{
			if(base.OnMouseScroll(delta))
			{
				return true;
			}
			// Zoom is ignored while any mouse button is held, so it cannot disturb a drag.
			if(m_bRightButtonDown||m_bLeftButtonDown||m_bMidButtonDown)
			{
				return true;
			}
			if(Mathf.Sign(delta) > 0)
			{
				CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Forward);
			}
			else
			{
				CameraManager.Instance().Current.CameraPositionMove(CameraMoveState.Back);
			}
			WallScroll();	// 墙体需要缩放和偏移
			return true;
		}

		private void WallScroll()
		{
			// Keeps the camera's screen point CO fixed while the scale changes by multiplying the
			// origin's offset T from CO by new scale over old scale. Example: T=(200,0) with the
			// scale going from 1 to 2 puts m_vCenter at CO+(400,0).
			Camera camera = CameraManager.Instance().GetCtrl(CameraState.TopView).GetCamera();
			// 屏幕坐标转化
			Vector2 S = m_vCenter; // 缩放前屏幕原点在屏幕坐标系的坐标
			Vector2 CO = MeterToScreen(CGMath.Vector3ToVector2(camera.transform.position));	// 缩放中心点，也是当前画布中心
			Vector2 T = S - CO;	// 缩放前后屏幕画布差值矢量，等同于(Xc - C)画布中心到S点的矢量
			float fSold = m_fPixelScale;	// 缩放前放大系数
			Floor floor = House.Instance().GetCurrentFloor();
			SetScaleSize(floor.GetBound(), Screen.width, Screen.height);	// 设置新的画布尺寸，放大系数
			float fSNew = m_fPixelScale;	// 缩放后放大系数
			Vector2 S_ = T * (fSNew / fSold) + CO;	// 缩放坐标从S到S','相对于画布中心是不变的。
			// 因为S ＝ Oc + T, 结果为：S' = Oc + T * （fSNew / fSold）
			m_vCenter = S_;
		}

		private void Init()
		{
			InitCameraPos();

			// Resets scale and center so that AdjustToCenter starts from a known mapping.
			m_fPixelScale = 1.0f;
			m_vCenter = Vector2.zero; 
			m_bAdjustToCenter = true;
		}

		private void InitCameraPos()
		{
			// Sets orthographicSize to 0.7 times the larger floor dimension and moves the camera
			// over the floor rectangle's center, keeping the camera's height; the x and z of the
			// converted center are used.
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
