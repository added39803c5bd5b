/*
 * Drives the 2D floor-plan drawing screen and connects its buttons and toggles to handlers, which
 * `PostInit` binds once after the base presenter initialises. `AdjustToCenter` fits the current
 * floor into the camera view. It can first save the current pan and zoom in `m_BackupData`, and
 * `RecoverBackup` later restores that saved state once and then clears it. `TurnOver` mirrors the
 * floor inside a `FloorBaseStructureChangeAction` `Begin`/`End` pair and raises
 * `IsWindoorTurnOver` only while the mirror runs. `RightMenuCtrl` and `RightMenuShow` open or
 * close the right-hand edit panel that matches a `View2DFlag`, and the latter reads
 * `m_canvasViewFlag`.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.SysSetting;
using MinoLix.HUD;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.StatMgr;
using MinoLix.Arithmetic;
using MinoLix.Game.States;
using MinoLix.Actions;
using MinoLix.DescribeMgr;
using MinoLix.Tool;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        /// <summary>
        /// Chooses which edit panel `RightMenuShow` opens or closes; `RightMenuCtrl` gets its flags
        /// from callers instead.
        /// </summary>
        private View2DFlag m_canvasViewFlag;

        [SerializeField]
        private GameObject m_DrawBG;
        [SerializeField]
        private GameObject m_InfoBG;
        [SerializeField]
        private GameObject m_ToolBG;
        /// <summary>
        /// Tool toggles for drawing walls and rooms and for placing openings and fixtures.
        /// `PostInit` hooks each one's Toggle `onValueChanged` to a handler that hides its
        /// "Background" child image while the toggle is on.
        /// </summary>
        [SerializeField]
        private GameObject m_tglDrawWall;
        [SerializeField]
        private GameObject m_tglDrawRoom;
        [SerializeField]
        private GameObject m_tglAddDoor;
        [SerializeField]
        private GameObject m_tglAddDoubleDoor;
        [SerializeField]
        private GameObject m_tglAddMoveDoor;
        [SerializeField]
        private GameObject m_tglAddWindow;
        [SerializeField]
        private GameObject m_tglAddBayWindow;
        [SerializeField]
        private GameObject m_tglAddFrenchWindow;
        [SerializeField]
        private GameObject m_tglAddWallOpening;
        [SerializeField]
        private GameObject m_tglAddPillar;
        [SerializeField]
        private GameObject m_tglAddFlue;
        [SerializeField]
        private GameObject m_tglAddRailing;
        [SerializeField]
        private GameObject m_CreateBtn;
        [SerializeField]
        private GameObject m_SaveBtn;
        [SerializeField]
        private GameObject m_MeasureBtn;
        [SerializeField]
        private GameObject m_ParameterBtn;
        [SerializeField]
        private GameObject m_DoorModelBtn;
        [SerializeField]
        private GameObject m_UndoBtn;
        [SerializeField]
        private GameObject m_RecoverBtn;
        [SerializeField]
        private GameObject m_ClearBtn;
        [SerializeField]
        private GameObject m_ContentPanel;    //左侧菜单列表
        [SerializeField]
        private GameObject m_SubPanel;      //隐藏或弹出子菜单面板
        [SerializeField]
        private GameObject m_lineRuleItem;  //线条说明
        [SerializeField]
        private GameObject m_FinishBtn;
        [SerializeField]
        private GameObject m_btnHouseModelSub;
        [SerializeField]
        private GameObject m_btnHouseModelVertical;
        [SerializeField]
        private GameObject m_btnHouseModelHorizontal;
        [SerializeField]
        private GameObject m_HouseModelPic;

        /// <summary>
        /// Cached in `PostInit` from `m_DrawBG`, `m_ToolBG` and `m_InfoBG`, so they are null until
        /// `PostInit` has run.
        /// </summary>
        private RectTransform m_rcDrawBg;
        private RectTransform m_rcToolBg;
        private RectTransform m_rcInfoBg;

        private Toggle m_EnableToggle;
        private GameObject m_CurrentSelectToggle;

        [SerializeField]
        private GameObject m_btnCenterWall;
        [SerializeField]
        private GameObject m_tglCenter;
        [SerializeField]
        private GameObject m_btnInterWall;
        [SerializeField]
        private GameObject m_tglInter;
        [SerializeField]
        private GameObject m_btnDivideWall;
        [SerializeField]
        private GameObject m_tglDivide;
        [SerializeField]
        private GameObject m_btnShowLine;
        [SerializeField]
        private GameObject m_tglShowLine;
        [SerializeField]
        private GameObject m_btnProportion;
        [SerializeField]
        private GameObject m_tglProportion;
        [SerializeField]
        private GameObject m_btnName;
        [SerializeField]
        private GameObject m_tglName;
        /// <summary>
        /// Matched by index with `m_MenuItemsOriginal` and `m_MenuItemsNew`. `ChangeMenuSpacing`
        /// walks this array's length, so both layout arrays must be at least as long or the loop
        /// throws `IndexOutOfRangeException`.
        /// </summary>
        [SerializeField]
        private RectTransform[] m_ListPanelItems;
        [SerializeField]
        private RectTransform[] m_MenuItemsOriginal;
        [SerializeField]
        private RectTransform[] m_MenuItemsNew;

        /// <summary>
        /// Shows a tip string and starts with the first entry loaded from the tips config in
        /// `PostInit`.
        /// </summary>
        [SerializeField]
        private Text m_textTip;
        [SerializeField]
        private GameObject m_HouseInfoBtn;
        [SerializeField]
        private RectTransform m_MainMenu;
        [SerializeField]
        private RectTransform m_ToolBar;

        /// <summary>
        /// Plain accessor over `m_bIsGlobal` with no side effects.
        /// </summary>
        public bool IsGlobal
        {
            get { return m_bIsGlobal; }
            set { m_bIsGlobal = value; }
        }

        public bool InScreenShoot
        {
            get { return m_bScreenShoot; }
            set { m_bScreenShoot = value; }
        }

        /// <summary>
        /// Only stores the flag and refreshes nothing; compare `OnClickProportion`, which also
        /// updates the display.
        /// </summary>
        public bool ShowName
        {
            get { return m_bShowName; }
            set { m_bShowName = value; }
        }
        /// <summary>
        /// Setting this does not show or hide room areas, unlike `OnClickProportion`, which flips
        /// the same field and pushes it to `DescribeManager`.
        /// </summary>
        public bool ShowProportion
        {
            get { return m_bShowProportion; }
            set { m_bShowProportion = value; }
        }

        /// <summary>
        /// Casts the generic `m_Model` on the first read and caches the result. Assigning null
        /// makes the next read cast again, so the setter only overrides the model until it is
        /// cleared.
        /// </summary>
        public Draw2DModel Draw2DModel
        {
            get
            {
                if (m_Draw2DModel == null)
                {
                    m_Draw2DModel = m_Model.Cast<Draw2DModel>();
                }

                return m_Draw2DModel;
            }
            set { m_Draw2DModel = value; }
        }
        /// <summary>
        /// Copies `anchoredPosition` from the wide or the original layout template onto each menu
        /// item. When the active state is `Draw2DState`, it also refits the view with a 7.0 margin
        /// and no backup, which throws away any pending backup.
        /// </summary>
        public void ChangeMenuSpacing(bool isWide)
        {
            for (int i = 0; i < m_ListPanelItems.Length; i++)
            {
                if (isWide) m_ListPanelItems[i].anchoredPosition = m_MenuItemsNew[i].anchoredPosition;
                else m_ListPanelItems[i].anchoredPosition = m_MenuItemsOriginal[i].anchoredPosition;
            }
            if (Sington<StateMgr>.Instance().GetCurState() is Draw2DState)
            {
                AdjustToCenter(false, 7.0f);
            }
        }
        private bool m_bDrawForMap = false;
        /// <summary>
        /// Only records the flag; nothing is redrawn here.
        /// </summary>
        public void EnableDrawGrid(bool bDraw)
        {
            m_bDrawGrid = bDraw;
        }
        private const int LINECOUNT = 50;

        private bool m_bGridInited = false;

        /// <summary>
        /// 调整2D视图使其适应窗口大小
        /// </summary>
        public void AdjustToCenter(bool bBackup = false, float fExtent = 2.0f)
        {
            Floor floor = Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();

            // With `bBackup` the current origin and scale are saved before they change. Otherwise
            // any earlier backup is dropped, so a later `RecoverBackup` returns without doing
            // anything.
            if (bBackup)
            {
                m_BackupData = new BackupData();
                m_BackupData.m_vCenter = Draw2DModel.GetPixelOrigin();
                m_BackupData.m_fPixelScale = Draw2DModel.GetPixelScale();
            }
            else
            {
                m_BackupData = null;
            }

            // `fExtent` is added to both the bound's width and its height, leaving a margin around
            // the floor on every side.
            Rect rcBound = floor.GetBound();
            // Despite the X in its name, this ratio uses the bound's height against the camera's
            // pixel height; `fYRatio` pairs width with width.
            float fXRatio = (rcBound.height + fExtent) / (CameraInUse.pixelHeight * 0.9f);
            float fYRatio = (rcBound.width + fExtent) / (CameraInUse.pixelWidth * 0.9f);
            // Taking the reciprocal of the larger ratio picks the smaller scale, so neither
            // dimension overflows the 90% window.
            float fVRatio = fXRatio > fYRatio ? 1.0f / fXRatio : 1.0f / fYRatio;
            // The scale must be set before `MeterToScreen` runs on the next line, so the floor
            // centre is projected with the new zoom.
            Draw2DModel.SetPixelScale(fVRatio / DefaultProperty.PIXEL_PER_METER);
            Vector2 vCenterInScreen = MeterToScreen(CGMath.Vector3ToVector2(floor.GetCenter()));
            // The pixel offset that moves the projected floor centre onto the screen centre
            // (viewport 0.5, 0.5); it is added to the origin on the next line.
            Vector2 deltaTranslate = ViewportToScreen(new Vector2(0.5f, 0.5f)) - vCenterInScreen;
            Draw2DModel.SetCenter(Draw2DModel.GetPixelOrigin() + deltaTranslate);
            // The scale slider is re-initialised only while the 2D state is active.
            if(Sington<StateMgr>.Instance().GetCurState() is Draw2DState)  Sington<UIController>.Instance().GetView<Draw2DGlobalView>().InitScaleSlider();
        }

        /// <summary>
        /// Restores the pan and zoom saved by `AdjustToCenter(true)` and consumes the backup. Scale
        /// is restored by passing the difference to `ScalePixel`: a saved 0.5 against a current 0.8
        /// passes -0.3. Then the origin is reset directly. Afterwards the scale slider and
        /// wall-length input views are refreshed so they match the restored view.
        /// </summary>
        public void RecoverBackup()
        {
            if (m_BackupData == null)
            {
                return;
            }

            float fPixelScaleDelta = m_BackupData.m_fPixelScale - Draw2DModel.GetPixelScale();
            Draw2DModel.ScalePixel(fPixelScaleDelta);
            Draw2DModel.SetCenter(m_BackupData.m_vCenter);

            Sington<UIController>.Instance().GetView<Draw2DGlobalView>().ResetScaleValue();
            Sington<UIController>.Instance().GetView<WallLengthInputView>().Refresh();

            // Clearing the backup makes the restore single-use; a second call returns early.
            m_BackupData = null;
        }

        bool m_bFirstCreatedHouse = false;

        /// <summary>
        /// Reads true only between the two assignments inside `TurnOver`, that is, while
        /// `floor.TurnOver` and the segment-description update run.
        /// </summary>
        public bool IsWindoorTurnOver
        {
            get { return m_bWindoorTurnOver; }
            set { m_bWindoorTurnOver = value; }
        }

        /// <summary>
        /// Clicks on an empty current floor are ignored, so no undo step is recorded for them.
        /// </summary>
        public void OnClickTurnOverVertical(GameObject obj)
        {
            if (!Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
                TurnOver(TurnOverType.Vertical);
        }

        public void OnClickTurnOverHorizontal(GameObject obj)
        {
            if (!Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().IsEmpty())
                TurnOver(TurnOverType.Horizontal);
        }

        /// <summary>
        /// Mirrors the current floor in the given direction. `Begin` and `End` wrap the whole
        /// change, so it is recorded as one structural action. The turnover flag stays raised
        /// through both `floor.TurnOver` and the description update, and it is lowered before the
        /// windows and doors are redrawn.
        /// </summary>
        private void TurnOver(TurnOverType type)
        {
            Floor floor = Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
            FloorBaseStructureChangeAction.Begin(floor);
            IsWindoorTurnOver = true;
            floor.TurnOver(type);
            // Rebuilds the segment descriptions for the current wall line type, because the
            // mirrored walls have moved.
            Sington<DescribeManager>.Instance().UpdateSegDesByType(m_wallLineType);
            IsWindoorTurnOver = false;
            List<WinDoorBase> winDoors = floor.GetWinDoors(null);
            // Each window and door in the list refreshes its drag draw data, so its 2D drawing
            // follows the mirrored walls.
            for (int i = 0; i < winDoors.Count; i++)
            {
                winDoors[i].GetDragInfo().UpdateDrawData();
            }
            FloorBaseStructureChangeAction.End(false);
        }

        private bool m_bWindoorTurnOver = false; //窗子翻转过
        /// <summary>
        /// Hides the toggle's "Background" child image while the toggle is on and shows it while it
        /// is off, which is the same as `bg.enabled = !isChanged`. The child is looked up on every
        /// change, and a missing "Background" child throws `NullReferenceException`.
        /// </summary>
        void OnDrawWallToggleValueChange(bool isChanged)
        {
            Image bg = m_tglDrawWall.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        /// <summary>
        /// Same on/off background swap as the wall toggle, here for the room toggle.
        /// </summary>
        void OnDrawRoomToggleValueChange(bool isChanged)
        {
            Image bg = m_tglDrawRoom.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        /// <summary>
        /// Same background swap for the single-door toggle.
        /// </summary>
        void OnAddDoorToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddDoor.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        /// <summary>
        /// Same background swap for the double-door toggle.
        /// </summary>
        void OnAddDoubleDoorToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddDoubleDoor.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        void OnAddMoveDoorToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddMoveDoor.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        /// <summary>
        /// Same background swap for the window toggle; the bay and French window handlers below
        /// repeat it for their own toggles.
        /// </summary>
        void OnAddWindowToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddWindow.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        void OnAddBayWindowToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddBayWindow.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        void OnAddFrenchWindowToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddFrenchWindow.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        /// <summary>
        /// Same background swap for the wall-opening toggle.
        /// </summary>
        void OnAddWallOpeningToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddWallOpening.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        /// <summary>
        /// Same background swap for the pillar toggle; the flue and railing handlers below follow
        /// the same pattern.
        /// </summary>
        void OnAddPillarToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddPillar.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        void OnAddFlueToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddFlue.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }
        void OnAddRailingToggleValueChange(bool isChanged)
        {
            Image bg = m_tglAddRailing.transform.Find("Background").GetComponent<Image>();
            if (isChanged)
            {
                bg.enabled = false;
            }
            else
            {
                bg.enabled = true;
            }
        }

      /// <summary>
      /// `vFlag` is passed by ref and holds the panel type shown so far. When it differs from
      /// `curFlag`, the panel for the old type is closed, `vFlag` is set to `curFlag`, and the 2D
      /// context menu is hidden. Example: `vFlag` `Wall` and `curFlag` `Room` hide the wall edit
      /// box and leave `vFlag` as `Room`. Equal flags do nothing.
      /// </summary>
      public void RightMenuCtrl(ref View2DFlag vFlag, View2DFlag curFlag)
        {
            if (vFlag != curFlag)
            {
                switch (vFlag)
                {
                    case View2DFlag.Wall:
                        Sington<UIHelper>.Instance().ShowWallEditBox(false);
                        break;
                    case View2DFlag.WinDoor:
                        Sington<UIHelper>.Instance().ShowWinDoorEditBox(false);
                        break;
                    case View2DFlag.WallHole:
                        Sington<UIHelper>.Instance().ShowWallHoleBox(false);
                        break;
                    case View2DFlag.Rail:
                        Sington<UIHelper>.Instance().ShowRailEditBox(false);
                        break;
                    // A room uses two panels, the house settings and the fast material web view,
                    // so both are closed.
                    case View2DFlag.Room:
                        Sington<UIHelper>.Instance().ShowHouseSettingPanel(false);
                        Sington<UIHelper>.Instance().ShowFastMatWebView(false);
                        break;
                    case View2DFlag.Pillar:
                        Sington<UIHelper>.Instance().ShowPillarEditBox(false);
                        break;
                    case View2DFlag.Flue:
                        Sington<UIHelper>.Instance().ShowFlueEditBox(false);
                        break;
                    default: break;
                }
                vFlag = curFlag;
                Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, null);
            }
        }
        /// <summary>
        /// Shows or hides the edit panel for `m_canvasViewFlag`. For rooms, walls and draggable
        /// items it first re-assigns the current selection to itself, so the model's selection
        /// handling runs again before the panel opens. Pillar and flue panels are toggled without
        /// that step, and any other flag does nothing.
        /// </summary>
        public void RightMenuShow(bool isShow)
        {
            switch (m_canvasViewFlag)
            {
                case View2DFlag.Room:
                    Draw2DModel.SetSelectedRoom(Draw2DModel.GetSelectedRoom());
                    Sington<UIHelper>.Instance().ShowHouseSettingPanel(isShow);
                    Sington<UIHelper>.Instance().ShowFastMatWebView(isShow);
                    break;
                case View2DFlag.Wall:
                    Draw2DModel.SetSelectedWall(Draw2DModel.GetSelectedWall());
                    Sington<UIHelper>.Instance().ShowWallEditBox(isShow);
                    break;
                case View2DFlag.WinDoor:
                    Draw2DModel.SetSelectedDragItem(Draw2DModel.GetSelectedDragItem());
                    Sington<UIHelper>.Instance().ShowWinDoorEditBox(isShow);
                    break;
                case View2DFlag.WallHole:
                    Draw2DModel.SetSelectedDragItem(Draw2DModel.GetSelectedDragItem());
                    Sington<UIHelper>.Instance().ShowWallHoleBox(isShow);
                    break;
                case View2DFlag.Rail:
                    Draw2DModel.SetSelectedDragItem(Draw2DModel.GetSelectedDragItem());
                    Sington<UIHelper>.Instance().ShowRailEditBox(isShow);
                    break;
                case View2DFlag.Pillar:
                    Sington<UIHelper>.Instance().ShowPillarEditBox(isShow);
                    break;
                case View2DFlag.Flue:
                    Sington<UIHelper>.Instance().ShowFlueEditBox(isShow);
                    break;
                default: break;
            }
        }
        private int m_TipsCalledCount = 0;// 管理左侧控制菜单tips 文本

        private float m_fWallTransparentValue;

        private bool m_bIsGlobal = false;

        /// <summary>
        /// Null when no pan/zoom snapshot is pending; set only by `AdjustToCenter(true)` and
        /// cleared by a non-backup fit or by `RecoverBackup`.
        /// </summary>
        private BackupData m_BackupData;
        private bool m_IsPressShift;
        private bool m_IsPressControl;
        private float m_fTransparency;
        private float m_fFloorTransparency;
        private float m_TipsShowTime;
        private string m_strTip;
        private List<string> m_lstTips;
        private bool m_bMeasure;
        private bool m_bScreenShoot;
        private bool m_bIsMultipleSelected;
        private Draggable2DItem m_copyItem;
        private bool m_bMouseMoved;
        private bool m_bLeftPressed;
        private bool m_bRightPressed;
        private bool m_bDrawDragPoint;
        private DragMode m_eDragMode;
        private bool m_bMiddlePressed;
        private Draw2DModel m_Draw2DModel;



        /// <summary>
        /// Calls the base `PostInit` first and then binds every handler. It must run before the
        /// cached rect transforms or `m_lstTips` are used. Running it twice would add a second
        /// `onValueChanged` listener to each toggle.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            #region 绑定事件
            UIEventListener.Get(m_tglDrawWall).onClick = OnDrawWallClick;
            UIEventListener.Get(m_tglDrawRoom).onClick = OnDrawRoomClick;
            UIEventListener.Get(m_tglAddDoor).onClick = OnAddDoor;
            UIEventListener.Get(m_tglAddDoubleDoor).onClick = OnAddDoubleDoor;
            UIEventListener.Get(m_tglAddMoveDoor).onClick = OnAddMoveDoor;

            UIEventListener.Get(m_tglAddWindow).onClick = OnAddWindow;
            UIEventListener.Get(m_tglAddBayWindow).onClick = OnAddBayWindow;
            UIEventListener.Get(m_tglAddFrenchWindow).onClick = OnAddFrenchWindow;

            UIEventListener.Get(m_tglAddWallOpening).onClick = OnAddWallOpening;

            UIEventListener.Get(m_tglAddPillar).onClick = OnAddPillar;
            UIEventListener.Get(m_tglAddFlue).onClick = OnAddFlue;

            UIEventListener.Get(m_tglAddRailing).onClick = OnAddRail;

            // The door model button only reacts to hover; no click handler is bound.
            UIEventListener.Get(m_DoorModelBtn).onEnter = EnterDoorModelBtn;
            UIEventListener.Get(m_DoorModelBtn).onExit = ExitDoorModelBtn;

            UIEventListener.Get(m_btnHouseModelVertical).onClick = OnClickTurnOverVertical;
            UIEventListener.Get(m_btnHouseModelHorizontal).onClick = OnClickTurnOverHorizontal;

            UIEventListener.Get(m_FinishBtn).onClick = ClickFinishBtn;

            UIEventListener.Get(m_ClearBtn).onClick = OnClearCanvas;
            // Clear, save, create, undo and redo all share the `OnEnterAlert` and `OnExitAlert`
            // hover handlers.
            UIEventListener.Get(m_ClearBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_ClearBtn).onExit = OnExitAlert;

            UIEventListener.Get(m_SaveBtn).onClick = OnSaveBtn;
            UIEventListener.Get(m_SaveBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_SaveBtn).onExit = OnExitAlert;

            UIEventListener.Get(m_CreateBtn).onClick = ClickCreateBtn;
            UIEventListener.Get(m_CreateBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_CreateBtn).onExit = OnExitAlert;

            UIEventListener.Get(m_HouseModelPic).onClick = ClickHouseModelPic;

            UIEventListener.Get(m_ParameterBtn).onEnter = EnterParameterBtn;
            UIEventListener.Get(m_ParameterBtn).onExit = ExitParameterBtn;

            UIEventListener.Get(m_MeasureBtn).onClick = OnMeasureClick;

            UIEventListener.Get(m_UndoBtn).onClick = OnClickUndoBtn;
            UIEventListener.Get(m_RecoverBtn).onClick = OnClickRecoverBtn;
            UIEventListener.Get(m_UndoBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_RecoverBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_UndoBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_RecoverBtn).onExit = OnExitAlert;

            UIEventListener.Get(m_btnCenterWall).onClick = OnClickCenterWallLine;
            UIEventListener.Get(m_btnInterWall).onClick = OnClickInterWallLine;
            UIEventListener.Get(m_btnDivideWall).onClick = OnClickDivideWallLine;
            UIEventListener.Get(m_btnShowLine).onClick = OnClickShowLine;
            UIEventListener.Get(m_btnProportion).onClick = OnClickProportion;
            UIEventListener.Get(m_btnName).onClick = OnClickName;
            UIEventListener.Get(m_HouseInfoBtn).onClick = OnClickHouseInfoBtn;
            UIEventListener.Get(m_lineRuleItem).onEnter = EnterLineRuleItem;
            UIEventListener.Get(m_lineRuleItem).onExit = ExitLineRuleItem;
            #endregion

            // Each background object must carry a `RectTransform`, or the cached field stays null.
            m_rcDrawBg = m_DrawBG.GetComponent<RectTransform>();
            m_rcInfoBg = m_InfoBG.GetComponent<RectTransform>();
            m_rcToolBg = m_ToolBG.GetComponent<RectTransform>();

            //颜色初始化
            m_fFloorTransparency = MinoLix.Game.DefaultProperty.NORMAL_FLOOR_TRANS;

            // These listeners run alongside the click handlers bound above, and they keep the
            // toggle artwork in step with the `isOn` state.
            m_tglDrawWall.GetComponent<Toggle>().onValueChanged.AddListener(OnDrawWallToggleValueChange);
            m_tglDrawRoom.GetComponent<Toggle>().onValueChanged.AddListener(OnDrawRoomToggleValueChange);
            m_tglAddDoor.GetComponent<Toggle>().onValueChanged.AddListener(OnAddDoorToggleValueChange);
            m_tglAddDoubleDoor.GetComponent<Toggle>().onValueChanged.AddListener(OnAddDoubleDoorToggleValueChange);
            m_tglAddMoveDoor.GetComponent<Toggle>().onValueChanged.AddListener(OnAddMoveDoorToggleValueChange);

            m_tglAddWindow.GetComponent<Toggle>().onValueChanged.AddListener(OnAddWindowToggleValueChange);
            m_tglAddBayWindow.GetComponent<Toggle>().onValueChanged.AddListener(OnAddBayWindowToggleValueChange);
            m_tglAddFrenchWindow.GetComponent<Toggle>().onValueChanged.AddListener(OnAddFrenchWindowToggleValueChange);

            m_tglAddWallOpening.GetComponent<Toggle>().onValueChanged.AddListener(OnAddWallOpeningToggleValueChange);

            m_tglAddPillar.GetComponent<Toggle>().onValueChanged.AddListener(OnAddPillarToggleValueChange);
            m_tglAddFlue.GetComponent<Toggle>().onValueChanged.AddListener(OnAddFlueToggleValueChange);

            m_tglAddRailing.GetComponent<Toggle>().onValueChanged.AddListener(OnAddRailingToggleValueChange);

            m_lstTips = new List<string>();
            // Copies every value of the "Tips" entries under "TipsConfig" into `m_lstTips`, in the
            // order the config returns them.
            foreach (string str in Sington<ConfigFileMgr>.Instance().GetValues("TipsConfig", "Tips").Values)
            {
                m_lstTips.Add(str);
            }

            // Requires at least one tip in the config; an empty list makes this index throw
            // `ArgumentOutOfRangeException`, and the screen shows the first tip.
            m_strTip = m_lstTips[0];
            m_textTip.text = m_strTip;
        }

        /// <summary>
        /// Only logs a fixed message in black and changes no state.
        /// </summary>
        void OnClickExport(GameObject obj)
        {
            Sington<UIHelper>.Instance().LogMessage("该功能还未开放",MessageColor.Black);
        }

        /// <summary>
        /// Flips the proportion flag, tells `DescribeManager` to show or hide room areas, and then
        /// sets the toggle to match so the button reflects the new state. Setting `isOn` also fires
        /// that toggle's `onValueChanged` listeners.
        /// </summary>
        public void OnClickProportion(GameObject obj)
        {
            m_bShowProportion = !m_bShowProportion;
            Sington<DescribeManager>.Instance().ShowRoomAcreages(m_bShowProportion);
            m_tglProportion.GetComponent<Toggle>().isOn = m_bShowProportion;
        }
    }
}
