/*
 * Runs the floor-tile editing screen for one selected room: it draws the room, walls, tiled or
 * textured areas, doors and windows, and edit guides each frame, and turns mouse, key and panel
 * input into calls on the shared AreaOperation. Plan coordinates are in meters and pass through
 * MeterToScreen and ScreenToMeter, which depend on the model's center and pixels-per-meter.
 * Selecting an area fills the settings panel; sliders and input fields then write offsets, scale,
 * angle, gap and tile size back into that area and set IsDirty. Leaving goes through Exit, which
 * first lifts floor objects above raised areas while SelectedRoom is still set, then clears the
 * selection and switches state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.Game;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.Config;
using MinoLix.HUD;
using MinoLix.MessageBox;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Net;
using MinoLix.TileSpace;
using MinoLix.UIMgr;
using MinoLix.UploadMgr;
using MinoLix.WebPage;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.WinDoor;
using MinoLix.Game.HouseManager;
using MinoLix.Game.MouseFollow;
using MinoLix.DatabaseTableObj;
using MinoLix.Utility;
using MinoLix.WallW;
using MinoLix.Secrecy.Cryptography;
using MinoLix.StatMgr;
using MinoLix.StatMessage;
using MinoLix.Main;
using MinoLix.Game.Main;
using MinoLix.Tool;
using MinoLix.DrawTool;
using MinoLix.Draw2D;
using PritaDex.OM.GPCWrapper;
using PritaDex.Utility;
using MinoLix.CursorMgr;
using MinoLix.OM;
using MinoLix.Game.RightMenu;

namespace MinoLix.FloorTile
{
	/// <summary>
	/// A presenter whose model must be a FloorTileEditModel; PostInit casts it once and every
	/// handler reads the selected room and area from it.
	/// </summary>
	public class FloorTileEditView : ViewPresenter
	{
		public GameObject UndoBtn
		{
			get { return m_BtnUndo; }
			set { m_BtnUndo = value; }
		}

		public GameObject RecoverBtn
		{
			get { return m_BtnRecover; }
			set { m_BtnRecover = value; }
		}

	#region 变量定义
		/// <summary>
		/// Fill and outline colors for walls; DrawWalls picks main, special or normal by wall type.
		/// </summary>
		private Color m_cWallLineColor = new Color32(102, 102, 102, 255);
		private Color m_cNormalWallColor = new Color32(188, 188, 188, 255);
		private Color m_cMainWallColor = Color.black;
		private Color m_cSpecialWallColor = Color.white;

		/// <summary>
		/// Corner dots use the normal or hover color; edit lines use the normal or selected color;
		/// the adsorption cross is drawn when a point snaps.
		/// </summary>
		private Color m_cNormalPointColor = new Color(0.71f, 0.71f, 0.71f);
		private Color m_cHoverPointColor = new Color(0.71f, 1f, 1f);
		private Color32 m_cNormalLineColor = new Color32(68, 136, 225, 255);
		private Color m_cSeletedLineColor = new Color(0.71f, 1f, 1f);
		private Color m_cAdsorptionCrossLineColor = Color.green;
		private Color m_cDashColor = Color.black;

		/// <summary>
		/// Hit radius for area corners, in meters; DrawAreaDraggedPoints multiplies it by
		/// pixels-per-meter to draw the dot, so at 100 px/m it is 3 px.
		/// </summary>
		private float fPointRadius = 0.03f;

		[SerializeField]
		private GameObject m_BtnUndo = null;
		[SerializeField]
		private GameObject m_BtnRecover = null;
		[SerializeField]
		private GameObject m_BtnClear = null;
		[SerializeField]
		private GameObject m_BtnSave = null;
		[SerializeField]
		private GameObject m_ShowBtn = null;
		[SerializeField]
		private GameObject m_ShowPanel = null;
		[SerializeField]
		private GameObject m_BtnGenerateList = null;
		[SerializeField]
		private GameObject m_BtnExit = null;
		[SerializeField]
		private GameObject m_BtnSelectArea = null;		

		[SerializeField]
		private GameObject m_AreaEditPanel = null;
		[SerializeField]
		private GameObject m_WavelineAreaMaskPanel = null;
		/// <summary>
		/// Not serialized: OnShow takes it from m_AreaEditPanel so mouse handlers can hit-test the
		/// panel as a RectTransform.
		/// </summary>
		private RectTransform m_AreaSettingPanel = null;
		[SerializeField]
		private GameObject m_BtnAreaSettingClose = null;
		[SerializeField]
		private GameObject m_BtnAreaNormalPave = null;
		[SerializeField]
		private GameObject m_BtnAreaGradientPave = null;
		[SerializeField]
		private GameObject m_GapColorBtn = null;
		[SerializeField]
		private GameObject m_AlignStyleBtn = null;
		[SerializeField]
		private GameObject m_AlignStylePanel = null;
		[SerializeField]
		private RectTransform m_AlignSelectedImg = null;
		[SerializeField]
		private GameObject m_GapPanel = null;
		[SerializeField]
		private Slider m_XAxisSlider = null;
		[SerializeField]
		private Slider m_YAxisSlider = null;
		[SerializeField]
		private Slider m_AngleSlider = null;
		[SerializeField]
		private Slider m_UScaleSlider = null;
		[SerializeField]
		private Slider m_VScaleSlider = null;
		[SerializeField]
		private Slider m_GapWidthSlider = null;
		[SerializeField]
		private GameObject m_XAxisUpBtn = null;
		[SerializeField]
		private GameObject m_XAxisDnBtn = null;
		[SerializeField]
		private GameObject m_YAxisUpBtn = null;
		[SerializeField]
		private GameObject m_YAxisDnBtn = null;
		[SerializeField]
		private GameObject m_UScaleUpBtn = null;
		[SerializeField]
		private GameObject m_UScaleDnBtn = null;
		[SerializeField]
		private GameObject m_VScaleUpBtn = null;
		[SerializeField]
		private GameObject m_VScaleDnBtn = null;
		[SerializeField]
		private GameObject m_AngleUpBtn = null;
		[SerializeField]
		private GameObject m_AngleDnBtn = null;
		[SerializeField]
		private GameObject m_GapWidthUpBtn = null;
		[SerializeField]
		private GameObject m_GapWidthDnBtn = null;
		[SerializeField]
		private GameObject m_txtXAxis = null;
		[SerializeField]
		private GameObject m_txtYAxis = null;
		[SerializeField]
		private GameObject m_txtUScale = null;
		[SerializeField]
		private GameObject m_txtVScale = null;
		[SerializeField]
		private GameObject m_txtAngle = null;
		[SerializeField]
		private GameObject m_txtGapWidth = null;
		[SerializeField]
		private GameObject m_UVPanel = null;


		[SerializeField]
		private GameObject m_AreaRaisePanel = null;
		[SerializeField]
		private GameObject m_txtAreaRaise = null;

		[SerializeField]
		private GameObject m_StyleSettingBtn = null;
		[SerializeField]
		private GameObject m_StyleSettingPanel = null;
		[SerializeField]
		private GameObject m_CloseStyleSettingBtn = null;
		[SerializeField]
		private RectTransform m_StyleSettingImgTrans = null;
		[SerializeField]
		private GameObject m_txtStyleLength = null;
		[SerializeField]
		private GameObject m_txtStyleWidth = null;
		[SerializeField]
		private Text m_TextStyleName = null;

		[SerializeField]
		private RectTransform m_StyleSaveImgTrans = null;
		[SerializeField]
		private GameObject m_StyleSaveBtn = null;
		[SerializeField]
		private GameObject m_StyleSavePanel = null;
		[SerializeField]
		private GameObject m_CloseStyleSaveBtn = null;
		[SerializeField]
		private GameObject m_CancelStyleSaveBtn = null;
		[SerializeField]
		private GameObject m_ConfirmStyleSaveBtn = null;
		[SerializeField]
		private GameObject m_DropDownBrand = null;
		[SerializeField]
		private GameObject m_DropDownStyle = null;
		[SerializeField]
		private GameObject m_txtTileStyleTitle = null;
		[SerializeField]
		private Text m_TileStyleSizeText = null;

		[SerializeField]
		private GameObject m_TileSpecTogglesPanel = null;
		[SerializeField]
		private GameObject m_WaveLineSpecSpecTogglesPanel = null;
		[SerializeField]
		private GameObject m_StyleSettingConfirmBtn = null;
		[SerializeField]
		private Toggle m_SideLengthToggle = null;
		/// <summary>
		/// These three read their toggles live, so SetShow swapping in other toggles changes what
		/// these report.
		/// </summary>
		private bool ShowSideLength { get { return m_SideLengthToggle.isOn; } }
		[SerializeField]
		private Toggle m_SideDisToggle = null;
		private bool ShowSideDis { get { return m_SideDisToggle.isOn; } }
		[SerializeField]
		private Toggle m_RaiseToggle = null;
		private bool ShowRaise { get { return m_RaiseToggle.isOn; } }


		private FloorTileEditModel m_FloorTileEditModel;
		/// <summary>
		/// Set by AreaOperation.Update while drawing or editing; when true, DrawAdsorptionCrossLine
		/// draws the snap guides at m_vMeterPosOnMouseMove.
		/// </summary>
		private bool m_bAbsorbPoint = false;

		/// <summary>
		/// Chosen by Tick from the hover test and frozen while the left button is down, because
		/// Tick skips hover checks while m_bCheckHover is false.
		/// </summary>
		private DragMode m_eDragMode = DragMode.None;

		/// <summary>
		/// Set in OnShow so the next OnRender fits the room to the screen once.
		/// </summary>
		private bool m_bAdjustToCenter = false;

		/// <summary>
		/// Button-state flags; each handler refuses its action while a conflicting button is held
		/// or an image drag move is in progress.
		/// </summary>
		private bool m_bLPress = false;
		private bool m_bRPress = false;
		private bool m_bMiddlePressed = false;
		private bool m_bIsDragMove = false;

		/// <summary>
		/// Mouse position in meters, updated on every move and possibly snapped by
		/// AreaOperation.Update through its ref argument.
		/// </summary>
		private Vector2 m_vMeterPosOnMouseMove = Vector2.zero;
		/// <summary>
		/// Model center captured when a left or middle drag starts; DragCanvas adds the mouse
		/// offset to it rather than to the current center.
		/// </summary>
		private Vector2 m_vCanvasCenter = Vector2.zero;
		private Vector2 m_vLClick = Vector2.zero;
		private Vector2 m_vMClick = Vector2.zero;

		Floor m_Floor;
		List<Wall> m_walls;
		List<WinDoorBase> m_windoors;

		private bool m_bCheckHover = true;
		/// <summary>
		/// Screen pixels a corner or border drag must move before OnLButtonUp finishes it.
		/// </summary>
		private float m_fMoveTolerance = 5f;
		private const string SCREENSHOT_FILENAME = "TileStyleImg.jpg";
		private UploadTileStyle m_UploadTileStyleReq;
		private bool m_bShowTileRawImg = false;
		private Texture m_TileTex;
		private bool m_bHasInitDropDown = false;
		private BaseState m_PreState;
		/// <summary>
		/// Pooled draw materials keyed by the source material's hash code, reused across frames;
		/// OnShow starts a new dictionary.
		/// </summary>
		Dictionary<int, Material> m_dicDrawMats = new Dictionary<int, Material>();
		/// <summary>
		/// Snapshot of tile sizes and materials taken when the style settings panel opens, used to
		/// detect changes and to restore them when the user declines to keep them.
		/// </summary>
		private TileStyleSettingData m_tileStyleSettingTempData = null;
		/// <summary>
		/// Guards InitTileStyleSettingData so the snapshot is taken once per opening;
		/// ShowAreaSetting and HideStyleSettingPanel reset it.
		/// </summary>
		private bool m_bInitTileStyleSettingData = false;
	#endregion
		protected override void PostInit()
		{
			base.PostInit();
			// Binds every button once; slider and input handlers are bound later in
			// UpdateAreaSetting because they need a selected area.
			UIEventListener.Get(m_BtnGenerateList).onClick = OnClickGenerateListBtn;
			UIEventListener.Get(m_BtnRecover).onClick = OnClickRecoverBtn;
			UIEventListener.Get(m_BtnClear).onClick = OnClickClearBtn;
			UIEventListener.Get(m_BtnSave).onClick = OnClickSaveBtn;
            UIEventListener.Get(m_BtnUndo).onClick = OnClickUndoBtn;
			UIEventListener.Get(m_BtnExit).onClick = OnClickExitBtn;
			UIEventListener.Get(m_ShowBtn).onEnter = OnEnterShowBtn;

            //界面提示效果
            UIEventListener.Get(m_BtnRecover).onEnter = OnEnterRecoverBtn;
            UIEventListener.Get(m_BtnRecover).onExit = OnExitRecoverBtn;
            UIEventListener.Get(m_BtnClear).onEnter = OnEnterDoClear;
            UIEventListener.Get(m_BtnClear).onExit = OnExitDoClear;
			UIEventListener.Get(m_BtnSave).onEnter = OnEnterDoSave;
            UIEventListener.Get(m_BtnSave).onExit = OnExitDoSave;
            UIEventListener.Get(m_BtnUndo).onEnter = OnEnterUndo;
            UIEventListener.Get(m_BtnUndo).onExit = OnExitUndo;

			UIEventListener.Get(m_BtnSelectArea).onClick = OnClickSelectDrawArea;
			UIEventListener.Get(m_BtnAreaSettingClose).onClick = OnClickAreaSettingCloseBtn;
			UIEventListener.Get(m_BtnAreaNormalPave).onClick = OnClickAreaNormalPaveBtn;
			UIEventListener.Get(m_BtnAreaGradientPave).onClick = OnClickAreaGradientPaveBtn;

			//面对齐方式
			UIEventListener.Get(m_AlignStyleBtn).onClick = OnClickAlignStyleBtn;
			UIEventListener.Get(m_StyleSaveBtn).onClick = OnClickStyleSaveBtn;
			UIEventListener.Get(m_CloseStyleSaveBtn).onClick = OnClickCloseStyleSaveBtn;
			UIEventListener.Get(m_CancelStyleSaveBtn).onClick = OnClickCloseStyleSaveBtn;
			UIEventListener.Get(m_ConfirmStyleSaveBtn).onClick = OnClickConfirmStyleSaveBtn;
			UIEventListener.Get(m_GapColorBtn).onClick = (GameObject obj) =>
			{
				Image image = m_GapColorBtn.GetComponent<Image>();
				OnClickGapColorBtn(image.color);
			};

			// Each child of the alignment list is named with an integer that is parsed into
			// m_UserData; OnClickAlignBtn casts it to AreaAlignment, so names must be valid
			// numbers or int.Parse throws here.
			var content = m_AlignStylePanel.transform.GetChild(0);
			for (int i = 0; i < content.childCount; i++)
			{
				UIEventListener listener = UIEventListener.Get(content.GetChild(i).gameObject);
				listener.m_UserData = int.Parse(content.GetChild(i).name);
				listener.onClick = OnClickAlignBtn;
			}

			// Offset and scale buttons step by 0.01, angle and gap by 1; each only moves its
			// slider, whose change listener applies the value.
			UIEventListener.Get(m_XAxisUpBtn).onClick = (GameObject obj) => { OnClickXAxisTrimBtn(0.01f); };
			UIEventListener.Get(m_XAxisDnBtn).onClick = (GameObject obj) => { OnClickXAxisTrimBtn(-0.01f); };
			UIEventListener.Get(m_YAxisUpBtn).onClick = (GameObject obj) => { OnClickYAxisTrimBtn(0.01f); };
			UIEventListener.Get(m_YAxisDnBtn).onClick = (GameObject obj) => { OnClickYAxisTrimBtn(-0.01f); };
			UIEventListener.Get(m_UScaleUpBtn).onClick = (GameObject obj) => { OnClickUScaleTrimBtn(0.01f); };
			UIEventListener.Get(m_UScaleDnBtn).onClick = (GameObject obj) => { OnClickUScaleTrimBtn(-0.01f); };
			UIEventListener.Get(m_VScaleUpBtn).onClick = (GameObject obj) => { OnClickVScaleTrimBtn(0.01f); };
			UIEventListener.Get(m_VScaleDnBtn).onClick = (GameObject obj) => { OnClickVScaleTrimBtn(-0.01f); };
			UIEventListener.Get(m_AngleUpBtn).onClick = (GameObject obj) => { OnClickAngleTrimBtn(1f); };
			UIEventListener.Get(m_AngleDnBtn).onClick = (GameObject obj) => { OnClickAngleTrimBtn(-1f); };
			UIEventListener.Get(m_GapWidthUpBtn).onClick = (GameObject obj) => { OnClickGapWidthBtn(1f); };
			UIEventListener.Get(m_GapWidthDnBtn).onClick = (GameObject obj) => { OnClickGapWidthBtn(-1f); };

			UIEventListener.Get(m_StyleSettingBtn).onClick = OnClickStyleSettingBtn;
			UIEventListener.Get(m_CloseStyleSettingBtn).onClick = OnClickCloseStyleSettingBtn;
			UIEventListener.Get(m_SideDisToggle.gameObject).onClick = OnClickSideDisToggle;
			UIEventListener.Get(m_SideLengthToggle.gameObject).onClick = OnClickSideLengthToggle;
			UIEventListener.Get(m_RaiseToggle.gameObject).onClick = OnClickRaiseToggle;
			UIEventListener.Get(m_StyleSettingConfirmBtn).onClick = OnClickStyleSettingOKBtn;
			RegistSpecToggles(m_TileSpecTogglesPanel);
			RegistSpecToggles(m_WaveLineSpecSpecTogglesPanel);

			// Cast last; the handlers bound above read m_FloorTileEditModel only when they fire.
			m_FloorTileEditModel = m_Model.Cast<FloorTileEditModel>();
		}

		protected override void OnShow()
		{
			base.OnShow();
			// AreaOperation is shared, so it is pointed at this room before anything else uses it.
			Sington<AreaOperation>.Instance().CurOperationRoom = m_FloorTileEditModel.SelectedRoom;
			m_AreaSettingPanel = m_AreaEditPanel.GetComponent<RectTransform>();

			// A fresh dictionary drops materials cached during an earlier visit.
			m_dicDrawMats = new Dictionary<int, Material>();
			m_bAdjustToCenter = true;
			m_Floor = Sington<House>.Instance().GetCurrentFloor();
			// Doors, windows and walls are gathered once here; OnRender draws these cached lists
			// rather than querying the floor each frame.
			m_windoors = GetDrawWindoors(m_FloorTileEditModel.SelectedRoom);
			m_walls = m_FloorTileEditModel.SelectedRoom.GetWalls();

			// 同步请求品牌列表和样式列表
			RequestBrandList();
			RequestStyleList();
			// TileDistanceManager receives MeterToScreen so its distance labels use this view's
			// zoom and pan.
			Sington<TileDistanceManager>.Instance().Init(m_FloorTileEditModel.SelectedRoom, MeterToScreen);

            // TempSave right after clearing IsDirty records the starting state that an exit with
            // No returns to through RecoverToOrigin.
            Sington<AreaOperation>.Instance().IsDirty = false;
            Sington<AreaOperation>.Instance().TempSave();
		}

		public override void OnRenderUI()
		{
			base.OnRenderUI();
			// Draws the live tile preview into the style panels only while no captured image is
			// displayed over them; areas with neither a tile zone nor an owning area have nothing
			// to preview.
			if (m_StyleSettingPanel.activeInHierarchy && !m_bShowTileRawImg)
			{
				Area area = m_FloorTileEditModel.SelectedArea;
				if (area != null && (area.TileZone != null || area.GetOwner<Area>() != null))
				{
					DrawTileImgUI(m_StyleSettingImgTrans, area);
					if (m_StyleSavePanel.activeInHierarchy)
					{
						DrawTileImgUI(m_StyleSaveImgTrans, area);
					}
				}
			}
		}

		public override void OnRender()
		{
			base.OnRender();

			// Fitting waits for the first render so Screen sizes and the model are ready; the flag
			// makes it happen once per OnShow.
			if (m_bAdjustToCenter)
			{
				AdjustToScreenCenter();
				m_bAdjustToCenter = false;
			}

			Room SelectedRoom = m_FloorTileEditModel.SelectedRoom;
			if (null == SelectedRoom)
			{
				return;
			}
			// Draw order sets layering: room floor, walls, areas, edit lines, right-click
			// highlight, doors and windows, then in-progress drawing and snap guides on top.
			DrawRoom();
			DrawWalls();

			DrawAreas();
			DrawAreaInEdit();
			DrawRightSelectedArea();

			DrawWinDoors();
			DrawAreaNew();
			DrawAdsorptionCrossLine();
		}

		/// <summary>
		/// Height fixes run first because they read SelectedRoom, which is cleared right after; the
		/// temp save is dropped only after editing ends, then the state change is requested and the
		/// main bar buttons are disabled unless the target is FloorToolEnterState.
		/// </summary>
		void Exit(Type stateType)
		{
			// 处理墙面挂件位置提升
			if (m_FloorTileEditModel.SelectedRoom != null)
			{
				AdjustRoomFurnitureHeight();
				AdjustRoomCupboardHeight();
				AdjustObjGroupsHeight();
			}

			m_FloorTileEditModel.SelectedRoom = null;
			m_FloorTileEditModel.ClearHover();
			Sington<AreaOperation>.Instance().EndEdit();
			Sington<AreaOperation>.Instance().CurOperationRoom = null;
			HideAreaSetting();

			Sington<AreaOperation>.Instance().ClearTempSave();
			Sington<StateMgr>.Instance().GotoStateAsync(stateType);
			Sington<UIController>.Instance().GetView<MainBar.MainBarView>().DisableBtnOrActiveBtn(stateType != typeof(MinoLix.Game.States.FloorToolEnterState));
		}

		/// <summary>
		/// 根据区域的二位坐标对区域内的所有物件的高度进行修正
		/// </summary>
		void AdjustRoomFurnitureHeight()
		{
			// Walks all furniture on the floor; AdjustRoomMovableObjHeightByAreas drops any that
			// is not floor-placed or belongs to another room.
			Room SelectedRoom = m_FloorTileEditModel.SelectedRoom;
			Floor floor = SelectedRoom.GetOwner<Floor>();
			List<Area> areas = SelectedRoom.GetAllArea();
			List<Furniture> furnitures = floor.GetFurnitures();
			for (int i = 0; i < furnitures.Count; i++)
			{
				Furniture furniture = furnitures[i];
				AdjustRoomMovableObjHeightByAreas(furniture, areas);
			}
		}

		void AdjustObjGroupsHeight()
		{
			// Same treatment as furniture, applied to object groups on the floor.
			Room SelectedRoom = m_FloorTileEditModel.SelectedRoom;
			Floor floor = SelectedRoom.GetOwner<Floor>();
			List<Area> areas = SelectedRoom.GetAllArea();
			List<ObjectGroup> ogs = floor.GetObjectGroups();
			for (int i = 0; i < ogs.Count; i++)
			{
				ObjectGroup og = ogs[i];
				AdjustRoomMovableObjHeightByAreas(og, areas);
			}
		}

		/// <summary>
		/// Unlike the other two, this walks every group in the house with no owner test, so only
		/// the point-in-area test ties a cupboard to this room.
		/// </summary>
		void AdjustRoomCupboardHeight() 
		{
			Room SelectedRoom = m_FloorTileEditModel.SelectedRoom;
			Floor floor = SelectedRoom.GetOwner<Floor>();
			List<Area> areas = SelectedRoom.GetAllArea();

			List<Group> lstGroup = Sington<House>.Instance().GetAllGroup();
			for (int i = 0; i < lstGroup.Count; i++) {
				CupboardItem cbItem = lstGroup[i].MainItem;
				// Only floor-placed main items are raised; an item is lifted to an area's top when
				// its position lies inside the area's inner polygon, is at or above the floor
				// start height and is below floor start plus the area's max height.
				if (cbItem.GetSpawnInfo().GetPlaceType() == PlaceType.Floor) {
					Vector3 itemPos = cbItem.GetPosition();
					Vector2 itemPos2D = CGMath.Vector3ToVector2(itemPos);
					float v = itemPos.y;
					// v keeps the raised height, so later areas only lift it further; with floor
					// start 0 and containing areas of max height 0.02 and 0.01, the item ends at
					// 0.02.
					for (int y = 0; y < areas.Count; ++y) {
						Area area = areas[y];
						List<Vector2> alllist = area.GetInnerPoints();
						float height = area.GetMaxHeight() + floor.GetStartHeight();
						if (v >= floor.GetStartHeight() && CGMath.IsPointInPolygon(itemPos2D, alllist, 0.001f) && v < height) {
                            v = height;
                            itemPos.y = v;
                            cbItem.SetPosition(itemPos);
						}
					}
				}
			}
        }

		/// <summary>
		/// Raises a floor-placed object in the selected room to the top of any area whose inner
		/// polygon contains its 2D position; as v grows, the highest containing area wins.
		/// </summary>
		void AdjustRoomMovableObjHeightByAreas(MovableObject obj, List<Area> areas) 
		{
			Room SelectedRoom = m_FloorTileEditModel.SelectedRoom;
			Floor floor = SelectedRoom.GetOwner<Floor>();
			if (obj.GetSpawnInfo().GetPlaceType() != PlaceType.Floor || obj.GetOwner<Room>() != SelectedRoom) {
				return;
			}
			Vector3 itemPos = obj.GetPosition();
			Vector2 itemPos2D = CGMath.Vector3ToVector2(itemPos);
			float v = itemPos.y;
			for (int y = 0; y < areas.Count; ++y) {
				Area area = areas[y];
				List<Vector2> alllist = area.GetInnerPoints();
				float height = area.GetMaxHeight() + floor.GetStartHeight();
				if (CGMath.IsPointInPolygon(itemPos2D, alllist, 0.001f) && v < height) {
					v = height;
					itemPos.y = v;
					obj.SetPosition(itemPos);
				}
			}
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
			// Hover tests are skipped while a new area is being drawn and while the left button is
			// held, so the drag mode stays as it was at the press.
			if (!Sington<AreaOperation>.Instance().IsNew() && m_bCheckHover)
			{
				Vector2 mouseScreenPos = Sington<InputController>.Instance().GetMousePos();
				m_FloorTileEditModel.ClearHover();
				// Priority is corner, border, area, room, then empty canvas; a corner or border
				// hit while not editing leaves the previous drag mode unchanged.
				if (IsHoverOnAreaCorner(mouseScreenPos))
				{
					if (Sington<AreaOperation>.Instance().IsEdit())
					{
						m_eDragMode = DragMode.AreaCorner;
					}
				}
				else if (IsHoverOnAreaBorder(mouseScreenPos))
				{
					if (Sington<AreaOperation>.Instance().IsEdit())
					{
						m_eDragMode = DragMode.AreaBorder;
					}
				}
				else if (IsHoverOnArea(mouseScreenPos))
				{
					m_eDragMode = DragMode.Area;
				}
				else if (IsHoverOnCurrentRoom(mouseScreenPos))
				{
					m_eDragMode = DragMode.Room;
				}
				else
				{
					m_eDragMode = DragMode.Canvas;
				}
			}

			// TileDistanceManager signals that it rebuilt a tile; the flag is cleared first and
			// the new tile's inner area becomes the edited, selected area before room areas are
			// clipped.
			if (Sington<TileDistanceManager>.Instance().HasRecreate)
			{
				Sington<TileDistanceManager>.Instance().HasRecreate = false;
				TileArea tileArea = Sington<TileDistanceManager>.Instance().NewTile;
				if (tileArea != null)
				{
					Sington<AreaOperation>.Instance().BeginEdit(tileArea.InnerArea);
					UpdateAreaSetting(tileArea.InnerArea);
					m_FloorTileEditModel.ClipRoomAreas();
				}
			}
			// Runs every tick so the raise panel follows the area as the view pans or zooms.
			ResetRaisePanelPosition();
		}
	#region 编辑界面透明按钮
		private void OnClickUndoBtn(GameObject obj)
		{
			Undo();
		}

		private void OnClickRecoverBtn(GameObject obj)
		{
			Redo();
		}

		private void Undo()
		{
            // Undo and Ctrl+Z share this guard, so the key does nothing when the button is
            // disabled.
            if (m_BtnUndo.GetComponent<Button>().interactable)
            {
                HideAreaSetting();
				m_FloorTileEditModel.ClearHover();

				// Editing is ended before undoing so no area stays in edit while the history
				// changes it; areas are re-clipped afterwards.
				Sington<AreaOperation>.Instance().EndEdit();
				Sington<AreaOperation>.Instance().Undo();
				m_FloorTileEditModel.ClipRoomAreas();

				// 隐藏右键菜单
				Sington<RightMenuImplement>.Instance().HideMenu();
			}
		}

		private void Redo()
		{
            // Same order as Undo, calling Recover instead.
            if (m_BtnRecover.GetComponent<Button>().interactable)
            {
                HideAreaSetting();
				m_FloorTileEditModel.ClearHover();

				Sington<AreaOperation>.Instance().EndEdit();
				Sington<AreaOperation>.Instance().Recover();
				m_FloorTileEditModel.ClipRoomAreas();

				// 隐藏右键菜单
				Sington<RightMenuImplement>.Instance().HideMenu();
			}
		}

		private void OnClickClearBtn(GameObject obj)
		{
			// The confirmation only appears when the room has tiles; otherwise the click does
			// nothing.
			if (m_FloorTileEditModel.SelectedRoom.HasTiles())
			{
				Sington<UIHelper>.Instance().ShowMessageBox("提示", "确定要清空地板?", MessageBoxStyle.MB_YESNO, OnClearCallBack);
			}
		}

		private void OnClearCallBack(GameObject obj)
		{
			Sington<UIHelper>.Instance().HideMessageBox();
			// Message box callbacks identify the choice by button object name.
			switch (obj.name)
			{
				case "YesBtn":
					Sington<RightMenuImplement>.Instance().HideMenu();
					HideAreaSetting();
					Sington<AreaOperation>.Instance().EndEdit();

					// After clearing, TempSave records the cleared room in the operation's temp
					// save.
					m_FloorTileEditModel.SelectedRoom.ClearAllTiles();
                    Sington<AreaOperation>.Instance().TempSave();
					break;
				case "NoBtn":
					break;
			}
		}

		private void OnClickExitBtn(GameObject obj)
		{
			// Unsaved area or XML changes ask first; a cancel only hides the box, so the view
			// stays open.
			if (Sington<AreaOperation>.Instance().IsDirty || Sington<AreaOperation>.Instance().HasXmlDirty())
			{
				Sington<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExit);
				return;
			}

			Exit(m_PreState.GetType());
		}

		private void OnConfirmExit(GameObject obj)
		{
			Sington<UIHelper>.Instance().HideMessageBox();
			switch (obj.name)
			{
				case "YesBtn":
					// Yes keeps the edits and flags the house for rebuild; No restores the state
					// saved on entry before rebuilding. Both exit to the stored previous state.
					Sington<House>.Instance().MarkDirty(true); //确定退出时再markDirty,这样面积线相关的尺寸都会更新（包括楼层墙体已经存在的尺寸）
					Sington<House>.Instance().MarkRecreate();
                    Exit(m_PreState.GetType());
					break;
				case "NoBtn":
					Sington<AreaOperation>.Instance().RecoverToOrigin();
					Sington<House>.Instance().MarkRecreate();
					Exit(m_PreState.GetType());
					break;
			}
		}

		private void OnConfirmSelect(GameObject obj)
		{
			Sington<UIHelper>.Instance().HideMessageBox();
			switch (obj.name)
			{
				// Same choices as OnConfirmExit, but exiting to FloorToolEnterState.
				case "YesBtn":
					Sington<House>.Instance().MarkDirty(true); //确定退出时再markDirty,这样面积线相关的尺寸都会更新（包括楼层墙体已经存在的尺寸）
					Sington<House>.Instance().MarkRecreate();
					Exit(typeof(MinoLix.Game.States.FloorToolEnterState));
					break;
				case "NoBtn":
					Sington<AreaOperation>.Instance().RecoverToOrigin();
					Sington<House>.Instance().MarkRecreate();
					Exit(typeof(MinoLix.Game.States.FloorToolEnterState));
					break;
			}
		}

		private void OnClickSaveBtn(GameObject obj)
		{
			// Save only acts when something changed; it replaces the temp save with the current
			// state, asks the house to rebuild, and clears IsDirty.
			if (Sington<AreaOperation>.Instance().IsDirty || Sington<AreaOperation>.Instance().HasXmlDirty())
			{
				Sington<AreaOperation>.Instance().ClearTempSave();
                Sington<AreaOperation>.Instance().TempSave();
				Sington<House>.Instance().MarkDirty(true);
				Sington<House>.Instance().MarkRecreate();
				Sington<UIHelper>.Instance().LogMessage("保存成功！", MessageColor.Black);
				Sington<AreaOperation>.Instance().IsDirty = false;
			}
		}

		private void OnClickGenerateListBtn(GameObject obj)
		{
			Sington<UIHelper>.Instance().LogMessage("生成清单功能开发中", MessageColor.Black);
		}

		private void OnEnterShowBtn(GameObject obj)
		{
			Sington<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.FloorTileShow, m_ShowPanel);
		}

		private void OnExitShowBtn(GameObject obj)
		{
		}

		/// <summary>
		/// Leaves for FloorToolEnterState, asking to save first when there are changes.
		/// </summary>
		private void OnClickSelectDrawArea(GameObject obj)
		{
            if (Sington<AreaOperation>.Instance().IsDirty || Sington<AreaOperation>.Instance().HasXmlDirty())
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBoxStyle.MB_YESNOCANCEL, OnConfirmSelect);
                return;
            }
            Exit(typeof(MinoLix.Game.States.FloorToolEnterState));
		}

		public void OnClickSideDisToggle(GameObject obj)
		{
			// The side-distance, side-length and raise toggles only act when an area is selected.
			if (m_FloorTileEditModel.SelectedArea != null)
			{
				if (m_SideDisToggle.isOn)
				{
					Sington<TileDistanceManager>.Instance().OnShowOtherSeg();
				}
				else
				{
					Sington<TileDistanceManager>.Instance().OnHideOtherSeg();
				}
			}
		}

		public void OnClickSideLengthToggle(GameObject obj)
		{
			if (m_FloorTileEditModel.SelectedArea != null)
			{
				if (m_SideLengthToggle.isOn)
				{
					Sington<TileDistanceManager>.Instance().OnShowSelfSeg();
				}
				else
				{
					Sington<TileDistanceManager>.Instance().OnHideSelfSeg();
				}
			}
		}

		public void OnClickRaiseToggle(GameObject obj)
		{
			if (m_FloorTileEditModel.SelectedArea != null)
			{
				if (m_RaiseToggle.isOn)
				{
					ShowAndUpdateAreaRaisePanel();
				}
				else
				{
					HideAreaRaisePanel();
				}
			}
		}

		private void OnEnterDoSave(GameObject obj)
		{
			Transform img = obj.transform.Find("Image");
			Sington<UIHelper>.Instance().ShowAlertImgView(true, img.GetComponent<Image>().sprite, img.position);
		}
		private void OnExitDoSave(GameObject obj)
		{
			Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
		}

		private void OnEnterUndo(GameObject obj)
		{
			Transform img = obj.transform.Find("Image");
			Sington<UIHelper>.Instance().ShowAlertImgView(true, img.GetComponent<Image>().sprite, img.position);
		}

		private void OnExitUndo(GameObject obj)
		{
			Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
		}

		private void OnEnterDoClear(GameObject obj)
		{
			Transform img = obj.transform.Find("Image");
			Sington<UIHelper>.Instance().ShowAlertImgView(true, img.GetComponent<Image>().sprite, img.position);
		}
		private void OnExitDoClear(GameObject obj)
		{
			Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
		}

		private void OnEnterRecoverBtn(GameObject obj)
		{
			Transform img = obj.transform.Find("Image");
			Sington<UIHelper>.Instance().ShowAlertImgView(true, img.GetComponent<Image>().sprite, img.position);
		}
		private void OnExitRecoverBtn(GameObject obj)
		{
			Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
		}

		/// <summary>
		/// Capture is switched off while drawing; OnRButtonUp turns it back on once AreaOperation
		/// has no operation left.
		/// </summary>
		public void OnClickDrawLineTgl(GameObject obj)
		{
			EnableCapture(false);
			HideAreaSetting();
			Sington<AreaOperation>.Instance().BeginAddAreaByLine();
		}

		public void OnClickDrawRectTgl(GameObject obj)
		{
			EnableCapture(false);
			HideAreaSetting();
			Sington<AreaOperation>.Instance().BeginAddAreaByRect();
		}
	#endregion
	#region 面设置面板操作
		private void OnClickGapColorBtn(Color initColor)
		{
			// The initial color is packed as Win32 COLORREF, red in the low byte, green next and
			// blue next; red (255,0,0) becomes 255.
			IntPtr parentHandle = PcWindowsSetting.ParentHandle;
			Color32 initColor32 = initColor;
			uint initRGBColor = ((uint)((int)initColor32.r | ((int)initColor32.g << 8) | ((int)initColor32.b << 16)));
			uint outRGBColor = 0;
			bool ret = Win32Wrapper.ColorDialog(parentHandle, initRGBColor, ref outRGBColor);
			if (ret)
			{
				// Unpacks bytes 0, 1 and 2 of the dialog result back to red, green and blue with
				// full alpha; nothing changes when the dialog returns false.
				Color32 r = new Color32((byte)(outRGBColor & 255), (byte)((outRGBColor & 65280) >> 8), (byte)((outRGBColor & 16711680) >> 16), (byte)255);
				ChangeGapPanelColor(r);
			}
		}

		private void OnClickAreaNormalPaveBtn(GameObject obj)
		{
			Area area = m_FloorTileEditModel.SelectedArea;
			if (area != null)
			{
				// Normal paving is angle 0 and gradient paving 45; the slider is set as well and,
				// if its listener is attached, applies the same angle again.
				area.Angle = 0;
				m_AngleSlider.value = 0;
				Sington<AreaOperation>.Instance().IsDirty = true;
			}
		}

		private void OnClickAreaGradientPaveBtn(GameObject obj)
		{
			Area area = m_FloorTileEditModel.SelectedArea;
			if (area != null)
			{
				area.Angle = 45;
				m_AngleSlider.value = 45;
				Sington<AreaOperation>.Instance().IsDirty = true;
			}
		}

		private void OnClickAlignStyleBtn(GameObject obj)
		{
			// Toggles the alignment list and flips the arrow vertically while it is open.
			bool newState = !m_AlignStylePanel.activeSelf;
			m_AlignStylePanel.SetActive(newState);
			if (newState)
			{
				m_AlignStyleBtn.transform.Find("Arrow").localScale = new Vector3(1, -1, 1);
			}
			else
			{
				m_AlignStyleBtn.transform.Find("Arrow").localScale = Vector3.one;
			}
		}

		private void OnClickAlignBtn(GameObject obj)
		{
			// Tile-zone areas store alignment in the layout data and need a refresh; others store
			// it on the area. The selection marker is then moved under the clicked item.
			AreaAlignment alignment = (AreaAlignment)obj.GetComponent<UIEventListener>().m_UserData;
			if (m_FloorTileEditModel.SelectedArea.TileZone != null)
			{
				m_FloorTileEditModel.SelectedArea.TileZone.LayoutData.Alignment = alignment;
				m_FloorTileEditModel.SelectedArea.RefreshTileZone();
			}
			else
			{
				m_FloorTileEditModel.SelectedArea.Alignment = alignment;
			}
			m_AlignStyleBtn.GetComponentInChildren<Text>().text = " " + GetAlignmentName(alignment);
			m_AlignSelectedImg.SetParent(obj.transform);
			m_AlignSelectedImg.anchoredPosition = Vector2.zero;
			Sington<AreaOperation>.Instance().IsDirty = true;
		}

		private void OnSetAreaRaiseValue(string strValue)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
				return;

			TileZone zone = m_FloorTileEditModel.SelectedArea.TileZone;
			// Accepted input is 5 to 1000 mm; maxHeight's initial 10 is overwritten by TryParse.
			// Bad input puts the current height back into the field.
			float minHeight = 5;
			float maxHeight = 10;
			if (!float.TryParse(strValue, out maxHeight) || maxHeight > 1000 || maxHeight < minHeight)
			{
				string val = "";
				if (zone != null)
				{
					val = (zone.TileData.SideData.Height * 1000).ToString("f0");
				}
				else
				{
					val = (m_FloorTileEditModel.SelectedArea.Thinkness * 1000).ToString("f0");
				}
				m_txtAreaRaise.GetComponent<InputField>().text = val;
				Sington<UIHelper>.Instance().LogMessage("输入数值范围为" + minHeight + "mm-1000mm！", MessageColor.Black);
			}
			else
			{
				// Millimeters to meters: "20" becomes 0.02.
				maxHeight /= 1000;
				if (zone != null)
				{
					// Tile zones keep the raise as side height; an area owned by another area is
					// part of wave lines, so the thickness goes to every wave-line area; other
					// areas take it directly.
					zone.TileData.SideData.Height = maxHeight;
					m_FloorTileEditModel.SelectedArea.RefreshTileZone();
				}
				else if (m_FloorTileEditModel.SelectedArea.GetOwner<Area>() != null)
				{
					List<Area> lineAreas = Sington<AreaOperation>.Instance().GetTile(m_FloorTileEditModel.SelectedArea).WaveLines.GetAreas();
					for (int i = 0; i < lineAreas.Count; i++)
					{
						lineAreas[i].Thinkness = maxHeight;
					}
				}
				else
				{
					m_FloorTileEditModel.SelectedArea.Thinkness = maxHeight;
				}
				Sington<AreaOperation>.Instance().IsDirty = true;
			}
		}

		private void OnXAxisSliderValueChanged(float value)
		{
			// The field shows the offset times UNIT_RATIO; tile zones keep the offset in layout
			// data and need a refresh, other areas use UOffset.
			InputField inputField = m_txtXAxis.GetComponent<InputField>();
			if (inputField != null)
			{
				inputField.text = (value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}

			if (m_FloorTileEditModel.SelectedArea.TileZone != null)
			{
				Vector2 offset = m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset;
				offset.x = value;
				m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset = offset;
				m_FloorTileEditModel.SelectedArea.RefreshTileZone();
			}
			else
			{
				m_FloorTileEditModel.SelectedArea.UOffset = value;
			}
			Sington<AreaOperation>.Instance().IsDirty = true;
		}

		private void OnYAxisSliderValueChanged(float value)
		{
			// Y counterpart of the X handler, writing Offset.y or VOffset.
			InputField inputField = m_txtYAxis.GetComponent<InputField>();
			if (inputField != null)
			{
				inputField.text = (value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}

			if (m_FloorTileEditModel.SelectedArea.TileZone != null)
			{
				Vector2 offset = m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset;
				offset.y = value;
				m_FloorTileEditModel.SelectedArea.TileLayoutData.Offset = offset;
				m_FloorTileEditModel.SelectedArea.RefreshTileZone();
			}
			else
			{
				m_FloorTileEditModel.SelectedArea.VOffset = value;
			}
			Sington<AreaOperation>.Instance().IsDirty = true;
		}

		private void OnUScaleSliderValueChanged(float value)
		{
			// The U slider writes VScale, matching UpdateAreaSetting, which loads this slider from
			// VScale.
			InputField inputField = m_txtUScale.GetComponent<InputField>();
			if (inputField != null)
			{
				inputField.text = value.ToString("f2");
			}
			//调换垂直缩放和水平缩放
			m_FloorTileEditModel.SelectedArea.VScale = value;
			Sington<AreaOperation>.Instance().IsDirty = true;
		}

		private void OnVScaleSliderValueChanged(float value)
		{
			// The V slider writes UScale, mirroring the U slider.
			InputField inputField = m_txtVScale.GetComponent<InputField>();
			if (inputField != null)
			{
				inputField.text = value.ToString("f2");
			}
			//调换垂直缩放和水平缩放
			m_FloorTileEditModel.SelectedArea.UScale = value;
			Sington<AreaOperation>.Instance().IsDirty = true;
		}

		private void OnAngleSliderValueChanged(float value)
		{
			// Tile zones keep rotation in layout data and need a refresh; other areas use Angle.
			InputField inputField = m_txtAngle.GetComponent<InputField>();
			if (inputField != null)
			{
				inputField.text = value.ToString();
			}

			if (m_FloorTileEditModel.SelectedArea.TileZone != null)
			{
				m_FloorTileEditModel.SelectedArea.TileLayoutData.RotationAngle = value;
				m_FloorTileEditModel.SelectedArea.RefreshTileZone();
			}
			else
			{
				m_FloorTileEditModel.SelectedArea.Angle = value;
			}
			Sington<AreaOperation>.Instance().IsDirty = true;
		}

		private void OnGapWidthSliderValueChanged(float value)
		{
			// The slider is in whole millimeters and stored in meters: 3.7 shows as 3 and stores
			// 0.003.
			int width = (int)value;
			InputField inputField = m_txtGapWidth.GetComponent<InputField>();
			if (inputField != null)
			{
				inputField.text = width.ToString();
			}

			m_FloorTileEditModel.SelectedArea.TileData.GapData.Width = width * 0.001f;
			m_FloorTileEditModel.SelectedArea.RefreshTileZone();
			Sington<AreaOperation>.Instance().IsDirty = true;
		}

		private void OnClickXAxisTrimBtn(float delta)
		{
			// Changing the slider value runs the change listener that UpdateAreaSetting attached,
			// which updates the area.
			m_XAxisSlider.value += delta;
		}

		private void OnClickYAxisTrimBtn(float delta)
		{
			m_YAxisSlider.value += delta;
		}

		private void OnClickUScaleTrimBtn(float delta)
		{
			m_UScaleSlider.value += delta;
		}

		private void OnClickVScaleTrimBtn(float delta)
		{
			m_VScaleSlider.value += delta;
		}

		private void OnClickAngleTrimBtn(float delta)
		{
			m_AngleSlider.value += delta;
		}

		private void OnClickGapWidthBtn(float delta)
		{
			m_GapWidthSlider.value += delta;
		}

		private void OnSetXAxisValue(string strValue)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
				return;

			// Input is in display units, so the limits are the slider range times UNIT_RATIO;
			// valid input is divided back and set on the slider, whose listener applies it, and
			// invalid input restores the field.
			float value = 0;
			if (!float.TryParse(strValue, out value)
				|| value > (m_XAxisSlider.maxValue * DefaultProperty.UNIT_RATIO)
				|| value < (m_XAxisSlider.minValue * DefaultProperty.UNIT_RATIO))
			{
				value = m_XAxisSlider.value * DefaultProperty.UNIT_RATIO;
				m_txtXAxis.GetComponent<InputField>().text = value.ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}
			else
			{
				m_XAxisSlider.value = value / DefaultProperty.UNIT_RATIO;
			}
		}

		private void OnSetYAxisValue(string strValue)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
				return;

			// Same handling as OnSetXAxisValue for the Y slider.
			float value = 0;
			if (!float.TryParse(strValue, out value)
				|| value > (m_YAxisSlider.maxValue * DefaultProperty.UNIT_RATIO)
				|| value < (m_YAxisSlider.minValue * DefaultProperty.UNIT_RATIO))
			{
				value = m_YAxisSlider.value * DefaultProperty.UNIT_RATIO;
				m_txtYAxis.GetComponent<InputField>().text = value.ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}
			else
			{
				m_YAxisSlider.value = value / DefaultProperty.UNIT_RATIO;
			}
		}

		private void OnSetUScaleValue(string strValue)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
				return;

			// Scale text is compared directly with the slider range; invalid input shows the
			// current value with two decimals.
			float fTemp = 0;
			if (!float.TryParse(strValue, out fTemp)
				|| fTemp > m_UScaleSlider.maxValue
				|| fTemp < m_UScaleSlider.minValue)
			{
				m_txtUScale.GetComponent<InputField>().text = m_UScaleSlider.value.ToString("f2");
			}
			else
			{
				m_UScaleSlider.value = fTemp;
			}
		}

		private void OnSetVScaleValue(string strValue)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
				return;

			float fTemp = 0;
			if (!float.TryParse(strValue, out fTemp)
				|| fTemp > m_VScaleSlider.maxValue
				|| fTemp < m_VScaleSlider.minValue)
			{
				m_txtVScale.GetComponent<InputField>().text = m_VScaleSlider.value.ToString("f2");
			}
			else
			{
				m_VScaleSlider.value = fTemp;
			}
		}

		private void OnSetAngleValue(string strValue)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
				return;

			// Angle input is limited to 0 through 360 whatever the slider range.
			float fTemp = 0;
			if (!float.TryParse(strValue, out fTemp)
				|| fTemp > 360
				|| fTemp < 0)
			{
				m_txtAngle.GetComponent<InputField>().text = m_AngleSlider.value.ToString("f0");
			}
			else
			{
				m_AngleSlider.value = fTemp;
			}
		}

		private void OnSetGapWidth(string strValue)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
				return;

			// Valid gap input is truncated to whole millimeters before it is shown and applied:
			// "2.9" becomes 2.
			float fTemp = 0;
			if (!float.TryParse(strValue, out fTemp)
				|| fTemp > m_GapWidthSlider.maxValue
				|| fTemp < m_GapWidthSlider.minValue)
			{
				m_txtGapWidth.GetComponent<InputField>().text = m_GapWidthSlider.value.ToString("f0");
			}
			else
			{
				int width = (int)fTemp;
				m_txtGapWidth.GetComponent<InputField>().text = width.ToString();
				m_GapWidthSlider.value = width;
			}
		}

		private void ChangeGapPanelColor(Color32 col)
		{
			// The button always takes the color; only an area with a tile zone stores it as gap
			// color and becomes dirty.
			m_GapColorBtn.GetComponent<Image>().color = col;
			Area selectedArea = m_FloorTileEditModel.SelectedArea;
			if (selectedArea == null)
			{
				return;
			}
			if (null != selectedArea.TileZone)
			{
				selectedArea.TileData.GapData.Color = col;
				selectedArea.RefreshTileZone();
				Sington<AreaOperation>.Instance().IsDirty = true;
			}
		}

		private void InitAlignment(AreaAlignment alignment)
		{
			m_AlignStyleBtn.GetComponentInChildren<Text>().text = " " + GetAlignmentName(alignment);
			var content = m_AlignStylePanel.transform.GetChild(0);
			// The list item is found by index (int)alignment - 1, so items must be ordered by enum
			// value starting at 1.
			m_AlignSelectedImg.SetParent(content.GetChild((int)alignment - 1));
			m_AlignSelectedImg.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}

		private string GetAlignmentName(AreaAlignment alignment)
		{
			switch (alignment)
			{
				case AreaAlignment.UpLeft:
					return "左上对齐";
				case AreaAlignment.Up:
					return "上对齐";
				case AreaAlignment.UpRight:
					return "右上对齐";
				case AreaAlignment.Left:
					return "左对齐";
				case AreaAlignment.Center:
					return "居中对齐";
				case AreaAlignment.Right:
					return "右对齐";
				case AreaAlignment.DownLeft:
					return "左下对齐";
				case AreaAlignment.Down:
					return "下对齐";
				case AreaAlignment.DownRight:
					return "右下对齐";
				default:
					return "";
			}
		}

		/// <summary>
		/// Opening the panel resets the style snapshot guard so the next style panel opening takes
		/// a new snapshot.
		/// </summary>
		private void ShowAreaSetting(Area area)
		{
			if (area == null)
			{
				return;
			}
			m_AreaEditPanel.SetActive(true);
			m_WavelineAreaMaskPanel.SetActive(area.GetOwner<Area>() != null);
			m_AlignStylePanel.SetActive(false);
			m_AlignStyleBtn.transform.Find("Arrow").localScale = Vector3.one;
			m_bInitTileStyleSettingData = false;
			UpdateAreaSetting(area);

		}

		public void UpdateAreaSetting(Area area)
		{
			if (area == null)
			{
				return;
			}

			// Listeners are detached first so that loading this area's values into sliders and
			// fields does not write them back or set IsDirty; all are reattached at the end.
			UIEventListener.AddSliderOnValueChanged(m_XAxisSlider.gameObject, null);
			UIEventListener.AddSliderOnValueChanged(m_YAxisSlider.gameObject, null);
			UIEventListener.AddSliderOnValueChanged(m_UScaleSlider.gameObject, null);
			UIEventListener.AddSliderOnValueChanged(m_VScaleSlider.gameObject, null);
			UIEventListener.AddSliderOnValueChanged(m_AngleSlider.gameObject, null);
			UIEventListener.AddSliderOnValueChanged(m_GapWidthSlider.gameObject, null);
			UIEventListener.AddInputOnEndEdit(m_txtXAxis, null);
			UIEventListener.AddInputOnEndEdit(m_txtYAxis, null);
			UIEventListener.AddInputOnEndEdit(m_txtUScale, null);
			UIEventListener.AddInputOnEndEdit(m_txtVScale, null);
			UIEventListener.AddInputOnEndEdit(m_txtAngle, null);
			UIEventListener.AddInputOnEndEdit(m_txtGapWidth, null);
			UIEventListener.AddInputOnEndEdit(m_txtStyleWidth, null);
			UIEventListener.AddInputOnEndEdit(m_txtStyleLength, null);
			// The previous area's area label is removed before the new area becomes the selection.
			Area preArea = m_FloorTileEditModel.SelectedArea;
			if (null != preArea)
			{
				Sington<DescribeMgr.DescribeManager>.Instance().RemoveRoomDescribe(preArea);
			}
			m_FloorTileEditModel.SelectedArea = area;
			if (null != area.TileZone)
			{
				InitAlignment(area.TileLayoutData.Alignment);
			}
			else
			{
				InitAlignment(area.Alignment);
			}

			// Tile-zone areas read angle and offset from layout data, others from Angle, UOffset
			// and VOffset.
			if (null != area.TileZone)
			{
				m_AngleSlider.value = area.TileLayoutData.RotationAngle;
				m_XAxisSlider.value = area.TileLayoutData.Offset.x;
				m_YAxisSlider.value = area.TileLayoutData.Offset.y;
			}
			else
			{
				m_AngleSlider.value = area.Angle;
				m_XAxisSlider.value = area.UOffset;
				m_YAxisSlider.value = area.VOffset;
			}

			string val = (m_AngleSlider.value).ToString("f0");
			m_txtAngle.GetComponent<InputField>().text = val;
			val = (m_XAxisSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			m_txtXAxis.GetComponent<InputField>().text = val;
			val = (m_YAxisSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			m_txtYAxis.GetComponent<InputField>().text = val;
			// U slider from VScale and V slider from UScale, matching the swap in the slider
			// handlers.
			m_UScaleSlider.value = area.VScale;
			val = (m_UScaleSlider.value).ToString("f2");
			m_txtUScale.GetComponent<InputField>().text = val;
			m_VScaleSlider.value = area.UScale;
			val = (m_VScaleSlider.value).ToString("f2");
			m_txtVScale.GetComponent<InputField>().text = val;

			UpdateStyleEditPanel(area);
			if (m_StyleSettingPanel.activeInHierarchy)
			{
				UpdateStyleSettingPanel(area);
			}

			ShowAndUpdateAreaRaisePanel();

			UIEventListener.AddSliderOnValueChanged(m_XAxisSlider.gameObject, OnXAxisSliderValueChanged);
			UIEventListener.AddSliderOnValueChanged(m_YAxisSlider.gameObject, OnYAxisSliderValueChanged);
			UIEventListener.AddSliderOnValueChanged(m_UScaleSlider.gameObject, OnUScaleSliderValueChanged);
			UIEventListener.AddSliderOnValueChanged(m_VScaleSlider.gameObject, OnVScaleSliderValueChanged);
			UIEventListener.AddSliderOnValueChanged(m_AngleSlider.gameObject, OnAngleSliderValueChanged);
			UIEventListener.AddSliderOnValueChanged(m_GapWidthSlider.gameObject, OnGapWidthSliderValueChanged);

			UIEventListener.AddInputOnEndEdit(m_txtXAxis, OnSetXAxisValue);
			UIEventListener.AddInputOnEndEdit(m_txtYAxis, OnSetYAxisValue);
			UIEventListener.AddInputOnEndEdit(m_txtUScale, OnSetUScaleValue);
			UIEventListener.AddInputOnEndEdit(m_txtVScale, OnSetVScaleValue);
			UIEventListener.AddInputOnEndEdit(m_txtAngle, OnSetAngleValue);
			UIEventListener.AddInputOnEndEdit(m_txtGapWidth, OnSetGapWidth);
			UIEventListener.AddInputOnEndEdit(m_txtStyleWidth, OnSetStyleWidthValue);
			UIEventListener.AddInputOnEndEdit(m_txtStyleLength, OnSetStyleLengthValue);

			// Shows the new area's label and recaptures the preview image if one is shown.
			OnRefreshDes(area);
			RefreshTileImage();
		}

		private void OnClickAreaSettingCloseBtn(GameObject obj)
		{
			HideAreaSetting();
			Sington<AreaOperation>.Instance().EndEdit();
		}

		private void HideAreaSetting()
		{
			// Clears everything tied to the selection: area label, raise panel, save and style
			// panels, AreaOperation lines, then the selection itself.
			Area area = m_FloorTileEditModel.SelectedArea;
			if (null != area)
			{
				Sington<DescribeMgr.DescribeManager>.Instance().RemoveRoomDescribe(area);
			}
			m_AreaEditPanel.SetActive(false);
			HideAreaRaisePanel();
			OnClickCloseStyleSaveBtn(null);
			CloseStyleSettingPanel();
			Sington<AreaOperation>.Instance().ClearLines();
			m_FloorTileEditModel.SelectedArea = null;
		}

		#region 样式设置
		private void OnClickStyleSettingBtn(GameObject obj)
		{
			if (!m_StyleSettingPanel.activeInHierarchy)
			{
				m_StyleSettingPanel.SetActive(true);
				UpdateStyleSettingPanel(m_FloorTileEditModel.SelectedArea);
			}
		}

		/// <summary>
		/// 隐藏样式设置面板，清除缓存数据
		/// </summary>
		void CloseStyleSettingPanel()
		{
			// Resetting m_bLPress means a press started inside the panel does not continue as a
			// drag.
			m_bLPress = false;
			m_tileStyleSettingTempData = null;
			HideStyleSettingPanel();
			if (m_bShowTileRawImg)
			{
				HideTileRawImg();
			}
		}

		/// <summary>
		/// 判断当前样式是否发生改变
		/// </summary>
		bool IsTileStyleDataChanged()
		{
			// Returns false when there is no area or snapshot; otherwise returns false only when
			// scales match and the material lists match entry by entry, and true in every other
			// case.
			Area area = m_FloorTileEditModel.SelectedArea;
			if (area != null && m_tileStyleSettingTempData!=null)
			{
				if (area.GetOwner<Area>() != null)
				{
					// Wave-line areas compare the wave lines' scales and material id list with the
					// snapshot.
					WaveLines wavelines = Sington<AreaOperation>.Instance().GetTile(area).WaveLines;
					if (wavelines.XScale == m_tileStyleSettingTempData.TileData.XScale
						&& wavelines.YScale == m_tileStyleSettingTempData.TileData.YScale)
					{
						List<string> matids = wavelines.GetMatIdList();
						if (matids.Count == m_tileStyleSettingTempData.LstMatId.Count)
						{
							for (int i = 0; i < matids.Count; i++)
							{
								if (!matids[i].Equals(m_tileStyleSettingTempData.LstMatId[i]))
								{
									return true;
								}
							}
							return false;
						}
					}
				}
				else if (area.TileZone != null)
				{
					// Tile-zone areas compare scales and each material's Guid in order.
					if (area.TileData.XScale == m_tileStyleSettingTempData.TileData.XScale
						&& area.TileData.YScale == m_tileStyleSettingTempData.TileData.YScale)
					{
						List<MatData.MatInfo> lst = m_tileStyleSettingTempData.MatData.MatInfos;
						List<MatData.MatInfo> lst2 = area.TileData.MatData.MatInfos;
						if (lst.Count == lst2.Count)
						{
							for (int i = 0; i < lst.Count; i++)
							{
								if (!lst[i].Guid.Equals(lst2[i].Guid))
								{
									return true;
								}
							}
							return false;
						}
					}
				}
				return true;
			}
			return false;
		}

		private void OnClickCloseStyleSettingBtn(GameObject obj)
		{
			if (IsTileStyleDataChanged())
			{
				// Asks before closing only when something changed since the panel opened.
				Sington<UIHelper>.Instance().ShowMessageBox("提示", "当前样式发生改变，是否保存？", MessageBoxStyle.MB_YESNO, OnConfirmStyleSettingSave, false);
			}
			else
			{
				CloseStyleSettingPanel();
			}
		}

		private void OnConfirmStyleSettingSave(GameObject obj)
		{
			Sington<UIHelper>.Instance().HideMessageBox();
			switch (obj.name)
			{
				// No restores the snapshot; Yes keeps the edits. The panel closes either way.
				case "NoBtn":
					RecoverTileStyleSettingData();  //点击X按钮的时候要还原铺砖尺寸,点击OK按钮的时候不会还原尺寸
					break;
				case "YesBtn":
					break;
			}
			CloseStyleSettingPanel();
		}

		/// <summary>
		/// 还原样式设置时的数据
		/// </summary>
		void RecoverTileStyleSettingData()
		{
			// Wave lines are rebuilt with the snapshot's width, materials and initial sizes, then
			// their length is restored; tile zones get their scales back and materials reapplied
			// by index.
			Area area = m_FloorTileEditModel.SelectedArea;
			if (area.GetOwner<Area>() != null)
			{
				TileArea tileArea = Sington<AreaOperation>.Instance().GetTile(area);
				PaveStyle style = tileArea.WaveLines.PaveStyle;
				Sington<AreaOperation>.Instance().CreateWaveLines(tileArea, style,
					m_tileStyleSettingTempData.TileData.YScale, m_tileStyleSettingTempData.LstMatId,
					m_tileStyleSettingTempData.TileData.InitWidth, m_tileStyleSettingTempData.TileData.InitLength);
				tileArea.WaveLines.XScale = m_tileStyleSettingTempData.TileData.XScale;
			}
			else if (area.TileZone != null)
			{
				TileZone tileZone = area.TileZone;
				tileZone.TileData.XScale = m_tileStyleSettingTempData.TileData.XScale;
				tileZone.TileData.YScale = m_tileStyleSettingTempData.TileData.YScale;
				List<MatData.MatInfo> matInfos = m_tileStyleSettingTempData.MatData.MatInfos;
				for (int i = 0; i < matInfos.Count; i++)
				{
					area.ChangeTileMaterial(new EmMaterial(matInfos[i].Guid), i);
				}
			}
		}

		private void OnSetStyleWidthValue(string strValue)
		{
			// The width field maps to YScale and is in millimeters; exceptions are logged and
			// reported instead of thrown to the UI.
			try {
				Area area = m_FloorTileEditModel.SelectedArea;
				if (area == null)
					return;

				float fTemp = 0;
				TileZone tileZone = null;
				if (area.GetOwner<Area>() != null)
				{
					TileArea tileArea = Sington<AreaOperation>.Instance().GetTile(area);
					WaveLines wavelines = tileArea.WaveLines;
					// For wave lines the width must be at least 10 and below the current length
					// XScale times 1000; with XScale 0.6, 599 is accepted and 600 rejected.
					if (!float.TryParse(strValue, out fTemp) || fTemp >= wavelines.XScale * 1000 || fTemp < 10)
					{
						m_txtStyleWidth.GetComponent<InputField>().text = (wavelines.YScale * 1000).ToString("f0");
						Sington<UIHelper>.Instance().LogMessage("输入数值范围为10mm-" + (int)(wavelines.XScale * 1000) + "mm！", MessageColor.Black);
					}
					else
					{
						List<string> matids = wavelines.GetMatIdList();
						PaveStyle style = wavelines.PaveStyle;
						// The wave lines are rebuilt with the new width, replacing their areas, so
						// the first new area is edited and selected again.
						Sington<AreaOperation>.Instance().CreateWaveLines(tileArea, style, fTemp / 1000, matids, wavelines.TileData.InitWidth, wavelines.TileData.InitLength);
						if (wavelines.Exist)
						{
							area = wavelines.GetAreas()[0];
							Sington<AreaOperation>.Instance().BeginEdit(area);
							UpdateAreaSetting(area);
							InitSpecToggleState((wavelines.XScale * 1000).ToString("f0"), (wavelines.YScale * 1000).ToString("f0"));
							TileStyleSizeChanged(wavelines.XScale, wavelines.YScale);
							Sington<AreaOperation>.Instance().IsDirty = true;
						}
					}
					return;
				}

				tileZone = m_FloorTileEditModel.SelectedArea.TileZone;
				if (tileZone == null)
					return;

				// Tile zones accept widths of 80 to 2000 mm: "600" stores YScale 0.6.
				if (!float.TryParse(strValue, out fTemp) || fTemp > 2000 || fTemp < 80)
				{
					m_txtStyleWidth.GetComponent<InputField>().text = (tileZone.TileData.YScale * 1000).ToString("f0");
					Sington<UIHelper>.Instance().LogMessage("输入数值范围为80mm-2000mm！", MessageColor.Black);
				}
				else
				{
					tileZone.TileData.YScale = (fTemp / 1000);
					m_FloorTileEditModel.SelectedArea.RefreshTileZone();
					TileStyleSizeChanged(tileZone.TileData.XScale, tileZone.TileData.YScale);
					InitSpecToggleState((tileZone.TileData.XScale * 1000).ToString("f0"), strValue);
					Sington<AreaOperation>.Instance().IsDirty = true;
				}
			}
			catch (Exception ex) {
				Sington<UIHelper>.Instance().LogMessage("宽度设置出现异常！", MessageColor.Black);
				global::Logger.Info(ex.Message + "  :  " + ex.StackTrace);
			}
		}

		/// <summary>
		/// Rebuilds wave lines from a floor material item, using its width for both the wave-line
		/// width and the initial width, then reselects the first resulting area.
		/// </summary>
		public void RecreateWavelines(TileArea tileArea, FloorMatItem matItem)
		{
			WaveLines wavelines = tileArea.WaveLines;
			List<string> matids = wavelines.GetMatIdList();
			PaveStyle style = wavelines.PaveStyle;
			Sington<AreaOperation>.Instance().CreateWaveLines(tileArea, style, matItem.Width, matids, matItem.Width, matItem.Length);
			if (wavelines.Exist)
			{
				Area area = wavelines.GetAreas()[0];
				Sington<AreaOperation>.Instance().BeginEdit(area);
				UpdateAreaSetting(area);
				TileStyleSizeChanged(wavelines.XScale, wavelines.YScale);
				Sington<AreaOperation>.Instance().IsDirty = true;
			}
		}

		private void OnSetStyleLengthValue(string strValue)
		{
			// The length field maps to XScale in millimeters; wave lines accept 10 to 2000 and
			// only change XScale without a rebuild, while tile zones accept 80 to 2000.
			Area area = m_FloorTileEditModel.SelectedArea;
			if (area == null)
				return;

			float fTemp = 0;
			TileZone tileZone = null;
			if (area.GetOwner<Area>() != null)
			{
				WaveLines wavelines = Sington<AreaOperation>.Instance().GetTile(area).WaveLines;
				if (!float.TryParse(strValue, out fTemp) || fTemp > 2000 || fTemp < 10)
				{
					m_txtStyleLength.GetComponent<InputField>().text = (wavelines.XScale * 1000).ToString("f0");
					Sington<UIHelper>.Instance().LogMessage("输入数值范围为10mm-2000mm！", MessageColor.Black);
				}
				else
				{
					wavelines.XScale = (fTemp / 1000);
					TileStyleSizeChanged(wavelines.XScale, wavelines.YScale);
					InitSpecToggleState(strValue, (wavelines.YScale * 1000).ToString("f0"));
					Sington<AreaOperation>.Instance().IsDirty = true;
				}
				return;
			}

			tileZone = m_FloorTileEditModel.SelectedArea.TileZone;
			if (tileZone == null)
				return;

			if (!float.TryParse(strValue, out fTemp) || fTemp > 2000 || fTemp < 80)
			{
				m_txtStyleLength.GetComponent<InputField>().text = (tileZone.TileData.XScale * 1000).ToString("f0");
				Sington<UIHelper>.Instance().LogMessage("输入数值范围为80mm-2000mm！", MessageColor.Black);
			}
			else
			{
				tileZone.TileData.XScale = (fTemp / 1000);
				m_FloorTileEditModel.SelectedArea.RefreshTileZone();
				TileStyleSizeChanged(tileZone.TileData.XScale, tileZone.TileData.YScale);
				InitSpecToggleState(strValue, (tileZone.TileData.YScale * 1000).ToString("f0"));
				Sington<AreaOperation>.Instance().IsDirty = true;
			}
		}

		//上传样式

		private void OnClickStyleSaveBtn(GameObject obj)
		{
			// The preview image is captured by coroutine after the frame renders; the size text
			// and dropdowns are filled now.
			StartCoroutine(ShowTileImage());
			UpdateStyleSavePanel(m_FloorTileEditModel.SelectedArea);
			m_StyleSavePanel.SetActive(true);
		}

		private void OnClickCloseStyleSaveBtn(GameObject obj)
		{
			HideTileRawImg();
			m_StyleSavePanel.SetActive(false);
		}

		private void OnClickConfirmStyleSaveBtn(GameObject obj)
		{
			// Brand and style ids are looked up from the captions; the placeholder captions set by
			// InitTileStyleSaveOption give no id, and the upload stops with a prompt.
			string brandName = m_DropDownBrand.GetComponent<Dropdown>().captionText.text;
			string brandId = m_FloorTileEditModel.GetBrandId(brandName);
			string styleName = m_DropDownStyle.GetComponent<Dropdown>().captionText.text;
			string styleId = m_FloorTileEditModel.GetStyleId(styleName);
			if (string.IsNullOrEmpty(brandId))
			{
				Sington<UIHelper>.Instance().ShowMessageBox("提示", "请选择品牌！", MessageBoxStyle.MB_OK);
				return;
			}
			if (string.IsNullOrEmpty(styleId))
			{
				Sington<UIHelper>.Instance().ShowMessageBox("提示", "请选择样式！", MessageBoxStyle.MB_OK);
				return;
			}
			string title = m_txtTileStyleTitle.GetComponent<InputField>().text;
			if (title == "")
			{
				title = "未命名的样式";
			}

			Area area = m_FloorTileEditModel.SelectedArea;
			TileData info = null;
			string style = "";
			// For wave lines the wave lines' material data is assigned into their TileData before
			// it is serialized into Ext.
			if (area.GetOwner<Area>() != null)
			{
				WaveLines wavelines = Sington<AreaOperation>.Instance().GetTile(area).WaveLines;
				info = wavelines.TileData;
				info.MatData = wavelines.GetMatData();
				style = Sington<AreaOperation>.Instance().GetTile(area).WaveLines.PaveStyle.ToString();
			}
			else
			{
				info = area.TileData;
				style = Sington<AreaOperation>.Instance().GetTile(m_FloorTileEditModel.SelectedArea).PaveStyle.ToString();
			}
			TileStyleInfo tileInfo = new TileStyleInfo();
			tileInfo.Title = title;
			tileInfo.BrandId = brandId;
			tileInfo.StyleId = styleId;
			tileInfo.TileType = style;
			// Width and Height take XScale and YScale in meters.
			tileInfo.Width = info.XScale;
			tileInfo.Height = info.YScale;
			tileInfo.Ext = info.Serialize();
			StartCoroutine(UploadTileStyle(tileInfo));
		}

		private void RegistSpecToggles(GameObject tglsPanel)
		{
			Toggle[] toggles = tglsPanel.GetComponentsInChildren<Toggle>();
			foreach (Toggle tgl in toggles)
			{
				UIEventListener.Get(tgl.gameObject).onClick = OnClickSpecToggle;
			}
		}

		private void OnClickSpecToggle(GameObject obj)
		{
			// Toggle objects are named "length*width" in millimeters; selecting one fills both
			// fields and applies width before length.
			string[] size = obj.name.Split('*');
			Toggle tgl = obj.GetComponent<Toggle>();
			if (tgl != null && tgl.isOn)
			{
				m_txtStyleLength.GetComponent<InputField>().text = size[0];
				m_txtStyleWidth.GetComponent<InputField>().text = size[1];
				OnSetStyleWidthValue(size[1]);
				OnSetStyleLengthValue(size[0]);
			}
		}

		/// <summary>
		/// Shows the toggle set for the area kind and turns on only the toggle whose name matches
		/// both sizes as text.
		/// </summary>
		private void InitSpecToggleState(string length, string width)
		{
			GameObject tileToggleGroup = null;
			Area area = m_FloorTileEditModel.SelectedArea;
			if (area.GetOwner<Area>() != null)
			{
				tileToggleGroup = m_WaveLineSpecSpecTogglesPanel;
				m_WaveLineSpecSpecTogglesPanel.SetActive(true);
				m_TileSpecTogglesPanel.SetActive(false);
			}
			else if (area.TileZone != null)
			{
				tileToggleGroup = m_TileSpecTogglesPanel;
				m_TileSpecTogglesPanel.SetActive(true);
				m_WaveLineSpecSpecTogglesPanel.SetActive(false);
			}
			if (tileToggleGroup != null)
			{
				Toggle[] toggles = tileToggleGroup.GetComponentsInChildren<Toggle>();
				for (int i = 0; i < toggles.Length; i++)
				{
					string[] size = toggles[i].gameObject.name.Split('*');
					toggles[i].isOn = length.Equals(size[0]) && width.Equals(size[1]);
				}
			}
		}

		private void OnClickStyleSettingOKBtn(GameObject obj)
		{
			CloseStyleSettingPanel();
		}
		#endregion


		public void ShowAndUpdateAreaRaisePanel()
		{
			// Only runs while the raise toggle is on; the end-edit listener is detached while the
			// text is set and then reattached.
			if (m_FloorTileEditModel.SelectedArea == null || !ShowRaise)
				return;

			UIEventListener.AddInputOnEndEdit(m_txtAreaRaise, null);

			TileZone zone = m_FloorTileEditModel.SelectedArea.TileZone;
			if (zone != null)
			{
				m_txtAreaRaise.GetComponent<InputField>().text = (zone.TileData.SideData.Height * 1000).ToString("f0");
			}
			else
			{
				m_txtAreaRaise.GetComponent<InputField>().text = (m_FloorTileEditModel.SelectedArea.Thinkness * 1000).ToString("f0");
			}
			m_AreaRaisePanel.SetActive(true);

			UIEventListener.AddInputOnEndEdit(m_txtAreaRaise, OnSetAreaRaiseValue);
		}

		/// <summary>
		/// The panel follows the top-right corner: CalculatePosition picks one from each contour,
		/// then one among those, which is moved 30 px right and 30 px down and divided by the
		/// canvas scale factor to get anchored units.
		/// </summary>
		void ResetRaisePanelPosition()
		{
			if (!m_AreaRaisePanel.activeInHierarchy)
				return;

			Area selectArea = m_FloorTileEditModel.SelectedArea;
			if (selectArea == null)
				return;
			VertexList[] matTmp = selectArea.GetInnerPolygon().Contour;
			List<Vertex> lstPoints = new List<Vertex>();
			if (matTmp == null)
				return;

			for (int i = 0; i < matTmp.Length; i++)
			{
				lstPoints.Add(CalculatePosition(matTmp[i].arrVertex));
			}

			Vector2 tmp = MeterToScreen(CalculatePosition(lstPoints).ToVector2()) + new Vector2(30, -30);
			float s1 = 1 / GetComponentInParent<Canvas>().scaleFactor;
			(m_AreaRaisePanel.transform as RectTransform).anchoredPosition = tmp * s1;
		}

		private void HideAreaRaisePanel()
		{
			m_AreaRaisePanel.SetActive(false);
		}
	#endregion

		#region 设计器交互
		public override bool OnLButtonDown(Vector3 pos)
		{
			// Presses during an image drag move or a right press are refused; presses over an open
			// panel return false so the panel handles them.
			if (m_bIsDragMove || m_bRPress)
			{
				return false;
			}

			if (m_AreaSettingPanel.gameObject.activeInHierarchy && ViewPresenter.ScreenPointTest(m_AreaSettingPanel, pos))
			{
				return false;
			}

			if (m_StyleSettingPanel.activeInHierarchy && ViewPresenter.ScreenPointTest(m_StyleSettingPanel.GetComponent<RectTransform>(), pos))
			{
				return false;
			}

			if (m_StyleSavePanel.activeInHierarchy && ViewPresenter.ScreenPointTest(m_StyleSavePanel.GetComponent<RectTransform>(), pos))
			{
				return false;
			}

			if (m_AreaRaisePanel.activeInHierarchy && ViewPresenter.ScreenPointTest(m_AreaRaisePanel.GetComponent<RectTransform>(), pos))
			{
				return false;
			}
			// Press position and current center are saved for DragCanvas.
			m_bLPress = true;
			m_vLClick = (Vector2)pos;

			m_vCanvasCenter = m_FloorTileEditModel.GetCenter();

			if (Sington<AreaOperation>.Instance().IsNew())
			{
				return true;
			}

			// While editing, IsHoverOnArea with bJudgeEdit true returns false, so a press that
			// misses the edited lines and corners ends the edit; the second call, after EndEdit,
			// can then pick another area with the same click.
			if (Sington<AreaOperation>.Instance().IsEdit()
				&& !IsHoverOnAreaBorder(pos)
				&& !IsHoverOnAreaCorner(pos)
				&& !IsHoverOnArea(pos, true))
			{
				Sington<AreaOperation>.Instance().EndEdit();
				if (IsHoverOnArea(pos, true))
				{
					m_eDragMode = DragMode.Area;
				}
			}

			// The mode chosen by Tick decides the action: corner or border drags start only for
			// areas that are not the main tile, an area hit selects it, and anything else clears
			// the selection.
			if (DragMode.AreaCorner == m_eDragMode)
			{
				if (IsAreaCanDrag(m_FloorTileEditModel.SelectedArea))
				{
					Sington<AreaOperation>.Instance().BeginDragPoint(m_FloorTileEditModel.HoverPoint, OnFinishAreaDraw);
				}
			}
			else if (DragMode.AreaBorder == m_eDragMode)
			{
				if (IsAreaCanDrag(m_FloorTileEditModel.SelectedArea))
				{
					Sington<AreaOperation>.Instance().BeginDragLine(m_FloorTileEditModel.HoverAreaLinePoint, m_FloorTileEditModel.HoverAreaLine.GetSegment(), OnFinishAreaDraw);
				}
			}
			else if (DragMode.Area == m_eDragMode)
			{
				Area area = m_FloorTileEditModel.HoverArea;
				if (null != area)
				{
					Sington<AreaOperation>.Instance().BeginEdit(area);
					ShowAreaSetting(area);
				}
				else
				{
					HideAreaSetting();
				}
			}
			else if (DragMode.Canvas == m_eDragMode)
			{
				HideAreaSetting();
			}
			else
			{
				HideAreaSetting();
			}
			// Freezes hover checks and the drag mode until the button is released.
			m_bCheckHover = false;
			return true;
		}

		public override bool OnLButtonUp(Vector3 pos)
		{
			m_bLPress = false;

			if (m_bIsDragMove)
			{
				return true;
			}

			if (m_bRPress)
			{
				return true;
			}

			Vector2 vPos = (Vector2)pos;
			// A drag is finished when a new area is being drawn, or when a corner or border drag
			// moved more than m_fMoveTolerance pixels; a smaller movement counts as a click.
			if (Sington<AreaOperation>.Instance().IsNew()
				|| ((DragMode.AreaBorder == m_eDragMode || DragMode.AreaCorner == m_eDragMode)
				&& Sington<AreaOperation>.Instance().IsOperating()
				&& !CGMath.IsZeroVector2(m_vLClick - vPos, m_fMoveTolerance)))
			{
				Sington<AreaOperation>.Instance().FinishDragging();
			}

			m_bCheckHover = true;
			return true;
		}

		public override bool OnRButtonDown(Vector3 pos)
		{
			if (m_bIsDragMove)
			{
				return true;
			}
			if (this.m_AreaSettingPanel.gameObject.activeSelf && ViewPresenter.ScreenPointTest(m_AreaSettingPanel, pos))
			{
				return true;
			}
			// A right press is ignored while the left or middle button is held.
			if (m_bLPress || m_bMiddlePressed)
			{
				return true;
			}
			m_bRPress = true;
			return true;
		}

		public override bool OnRButtonUp(Vector3 pos)
		{
			this.m_bRPress = false;

			if (m_bIsDragMove)
			{
				return true;
			}
			if (this.m_AreaSettingPanel.gameObject.activeSelf && ViewPresenter.ScreenPointTest(m_AreaSettingPanel, pos))
			{
				return true;
			}
			if (m_bLPress || m_bMiddlePressed)
			{
				return true;
			}

			// Right release first cancels a running operation and restores capture once none is
			// left; otherwise over an area it opens the context menu, titled by whether the area
			// is owned by another area.
			if (Sington<AreaOperation>.Instance().IsOperating())
			{
				Sington<AreaOperation>.Instance().EndOperation();
				if (!Sington<AreaOperation>.Instance().IsOperating())
				{
					EnableCapture(true);
				}
				HideAreaSetting();
			}
			else if (IsHoverOnArea(pos, true))
			{
				Area area = m_FloorTileEditModel.HoverArea;
				RightMenuParamter para = new RightMenuParamter();
				para.userData = area;
				string name1 = area.GetOwner<Area>() == null ? "地板" : "波打线";
				Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.FileTile, para, name1);
			}
			return true;
		}

		public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
		{
			Vector2 vPos = (Vector2)pos;
			// The meter position is kept before the early returns so the snap guides use the
			// latest point.
			m_vMeterPosOnMouseMove = ScreenToMeter(vPos);
			m_bAbsorbPoint = false;
			if (m_bIsDragMove)
			{
				return true;
			}

			if (this.m_bRPress)
			{
				return true;
			}

			if (m_bMiddlePressed)
			{
				DragCanvas(vPos);
				return true;
			}

			// In new-area mode or while dragging an edited area, AreaOperation.Update may snap the
			// point and set m_bAbsorbPoint; a plain left drag pans the view.
			if (Sington<AreaOperation>.Instance().IsNew())
			{
				Sington<AreaOperation>.Instance().Update(ref m_vMeterPosOnMouseMove, ref m_bAbsorbPoint);
			}
			else if (Sington<AreaOperation>.Instance().IsEdit() && m_bLPress)
			{
				Sington<AreaOperation>.Instance().Update(ref m_vMeterPosOnMouseMove, ref m_bAbsorbPoint);
			}
			else if (m_bLPress)
			{
				ProcessDrag(vPos);
			}
			return true;
		}

		public override bool OnMouseScroll(float delta)
		{
			if (m_bMiddlePressed)
			{
				return false;
			}
			// Pixel scale times 100 is limited to 50..300: at 0.5 zooming out stops, at 3.0
			// zooming in stops; each step changes it by delta times 0.8.
			float pixelScale = m_FloorTileEditModel.GetPixelScale() * 100;
			if ((pixelScale <= 50 && delta < 0) || (pixelScale >= 300 && delta > 0))
			{
				return false;
			}
			m_FloorTileEditModel.ScalePixel(delta * 0.8f);
			RefreshLengthView();
			return true;
		}

		/// <summary>
		/// Length input and label views are refreshed when visible so they follow zoom and pan.
		/// </summary>
		private void RefreshLengthView()
		{
			LengthInputView inputView = Sington<UIController>.Instance().GetView<LengthInputView>();
			if (inputView.IsVisible())
				inputView.Refresh();

			LengthLabelView labelView = Sington<UIController>.Instance().GetView<LengthLabelView>();
			if (labelView.IsVisible())
				labelView.RefreshAllLengthLabel();
		}

		public override bool OnMButtonDown(Vector3 pos)
		{
			m_bMiddlePressed = true;
			m_vMClick = (Vector2)pos;
			m_vCanvasCenter = m_FloorTileEditModel.GetCenter();
			return true;
		}

		public override bool OnMButtonUp(Vector3 pos)
		{
			m_bMiddlePressed = false;
			return true;
		}

		public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
		{
			// Delete removes the selected area after closing its settings; Ctrl+Z and Ctrl+Y undo
			// and redo under the same button guards.
			if (KeyCode.Delete == key)
			{
				if (m_FloorTileEditModel.SelectedArea != null)
				{
					Area area = m_FloorTileEditModel.SelectedArea;
					HideAreaSetting();
					Sington<AreaOperation>.Instance().DeleteArea(area);
				}
			}
			else if (PressedKey.PK_LeftCtrl == eKeyStat || PressedKey.PK_RightCtrl == eKeyStat)
			{
                if (KeyCode.Z == key)
                {
                    this.Undo();
                }
                else if (KeyCode.Y == key)
                {
                    this.Redo();
                }
			}
			return true;
		}
		#endregion
		#region 图层绘制
		/// <summary>
		/// Doors and windows of every wall of the room, each listed once even when found through
		/// two walls.
		/// </summary>
		List<WinDoorBase> GetDrawWindoors(Room room)
		{
			List<Wall> walls = room.GetWalls();
			List<WinDoorBase> windoors = new List<WinDoorBase>();
			for (int i = 0; i < walls.Count; i++)
			{
				List<WinDoorBase> lstWinDoor = GetWindoorsForWall(walls[i]);
				for (int j = 0; j < lstWinDoor.Count; j++)
				{
					windoors.ListAddUnique(lstWinDoor[j]);
				}
			}
			return windoors;
		}

		List<WinDoorBase> GetWindoorsForWall(Wall wall)
		{
			return m_Floor.GetWinDoors(wall);
		}

		void AdjustToScreenCenter()
		{
			float fWidth = Screen.width;
			float fHeight = Screen.height;

			// Target center in pixels: for 1920x1080 it is (1037, 514); the room's inner box is
			// fitted with 3 m extra and its center moved there.
			Vector2 vContentCenter = new Vector2((int)(fWidth / 1.85f), (int)(fHeight / 2.1f));

			float fExtent = 3;
			Rect rc = m_FloorTileEditModel.SelectedRoom.GetInnerBox();
			SetScaleSize(rc, fWidth, fHeight, fExtent);

			Vector2 vScreenContentCenter = MeterToScreen(rc.center);
			Vector2 vDelta = vContentCenter - vScreenContentCenter;

			m_FloorTileEditModel.SetCenter(m_FloorTileEditModel.GetCenter() + vDelta);
		}

		/// <summary>
		/// Meters to screen: mirror Y, scale by pixels-per-meter, add the center. With 100 px/m and
		/// center (500,400), (1,2) becomes (600,200); ScreenToMeter reverses the steps.
		/// </summary>
		public Vector2 MeterToScreen(Vector2 ptInOpLayer)
		{
			ptInOpLayer.y = -ptInOpLayer.y; // Y轴镜像
			ptInOpLayer *= m_FloorTileEditModel.GetPixelPerMeter();
			return ptInOpLayer + m_FloorTileEditModel.GetCenter();
		}

		public Vector2 ScreenToMeter(Vector2 ptInScreen)
		{
			Vector2 ptSegLogical = ptInScreen - m_FloorTileEditModel.GetCenter();
			ptSegLogical.y = -ptSegLogical.y;	// Y轴镜像
			ptSegLogical /= m_FloorTileEditModel.GetPixelPerMeter();

			return ptSegLogical;
		}

		void DrawRoom()
		{
			Room room = m_FloorTileEditModel.SelectedRoom;
			Tristrip tristrip = room.GetDrawData();
			if (tristrip != null)
				DrawMeterTristri(tristrip, room.UvBase, room.HSFloorMaterial.material, MeterToScreen, Vector3.forward, default(Quaternion), default(Vector2));
		}
		void DrawWalls()
		{
			for (int i = 0; i < m_walls.Count; i++)
			{
				Wall wall = m_walls[i];
				Tristrip tristrip = wall.GetDrawData();
				// Main walls are filled black and special walls white, the rest gray; wall lines
				// are drawn over the fill.
				Color clor = m_cNormalWallColor;
				if (wall.IsMain())
				{
					clor = m_cMainWallColor;
				}
				else if (wall.IsSpecial())
				{
					clor = m_cSpecialWallColor;
				}
				DrawMeterTristri(tristrip, clor);

				List<Segment2D> wallLineList = wall.GetDrawLines();
				List<ColorSegment2D> colorWallLineList = new List<ColorSegment2D>();
				for (int j = 0; j < wallLineList.Count; j++)
				{
					ColorSegment2D line = new ColorSegment2D(wallLineList[j], m_cWallLineColor);
					line.m_vStart = MeterToScreen(line.m_vStart);
					line.m_vEnd = MeterToScreen(line.m_vEnd);
					colorWallLineList.Add(line);
				}

				GLDraw.DrawLine2Ds(colorWallLineList.ToArray());
			}
		}

		void DrawCrossHair()
		{
			// A 32x32 cursor-texture quad centered on the mouse, drawn while a new area is being
			// drawn.
			Vector2 v = Input.mousePosition;
			Vector2 mousePos = new Vector2(v.x, v.y);
			Vector2 v1 = new Vector2(mousePos.x - 16, mousePos.y + 16);
			Vector2 v2 = new Vector2(mousePos.x + 16, mousePos.y + 16);
			Vector2 v3 = new Vector2(mousePos.x - 16, mousePos.y - 16);
			Vector2 v4 = new Vector2(mousePos.x + 16, mousePos.y - 16);
			Vector2 uv1 = new Vector2(0, 0);
			Vector2 uv2 = new Vector2(0, 1);
			Vector2 uv3 = new Vector2(1, 1);
			Vector2 uv4 = new Vector2(1, 0);
			Texture2D tex = Sington<CursorManager>.Instance().GetCursorTexture(CursorType.Crosshair);

			List<Vector2> vList = new List<Vector2>();
			vList.Add(v3);
			vList.Add(v1);
			vList.Add(v2);
			vList.Add(v4);
			List<Vector2> uvList = new List<Vector2>();
			uvList.Add(uv1);
			uvList.Add(uv2);
			uvList.Add(uv3);
			uvList.Add(uv4);
			GLDraw.DrawQuad2D(vList, uvList, tex);
		}

		void DrawWinDoors()
		{
			for (int i = 0; i < m_windoors.Count; i++)
			{
				// Doors and windows without drag info or a quad are skipped.
				Drag2DInfo info = m_windoors[i].GetDragInfo();
				if (null != info)
				{
					Quad2D quad = info.GetDrawQuad();
					if (null != quad)
					{
						List<Vector2> vertexs = null;
						List<Vector2> uvs = null;
						quad.GetRenderData(out vertexs, out uvs, MeterToScreen);
						Texture2D tex2D = info.GetImage();
						GLDraw.DrawQuad2D(vertexs, uvs, tex2D);
					}
				}
			}
		}

		public void DrawTiles(TileZone zone, Func<Vector2, Vector2> toScreenFunc = null)
		{
			List<Tile> tiles = zone.Tiles;
			List<EmMaterial> mats = zone.TileData.MatData.GetMaterials();
			Func<Vector2, Vector2> drawFunc = toScreenFunc ?? new Func<Vector2, Vector2>(MeterToScreen);
			bool mapLoading = false;
			//加载材质
			for (int i = 0; i < mats.Count; i++)
			{
				EmMaterial emMat = mats[i];
				if (emMat.IsEmpty() && emMat.CurrentState < EmMaterial.LoadState.DwnInfo)
				{
					Sington<MaterialManager>.Instance().AsyncLoadMaterial(emMat, SingtonWithComponent<SystemManager>.Instance());
					mapLoading = true;
				}
			}
			if (mapLoading)
			{
				return;
			}

			Color gapColor = default(Color);
			if (zone.TileData.GapData != null)
			{
				gapColor = zone.TileData.GapData.Color;
			}
			if (tiles != null)
			{
				for (int i = 0; i < tiles.Count; i++)
				{
					List<TileCompose> composes = tiles[i].TileComposes;
					for (int j = 0; j < composes.Count; j++)
					{
						Tristrip tristrip = composes[j].GetDrawData();
						int matIdx = composes[j].MatIdx;
						// Tiles whose material index is past the material list are skipped.
						if (matIdx <= mats.Count - 1)
						{
							Material mat = mats[matIdx].material;
							if (mat != null)
							{
								for (int k = 0; k < tristrip.NofStrips; k++)
								{
									DrawMeterTristriNoBSP(tristrip.Strip[k], mat, composes[j].TwoDUVs[k], drawFunc);
								}
							}
						}
					}

					// Gaps are filled with the zone's gap color, yet only when their material
					// index resolves to a loaded material.
					List<TileGap> gaps = tiles[i].TileGaps;
					for (int j = 0; j < gaps.Count; j++)
					{
						Tristrip tristrip = gaps[j].GetDrawData();
						int matIdx = gaps[j].MatIdx;
						if (matIdx <= mats.Count - 1)
						{
							Material mat = mats[matIdx].material;
							if (mat != null)
							{
								DrawMeterTristri(tristrip, gapColor, drawFunc);
							}
						}
					}
				}
			}
		}

		public void DrawAreaMats(Area area, Func<Vector2, Vector2> toScreenFunc = null)
		{
			if (toScreenFunc == null)
			{
				toScreenFunc = MeterToScreen;
			}
			// ResetAreaInfo receives the screen converter before the draw data and UV settings are
			// read.
			area.ResetAreaInfo(toScreenFunc);
			Tristrip tristrip = area.GetDrawData();
			if (tristrip != null)
			{
				Vector2 uvBase = new Vector2(area.UvBase.x, area.UvBase.y);
				DrawMeterTristri(tristrip, uvBase, area.AreaMaterial.material, toScreenFunc, area.V, area.UvRotateQua, new Vector2(area.UScale, area.VScale));
			}
		}

		private void DrawAreas()
		{
			// Areas are drawn in creation order so later areas cover earlier ones; each gets a
			// white outline.
			List<Area> areas = m_FloorTileEditModel.SelectedRoom.GetAllAreaByCreateIndex();
			for (int i = 0; i < areas.Count; i++)
			{
				Area area = areas[i];
				area.ResetAreaInfo(MeterToScreen);
				if (area.TileZone != null)
				{
					DrawTiles(area.TileZone);
				}
				else
				{
					DrawAreaMats(area);
				}

				List<OperationVertex> vertexs = area.GetOperationVertexs();
				for (int j = 0; j < vertexs.Count - 1; j++)
				{
					GLDraw.DrawLine2D(MeterToScreen(vertexs[j].GetVector()), MeterToScreen(vertexs[j + 1].GetVector()), Color.white);
				}
			}
		}

		/// <summary>
		/// 在GUI上绘制瓷片信息
		/// </summary>
		private void DrawTileImgUI(RectTransform tran, Area area)
		{
			// Wave-line areas are prepared with their initial width; the preview is laid out at
			// the panel's screen position and width, so its points are drawn without a converter.
			Vector2 pos = tran.position;
			TileData tileData = null;
			MatData matData = null;
			if (area.GetOwner<Area>() != null)
			{
				WaveLines wl = Sington<AreaOperation>.Instance().GetTile(area).WaveLines;
				tileData = wl.TileData;
				matData = wl.GetMatData();
				Sington<TilePreviewOpe>.Instance().InitWavelineData(tileData, pos, tran.rect.width, wl.TileData.InitWidth);
			}
			else
			{
				tileData = area.TileData;
				matData = tileData.MatData;
				Sington<TilePreviewOpe>.Instance().InitData(tileData, pos, tran.rect.width);
			}
			
			DrawData[] drawDatas = Sington<TilePreviewOpe>.Instance().GetDrawDatas();
			List<EmMaterial> mats = matData.GetMaterials();
			bool mapLoading = false;
			//加载材质
			for (int i = 0; i < mats.Count; i++)
			{
				EmMaterial mat = mats[i];
				if (mat.IsEmpty() && mat.CurrentState < EmMaterial.LoadState.DwnInfo)
				{
					Sington<MaterialManager>.Instance().AsyncLoadMaterial(mat, SingtonWithComponent<SystemManager>.Instance());
					mapLoading = true;
				}
			}
			// Like DrawTiles, the preview waits until no material needs loading; only the first
			// strip of each draw item is drawn.
			if (mapLoading)
			{
				return;
			}
			for (int i = 0; i < drawDatas.Length; i++)
			{
				int idx = drawDatas[i].MatIdx;
				if (mats.Count > idx)
				{
					Material mat = mats[idx].material;
					if (mat != null && drawDatas[i].Tristrip.Strip.Length > 0)
					{
						DrawMeterTristriNoBSP(drawDatas[i].Tristrip.Strip[0], mat, drawDatas[i].UVs);
					}
				}
			}
		}

		/// <summary>
		/// The captured texture is shown in both the style setting and style save panels;
		/// OnRenderUI stops drawing the live preview while it is shown.
		/// </summary>
		void ShowTileRawImg(Texture tex)
		{
			m_TileTex = tex;
			Transform imgTran = m_StyleSettingImgTrans.GetChild(0);
			imgTran.GetComponentInChildren<RawImage>().texture = m_TileTex;
			imgTran.gameObject.SetActive(true);

			imgTran = m_StyleSaveImgTrans.GetChild(0);
			imgTran.GetComponentInChildren<RawImage>().texture = m_TileTex;
			imgTran.gameObject.SetActive(true);
			m_bShowTileRawImg = true;
		}

		void HideTileRawImg()
		{
			Transform imgTran = m_StyleSettingImgTrans.GetChild(0);
			imgTran.gameObject.SetActive(false);
			imgTran = m_StyleSaveImgTrans.GetChild(0);
			imgTran.gameObject.SetActive(false);
			m_bShowTileRawImg = false;
			// The captured texture is destroyed here, so each capture must be followed by a new
			// one before it is shown again.
			UnityEngine.Object.DestroyImmediate(m_TileTex);
		}

		private bool IsHoverOnAreaCorner(Vector2 vPos)
		{
			// Only draggable selected areas have corner hits; the first vertex within fPointRadius
			// meters becomes the hover point.
			Area area = m_FloorTileEditModel.SelectedArea;
			if (area != null && IsAreaCanDrag(area))
			{
				vPos = ScreenToMeter(vPos);
				var lstAllVertex = Sington<AreaOperation>.Instance().GetVertexList();

				for (int i = 0; i < lstAllVertex.Count; i++)
				{
					if (CGMath.VectorSize(vPos - lstAllVertex[i].GetVector()) < fPointRadius)
					{
						m_FloorTileEditModel.HoverPoint = lstAllVertex[i];
						return true;
					}
				}
			}
			return false;
		}

		private bool IsHoverOnAreaBorder(Vector2 vPos)
		{
			// Each edit line is tested against its own polygon outline; the first hit stores the
			// point and line for BeginDragLine.
			List<Line> allLine = Sington<AreaOperation>.Instance().GetLines();
			Vector2 vPosInScene = ScreenToMeter(vPos);
			for (int i = 0; i < allLine.Count; i++)
			{
				//一个Area的所有线都在一个遍历中
				Line line = allLine[i];
				var allPoints = line.GetPolygon().Contour[0].ToPoints().ToList();
				if (CGMath.IsPointInPolygonByScanline(vPosInScene, allPoints))
				{
					m_FloorTileEditModel.HoverAreaLinePoint = new OperationVertex(vPosInScene, false);
					m_FloorTileEditModel.HoverAreaLine = line;
					return true;
				}
			}

			return false;
		}

		public bool IsHoverOnArea(Vector2 vPos, bool bJudgeEdit = true)
		{
			// Returns false while editing when bJudgeEdit is true; otherwise scans areas from last
			// to first so the later area wins where areas overlap.
			if (bJudgeEdit && Sington<AreaOperation>.Instance().IsEdit())
			{
				return false;
			}

			Vector2 vPosInScene = ScreenToMeter(vPos);
			List<Area> allArea = m_FloorTileEditModel.SelectedRoom.GetAllArea();
			for (int i = allArea.Count - 1; i > -1; i--)
			{
				Area area = allArea[i];
				var allPoints = area.GetInnerPoints();
				if (CGMath.IsPointInPolygonByScanline(vPosInScene, allPoints))
				{
					m_FloorTileEditModel.HoverArea = area;
					return true;
				}
			}

			return false;
		}

		private bool IsHoverOnSelectedArea(Vector2 vPos)
		{
			if (m_FloorTileEditModel.SelectedArea == null)
			{
				return false;
			}

			Vector2 vPosInScene = ScreenToMeter(vPos);
			var allPoints = m_FloorTileEditModel.SelectedArea.GetInnerPolygon().Contour[0].ToPoints().ToList();
			if (CGMath.IsPointInPolygonByScanline(vPosInScene, allPoints))
			{
				return true;
			}
			return false;
		}

		private bool IsHoverOnCurrentRoom(Vector2 vPos)
		{
			Vector2 vPosInScene = ScreenToMeter(vPos);
			if (m_FloorTileEditModel.SelectedRoom.IsPointInRoomByScanLine(vPosInScene, false))
			{
				return true;
			}
			return false;
		}

		private bool IsAreaCanDrag(Area area)
		{
			if (area == null)
			{
				return false;
			}
			else
			{
				// The room's main tile area can be selected but its corners and borders cannot be
				// dragged.
				bool bCanAreaDrag = true;
				if (m_FloorTileEditModel.SelectedRoom.IsMainTile(area))
				{
					bCanAreaDrag = false;
				}

				return bCanAreaDrag;
			}
		}

		/// <summary>
		/// While set, mouse handlers ignore presses and moves.
		/// </summary>
		public void BeginDragMoveImg()
		{
			m_bIsDragMove = true;
		}

		public void EndDragMoveImg()
		{
			m_bIsDragMove = false;
		}

		private void DrawMeterTristri(Tristrip tristrip, Color clor, Func<Vector2, Vector2> toScreenFunc)
		{
			for (int i = 0; i < tristrip.NofStrips; ++i)
			{
				Vector2[] points = tristrip.Strip[i].ToPoints();
				for (int j = 0; j < points.Length; j++)
				{
					points[j] = toScreenFunc.Invoke(points[j]);
				}
				GLDraw.DrawTritrip2D(points, clor);
			}
		}

		private void DrawMeterTristri(Tristrip tristrip, Color clor)
		{
			for (int i = 0; i < tristrip.NofStrips; ++i)
			{
				Vector2[] points = tristrip.Strip[i].ToPoints();
				for (int j = 0; j < points.Length; j++)
				{
					points[j] = MeterToScreen(points[j]);
				}
				GLDraw.DrawTritrip2D(points, clor);
			}
		}

		private void DrawMeterTristri(Tristrip tristrip, Vector2 uvBase, Material mat, Func<Vector2, Vector2> toScreenFunc, Vector3 V, Quaternion quaternion = default(Quaternion), Vector2 uvScale = default(Vector2))
		{
			if (null == mat)
			{
				return;
			}
			// The source material is copied into a pooled draw material cached by its hash code,
			// so repeated frames reuse one pooled material per source.
			Material tempMat = null;
			int nMatHS = mat.GetHashCode();
			if (m_dicDrawMats.ContainsKey(nMatHS))
			{
				if (m_dicDrawMats[nMatHS] != null)
				{
					tempMat = m_dicDrawMats[nMatHS];
				}
				else
				{
					tempMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
					m_dicDrawMats[nMatHS] = tempMat;
				}
			}
			else
			{
				tempMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
				m_dicDrawMats.Add(nMatHS, tempMat);
			}
			tempMat.SetTexture("_MainTex", mat.mainTexture);
			tempMat.SetColor("_Color", mat.color);
			tempMat.mainTextureScale = mat.mainTextureScale;

			Vector2 uvBasePos = new Vector2(uvBase.x, uvBase.y);
			for (int stripIdx = 0; stripIdx < tristrip.NofStrips; ++stripIdx)
			{
				Vector2[] arrVexPts = tristrip.Strip[stripIdx].ToPoints();
				Vector2[] arrUVs = new Vector2[arrVexPts.Length];
				Vector3[] arrDrawPts = new Vector3[arrVexPts.Length];
				Vector3 vUVBasePos = new Vector3(uvBasePos.x, uvBasePos.y, 0);
				for (int ptIdx = 0; ptIdx < arrVexPts.Length; ptIdx++)
				{
					// UVs are taken from meter positions before screen conversion, then multiplied
					// by uvScale unless it is zero.
					arrUVs[ptIdx] = CalculateUV(vUVBasePos, arrVexPts[ptIdx], V, quaternion);
					if (!uvScale.Equals(default(Vector2)))
					{
						arrUVs[ptIdx].x *= uvScale.x;
						arrUVs[ptIdx].y *= uvScale.y;
					}

					arrVexPts[ptIdx] = toScreenFunc.Invoke(arrVexPts[ptIdx]);
					arrDrawPts[ptIdx] = arrVexPts[ptIdx];
				}

				// Texture mode is used only when the source material has a texture; otherwise only
				// its color is drawn.
				if (null == mat.mainTexture)
				{
					GLDraw.DrawTexture2D(arrDrawPts, arrUVs, tempMat);
				}
				else
				{
					GLDraw.DrawTexture2D(arrDrawPts, arrUVs, tempMat, TextureDrawMode.TextureMode);
				}
			}
		}

		private void DrawMeterTristriNoBSP(VertexList vertexList, Material mat, Vector2[] uvs, Func<Vector2, Vector2> toScreenFunc = null)
		{
			if (null == mat)
			{
				return;
			}
			Material tempMat = null;
			int nMatHS = mat.GetHashCode();
			if (m_dicDrawMats.ContainsKey(nMatHS))
			{
				if (m_dicDrawMats[nMatHS] != null)
				{
					tempMat = m_dicDrawMats[nMatHS];
				}
				else
				{
					tempMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
					m_dicDrawMats[nMatHS] = tempMat;
				}
			}
			else
			{
				tempMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
				m_dicDrawMats.Add(nMatHS, tempMat);
			}
			tempMat.SetTexture("_MainTex", mat.mainTexture);
			tempMat.SetColor("_Color", mat.color);
			tempMat.mainTextureScale = mat.mainTextureScale;

			Vector2[] arrVexPts = vertexList.ToPoints();
			Vector3[] arrDrawPts = new Vector3[arrVexPts.Length];

			for (int ptIdx = 0; ptIdx < arrVexPts.Length; ptIdx++)
			{
				// Without a converter the points are only mirrored in Y, not scaled or offset;
				// DrawTileImgUI relies on this.
				if (toScreenFunc != null)
				{
					arrVexPts[ptIdx] = toScreenFunc.Invoke(arrVexPts[ptIdx]);
				}
				else
				{
					arrVexPts[ptIdx] = new Vector2(arrVexPts[ptIdx].x, -arrVexPts[ptIdx].y);
				}
				arrDrawPts[ptIdx] = arrVexPts[ptIdx];
			}

			if (null == mat.mainTexture)
			{
				GLDraw.DrawTexture2D(arrDrawPts, uvs, tempMat);
			}
			else
			{
				GLDraw.DrawTexture2D(arrDrawPts, uvs, tempMat, TextureDrawMode.TextureMode);
			}
		}

		/// <summary>
		/// Projects the offset from basePoint onto two axes built from V rotated by the quaternion:
		/// u along the cross of that axis with down, v along the axis itself; len times the unit
		/// direction equals the offset.
		/// </summary>
		Vector2 CalculateUV(Vector2 basePoint, Vector2 to, Vector3 V, Quaternion quaternion)
		{
			Vector3 V1 = (quaternion * V).normalized;
			Vector2 r1 = CGMath.Vector3ToVector2(V1);
			Vector2 r2 = CGMath.Vector3ToVector2(Vector3.Cross(V1, Vector3.down));
			float len = Vector3.Distance((Vector3)to, (Vector3)basePoint);
			Vector3 v = ((Vector3)(to - basePoint)).normalized;
			Vector2 uv = Vector2.zero;
			uv.x = len * Vector3.Dot(v, (Vector3)r2);
			uv.y = len * Vector3.Dot(v, (Vector3)r1);
			return uv;
		}

		/// <summary>
		/// Returns the vertex with the largest X among those within 0.01 of the largest Y; from
		/// (0,2), (3,1.995), (4,1) it returns (3,1.995). An empty list returns the sentinel.
		/// </summary>
		private Vertex CalculatePosition(List<Vertex> lstVer)
		{
			Vertex retV = new Vertex(-100000000, -100000000);
			List<Vertex> temp = new List<Vertex>();
			double maxY = -100000000;
			for (int i = 0; i < lstVer.Count; i++)
			{
				if (lstVer[i].Y > maxY)
				{
					maxY = lstVer[i].Y;
				}
			}
			for (int i = 0; i < lstVer.Count; i++)
			{
				if (Mathf.Abs((float)(lstVer[i].Y - maxY)) < 0.01f)
				{
					temp.Add(lstVer[i]);
				}
			}

			double maxX = -100000000;
			for (int i = 0; i < temp.Count; i++)
			{
				if (maxX < temp[i].X)
				{
					retV = temp[i];
					maxX = temp[i].X;
				}
			}

			return retV;
		}
		private void ProcessDrag(Vector2 pos)
		{
			// Only room and canvas drag modes pan.
			if (DragMode.Room == m_eDragMode || DragMode.Canvas == m_eDragMode)
			{
				DragCanvas(pos);
			}
		}

		private void DragCanvas(Vector2 vPos)
		{
			// The offset is taken from the press that started the pan; an offset larger than the
			// screen is ignored.
			var vTouch = m_bMiddlePressed ? this.m_vMClick : this.m_vLClick;
			Vector2 vector = vPos - vTouch;

			if (Mathf.Abs(vector.x) > Screen.width || Mathf.Abs(vector.y) > Screen.height)
			{
				return;
			}

			m_FloorTileEditModel.SetCenter(m_vCanvasCenter + vector);

			RefreshLengthView();
		}

		private void OnFinishAreaDraw(OperationLayer layer)
		{
			try
			{
				// The selected area makes only one ring, so the first valid ring updates its tile
				// polygon.
				List<Ring> lstRings = layer.GetLayerClosedRingList();
				for (int i = 0; i < lstRings.Count; i++)
				{
					if (lstRings[i].IsValid())
					{
						Sington<AreaOperation>.Instance().GetTile(m_FloorTileEditModel.SelectedArea).UpdatePolygon(lstRings[i]);
						lstRings[i].MarkDirty();
						break; //select的area只会生成一个Ring
					}
				}

				//生成TileArea
				Sington<AreaOperation>.Instance().OnFinishDrawArea();
				if (m_FloorTileEditModel.SelectedArea == null)
				{
					return;
				}

				// The tile is recreated from the new outline and its inner area selected; a null
				// result logs a message and clears the settings. Room areas are clipped and the
				// temp save is updated.
				TileArea newTileArea = Sington<AreaOperation>.Instance().RecreateTile(m_FloorTileEditModel.SelectedArea);
				if (newTileArea != null)
				{
					Sington<AreaOperation>.Instance().BeginEdit(newTileArea.InnerArea);
					if (!newTileArea.WaveLines.Exist)
					{
						newTileArea.UpdatePolygon();
					}
					UpdateAreaSetting(newTileArea.InnerArea);
					OnRefreshDes(m_FloorTileEditModel.SelectedArea);
				}
				else
				{
					Sington<UIHelper>.Instance().LogMessage("对不起，数据计算出错了...", MessageColor.Black);
					HideAreaSetting();
				}
                m_FloorTileEditModel.ClipRoomAreas();
                Sington<AreaOperation>.Instance().TempSave();
			}
			catch (Exception ex)
			{
                // On any exception the selected area's tile is deleted and the selection cleared.
                UnityEngine.Debug.LogError("OnFinishAreaDraw Error : " + ex.Message);
				if (m_FloorTileEditModel.SelectedArea != null)
				{
					TileArea ta = Sington<AreaOperation>.Instance().GetTile(m_FloorTileEditModel.SelectedArea);
					if (ta != null)
					{
						ta.DeleteMe();
					}
				}
				m_FloorTileEditModel.SelectedArea = null;
			}
		}

		private void OnRefreshDes(Area area)
		{
			if (null == area)
			{
				return;
			}

			// Each area's label is created once and shown on every call.
			if (!Sington<DescribeMgr.DescribeManager>.Instance().CheckRoomDescribe(area))
			{
				var acreage = new DescribeMgr.RoomDescribe(area, false, true);
				Sington<DescribeMgr.DescribeManager>.Instance().AddRoomDescribe(area, acreage);
			}
			Sington<DescribeMgr.DescribeManager>.Instance().ShowRoomDescribe(area, true);
		}

		private void SetScaleSize(Rect rcObject, float fContainerWidth, float fContainerHeight, float fExtent)
		{
			// ws reduces to width/(box width+extent) and hs to height/(box height+extent):
			// 1920x1080 with a 5x4 m box gives 240 and about 154; the smaller is divided by
			// PIXEL_PER_METER, less the current scale, and passed to ScalePixel.
			float ratioScene = 1;
			float ratioLayout = fContainerWidth / fContainerHeight;
			float ws = (fContainerHeight * ratioLayout) / (rcObject.width + fExtent); // 宽度放大比例
			float hs = fContainerHeight / (rcObject.height + fExtent); // 高度放大比例
			float s = ((ws < hs) ? ws : hs) / ratioScene / DefaultProperty.PIXEL_PER_METER; // 实际放大比例
			s -= m_FloorTileEditModel.GetPixelScale();
			m_FloorTileEditModel.ScalePixel(s);
		}
		#endregion

		#region 绘制前端显示的辅助线

		private void DrawAreaInEdit()
		{
			if (Sington<AreaOperation>.Instance().IsEdit())
			{
				// Line highlight order is dragged segment, selected distance segment, hovered
				// line, then normal color.
				List<Line> allLine = Sington<AreaOperation>.Instance().GetLines();
				Segment selectSeg = Sington<TileDistanceManager>.Instance().GetSelectedSeg();
				Segment dragSeg = Sington<AreaOperation>.Instance().DraggingLine;
				//绘制所有线
				for (int i = 0; i < allLine.Count; i++)
				{
					//一个Area的所有线都在一个遍历中
					Line line = allLine[i];

					Tristrip tristrip = line.GetDrawData();
					if (dragSeg != null && line.GetSegment() == dragSeg)
					{
						DrawMeterTristri(tristrip, m_cSeletedLineColor);
					}
					else if (selectSeg != null && line.GetSegment() == selectSeg)
					{
						DrawMeterTristri(tristrip, m_cSeletedLineColor);
					}
					else if (m_FloorTileEditModel.HoverAreaLine == line)
					{
						DrawMeterTristri(tristrip, m_cSeletedLineColor);
					}
					else
					{
						DrawMeterTristri(tristrip, m_cNormalLineColor);
					}
				}
				DrawAreaDraggedPoints();

				Area area = m_FloorTileEditModel.SelectedArea;
				if (area != null)
				{
					// When wave lines exist, the selected area also gets a green outline.
					if (Sington<AreaOperation>.Instance().GetTile(area).WaveLines.Exist)
					{
						List<OperationVertex> vertexs = area.GetOperationVertexs();
						for (int i = 0; i < vertexs.Count - 1; i++)
						{
							GLDraw.DrawLine2D(MeterToScreen(vertexs[i].GetVector()), MeterToScreen(vertexs[i + 1].GetVector()), UnityEngine.Color.green);
						}
					}

					if (ShowSideLength)
					{
						DrawTileSelfColSeg2D();
					}
					if (ShowSideDis)
					{
						DrawTileOtherColSeg2D();
					}
					// The area label is moved and its acreage refreshed every frame while editing.
					Sington<DescribeMgr.DescribeManager>.Instance().SetPosition(area, area.ScreenPosition);
					Sington<DescribeMgr.DescribeManager>.Instance().SetRoomAcreage(area, area.GetAcreage().ToString("f2"));
				}
			}
		}

		private void DrawRightSelectedArea()
		{
			// Highlights the right-clicked area in blue until it is deleted.
			if (m_FloorTileEditModel.RightSelectedArea != null && !m_FloorTileEditModel.RightSelectedArea.IsDeleted())
			{
				var vertexs = m_FloorTileEditModel.RightSelectedArea.GetOperationVertexs();
				for (int i = 0; i < vertexs.Count - 1; i++)
				{
					GLDraw.DrawLine2D(MeterToScreen(vertexs[i].GetVector()), MeterToScreen(vertexs[i + 1].GetVector()), UnityEngine.Color.blue);
				}
			}
		}
		/// <summary>
		/// 绘制选中的瓷片的自身边长
		/// </summary>
		private void DrawTileSelfColSeg2D()
		{
			// OnShowSelfSeg is called every frame before reading the list, so the segments follow
			// the current edit.
			Sington<TileDistanceManager>.Instance().OnShowSelfSeg();
			List <ColorSegment2D> lst = Sington<TileDistanceManager>.Instance().GetSelfColSeg2DList();
			DrawColorSegment2DList(lst);
		}

		/// <summary>
		/// 绘制选中的瓷片距边线的边距
		/// </summary>
		private void DrawTileOtherColSeg2D()
		{
			Sington<TileDistanceManager>.Instance().OnShowOtherSeg();
			List<ColorSegment2D> lst = Sington<TileDistanceManager>.Instance().GetOtherColSeg2DList();
			DrawColorSegment2DList(lst);
		}

		private void DrawColorSegment2DList(List<ColorSegment2D> lines)
		{
			if (lines != null)
			{
				// New segments are built so the manager's list keeps meter coordinates.
				List<ColorSegment2D> temp = new List<ColorSegment2D>();
				for (int i = 0; i < lines.Count; i++)
				{
					ColorSegment2D line = lines[i];
					ColorSegment2D line1 = new ColorSegment2D(new Segment2D(line.m_vStart, line.m_vEnd), line.m_Color);
					line1.m_vStart = MeterToScreen(line1.m_vStart);
					line1.m_vEnd = MeterToScreen(line1.m_vEnd);
					temp.Add(line1);
				}

				GLDraw.DrawLine2Ds(temp.ToArray());
			}
		}

		private void DrawAreaNew()
		{
			if (Sington<AreaOperation>.Instance().IsNew())
			{
				//绘制面板的鼠标十字光标样式，以实现磁铁效果，方便与墙面对齐
				DrawCrossHair();
				// The dashed preview appears only after the first point is placed; FirstPoint and
				// SecPoint span the rectangle.
				if (!Sington<AreaOperation>.Instance().IsFirstDrag())
				{
					//当确定面域的第一个点时
					Vector2 firPt = MeterToScreen(Sington<AreaOperation>.Instance().FirstPoint); //鼠标确定的矩形的 左下角顶点
					Vector2 secPt = MeterToScreen(Sington<AreaOperation>.Instance().SecPoint); //鼠标移动时，作为矩形的 右上角顶点

					if (Sington<AreaOperation>.Instance().CurrentEditMode == AreaOperation.EditMode.EM_NewRect)
					{
						// 绘制一个矩形框
						Vector2 topRightPt = new Vector2(firPt.x, secPt.y); //矩形的左上角顶点
						Vector2 bottomLeftPt = new Vector2(secPt.x, firPt.y); //矩形的右下角顶点

						GLDraw.DrawDashLine2D(firPt, topRightPt, m_cDashColor, 10);
						GLDraw.DrawDashLine2D(topRightPt, secPt, m_cDashColor, 10);
						GLDraw.DrawDashLine2D(secPt, bottomLeftPt, m_cDashColor, 10);
						GLDraw.DrawDashLine2D(bottomLeftPt, firPt, m_cDashColor, 10);
					}
					else if (Sington<AreaOperation>.Instance().CurrentEditMode == AreaOperation.EditMode.EM_NewLine)
					{
						// In line mode the placed edges are solid and the two edges meeting at
						// ThirdPoint are dashed.
						Vector2 thirdPt = MeterToScreen(Sington<AreaOperation>.Instance().ThirdPoint);
						var shape = Sington<AreaOperation>.Instance().NewPoints;
						//方形区域绘制时，已绘制的边线部分
						for (int i = 0; i < shape.Count - 1; ++i)
						{
							GLDraw.DrawLine2D(MeterToScreen(shape[i]), MeterToScreen(shape[i + 1]), m_cDashColor);
						}
						//方块区域绘制时，正在绘制的边线部分
						GLDraw.DrawDashLine2D(firPt, thirdPt, m_cDashColor, 10);
						GLDraw.DrawDashLine2D(secPt, thirdPt, m_cDashColor, 10);
					}
				}
			}
		}

		private void DrawAreaDraggedPoints()
		{
			var area = m_FloorTileEditModel.SelectedArea;
			if (area != null)
			{
				var vHoverPoint = m_FloorTileEditModel.HoverPoint;
				if (IsAreaCanDrag(area))
				{
					var tileArea = Sington<AreaOperation>.Instance().GetTile(area);
					// Dots are drawn at the meter radius converted to pixels; the hover point uses
					// the hover color.
					float fRadius = fPointRadius * m_FloorTileEditModel.GetPixelPerMeter();
					var lstLayerVerticesList = tileArea.Layer.GetLayerVertexList();
					for (int i = 0; i < lstLayerVerticesList.Count; i++)
					{
						GLDraw.DrawRoundFace2D(MeterToScreen(lstLayerVerticesList[i].GetVector()), fRadius, (vHoverPoint == null || vHoverPoint != lstLayerVerticesList[i] ? m_cNormalPointColor : m_cHoverPointColor), 64);
					}
				}
			}
		}

		private void DrawAdsorptionCrossLine()
		{
			// Full-screen horizontal and vertical lines through the snapped point.
			if (m_bAbsorbPoint)
			{
				var tempPoint = MeterToScreen(m_vMeterPosOnMouseMove);
				Vector2 HorizontalStart = new Vector2(0,tempPoint.y);
				Vector2 HorizontalEnd = new Vector2(Screen.width,tempPoint.y);
				Vector2 VerticalStart = new Vector2(tempPoint.x, 0);
				Vector2 VerticalEnd = new Vector2(tempPoint.x, Screen.height);
				GLDraw.DrawLine2D(HorizontalStart, HorizontalEnd, m_cAdsorptionCrossLineColor);
				GLDraw.DrawLine2D(VerticalStart, VerticalEnd, m_cAdsorptionCrossLineColor);
			}
		}
		#endregion

		public void UpdateStyleEditPanel(Area area)
		{
			// Wave-line areas show only the style button, tile-zone areas add the gap panel, other
			// areas show the UV panel.
			if (area.GetOwner<Area>() != null)
			{
				m_GapPanel.SetActive(false);
				m_UVPanel.SetActive(false);
				m_StyleSettingBtn.SetActive(true);
			}
			else if (area.TileZone != null)
			{
				m_GapPanel.SetActive(true);
				m_UVPanel.SetActive(false);
				m_StyleSettingBtn.SetActive(true);
				TileData tileData = area.TileZone.TileData;
				m_GapColorBtn.GetComponent<Image>().color = tileData.GapData.Color;
				// Gap width is shown in millimeters.
				m_GapWidthSlider.value = tileData.GapData.Width * 1000;
				m_txtGapWidth.GetComponent<InputField>().text = m_GapWidthSlider.value.ToString("f0");
			}
			else
			{
				m_UVPanel.SetActive(true);
				m_StyleSettingBtn.SetActive(false);
				m_GapPanel.SetActive(false);
			}
		}

		/// <summary>
		/// 是否鼠标悬浮在瓷片缩略图上
		/// </summary>
		public bool IsHoverOnTileStyleImg(Vector2 vPos)
		{
			return m_StyleSettingPanel.activeInHierarchy && ViewPresenter.ScreenPointTest(m_StyleSettingImgTrans, vPos);
		}

		/// <summary>
		/// Fraction of the panel width and height from its pivot: x 150, pivot 100, width 200 gives
		/// 0.25.
		/// </summary>
		public Vector2 GetStyleImgRelativePos(Vector2 vPos)
		{
			Vector2 ret = Vector2.zero;
			ret.x = (vPos.x - m_StyleSettingImgTrans.position.x) / m_StyleSettingImgTrans.rect.width;
			ret.y = (vPos.y - m_StyleSettingImgTrans.position.y) / m_StyleSettingImgTrans.rect.height;
			return ret;
		}

		/// <summary>
		/// 初始化样式设置面板中的数据
		/// </summary>
		public void UpdateStyleSettingPanel(Area area)
		{
			// Length shows XScale and width YScale in millimeters; areas with neither wave lines
			// nor a tile zone close the panel.
			if (area.GetOwner<Area>() != null)
			{
				TileArea tileArea = Sington<AreaOperation>.Instance().GetTile(area);
				TileData tileData = tileArea.WaveLines.TileData;
				string width = (tileData.XScale * 1000).ToString("f0");
				string height = (tileData.YScale * 1000).ToString("f0");
				m_txtStyleLength.GetComponent<InputField>().text = width;
				m_txtStyleWidth.GetComponent<InputField>().text = height;
				m_TextStyleName.text = GetPaveStyleName(tileArea.WaveLines.PaveStyle);
				InitSpecToggleState(width, height);
			}
			else if (area.TileZone != null)
			{
				TileZone tileZone = area.TileZone;
				string width = (tileZone.TileData.XScale * 1000).ToString("f0");
				string height = (tileZone.TileData.YScale * 1000).ToString("f0");
				m_txtStyleLength.GetComponent<InputField>().text = width;
				m_txtStyleWidth.GetComponent<InputField>().text = height;
				m_TextStyleName.text = GetPaveStyleName(Sington<AreaOperation>.Instance().GetTile(area).PaveStyle);
				InitSpecToggleState(width, height);
			}
			else
			{
				HideStyleSettingPanel();
			}
			InitTileStyleSettingData();
		}

		private void UpdateStyleSavePanel(Area area)
		{
			// Dropdowns are filled only while either list is empty.
			m_TileStyleSizeText.text = m_txtStyleLength.GetComponent<InputField>().text + "*" + m_txtStyleWidth.GetComponent<InputField>().text;
			if (!IsTileStyleSaveOptionExist())
			{
				InitTileStyleSaveOption();
			}
		}

		/// <summary>
		/// 初始化样式设置面板中的数据
		/// </summary>
		void InitTileStyleSettingData()
		{
			// Wave lines have their data and materials copied; tile zones copy the tile data and
			// reuse its material data.
			if (m_bInitTileStyleSettingData)
			{
				return;
			}
			m_bInitTileStyleSettingData = true;

			TileData tileData;
			MatData matData;
			List<string> lstMatId=new List<string>();
			Area selectedArea = m_FloorTileEditModel.SelectedArea;
			if (selectedArea.GetOwner<Area>() != null)
			{
				WaveLines wl = Sington<AreaOperation>.Instance().GetTile(selectedArea).WaveLines;
				tileData = wl.TileData.Copy();
				matData = wl.GetMatData().Copy();
				lstMatId = wl.GetMatIdList();
			}
			else if (selectedArea.TileZone != null)
			{
				tileData = selectedArea.TileData.Copy();
				matData = tileData.MatData;
			}
			else
			{
				m_tileStyleSettingTempData = null;
				return;
			}
			m_tileStyleSettingTempData = new TileStyleSettingData() { 
				TileData=tileData,
				MatData = matData,
				LstMatId=lstMatId,
			};
		}

		private void InitTileStyleSaveOption()
		{
			m_DropDownBrand.GetComponent<Dropdown>().ClearOptions();
			m_DropDownBrand.GetComponent<Dropdown>().AddOptions(m_FloorTileEditModel.GetBrandList());
			m_DropDownStyle.GetComponent<Dropdown>().ClearOptions();
			m_DropDownStyle.GetComponent<Dropdown>().AddOptions(m_FloorTileEditModel.GetStyleList());
			// Placeholder captions are set only on the first fill.
			if (!m_bHasInitDropDown)
			{
				m_bHasInitDropDown = true;
				m_DropDownBrand.GetComponent<Dropdown>().captionText.text = "品牌";
				m_DropDownStyle.GetComponent<Dropdown>().captionText.text = "风格";
			}
		}

		private bool IsTileStyleSaveOptionExist()
		{
			bool b = m_DropDownStyle.GetComponent<Dropdown>().options.Count > 0;
			bool v = m_DropDownBrand.GetComponent<Dropdown>().options.Count > 0;
			return b && v;
		}

		private void HideStyleSettingPanel()
		{
			m_bInitTileStyleSettingData = false;
			m_StyleSettingPanel.SetActive(false);
			m_StyleSavePanel.SetActive(false);
		}

		private void RequestBrandList()
		{
			// Results go to the model, where GetBrandList, GetStyleList and the id lookups read
			// them.
			ThreadHelper.CreateUploader<DownloadTileBrandList>(Sington<URLconfig>.Instance().TileStyleBrandUrl, m_FloorTileEditModel);
		}

		private void RequestStyleList()
		{
			ThreadHelper.CreateUploader<DownloadTileStyleList>(Sington<URLconfig>.Instance().TileStyleStyleUrl, m_FloorTileEditModel);
		}

		IEnumerator UploadTileStyle(TileStyleInfo tileInfo)
		{
			// Waits for the end of the frame because ReadPixels reads the rendered screen.
			yield return new WaitForEndOfFrame();

			Texture2D tex = GetTileTexture();
			ShowTileRawImg(tex);
			byte[] bytes = tex.EncodeToJPG();
			// The JPG is written to the cache folder under a fixed name, overwritten by each
			// upload.
			string filepath = Path.Combine(Sington<UserHelper>.Instance().GetCacheDirectory(), SCREENSHOT_FILENAME);
			File.WriteAllBytes(filepath, bytes);
			tileInfo.ImgPath = filepath;

			m_UploadTileStyleReq = ThreadHelper.CreateUploader<UploadTileStyle>(Sington<URLconfig>.Instance().UploadTileStyle, tileInfo);
			yield return new AsyncNetOp(m_UploadTileStyleReq);
			var nRet = m_UploadTileStyleReq.GetState();
			if (nRet == UploadState.UPLOAD_SUCCESS)
			{
				Sington<UIHelper>.Instance().ShowMessageBox("提示", "上传成功！", MessageBoxStyle.MB_OK, OnUploadSubmit);
				m_StyleSavePanel.SetActive(false);
				// For these PaveStyle names the returned style info goes to the wave lines,
				// otherwise to the selected area.
				if (tileInfo.TileType == "wujiaozhuan" || tileInfo.TileType == "youjiaozhuan")
				{
					Sington<AreaOperation>.Instance().GetTile(m_FloorTileEditModel.SelectedArea).WaveLines.StyleInfo = m_UploadTileStyleReq.Info.Copy();
				}
				else
				{
					m_FloorTileEditModel.SelectedArea.StyleInfo = m_UploadTileStyleReq.Info.Copy();
				}
			}
			else
			{
				Sington<UIHelper>.Instance().ShowMessageBox("提示", "上传失败：" + m_UploadTileStyleReq.GetErrorMsg(), MessageBoxStyle.MB_OK, OnUploadSubmit);
			}
			m_UploadTileStyleReq = null;
		}

		Texture2D GetTileTexture()
		{
			// The rect is centered on its position, so subtracting half its size gives the
			// lower-left corner; ReadPixels starts there as Unity screen space starts at the
			// bottom left, and the capture is a square of the rect's width.
			float left = m_StyleSettingImgTrans.position.x - m_StyleSettingImgTrans.rect.width / 2; //图片锚点居中，需要这样计算
			float top = m_StyleSettingImgTrans.position.y - m_StyleSettingImgTrans.rect.height / 2; //图片锚点居中，需要这样计算
			int nLen = (int)m_StyleSettingImgTrans.rect.width;
			Texture2D tex = new Texture2D(nLen, nLen, TextureFormat.RGB24, false);
			Rect rc = new Rect(left, top, nLen, nLen);
			tex.ReadPixels(rc, 0, 0);
			tex.Apply();

			return tex;
		}

		private IEnumerator ShowTileImage()
		{
			yield return new WaitForEndOfFrame();
			Texture2D tex = GetTileTexture();
			ShowTileRawImg(tex);
		}

		private void RefreshTileImage()
		{
			// Recaptures only when a captured image is currently shown.
			if (m_bShowTileRawImg)
			{
				HideTileRawImg();
				StartCoroutine(ShowTileImage());
			}
		}
		#region 接口
		private string GetPaveStyleName(PaveStyle style)
		{
			switch (style)
			{
				case PaveStyle.lianxuzhipu:
					return "单砖-连续直铺";
				case PaveStyle.gongzipu:
					return "单砖-工字铺";
				case PaveStyle.fengchepu:
					return "双砖-风字铺";
				case PaveStyle.wujiaozhuan:
					return "波打线-无角砖";
				case PaveStyle.youjiaozhuan:
					return "波打线-有角砖";
				default:
					return "";
			}
		}

		/// <summary>
		/// 上传瓷砖样式是否成功启示提示
		/// </summary>
		private void OnUploadSubmit(GameObject obj)
		{
			HideTileRawImg();
			Sington<UIHelper>.Instance().HideMessageBox();
		}

		private void TileStyleSizeChanged(float xScale, float yScale)
		{
			// The size text updates only while the save panel is open.
			if (m_StyleSavePanel.activeInHierarchy)
			{
				m_TileStyleSizeText.text = (xScale * 1000) + "*" + (yScale * 1000);
			}
		}
		#endregion

		public void SetUnDoBtnInteractable(bool isInteractable)
		{
			this.m_BtnUndo.GetComponent<Button>().interactable = isInteractable;
		}
		public void SetRecoverBtnInteractable(bool isInteractable)
		{
			this.m_BtnRecover.GetComponent<Button>().interactable = isInteractable;
		}

		/// <summary>
		/// Expects toggles ordered side length, side distance, raise.
		/// </summary>
		public void SetShow(Toggle[] tgl)
		{
			m_SideLengthToggle = tgl[0];
			m_SideDisToggle = tgl[1];
			m_RaiseToggle = tgl[2];
		}

		/// <summary>
		/// Exit and save prompts return to this state.
		/// </summary>
		public void SetPreState(BaseState state)
		{
			m_PreState = state;
		}
	}
}
