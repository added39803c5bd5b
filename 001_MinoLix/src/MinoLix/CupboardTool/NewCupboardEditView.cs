/*
 * Drives the cupboard design screen in three parts: a category tree and paged goods list fetched
 * from the server, a drag-and-drop path that downloads a model and places it into the house, and a
 * property panel whose sliders, text boxes and +/- buttons resize, rotate and raise the selected
 * cupboard part. Category clicks and searches both go through RequestGoodsList, whose result fills
 * fixed item slots and page buttons, and GoodsOption decides whether later paging repeats a
 * category query or a keyword query. Clicking an item downloads it if needed and starts a drag
 * preview drawn in OnRenderUI; the next left-button release raycasts into the scene and hands the
 * resource to OnDragResource. Each edit to a part runs inside an AMT_Cupboard ActionManager action
 * so undo, redo and their buttons stay in step, and the view stops observing the part during an
 * edit so OnNotify does not rebuild the panel mid-change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix;
using MinoLix.CameraMgr;
using MinoLix.CupboardTool;
using MinoLix.DatabaseTableObj;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.Actions;
using MinoLix.Impl;
using MinoLix.Main;
using MinoLix.Manager.ConfigMgr;
using MinoLix.MessageBox;
using MinoLix.Net;
using MinoLix.ResManager;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.UploadMgr;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.CupboardTool {
	/// <summary>
	///   橱柜设计视图
	/// </summary>
	class NewCupboardEditView : ViewPresenter, IObserver {
		#region 变量

		/// <summary>
		/// Root of the property panel; PanelOnShow toggles whether it is active, and PostInit hides
		/// it at start.
		/// </summary>
		[SerializeField]
		private Transform m_goodSettingPanel = null;					//右侧属性板

		[SerializeField]
		private GameObject m_BtnEnter = null;							//确定按钮

		[SerializeField]
		private GameObject m_BtnCancel = null;							//取消按钮

		[SerializeField]
		private GameObject m_BtnRevocation = null;						//撤回按钮

		[SerializeField]
		private GameObject m_BtnExit = null;							//退出按钮

		[SerializeField]
		private GameObject m_BtnClear = null;							//清空按钮

		[SerializeField]
		private GameObject m_BtnSave = null;							//保存按钮

		/// <summary>
		/// Prefab handed to TreeView.AddItem for each category entry built in CreateCategory.
		/// </summary>
		[SerializeField]
		private GameObject CategoryItemBtn = null;						//二级分类按钮预设

		/// <summary>
		/// Container for the top-level category buttons; InitCategory uses it as the root tree's
		/// panel and resets its local position, and CategoryRequestData destroys its Button
		/// children before rebuilding.
		/// </summary>
		[SerializeField]
		private GameObject CategoryRoot = null;							//二级分类按钮根节点

		[SerializeField]
		private GameObject CatSubPanel = null;							//子类容器

		/// <summary>
		/// Goods item area; its parent hosts the wait spinner and the response messages, and it is
		/// activated once the categories have loaded.
		/// </summary>
		[SerializeField]
		private GameObject RightContentPanel = null;					//商品容器

		/// <summary>
		/// Bound to OnUploadClick, which needs at least two selected parts.
		/// </summary>
		[SerializeField]
		private GameObject m_UploadBtn = null;						//上传按钮

		/// <summary>
		/// Passed as the kind argument of every category and paging request; nothing in this view
		/// changes it.
		/// </summary>
		int m_Kind = 1;

		public enum CategoryOptionState{
			CategoryOption,
			SearchOptions
		}

		/// <summary>
		/// Records which query produced the current list; page buttons read it to repeat either the
		/// category request or the keyword search.
		/// </summary>
		CategoryOptionState GoodsOption;

		[SerializeField]
		private GameObject PageUpBtn = null;							//资源分页的前一页按钮

		[SerializeField]
		private GameObject PageDnBtn = null;							//资源分页的后一页按钮

		/// <summary>
		/// Fixed set of item slots; LoadGoodsList fills them in order, and their count is sent with
		/// each list request.
		/// </summary>
		[SerializeField]
		private GameObject[] GoodsListBtn = null;						//资源预设的数组

		/// <summary>
		/// Thumbnail download coroutines started by LoadGoodsList; each reload stops them and
		/// clears the list, so a late download cannot write into a slot that now shows another
		/// item.
		/// </summary>
		List<Coroutine> listCoroutine = new List<Coroutine>();

		/// <summary>
		/// Numbered page buttons; RefreshCurrentPage shows a window of at most this many page
		/// numbers.
		/// </summary>
		[SerializeField]
		private GameObject[] PageBtnList = null;						//分页按钮数组

		/// <summary>
		/// Mini-map rect. The mouse handlers consume clicks inside it, and in the perspective state
		/// a click moves the camera; DrawCamera draws the camera marker on it.
		/// </summary>
		[SerializeField]
		private RectTransform m_CornerMap = null;						//地图

		/// <summary>
		/// The four colours passed to ButtonSelected for the page buttons; the normal colour has
		/// zero alpha, so unselected page buttons show no tint.
		/// </summary>
		Color selectedCol = new Color32(35, 67, 156, 255);
		Color nomalCol = new Color32(255, 255, 255, 0);
		Color highLightCol = new Color32(35, 67, 156, 255);
		Color pressCol = new Color32(59, 94, 194, 255);

		[SerializeField]
		private GameObject SearchBtn = null;					//搜索按钮

		[SerializeField]
		private InputField m_SearchText = null;					//搜索框

		/// <summary>
		/// Spinner shown over the goods area during a list request and over each slot while its
		/// download state is checked.
		/// </summary>
		[SerializeField]
		private GameObject m_waitPrefab = null;					//等待图标

		[SerializeField]
		private GameObject m_ResponseMsg = null;				//等待网络返回的信息提示

		/// <summary>
		/// UpdateUndoRedo makes it interactable only when the cupboard action manager has something
		/// to undo.
		/// </summary>
		[SerializeField]
		private GameObject m_UndoBtn = null;					//撤销按钮

		/// <summary>
		/// Bound to OnClickRecover; UpdateUndoRedo enables it only when RedoCount is above zero.
		/// </summary>
		[SerializeField]
		private GameObject m_RedoBtn = null;					//前进按钮

		//视图切换按钮  视角切换
		[SerializeField]
		private GameObject m_PerspectiveBtn = null;				//透视按钮

		[SerializeField]
		private GameObject m_OverlookBtn = null;				//俯视按钮

		[SerializeField]
		private GameObject m_TopViewBtn = null;					//平面布局按钮

		/// <summary>
		/// The sliders hold model-space values. The matching text boxes are GameObjects with an
		/// InputField and show sizes and height above floor multiplied by
		/// DefaultProperty.UNIT_RATIO; the angle is shown as it is.
		/// </summary>
		[SerializeField]
		private Slider m_widthSlider = null;					//宽度滑动条

		[SerializeField]
		private Slider m_depthSlider = null;					//纵深滑动条

		[SerializeField]
		private Slider m_heightSlider = null;					//高度滑动条

		[SerializeField]
		private Slider m_angleSlider = null;					//旋转角度滑动条

		[SerializeField]
		private Slider m_disFloorSlider = null;					//离地高度滑动条

		//文本数值框
		[SerializeField]
		private GameObject m_widthText = null;					//宽度文字框							

		[SerializeField]
		private GameObject m_depthText = null;					//纵深文字框							

		[SerializeField]
		private GameObject m_heightText = null;					//高度文字框							

		[SerializeField]
		private GameObject m_angleText = null;						//旋转角度文字框						

		[SerializeField]
		private GameObject m_disFloorText = null;					//离地高度文字框						

		//单位文本
		[SerializeField]
		private Text m_widthUnitText = null;						//宽度单位文本						

		[SerializeField]
		private Text m_depthUnitText = null;						//纵深单位文本

		[SerializeField]
		private Text m_heightUnitText = null;						//高度单位文本						

		[SerializeField]
		private Text m_disFloorUnitText = null;					//离地高度单位文本

		//属性增加减少按钮
		[SerializeField]
		private GameObject m_btnUpWidth = null;					//+

		[SerializeField]
		private GameObject m_btnUpDepth = null;					//+

		[SerializeField]
		private GameObject m_btnUpHeight = null;					//+

		[SerializeField]
		private GameObject m_btnUpAngle = null;					//+

		[SerializeField]
		private GameObject m_btnUpDisFloor = null;					//+

		[SerializeField]
		private GameObject m_btnDownWidth = null;					//-

		[SerializeField]
		private GameObject m_btnDownDepth = null;					//-

		[SerializeField]
		private GameObject m_btnDownHeight = null;					//-

		[SerializeField]
		private GameObject m_btnDownAngle = null;						//-

		[SerializeField]
		private GameObject m_btnDownDisFloor = null;					//-

		//绑定对象处理
		private CupboardItem m_SelectedCup = null;					//选择的橱柜

		private GoodsInfoRequest m_reqGoodsInfo = null;				//获取商品信息

		/// <summary>
		/// Fetched in OnShow; the hover, exit and info handlers call into it, so they rely on
		/// OnShow having run.
		/// </summary>
		private GoodItemDetailView m_goodItemDetailView = null;		//物品

		/// <summary>
		/// Called with the item slot and its user data once a resource exists locally; PostInit
		/// points it at ClickGoodsItemOprational.
		/// </summary>
		private OnClickGoodsItem ClickGoodsItemOprations = null;	//单击物品项

		public delegate void OnClickGoodsItem(GameObject obj, object userObj);

		private GoodsListRequest m_RequestGoodList = null;			//请求返回的物品信息

		private NewCupboardCategoryRequest m_RequestCategory = null;//物品分类

		/// <summary>
		/// Every tree item created by CreateCategory, including children built later on hover;
		/// SetSele resets all of them before highlighting a selection.
		/// </summary>
		List<TreeView> m_catObj = new List<TreeView>();				//分类List

		/// <summary>
		/// Ordered perspective, overlook, top view, to match the indices used by SetHighLight.
		/// </summary>
		private GameObject[] m_StateBtn;							//视图按钮数组

		/// <summary>
		/// Set by any mouse move and cleared on left-button down, so a mini-map release counts as a
		/// click only if the mouse did not move in between.
		/// </summary>
		private bool m_bMouseMoved = false;

		private Vector2 m_MousePos;

		/// <summary>
		/// True from a click on a goods item until the next left- or right-button release; while it
		/// is set, the mouse-button handlers consume input and OnRenderUI draws the dragged
		/// thumbnail.
		/// </summary>
		public bool m_IsDragMove = false;

		/// <summary>
		/// Slot and user data saved when a drag starts and used by EndClickGoodsItem; both must be
		/// set for a drop to happen.
		/// </summary>
		private GameObject m_IsClickedGoodsItem;					//点击过的物品项
		private object m_ObjUserDate;

		/// <summary>
		/// Thumbnail whose texture is drawn under the cursor while dragging.
		/// </summary>
		private Image ImgObj;

		private HitResult m_hit;

		#endregion

		#region 生命周期


		/// <summary>
		/// Builds the view-button array and wires every button, once, before the view is shown.
		/// </summary>
		protected override void PostInit() {
			base.PostInit();
			m_StateBtn = new GameObject[] { m_PerspectiveBtn, m_OverlookBtn, m_TopViewBtn };
			//设置界面事件监听
			UIEventListener.Get(m_BtnCancel).onClick = OnClickBtnCancel;
			UIEventListener.Get(m_BtnEnter).onClick = OnClickBtnEnter;
			UIEventListener.Get(SearchBtn).onClick = OnClickSearchBtn;
			UIEventListener.Get(m_BtnExit).onClick = OnClickExit;
			UIEventListener.Get(m_BtnClear).onClick = OnClickClear;
			UIEventListener.Get(m_BtnSave).onClick = OnClickDoSave;
			UIEventListener.Get(m_BtnRevocation).onClick = OnClickUndo;
			UIEventListener.Get(m_RedoBtn).onClick = OnClickRecover;
			UIEventListener.Get(m_UploadBtn).onClick = OnUploadClick;
			ClickGoodsItemOprations = this.ClickGoodsItemOprational;

			UIEventListener.Get(m_PerspectiveBtn).onClick = this.ClickPerspectiveBtn;
			UIEventListener.Get(m_OverlookBtn).onClick = this.ClickOverlookBtn;
			UIEventListener.Get(m_TopViewBtn).onClick = this.ClickTopViewBtn;

			// Size and height steps are ±0.1 in model units and angle steps are ±5. If a step
			// would leave the slider's range, the handler drops it rather than clamping.
			UIEventListener.Get(m_btnUpWidth).onClick = obj => { OnAddWidthBtn(0.1f); };
			UIEventListener.Get(m_btnUpHeight).onClick = obj => { OnAddHeightBtn(0.1f); };
			UIEventListener.Get(m_btnUpDepth).onClick = obj => { OnAddDepthBtn(0.1f); };
			UIEventListener.Get(m_btnUpAngle).onClick = obj => { OnAddAngleBtn(5.0f); };
			UIEventListener.Get(m_btnUpDisFloor).onClick = obj => { OnAddDisFloorBtn(0.1f); };

			UIEventListener.Get(m_btnDownWidth).onClick = obj => { OnAddWidthBtn(-0.1f); };
			UIEventListener.Get(m_btnDownHeight).onClick = obj => { OnAddHeightBtn(-0.1f); };
			UIEventListener.Get(m_btnDownDepth).onClick = obj => { OnAddDepthBtn(-0.1f); };
			UIEventListener.Get(m_btnDownDisFloor).onClick = obj => { OnAddDisFloorBtn(-0.1f); };
			UIEventListener.Get(m_btnDownAngle).onClick = obj => { OnAddAngleBtn(-5.0f); };

			// The property panel starts hidden until something shows it.
			PanelOnShow(false);
		}

		/// <summary>
		/// 上传按钮
		/// </summary>
		/// <param name="go"></param>
		void OnUploadClick(GameObject go) {
			// Upload needs two or more selected parts. Each entry is cast with as, so a selected
			// object that is not a CupboardItem reaches the upload dialog as null.
			var goItems = SelectionManager.Instance().Selected;

			if(goItems.Count >= 2) {
				List<CupboardItem> goUploadItems = new List<CupboardItem>();
				for(int i = 0; i < goItems.Count; i++) {
					goUploadItems.Add(goItems[i] as CupboardItem);
				}

				UIHelper.Instance().ShowCupboardUpload(true, goUploadItems);
			} else {
				UIHelper.Instance().LogMessage("请按住CTRL键选择两个及以上数量橱柜部件", HUD.MessageColor.Black);
			}
		}

		void OnClickSearchBtn(GameObject go) {
			//搜索条件
			GoodsOption = CategoryOptionState.SearchOptions;
			// Search mode is set before the request, so later page-button clicks repeat the
			// keyword query instead of a category; a search starts at page 1 with an empty
			// category id.
			StartCoroutine(RequestGoodsList("", 1, m_SearchText.text));
		}

		void OnClickBtnEnter(GameObject go) {
		}

		public void SwitchToOverLook() {
			// Each Switch method requests a state change only when that state is not already
			// active, and updates the button highlight either way.
			if(!(StateMgr.Instance().GetCurState() is NewcupOLState))
				StateMgr.Instance().GotoStateAsync(typeof(NewcupOLState));
			SetHighLight(1);
		}

		public void SwitchToPerspective() {
			if(!(StateMgr.Instance().GetCurState() is NewcupRState))
				StateMgr.Instance().GotoStateAsync(typeof(NewcupRState), false);
			SetHighLight(0);
		}

		public void SwitchToTopView() {
			if(!(StateMgr.Instance().GetCurState() is NewcupTVState))
				StateMgr.Instance().GotoStateAsync(typeof(NewcupTVState));
			SetHighLight(2);
		}

		public void ClickPerspectiveBtn(GameObject obj) {
			SwitchToPerspective();
		}

		public void ClickOverlookBtn(GameObject obj) {
			SwitchToOverLook();
		}

		public void ClickTopViewBtn(GameObject obj) {
			SwitchToTopView();
		}

		private void EnterPerspectiveState() {
			ExitOverlookState();
		}
		private void EnterOverlookState() {
			ExitPerspectiveState();
		}
		private void EnterTopViewState() {
			ExitPerspectiveState();
			ExitOverlookState();
		}
		private void ExitPerspectiveState() {
		}
		private void ExitOverlookState() {
		}

		/// <summary>
		/// The chosen button shows its highlighted sprite and every other button its disabled
		/// sprite; 0 is perspective, 1 overlook and 2 top view, and an index outside 0 to 2 throws.
		/// </summary>
		public void SetHighLight(int index) {
			m_StateBtn[index].GetComponent<Image>().sprite = m_StateBtn[index].GetComponent<Button>().spriteState.highlightedSprite;

			for(int i = 0; i < m_StateBtn.Length; i++) {
				if(i != index) {
					m_StateBtn[i].GetComponent<Image>().sprite = m_StateBtn[i].GetComponent<Button>().spriteState.disabledSprite;
				}
			}
		}

		/// <summary>
		/// Syncs the buttons with whichever of the three states is active when the view is shown;
		/// in any other state the sprites stay as they are.
		/// </summary>
		private void InitStateHighLight() {
			BaseState state = StateMgr.Instance().GetCurState();
			if(state is NewcupOLState) {
				SetHighLight(1);
			} else if(state is NewcupRState) {
				SetHighLight(0);
			} else if(state is NewcupTVState) {
				SetHighLight(2);
			}
		}
		public void PanelOnShow(bool bShow) {
			m_goodSettingPanel.gameObject.SetActive(bShow);
		}

		/// <summary>
		/// 初始化右侧悬浮面板
		/// </summary>
		public void InitData() {
			// 输入无效
			UIEventListener.AddInputOnEndEdit(m_angleText, null);
			// Handlers are cleared before RefreshDataPanel writes slider values and text, because
			// a Unity Slider raises onValueChanged when its value is set from code; listeners left
			// attached would rescale the part and mark the house dirty during the refresh.
			// Clearing also stops repeated calls from stacking listeners.
			UIEventListener.AddInputOnEndEdit(m_widthText, null);
			UIEventListener.AddInputOnEndEdit(m_heightText, null);
			UIEventListener.AddInputOnEndEdit(m_depthText, null);
			UIEventListener.AddInputOnEndEdit(m_disFloorText, null);

			//移除监听
			m_angleSlider.onValueChanged.RemoveAllListeners();
			m_widthSlider.onValueChanged.RemoveAllListeners();
			m_heightSlider.onValueChanged.RemoveAllListeners();
			m_depthSlider.onValueChanged.RemoveAllListeners();
			m_disFloorSlider.onValueChanged.RemoveAllListeners();

			//添加监听
			UIEventListener.Get(m_angleSlider.gameObject).onDown = delegate (GameObject obj) { BeginAction<Obj3DRotateAction>(); };
			UIEventListener.Get(m_angleSlider.gameObject).onUp = OnSliderButtonUp;

			// Pressing a slider opens an undo action and releasing it closes that action through
			// OnSliderButtonUp, so one whole drag is one undo step; the value listeners added
			// below apply each intermediate value to the part.
			UIEventListener.Get(m_widthSlider.gameObject).onDown = delegate (GameObject obj) { BeginAction<Obj3DScaleAction>(); };
			UIEventListener.Get(m_widthSlider.gameObject).onUp = OnSliderButtonUp;

			UIEventListener.Get(m_heightSlider.gameObject).onDown = delegate (GameObject obj) { BeginAction<Obj3DScaleAction>(); };
			UIEventListener.Get(m_heightSlider.gameObject).onUp = OnSliderButtonUp;

			UIEventListener.Get(m_depthSlider.gameObject).onDown = delegate (GameObject obj) { BeginAction<Obj3DScaleAction>(); };
			UIEventListener.Get(m_depthSlider.gameObject).onUp = OnSliderButtonUp;

			UIEventListener.Get(m_disFloorSlider.gameObject).onDown = delegate (GameObject obj) { BeginAction<Obj3DMoveAction>(); };
			UIEventListener.Get(m_disFloorSlider.gameObject).onUp = OnSliderButtonUp;

			//刷新右侧悬浮面板
			RefreshDataPanel();

			//添加输入框响应
			UIEventListener.AddInputOnEndEdit(m_widthText, OnSetWidthText);
			UIEventListener.AddInputOnEndEdit(m_depthText, OnSetDepthText);
			UIEventListener.AddInputOnEndEdit(m_heightText, OnSetHeightText);
			UIEventListener.AddInputOnEndEdit(m_angleText, OnSetAngleText);
			UIEventListener.AddInputOnEndEdit(m_disFloorText, OnSetDisFloorText);

			//添加拖拽
			m_widthSlider.onValueChanged.AddListener(delegate (float a) { LengthValueCheck(); });
			// Value listeners are attached only after the refresh, so only user changes reach the
			// model.
			m_heightSlider.onValueChanged.AddListener(delegate (float a) { HeightValueCheck(); });
			m_angleSlider.onValueChanged.AddListener(delegate (float a) { RotateValueChangeCheck(); });
			m_disFloorSlider.onValueChanged.AddListener(delegate (float a) { GroundHeightValueCheck(); });
			m_depthSlider.onValueChanged.AddListener(delegate (float a) { ThinknessValueCheck(); });
		}

		/// <summary>
		/// 刷新右侧悬浮面板
		/// </summary>
		private void RefreshDataPanel() {
			//选看获取模型信息
			m_SelectedCup = m_Model.Cast<NewCupboardEditModel>().GetSelected();
			// Reloads the selected part from the model; with no selection the panel keeps its old
			// values.
			if(m_SelectedCup != null) {
				Floor currFloor = House.Instance().GetCurrentFloor();

				// 输入值校正到模型原始数据值
				SpawnInfo info = m_SelectedCup.GetSpawnInfo();
				Vector3 originSize = info.GetSize();
				Vector3 modelScale = m_SelectedCup.GetScale();

				//计算长宽高滑动条的值
				m_angleSlider.value = m_SelectedCup.GetAxisAngle();
				m_angleText.GetComponent<InputField>().text = m_angleSlider.value.ToString("f0");
				// Displayed sizes are original size times current scale; for example, an original
				// width of 0.6 at scale 1.5 shows 0.9.
				float fWidth = originSize.x * modelScale.x;
				float fDepth = originSize.z * modelScale.z;
				float fHeight = originSize.y * modelScale.y;

				Vector3 vPos = m_SelectedCup.GetPosition();
				float minHight = currFloor.GetHeight();
				float startHeight = currFloor.GetStartHeight();
				// Height above floor is measured from the floor's start height; a part at y 3.8 on
				// a floor starting at 3.0 shows 0.8.
				float disFloor = vPos.y - startHeight;

				// Ranges are set before values because a Unity Slider clamps its value to the
				// current min and max; setting values first would clamp them to the previous
				// part's range.
				PlaceType type = info.GetPlaceType();
				switch(type) {
					case PlaceType.Wall:
					case PlaceType.DropCeiling:
					case PlaceType.Ceiling:
						// For wall, drop-ceiling and ceiling parts the width, depth and height
						// sliders use the same range as floor units. Example: a 0.7 tall wall unit
						// on a floor of height 2.8 gets a height-above-floor range of 0.7 to 2.8.
						m_widthSlider.minValue = 0.2f;
						m_widthSlider.maxValue = 2.5f;
						m_depthSlider.minValue = 0.2f;
						m_depthSlider.maxValue = 2.5f;
						m_heightSlider.minValue = 0.2f;
						m_heightSlider.maxValue = 2.5f;
						m_disFloorSlider.maxValue = minHight;
						m_disFloorSlider.minValue = fHeight;
						break;
					// Handles get a 0.01 to 0.3 range on all three sizes. As with the other
					// floor-based types, height above floor runs from 0 to floor height minus the
					// part's height, which keeps the part's top at or below the floor height.
					case PlaceType.FCL_Handle: {
							m_widthSlider.minValue = 0.01f;
							m_widthSlider.maxValue = 0.3f;

							m_depthSlider.minValue = 0.01f;
							m_depthSlider.maxValue = 0.3f;

							m_heightSlider.minValue = 0.01f;
							m_heightSlider.maxValue = 0.3f;

							m_disFloorSlider.maxValue = minHight - fHeight;
							m_disFloorSlider.minValue = 0f;
							break;
						}
					// Door faces keep a thin depth range of 0.01 to 0.05.
					case PlaceType.FCL_DoorFace: {
							m_widthSlider.minValue = 0.1f;
							m_widthSlider.maxValue = 2.5f;
							m_depthSlider.minValue = 0.01f;
							m_depthSlider.maxValue = 0.05f;
							m_heightSlider.minValue = 0.1f;
							m_heightSlider.maxValue = 2.5f;
							m_disFloorSlider.maxValue = minHight - fHeight;
							m_disFloorSlider.minValue = 0f;
							break;
						}
					case PlaceType.FCL_Drawer: {
							m_widthSlider.minValue = 0.2f;
							m_widthSlider.maxValue = 2.5f;
							m_depthSlider.minValue = 0.2f;
							m_depthSlider.maxValue = 2.5f;
							m_heightSlider.minValue = 0.2f;
							m_heightSlider.maxValue = 2.5f;
							m_disFloorSlider.maxValue = minHight - fHeight;
							m_disFloorSlider.minValue = 0f;
							break;
						}
					case PlaceType.Floor: {
							m_widthSlider.minValue = 0.2f;
							m_widthSlider.maxValue = 2.5f;
							m_depthSlider.minValue = 0.2f;
							m_depthSlider.maxValue = 2.5f;
							m_heightSlider.minValue = 0.2f;
							m_heightSlider.maxValue = 2.5f;
							m_disFloorSlider.maxValue = minHight - fHeight;
							m_disFloorSlider.minValue = 0f;
							break;

						}
				}



				//设置长宽高三个滑动条
				m_widthSlider.value = fWidth;
				m_depthSlider.value = fDepth;
				m_heightSlider.value = fHeight;

				//设置长宽高三个数值输入框的值
				m_widthText.GetComponent<InputField>().text = (fWidth * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				// The text shows the model value times UNIT_RATIO, formatted with
				// UNIT_DECIMAL_DIGITS; the text handlers divide by the same ratio when reading a
				// value back.
				m_depthText.GetComponent<InputField>().text = (fDepth * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				m_heightText.GetComponent<InputField>().text = (fHeight * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

				//设置离地高度三个
				m_disFloorSlider.value = disFloor;
				m_disFloorText.GetComponent<InputField>().text = (disFloor * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

				//最后统一更换单位，
				//防止m_depthSlider.maxValue & m_depthSlider.minValue 两数相等时显示出错
				UpdateUnit(true);
			}
		}

		/// <summary>
		/// Replaces the field only; the panel is not refreshed here.
		/// </summary>
		public void SetSelectCup(CupboardItem cup) {
			m_SelectedCup = cup;
		}

		//旋转橱柜
		private void RotateValueChangeCheck() {
			if(m_SelectedCup != null) {
				// The slider sets an absolute angle, applied as the difference from the current
				// axis angle: a part at 30 with the slider moved to 45 turns by 15.
				float delta = m_angleSlider.value - m_SelectedCup.GetAxisAngle();
				m_SelectedCup.RotateAround(delta);

				//右侧悬浮面板输入框赋值
				m_angleText.GetComponent<InputField>().text = m_angleSlider.value.ToString("f0");

				// Marks the house dirty so that OnClickDoSave will write it.
				House.Instance().MarkDirty(true);
			}
		}

		//离地距离校正
		private void GroundHeightValueCheck() {
			if(m_SelectedCup != null) {
				Floor currFloor = House.Instance().GetCurrentFloor();
				float startHeight = currFloor.GetStartHeight();

				Vector3 vOldPos = m_SelectedCup.GetPosition();
				// Only y changes. The slider value is added back to the floor start height, so 0.8
				// on a floor starting at 3.0 gives y 3.8.
				Vector3 vNewPos = new Vector3(vOldPos.x, m_disFloorSlider.value + startHeight, vOldPos.z);
				m_SelectedCup.SetPosition(vNewPos);

				// The spawn info gets the same position as the live object, so the stored data
				// matches what is shown.
				m_SelectedCup.GetSpawnInfo().SetPosition(vNewPos);

				House.Instance().MarkDirty(true);

				//修改右侧悬浮面板输入框值
				m_disFloorText.GetComponent<InputField>().text =
					(m_disFloorSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}
		}

		//长度输入值校正
		private void LengthValueCheck() {
			if(m_SelectedCup != null) {
				Vector3 modelScale = m_SelectedCup.GetScale();
				Vector3 size = m_SelectedCup.GetSpawnInfo().GetSize();

				// The slider holds an absolute width, which becomes an x scale against the
				// original size: 0.9 over 0.6 gives 1.5. The y and z scales are kept, and the
				// scale is written to both the object and its spawn info.
				float fScale = m_widthSlider.value / size.x;
				Vector3 vScale = new Vector3(fScale, modelScale.y, modelScale.z);
				m_SelectedCup.SetScale(vScale);
				m_SelectedCup.GetSpawnInfo().SetScale(vScale);

				House.Instance().MarkDirty(true);

				//赋值
				m_widthText.GetComponent<InputField>().text = ((Mathf.Abs(m_widthSlider.value)) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}
		}

		//纵深输入值校正		
		private void ThinknessValueCheck() {
			if(m_SelectedCup != null) {
				Vector3 modelScale = m_SelectedCup.GetScale();
				Vector3 size = m_SelectedCup.GetSpawnInfo().GetSize();

				// Same rule as width, on z: depth slider value over original depth.
				float fScale = m_depthSlider.value / size.z;
				Vector3 vScale = new Vector3(modelScale.x, modelScale.y, fScale);
				m_SelectedCup.SetScale(vScale);
				m_SelectedCup.GetSpawnInfo().SetScale(vScale);

				House.Instance().MarkDirty(true);

				m_depthText.GetComponent<InputField>().text = (m_depthSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}
		}

		//高度输入值校正	
		private void HeightValueCheck() {
			if(m_SelectedCup != null) {
				Vector3 modelScale = m_SelectedCup.GetScale();
				Vector3 size = m_SelectedCup.GetSpawnInfo().GetSize();

				// Same rule, on y: height slider value over original height.
				float fScale = m_heightSlider.value / size.y;
				Vector3 vScale = new Vector3(modelScale.x, fScale, modelScale.z);
				m_SelectedCup.SetScale(vScale);
				m_SelectedCup.GetSpawnInfo().SetScale(vScale);

				House.Instance().MarkDirty(true);

				//赋值
				m_heightText.GetComponent<InputField>().text = (m_heightSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}
		}

		/// <summary>
		/// When isOnShow is false, the displayed numbers are converted in place by
		/// UNIT_CHANGE_RATIO, so the boxes must hold parseable numbers (float.Parse throws
		/// otherwise); the angle box is not converted. The unit labels are set to
		/// DefaultProperty.UNIT in both cases.
		/// </summary>
		public override void UpdateUnit(bool isOnShow) {
			if(!isOnShow) {
				//将输入框中的文字进行单位转换
				string strValue = m_widthText.GetComponent<InputField>().text;
				m_widthText.GetComponent<InputField>().text = (float.Parse(strValue) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				strValue = m_depthText.GetComponent<InputField>().text;
				m_depthText.GetComponent<InputField>().text = (float.Parse(strValue) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				strValue = m_heightText.GetComponent<InputField>().text;
				m_heightText.GetComponent<InputField>().text = (float.Parse(strValue) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

				strValue = m_disFloorText.GetComponent<InputField>().text;
				m_disFloorText.GetComponent<InputField>().text = (float.Parse(strValue) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
			}
			string strUnit = DefaultProperty.UNIT.ToString();
			m_widthUnitText.text = strUnit;
			m_depthUnitText.text = strUnit;
			m_heightUnitText.text = strUnit;
			m_disFloorUnitText.text = strUnit;
		}

		/// <summary>
		/// 响应宽度输入
		/// </summary> 
		private void OnSetWidthText(string strValue) {
			// Typed values are in display units, so the bounds are the slider range times
			// UNIT_RATIO. A value that does not parse or falls outside the bounds is replaced by
			// the current slider value, and nothing changes.
			float fNewValue = 0f;
			if(!float.TryParse(strValue, out fNewValue)
				|| (fNewValue > m_widthSlider.maxValue * DefaultProperty.UNIT_RATIO) || fNewValue < m_widthSlider.minValue * DefaultProperty.UNIT_RATIO) {
				m_widthText.GetComponent<InputField>().text = (m_widthSlider.value * DefaultProperty.UNIT_RATIO)
						.ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				return;
			}

			if(m_SelectedCup != null) {
				// Setting the slider inside DoAction records one scale action; the slider's value
				// listener then applies the new width to the part.
				DoAction<Obj3DScaleAction>(delegate () {
					m_widthSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
				});
			}
		}

		/// <summary>
		/// 响应高度输入
		/// </summary>
		private void OnSetHeightText(string strValue) {
			float fNewValue = 0f;
			if(!float.TryParse(strValue, out fNewValue)
				  || (fNewValue > m_heightSlider.maxValue * DefaultProperty.UNIT_RATIO) || fNewValue < m_heightSlider.minValue * DefaultProperty.UNIT_RATIO) {
				m_heightText.GetComponent<InputField>().text = (m_heightSlider.value * DefaultProperty.UNIT_RATIO)
						.ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				return;
			}
			if(m_SelectedCup != null) {
				DoAction<Obj3DScaleAction>(delegate () {
					m_heightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
				});
			}
		}

		/// <summary>
		/// 响应深度输入
		/// </summary>
		private void OnSetDepthText(string strValue) {
			float fNewValue = 0f;
			if(!float.TryParse(strValue, out fNewValue)
				 || (fNewValue > m_depthSlider.maxValue * DefaultProperty.UNIT_RATIO) || fNewValue < m_depthSlider.minValue * DefaultProperty.UNIT_RATIO) {
				m_depthText.GetComponent<InputField>().text = (m_depthSlider.value * DefaultProperty.UNIT_RATIO)
						.ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				return;
			}

			if(m_SelectedCup != null) {
				DoAction<Obj3DScaleAction>(delegate () {
					m_depthSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
				});
			}
		}

		/// <summary>
		/// Angles are compared and set without UNIT_RATIO, and a rejected entry is restored without
		/// the f0 formatting used elsewhere.
		/// </summary>
		private void OnSetAngleText(string strValue) {
			float fNewValue = 0f;
			if(!float.TryParse(strValue, out fNewValue)
				|| fNewValue > m_angleSlider.maxValue || fNewValue < m_angleSlider.minValue) {
				m_angleText.GetComponent<InputField>().text = m_angleSlider.value.ToString();
				return;
			}

			if(m_SelectedCup != null) {
				DoAction<Obj3DRotateAction>(delegate () {
					m_angleSlider.value = fNewValue;
				});
			}
		}

		/// <summary>
		/// 响应离地距离输入
		/// </summary>
		private void OnSetDisFloorText(string strValue) {
			float fNewValue = 0f;
			if(!float.TryParse(strValue, out fNewValue)
				 || (fNewValue > m_disFloorSlider.maxValue * DefaultProperty.UNIT_RATIO) || fNewValue < m_disFloorSlider.minValue * DefaultProperty.UNIT_RATIO) {
				m_disFloorText.GetComponent<InputField>().text = (m_disFloorSlider.value * DefaultProperty.UNIT_RATIO)
						.ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
				return;
			}

			if(m_SelectedCup != null) {
				DoAction<Obj3DMoveAction>(delegate () {
					m_disFloorSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
				});
			}
		}

		/// <summary>
		/// The +/- handlers ignore a step that would leave the range instead of clamping it: a
		/// height above floor of 0.95 with a maximum of 1.0 does not move on +0.1.
		/// </summary>
		private void OnAddDisFloorBtn(float fDelta) {
			float fNewValue = m_disFloorSlider.value + fDelta;
			if(fNewValue > m_disFloorSlider.maxValue || fNewValue < m_disFloorSlider.minValue) {
				return;
			}
			if(m_SelectedCup != null) {
				DoAction<Obj3DMoveAction>(delegate () {
					m_disFloorSlider.value = fNewValue;
				});
			}
		}

		private void OnAddAngleBtn(float fDelta) {
			float fNewAngle = m_angleSlider.value + fDelta;
			if(fNewAngle > m_angleSlider.maxValue || fNewAngle < m_angleSlider.minValue) {
				return;
			}
			if(m_SelectedCup != null) {
				DoAction<Obj3DRotateAction>(delegate () {
					m_angleSlider.value = fNewAngle;
				});
			}
		}

		private void OnAddDepthBtn(float fDelta) {
			float fNewValue = m_depthSlider.value + fDelta;
			if(fNewValue > m_depthSlider.maxValue || fNewValue < m_depthSlider.minValue) {
				return;
			}

			if(m_SelectedCup != null) {
				DoAction<Obj3DScaleAction>(delegate () {
					m_depthSlider.value = fNewValue;
				});
			}
		}

		private void OnAddHeightBtn(float fDelta) {
			float fNewValue = m_heightSlider.value + fDelta;
			if(fNewValue > m_heightSlider.maxValue || fNewValue < m_heightSlider.minValue) {
				return;
			}

			if(m_SelectedCup != null) {
				DoAction<Obj3DScaleAction>(delegate () {
					m_heightSlider.value = fNewValue;
				});
			}
		}

		private void OnAddWidthBtn(float fDelta) {
			float fNewAngle = m_widthSlider.value + fDelta;
			if(fNewAngle > m_widthSlider.maxValue || fNewAngle < m_widthSlider.minValue) {
				return;
			}

			if(m_SelectedCup != null) {
				DoAction<Obj3DScaleAction>(delegate () {
					m_widthSlider.value = fNewAngle;
				});
			}
		}

		/// <summary>
		/// 显示和隐藏带电物品
		/// </summary>
		public void ShowFurnitures(bool bShow) {
			House.Instance().ShowFurnitures(bShow);
		}

		/// <summary>
		/// 显示和隐藏吊顶
		/// </summary>
		public void ShowDropCelling(bool bShow) {
			House.Instance().ShowDropCellingFurnitures(bShow);
		}

		/// <summary>
		/// 显示和隐藏装饰线条
		/// </summary>
		public void ShowDecorativeLighting(bool bShow) {
			House.Instance().ShowCeilingFurnitures(bShow);
		}

		/// <summary>
		/// 取消按钮点击事件
		/// </summary>
		/// <param name="obj"></param>
		void OnClickBtnCancel(GameObject obj) {
			// Cancel always goes to CupOLState, whichever view state is active.
			GotoPreState();
		}

		/// <summary>
		/// 退出按钮点击事件
		/// </summary>
		/// <param name="obj"></param>
		void OnClickExit(GameObject obj) {
			Exit();
		}

		/// <summary>
		/// Items are cleared before leaving. Each of the three new-cupboard states maps to its
		/// CupboardEditView counterpart with the same highlight index; in any other state the items
		/// are still cleared but no state change is requested.
		/// </summary>
		private void Exit() {
			//退出并清空
			ClearAllCupboardItems();

			if(StateMgr.Instance().GetCurState() is NewcupOLState) {
				StateMgr.Instance().GotoStateAsync(typeof(CupOLState));
				UIController.Instance().GetView<CupboardEditView>().SetHighLight(1);
			} else if(StateMgr.Instance().GetCurState() is NewcupRState) {
				StateMgr.Instance().GotoStateAsync(typeof(CupRState), false);
				UIController.Instance().GetView<CupboardEditView>().SetHighLight(0);
			} else if(StateMgr.Instance().GetCurState() is NewcupTVState) {
				StateMgr.Instance().GotoStateAsync(typeof(CupTVState));
				UIController.Instance().GetView<CupboardEditView>().SetHighLight(2);
			}
		}

		//绑定鼠标位置
		public void UpdateMousePos() {
			// Stores the raw screen position used as the centre of the drag preview.
			m_MousePos = Input.mousePosition;
		}

		/// <summary>
		/// Clearing happens only after confirmation; OnConfirmClear receives the pressed button.
		/// </summary>
		private void OnClickClear(GameObject obj) {
			//弹出确认对话
			UIHelper.Instance().ShowMessageBox("提示", "是否清空当前数据?", MessageBoxStyle.MB_YESNOCANCEL,
				OnConfirmClear, true);
		}

		/// <summary>
		/// 覆盖提示框
		/// </summary>
		/// <param name="go"></param>
		private void OnConfirmClear(GameObject go) {
			UIHelper.Instance().HideMessageBox();

			// The pressed button is identified by its GameObject name: YesBtn deletes, and NoBtn
			// or any other name only closes the box.
			switch(go.name) {
				case "YesBtn":
					// All cupboard items go into one Obj3DDeleteAction, so a single undo restores
					// them. The right menu is reset and the axis gizmo hidden because nothing
					// stays selected.
					List<CupboardItem> CupItems = House.Instance().GetAllCupboardItems(false);
					List<Object3D> objs = new List<Object3D>();

					//清空
					foreach(CupboardItem item in CupItems) {
						objs.Add(item);
					}

					ActionManager actioManager = ActionManager.Get(ActionType.AMT_Cupboard);
					actioManager.Begin<Obj3DDeleteAction>(objs);
					actioManager.End(UpdateUndoRedo);

					(StateMgr.Instance().GetCurState() as NewCupboardEditState).RightMenuSwitch(View3DFlag.None);
					Axis3D.Instance().HideAxis();

					break;
				case "NoBtn":
					break;
			}
		}

		/// <summary>
		/// 保存按钀点击
		/// </summary>
		/// <param name="obj"></param>
		void OnClickDoSave(GameObject obj) {
			// Saving starts only when the house is dirty and a cache path is available. Any
			// existing file at that path is deleted first, and SaveState receives the current
			// state's type and the 3D house type.
			if(House.Instance().IsDirty()) {
				string filePath = UserHelper.Instance().GenerateCacheFilePath();
				if(!string.IsNullOrEmpty(filePath)) {
					if(File.Exists(filePath)) {
						EmFile.Delete(filePath);
					}
					StateMgr.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(StateMgr.Instance().GetCurState().GetType(),
						HouseType.e_3DType, filePath));
				}
			}
		}

		/// <summary>
		/// 切换到上个状态
		/// </summary>
		private void GotoPreState() {
			StateMgr.Instance().GotoStateAsync(typeof(CupOLState));
		}

		/// <summary>
		/// 当前UI显示时第走的函数
		/// </summary>
		protected override void OnShow() {
			// Each time the view appears, it fetches the detail view, reloads the categories and
			// syncs the view buttons.
			base.OnShow();

			m_goodItemDetailView = UIController.Instance().GetView<GoodItemDetailView>();

			ShowDefaultCategory(null);

			InitStateHighLight();
		}

		/// <summary>
		/// 产看默认分类
		/// </summary>
		public void ShowDefaultCategory(string categoryId) {
			// Runs the category request as a coroutine; InitCategory builds the tree from its
			// root.
			StartCoroutine(CategoryRequestData(categoryId));
		}

		/// <summary>
		/// 请求分类数据
		/// </summary>
		/// <returns></returns>
		IEnumerator CategoryRequestData(string categoryId) {
			// Returns at once while an earlier category request is still running, so overlapping
			// refreshes do not build duplicate trees.
			if(null != m_RequestCategory && !m_RequestCategory.IsFinished()) {
				yield break;
			}
			// m_catObj is emptied before the request, but the old buttons under CategoryRoot are
			// destroyed only after it completes, so the previous tree stays visible while loading.
			ClearCategoryBtn();

			m_RequestCategory = ThreadHelper.CreateUploader<NewCupboardCategoryRequest>(
				URLconfig.Instance().NewCupboardCategoryListUrl, m_Model.Cast<NewCupboardEditModel>());

			yield return new AsyncNetOp(m_RequestCategory);

			//分类物品清空
			foreach(var cat in CategoryRoot.transform.GetComponentsInChildren<Button>()) {
				Destroy(cat.gameObject);
			}

			RequestCategoryData(categoryId);

			// Cleared so that the running-request guard passes on the next call.
			m_RequestCategory = null;

		}

		/// <summary>
		/// 分类请求数据完成
		/// </summary>
		private void RequestCategoryData(string categoryId) {
			if(null == m_RequestCategory) {
				return;
			}
			UploadState state = m_RequestCategory.GetState();
			{
				// Only a finished request builds the tree and shows the goods area; any other
				// state leaves the category area empty.
				if(state == UploadState.US_Finished) {
					InitCategory();
					RightContentPanel.transform.parent.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// 將按钮加入列表中
		/// </summary>
		/// <param name="go">按钮</param>
		private void AddCategoryBtn(TreeView obj) {
			m_catObj.Add(obj);
		}

		/// <summary>
		/// 清空列表
		/// </summary>
		private void ClearCategoryBtn() {
			m_catObj.Clear();
		}

		/// <summary>
		/// 设置分类选中状态
		/// </summary>
		private void SetSele(TreeView obj) {
			// Unselected buttons get a transparent normal colour and grey text; selected ones get
			// the blue fill and white text.
			ColorBlock colorsNor, colorsSel;

			//预设正常颜色
			colorsNor = new ColorBlock {
				normalColor = new Color32(255, 255, 255, 0),
				pressedColor = new Color32(59, 94, 194, 255),
				highlightedColor = new Color32(59, 94, 194, 255),
				colorMultiplier = 1.0f
			};


			//预设选中颜色
			colorsSel = new ColorBlock {
				normalColor = new Color32(59, 94, 194, 255),
				pressedColor = new Color32(59, 94, 194, 255),
				highlightedColor = new Color32(59, 94, 194, 255),
				colorMultiplier = 1.0f
			};

			// reset all
			foreach(TreeView item in m_catObj) {
				item.go.GetComponent<Button>().colors = colorsNor;
				item.go.GetComponentInChildren<Text>().color = new Color32(86, 86, 86, 255);
			}

			// The clicked item is highlighted together with its ancestors: level 2 also marks its
			// parent, and level 3 its parent and grandparent. Any other level leaves everything in
			// the reset colours.
			switch(obj.categoryObjs.Level) {
				case 1: {
						obj.go.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
						obj.go.GetComponent<Button>().colors = colorsSel;
						break;
					}
				case 2: {
						obj.go.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
						obj.Parent.go.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
						obj.go.GetComponent<Button>().colors = colorsSel;
						obj.Parent.go.GetComponent<Button>().colors = colorsSel;
						break;
					}
				case 3: {
						obj.go.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
						obj.Parent.go.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
						obj.Parent.Parent.go.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
						obj.go.GetComponent<Button>().colors = colorsSel;
						obj.Parent.go.GetComponent<Button>().colors = colorsSel;
						obj.Parent.Parent.go.GetComponent<Button>().colors = colorsSel;
						break;
					}
			}
		}

		/// <summary>
		/// 加载服务器发来的分类数据
		/// </summary>
		/// <returns></returns>
		private void InitCategory() {
			// Top-level categories are those whose ParentId is "0"; they are placed under
			// CategoryRoot.
			TreeView treeView = new TreeView();
			treeView.CatSubPanel = CategoryRoot;
			CategoryRoot.GetComponent<RectTransform>().localPosition = Vector3.zero;
			CreateCategory(treeView, "0");
		}

		/// <summary>
		/// 创建树形分类树
		/// </summary>
		/// <param name="treeView"></param>
		/// <param name="id"></param>
		private void CreateCategory(TreeView treeView, string id) {
			// Builds only the direct children of id under treeView; deeper levels are created on
			// hover by HoverCategoryItem.
			var LinqQuery1 = m_Model.Cast<NewCupboardEditModel>().GetGoodsCategory().Where(m => m.ParentId == id).ToList();

			if(null == LinqQuery1) {
				return;
			}

			IList<NewCupboardGoods> CatList = LinqQuery1;
			foreach(NewCupboardGoods cateItem in CatList) {
				//上一级菜单数据
				var treeViewItem = treeView.AddItem(this.CategoryItemBtn, this.CatSubPanel, cateItem);
				treeViewItem.Header = cateItem.CategoryName;

				// Only leaf categories (IsEnd 1) load goods on click; inner ones only open and
				// close their children on hover.
				if(1 == cateItem.IsEnd) {
					treeViewItem.Click = ClickCategoryItem;
				} else {
					treeViewItem.Hover = HoverCategoryItem;
					treeViewItem.Exite = ExitHoverCategoryItem;
				}

				AddCategoryBtn(treeViewItem);
			}
		}

		/// <summary>
		/// 点击分类
		/// </summary>
		private void ClickCategoryItem(object sender, EventArgs args) {
			GoodsOption = CategoryOptionState.CategoryOption;
			TreeView obj = sender as TreeView;
			// The first click loads page 1 and stores on the tree item the model's GoodsItemPager
			// as it is right after the request starts; later clicks reload the stored page index.
			if(null == obj.Pager) {
				StartCoroutine(RequestGoodsList(obj.categoryObjs.GoodsCategoryId, 1, "", obj.categoryObjs.Level, m_Kind));
				obj.Pager = m_Model.Cast<NewCupboardEditModel>().GoodsItemPager;
			} else {
				StartCoroutine(RequestGoodsList(obj.categoryObjs.GoodsCategoryId, obj.Pager.CurrentPageIndex, "", obj.categoryObjs.Level, m_Kind));
			}
			// The clicked level is written into the model's current pager when one exists.
			if(m_Model.Cast<NewCupboardEditModel>().GoodsItemPager != null) {
				m_Model.Cast<NewCupboardEditModel>().GoodsItemPager.CategoryLevel = obj.categoryObjs.Level;
			}

			SetSele(obj);
		}

		/// <summary>
		/// 展开下一级
		/// </summary>
		private void HoverCategoryItem(object sender, EventArgs args) {
			TreeView obj = sender as TreeView;

			// 如果不是最后一层并且子类容器还不存在 
			if(obj.categoryObjs.IsEnd != 1 && null == obj.CatSubPanel) {
				// Children are built on the first hover; later hovers only show the existing
				// panel.
				CreateCategory(obj, obj.categoryObjs.GoodsCategoryId);
			} else
			// 如果不是最后一层并且子类容器存在 
			if(obj.categoryObjs.IsEnd != 1 && null != obj.CatSubPanel) {
				obj.ShowChildItems(true);
			}
		}

		/// <summary>
		/// 退出下一级
		/// </summary>
		private void ExitHoverCategoryItem(object sender, EventArgs args) {
			TreeView obj = sender as TreeView;

			// 如果子类容器存在 
			if(null != obj.CatSubPanel) {
				obj.ShowChildItems(false);
			}
		}
		#endregion

		#region 资源相关

		/// <summary>
		/// 请求列表数据
		/// </summary>
		public IEnumerator RequestGoodsList(string categoryId, int pageIndex, string keyWords, int level = 0, int kind = 1) {
			// Paging buttons, item slots and thumbnails are cleared before the request, so stale
			// results are not visible while waiting.
			PageDnBtn.SetActive(false);
			PageUpBtn.SetActive(false);

			foreach(var item in GoodsListBtn) {
				item.GetComponent<Image>().sprite = null;
				item.SetActive(false);
			}

			foreach(var item in PageBtnList) {
				item.SetActive(false);
			}

			Tool.LoadWaitForAnimation.Instance().LoadWaite(m_waitPrefab, RightContentPanel.transform.parent, true);
			Tool.LoadWaitForAnimation.Instance().LoadResponseMsg(m_ResponseMsg, RightContentPanel.transform.parent, false, ResMessages.DataAvailable);

			NewCupboardEditModel model = UIController.Instance().GetModel<NewCupboardEditView>() as NewCupboardEditModel;

			// Request arguments, in order: list URL, model, category id, page index, slot count,
			// keywords, level and kind.
			object[] objs = new object[] { URLconfig.Instance().ResourceListUrl, model, categoryId, pageIndex,
				GoodsListBtn.Length, keyWords,level, kind};

			m_RequestGoodList = ThreadHelper.CreateUploader<GoodsListRequest>(objs);

			// Once the request completes, RequestListData fills the slots from the model.
			yield return new AsyncNetOp(m_RequestGoodList);


			RequestListData();

		}

		/// <summary>
		/// 分类请求数据完成
		/// </summary>
		private void RequestListData() {
			if(null == m_RequestGoodList) {
				return;
			}

			// The spinner is removed whatever the outcome.
			Tool.LoadWaitForAnimation.Instance().LoadWaite(m_waitPrefab, RightContentPanel.transform.parent, false);

			UploadState state = m_RequestGoodList.GetState();

			// On success the model's page size is reset and its pager read; a missing pager or
			// zero items shows the DataAvailable message and leaves the slots empty.
			if(state == UploadState.US_Finished) {
				(UIController.Instance().GetModel<NewCupboardEditView>() as NewCupboardEditModel).ResetPageSize();

				PagerList<GoodsItem> pager = m_Model.Cast<NewCupboardEditModel>().GoodsItemPager;
				if(pager == null || pager.TotalItemCount == 0) {
					Tool.LoadWaitForAnimation.Instance().LoadResponseMsg(m_ResponseMsg, RightContentPanel.transform, true, ResMessages.DataAvailable);
					return;
				}
				LoadGoodsList(pager.GetPageList);
				RefreshCurrentPage(pager, pager.CategoryId);

				PageDnBtn.SetActive(true);
				PageUpBtn.SetActive(true);
				// The page-up and page-down handlers are reassigned on every load, so they capture
				// the latest pager. Each moves the page index by one and repeats the query that
				// GoodsOption names, with level 0.
				UIEventListener.Get(PageUpBtn).onClick = obj => {
					if(pager.HasPageUp) {
						pager.CurrentPageIndex -= 1;

						switch(GoodsOption) {
							case CategoryOptionState.CategoryOption:
								StartCoroutine(RequestGoodsList(pager.CategoryId, pager.CurrentPageIndex, "", 0, m_Kind));
								break;
							case CategoryOptionState.SearchOptions:
								StartCoroutine(RequestGoodsList("", pager.CurrentPageIndex, m_SearchText.text, 0, m_Kind));
								break;
						}
					}
				};

				UIEventListener.Get(PageDnBtn).onClick = obj => {
					if(pager.HasPageDn) {
						pager.CurrentPageIndex += 1;

						switch(GoodsOption) {
							case CategoryOptionState.CategoryOption:
								StartCoroutine(RequestGoodsList(pager.CategoryId, pager.CurrentPageIndex, "", 0, m_Kind));
								break;
							case CategoryOptionState.SearchOptions:
								StartCoroutine(RequestGoodsList("", pager.CurrentPageIndex, m_SearchText.text, 0, m_Kind));
								break;
						}
					}
				};
			} else {
				// Error code 40001 shows the same DataAvailable message as an empty result; any
				// other failure shows Unsuccess.
				if(m_RequestGoodList.GetErrorCode() == 40001) {
					Tool.LoadWaitForAnimation.Instance().LoadResponseMsg(m_ResponseMsg, RightContentPanel.transform.parent, true, ResMessages.DataAvailable);
				} else
					Tool.LoadWaitForAnimation.Instance().LoadResponseMsg(m_ResponseMsg, RightContentPanel.transform.parent, true, ResMessages.Unsuccess);
			}
		}

		/// <summary>
		/// 加载商品列表
		/// </summary>
		private void LoadGoodsList(IList<GoodsItem> lists) {
			//先全部禁用
			foreach(var item in GoodsListBtn) {
				item.SetActive(false);
			}

			//关掉列表中的所有协程
			for(int i = 0; i < listCoroutine.Count; i++) {
				StopCoroutine(listCoroutine[i]);
			}
			listCoroutine.Clear();

			Dictionary<string, GameObject> MaskImageList = new Dictionary<string, GameObject>();

			// Inum indexes the fixed slots, so the nth list item lands in the nth slot.
			int Inum = 0;
			//循环启用按钮
			foreach(var item in lists) {
				GameObject itemBtn = GoodsListBtn[Inum];
				itemBtn.SetActive(true);

				//UI组件RectTransform初始化
				Transform MaskImageTra = itemBtn.transform.Find("MaskImage");
				Transform TextTra = itemBtn.transform.Find("MaskImage/Text");
				Transform MarkImageTra = itemBtn.transform.Find("SelectedImage");
				// Overlays are reset to the not-downloaded look (mask at 80 by 80, text and
				// selected mark collapsed); UpdateResInfo changes them once it knows the download
				// state.
				MaskImageTra.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);
				TextTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
				MarkImageTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
				MaskImageTra.GetComponentInChildren<Text>().GetComponent<RectTransform>().sizeDelta = Vector2.zero;

				Image img = itemBtn.GetComponent<Image>();
				if(img != null) {
					Tool.LoadWaitForAnimation.Instance().LoadWaite(m_waitPrefab, itemBtn.transform, true);
					// Thumbnails already on disk load from LocalPath; the others are downloaded by
					// GetImg, whose coroutine is tracked so that a reload can stop it.
					if(item.IsExists) {
						Tool.LoadImg.Instance().LoadTexture(item.LocalPath, delegate (string path, Texture2D texture, object obj) {
							if(texture != null) {
								(obj as Image).sprite = Sprite.Create(texture,
																	  new Rect(0, 0, texture.width, texture.height),
									new Vector2(0.5f, 0.5f));
							}
						}, img);
					} else {
						listCoroutine.Add(StartCoroutine(GetImg(img, item)));
					}

					StartCoroutine(UpdateResInfo(item.ResGuid, itemBtn, MaskImageTra, TextTra, MarkImageTra));
				}

				// Keys are ResGuid values, and Dictionary.Add throws if one page holds the same
				// ResGuid twice.
				MaskImageList.Add(item.ResGuid, MaskImageTra.gameObject);

				//设置点击事件
				UIEventListener itemEvent = UIEventListener.Get(itemBtn);
				itemEvent.onClick = ClickGoodsItem;
				itemEvent.onEnter = HoverGoodsItem;
				itemEvent.onExit = ExitGoodsItem;

				// User data is {GoodsItem, Image}; the click, hover and drag handlers read index 0
				// as the item and index 1 as the thumbnail.
				itemEvent.m_UserData = new object[] { item, img };

				Inum += 1;
			}
			//之后的按钮置空
			for(int Kct = lists.Count; Kct < GoodsListBtn.Length; Kct++) {
				GoodsListBtn[Kct].SetActive(false);
			}
		}

		/// <summary>
		/// 显示图片
		/// </summary>
		private IEnumerator GetImg(Image img, GoodsItem item) {
			object[] objs = new object[] { item.ImgUrl, item.LocalPath, 10000, item };

			GoodsImgDownload imgDownload = ThreadHelper.CreateImageDownloader<GoodsImgDownload>(objs);
			yield return new AsyncNetOp(imgDownload);

			// After a successful download, the image is loaded from LocalPath, the same path used
			// for cached thumbnails; a failed download leaves the slot without a sprite.
			if(imgDownload.IsDownloadSuccess()) {
				Tool.LoadImg.Instance().LoadTexture(item.LocalPath, delegate (string path, Texture2D texture, object userObj) {
					Image tmpImg = userObj as Image;
					if(texture != null && tmpImg != null) {
						tmpImg.sprite = Sprite.Create(texture,
													  new Rect(0, 0, texture.width, texture.height),
							new Vector2(0.5f, 0.5f));
					}
				}, img);
			}
		}

		/// <summary>
		/// 循环检测模型下载状态
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="obj"></param>
		/// <param name="MaskImgTra"></param>
		/// <param name="TextTra"></param>
		/// <param name="MarkImg"></param>
		/// <returns></returns>
		private IEnumerator UpdateResInfo(string guid, GameObject obj, Transform MaskImgTra, Transform TextTra, Transform MarkImg) {
			//如果已经开始下载了
			if(m_Model.Cast<NewCupboardEditModel>().GetResDowloadProgress(guid) > -0.0001f) {
				// A download progress of 0 or more means this model's download has already begun,
				// so only the spinner is removed and the overlay left as it is; only negative
				// progress goes on to ask the server.
				Tool.LoadWaitForAnimation.Instance().LoadWaite(m_waitPrefab, obj.transform, false);
				yield break;
			}

			var downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(guid);
			yield return new AsyncNetOp(downloadResInfo);

			//不用等待动画了
			Tool.LoadWaitForAnimation.Instance().LoadWaite(m_waitPrefab, obj.transform, false);
			//读取模型信息（更新阶段，开始下载）

			if(downloadResInfo.IsUploadSuccess()) {
				//更新为最新时候
				Resource onlineRes = downloadResInfo.GetResource();
				// A resource that the model reports as needing an update shows the full mask, as
				// if it were not downloaded.
				if(m_Model.Cast<NewCupboardEditModel>().IsDownloadUpdate(onlineRes)) {
					MaskImgTra.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);
					MaskImgTra.GetComponent<Image>().fillAmount = 1.0f;
					TextTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					MarkImg.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					yield break;
				}
			}

			Resource stInfo = ResourceManager.Instance().GetResourcesByGuid(guid);
			// Otherwise the overlay follows the local file: the selected mark when the asset
			// exists, the full mask when it is missing.
			if(stInfo != null && File.Exists(stInfo.GetAssetPathByLevel())) {
				MaskImgTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
				MaskImgTra.GetComponent<Image>().fillAmount = 0.0f;
				TextTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
				MarkImg.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);
			} else {
				MaskImgTra.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);
				MaskImgTra.GetComponent<Image>().fillAmount = 1.0f;
				TextTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
				MarkImg.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			}
		}

		/// <summary>
		/// 点击资源
		/// </summary>
		private void ClickGoodsItem(GameObject obj) {
			// A click only starts the download check; placing starts in DownloadResource once the
			// asset is on disk.
			string guid = ((obj.GetComponent<UIEventListener>().m_UserData as object[])[0] as GoodsItem).ResGuid;

			// 下载资源
			StartCoroutine(DownloadResource(obj, guid));
		}

		/// <summary>
		/// 放置到镜头前
		/// </summary>
		private void HoverGoodsItem(GameObject obj) {
			GoodsItem item = (obj.GetComponent<UIEventListener>().m_UserData as object[])[0] as GoodsItem;
			// A GoodsGuid of "0" adds the item to the detail view and shows a tip; other items
			// show info only if the detail view already holds them.
			if("0" == item.GoodsGuid) {
				m_goodItemDetailView.AddGoodItem(item.ResGuid, obj, item.Name);
				m_goodItemDetailView.ShowGoodItemTip(item.ResGuid, true);
			} else if(m_goodItemDetailView.ContainItem(item.ResGuid)) {
				m_goodItemDetailView.ShowGoodItemInfo(item.ResGuid, true);
			}
		}

		/// <summary>
		/// 鼠标离开
		/// </summary>
		private void ExitGoodsItem(GameObject obj) {
			GoodsItem item = (obj.GetComponent<UIEventListener>().m_UserData as object[])[0] as GoodsItem;

			if(m_goodItemDetailView.ContainItem(item.ResGuid)) {
				m_goodItemDetailView.ShowGoodItemInfo(item.ResGuid, false);
				m_goodItemDetailView.ShowGoodItemTip(item.ResGuid, false);
			}
		}

		/// <summary>
		/// 下载资源
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="guid"></param>
		/// <returns></returns>
		private IEnumerator DownloadResource(GameObject obj, string guid) {
			Transform MaskImgTra = obj.transform.Find("MaskImage");
			Transform TextTra = obj.transform.Find("MaskImage/Text");
			Transform MarkImg = obj.transform.Find("SelectedImage");

			// 获取信息
			var downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(guid);
			yield return new AsyncNetOp(downloadResInfo);

			if(downloadResInfo.IsUploadSuccess()) {
				Resource downRes = ResourceManager.Instance().GetResourcesByGuid(guid);
				// A local asset with no pending update (TrySetUpdate returns false) is used at
				// once; otherwise the resource from the info response is downloaded.
				if(downRes != null && File.Exists(downRes.GetAssetPathByLevel()) && !downloadResInfo.TrySetUpdate(downRes)) {
					if(ClickGoodsItemOprations != null) {
						ClickGoodsItemOprations(obj, obj.GetComponent<UIEventListener>().m_UserData);
					}

					MaskImgTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					MaskImgTra.GetComponent<Image>().fillAmount = 0.0f;
					TextTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					MarkImg.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);

					yield break;
				}
				// 可以下载
				Resource res = downloadResInfo.GetResource();
				DownloadRes downloader = DownloadRes.PostDowloadRes(res);
				yield return new AsyncNetOp(downloader);


				// Both success paths end the same way: ClickGoodsItemOprations starts the drag and
				// the overlay switches to the selected mark.
				if(downloader.IsDownloadSuccess() && File.Exists(res.GetAssetPathByLevel())) {
					if(ClickGoodsItemOprations != null) {
						ClickGoodsItemOprations(obj, obj.GetComponent<UIEventListener>().m_UserData);
					}

					MaskImgTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					MaskImgTra.GetComponent<Image>().fillAmount = 0.0f;
					TextTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					MarkImg.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);

					yield break;
				}
			}

			// Reached when the info request fails or the download does not produce the file; the
			// overlay returns to the not-downloaded look and a message is logged.
			MaskImgTra.GetComponent<RectTransform>().sizeDelta = new Vector2(80.0f, 80.0f);
			TextTra.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			MarkImg.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			Text textObj = MaskImgTra.GetComponentInChildren<Text>();
			if(textObj != null) {
				textObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			}

			UIHelper.Instance().LogMessage("下载资源失败 +1：" + downloadResInfo.GetErrorMsg(), HUD.MessageColor.Black);
		}

		/// <summary>
		/// 启用资源物件
		/// </summary>
		private void ClickGoodsItemOprational(GameObject obj, object userData) {
			// Enters drag mode with the item's thumbnail as the preview and draws it once at once;
			// DrawGoodsItem keeps drawing it on each UI render until a button is released.
			Image image = (userData as object[])[1] as Image;
			ImgObj = image;
			// 拖拽状态
			m_IsDragMove = true;
			m_MousePos = Input.mousePosition;
			// An 80 by 80 quad centred on the mouse, with corners listed bottom-left, top-left,
			// top-right, bottom-right to match the UVs below.
			Vector2[] Tri = new Vector2[4] {new Vector2(m_MousePos.x-40, m_MousePos.y - 40), new Vector2(m_MousePos.x - 40, m_MousePos.y + 40),
											 new Vector2(m_MousePos.x+40, m_MousePos.y + 40), new Vector2(m_MousePos.x+40, m_MousePos.y - 40)};

			Vector2[] Uvs = new Vector2[4] {Vector2.zero, Vector2.up, Vector2.one, Vector2.right};

			Material tmpMaterial = MaterialPool.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);

			if(tmpMaterial != null && ImgObj != null && ImgObj.sprite != null && ImgObj.sprite.texture != null) {
				tmpMaterial.SetTexture("_MainTex", ImgObj.sprite.texture);
				tmpMaterial.SetColor("_Color", new Color32(255, 255, 255, 170));
				GLDraw.DrawQuad2D(Tri.ToList(), Uvs.ToList(), tmpMaterial);
			}

			//设置HUD模型信息
			m_IsClickedGoodsItem = obj;
			// Saved for EndClickGoodsItem, which performs the drop on left-button release.
			m_ObjUserDate = userData;
		}

		/// <summary>
		/// 更新分页按钮
		/// </summary>
		/// <param name="pager"></param>
		private void RefreshCurrentPage(PagerList<GoodsItem> pager, string categoryId) {
			foreach(var item in PageBtnList) {
				item.SetActive(false);
			}

			// startIndex is the page number before the first button: the current page rounded down
			// to a multiple of the button count.
			int startIndex = pager.CurrentPageIndex - pager.CurrentPageIndex % this.PageBtnList.Length;
			int EndIndex = this.PageBtnList.Length;

			// Worked example with 5 buttons and 12 pages: page 7 gives startIndex 5 and labels 6
			// to 10. Page 10 is a multiple of 5, so startIndex is pulled back to 5 and the labels
			// stay 6 to 10. Page 11 is past 12 minus 2, so only 2 buttons show, labelled 11 and
			// 12.
			if(pager.TotalPageCount >= this.PageBtnList.Length) {
				int counts = pager.TotalPageCount % this.PageBtnList.Length;
				if(pager.CurrentPageIndex % this.PageBtnList.Length == 0) {
					EndIndex = this.PageBtnList.Length;
					startIndex = pager.CurrentPageIndex - this.PageBtnList.Length;
				}
				if(counts != 0 && pager.CurrentPageIndex > pager.TotalPageCount - counts) {
					EndIndex = counts;
				}
				for(int i = 0; i < EndIndex; i++) {
					PageBtnList[i].SetActive(true);
					Text obj = this.PageBtnList[i].GetComponentInChildren<Text>();
					int size = startIndex + i + 1;
					obj.text = size.ToString();
					// Each button reads its page number back from its own label with int.Parse, so
					// the label must stay a plain integer.
					UIEventListener.Get(this.PageBtnList[i]).onClick = delegate (GameObject go) {
						Text goText = go.GetComponentInChildren<Text>();
						pager.CurrentPageIndex = int.Parse(goText.text);
						switch(GoodsOption) {
							case CategoryOptionState.CategoryOption:
								StartCoroutine(RequestGoodsList(categoryId, pager.CurrentPageIndex, "", 0, m_Kind));
								break;
							case CategoryOptionState.SearchOptions:
								StartCoroutine(RequestGoodsList("", pager.CurrentPageIndex, m_SearchText.text, 0, m_Kind));
								break;
						}

					};
				}
				RectTransform Dn = PageDnBtn.GetComponent<RectTransform>();
				RectTransform transOne = PageBtnList[EndIndex - 1].GetComponent<RectTransform>();
				// Places the next-page button: fewer than 3 visible buttons puts it at y 0 just
				// after the last one, 3 to 5 puts it at a fixed spot at y -38, and more puts it
				// after the last button at y -38.
				if(EndIndex < 3) {
					Dn.anchoredPosition = new Vector3(transOne.anchoredPosition.x + 25.0f, 0, 0);


				} else if(EndIndex >= 3 && EndIndex <= 5) {
					Dn.anchoredPosition = new Vector3(0, -38.0f, 0);

				} else {
					Dn.anchoredPosition = new Vector3(transOne.anchoredPosition.x + 25.0f, -38.0f, 0);
				}
			} else {
				// With fewer pages than buttons, one button is shown per page and the rest are
				// disabled below.
				for(int i = 0; i < pager.TotalPageCount; i++) {
					PageBtnList[i].SetActive(true);
					Text obj = this.PageBtnList[i].GetComponentInChildren<Text>();
					int size = startIndex + i + 1;
					obj.text = size.ToString();
					UIEventListener.Get(this.PageBtnList[i]).onClick = delegate (GameObject go) {
						Text goText = go.GetComponentInChildren<Text>();
						pager.CurrentPageIndex = int.Parse(goText.text);
						switch(GoodsOption) {
							case CategoryOptionState.CategoryOption:
								StartCoroutine(RequestGoodsList(categoryId, pager.CurrentPageIndex, "", 0, m_Kind));
								break;
							case CategoryOptionState.SearchOptions:
								StartCoroutine(RequestGoodsList("", pager.CurrentPageIndex, m_SearchText.text, 0, m_Kind));
								break;
						}

					};
				}
				//禁用多余按钮
				for(int i = pager.TotalPageCount; i < this.PageBtnList.Length; i++) {
					PageBtnList[i].SetActive(false);
				}
				RectTransform Dn = PageDnBtn.GetComponent<RectTransform>();
				RectTransform transOne = PageBtnList[pager.TotalPageCount - 1].GetComponentInChildren<RectTransform>();
				if(pager.TotalPageCount < 3) {
					Dn.anchoredPosition = new Vector3(transOne.anchoredPosition.x + 25.0f, 0, 0);


				} else if(pager.TotalPageCount >= 3 && pager.TotalPageCount <= 5) {
					Dn.anchoredPosition = new Vector3(0, -38.0f, 0);

				} else {
					Dn.anchoredPosition = new Vector3(transOne.anchoredPosition.x + 25.0f, -38.0f, 0);
				}
			}

			// The highlighted button index is the current page modulo the button count.
			ButtonSelected.Instance().SelectedBtnHighLighted((pager.CurrentPageIndex) % PageBtnList.Length,
																		nomalCol,
																		pressCol,
																		highLightCol,
																		selectedCol,
																		this.PageBtnList);
		}

		/// <summary>
		/// 请求物件信息
		/// </summary>
		private void RequestGoodsInfoData() {
			// Only a finished goods-info request reaches the detail view.
			if(null == this.m_reqGoodsInfo) {
				return;
			}

			UploadState state = this.m_reqGoodsInfo.GetState();

			if(state == UploadState.US_Finished) {
				ReqGoodsResCallBack(m_reqGoodsInfo.GetResGuid(), m_reqGoodsInfo.GetSender(), m_reqGoodsInfo.GetGoodsInfo(), true);
			}
		}

		/// <summary>
		/// 请求物件信息
		/// </summary>
		private void ReqGoodsResCallBack(string guid, GameObject item, GoodsInfo info, bool bSuccess) {
			m_goodItemDetailView.AddGoodItem(guid, item, info);
			m_goodItemDetailView.ShowGoodItemInfo(guid, true);
		}
		#endregion

		#region 响应处理

		/// <summary>
		/// Left-button down is consumed during a drag and on the mini-map; it also resets the moved
		/// flag that OnLButtonUp checks.
		/// </summary>
		public override bool OnLButtonDown(Vector3 pos) {

			if(m_IsDragMove) {
				return true;
			}

			m_bMouseMoved = false;
			if(ScreenPointTest(m_CornerMap, ((Vector2)pos))) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// 地图事件
		/// </summary>
		public override bool OnLButtonUp(Vector3 pos) {

			//结束拖动物体
			if(m_IsDragMove) {
				// A release during a drag performs the drop.
				EndClickGoodsItem();
				return true;
			}

			// A release without movement on the mini-map counts as a click. Only the perspective
			// state moves the camera, but the click is consumed in every state.
			if(!m_bMouseMoved && ScreenPointTest(m_CornerMap, ((Vector2)pos))) {
				if(StateMgr.Instance().GetCurState() is NewcupRState) {
					Vector3[] fourCornersArray = new Vector3[4];
					Vector2 rectPos = Vector2.zero;
					m_CornerMap.GetWorldCorners(fourCornersArray);
					// Unity's GetWorldCorners order is bottom-left, top-left, top-right,
					// bottom-right, so these lines give the map rect's centre; the offset from it,
					// divided by the canvas scale, is turned into a world position.
					rectPos.x = (fourCornersArray[0].x + fourCornersArray[3].x) * 0.5f;
					rectPos.y = (fourCornersArray[0].y + fourCornersArray[1].y) * 0.5f;

					Vector2 posObj = ((Vector2)pos) - rectPos;
					Vector2 result = MainGameLoop.Get().MapPos2WorldPos(posObj / m_Canvas.scaleFactor);
					int iResult = CGMath.PointRectTest(House.Instance().GetCurrentFloor().GetBound(), result);
					// The camera moves only when the point is inside the floor bound
					// (PointRectTest result 1) and inside a room; y is the floor's start height.
					if(1 == iResult && House.Instance().IsPos2DInRoom(result)) {
						Floor currFloor = House.Instance().GetCurrentFloor();
						Vector3 posObj2 = CGMath.Vector2ToVector3(result, currFloor.GetStartHeight());

						CameraMgr.CameraManager.Instance().Current.SetPosition(posObj2);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 更新物件视角图标
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public override bool OnRButtonDown(Vector3 pos) {

			// Right-button down is consumed during a drag, and the matching release cancels the
			// drag without placing anything.
			if(m_IsDragMove) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// 结束拖动物体
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		public override bool OnRButtonUp(Vector3 pos) {
			// Clears only the drag flag; the saved slot and user data stay until the next drop.
			if(m_IsDragMove) {
				m_IsDragMove = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// 拖拽物体
		/// </summary>
		/// <param name="pos"></param>
		public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey) {
			// Any movement marks the mouse as moved and updates the preview position.
			m_bMouseMoved = true;
			UpdateMousePos();

			return false;
		}

		/// <summary>
		/// 绘制物件
		/// </summary>
		private void DrawGoodsItem() {
			// The same 80 by 80 quad as in ClickGoodsItemOprational, redrawn at the latest mouse
			// position on every UI render while dragging.
			if(m_IsDragMove) {
				Vector2[] Tri = new Vector2[4]{
								new Vector2(m_MousePos.x-40, m_MousePos.y - 40),
								new Vector2(m_MousePos.x - 40,m_MousePos.y + 40),
								new Vector2(m_MousePos.x+40, m_MousePos.y + 40),
								new Vector2(m_MousePos.x+40, m_MousePos.y - 40)};

				Vector2[] Uvs = new Vector2[4] {Vector2.zero, Vector2.up, Vector2.one, Vector2.right};
				Material tmpMaterial = MaterialPool.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);

				if(tmpMaterial != null && ImgObj != null && ImgObj.sprite != null && ImgObj.sprite.texture != null) {
					tmpMaterial.SetTexture("_MainTex", ImgObj.sprite.texture);
					tmpMaterial.SetColor("_Color", new Color32(255, 255, 255, 170));
					GLDraw.DrawQuad2D(Tri.ToList(), Uvs.ToList(), tmpMaterial);
				}
			}
		}

		/// <summary>
		/// 绘制监视点
		/// </summary>
		private void DrawCamera() {
			// Drawn only in the perspective state.
			if(StateMgr.Instance().GetCurState().GetType() != typeof(NewcupRState))
				return;

			Vector3 pos = CameraManager.Instance().Current.GetCamera().transform.parent.GetComponent<CharacterController>().transform.position;
			// The reverse of the mini-map click: world position to map offset, scaled by the
			// canvas, plus the map centre.
			Vector2 cameraPos = MainGameLoop.Get().WorldPosMapPos2(pos) * m_Canvas.scaleFactor;

			Vector3[] fourCornersArray = new Vector3[4];
			Vector2 rectPos = Vector2.zero;
			m_CornerMap.GetWorldCorners(fourCornersArray);
			rectPos.x = (fourCornersArray[0].x + fourCornersArray[3].x) * 0.5f;
			rectPos.y = (fourCornersArray[0].y + fourCornersArray[1].y) * 0.5f;

			Vector2 posObj3 = Vector2.zero;
			posObj3 = cameraPos + rectPos;

			Vector2 vForward = CGMath.Vector3ToVector2(CameraManager.Instance().Current.GetCamera().transform.forward).normalized;
			// y is flipped when the forward direction is moved into map space; the marker is a 30
			// by 30 quad extending forward from the camera point, plus a small yellow dot.
			vForward.y = vForward.y * -1.0f;
			Vector2 vRight = CGMath.VectorNormal(vForward);
			Vector2[] vertices = new Vector2[4] {
									posObj3 - vRight * 0.5f *30.0f,
									posObj3 - vRight * 0.5f *30.0f + vForward*30.0f,
									posObj3 + vRight * 0.5f *30.0f + vForward*30.0f,
									posObj3 + vRight * 0.5f *30.0f };

			Vector2[] uvs = new Vector2[4] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right };
			Material tmpMaterial = MaterialPool.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
			tmpMaterial.SetTexture("_MainTex", DefaultProperty.CAMERA_TARGET_TEXTURE);
			tmpMaterial.SetColor("_Color", Color.white);

			GLDraw.DrawQuad2D(vertices.ToList(), uvs.ToList(), tmpMaterial);
			GLDraw.DrawRoundFace2D(posObj3, 3.0f, Color.yellow);
		}

		/// <summary>
		/// 2D事件执行函数
		/// </summary>
		public override void OnRenderUI() {
			//绘制新增物件
			DrawGoodsItem();
			//绘制监视点
			if(m_Model.Cast<NewCupboardEditModel>().IsDrawCamera)
				DrawCamera();
		}

		#endregion

		#region 与商城和资源下载相关


		/// <summary>
		/// 保存物件数据
		/// </summary>
		private void EndDragGoodItem(GameObject obj, object userData) {
			// Drag mode ends before any check, so a failed drop does not leave it on.
			m_IsDragMove = false;

			//获取实际物体
			GoodsItem tmpItem = (userData as object[])[0] as GoodsItem;

			if(tmpItem == null) {
				throw new InvalidOperationException(
					"EndDragGoodItem needs GoodsItem to be set.");
			}

			string dragResGuid = tmpItem.ResGuid;

			HitResult hit;

			Camera mainCamera = Sington<CameraManager>.Instance().GetCamera();
			Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			// A drop needs the ray under the cursor to hit something placeable: a polygon tied to
			// an object, an Object3D or a custom mesh. Any other hit drops nothing, with no
			// message.
			if(HitCheck.HSRaycast(ray, out hit, HitCheck.DefaultCheckedLayers)) {
				if(hit.HitPolyon != null && hit.HitPolyon.ObjRelated != null || hit.HitObject3D != null || hit.HitCustomMesh != null) {
					Resource stInfo = ResourceManager.Instance().GetResourcesByGuid(dragResGuid);
					// The asset must already be on disk; otherwise the user is asked to click the
					// image to download it first.
					if(stInfo != null && !string.IsNullOrEmpty(stInfo.GetAssetPathByLevel()) && File.Exists(stInfo.GetAssetPathByLevel())) {
						MainGameLoop.Get().ProcessDrag(hit,
							stInfo, OnDragResource);
					} else {
						UIHelper.Instance().LogMessage("请先点击图片下载资源。", HUD.MessageColor.Black);
					}
				}
			}
			// Cleared whether or not the drop succeeded, so each click places at most once.
			m_ObjUserDate = null;
			m_IsClickedGoodsItem = null;
		}

		public void EndClickGoodsItem() {
			// Does nothing unless a goods item was clicked first.
			if(m_ObjUserDate != null && m_IsClickedGoodsItem != null) {
				EndDragGoodItem(m_IsClickedGoodsItem, m_ObjUserDate);
			}
		}

		private void OnDragResource(Resource dragRes, bool bIsMaterial, object objOwner, Vector3 vPos = default(Vector3), Quaternion qRot = default(Quaternion), Object3D obj = null) {
			// Called back by ProcessDrag; if the asset file is missing, it only starts a download.
			if(File.Exists(dragRes.GetAssetPathByLevel())) {
				if(!bIsMaterial) {
					// Models are spawned as a CupboardItem with unit scale, a deep copy of the
					// resource and the placement type taken from the resource's Position value;
					// End is called only when the spawn returns an object.
					Obj3DCreateAction action = null;
					//创建物品
					action = ActionManager.Get(ActionType.AMT_Cupboard).Begin<Obj3DCreateAction>(objOwner);
					if(action.Spawn<CupboardItem>(dragRes.GetAssetPathByLevel(),
						dragRes.GetSize(),
						vPos, qRot,
						Vector3.one,
						dragRes.DeepCopy(),
						(PlaceType)dragRes.Position) != null && action != null) {
						//结束
						ActionManager.Get(ActionType.AMT_Cupboard).End(action, ((UIController.Instance().StateMainView as NewCupboardEditView).UpdateUndoRedo));
					}
				} else if(objOwner is Object3DMaterialChange) {
					// A material dropped on an Object3DMaterialChange becomes one undoable
					// material-change action; a material dropped on anything else is ignored.
					ActionManager actionManager = ActionManager.Get(ActionType.AMT_Cupboard);

					Object3DMaterialChange matObj = objOwner as Object3DMaterialChange;
					actionManager.Begin<Obj3DMatChangeAction>(new List<Object3DMaterialChange>() { matObj },new List<Resource>() { dragRes });

					actionManager.End(((UIController.Instance().StateMainView as NewCupboardEditView).UpdateUndoRedo));
				}
			} else {
				DownloadRes.PostDowloadRes(dragRes);
			}
		}

		private IEnumerator LoadImg(Image img, string filePath) {
			string path = "file://" + filePath;
			using(WWW www = new WWW(path)) {
				yield return www;

				if(String.IsNullOrEmpty(www.error)) {
					img.sprite = Sprite.Create(www.texture,
													  new Rect(0, 0, www.texture.width, www.texture.height),
													  new Vector2(0.5f, 0.5f));
				}
			}
		}
		#endregion

		#region 门和橱柜关联检测

		/// <summary>
		/// 拖拽物体到物体门的范围 : 对应用户可以放置门的函数方法
		/// </summary>
		public bool AdjustDoorfaceLocation(HitResult hit, CupboardItem SelectCup, out Vector3 vPos, ref Quaternion qRot) {
			// Returns false without touching attachment data when the ray did not hit an Object3D;
			// vPos then stays at the hit point.
			vPos = hit.HitInfo.point;

			if(hit.HitObject3D != null) {
				// 橱柜转换
				CupboardItem hitCup = hit.HitObject3D as CupboardItem;
				CupboardItem addCup = SelectCup as CupboardItem;

				// 类型判断
				if(null != hitCup && null != addCup) {
					Vector3[] worldPoints;
					UIController.Instance().GetView<CupboardEditView>().GetStartPoint(hitCup, out worldPoints);
					Vector3 moveDir = hitCup.GetTransform().TransformVector(Vector3.forward);

					Vector3 hitCupBoadSize = hitCup.GetSpawnInfo().GetSize();
					Vector3 hitCupBoadScale = hitCup.GetSpawnInfo().GetScale();

					Vector3 dropCupBoadSize = addCup.GetSpawnInfo().GetSize();
					Vector3 dropCupBoadScale = addCup.GetSpawnInfo().GetScale();

					// The door face is pushed out from the hit cupboard's centre along its forward
					// axis by half the sum of both depths, then lifted by half the cupboard's
					// height. Depths 0.6 and 0.02 at scale 1 put it 0.31 forward, and a height of
					// 0.8 lifts it 0.4.
					Vector3 vPos1 = moveDir * (hitCupBoadSize.z * hitCupBoadScale.z + dropCupBoadScale.z * dropCupBoadSize.z) * 0.5f
											+ hitCup.GetPosition();

					vPos = vPos1 + new Vector3(0, hitCupBoadSize.y * hitCupBoadScale.y / 2.0f);

					if(hit.HitObject3D == null) {
						vPos = hit.HitInfo.point;
					}

					// Records on the new part the hit cupboard's resource Guid and the
					// centre-to-centre distance as text.
					addCup.AttachObjGuid = (hitCup.GetSpawnInfo().GetUserData() as Resource).Guid;
					string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
					addCup.AttachDistance = temStr;
				} else {
					// When the hit object is not a CupboardItem, the part keeps its stored spawn
					// position.
					vPos = addCup.GetSpawnInfo().GetPosition();
					Resource tmpRes = null != hitCup ? hitCup.GetSpawnInfo().GetUserData() as Resource : null;
					if(null != tmpRes) {
						addCup.AttachObjGuid = tmpRes.Guid;
						string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
						addCup.AttachDistance = temStr;
					}
				}

				return true;
			}

			return false;
		}


		/// <summary>
		/// 拖拽物体到橱柜门的范围 : 对应用户可以放置橱柜手柄的函数方法
		/// </summary>
		public bool AdjustHandlerLocation(HitResult hit, CupboardItem SelectCup, out Vector3 vPos, ref Quaternion qRot) {
			vPos = hit.HitInfo.point;

			if(hit.HitObject3D != null) {
				// 橱柜转换
				CupboardItem hitCup = hit.HitObject3D as CupboardItem;
				CupboardItem addCup = SelectCup as CupboardItem;

				// 类型判断
				if(null != hitCup && null != addCup && hitCup.GetSpawnInfo().GetPlaceType() == PlaceType.FCL_DoorFace) {
					// Handles attach only to door faces; hitting another cupboard part keeps the
					// stored position but still copies that part's rotation and attachment data.
					Vector3[] worldPoints;
					UIController.Instance().GetView<CupboardEditView>().GetStartPoint(hitCup, out worldPoints);
					Plane plane = new Plane();
					// Uses the plane through three start points of the door face.
					// ProjectOnPlane(p, n) minus distance times n moves p onto that plane along
					// its normal, since Unity's Plane satisfies dot(n, x) + distance = 0.
					plane.Set3Points(worldPoints[0], worldPoints[1], worldPoints[2]);
					// The handle takes the door face's rotation.
					qRot = hitCup.GetRotation();
					vPos = Vector3.ProjectOnPlane(hit.HitInfo.point, plane.normal) - plane.distance * plane.normal;

					addCup.AttachObjGuid = (hitCup.GetSpawnInfo().GetUserData() as Resource).Guid;
					string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
					addCup.AttachDistance = temStr;
				} else {
					vPos = addCup.GetSpawnInfo().GetPosition();
					if(null != hitCup) {
						qRot = hitCup.GetRotation();

						addCup.AttachObjGuid = (hitCup.GetSpawnInfo().GetUserData() as Resource).Guid;
						string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
						addCup.AttachDistance = temStr;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// 拖拽物体到橱柜抽屉的范围 : 对应用户可以放置橱柜抽屉的函数方法
		/// </summary>
		public bool AdjustDrawerLocation(HitResult hit, CupboardItem SelectCup, out Vector3 vPos, ref Quaternion qRot) {
			vPos = hit.HitInfo.point;

			if(hit.HitObject3D != null) {
				// 橱柜转换
				CupboardItem hitCup = hit.HitObject3D as CupboardItem;
				CupboardItem addCup = SelectCup as CupboardItem;

				// 类型判断
				if(null != hitCup && null != addCup) {

					// Only world z is adjusted: the drawer's back is set flush with the hit
					// cupboard's front plus a 0.001 offset. z 1.0, depth 0.6 and drawer depth 0.5
					// give 1.0 + 0.3 − 0.25 + 0.001 = 1.051; x and y stay at the hit point.
					float thinkness = hitCup.GetSpawnInfo().GetSize().z;
					float delta = 0.001f; //增加offset

					vPos.z = hitCup.GetPosition().z + thinkness / 2.0f - addCup.GetSpawnInfo().GetSize().z / 2.0f + delta;
					addCup.AttachObjGuid = (hitCup.GetSpawnInfo().GetUserData() as Resource).Guid;
					string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
					addCup.AttachDistance = temStr;

				} else {
					vPos = SelectCup.GetSpawnInfo().GetPosition();
					if(null != hitCup) {
						addCup.AttachObjGuid = (hitCup.GetSpawnInfo().GetUserData() as Resource).Guid;
						string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
						addCup.AttachDistance = temStr;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// 拖拽物体到橱柜墙面的范围 : 对应用户可以放置橱柜墙面的函数方法
		/// </summary>
		public bool AdjustWallCupLocation(HitResult hit, CupboardItem SelectCup, out Vector3 vPos, ref Quaternion qRot) {
			vPos = hit.HitInfo.point;

			if(hit.HitObject3D != null) {
				// 橱柜转换
				CupboardItem hitCup = hit.HitObject3D as CupboardItem;
				CupboardItem addCup = SelectCup as CupboardItem;

				if(null != hitCup && null != addCup) {

					Vector3[] worldPoints;
					// The same projection as for handles, but onto the plane through the hit
					// cupboard's top points, so a wall part lands on the top face.
					UIController.Instance().GetView<CupboardEditView>().GetTopPoints(hitCup, out worldPoints);
					Plane plane = new Plane();
					plane.Set3Points(worldPoints[0], worldPoints[1], worldPoints[2]);
					qRot = hitCup.GetRotation();
					vPos = Vector3.ProjectOnPlane(hit.HitInfo.point, plane.normal) - plane.distance * plane.normal;

					addCup.AttachObjGuid = (hitCup.GetSpawnInfo().GetUserData() as Resource).Guid;
					string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
					addCup.AttachDistance = temStr;
				} else {
					vPos = SelectCup.GetSpawnInfo().GetPosition();
					if(null != hitCup) {
						addCup.AttachObjGuid = (hitCup.GetSpawnInfo().GetUserData() as Resource).Guid;
						string temStr = Vector3.Distance(hitCup.GetTransform().position, addCup.GetTransform().position).ToString();
						addCup.AttachDistance = temStr;
					}
				}

				return true;
			}

			return false;
		}

		#endregion

		#region 清空和撤回功能

		/// <summary>
		/// Clears the house's cupboard items directly rather than through a delete action, then
		/// resets the right menu and hides the axis gizmo.
		/// </summary>
		public void ClearAllCupboardItems() {
			House.Instance().ClearAllCupboardItem();
			(StateMgr.Instance().GetCurState() as NewCupboardEditState).RightMenuSwitch(View3DFlag.None);
			Axis3D.Instance().HideAxis();
		}

		public void UpdateUndoRedo() {
			ActionManager actionManager = ActionManager.Get(ActionType.AMT_Cupboard);
			// Each button is enabled only when its stack is non-empty; every End, Undo and Redo
			// call in this view passes this method as its completion callback.
			m_UndoBtn.GetComponent<Button>().interactable = actionManager.UndoCount > 0;
			m_RedoBtn.GetComponent<Button>().interactable = actionManager.RedoCount > 0;
		}

		private void OnClickUndo(GameObject obj) {
			ActionManager.Get(ActionType.AMT_Cupboard).Undo(UpdateUndoRedo);
		}

		/// <summary>
		/// Delete is handled on key up and removes the first selected part as an undoable action;
		/// every key, handled or not, returns true.
		/// </summary>
		public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat) {
			if(eKeyStat == PressedKey.PK_KEYUP && key == KeyCode.Delete) {
				CupboardItem cup = SelectionManager.Instance().Selected0 as CupboardItem;
				if(null != cup) {
					DeleteGroupByItem(cup);
					return true;
				}
			}

			return true;
		}

		private void DeleteGroupByItem(CupboardItem item) {
			ActionManager actionManager = ActionManager.Get(ActionType.AMT_Cupboard);
			List<Object3D> objs = new List<Object3D> { item };
			actionManager.Begin<Obj3DDeleteAction>(objs);
			actionManager.End(UpdateUndoRedo);
		}

		/// <summary>
		/// 恢复上一步,操作内容为说删除或隐藏
		/// </summary>
		private void OnClickRecover(GameObject go) {
			ActionManager.Get(ActionType.AMT_Cupboard).Redo(UpdateUndoRedo);
		}
		#endregion

		#region 右侧属性面板响应输入事件

		/// <summary>
		/// 执行通用动作
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="action"></param>
		private void DoAction<T>(Action action) where T : ActionBase, new() {
			// Wraps one value change in Begin and End, so a typed value or a +/- step is a single
			// undo step.
			BeginAction<T>();
			action();
			EndAction();
		}

		/// <summary>
		/// 开始操作
		/// </summary>
		private void BeginAction<T>() where T : ActionBase, new() {
			// The view stops observing the part for the length of the action, so the changes it
			// makes do not trigger OnNotify and a panel rebuild mid-edit; EndAction attaches it
			// again.
			m_SelectedCup.RemoveObserver(this);
			ActionManager.Get(ActionType.AMT_Cupboard).Begin<T>(m_SelectedCup);
		}

		private void EndAction() {
			ActionManager.Get(ActionType.AMT_Cupboard).End(((UIController.Instance().StateMainView as NewCupboardEditView).UpdateUndoRedo));
			m_SelectedCup.AddObserver(this);
		}

		/// <summary>
		/// A slider release closes the action opened by that slider's onDown handler.
		/// </summary>
		private void OnSliderButtonUp(GameObject obj) {
			EndAction();
		}

		public void OnNotify(System.Object sender, ObservedEvent e) {
			// Any notification from an observed part rebuilds the whole panel from the model's
			// current selection.
			RefreshDataPanel();
		}

		#endregion
	}
}
