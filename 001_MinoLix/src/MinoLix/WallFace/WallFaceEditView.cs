/*
 * Runs the interactive 2D editor for tiled regions on one wall face. It turns mouse and keyboard
 * input into calls on the shared WallFaceOperation singleton (create, select, drag, delete,
 * undo/redo) and redraws the wall outline, blocks, holes, tiled regions, drag handles, distance
 * segments and creation previews every frame with GLDraw. Geometry is kept in meters:
 * MeterToScreen and ScreenToMeter convert using the edit model's pixels-per-meter and canvas
 * center, and OnShow hands both converters to WallFaceOperation and WallFaceDistanceManager. Tick
 * classifies what the pointer is over into a hover state, which OnLButtonDown then reads to start
 * a corner drag, a line drag or a selection. Selecting a region or waistline fills a settings
 * panel whose widgets write offset, angle, gap, alignment, tile size and raise back to the
 * selection and call RefreshTileZone. The tile-size sub-panel copies the TileData when it opens,
 * so it can compare against that copy or restore it on close.
 */
using System;
using System.Collections.Generic;
using CGUtil;
using EmTile;
using MinoLix.Draw2D;
using MinoLix.Game.RightMenu;
using PritaDex.OM.GPCWrapper;
using MinoLix.Main;
using MinoLix.OM;
using MinoLix.TileSpace;
using SimpleJson;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MinoLix.UIMgr;
using System.Linq;
using MinoLix.HUD;
using MinoLix.CursorMgr;
using MinoLix.Utility;
using MinoLix.Game.States;
using MinoLix.Game.OverlookEditor;
using MinoLix.UIKeyboard;
using MinoLix.StatMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
namespace MinoLix.WallFace
{
    /// <summary>
    /// Overrides the ViewPresenter hooks PostInit, OnShow, OnHide, Tick, OnRender, OnRenderUI and
    /// the mouse and key handlers. Per-view state kept here is small: press flags, hover state, the
    /// style snapshot and a material cache. Selection, drag state and wall data are read from the
    /// WallFaceOperation singleton and the WallFaceEditModel on every use.
    /// </summary>
    public class WallFaceEditView : ViewPresenter
    {
        /// <summary>
        /// Scene-assigned widgets. The registration methods and handlers dereference each one
        /// directly, so every reference must be wired before PostInit runs.
        /// </summary>
        [SerializeField]
        private GameObject m_MenuBarPanel;
        [SerializeField]
        private GameObject m_BtnExit;
        [SerializeField]
        private GameObject m_BtnClear;
        [SerializeField]
        private GameObject m_BtnSave;
        [SerializeField]
        private GameObject m_BtnRecover;
        [SerializeField]
        private GameObject m_BtnUndo;
        [SerializeField]
        private GameObject m_BtnSelectArea;
        [SerializeField]
        private GameObject m_ShowBtn;
        [SerializeField]
        private GameObject m_ShowPanel;
        /// <summary>
        /// These four toggles are read live through ShowSideLength, ShowSideDis, ShowRaise and
        /// AllowAbsorb. SetShow can replace them with toggles from another panel, after which the
        /// click handlers registered in PostInit still point at the original toggle objects.
        /// </summary>
        [SerializeField]
        private Toggle m_SideLengthToggle;
        [SerializeField]
        private Toggle m_SideDisToggle;
        [SerializeField]
        private Toggle m_RaiseToggle;
        [SerializeField]
        private Toggle m_AbsorbToggle;

        [SerializeField]
        private GameObject m_AreaEditPanel;
        [SerializeField]
        private GameObject m_BtnAreaSettingClose;
        [SerializeField]
        private GameObject m_BtnAreaNormalPave;
        [SerializeField]
        private GameObject m_BtnAreaGradientPave;
        [SerializeField]
        private GameObject m_GapColorBtn;
        [SerializeField]
        private GameObject m_AlignStyleBtn;
        [SerializeField]
        private GameObject m_AlignStylePanel;
        [SerializeField]
        private RectTransform m_AlignSelectedImg;
        /// <summary>
        /// The X and Y sliders hold the tile offset, and their maxValue follows the tile's U/V
        /// scale. The angle slider holds degrees and the gap slider holds millimeters. Every value
        /// change is pushed to the selection by the handlers that AddAreaSettingUIEventListener
        /// installs.
        /// </summary>
        [SerializeField]
        private Slider m_XAxisSlider;
        [SerializeField]
        private Slider m_YAxisSlider;
        [SerializeField]
        private Slider m_AngleSlider;
        [SerializeField]
        private Slider m_GapWidthSlider;
        /// <summary>
        /// Text fields paired with the sliders. X and Y are written through EmInputField.SetText
        /// with a float, while angle and gap width use plain InputField text.
        /// </summary>
        [SerializeField]
        private GameObject m_txtXAxis;
        [SerializeField]
        private GameObject m_txtYAxis;
        [SerializeField]
        private GameObject m_txtAngle;
        [SerializeField]
        private GameObject m_txtGapWidth;
        [SerializeField]
        private GameObject m_XAxisUpBtn;
        [SerializeField]
        private GameObject m_XAxisDnBtn;
        [SerializeField]
        private GameObject m_YAxisUpBtn;
        [SerializeField]
        private GameObject m_YAxisDnBtn;
        [SerializeField]
        private GameObject m_AngleUpBtn;
        [SerializeField]
        private GameObject m_AngleDnBtn;
        [SerializeField]
        private GameObject m_GapWidthUpBtn;
        [SerializeField]
        private GameObject m_GapWidthDnBtn;
        [SerializeField]
        private GameObject m_StyleSettingBtn;
        [SerializeField]
        private GameObject m_StyleSettingPanel;
        [SerializeField]
        private GameObject m_CloseStyleSettingBtn;
        [SerializeField]
        private RectTransform m_StyleSettingImgTrans;
        [SerializeField]
        private GameObject m_txtStyleLength;
        [SerializeField]
        private GameObject m_txtStyleWidth;
        [SerializeField]
        private Text m_TextStyleName;
        /// <summary>
        /// Each child Toggle's name must read "&lt;length&gt;*&lt;width&gt;" in millimeters.
        /// OnClickSpecToggle parses it, and InitSpecTogglesState matches it against the current
        /// tile size. Only one of the two panels is active at a time, depending on whether a
        /// waistline is selected.
        /// </summary>
        [SerializeField]
        private GameObject m_TileSpecTogglesPanel;
        [SerializeField]
        private GameObject m_WaistlineSpecSpecTogglesPanel;
        [SerializeField]
        private GameObject m_ConfirmStyleSettingBtn;
        [SerializeField]
        private GameObject m_AreaRaisePanel;
        [SerializeField]
        private GameObject m_txtAreaRaise;
        #region homePlan.OvlControl

        /// <summary>
        /// Set by a left press that lands outside the UI panels and cleared on release. OnMouseMove
        /// only measures drag distance while it is true.
        /// </summary>
        private bool m_bLPress = false;
        private bool m_bMiddlePressed = false;
        /// <summary>
        /// Becomes true once the pointer leaves the 5-pixel tolerance around m_vLClick. OnLButtonUp
        /// uses it to tell a real drag, which ends with EndDrag, from a plain click.
        /// </summary>
        private bool m_bMouseMoveOnLPress = false; // 判断鼠标左键在移动
        /// <summary>
        /// Consumed by the next OnRender, which fits and centers the wall once and then clears the
        /// flag. OnShow sets it, so each opening of the editor starts framed on the wall.
        /// </summary>
        private bool m_bAdjustToCenter = false;//是否将编辑的区域，调整到屏幕中间显示
        /// <summary>
        /// Reset to false at the start of every mouse move and set again only when AbsorbPoint
        /// snaps. DrawAdsorptionLine reads it to decide whether to draw the green guide lines.
        /// </summary>
        private bool m_bAbsorbPoint = false;  // 是否正在吸附中
        public bool IsAbsorbPoint { get { return m_bAbsorbPoint; } set { m_bAbsorbPoint = value; } }
        private bool m_bIsHoverOnWallFaceOnNewWaistline = false;
        public bool IsHoverOnWallFaceOnNewWaistline { get { return m_bIsHoverOnWallFaceOnNewWaistline; } set { m_bIsHoverOnWallFaceOnNewWaistline = value; } }
        /// <summary>
        /// Screen positions of the left and middle presses. DragCanvas measures the pan offset from
        /// the stored middle-press point.
        /// </summary>
        private Vector2 m_vLClick = Vector2.zero;
        private Vector2 m_vMClick = Vector2.zero;
        /// <summary>
        /// CanvasCenter captured at press time. DragCanvas sets CanvasCenter to this value plus the
        /// total pointer offset, so a pan is recomputed from the press instead of accumulating
        /// per-frame deltas.
        /// </summary>
        private Vector2 m_vCanvasCenter = Vector2.zero;

        //颜色
        private Color m_cSeletedAreaColor = new Color(0, 0.5f, 1f, 0.3f);  // 选中的边界显示颜色
        private Color m_cDrawAreaDashColor = Color.black;   // 边界修改中的对话框颜色
        private Color m_cAreaDefaultColor = new Color(0.91f, 0.91f, 0.91f);
        private Color m_cWallFaceOutlintColor = Color.gray; // 外部轮廓颜色
        /// <summary>
        /// Drag lines are drawn in the normal blue unless hovered or being dragged, in which case
        /// the pale hovered color is used. The selected-area color has alpha 0.3, so overlays leave
        /// the tiles beneath visible.
        /// </summary>
        private Color32 m_cNormalLineColor = new Color32(68, 136, 225, 255);  // 边界线显示颜色
        private Color m_cHoveredLineColor = new Color(0.71f, 1f, 1f);         // hover边界线颜色
        private Color m_cAdsorptionCrossLineColor = Color.green;              // 吸附辅助线颜色
        /// <summary>
        /// Maps a source Material's GetHashCode to a pooled DRAGUI material used to draw it. The
        /// texture, color and scale are copied into the cached material on every draw. OnShow
        /// replaces the dictionary with an empty one.
        /// </summary>
        Dictionary<int, Material> m_dicDrawMats = new Dictionary<int, Material>();
        /// <summary>
        /// Last pointer position in meters, after any snapping. DrawAdsorptionLine places its
        /// guides through this point.
        /// </summary>
        private Vector2 m_vMeterPosOnMouseMove = Vector2.zero;

        /// <summary>
        /// Shared with the rest of the editor through m_Model. It holds the canvas center, the
        /// pixel scale, the corner radius and the currently hovered drag point and line.
        /// </summary>
        private WallFaceEditModel m_EditModel;
        /// <summary>
        /// Resolves the left web panel and casts the model before wiring events, because the
        /// registered handlers use both. Handlers are registered once here, not on every show.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_LeftPanelWebView = Sington<UIController>.Instance().GetView<WebPage.WallFaceLeftPanelWebView>();
            m_EditModel = m_Model.Cast<WallFaceEditModel>();
            RegisterTopPanelEvent();
            RegisterAreaSettingPanelEvent();
            RegisterStyleSettingPanelEvent();
        }

        // 注册顶部工具栏点击事件
        private void RegisterTopPanelEvent()
        {
            // Each handler is assigned with "=", so it replaces whatever that listener field held
            // before rather than adding to it.
            UIEventListener.Get(m_BtnClear).onClick = OnClickClearBtn;
            UIEventListener.Get(m_BtnExit).onClick = OnClickExitBtn;
            UIEventListener.Get(m_BtnSave).onClick = OnClickSaveBtn;
            UIEventListener.Get(m_ShowBtn).onEnter = OnEnterShowBtn;
            UIEventListener.Get(m_SideDisToggle.gameObject).onClick = OnClickSideDisToggle;
            UIEventListener.Get(m_SideLengthToggle.gameObject).onClick = OnClickSideLengthToggle;
            UIEventListener.Get(m_RaiseToggle.gameObject).onClick = OnClickRaiseToggle;
            UIEventListener.Get(m_BtnUndo).onClick = OnClickUnDoBtn;
            UIEventListener.Get(m_BtnRecover).onClick = OnClickRecoverBtn;

            UIEventListener.Get(m_BtnRecover).onEnter = OnEnterRecoverBtn;
            UIEventListener.Get(m_BtnRecover).onExit = OnExitRecoverBtn;

            UIEventListener.Get(m_BtnClear).onEnter = OnEnterDoClear;
            UIEventListener.Get(m_BtnClear).onExit = OnExitDoClear;

            UIEventListener.Get(m_BtnSave).onEnter = OnEnterDoSave;
            UIEventListener.Get(m_BtnSave).onExit = OnExitDoSave;

            UIEventListener.Get(m_BtnUndo).onEnter = OnEnterUndo;
            UIEventListener.Get(m_BtnUndo).onExit = OnExitUndo;

            UIEventListener.Get(m_BtnSelectArea).onClick = OnClickSelectAreaBtn;
        }

        // 区域设置菜单注册点击事件
        private void RegisterAreaSettingPanelEvent()
        {
            UIEventListener.Get(m_BtnAreaSettingClose).onClick = OnClickAreaSettingCloseBtn;
            // The gap-color button passes its own current Image color as the dialog's starting
            // color. ChangeGapPanelColor later updates that Image, so the next dialog opens on the
            // last chosen color.
            UIEventListener.Get(m_GapColorBtn).onClick = (obj) => {
                var area = m_GapColorBtn.GetComponent<Image>();
                this.OnClickGapColorBtn(area.color);
            };
            UIEventListener.Get(m_BtnAreaNormalPave).onClick = OnClickAreaNormalPaveBtn;
            UIEventListener.Get(m_BtnAreaGradientPave).onClick = OnClickAreaGradientPaveBtn;
            UIEventListener.Get(m_AlignStyleBtn).onClick = OnClickAlignStyleBtn;

            //对齐按钮点击事件
            var panel = m_AlignStylePanel.transform.GetChild(0);
            // Each alignment button's name must parse as an integer. The number is stored in
            // m_UserData and cast to AreaAlignment in OnClickAlignBtn. A non-numeric child name
            // makes int.Parse throw here during PostInit.
            for (int i = 0; i < panel.childCount; i++)
            {
                var uiListener = UIEventListener.Get(panel.GetChild(i).gameObject);
                uiListener.m_UserData = int.Parse(panel.GetChild(i).name);
                uiListener.onClick = OnClickAlignBtn;
            }

            //位置，角度，间隙宽度点击事件
            UIEventListener.Get(m_XAxisUpBtn).onClick = (obj) => { OnClickXAxisTrimBtn(0.01f); };
            // Step buttons nudge the slider rather than the area, so the slider's clamping and its
            // value-changed handler both apply. Steps are ±0.01 for the X/Y offset, ±1 degree for
            // angle and ±1 millimeter for gap width.
            UIEventListener.Get(m_XAxisDnBtn).onClick = (obj) => { OnClickXAxisTrimBtn(-0.01f); };
            UIEventListener.Get(m_YAxisUpBtn).onClick = (obj) => { OnClickYAxisTrimBtn(0.01f); };
            UIEventListener.Get(m_YAxisDnBtn).onClick = (obj) => { OnClickYAxisTrimBtn(-0.01f); };
            UIEventListener.Get(m_AngleUpBtn).onClick = (obj) => { OnClickAngleTrimBtn(1); };
            UIEventListener.Get(m_AngleDnBtn).onClick = (obj) => { OnClickAngleTrimBtn(-1); };
            UIEventListener.Get(m_GapWidthUpBtn).onClick = (obj) => { OnClickGapWidthTrimBtn(1); };
            UIEventListener.Get(m_GapWidthDnBtn).onClick = (obj) => { OnClickGapWidthTrimBtn(-1); };
        }

        // 产品设置菜单注册点击事件
        private void RegisterStyleSettingPanelEvent()
        {
            UIEventListener.Get(m_StyleSettingBtn).onClick = OnClickStyleSettingBtn;
            UIEventListener.Get(m_CloseStyleSettingBtn).onClick = OnClickCloseStyleSettingBtn;
            UIEventListener.Get(m_ConfirmStyleSettingBtn).onClick = OnClickConfirmStyleSettingBtn;
            // The tile panel and the waistline panel share OnClickSpecToggle. The handler reads
            // the size from the clicked toggle's name, so the same code serves both lists.
            RegistSpecToggles(m_TileSpecTogglesPanel);
            RegistSpecToggles(m_WaistlineSpecSpecTogglesPanel);
        }

        //腰线设置和地砖设置共用事件
        private void RegistSpecToggles(GameObject tglsPanel)
        {
            // GetComponentsInChildren without includeInactive only returns toggles that are active
            // at registration. Toggles under an inactive object at PostInit therefore receive no
            // click handler.
            Toggle[] tgls = tglsPanel.GetComponentsInChildren<Toggle>();
            for (int i = 0; i < tgls.Length; i++)
            {
                UIEventListener.Get(tgls[i].gameObject).onClick = OnClickSpecToggle;
            }
        }

        //腰线设置和地砖设置共用事件
        private void OnClickSpecToggle(GameObject obj)
        {
            // A toggle named "600*300" gives spX 0.6 and spY 0.3 meters. The size is applied only
            // when the click leaves the toggle on, so turning a toggle off changes nothing. The
            // name needs two numeric parts, or float.Parse throws.
            var strs = obj.name.Split(new char[] { '*' });
            var tgl = obj.GetComponent<Toggle>();
            if (tgl != null && tgl.isOn)
            {
                float spX = float.Parse(strs[0]) * 0.001f;
                float spY = float.Parse(strs[1]) * 0.001f;
                // Length goes to UScale and the X slider limit, and width goes to VScale and the Y
                // slider limit. InitStyleSizeInputText then shows the new sizes in millimeters.
                SetSelectedAreaStyleLength(spX);
                SetSelectedAreaStyleWidth(spY);
                InitStyleSizeInputText();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The coordinate converters are installed before anything draws, so WallFaceOperation
            // and the distance manager work with this view's current zoom and pan.
            Sington<WallFaceOperation>.Instance().InitCoordinateChangeDel(this.ScreenToMeter, this.MeterToScreen);
            Sington<WallFaceDistanceManager>.Instance().Init(Sington<WallFaceOperation>.Instance().WallFaceData, this.MeterToScreen);
            m_dicDrawMats = new Dictionary<int, Material>();
            m_bAdjustToCenter = true;
            // Starts this session's temporary save state. OnHide discards it through
            // ClearTempSave.
            Sington<WallFaceOperation>.Instance().TempSaveReset();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Hiding the raise and settings panels on hide stops them from reappearing with stale
            // values on the next show.
            HideAreaRaisePanel();
            HideAreaSettingPanel();
            Sington<WallFaceOperation>.Instance().ClearTempSave();
        }

        #endregion

        #region Events

        #region ViewPresenter interface

        // 根据鼠标当前状态，设置hover状态
        public override void Tick(float deltaTime)
        {
            // Checks, in priority order: creation mode suppresses hover; a drag corner counts only
            // when an area is selected; a drag line counts unless a waistline is being dragged;
            // drag mode suppresses hover; anything else is Canvas. OnLButtonDown acts on the
            // resulting m_HoverState.
            Vector2 vPos = Input.mousePosition;
            if (Sington<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                m_HoverState = HoverState.None;
                return;
            }
            // Hover data is cleared first because the corner and line tests set HoveredDragPoint
            // or HoveredDragLine only on a hit. Without clearing, a handle would stay highlighted
            // after the pointer leaves it. The corner test runs before HasSelectedArea, so
            // HoveredDragPoint can be set even when the state falls through.
            m_EditModel.ClearHoverData();

            Vector2 vMeter = ScreenToMeter(vPos);
            if (IsHoverOnAreaCorner(vMeter) && HasSelectedArea())
            {
                m_HoverState = HoverState.Corner;
                return;
            }

            if (!Sington<WallFaceOperation>.Instance().IsDragWaistline() && IsHoverOnAreaLine(vMeter))
            {
                m_HoverState = HoverState.Line;
                return;
            }

            if (Sington<WallFaceOperation>.Instance().IsDragMode())
            {
                m_HoverState = HoverState.None;
                return;
            }

            m_HoverState = HoverState.Canvas;
        }

        //清空
        private void OnClickClearBtn(GameObject obj)
        {
            // The confirmation appears only when the area group reports itself valid; otherwise
            // the click does nothing.
            if (Sington<WallFaceOperation>.Instance().WallFaceData.AreaGroup.IsVaild)
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "确定要清空?", MessageBox.MessageBoxStyle.MB_YESNO, OnClearCallBack);
            }
        }

        private void OnClearCallBack(GameObject obj)
        {
            // The message box is hidden for every button. Only the button object named "YesBtn"
            // goes on to clear the areas.
            Sington<UIHelper>.Instance().HideMessageBox();
            var name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    // After clearing, TempSave records the cleared state, the right-click menu is
                    // closed and the selection and its panels are dropped.
                    Sington<WallFaceOperation>.Instance().ClearAllWallFaceArea();
                    Sington<WallFaceOperation>.Instance().TempSave();
                    Sington<UIHelper>.Instance().ShowRightMenuView(false);
                    OnClearSelectedArea();
                    break;
                default:

                    break;
            }
        }

        //退出
        private void OnClickExitBtn(GameObject obj)
        {
            // With unsaved changes, a Yes/No/Cancel box decides what happens, and OnConfirmExit
            // handles the answer. With no changes, the editor exits at once.
            if (Sington<WallFaceOperation>.Instance().HasDirty())
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExit);
            }
            else
            {
                Exit();
            }
        }

        private void OnConfirmExit(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            var name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    // Yes keeps the edits and marks the house dirty. No restores the wall face
                    // through RecoverToOrigin before leaving. Cancel falls to the default branch
                    // and stays in the editor.
                    Sington<House>.Instance().MarkDirty(true);
                    Exit();
                    break;
                case "NoBtn":
                    Sington<WallFaceOperation>.Instance().RecoverToOrigin();
                    Exit();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Offers the same three choices as OnConfirmExit, but leaves to WallFaceToolEnterState
        /// through ExitToSelect instead of to the overview state.
        /// </summary>
        private void OnConfirmExitToSelect(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            var name = obj.name;
            switch (name)
            {
                case "YesBtn":
                    Sington<House>.Instance().MarkDirty(true);
                    ExitToSelect();
                    break;
                case "NoBtn":
                    Sington<WallFaceOperation>.Instance().RecoverToOrigin();
                    ExitToSelect();
                    break;
                default:
                    break;
            }
        }

        private void Exit()
        {
            // Requests the asynchronous state change first. It then lets WallFaceOperation run its
            // exit logic and re-enables the main bar buttons.
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(OverlookState));

            Sington<WallFaceOperation>.Instance().OnExit();
            Sington<UIController>.Instance().GetView<MainBar.MainBarView>().DisableBtnOrActiveBtn(true);
        }

        private void ExitToSelect()
        {
            // Returns to area selection. WallFaceOperation.OnExitSelectArea is used here in place
            // of OnExit.
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(WallFaceToolEnterState));
            Sington<WallFaceOperation>.Instance().OnExitSelectArea();
        }

        private void GotoWallFaceToolEnterView()
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(WallFaceToolEnterState));
        }

        //撤销
        private void OnClickUnDoBtn(GameObject obj)
        {
            this.Undo();
        }

        //恢复
        private void OnClickRecoverBtn(GameObject obj)
        {
            this.Redo();
        }

        private void Undo()
        {
            // Gated on the button's interactable flag, so Ctrl+Z from OnKeyUp obeys the same
            // enable state as the button. After undo or redo, the selection and its panels are
            // cleared.
            if (this.m_BtnUndo.GetComponent<Button>().interactable)
            {
                Sington<WallFaceOperation>.Instance().Undo();
                OnClearSelectedArea();
            }
        }

        private void Redo()
        {
            if (this.m_BtnRecover.GetComponent<Button>().interactable)
            {
                Sington<WallFaceOperation>.Instance().Recover();
                OnClearSelectedArea();
            }
        }

        private void OnClickSelectAreaBtn(GameObject obj)
        {
            // Switching to area selection runs through the same dirty check and three-way prompt
            // as Exit, with OnConfirmExitToSelect handling the answer.
            if (Sington<WallFaceOperation>.Instance().HasDirty())
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBox.MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExitToSelect);
            }
            else
            {
                ExitToSelect();
            }
        }

        /// <summary>
        /// 设置撤销按钮可操作性
        /// </summary>
        /// <param name="isInteractable"></param>
        public void SetUnDoBtnInteractable(bool isInteractable)
        {
            // Public setters for the undo and redo buttons. Undo, Redo and their keyboard
            // shortcuts read this same interactable flag.
            m_BtnUndo.GetComponent<Button>().interactable = isInteractable;
        }

        /// <summary>
        /// 设置恢复按钮可操作性
        /// </summary>
        /// <param name="isInteractable"></param>
        public void SetRecoverBtnInteractable(bool isInteractable)
        {
            m_BtnRecover.GetComponent<Button>().interactable = isInteractable;
        }

        //保存
        private void OnClickSaveBtn(GameObject obj)
        {
            // Saving does not leave the editor. It marks the house dirty, resets the temporary
            // save state and logs a confirmation message.
            Sington<House>.Instance().MarkDirty(true);
            Sington<WallFaceOperation>.Instance().TempSaveReset();
            Sington<UIHelper>.Instance().LogMessage("保存成功！", MessageColor.Black);
        }

        private void OnEnterShowBtn(GameObject obj)
        {
            // Hovering the show button opens the subpanel that holds the display toggles, passing
            // m_ShowPanel as its content.
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.WallFaceShow, m_ShowPanel);
        }

        private void OnExitShowBtn(GameObject obj)
        {
        }

        public void OnClickSideDisToggle(GameObject obj)
        {
            // Acts only while an area or waistline is selected. While the toggle stays on,
            // OnDrawSelectedArea also calls OnShowOtherSeg every frame.
            if (HasSelectedArea() || HasSelectedWaistline())
            {
                if (m_SideDisToggle.isOn)
                {
                    Sington<WallFaceDistanceManager>.Instance().OnShowOtherSeg();
                }
                else
                {
                    Sington<WallFaceDistanceManager>.Instance().OnHideOtherSeg();
                }
            }
        }

        public void OnClickSideLengthToggle(GameObject obj)
        {
            if (HasSelectedArea() || HasSelectedWaistline())
            {
                if (m_SideLengthToggle.isOn)
                {
                    Sington<WallFaceDistanceManager>.Instance().OnShowSelfSeg();
                }
                else
                {
                    Sington<WallFaceDistanceManager>.Instance().OnHideSelfSeg();
                }
            }
        }

        public void OnClickRaiseToggle(GameObject obj)
        {
            // Requires a selected area or a waistline that already has a tile zone. The field
            // shows the thickness of GetSelectedDefaultAreaWithTileZone, which is the waistline's
            // base area when a waistline is selected.
            if (HasSelectedArea() || HasSelectedWaistlineWithTileZone())
            {
                if (m_RaiseToggle.isOn)
                {
                    ShowAndInitAreaRaiseText(GetSelectedDefaultAreaWithTileZone());
                }
                else
                {
                    HideAreaRaisePanel();
                }
            }
        }

        /// <summary>
        /// Read every frame by OnDrawSelectedArea and on selection by OnSelectArea, so changing a
        /// toggle takes effect on the next frame.
        /// </summary>
        bool ShowSideLength
        {
            get { return m_SideLengthToggle.isOn; }
        }

        bool ShowSideDis
        {
            get { return m_SideDisToggle.isOn; }
        }

        bool ShowRaise
        {
            get { return m_RaiseToggle.isOn; }
        }

        private void OnEnterDoSave(GameObject obj)
        {
            // The save, undo, clear and redo tooltips all show the sprite of the button's child
            // named "Image" at that child's position. Each of these buttons needs such a child.
            var imgObj = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, imgObj.GetComponent<Image>().sprite, imgObj.position);
        }

        private void OnExitDoSave(GameObject obj)
        {
            // Passing false with a null sprite hides the tooltip image.
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        private void OnEnterUndo(GameObject obj)
        {
            var imgObj = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, imgObj.GetComponent<Image>().sprite, imgObj.position);
        }

        private void OnExitUndo(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        private void OnEnterDoClear(GameObject obj)
        {
            var imgObj = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, imgObj.GetComponent<Image>().sprite, imgObj.position);
        }

        private void OnExitDoClear(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        private void OnEnterRecoverBtn(GameObject obj)
        {
            var imgObj = obj.transform.Find("Image");
            Sington<UIHelper>.Instance().ShowAlertImgView(true, imgObj.GetComponent<Image>().sprite, imgObj.position);
        }

        private void OnExitRecoverBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }

        #endregion

        #region 区域设置菜单

        //可是,隐藏编辑区域设置界面
        private void OnClickAreaSettingCloseBtn(GameObject obj)
        {
            HideAreaSettingPanel();
        }

        private void ShowAreaSettingPanel()
        {
            m_AreaEditPanel.SetActive(true);
        }

        /// <summary>
        /// Also collapses the alignment dropdown, resets its arrow and closes the style sub-panel.
        /// The style snapshot is dropped, so reopening never compares against another area's
        /// TileData.
        /// </summary>
        private void HideAreaSettingPanel()
        {
            m_AreaEditPanel.SetActive(false);
            m_AlignStyleBtn.transform.Find("Arrow").localScale = Vector3.one;
            m_AlignStylePanel.SetActive(false);
            m_StyleSettingPanel.SetActive(false);
            m_StyleSettingTileDataTemp = null;
        }


        private void ClearAreaSettingUIEventListener()
        {
            // Detaching comes first because InitSelectedAreaSettingUI writes slider values. With
            // the handlers still attached, each write would call the setters and RefreshTileZone
            // on the newly selected area.
            UIEventListener.AddSliderOnValueChanged(m_XAxisSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_YAxisSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_AngleSlider.gameObject, null);
            UIEventListener.AddSliderOnValueChanged(m_GapWidthSlider.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_txtXAxis, null);
            UIEventListener.AddInputOnEndEdit(m_txtYAxis, null);
            UIEventListener.AddInputOnEndEdit(m_txtAngle, null);
            UIEventListener.AddInputOnEndEdit(m_txtGapWidth, null);
        }

        private void AddAreaSettingUIEventListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_XAxisSlider.gameObject, OnXAxisSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_YAxisSlider.gameObject, OnYAxisSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_AngleSlider.gameObject, OnAngleSliderValueChanged);
            UIEventListener.AddSliderOnValueChanged(m_GapWidthSlider.gameObject, OnGapWidthSliderValueChanged);

            UIEventListener.AddInputOnEndEdit(m_txtXAxis, OnSetXAxisValue);
            UIEventListener.AddInputOnEndEdit(m_txtYAxis, OnSetYAxisValue);
            UIEventListener.AddInputOnEndEdit(m_txtAngle, OnSetAngleValue);
            UIEventListener.AddInputOnEndEdit(m_txtGapWidth, OnSetGapWidth);
        }

        //1.位置 旋转 间隙宽度
        private void UpdateAreaSettingPanel(WallFaceArea area)
        {
            // The order is detach, fill, reattach, so the UI shows the new area's values without
            // writing them back into it.
            ClearAreaSettingUIEventListener();
            InitSelectedAreaSettingUI(area);
            AddAreaSettingUIEventListener();
            //如果铺贴设置界面开着 界面刷新
            if (m_StyleSettingPanel.activeInHierarchy)
            {
                m_StyleSettingTileDataTemp = area.TileData.Copy();
                UpdateStyleSettingPanel(area);
            }
        }

        //初始化选中区域设置面板
        private void InitSelectedAreaSettingUI(WallFaceArea area)
        {
            InitAlignmentPanel(area.Alignment);
            m_GapColorBtn.GetComponent<Image>().color = area.GapColor;
            m_AngleSlider.value = area.RotateAngle;
            m_XAxisSlider.value = area.Offset.x;
            m_XAxisSlider.maxValue = area.UScale;
            m_YAxisSlider.value = area.Offset.y;
            m_YAxisSlider.maxValue = area.VScale;
            // The area stores gap width in meters while the slider and text use millimeters, so
            // 0.002 m appears as 2.
            m_GapWidthSlider.value = area.GapWidth * 1000; //mm

            m_txtAngle.GetComponent<InputField>().text = (m_AngleSlider.value).ToString();
            m_txtXAxis.GetComponent<EmInputField>().SetText(area.Offset.x);
            m_txtYAxis.GetComponent<EmInputField>().SetText(area.Offset.y);
            m_txtGapWidth.GetComponent<InputField>().text = (area.GapWidth * 1000).ToString("f0");
        }

        //2.间隙颜色
        private void OnClickGapColorBtn(Color initColor)
        {
            var hWnd = PcWindowsSetting.ParentHandle;
            Color32 c32 = initColor;
            // Packs the color into a Win32 COLORREF with red in the low byte. For example, r 255,
            // g 128, b 0 gives 0x0080FF. Unpacking reverses the shifts and forces alpha to 255.
            uint initialColor = (uint)c32.r | (uint)c32.g << 8 | (uint)c32.b << 16;  // RGB色
            uint resultColor = 0; // 出力参数
            // The chosen color is applied only when the dialog returns true; otherwise the area
            // keeps its color.
            if (Win32Wrapper.ColorDialog(hWnd, initialColor, ref resultColor))
            {
                Color32 col = new Color32((byte)(resultColor & 0xFF), (byte)((resultColor & 0xFF00) >> 8), (byte)((resultColor & 0xFF0000) >> 16), 255);
                ChangeGapPanelColor(col);
            }
        }

        private void ChangeGapPanelColor(Color32 col)
        {
            m_GapColorBtn.GetComponent<Image>().color = col;
            SetSelectedAreaGapColor(col);
        }

        private void SetSelectedAreaGapColor(Color colGap)
        {
            // A selected waistline takes precedence over a selected area here and in every other
            // SetSelectedArea… setter. Either way, RefreshTileZone rebuilds the tiles with the new
            // value.
            if (HasSelectedWaistline())
            {
                var wLine = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wLine.GapColor = colGap;
                wLine.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                var area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.GapColor = colGap;
                area.RefreshTileZone();
            }
        }

        //3.间隙宽度
        //步进调整
        private void OnClickGapWidthTrimBtn(float delta)
        {
            m_GapWidthSlider.value = m_GapWidthSlider.value + delta;
        }

        /// <summary>
        /// Unparsable text or a value outside the slider range puts the slider's value back into
        /// the field. Otherwise the value is truncated, so "2.7" becomes 2. Setting the slider
        /// fires OnGapWidthSliderValueChanged, which applies the width.
        /// </summary>
        private void OnSetGapWidth(string strValue)
        {
            float res = 0f;
            if (!float.TryParse(strValue, out res) || res > m_GapWidthSlider.maxValue || res < m_GapWidthSlider.minValue)
            {
                m_txtGapWidth.GetComponent<InputField>().text = m_GapWidthSlider.value.ToString("f0");
                return;
            }

            int resI = (int)res;
            m_txtGapWidth.GetComponent<InputField>().text = resI.ToString();
            m_GapWidthSlider.value = resI;
        }

        private void OnGapWidthSliderValueChanged(float value)
        {
            // The slider works in whole millimeters, and the area receives meters: 3 becomes
            // 0.003.
            int iValue = (int)value;
            m_txtGapWidth.GetComponent<InputField>().text = iValue.ToString();
            SetSelectedAreaGapWidth(iValue * 0.001f);
        }

        private void SetSelectedAreaGapWidth(float fGapWidth)
        {
            if (HasSelectedWaistline())
            {
                WallFaceWaistLine wLine = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wLine.GapWidth = fGapWidth;
                wLine.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.GapWidth = fGapWidth;
                area.RefreshTileZone();
            }
        }

        //4.角度铺贴
        private void OnClickAreaNormalPaveBtn(GameObject obj)
        {
            // Both preset buttons set the angle slider, to 0 or 45 degrees. The slider handler
            // then updates the text and the selection.
            m_AngleSlider.value = 0;
        }

        private void OnClickAreaGradientPaveBtn(GameObject obj)
        {
            m_AngleSlider.value = 45;
        }

        private void OnAngleSliderValueChanged(float value)
        {
            m_txtAngle.GetComponent<InputField>().text = value.ToString();
            SetSelectedAreaAngle(value);
        }

        private void OnClickAngleTrimBtn(float delta)
        {
            m_AngleSlider.value = m_AngleSlider.value + delta;
        }

        private void OnSetAngleValue(string strValue)
        {
            float res = 0f;
            // Accepts 0 to 359 degrees. Any other value, or unparsable text, restores the slider's
            // current value, formatted with no decimals.
            if (!float.TryParse(strValue, out res) || res > 359 || res < 0f)
            {
                m_txtAngle.GetComponent<InputField>().text = (m_AngleSlider.value).ToString("f0");
                return;
            }

            m_AngleSlider.value = res;
        }

        //设置区域角度
        private void SetSelectedAreaAngle(float fAngle)
        {
            if (HasSelectedWaistline())
            {
                var wLine = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wLine.RotateAngle = fAngle;
                wLine.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.RotateAngle = fAngle;
                area.RefreshTileZone();
            }
        }

        //5. 贴砖起点
        private void OnClickAlignStyleBtn(GameObject obj)
        {
            // Toggles the alignment dropdown and flips the arrow vertically while the dropdown is
            // open.
            var isShow = !m_AlignStylePanel.activeSelf;
            m_AlignStylePanel.SetActive(isShow);
            if (isShow)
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
            // Reads the alignment number stored at registration. It updates the button caption and
            // reparents the highlight marker onto the clicked button, centered, before applying
            // the alignment.
            AreaAlignment align = (AreaAlignment)obj.GetComponent<UIEventListener>().m_UserData;

            m_AlignStyleBtn.GetComponentInChildren<Text>().text = " " + GetAlignmentName(align);
            m_AlignSelectedImg.SetParent(obj.transform);
            m_AlignSelectedImg.anchoredPosition = Vector2.zero;
            SetSelectedAreaAlignment(align);
        }

        private void SetSelectedAreaAlignment(AreaAlignment alignment)
        {
            if (HasSelectedWaistline())
            {
                var wColumn = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wColumn.Alignment = alignment;
                wColumn.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.Alignment = alignment;
                area.RefreshTileZone();
            }
        }

        //根据区域贴砖对齐方式初始化对齐图标位置
        private void InitAlignmentPanel(AreaAlignment alignment)
        {
            m_AlignStyleBtn.GetComponentInChildren<Text>().text = " " + GetAlignmentName(alignment);
            var panel = m_AlignStylePanel.transform.GetChild(0);
            // Alignment value N highlights child N-1 of the panel's first child, so alignment
            // values map onto buttons starting from 1.
            m_AlignSelectedImg.SetParent(panel.GetChild((int)alignment - 1));
            m_AlignSelectedImg.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        private string GetAlignmentName(AreaAlignment alignment)
        {
            // Returns the caption shown on the alignment button. A value outside the nine cases
            // gives an empty caption.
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

        //6.x轴 y轴
        private void OnXAxisSliderValueChanged(float value)
        {
            // Copies the current offset of GetSelectedDefaultAreaWithTileZone and replaces only x,
            // so y is kept. SetSelectedAreaOffset then writes the result to the waistline when one
            // is selected.
            m_txtXAxis.GetComponent<EmInputField>().SetText(value);
            Vector2 offset = GetSelectedDefaultAreaWithTileZone().Offset;
            offset.x = value;
            SetSelectedAreaOffset(offset);
        }

        //步进调整
        private void OnClickXAxisTrimBtn(float delta)
        {
            m_XAxisSlider.value = m_XAxisSlider.value + delta;
        }

        private void OnSetXAxisValue(string strValue)
        {
            float res = 0f;
            // Typed values are in display units. The limits are the slider range multiplied by
            // DefaultProperty.UNIT_RATIO, and a valid value is divided by that ratio back into
            // slider units.
            if (!float.TryParse(strValue, out res) || res > m_XAxisSlider.maxValue * DefaultProperty.UNIT_RATIO || res < m_XAxisSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtXAxis.GetComponent<EmInputField>().SetText(m_XAxisSlider.value);
                return;
            }

            m_XAxisSlider.value = res / DefaultProperty.UNIT_RATIO;
        }

        private void OnYAxisSliderValueChanged(float value)
        {
            // The Y slider mirrors the X slider: it keeps the current x and replaces only y.
            m_txtYAxis.GetComponent<EmInputField>().SetText(value);
            Vector2 offset = GetSelectedDefaultAreaWithTileZone().Offset;
            offset.y = value;
            SetSelectedAreaOffset(offset);
        }

        //步进调整
        private void OnClickYAxisTrimBtn(float delta)
        {
            m_YAxisSlider.value = m_YAxisSlider.value + delta;
        }


        private void OnSetYAxisValue(string strValue)
        {
            float res = 0f;
            if (!float.TryParse(strValue, out res) || res > m_YAxisSlider.maxValue * DefaultProperty.UNIT_RATIO || res < m_YAxisSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtYAxis.GetComponent<EmInputField>().SetText(m_YAxisSlider.value);
                return;
            }

            m_YAxisSlider.value = res / DefaultProperty.UNIT_RATIO;
        }

        //设置区域位置
        private void SetSelectedAreaOffset(Vector2 vOffset)
        {
            // Writes the whole offset vector to the waistline or area and rebuilds its tiles.
            if (HasSelectedWaistline())
            {
                var wColumn = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wColumn.Offset = vOffset;
                wColumn.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.Offset = vOffset;
                area.RefreshTileZone();
            }
        }

        #endregion

        #region 选中铺贴区域的瓷砖设置菜单

        //铺贴区域设置按钮点击事件
        private void OnClickStyleSettingBtn(GameObject obj)
        {
            // Opens the sub-panel only when it is closed. The panel is filled first, and then the
            // area's TileData is copied as the baseline for IsStyleSettingChanged and
            // RecoverTileAreaSettingData.
            if (!m_StyleSettingPanel.activeInHierarchy)
            {
                var area = GetSelectedDefaultAreaWithTileZone();
                UpdateStyleSettingPanel(area);
                m_StyleSettingTileDataTemp = area.TileData.Copy();
                m_StyleSettingPanel.SetActive(true);
            }
        }

        //退出铺贴区域设置界面
        private void OnClickCloseStyleSettingBtn(GameObject obj)
        {
            // Closing with changes asks whether to keep them. Closing with no changes just hides
            // the panel.
            if (IsStyleSettingChanged())
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "当前样式发生改变，是否保存？", MessageBox.MessageBoxStyle.MB_YESNO, OnConfirmStyleSettingSave, false);
            }
            else
            {
                HideStyleSettingPanel();
            }
        }

        private void OnConfirmStyleSettingSave(GameObject obj)
        {
            // Only the "NoBtn" answer reverts to the snapshot; any other button keeps the edits.
            // The panel is hidden either way, which also drops the snapshot.
            Sington<UIHelper>.Instance().HideMessageBox();
            var name = obj.name;
            switch (name)
            {
                case "NoBtn":
                    RecoverTileAreaSettingData();
                    break;
                default:
                    break;
            }
            HideStyleSettingPanel();
        }

        //界面数据回退到选中区域进入样式界面的初始值
        private void RecoverTileAreaSettingData()
        {
            // Restores the tile size from the snapshot's XScale/YScale into UScale/VScale. It then
            // reapplies each snapshot material by index through ChangeTileMaterial, building an
            // EmMaterial from the stored Guid.
            WallFaceWaistLine wLine = null;
            WallFaceArea area = null;
            if (HasSelectedWaistline())
            {
                wLine = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wLine.UScale = m_StyleSettingTileDataTemp.XScale;
                wLine.VScale = m_StyleSettingTileDataTemp.YScale;
            }
            else if (HasSelectedArea())
            {
                area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.UScale = m_StyleSettingTileDataTemp.XScale;
                area.VScale = m_StyleSettingTileDataTemp.YScale;
            }

            var matInfos = m_StyleSettingTileDataTemp.MatData.MatInfos;
            for (int i = 0; i < matInfos.Count; i++)
            {
                if (wLine != null)
                {
                    wLine.ChangeTileMaterial(new EmMaterial(matInfos[i].Guid), i);
                }
                else if (area != null)
                {
                    area.ChangeTileMaterial(new EmMaterial(matInfos[i].Guid), i);
                }
            }
        }

        //更新样式界面所有值输入框的text
        private void OnSetStyleWidthValue(string strValue)
        {
            float res = 0f;
            // Width is typed in millimeters and must lie between m_nStyleWidthMin and
            // m_nStyleWidthMax. On failure, the field shows the area's current YScale in mm again
            // and the allowed range is logged. A valid 300 becomes 0.3 m, and the spec toggles are
            // then re-matched.
            if (!float.TryParse(strValue, out res) || res > m_nStyleWidthMax || res < m_nStyleWidthMin)
            {
                var area = GetSelectedDefaultAreaWithTileZone();
                m_txtStyleWidth.GetComponent<InputField>().text = (area.TileData.YScale * 1000).ToString("f0");
                Sington<UIHelper>.Instance().LogMessage(string.Format("输入数值范围为{0}-{1}mm！", m_nStyleWidthMin, m_nStyleWidthMax), MessageColor.Black);
                return;
            }

            SetSelectedAreaStyleWidth(res * 0.001f);
            InitSpecTogglesState();
        }

        private void OnSetStyleLengthValue(string strValue)
        {
            float res = 0f;
            // Length works the same way as width, but uses XScale and the length limits.
            if (!float.TryParse(strValue, out res) || res > m_nStyleLengthMax || res < m_nStyleLengthMin)
            {
                var area = GetSelectedDefaultAreaWithTileZone();
                m_txtStyleLength.GetComponent<InputField>().text = (area.TileData.XScale * 1000).ToString("f0");
                Sington<UIHelper>.Instance().LogMessage(string.Format("输入数值范围为{0}-{1}mm！", m_nStyleLengthMin, m_nStyleLengthMax), MessageColor.Black);
                return;
            }

            SetSelectedAreaStyleLength(res * 0.001f);
            InitSpecTogglesState();
        }

        //刷新规格界面瓷砖规格输入框值
        private void InitStyleSizeInputText()
        {
            // End-edit handlers are removed while the text is rewritten and added back afterwards.
            // This is also where they are first attached, since RegisterStyleSettingPanelEvent
            // does not add them.
            UIEventListener.AddInputOnEndEdit(m_txtStyleWidth, null);
            UIEventListener.AddInputOnEndEdit(m_txtStyleLength, null);

            var area = GetSelectedDefaultAreaWithTileZone();
            // "f0" shows whole millimeters, so a YScale of 0.3 displays as "300".
            m_txtStyleWidth.GetComponent<InputField>().text = (area.TileData.YScale * 1000).ToString("f0");
            m_txtStyleLength.GetComponent<InputField>().text = (area.TileData.XScale * 1000).ToString("f0");

            UIEventListener.AddInputOnEndEdit(m_txtStyleWidth, OnSetStyleWidthValue);
            UIEventListener.AddInputOnEndEdit(m_txtStyleLength, OnSetStyleLengthValue);
        }

        //设置区域瓷砖长度
        private void SetSelectedAreaStyleLength(float fLength)
        {
            if (HasSelectedWaistline())
            {
                var wColumn = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wColumn.UScale = fLength;
                wColumn.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.UScale = fLength;
                area.RefreshTileZone();
            }

            // The X offset slider's maximum follows the tile length, which caps the X offset at
            // one tile: a 0.6 m tile allows offsets up to 0.6.
            m_XAxisSlider.maxValue = fLength;
        }

        //设置区域瓷砖宽度
        private void SetSelectedAreaStyleWidth(float fWidth)
        {
            if (HasSelectedWaistline())
            {
                var wColumn = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wColumn.VScale = fWidth;
                wColumn.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.VScale = fWidth;
                area.RefreshTileZone();
            }

            // Likewise, the Y offset slider's maximum follows the tile width.
            m_YAxisSlider.maxValue = fWidth;
        }

        //鼠标HOVER是否位于选中区域的样式图片区域
        public bool IsHoverOnTileStyleImg(Vector2 vPos)
        {
            // True only while the style sub-panel is open and the point lies inside its preview
            // image rect.
            return m_StyleSettingPanel.activeInHierarchy && ScreenPointTest(m_StyleSettingImgTrans, vPos);
        }

        //对应区域图片的相对坐标
        public Vector2 GetStyleImgRelativePos(Vector2 vPos)
        {
            var res = Vector2.zero;
            // Gives the point as a fraction of the image rect, measured from the transform's
            // position. With position (100,200), width 200, height 100 and point (150,250), the
            // result is (0.25, 0.5).
            res.x = (vPos.x - m_StyleSettingImgTrans.position.x) / m_StyleSettingImgTrans.rect.width;
            res.y = (vPos.y - m_StyleSettingImgTrans.position.y) / m_StyleSettingImgTrans.rect.height;
            return res;
        }

        //初始化选中区域的店砖设置界面
        private void UpdateStyleSettingPanel(WallFaceArea area)
        {
            // The pattern name is always set to the same fixed text. The size toggles and size
            // fields are then refreshed from the current tile data.
            m_TextStyleName.text = "连续直铺";   //目前只支持连续直铺
            InitSpecTogglesState();
            InitStyleSizeInputText();
        }

        private void HideStyleSettingPanel()
        {
            m_StyleSettingPanel.SetActive(false);
            m_StyleSettingTileDataTemp = null;
        }

        //绘制选中区域的瓷砖样式
        private void DrawStyleSettingTileImg()
        {
            if (m_StyleSettingPanel.activeInHierarchy)
            {
                // Called from OnRenderUI, so the preview is redrawn every UI frame while the
                // sub-panel is open.
                DrawTileImgUI(m_StyleSettingImgTrans);
            }
        }

        //当选中区域变化 设置toggle选中
        private void InitSpecTogglesState()
        {
            var area = GetSelectedDefaultAreaWithTileZone();
            // The tile size in mm is formatted with the default ToString and compared exactly with
            // each toggle's name parts. A 0.6 × 0.3 tile turns on only a toggle named "600*300";
            // every other toggle is turned off.
            string strLength = (area.TileData.XScale * 1000).ToString();
            string strWidth = (area.TileData.YScale * 1000).ToString();
            GameObject togs;
            // The waistline size panel is used while a waistline is selected, and the tile size
            // panel otherwise. The unused panel is hidden.
            if (HasSelectedWaistline())
            {
                togs = m_WaistlineSpecSpecTogglesPanel;
                m_WaistlineSpecSpecTogglesPanel.SetActive(true);
                m_TileSpecTogglesPanel.SetActive(false);
            }
            else
            {
                togs = m_TileSpecTogglesPanel;
                m_TileSpecTogglesPanel.SetActive(true);
                m_WaistlineSpecSpecTogglesPanel.SetActive(false);
            }

            Toggle[] tgl = togs.GetComponentsInChildren<Toggle>();
            for (int i = 0; i < tgl.Length; i++)
            {
                var strs = tgl[i].gameObject.name.Split(new char[] { '*' });
                tgl[i].isOn = strLength.Equals(strs[0]) && strWidth.Equals(strs[1]);
            }
        }

        private void OnClickConfirmStyleSettingBtn(GameObject obj)
        {
            HideStyleSettingPanel();
        }

        //当前区域样式是否改变
        private bool IsStyleSettingChanged()
        {
            var area = GetSelectedDefaultAreaWithTileZone();

            // Reports no change only when both sizes match the snapshot within 0.0001 m and the
            // material lists have the same count and the same Guid at each index. A size
            // difference, a count difference or any Guid mismatch returns true.
            if (CGMath.IsZeroFloat(area.TileData.XScale - m_StyleSettingTileDataTemp.XScale, 0.0001f) && CGMath.IsZeroFloat(area.TileData.YScale - m_StyleSettingTileDataTemp.YScale, 0.0001f))
            {
                var tempMats = m_StyleSettingTileDataTemp.MatData.MatInfos;
                var curTileMats = area.TileData.MatData.MatInfos;
                if (tempMats.Count == curTileMats.Count)
                {
                    for (int i = 0; i < tempMats.Count; i++)
                    {
                        if (!tempMats[i].Guid.Equals(curTileMats[i].Guid))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region 编辑框组件

        //显示区域升高编辑框 区域升高值保留1mm
        private void ShowAndInitAreaRaiseText(WallFaceArea area)
        {
            UIEventListener.AddInputOnEndEdit(m_txtAreaRaise, null);
            // The thickness is shown in whole millimeters, with the end-edit handler detached
            // while the text is written.
            m_txtAreaRaise.GetComponent<InputField>().text = (area.Thinkness * 1000).ToString("f0");
            UIEventListener.AddInputOnEndEdit(m_txtAreaRaise, OnSetAreaRaiseValue);
            ShowAreaRaisePanel();
        }

        private void OnSetAreaRaiseValue(string strValue)
        {
            float res = 0.001f;
            // Accepts values from 0.001 to 1000, in millimeters. Rejected input restores the
            // current Thinkness in mm and logs the range. A valid 20 becomes 0.02 m.
            if (!float.TryParse(strValue, out res) || res > 1000 || res < 0.001f)
            {
                var area = GetSelectedDefaultAreaWithTileZone();
                m_txtAreaRaise.GetComponent<InputField>().text = (area.Thinkness * 1000).ToString("f0");
                Sington<UIHelper>.Instance().LogMessage("范围为1mm-1000mm", MessageColor.Black);
                return;
            }

            res /= 1000;
            SetSelectedAreaThinkness(res);
        }

        /// <summary>
        /// 设置区域厚度
        /// </summary>
        /// <param name="fThinkness">真实比例 不用扩大1000倍</param>
        private void SetSelectedAreaThinkness(float fThinkness)
        {
            // The value passed in is already in meters. It goes to the waistline when one is
            // selected, otherwise to the area.
            if (HasSelectedWaistline())
            {
                var wColumn = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
                wColumn.Thinkness = fThinkness;
                wColumn.RefreshTileZone();
            }
            else if (HasSelectedArea())
            {
                WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
                area.Thinkness = fThinkness;
                area.RefreshTileZone();
            }
        }

        private void ShowAreaRaisePanel()
        {
            m_AreaRaisePanel.SetActive(true);
        }

        private void HideAreaRaisePanel()
        {
            m_AreaRaisePanel.SetActive(false);
        }

        private void ResetRaisePanelPosition()
        {
            // Runs every frame from OnDrawSelectedArea while the panel is visible, so the panel
            // follows pans and zooms. A waistline uses its outer points and an area its inner
            // points.
            if (m_AreaRaisePanel.activeInHierarchy)
            {
                List<Vector2> outerOrInnerPoints = new List<Vector2>();
                if (HasSelectedWaistline())
                    outerOrInnerPoints = Sington<WallFaceOperation>.Instance().SelectedWaistLine.GetOuterPoints();
                else if (HasSelectedArea())
                    outerOrInnerPoints = Sington<WallFaceOperation>.Instance().SelectedArea.GetInnerPoints();

                var aimPoint = CalculatePosition(outerOrInnerPoints);

                // Places the panel 25 px right of and 25 px below the top-right vertex.
                // anchoredPosition is in canvas units, so screen pixels are divided by the canvas
                // scaleFactor: (400,300) with factor 2 gives (212.5,137.5).
                var screenPos = MeterToScreen(aimPoint) + new Vector2(25, -25);
                float factor = 1f / this.GetComponentInParent<Canvas>().scaleFactor;
                (m_AreaRaisePanel.transform as RectTransform).anchoredPosition = screenPos * factor;
            }
        }

        /// <summary>
        /// 计算y最大的点  x值最大的点  如果重复则取前一个
        /// </summary>
        /// <param name="lstVer"></param>
        /// <returns></returns>
        private Vector2 CalculatePosition(List<Vector2> lstVer)
        {
            // Finds the highest y, keeps every point within 0.01 of it, then picks the one with
            // the largest x. For (0,2), (3,2.005) and (1,1), the first two qualify and (3,2.005)
            // is returned. An empty list yields the sentinel (-1e8,-1e8).
            var pos = new Vector2(-100000000, -100000000);
            var posLis = new List<Vector2>();

            double maxY = -100000000;
            for(int i = 0; i < lstVer.Count; i++)
            {
                if(lstVer[i].y > maxY)
                {
                    maxY = lstVer[i].y;
                }
            }

            for(int i = 0; i < lstVer.Count; i++)
            {
                if(Mathf.Abs((float)(lstVer[i].y - maxY)) < 0.01f)
                {
                    posLis.Add(lstVer[i]);
                }
            }

            double maxX = -100000000;
            for (int j = 0; j < posLis.Count; j++)
            {
                // The strict comparison keeps the earlier point when two candidates share the same
                // x.
                if (maxX < posLis[j].x)
                {
                    pos = posLis[j];
                    maxX = posLis[j].x;
                }
            }
            return pos;
        }

        #endregion

        #region mouse events

        public override bool OnLButtonDown(Vector3 pos)
        {
            // A press on one of the editor panels returns before any press state is set, so it
            // neither drags nor deselects.
            if (IsPointHoverOnUI(pos))
            {
                return true;
            }

            m_bLPress = true;
            m_bMouseMoveOnLPress = false;
            m_vLClick = pos;
            // The press position and canvas center are stored before any early return, so later
            // moves and releases can measure from them.
            m_vCanvasCenter = m_EditModel.CanvasCenter;

            Vector2 vMeterPos = ScreenToMeter(pos);

            // While an item image is being dragged from the left web panel, the press is not
            // treated as an edit and returns false. The matching release in OnLButtonUp finishes
            // that drag.
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                return false;
            }

            // Creation mode takes the click as the next creation step. Otherwise the hover state
            // computed by Tick picks a corner drag or a line drag, and anything else tries to
            // select.
            if (Sington<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                Sington<WallFaceOperation>.Instance().FinishCreatingStep();
            }
            else if (m_HoverState == HoverState.Corner)
            {
                Sington<WallFaceOperation>.Instance().BeginDragAreaPoint(m_EditModel.HoveredDragPoint);
            }
            else if (m_HoverState == HoverState.Line)
            {
                Sington<WallFaceOperation>.Instance().BeginDragAreaLine(m_EditModel.HoveredDragLine);
            }
            else
            {
                // On a hit, the settings panels are filled. A waistline hit also starts a
                // waistline drag from this point, so pressing and moving on a waistline moves it
                // immediately.
                if (TryToSelectWallFaceArea(vMeterPos))
                {
                    OnSelectArea();
                    if (HasSelectedWaistline())
                    {
                        Sington<WallFaceOperation>.Instance().BeginDragWaistline(vMeterPos);
                    }
                }
            }

            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLPress = false;
            // Releasing while an item image is being dragged ends that drag and skips the edit
            // handling.
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                m_LeftPanelWebView.EndDragGoodsItem();
                return true;
            }

            // A moved drag with a selection is committed through EndDrag. A moved drag with no
            // selection only resets the panels and the snap flag.
            if (Sington<WallFaceOperation>.Instance().IsDragMode())
            {
                if (m_bMouseMoveOnLPress)
                {
                    if (HasSelectedArea() || HasSelectedWaistline())
                    {
                        Sington<WallFaceOperation>.Instance().EndDrag();
                    }
                    else
                    {
                        HideAreaRaisePanel();
                        HideAreaSettingPanel();
                        m_bAbsorbPoint = false;
                    }
                }
                else
                {
                    // A click without movement on a selected waistline ends the drag state begun
                    // on press, which leaves the waistline selected but not dragging.
                    if (HasSelectedWaistline() && Sington<WallFaceOperation>.Instance().IsDragWaistline())
                    {
                        Sington<WallFaceOperation>.Instance().ExitDragState();
                    }
                }
            }
            return true;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            // A right release during an item-image drag cancels that drag.
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                m_LeftPanelWebView.ClearDragItemImgData();
                return true;
            }

            Vector2 vMeterPos = ScreenToMeter(pos);

            if (Sington<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                // In creation mode, a right-click with a creation in progress (outside waistline
                // mode) resets the current step. Otherwise it leaves creation mode and re-enables
                // capture.
                if (Sington<WallFaceOperation>.Instance().InProgressOfCreate() && !Sington<WallFaceOperation>.Instance().IsNewWaistlineMode())
                {
                    Sington<WallFaceOperation>.Instance().ResetCreteStep();
                }
                else
                {
                    Sington<WallFaceOperation>.Instance().ExitCreateState();
                    EnableCapture(true);
                }
            }
            else if (Sington<WallFaceOperation>.Instance().IsDragMode())
            {
                Sington<WallFaceOperation>.Instance().ExitDragState();
            }
            else
            {
                // Outside creation and drag modes, a right-click selects whatever is under it and
                // opens the right-click menu labelled for a waistline or an area. A miss just
                // clears the selection.
                if (TryToSelectWallFaceArea(vMeterPos))
                {
                    if (HasSelectedWaistline())
                    {
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WallFaceArea, new RightMenuParamter(), "腰线");
                    }
                    else if(HasSelectedArea())
                    {
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WallFaceArea, new RightMenuParamter(),"区域");
                    }
                    
                }
            }

            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            // The middle button pans. Its press position and the canvas center at that moment are
            // the reference points for DragCanvas.
            m_bMiddlePressed = true;
            m_vMClick = pos;
            m_vCanvasCenter = m_EditModel.CanvasCenter;

            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            m_bMiddlePressed = false;
            return true;
        }

        public override bool OnMouseScroll(float delta)
        {
            // Zoom is ignored while panning, so the canvas center captured at press stays valid.
            if (m_bMiddlePressed) { return false; }

            // The scale is handled as a percentage, so 0.5 becomes 50. Zooming out stops at 50 and
            // zooming in stops at 300. Otherwise each step changes the scale by 0.8 × delta
            // through SetScalePixel, and the length labels are refreshed.
            float pixelScale = m_EditModel.GetPixelScale() * 100;

            if ((pixelScale <= 50 && delta < -0.001f) || (pixelScale >= 300 && delta > 0.001))
            {
                return true;
            }
            m_EditModel.SetScalePixel(delta * 0.8f);
            Sington<WallFaceOperation>.Instance().RefreshLengthView();
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            Vector2 screenPos = pos;
            if (m_LeftPanelWebView.IsDragMoveItemImg)
            {
                return true;
            }

            // Snap state, pointer position in meters and the wall-hover flag are reset on every
            // move before the mode checks run.
            m_bAbsorbPoint = false;
            m_vMeterPosOnMouseMove = ScreenToMeter(screenPos);
            m_bIsHoverOnWallFaceOnNewWaistline = false;

            if (m_bLPress)
            {
                // Any move beyond 5 pixels from the press marks this press as a drag for the rest
                // of the press.
                m_bMouseMoveOnLPress = !CGMath.IsZeroVector2(m_vLClick - screenPos, 5);
            }

            // Panning wins over everything else. Next comes creation, and after that the active
            // point, line or waistline drag, which only updates once the press counts as a drag.
            if (m_bMiddlePressed)
            {
                DragCanvas(screenPos);
            }
            else if (Sington<WallFaceOperation>.Instance().IsNewAreaMode())
            {
                if (Sington<WallFaceOperation>.Instance().IsNewWaistlineMode())
                {
                    // Waistline creation does not snap. It only records whether the pointer is
                    // inside the wall's outer contour, and the raw point is used.
                    m_bIsHoverOnWallFaceOnNewWaistline = IsHoverOnWallFace(m_vMeterPosOnMouseMove);
                }
                else
                {
                    // The other creation modes snap the new point before passing it to
                    // UpdateNewPoint.
                    AbsorbPoint(ref m_vMeterPosOnMouseMove);
                }
                Sington<WallFaceOperation>.Instance().UpdateNewPoint(m_vMeterPosOnMouseMove);
            }
            else if (m_bMouseMoveOnLPress)
            {
                // Point and line drags snap before updating. A waistline drag uses the raw pointer
                // position.
                if (Sington<WallFaceOperation>.Instance().IsDragPoint())
                {
                    AbsorbPoint(ref m_vMeterPosOnMouseMove);
                    Sington<WallFaceOperation>.Instance().UpdateDraggingPoint(m_vMeterPosOnMouseMove);
                }
                else if (Sington<WallFaceOperation>.Instance().IsDragLine())
                {
                    AbsorbPoint(ref m_vMeterPosOnMouseMove);
                    Sington<WallFaceOperation>.Instance().UpdateDraggingLine(m_vMeterPosOnMouseMove);
                }
                else if (Sington<WallFaceOperation>.Instance().IsDragWaistline())
                {
                    Sington<WallFaceOperation>.Instance().UpdateDraggingWaistline(m_vMeterPosOnMouseMove);
                }
            }
            return true;
        }


        #endregion

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Delete removes the selected area or waistline. Ctrl+Z and Ctrl+Y route through Undo
            // and Redo, so both shortcuts respect the buttons' interactable state.
            if (key == KeyCode.Delete)
            {
                if (HasSelectedArea() || HasSelectedWaistline())
                {
                    Sington<WallFaceOperation>.Instance().DeleteSelectedArea();
                }
            }
            else if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
            {
                if (key == KeyCode.Z)
                {
                    Undo();
                }
                else if (key == KeyCode.Y)
                {
                    Redo();
                }
            }
            return true;
            }

        #endregion

        #region 吸附逻辑

        /// <summary>
        /// 吸附交点 鼠标坐标点在屏幕上与两条线交点的距离小于pixelPerMeter / 10 则吸附到交点
        /// </summary> 
        public void AbsorbPoint(ref Vector2 vMeterPos)
        {
            if (AllowAbsorb())
            {
                // Snapping only runs while the absorb toggle is on. WallFaceOperation.AbsorbPoint
                // may move vMeterPos in place and reports whether it snapped.
                m_bAbsorbPoint = Sington<WallFaceOperation>.Instance().AbsorbPoint(ref vMeterPos);
            }
            else
            {
                m_bAbsorbPoint = false;
            }
        }

        #endregion

        #region 区域正常绘制

        public bool AllowAbsorb()
        {
            return m_AbsorbToggle.isOn;
        }

        //拖拽画布
        private void DragCanvas(Vector2 vPos)
        {
            // DragCanvas is only called while the middle button is held, so vClick is m_vMClick. A
            // move larger than the screen in either axis is ignored.
            Vector2 vClick = m_bMiddlePressed ? m_vMClick : m_vLClick;
            Vector2 vDelta = vPos - vClick;
            if (Mathf.Abs(vDelta.x) > Screen.width || Mathf.Abs(vDelta.y) > Screen.height) { return; }
            m_EditModel.CanvasCenter = m_vCanvasCenter + vDelta;
            Sington<WallFaceOperation>.Instance().RefreshLengthView();
        }

        //判断当前屏幕坐标是否在菜单ui上
        private bool IsPointHoverOnUI(Vector2 pos)
        {
            // Checks the area settings, raise, menu bar and style panels; a hit on any of them
            // counts as UI.
            if (IsHoverOnAreaEditPanel(pos))
            {
                return true;
            }

            if (IsHoverOnAreaRaisePanel(pos))
            {
                return true;
            }

            if (IsHoverOnMenuBarPanel(pos))
            {
                return true;
            }

            if (IsHoverOnStyleSettingPanel(pos))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 鼠标hover是否位于区域设置界面
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        public bool IsHoverOnAreaEditPanel(Vector2 vPos)
        {
            return m_AreaEditPanel.activeSelf && ScreenPointTest(m_AreaEditPanel.GetComponent<RectTransform>(), vPos);
        }
        /// <summary>
        /// 鼠标hover是否位于区域升高编辑框界面
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        public bool IsHoverOnAreaRaisePanel(Vector2 vPos)
        {
            return m_AreaRaisePanel.activeInHierarchy && ScreenPointTest(m_AreaRaisePanel.GetComponent<RectTransform>(), vPos);
        }

        /// <summary>
        /// 鼠标hover是否位于导航栏
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        public bool IsHoverOnMenuBarPanel(Vector2 vPos)
        {
            return m_MenuBarPanel.activeInHierarchy && ScreenPointTest(m_MenuBarPanel.GetComponent<RectTransform>(), vPos);
        }

        /// <summary>
        /// 鼠标hover是否位于精细铺贴菜单
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        public bool IsHoverOnStyleSettingPanel(Vector2 vPos)
        {
            return m_StyleSettingPanel.activeInHierarchy && ScreenPointTest(m_StyleSettingPanel.GetComponent<RectTransform>(), vPos);
        }

        //绘制地砖区域编辑场景
        public override void OnRender()
        {
            base.OnRender();

            // The wall is fitted and centered on the first render after show. The fit needs the
            // wall data and the current screen size.
            if (m_bAdjustToCenter)
            {
                AdjustToScreenCenter();
                m_bAdjustToCenter = false;
            }

            // Draw order sets the layering: outline, blocks, holes, every region, selection
            // overlays, snap guides and, last of all, the creation preview.
            if (Sington<WallFaceOperation>.Instance().WallFaceData != null)
            {
                DrawWallFaceOutline();

                DrawWallFaceBlocks();

                DrawWallFaceHoles();

                DrawAllWallFaceAreas();

                DrawSelectedWallFaceArea();

                DrawSelectedWallFaceWaistLine();

                DrawAdsorptionLine();

                DrawNewWallFaceArea();
            }
        }

        public override void OnRenderUI()
        {
            base.OnRenderUI();
            DrawStyleSettingTileImg();
        }

        //绘制地砖轮廓
        private void DrawWallFaceBlocks()
        {
            WallFaceData wfData = Sington<WallFaceOperation>.Instance().WallFaceData;
            if (wfData != null)
            {
                // Each block is drawn with its face material, with UVs measured from the block's
                // UvBase.
                List<WallFaceBlockData> fblocks = wfData.BlockDatas;
                for (int i = 0; i < fblocks.Count; ++i)
                {
                    var block = fblocks[i];
                    var trs = block.Polygon.ToTristrip();
                    Material mat = block.FaceInfo.m_Material.material;
                    DrawMeterTristri(trs, block.UvBase, mat);
                }
            }
        }

        //绘制地砖挖空
        private void DrawWallFaceHoles()
        {
            WallFaceData wfData = Sington<WallFaceOperation>.Instance().WallFaceData;
            if (wfData != null)
            {
                // Holes are filled black over the blocks drawn before them.
                List<WallFaceHoleData> fholes = wfData.HoleDatas;
                for (int i = 0; i < fholes.Count; ++i)
                {
                    var hole = fholes[i];
                    var trs = hole.Polygon.ToTristrip();
                    DrawMeterTristri(trs, Color.black);
                }
            }
        }

        //绘制地砖轮廓
        private void DrawWallFaceOutline()
        {
            WallFaceData wfData = Sington<WallFaceOperation>.Instance().WallFaceData;
            if (wfData != null)
            {
                // Only the first contour is drawn. The index wraps with modulo, so with four
                // vertices the last segment joins vertex 3 back to vertex 0.
                Vector2[] vers = wfData.OuterPolygon.GetContour(0);

                for (int i = 0; i < vers.Length; ++i)
                {
                    int j = (i + 1) % vers.Length;
                    GLDraw.DrawLine2D(MeterToScreen(vers[i]), MeterToScreen(vers[j]), m_cWallFaceOutlintColor);
                }

            }
        }

        //绘制选中的区域
        private void DrawSelectedWallFaceArea()
        {
            WallFaceArea area = Sington<WallFaceOperation>.Instance().SelectedArea;
            if (area != null)
            {
                area.GetDrawData();
                OnDrawSelectedArea();
            }
        }

        //绘制选中的地砖腰线
        private void DrawSelectedWallFaceWaistLine()
        {
            WallFaceWaistLine wLine = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
            if (wLine != null)
            {
                // Each waistline sub-area gets the translucent selection fill, and then the shared
                // handles and segments are drawn.
                List<WallFaceArea> wAreas = wLine.GetWaistLineAreas();
                for (int k = wAreas.Count - 1; k >= 0; k--)
                {
                    var area = wAreas[k];
                    Tristrip tristrip = area.GetDrawData();
                    if (tristrip != null)
                    {
                        DrawMeterTristri(tristrip, m_cSeletedAreaColor);
                    }
                }
                OnDrawSelectedArea();
            }
        }

        private void OnDrawSelectedArea()
        {
            // Drag lines are always drawn, but corner points only for an area. The segment lists
            // follow their toggles, and the raise panel is repositioned every frame.
            DrawAreaDragLines();
            if (HasSelectedArea())
            {
                DrawAreaDraggedPoints();
            }
            if (ShowSideLength)
            {
                DrawSelectedAreaSelfColSeg2D();
            }
            if (ShowSideDis)
            {
                DrawSelectedAreaOtherColSeg2D();
            }
            ResetRaisePanelPosition();
        }

        // 绘制选中区域自身边长的线段
        private void DrawSelectedAreaSelfColSeg2D()
        {
            // OnShowSelfSeg is called each frame before the list is read, so the segments follow
            // the selection while it is dragged.
            Sington<WallFaceDistanceManager>.Instance().OnShowSelfSeg();
            List<ColorSegment2D> colSeg2Ds = Sington<WallFaceDistanceManager>.Instance().GetSelfColSeg2DList();
            DrawColorSegment2DList(colSeg2Ds);
        }

        // 绘制选中区域与其他墙面区域的距离
        private void DrawSelectedAreaOtherColSeg2D()
        {
            Sington<WallFaceDistanceManager>.Instance().OnShowOtherSeg();
            List<ColorSegment2D> colSeg2Ds = Sington<WallFaceDistanceManager>.Instance().GetOtherColSeg2DList();
            DrawColorSegment2DList(colSeg2Ds);
        }

        private void DrawColorSegment2DList(List<ColorSegment2D> lines)
        {
            if (lines != null)
            {
                // Builds new segments converted to screen space. The manager's lists stay in
                // meters for the next frame.
                List<ColorSegment2D> cLines = new List<ColorSegment2D>();
                for (int i = 0; i < lines.Count; i++)
                {
                    ColorSegment2D info = lines[i];
                    ColorSegment2D cInfo = new ColorSegment2D(new Segment2D(info.m_vStart, info.m_vEnd), info.m_Color);
                    cInfo.m_vStart = MeterToScreen(cInfo.m_vStart);
                    cInfo.m_vEnd = MeterToScreen(cInfo.m_vEnd);
                    cLines.Add(cInfo);
                }
                GLDraw.DrawLine2Ds(cLines.ToArray());
            }
        }

        //绘制当前的编辑线
        private void DrawAreaDragLines()
        {
            // Lines that are not hovered use the normal color. The dragged line is drawn in the
            // hovered color, and the hovered line is drawn separately unless it is the same
            // object, which avoids drawing it twice.
            List<WallFaceAreaDragLine> dragLines = Sington<WallFaceOperation>.Instance().GetDragLines();
            for (int i = 0; i < dragLines.Count; ++i)
            {
                WallFaceAreaDragLine dragLine = dragLines[i];
                if (dragLine != m_EditModel.HoveredDragLine)
                {
                    DrawWallFaceAreaDragLine(dragLine, m_cNormalLineColor);
                }
            }

            WallFaceAreaDragLine draggedLine = Sington<WallFaceOperation>.Instance().DraggingLine;
            DrawWallFaceAreaDragLine(draggedLine, m_cHoveredLineColor);

            if (m_EditModel.HoveredDragLine != draggedLine)
            {
                DrawWallFaceAreaDragLine(m_EditModel.HoveredDragLine, m_cHoveredLineColor);
            }
        }

        private void DrawWallFaceAreaDragLine(WallFaceAreaDragLine line, Color col)
        {
            // Null lines are skipped, so a missing dragged or hovered line draws nothing.
            if (line != null)
            {
                Tristrip tristrip = line.GetDrawData();
                DrawMeterTristri(tristrip, col);
            }
        }

        //绘制点击操作的点
        private void DrawAreaDraggedPoints()
        {
            OperationVertex ver = m_EditModel.HoveredDragPoint;
            if (ver != null)
            {
                // The corner radius is in meters and is scaled to pixels: 0.05 m at 200 px/m draws
                // a 10-pixel disc.
                float fDrawRadius = m_EditModel.fAreaCornerRadius * m_EditModel.GetPixelPerMeter();
                GLDraw.DrawRoundFace2D(MeterToScreen(ver.GetVector()), fDrawRadius, m_cHoveredLineColor);
            }
        }

        //绘制所有的修改区域
        private void DrawAllWallFaceAreas()
        {
            List<WallFaceArea> allAreas = Sington<WallFaceOperation>.Instance().GetAllWallFaceArea();
            if (allAreas != null)
            {
                // Regions are drawn from the end of the list, so the region at index 0 is painted
                // last and appears on top.
                for (int i = allAreas.Count - 1; i >= 0; i--)
                {
                    var area = allAreas[i];
                    DrawWallFaceArea(area);
                }
            }
        }

        //绘制指定区域，如果区域尚未被切割，则绘制其基本色，否则绘制切割好的瓷砖
        private void DrawWallFaceArea(WallFaceArea area)
        {
            if (area != null)
            {
                // A region with a tile zone is drawn as tiles; one without is drawn as a flat grey
                // fill.
                if (area.TileZone != null)
                {
                    DrawWallFaceAreaWithTiles(area);
                }
                else
                {
                    Tristrip tristrip = area.GetDrawData();
                    if (tristrip != null)
                    {
                        DrawMeterTristri(tristrip, m_cAreaDefaultColor);
                    }
                }
            }
        }

        private void DrawWallFaceAreaWithTiles(WallFaceArea area)
        {
            TileZone zone = area.TileZone;
            List<Tile> tiles = zone.Tiles;
            List<EmMaterial> mats = zone.TileData.MatData.GetMaterials();
            bool bLoadNeedRepaint = false;
            for (int j = 0; j < mats.Count; j++)
            {
                var mat = mats[j];
                // If any material is still empty and not yet past DwnInfo, an asynchronous load is
                // started and the region is skipped this frame. It is drawn on a later render once
                // its materials are ready.
                if (mat.IsEmpty() && mat.CurrentState < EmMaterial.LoadState.DwnInfo)
                {
                    Sington<MaterialManager>.Instance().AsyncLoadMaterial(mat, SingtonWithComponent<SystemManager>.Instance());
                    bLoadNeedRepaint = true;
                }
            }
            if (bLoadNeedRepaint) { return; }

            // With no GapData, the gap color stays the default Color, which has every component at
            // zero.
            Color clrGap = new Color();
            if (zone.TileData.GapData != null)
            {
                clrGap = zone.TileData.GapData.Color;
            }

            if (tiles != null)
            {
                for (int i = 0; i < tiles.Count; ++i)
                {
                    List<TileCompose> composes = tiles[i].TileComposes;
                    for (int p = 0; p < composes.Count; ++p)
                    {
                        var dt = composes[p].GetDrawData();
                        int idx = composes[p].MatIdx;
                        // A compose whose material index is beyond the list, or whose material is
                        // null, is skipped. Each strip is drawn with the compose's own per-strip
                        // UVs.
                        if (idx <= mats.Count - 1)
                        {
                            var mat = mats[idx].material;
                            if (mat != null)
                            {
                                for (int j = 0; j < dt.NofStrips; ++j)
                                {
                                    DrawMeterTristriNoBSP(dt.Strip[j], mat, composes[p].TwoDUVs[j], bIgnoreScale: false);
                                }
                            }
                        }
                    }
                    // Gaps are drawn as solid fills in the zone's gap color. Their material index
                    // only decides whether the gap is drawn at all.
                    List<TileGap> gaps = tiles[i].TileGaps;
                    for (int p = 0; p < gaps.Count; ++p)
                    {
                        var dt = gaps[p].GetDrawData();
                        int idx = gaps[p].MatIdx;
                        if (idx <= mats.Count - 1)
                        {
                            var mat = mats[idx].material;
                            if (mat != null)
                            {
                                DrawMeterTristri(dt, clrGap);
                            }
                        }
                    }
                }
            }
        }

        // 绘制在区域设置界面左下角预览图片下放 styleSettingImg
        private void DrawTileImgUI(RectTransform tran)
        {
            // The preview geometry comes from TilePreviewOpe, which receives the rect's position
            // and width. Materials must be loaded, just as for the main view.
            var Area = GetSelectedDefaultAreaWithTileZone();
            Vector2 vLeftTopPos = tran.position;

            Sington<TilePreviewOpe>.Instance().InitData(Area.TileData, vLeftTopPos, tran.rect.width);
            DrawData[] dataArray = Sington<TilePreviewOpe>.Instance().GetDrawDatas();

            if (null == dataArray) { return; }

            var mats = Area.TileData.MatData.GetMaterials();
            bool bLoadNeedRepaint = false;

            for (int j = 0; j < mats.Count; j++)
            {
                var mat = mats[j];
                if (mat.IsEmpty() && mat.CurrentState < EmMaterial.LoadState.DwnInfo)
                {
                    Sington<MaterialManager>.Instance().AsyncLoadMaterial(mat, SingtonWithComponent<SystemManager>.Instance());
                    bLoadNeedRepaint = true;
                }
            }
            if (bLoadNeedRepaint) { return; }

            for (int i = 0; i < dataArray.Length; i++)
            {
                int idx = dataArray[i].MatIdx;
                if (mats.Count > idx)
                {
                    var mat = mats[idx].material;
                    if (mat != null && dataArray[i].Tristrip.Strip.Length > 0)
                    {
                        // Only the first strip of each preview item is drawn. bIgnoreScale skips
                        // MeterToScreen, because the preview coordinates are positioned for the
                        // rect already and only their y is negated.
                        DrawMeterTristriNoBSP(dataArray[i].Tristrip.Strip[0], mat, dataArray[i].UVs, bIgnoreScale: true);
                    }
                }
            }
        }

        // 绘制刚生成挂你的矩形线段，或者包围盒
        private void DrawNewWallFaceArea()
        {
            // Line and rectangle modes draw the crosshair cursor, plus a preview while a creation
            // is in progress. Waistline mode draws its filled preview instead.
            if (Sington<WallFaceOperation>.Instance().IsNewLineMode())
            {
                DrawCrossHair();
                if (Sington<WallFaceOperation>.Instance().InProgressOfCreate())
                {
                    DrawNewWallFaceAreaByLine();
                }
            }
            else if (Sington<WallFaceOperation>.Instance().IsNewRectMode())
            {
                DrawCrossHair();
                if (Sington<WallFaceOperation>.Instance().InProgressOfCreate())
                {
                    DrawNewWallFaceAreaByRect();
                }
            }
            else if (Sington<WallFaceOperation>.Instance().IsNewWaistlineMode())
            {
                DrawNewWallFaceAreaByWaistline();
            }
        }

        private void DrawNewWallFaceAreaByLine()
        {
            Vector2 first = Sington<WallFaceOperation>.Instance().FirstPoint;
            Vector2 second = Sington<WallFaceOperation>.Instance().SecondPoint;
            first = MeterToScreen(first);
            second = MeterToScreen(second);

            List<Vector2> newAreaDatas = Sington<WallFaceOperation>.Instance().NewAreaPoints;
            // Draws placed points as a solid polyline. A dashed segment from FirstPoint to
            // SecondPoint shows the edge being drawn.
            for (int i = 0; i < newAreaDatas.Count - 1; ++i)
            {
                GLDraw.DrawLine2D(MeterToScreen(newAreaDatas[i]), MeterToScreen(newAreaDatas[i + 1]), m_cDrawAreaDashColor);
            }

            GLDraw.DrawDashLine2D(first, second, m_cDrawAreaDashColor, 10f);
        }

        private void DrawNewWallFaceAreaByRect()
        {
            Vector2 first = Sington<WallFaceOperation>.Instance().FirstPoint;
            Vector2 second = Sington<WallFaceOperation>.Instance().SecondPoint;
            first = MeterToScreen(first);
            second = MeterToScreen(second);

            // The two other corners combine x and y from the opposite diagonal points, so the four
            // dashed sides form an axis-aligned rectangle.
            Vector2 thirdPoint = new Vector2(first.x, second.y);
            Vector2 fourthPoint = new Vector2(second.x, first.y);

            GLDraw.DrawDashLine2D(first, thirdPoint, m_cDrawAreaDashColor, 10f);
            GLDraw.DrawDashLine2D(thirdPoint, second, m_cDrawAreaDashColor, 10f);
            GLDraw.DrawDashLine2D(second, fourthPoint, m_cDrawAreaDashColor, 10f);
            GLDraw.DrawDashLine2D(fourthPoint, first, m_cDrawAreaDashColor, 10f);
        }

        private void DrawNewWallFaceAreaByWaistline()
        {
            List<Vector2> newAreaDatas = Sington<WallFaceOperation>.Instance().NewAreaPoints;
            // The waistline preview is filled only once exactly four points exist.
            if (newAreaDatas.Count == 4)
            {
                Polygon polygon = new Polygon();
                polygon.AddContour(new VertexList(newAreaDatas.ToArray()), false);
                Tristrip trs = polygon.ToTristrip();
                if(trs != null)
                {
                    DrawMeterTristri(trs, m_cSeletedAreaColor);
                }
            }
        }

        //区域画线时，鼠标位置与地砖轮廓线，挖洞，角线，吸附线有相交时，绘制提示线
        private void DrawAdsorptionLine()
        {
            if (m_bAbsorbPoint)
            {
                Vector2 absorb = Vector2.zero;
                // For waistline work, only a horizontal guide at the snap height is drawn.
                // Otherwise guides run through the snapped pointer position, with the vertical
                // guide omitted while a waistline is selected.
                if (Sington<WallFaceOperation>.Instance().IsDragWaistline() || Sington<WallFaceOperation>.Instance().IsNewWaistlineMode())
                {
                    Vector2 absorbPoint = new Vector2(0, Sington<WallFaceOperation>.Instance().AbsorbHeightOnOperateWaistline);
                    absorb = MeterToScreen(absorbPoint);
                    DrawAdsorptionHorizontalLine(absorb.y);
                }
                else
                {
                    absorb = MeterToScreen(m_vMeterPosOnMouseMove);
                    DrawAdsorptionHorizontalLine(absorb.y);
                    if (!HasSelectedWaistline())
                    {
                        DrawAdsorptionVerticalLine(absorb.x);
                    }
                }
            }
        }

        //绘制屏幕超高值为Y的水平辅助线
        private void DrawAdsorptionHorizontalLine(float y)
        {
            // Guides span the full screen width or height.
            Vector2 left = new Vector2(0, y);
            Vector2 right = new Vector2(Screen.width, y);
            GLDraw.DrawLine2D(left, right, m_cAdsorptionCrossLineColor);
        }

        //绘制屏幕横向长度为X的垂直辅助线
        private void DrawAdsorptionVerticalLine(float x)
        {
            Vector2 up = new Vector2(x, 0);
            Vector2 down = new Vector2(x, Screen.height);
            GLDraw.DrawLine2D(up, down, m_cAdsorptionCrossLineColor);
        }

        private void AdjustToScreenCenter()
        {
            float contentWidth = Screen.width;
            float contentHeight = Screen.height;
            // Centers the wall slightly left of and above the true screen middle. On a 1920×1080
            // screen, the target is (1037, 514).
            Vector2 fViewCenter = new Vector2((int)(contentWidth / 1.85), (int)(contentHeight / 2.1));

            float extent = 3f;
            WallFaceData wfData = Sington<WallFaceOperation>.Instance().WallFaceData;
            SetScaleSize(wfData.Length, wfData.Height, contentWidth, contentHeight, extent);
            Vector2 center = MeterToScreen(wfData.GetCenter());
            Vector2 delta = fViewCenter - center;
            // After fitting the scale, the canvas is shifted so that the wall's center lands on
            // that target point.
            m_EditModel.CanvasCenter += delta;
        }

        private void SetScaleSize(float width, float height, float fContainerWidth, float fContainerHeight, float fExtent)
        {
            float pixelPerUnit = 1.0f;  // 屏幕像素和表示的场景单位比  画中画时用

            // Pixels per meter is the smaller of width/(wall length+extent) and height/(wall
            // height+extent). For a 1920×1080 screen, a 5×3 m wall and extent 3, the values are
            // 240 and 180, so 180 is chosen before dividing by PIXEL_PER_METER.
            float la = fContainerWidth / fContainerHeight;
            float l1 = fContainerHeight * la / (width + fExtent);
            float l2 = fContainerHeight / (height + fExtent);
            float unitScale = (l1 < l2 ? l1 / pixelPerUnit : l2 / pixelPerUnit) / DefaultProperty.PIXEL_PER_METER;
            // The current pixel scale is subtracted, so SetScalePixel receives the difference
            // between the fitted scale and the scale in use.
            unitScale -= m_EditModel.GetPixelScale();
            m_EditModel.SetScalePixel(unitScale);
        }

        public Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            // Screen y grows upward while wall y is flipped. At 100 px/m with center (500,400),
            // point (1,2) maps to (600,200), and ScreenToMeter maps it back.
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer = ptInOpLayer * m_EditModel.GetPixelPerMeter();
            return ptInOpLayer + m_EditModel.CanvasCenter;
        }

        public Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            Vector2 result = ptInScreen - m_EditModel.CanvasCenter;
            result.y = -result.y;
            result = result / m_EditModel.GetPixelPerMeter();
            return result;
        }

        private void DrawMeterTristri(Tristrip tristrip, Color clor)
        {
            // Each strip is converted point by point to screen space and then filled with a flat
            // color.
            for (int i = 0; i < tristrip.NofStrips; ++i)
            {
                Vector2[] points = tristrip.Strip[i].ToPoints();
                for (int j = 0; j < points.Length; ++j)
                {
                    points[j] = MeterToScreen(points[j]);
                }
                GLDraw.DrawTritrip2D(points, clor);
            }
        }

        //绘制贴砖图片
        private void DrawMeterTristri(Tristrip tristrip, Vector2 uvBase, Material mat, int pass = 1, Quaternion quaternion = default(Quaternion), Vector2 uvScale = default(Vector2))
        {
            if (null == mat) { return; }
            Material dragMat = null;
            // The pooled material is looked up by the source material's hash code. A missing or
            // null entry is filled from MaterialPool, so each source material reuses one drawing
            // material.
            var id = mat.GetHashCode();
            if (m_dicDrawMats.ContainsKey(id))
            {
                if (null != m_dicDrawMats[id])
                {
                    dragMat = m_dicDrawMats[id];
                }
                else
                {
                    dragMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                    m_dicDrawMats[id] = dragMat;
                }
            }
            else
            {
                dragMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                m_dicDrawMats.Add(id, dragMat);
            }
            dragMat.SetTexture("_MainTex", mat.mainTexture);
            dragMat.SetColor("_Color", mat.color);
            dragMat.mainTextureScale = mat.mainTextureScale;

            for (int i = 0; i < tristrip.NofStrips; ++i)
            {
                Vector2[] points = tristrip.Strip[i].ToPoints();
                Vector2[] pts = new Vector2[points.Length];
                Vector3[] v3s = new Vector3[points.Length];
                // UVs are measured from uvBase through CalculateUV. A default uvScale of (0,0)
                // means no extra scaling.
                Vector3 originPos = new Vector2(uvBase.x, uvBase.y);
                for (int j = 0; j < points.Length; ++j)
                {
                    pts[j] = CalculateUV(originPos, points[j], quaternion);
                    if (!uvScale.Equals(default(Vector2)))
                    {
                        pts[j].x *= uvScale.x;
                        pts[j].y *= uvScale.y;
                    }
                    points[j] = MeterToScreen(points[j]);
                    v3s[j] = points[j];
                }
                // Pass 0 is used when the material has no main texture and pass 1 when it has one.
                if (null == mat.mainTexture)
                {
                    GLDraw.DrawTexture2D(v3s, pts, dragMat, nPass: 0);
                }
                else
                {
                    GLDraw.DrawTexture2D(v3s, pts, dragMat, nPass: 1);
                }
            }
        }

        //绘制贴砖图片
        private void DrawMeterTristriNoBSP(VertexList vertexList, Material mat, Vector2[] uvs, bool bIgnoreScale = false)
        {
            if (null == mat) { return; }
            Material dragMat = null;
            var id = mat.GetHashCode();
            if (m_dicDrawMats.ContainsKey(id))
            {
                if (null != m_dicDrawMats[id])
                    dragMat = m_dicDrawMats[id];
                else
                {
                    dragMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                    m_dicDrawMats[id] = dragMat;
                }
            }
            else
            {
                dragMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                m_dicDrawMats.Add(id, dragMat);
            }
            dragMat.SetTexture("_MainTex", mat.mainTexture);
            dragMat.SetColor("_Color", mat.color);
            dragMat.mainTextureScale = mat.mainTextureScale;

            // Unlike DrawMeterTristri, this overload takes the UVs ready-made instead of computing
            // them.
            Vector2[] points = vertexList.ToPoints();

            Vector3[] v3s = new Vector3[points.Length];
            for (int j = 0; j < points.Length; ++j)
            {
                // Meter coordinates go through MeterToScreen. With bIgnoreScale, points are only
                // y-negated.
                if (!bIgnoreScale)
                {
                    points[j] = MeterToScreen(points[j]);
                }
                else
                {
                    points[j] = new Vector2(points[j].x, -points[j].y);
                }
                v3s[j] = points[j];
            }
            if (null == mat.mainTexture)
            {
                GLDraw.DrawTexture2D(v3s, uvs, dragMat, nPass: 0);
            }
            else
            {
                GLDraw.DrawTexture2D(v3s, uvs, dragMat, nPass: 1);
            }
        }

        private Vector2 CalculateUV(Vector2 basePoint, Vector2 to, Quaternion quaternion = default(Quaternion))
        {
            // Projects the offset from basePoint onto the rotated horizontal axis and onto its
            // cross product with up, giving the offset's coordinates along those two axes. If the
            // two points coincide, the result is (0,0).
            Vector3 horDir = (quaternion * Vector3.right).normalized;
            Vector2 horDir2 = CGMath.Vector3ToVector2(horDir);
            Vector3 vertDir = Vector3.up;
            Vector2 vertDir2 = CGMath.Vector3ToVector2(Vector3.Cross(horDir, vertDir));

            float length = Vector3.Distance(to, basePoint);
            Vector3 dir = (to - basePoint).normalized;

            Vector2 result = Vector2.zero;
            result.x = length * Vector3.Dot(dir, horDir2);
            result.y = length * Vector3.Dot(dir, vertDir2);

            return result;
        }

        private void DrawCrossHair()
        {
            // Draws the crosshair cursor texture as a 32×32 pixel quad centered on the mouse.
            Vector2 vMousePos = Input.mousePosition;
            Vector2 mousePos = new Vector2(vMousePos.x, vMousePos.y);
            Vector2 upLeft = new Vector2(mousePos.x - 16, mousePos.y + 16);
            Vector2 upRight = new Vector2(mousePos.x + 16, mousePos.y + 16);
            Vector2 downLeft = new Vector2(mousePos.x - 16, mousePos.y - 16);
            Vector2 downRight = new Vector2(mousePos.x + 16, mousePos.y - 16);

            Vector2 texUpLeft = new Vector2(0f, 0f);
            Vector2 texUpRight = new Vector2(0f, 1f);
            Vector2 texDownLeft = new Vector2(1f, 1f);
            Vector2 texDownRight = new Vector2(1f, 0f);
            Texture2D texture = Sington<CursorManager>.Instance().GetCursorTexture(CursorType.Crosshair);

            List<Vector2> points = new List<Vector2>();
            points.Add(downLeft);
            points.Add(upLeft);
            points.Add(upRight);
            points.Add(downRight);

            List<Vector2> texPoints = new List<Vector2>();
            texPoints.Add(texUpLeft);
            texPoints.Add(texUpRight);
            texPoints.Add(texDownLeft);
            texPoints.Add(texDownRight);

            GLDraw.DrawQuad2D(points, texPoints, texture);
        }

        #endregion

        #region wall face data operation

        //hover点是否位于地砖轮廓内
        private bool IsHoverOnWallFace(Vector2 vMeterPos)
        {
            // Tests the pointer against the wall's first outer contour only.
            List<Vector2> outPoints = Sington<WallFaceOperation>.Instance().WallFaceData.OuterPolygon.GetContour(0).ToList();
            if (CGMath.IsPointInPolygonByScanline(vMeterPos, outPoints))
                return true;
            return false;
        }

        //hover点所在的腰线
        private WallFaceWaistLine GetHoveredWaistline(Vector2 vMeterPos)
        {
            // Returns the waistline that owns the sub-area under the point, or null.
            var hovered = GetHoveredArea(vMeterPos);
            if (hovered != null)
            {
                WallFaceWaistLine wLine = hovered.GetOwner<WallFaceWaistLine>();
                if (wLine != null)
                {
                    return wLine;
                }
            }
            return null;
        }

        //hover点所在的区域
        public WallFaceArea GetHoveredArea(Vector2 vMeterPos)
        {
            // Searches from the end of the list and returns the first region containing the point.
            List<WallFaceArea> wallFaceAreas = Sington<WallFaceOperation>.Instance().GetAllWallFaceArea();
            if (wallFaceAreas != null)
            {
                for (int i = wallFaceAreas.Count - 1; i > -1; --i)
                {
                    var area = wallFaceAreas[i];
                    if (IsHoverOnArea(area, vMeterPos))
                    {
                        return area;
                    }
                }
            }

            return null;
        }

        //指定坐标是否位于指定区域
        private bool IsHoverOnArea(WallFaceArea area, Vector2 vMeterPos)
        {
            // A point counts as inside when it lies within the outer contour and in none of the
            // hole contours.
            bool isIn = false;
            Polygon poly = area.GetInnerPolygon();
            List<Vector2> inPoints = poly.GetContourNotHole(0).ToList();

            if (CGMath.IsPointInPolygonByScanline(vMeterPos, inPoints))
            {
                isIn = true;
            }
            if (isIn && poly.NofContours > 1)
            {
                for (int i = 0; i < poly.NofContours; i++)
                {
                    if (poly.ContourIsHole[i])
                    {
                        inPoints = poly.GetContour(i).ToList();
                        if (CGMath.IsPointInPolygonByScanline(vMeterPos, inPoints))
                        {
                            isIn = false;
                            break;
                        }
                    }
                }
            }
            return isIn;
        }

        //确认鼠标是否hover墙面区域的编辑线上，并设置hover的编辑线
        private bool IsHoverOnAreaLine(Vector2 vMeterPos)
        {
            // Drag lines have polygon outlines, so hover is a point-in-polygon test. The first hit
            // becomes HoveredDragLine.
            List<WallFaceAreaDragLine> dragLines = Sington<WallFaceOperation>.Instance().GetDragLines();
            for (int i = 0; i < dragLines.Count; i++)
            {
                var line = dragLines[i];
                List<Vector2> linePoints = line.GetPoints();
                if (CGMath.IsPointInPolygonByScanline(vMeterPos, linePoints))
                {
                    m_EditModel.HoveredDragLine = line;
                    return true;
                }
            }
            return false;
        }

        //确认鼠标是否hover区域编辑点上，并设置hover的编辑点
        private bool IsHoverOnAreaCorner(Vector2 vMeterPos)
        {
            // A corner is hovered when the pointer lies within fAreaCornerRadius meters of it. The
            // first hit becomes HoveredDragPoint.
            List<OperationVertex> opeVerList = Sington<WallFaceOperation>.Instance().GetDragOpeVertexList();
            for (int i = 0; i < opeVerList.Count; i++)
            {
                var ver = opeVerList[i];
                if (CGMath.VectorSize(vMeterPos - ver.GetVector()) <= m_EditModel.fAreaCornerRadius)
                {
                    m_EditModel.HoveredDragPoint = ver;
                    return true;
                }
            }
            return false;
        }

        //判断鼠标点是否hover到区域或腰线，如果不是则清楚选定区域
        private bool TryToSelectWallFaceArea(Vector2 vMeterPos)
        {
            // A sub-area owned by a waistline selects the waistline, and any other region selects
            // itself. Reselecting the current item is skipped. A miss clears the selection and
            // hides the panels.
            WallFaceArea area = GetHoveredArea(vMeterPos);
            if (area != null)
            {
                WallFaceWaistLine wLine = area.GetOwner<WallFaceWaistLine>();
                if (wLine != null)  //如果是WallFaceWaistLine，则处理选择腰线
                {
                    if (Sington<WallFaceOperation>.Instance().SelectedWaistLine != wLine)
                    {
                        Sington<WallFaceOperation>.Instance().SelectWaistLine(wLine);
                    }
                }
                else  //否则选择区域
                {
                    if (Sington<WallFaceOperation>.Instance().SelectedArea != area)
                    {
                        Sington<WallFaceOperation>.Instance().SelectWallFaceArea(area);
                    }
                }
                return true;
            }
            OnClearSelectedArea();
            return false;
        }

        //选中一个区域或者腰线
        private void OnSelectArea()
        {
            // Fills and shows the settings panel, and the raise panel when its toggle is on. When
            // there is no target, both panels are hidden.
            WallFaceArea Area = GetSelectedDefaultAreaWithTileZone();
            if (Area != null)
            {
                if (ShowRaise)
                {
                    ShowAndInitAreaRaiseText(Area);
                }
                UpdateAreaSettingPanel(Area);
                ShowAreaSettingPanel();
            }
            else
            {
                HideAreaRaisePanel();
                HideAreaSettingPanel();
            }
        }

        /// <summary>
        /// 选中的废墙面区域 如果未生成瓷砖风格 则样式设置界面和右侧符墙面编辑为默认区域
        /// 如果如果生成样式 则默认选中第一个子区域 可能是之前编辑过的 也可能是从库里拿出来的样式
        /// </summary>
        /// <returns></returns>
        public WallFaceArea GetSelectedDefaultAreaWithTileZone()
        {
            // A waistline with a tile zone yields its base area. Otherwise the selected area is
            // returned, and null when neither applies.
            WallFaceArea Area = null;
            if (HasSelectedWaistlineWithTileZone())
            {
                Area = Sington<WallFaceOperation>.Instance().SelectedWaistLine.GetBaseArea();
            }
            else if (HasSelectedArea())
            {
                Area = Sington<WallFaceOperation>.Instance().SelectedArea;
            }
            return Area;
        }

        /// <summary>
        /// 取消选择描绘区域，  此时这个区域不再被编辑，描绘区域变为透明
        /// </summary>
        public void OnClearSelectedArea()
        {
            // Clears the selection in WallFaceOperation and hides both panels.
            Sington<WallFaceOperation>.Instance().ExitSelectedState();
            HideAreaRaisePanel();
            HideAreaSettingPanel();
        }

        public bool HasSelectedArea()
        {
            return Sington<WallFaceOperation>.Instance().SelectedArea != null;
        }

        public bool HasSelectedWaistline()
        {
            return Sington<WallFaceOperation>.Instance().SelectedWaistLine != null;
        }

        public bool HasSelectedWaistlineWithTileZone()
        {
            // True only when a waistline is selected and it reports a tile zone.
            var wColumn = Sington<WallFaceOperation>.Instance().SelectedWaistLine;
            if (wColumn != null && wColumn.HasTileZone())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 选择区域改变时   刷新选定区域的瓷砖设置界面
        /// </summary>
        public void UpdateStyleSettingUI()
        {
            // Refreshes only while the style sub-panel is open and a waistline with a tile zone is
            // selected.
            if (m_StyleSettingPanel.activeInHierarchy && HasSelectedWaistlineWithTileZone())
            {
                var area = GetSelectedDefaultAreaWithTileZone();
                UpdateStyleSettingPanel(area);
            }
        }

        public void SetShow(Toggle[] tgl)
        {
            // Replaces the four display toggles by position: side length, side distance, raise,
            // absorb. The array needs at least four elements.
            m_SideLengthToggle = tgl[0];
            m_SideDisToggle = tgl[1];
            m_RaiseToggle = tgl[2];
            m_AbsorbToggle = tgl[3];
        }
        #endregion

        /// <summary>
        /// Written by Tick and read by OnLButtonDown.
        /// </summary>
        HoverState m_HoverState = HoverState.None;
        /// <summary>
        /// Limits for typed tile sizes, in millimeters.
        /// </summary>
        private int m_nStyleWidthMin = 50;  //铺贴宽度最小值 mm
        private int m_nStyleWidthMax = 10000;  //铺贴宽度最大值 mm
        private int m_nStyleLengthMin = 50;
        private int m_nStyleLengthMax = 10000;
        private MinoLix.WebPage.WallFaceLeftPanelWebView m_LeftPanelWebView;
        /// <summary>
        /// Copy of the selection's TileData taken when the style sub-panel opens, or retaken on a
        /// selection change while it is open. It is null whenever the sub-panel is closed.
        /// </summary>
        private TileData m_StyleSettingTileDataTemp = null;
    }
}
