/*
 * Runs the cupboard editing screen: it binds buttons, sliders and fields to the group that owns
 * the selected cupboard item, replaces parts, animates doors and drawers, draws distance lines and
 * a mini-map camera marker, and handles save, clear and exit. RefreshRightPanelData loads the
 * group's main item into the sliders, and their listeners write scale, rotation or position back
 * and mark the House dirty. Edits run inside cupboard ActionManager actions that Undo and Redo
 * replay, and this view leaves the main item's observers while an action is open.
 * ClearReloadDesInput rebuilds the ten 3D distance labels on mode switches, hides and exits.
 */
using Common;
using MinoLix.ResManager;
using MinoLix.Actions;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using MinoLix.DatabaseTableObj;
using MinoLix.UIMgr;
using MinoLix.Main;
using System.Linq;
using MinoLix.CameraMgr;
using MinoLix.Net;
using MinoLix.Impl;
using MinoLix.HUD;
using MinoLix.Tool;
using Common.Logic.CameraControl;
using SimpleTween;
using MinoLix.MessageBox;

namespace MinoLix.CupboardTool
{
    /// <summary>
    /// A ViewPresenter that also implements IObserver, so EndAction can register it on the selected
    /// group's main item and receive OnNotify calls from it. Most of its state is inspector
    /// references; the rest comes from the CupboardEditModel cast in PostInit or is rebuilt from
    /// the selection on each refresh.
    /// </summary>
    internal class CupboardEditView : ViewPresenter, IObserver
    {
        /// <summary>
        /// Toolbar buttons assigned in the inspector; PostInit binds each one to its click handler
        /// through UIEventListener, so the handler a button is bound to there decides what it does.
        /// </summary>
        [SerializeField]
        private GameObject m_BtnEnter;
        [SerializeField]
        private GameObject m_BtnCancel;
        [SerializeField]
        private GameObject m_BtnUndo;
        [SerializeField]
        private GameObject m_BtnRedo;
        [SerializeField]
        private GameObject m_BtnExit;
        [SerializeField]
        private GameObject m_BtnClear;
        [SerializeField]
        private GameObject m_BtnSave;
        /// <summary>
        /// The three camera-mode buttons. PostInit puts them into m_StateBtn in the order
        /// perspective, overlook, top view, and SetHighLight relies on those positions: index 0
        /// pairs with CupRState, 1 with CupOLState and 2 with CupTVState.
        /// </summary>
        [SerializeField]
        private GameObject m_PerspectiveBtn;
        [SerializeField]
        private GameObject m_OverlookBtn;
        [SerializeField]
        private GameObject m_TopViewBtn;
        /// <summary>
        /// Mini-map rectangle. Its world corners give the map centre for both the click-to-move
        /// logic in OnLButtonUp and the camera marker in DrawCamera, and ScreenPointTest against it
        /// decides whether a left click belongs to the map.
        /// </summary>
        [SerializeField]
        private RectTransform m_CornerMap;
        /// <summary>
        /// Entering m_SpawnBtn shows m_SpawnPanel and leaving hides it; inside the panel, SpawnTB
        /// and SpawnTF spawn table boards and table feet on the groups that lack them.
        /// </summary>
        [SerializeField]
        private GameObject m_SpawnBtn;
        [SerializeField]
        private GameObject m_SpawnPanel;
        [SerializeField]
        private GameObject SpawnTB;
        [SerializeField]
        private GameObject SpawnTF;
        /// <summary>
        /// Same hover pattern as the spawn button: entering m_showBtn reveals m_showPanel, whose
        /// two toggles switch door-face visibility and the measure lines.
        /// </summary>
        [SerializeField]
        private GameObject m_showBtn;
        [SerializeField]
        private GameObject m_showPanel;
        [SerializeField]
        private GameObject m_showDFToggle;
        [SerializeField]
        private GameObject m_showMesToggle;
        // 右侧数值编辑
        [SerializeField]
        private GameObject m_groupEditPanel;

        /// <summary>
        /// Sliders hold values in scene units, not display units. RefreshRightPanelData sets their
        /// ranges: width, depth and height 0.2 to 2.5, angle 0 to 360, height above floor and up 0
        /// to the floor height, left and front -1 to 1. Pressing a slider opens an action and
        /// releasing it closes that action.
        /// </summary>
        [SerializeField]
        private Slider m_widthSlider;
        [SerializeField]
        private Slider m_depthSlider;
        [SerializeField]
        private Slider m_heightSlider;
        [SerializeField]
        private Slider m_angleSlider;
        [SerializeField]
        private Slider m_disFloorSlider;
        [SerializeField]
        private Slider m_leftSlider;
        [SerializeField]
        private Slider m_frontSlider;
        [SerializeField]
        private Slider m_upSlider;

        /// <summary>
        /// Input fields that mirror the sliders. They show the slider value multiplied by
        /// DefaultProperty.UNIT_RATIO and formatted with UNIT_DECIMAL_DIGITS, and their end-edit
        /// handlers divide by the same ratio before writing back, so text and slider differ only by
        /// that factor. The angle field shows whole degrees with no ratio.
        /// </summary>
        [SerializeField]
        private GameObject m_widthText;
        [SerializeField]
        private GameObject m_depthText;
        [SerializeField]
        private GameObject m_heightText;
        [SerializeField]
        private GameObject m_angleText;
        [SerializeField]
        private GameObject m_disFloorText;
        [SerializeField]
        private GameObject m_leftText;
        [SerializeField]
        private GameObject m_frontText;
        [SerializeField]
        private GameObject m_upText;

        /// <summary>
        /// Unit labels beside the length fields; UpdateUnit fills all seven with
        /// DefaultProperty.UNIT. The angle field has no unit label.
        /// </summary>
        [SerializeField]
        private Text m_widthUnitText;
        [SerializeField]
        private Text m_depthUnitText;
        [SerializeField]
        private Text m_heightUnitText;
        [SerializeField]
        private Text m_disFloorUnitText;
        [SerializeField]
        private Text m_leftUnitText;
        [SerializeField]
        private Text m_frontUnitText;
        [SerializeField]
        private Text m_upUnitText;

        /// <summary>
        /// Step-up buttons. InitListeners gives them their increments: 0.1 for width, depth, height
        /// and height above floor, 5 degrees for angle, and 0.01 for left, front and up.
        /// </summary>
        [SerializeField]
        private GameObject m_btnUpWidth;
        [SerializeField]
        private GameObject m_btnUpDepth;
        [SerializeField]
        private GameObject m_btnUpHeight;
        [SerializeField]
        private GameObject m_btnUpAngle;
        [SerializeField]
        private GameObject m_btnUpDisFloor;
        [SerializeField]
        private GameObject m_btnUpLeft;
        [SerializeField]
        private GameObject m_btnUpFront;
        [SerializeField]
        private GameObject m_btnUpUp;

        /// <summary>
        /// Step-down buttons, bound to the same handlers as the step-up buttons with the increments
        /// negated.
        /// </summary>
        [SerializeField]
        private GameObject m_btnDownWidth;
        [SerializeField]
        private GameObject m_btnDownDepth;
        [SerializeField]
        private GameObject m_btnDownHeight;
        [SerializeField]
        private GameObject m_btnDownAngle;
        [SerializeField]
        private GameObject m_btnDownDisFloor;
        [SerializeField]
        private GameObject m_btnDownLeft;
        [SerializeField]
        private GameObject m_btnDownFront;
        [SerializeField]
        private GameObject m_btnDownUp;

        /// <summary>
        /// Two toggle pairs for global versus current-only editing. All four route through
        /// ToggleSwitchGlobal, which keeps both global toggles equal and both current toggles
        /// opposite to them.
        /// </summary>
        [SerializeField]
        private GameObject m_toggleGlobalEdit;
        [SerializeField]
        private GameObject m_toggleCurEdit;
        [SerializeField]
        private GameObject m_toggleGlobalEx;
        [SerializeField]
        private GameObject m_toggleCurEx;

        /// <summary>
        /// Group of the selected cupboard item as captured by the last RefreshRightPanelData; null
        /// when the selection is not a CupboardItem or has no group, and then every slider value
        /// check does nothing. Several handlers read m_CurModel.GetCurGroup() instead of this
        /// field.
        /// </summary>
        private Group m_SelectedGroup = null;

        /// <summary>
        /// Part-type chooser: ShowTypePanel shows it with the cabinet entry plus door and drawer
        /// entries as the group's parts require, and the style buttons open TypeDetailPanel with
        /// TypeTitle naming the chosen type.
        /// </summary>
        [SerializeField]
        private GameObject TypePanel;
        [SerializeField]
        private GameObject DoorStyleBtn;
        [SerializeField]
        private GameObject DrawerStyleBtn;
        [SerializeField]
        private GameObject CabinetStyleBtn;
        [SerializeField]
        private GameObject TypeDetailPanel;
        [SerializeField]
        private GameObject TypeTitle;


        /// <summary>
        /// Detail panels collected into m_lstUIPanel; PanelSwich activates the one that was clicked
        /// and deactivates the others.
        /// </summary>
        [SerializeField]
        private GameObject DoorPanel;
        [SerializeField]
        private GameObject DrawerPanel;
        [SerializeField]
        private GameObject DisinfCabinetPanel;
        [SerializeField]
        private GameObject CabinetPanel;
        [SerializeField]
        private GameObject DetailPanelCloseBtn;

        /// <summary>
        /// Door replace buttons. Each hides and then reopens the replace panel for one category ID
        /// field.
        /// </summary>
        [SerializeField]
        private GameObject RlcDoorBtn;
        [SerializeField]
        private GameObject RlcMatBtn;
        [SerializeField]
        private GameObject RlcHandlerBtn;

        /// <summary>
        /// Text targets that SetChildInfo fills, through SetImg, with the current door part's
        /// resource name.
        /// </summary>
        [SerializeField]
        private GameObject DoorName;
        [SerializeField]
        private GameObject DoorMatName;
        [SerializeField]
        private GameObject DoorHandlerName;

        /// <summary>
        /// Image targets that receive the door part thumbnails once their textures load.
        /// </summary>
        [SerializeField]
        private GameObject DoorImg;
        [SerializeField]
        private GameObject DoorMatImg;
        [SerializeField]
        private GameObject DoorHandlerImg;

        /// <summary>
        /// Drawer counterparts of the door replace buttons, name texts and images, filled and
        /// handled the same way.
        /// </summary>
        [SerializeField]
        private GameObject RlcDrawerBtn;
        [SerializeField]
        private GameObject RlcDrawerMatBtn;
        [SerializeField]
        private GameObject RlcDrawerHandlerBtn;
        [SerializeField]
        private GameObject RlcDrawerPanelBtn;

        [SerializeField]
        private GameObject DrawerStyleName;
        [SerializeField]
        private GameObject DrawerMatName;
        [SerializeField]
        private GameObject DrawerHandlerName;
        [SerializeField]
        private GameObject DrawerPanelName;

        [SerializeField]
        private GameObject DrawerStyleImg;
        [SerializeField]
        private GameObject DrawerMatImg;
        [SerializeField]
        private GameObject DrawerHandlerImg;
        [SerializeField]
        private GameObject DrawerPanelImg;

        /// <summary>
        /// Cabinet-body material row: replace button, name and image, filled from the group's part
        /// in MatID's category by OnClickCabinetPanel.
        /// </summary>
        [SerializeField]
        private GameObject RlcCabMatBtn;
        [SerializeField]
        private GameObject CabMatName;
        [SerializeField]
        private GameObject CabMatImg;

        /// <summary>
        /// The detail panel last opened by one of the three style buttons.
        /// </summary>
        private GameObject CurSelType;

        /// <summary>
        /// Category IDs compared, as strings, with a resource's cid2 in GetGuidOfCatID and passed
        /// to ShowCupReplacePanel to pick what the replace panel offers. MatID is shared by the
        /// cabinet, door and drawer material rows.
        /// </summary>
        private int DoorStyleID = 1615;
        private int DoorHandlerID = 1616;
        private int DrawerStyleID = 1618;
        private int DrawerPanelID = 1617;
        private int DrawerHandlerID = 1619;
        private int MatID = 1622;

        /// <summary>
        /// Category ID sets. DoClickExGoodsItem checks a clicked resource against m_doorArray, then
        /// m_handlerArray, then m_drawerArray, and ReplaceAllItem uses the matched set to pick
        /// which sub items are candidates.
        /// </summary>
        public readonly int[] m_cabArray = new int[] { 1602, 1601, 1600, 1599, 1598, 1597, 1608, 1607, 1606, 1605, 1604, 1603, 1611, 1614 };
        public readonly int[] m_doorArray = new int[] { 1615, 1617 };
        public readonly int[] m_drawerArray = new int[] { 1618, 1610, 1613 };
        public readonly int[] m_flumeArray = new int[] { 1842 };
        public readonly int[] m_matArray = new int[] { 1620, 1621, 1622, 1623, 1624, 1625, 1626 };
        public readonly int[] m_styleArray = new int[] { 1615, 1618 };
        public readonly int[] m_handlerArray = new int[] { 1616, 1619 };
        public readonly int[] m_panelArray = new int[] { 1617 };

        /// <summary>
        /// Prefab handed to LoadWaitForAnimation.LoadWaite once a thumbnail sprite has been
        /// assigned.
        /// </summary>
        [SerializeField]
        private GameObject m_waitPrefab;

        /// <summary>
        /// Wall-distance labels for the left, right, up, down and back directions that
        /// DrawWallDistance measures from the main item. InitDesInput creates them from a prefab
        /// and ClearReloadDesInput destroys and recreates them.
        /// </summary>
        private GameObject m_lInputText3D;
        private GameObject m_rInputText3D;
        private GameObject m_uInputText3D;
        private GameObject m_dInputText3D;
        private GameObject m_bInputText3D;

        /// <summary>
        /// Matching labels for the distance to another cupboard in the same directions.
        /// DrawWallDistance passes no such label for the right-hand direction, so the right side
        /// shows only a wall distance.
        /// </summary>
        private GameObject m_lcInputText3D;
        private GameObject m_rcInputText3D;
        private GameObject m_ucInputText3D;
        private GameObject m_dcInputText3D;
        private GameObject m_bcInputText3D;

        /// <summary>
        /// When set, all four mouse button handlers swallow input and return true; OnRButtonUp
        /// clears it.
        /// </summary>
        private bool m_IsDragMove = false;
        /// <summary>
        /// Set by every mouse move and cleared on left button down, so OnLButtonUp treats only a
        /// press without movement as a mini-map click.
        /// </summary>
        private bool m_bMouseMoved = false;
        /// <summary>
        /// Mirrors the measure-line toggle; RenderMeasureLine draws nothing while it is false.
        /// </summary>
        private bool m_bShowMeasureLine = false;
        /// <summary>
        /// True means replacements reach every group in the House and every same-category item in
        /// each group; false limits them to the current group and, inside ReplaceItem, to the
        /// single item passed in.
        /// </summary>
        private bool m_bIsGlobalEditMode = true;

        /// <summary>
        /// Main item position captured at the last refresh. The left and front sliders and text
        /// fields offset from this base rather than from the current position, so dragging one of
        /// those sliders back to 0 returns the group to where the refresh found it.
        /// </summary>
        private Vector3 m_vGroupPosTemp = Vector3.zero;
        private CupboardEditModel m_CurModel;
        /// <summary>
        /// Download progress targets keyed by GUID; ApplyModelChanged does nothing while it is
        /// null.
        /// </summary>
        private Dictionary<string, GameObject> m_dicObj;
        /// <summary>
        /// Cached reference to the model's DoorfaceOpenStateMap. PostInit caches it before
        /// replacing the model's map, and every open, close and state method reloads it from the
        /// model before use, so only the reloaded reference matches the model's current map.
        /// </summary>
        private Dictionary<CupboardItem, bool> m_OpenState;
        /// <summary>
        /// Detail panels that PanelSwich toggles as a set, filled in PostInit.
        /// </summary>
        private List<GameObject> m_lstUIPanel;
        /// <summary>
        /// Camera-mode buttons that SetHighLight indexes directly.
        /// </summary>
        private GameObject[] m_StateBtn;

        /// <summary>
        /// Binds the model and every static button handler, then creates the 3D labels and loads
        /// the right-hand panel. InitDesInput has to run before the first mouse click, because
        /// OnLButtonDown calls SetActive on those label fields.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            m_CurModel = m_Model.Cast<CupboardEditModel>();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;

            m_lstUIPanel = new List<GameObject>();
            m_lstUIPanel.Add(DoorPanel);
            m_lstUIPanel.Add(DrawerPanel);
            m_lstUIPanel.Add(CabinetPanel);
            m_lstUIPanel.Add(DisinfCabinetPanel);

            m_StateBtn = new GameObject[] { m_PerspectiveBtn, m_OverlookBtn, m_TopViewBtn };

            // The model gets a fresh, empty open-state map here, after m_OpenState cached the
            // previous one; RefreshDoorFaceOpenState in OnShow then seeds it with door faces that
            // already stand open.
            m_CurModel.DoorfaceOpenStateMap = new Dictionary<CupboardItem, bool>();
            UIEventListener.Get(m_BtnCancel).onClick = OnClickBtnCancel;
            UIEventListener.Get(m_BtnEnter).onClick = OnClickBtnEnter;
            UIEventListener.Get(m_BtnExit).onClick = OnClickExit;
            UIEventListener.Get(m_BtnClear).onClick = OnClickClear;
            UIEventListener.Get(m_BtnSave).onClick = OnClickDoSave;
            UIEventListener.Get(m_BtnUndo).onClick = OnClickUndo;
            UIEventListener.Get(m_BtnRedo).onClick = OnClickRecover;
            UIEventListener.Get(m_SpawnBtn).onEnter = EnterSpawnBtn;
            UIEventListener.Get(m_SpawnBtn).onExit = ExitSpawnBtn;
            UIEventListener.Get(m_showBtn).onEnter = OnShowBtnEnter;
            UIEventListener.Get(m_showBtn).onExit = OnShowBtnExit;
            UIEventListener.Get(m_showDFToggle).onClick = OnShowDFClick;
            UIEventListener.Get(m_showMesToggle).onClick = OnClickShowMeasureLine;

            UIEventListener.Get(m_PerspectiveBtn).onClick = ClickPerspectiveBtn;
            UIEventListener.Get(m_OverlookBtn).onClick = ClickOverlookBtn;
            UIEventListener.Get(m_TopViewBtn).onClick = ClickTopViewBtn;

            UIEventListener.Get(DoorStyleBtn).onClick = OnClickDoorPanel;
            UIEventListener.Get(DrawerStyleBtn).onClick = OnClickDrawerPanel;
            UIEventListener.Get(CabinetStyleBtn).onClick = OnClickCabinetPanel;


            UIEventListener.Get(RlcCabMatBtn).onClick = OnClickRlcCabMat;


            UIEventListener.Get(RlcDoorBtn).onClick = OnClickRlcDoorStyle;
            UIEventListener.Get(RlcMatBtn).onClick = OnClickRlcDoorMat;
            UIEventListener.Get(RlcHandlerBtn).onClick = OnClickRlcDoorHandler;


            UIEventListener.Get(RlcDrawerBtn).onClick = OnClickRlcDrawerStyle;
            UIEventListener.Get(RlcDrawerHandlerBtn).onClick = OnClickRlcDrawerHandler;
            UIEventListener.Get(RlcDrawerMatBtn).onClick = OnClickRlcDrawerMat;

            UIEventListener.Get(RlcDrawerPanelBtn).onClick = OnClickRlcDrawerPanel;

            UIEventListener.Get(DetailPanelCloseBtn).onClick = OnClickCloseDetialPanel;

            UIEventListener.Get(SpawnTB).onClick = OnClickSpawnTableBoard;
            UIEventListener.Get(SpawnTF).onClick = OnClickSpawnTableFoot;

            InitDesInput();
            // Press, release and step-button listeners are added once through InitRightEditData;
            // the value and end-edit listeners are attached by RefreshRightPanelData on each
            // refresh instead.
            InitRightEditData();
        }
        /// <summary>
        /// Pass-throughs to the House singleton; ShowDecorativeLighting toggles the House's ceiling
        /// furniture.
        /// </summary>
        public void ShowFurnitures(bool bShow)
        {
            var house = Sington<House>.Instance();
            house.ShowFurnitures(bShow);
        }
        public void ShowDropCelling(bool bShow)
        {
            var house = Sington<House>.Instance();
            house.ShowDropCellingFurnitures(bShow);
        }
        public void ShowDecorativeLighting(bool bShow)
        {
            var house = Sington<House>.Instance();
            house.ShowCeilingFurnitures(bShow);
        }
        void ClickTopViewBtn(GameObject go)
        {
            SwitchToTopView();
        }

        void ClickOverlookBtn(GameObject go)
        {
            SwitchToOverLook();
        }

        void ClickPerspectiveBtn(GameObject go)
        {
            SwitchToPerspective();
        }

        /// <summary>
        /// Sets all four edit-mode toggles and the mode flag from one value. For example, clicking
        /// either current toggle passes false: both global toggles turn off, both current toggles
        /// turn on, and later replacements touch only the current group.
        /// </summary>
        private void ToggleSwitchGlobal(bool isOn)
        {
            m_toggleCurEx.GetComponent<Toggle>().isOn = !isOn;
            m_toggleCurEdit.GetComponent<Toggle>().isOn = !isOn;

            m_toggleGlobalEdit.GetComponent<Toggle>().isOn = isOn;
            m_toggleGlobalEx.GetComponent<Toggle>().isOn = isOn;
            m_bIsGlobalEditMode = isOn;
        }


        /// <summary>
        /// Each of the three mode switches clears the distance labels, asks StateMgr for the
        /// cupboard state of that mode, and highlights its button. Only CupRState receives false as
        /// its argument; the other two receive null.
        /// </summary>
        private void SwitchToTopView()
        {
            ClearReloadDesInput();
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(CupTVState), null);
            SetHighLight(2);
        }

        private void SwitchToPerspective()
        {
            ClearReloadDesInput();
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(CupRState), false);
            SetHighLight(0);
        }

        private void SwitchToOverLook()
        {
            ClearReloadDesInput();
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(CupOLState), null);
            SetHighLight(1);
        }

        /// <summary>
        /// Marks the active camera mode by swapping sprites directly: the chosen button takes its
        /// Button's highlighted sprite and the other two take their disabled sprite. Index must be
        /// 0, 1 or 2 because it addresses m_StateBtn without a check.
        /// </summary>
        public void SetHighLight(int index)
        {
            m_StateBtn[index].GetComponent<Image>().sprite = m_StateBtn[index].GetComponent<Button>().spriteState.highlightedSprite;
            for (int i = 0; i < m_StateBtn.Length; i++)
            {
                if (i != index)
                {
                    m_StateBtn[i].GetComponent<Image>().sprite = m_StateBtn[i].GetComponent<Button>().spriteState.disabledSprite;
                }
            }
        }

        /// <summary>
        /// Matches the highlight to whichever cupboard state is current when the view appears. If
        /// the state is none of the three, the sprites stay as they were.
        /// </summary>
        private void InitStateHighLight()
        {
            BaseState NowState = Sington<StateMgr>.Instance().GetCurState();
            if (NowState as CupOLState != null)
            {
                SetHighLight(1);
            }
            else if (NowState as CupRState != null)
            {
                SetHighLight(0);
            }
            else if (NowState as CupTVState != null)
            {
                SetHighLight(2);
            }
        }

        /// <summary>
        /// Pressing a slider opens an action of the matching kind and releasing it closes that
        /// action, so one drag with many value changes becomes a single undo step. Width, height
        /// and depth share GroupScaleAction; left, front, up and height above floor share
        /// GroupMoveAction; angle uses GroupRotateAction.
        /// </summary>
        private void InitListeners()
        {
            UIEventListener.Get(m_angleSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupRotateAction>();
            };
            UIEventListener.Get(m_angleSlider.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_widthSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupScaleAction>();
            };
            UIEventListener.Get(m_widthSlider.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_heightSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupScaleAction>();
            };
            UIEventListener.Get(m_heightSlider.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_depthSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupScaleAction>();
            };
            UIEventListener.Get(m_depthSlider.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_leftSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupMoveAction>();
            };
            UIEventListener.Get(m_leftSlider.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_frontSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupMoveAction>();
            };
            UIEventListener.Get(m_frontSlider.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_upSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupMoveAction>();
            };
            UIEventListener.Get(m_upSlider.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_disFloorSlider.gameObject).onDown = (obj) =>
            {
                BeginAction<GroupMoveAction>();
            };
            UIEventListener.Get(m_disFloorSlider.gameObject).onUp = OnSliderButtonUp;

            // Step buttons go through the OnAdd handlers, each of which wraps its change in its
            // own action. The 0.1 steps are slider units and the 5 steps degrees; left, front and
            // up step by 0.01.
            UIEventListener.Get(m_btnUpWidth).onClick = (obj) =>
            {
                OnAddWidthBtn(0.1f);
            };
            UIEventListener.Get(m_btnUpHeight).onClick = (obj) =>
            {
                OnAddHeightBtn(0.1f);
            };
            UIEventListener.Get(m_btnUpDepth).onClick = (obj) =>
            {
                OnAddDepthBtn(0.1f);
            };
            UIEventListener.Get(m_btnUpAngle).onClick = (obj) =>
            {
                OnAddAngleBtn(5.0f);
            };
            UIEventListener.Get(m_btnUpDisFloor).onClick = (obj) =>
            {
                OnAddDisFloorBtn(0.1f);
            };
            UIEventListener.Get(m_btnUpLeft).onClick = (obj) =>
            {
                OnAddLeftBtn(0.01f);
            };
            UIEventListener.Get(m_btnUpFront).onClick = (obj) =>
            {
                OnAddFrontBtn(0.01f);
            };
            UIEventListener.Get(m_btnUpUp).onClick = (obj) =>
            {
                OnAddUpBtn(0.01f);
            };

            UIEventListener.Get(m_btnDownWidth).onClick = (obj) =>
            {
                OnAddWidthBtn(-0.1f);
            };
            UIEventListener.Get(m_btnDownHeight).onClick = (obj) =>
            {
                OnAddHeightBtn(-0.1f);
            };
            UIEventListener.Get(m_btnDownDepth).onClick = (obj) =>
            {
                OnAddDepthBtn(-0.1f);
            };
            UIEventListener.Get(m_btnDownDisFloor).onClick = (obj) =>
            {
                OnAddDisFloorBtn(-0.1f);
            };
            UIEventListener.Get(m_btnDownAngle).onClick = (obj) =>
            {
                OnAddAngleBtn(-5.0f);
            };
            UIEventListener.Get(m_btnDownLeft).onClick = (obj) =>
            {
                OnAddLeftBtn(-0.01f);
            };
            UIEventListener.Get(m_btnDownFront).onClick = (obj) =>
            {
                OnAddFrontBtn(-0.01f);
            };
            UIEventListener.Get(m_btnDownUp).onClick = (obj) =>
            {
                OnAddUpBtn(-0.01f);
            };

            // Both toggles of a pair report the same mode, so clicking either one of a pair has
            // the same effect.
            UIEventListener.Get(m_toggleGlobalEdit).onClick = (obj) =>
            {
                ToggleSwitchGlobal(true);
            };
            UIEventListener.Get(m_toggleGlobalEx).onClick = (obj) =>
            {
                ToggleSwitchGlobal(true);
            };
            UIEventListener.Get(m_toggleCurEdit).onClick = (obj) =>
            {
                ToggleSwitchGlobal(false);
            };

            UIEventListener.Get(m_toggleCurEx).onClick = (obj) =>
            {
                ToggleSwitchGlobal(false);
            };
        }

        /// <summary>
        /// Attached last in RefreshRightPanelData, after the sliders and texts have been filled, so
        /// loading values into the widgets does not run the value checks and move or rescale the
        /// group. End-edit callbacks go to the text fields and value-change callbacks to the
        /// sliders.
        /// </summary>
        private void AddListener()
        {
            UIEventListener.AddInputOnEndEdit(m_widthText, OnSetWidthText);
            UIEventListener.AddInputOnEndEdit(m_depthText, OnSetDepthText);
            UIEventListener.AddInputOnEndEdit(m_heightText, OnSetHeightText);
            UIEventListener.AddInputOnEndEdit(m_angleText, OnSetAngleText);
            UIEventListener.AddInputOnEndEdit(m_disFloorText, OnSetDisFloorText);
            UIEventListener.AddInputOnEndEdit(m_leftText, OnSetLeftText);
            UIEventListener.AddInputOnEndEdit(m_frontText, OnSetFrontText);
            UIEventListener.AddInputOnEndEdit(m_upText, OnSetUpText);

            m_widthSlider.onValueChanged.AddListener((a) =>
            {
                LengthValueCheck();
            });
            m_heightSlider.onValueChanged.AddListener((a) =>
            {
                HeightValueCheck();
            });
            m_angleSlider.onValueChanged.AddListener((a) =>
            {
                RotateValueChangeCheck();
            });
            m_disFloorSlider.onValueChanged.AddListener((a) =>
            {
                GroundHeightValueCheck();
            });
            m_depthSlider.onValueChanged.AddListener((a) =>
            {
                ThinknessValueCheck();
            });
            m_leftSlider.onValueChanged.AddListener((a) =>
            {
                LeftValueCheck();
            });
            m_frontSlider.onValueChanged.AddListener((a) =>
            {
                FrontValueCheck();
            });
            m_upSlider.onValueChanged.AddListener((a) =>
            {
                UpValueCheck();
            });

        }

        /// <summary>
        /// Adds the press, release, step and toggle listeners, then loads the current group and
        /// attaches the per-refresh listeners.
        /// </summary>
        public void InitRightEditData()
        {
            InitListeners();
            RefreshRightPanelData();
        }

        /// <summary>
        /// Reloads the right-hand panel from the selected group. Listeners are detached first, then
        /// slider values and ranges and the text fields are set, the base position for left and
        /// front is captured, and the listeners are reattached at the end.
        /// </summary>
        public void RefreshRightPanelData()
        {
            //暂时先事件设置为空
            UIEventListener.AddInputOnEndEdit(m_angleText, null);
            UIEventListener.AddInputOnEndEdit(m_widthText, null);
            UIEventListener.AddInputOnEndEdit(m_heightText, null);
            UIEventListener.AddInputOnEndEdit(m_depthText, null);
            UIEventListener.AddInputOnEndEdit(m_disFloorText, null);
            UIEventListener.AddInputOnEndEdit(m_leftText, null);
            UIEventListener.AddInputOnEndEdit(m_frontText, null);
            UIEventListener.AddInputOnEndEdit(m_upText, null);

            // RemoveAllListeners removes listeners added through AddListener, which is how the
            // previous refresh attached its value callbacks, so they do not pile up across
            // refreshes.
            m_angleSlider.onValueChanged.RemoveAllListeners();
            m_widthSlider.onValueChanged.RemoveAllListeners();
            m_heightSlider.onValueChanged.RemoveAllListeners();
            m_depthSlider.onValueChanged.RemoveAllListeners();
            m_disFloorSlider.onValueChanged.RemoveAllListeners();
            m_leftSlider.onValueChanged.RemoveAllListeners();
            m_frontSlider.onValueChanged.RemoveAllListeners();
            m_upSlider.onValueChanged.RemoveAllListeners();

            // When the selection has no group, nothing after the listener removal runs: the
            // sliders keep their old values but stay disconnected from any group until a refresh
            // finds one.
            var curSel = Sington<SelectionManager>.Instance().Selected0 as CupboardItem;
            m_SelectedGroup = (curSel == null) ? null : curSel.BelongGroup;
            if (m_SelectedGroup != null)
            {
                var floor = Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();

                var spawn_info = m_SelectedGroup.MainItem.GetSpawnInfo();
                // Actual dimensions are base size times scale. For example, a size.x of 0.6 with
                // scale.x 1.5 gives a width of 0.9, which the width slider and field then show.
                Vector3 obj_size = spawn_info.GetSize();
                Vector3 obj_scale = spawn_info.GetScale();
                float width = obj_size.x * obj_scale.x;
                float thickness = obj_size.z * obj_scale.z;
                float height = obj_size.y * obj_scale.y;

                Vector3 vCurObjPos = m_SelectedGroup.MainItem.GetPosition();
                float fFloorHeight = floor.GetHeight();
                float fFloorStartHeight = floor.GetStartHeight();
                // Height above floor is world y minus the floor's start height. For example, y 3.2
                // on a floor starting at 2.8 gives 0.4.
                float fHeightFromFloor = vCurObjPos.y - fFloorStartHeight;

                // Left and front always start at 0 after a refresh, whatever the group's real
                // offset. Up takes the height above the floor once its range is set below.
                m_angleSlider.value = m_SelectedGroup.GetAxisAngle();
                // Values are assigned before the ranges below; a Slider keeps its value inside its
                // range, so a width outside 0.2 to 2.5 ends up at a limit on the slider, while the
                // text fields below are written from the unclamped local variables.
                m_widthSlider.value = width;
                m_depthSlider.value = thickness;
                m_heightSlider.value = height;
                m_leftSlider.value = 0;
                m_frontSlider.value = 0;

                m_widthSlider.minValue = 0.2f;
                m_widthSlider.maxValue = 2.5f;

                m_depthSlider.minValue = 0.2f;
                m_depthSlider.maxValue = 2.5f;

                m_heightSlider.minValue = 0.2f;
                m_heightSlider.maxValue = 2.5f;

                m_angleSlider.minValue = 0;
                m_angleSlider.maxValue = 360;

                // Here the range is set before the value, so the assigned height above floor is
                // clamped against this floor's 0 to floor-height range.
                m_disFloorSlider.maxValue = fFloorHeight;
                m_disFloorSlider.minValue = 0;
                m_disFloorSlider.value = fHeightFromFloor;

                m_leftSlider.maxValue = 1.0f;
                m_leftSlider.minValue = -1.0f;

                m_frontSlider.maxValue = 1.0f;
                m_frontSlider.minValue = -1.0f;

                m_upSlider.maxValue = fFloorHeight;
                m_upSlider.minValue = 0;
                m_upSlider.value = fHeightFromFloor;

                // Captured while listeners are detached, so it is the item's position before any
                // left or front movement made through this refresh's sliders.
                m_vGroupPosTemp = m_SelectedGroup.MainItem.GetPosition();

                // Each length field shows its scene value times UNIT_RATIO with the configured
                // decimals; the angle field uses whole degrees.
                m_widthText.GetComponent<InputField>().text = (width * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_depthText.GetComponent<InputField>().text = (thickness * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_heightText.GetComponent<InputField>().text = (height * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_disFloorText.GetComponent<InputField>().text = (fHeightFromFloor * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_leftText.GetComponent<InputField>().text = (m_leftSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_frontText.GetComponent<InputField>().text = (m_frontSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_upText.GetComponent<InputField>().text = (m_upSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                m_angleText.GetComponent<InputField>().text = m_angleSlider.value.ToString("f0");

                // Passing true refreshes only the unit labels; the numbers above are already in
                // the current unit, so no conversion is needed.
                UpdateUnit(true);
                AddListener();

            }
        }


        /// <summary>
        /// The slider holds an absolute angle but the group turns by the difference from its
        /// current axis angle. For example, at an axis angle of 30 and a slider value of 45,
        /// RotateAround receives 15.
        /// </summary>
        private void RotateValueChangeCheck()
        {
            if (m_SelectedGroup != null)
            {
                float delta = m_angleSlider.value - m_SelectedGroup.GetAxisAngle();
                m_SelectedGroup.RotateAround(delta);
                m_angleText.GetComponent<InputField>().text = m_angleSlider.value.ToString("f0");

                Sington<House>.Instance().MarkDirty(true);
            }
        }

        /// <summary>
        /// Converts the wanted width back to an x scale by dividing by the base size: slider 0.9
        /// over size.x 0.6 gives scale.x 1.5, with y and z kept. The new scale goes to both the
        /// item and its spawn info, which RefreshRightPanelData reads, so the next refresh shows
        /// the same width.
        /// </summary>
        private void LengthValueCheck()
        {
            if (m_SelectedGroup != null)
            {
                Vector3 scale = m_SelectedGroup.MainItem.GetScale();

                var spawn_info = m_SelectedGroup.MainItem.GetSpawnInfo();
                Vector3 obj_size = spawn_info.GetSize();
                float width = m_widthSlider.value / obj_size.x;
                Vector3 vNewScale = new Vector3(width, scale.y, scale.z);
                m_SelectedGroup.MainItem.SetScale(vNewScale);
                var step_spawn_info = m_SelectedGroup.MainItem.GetSpawnInfo();
                step_spawn_info.SetScale(vNewScale);

                Sington<House>.Instance().MarkDirty(true);

                m_widthText.GetComponent<InputField>().text = (Mathf.Abs(m_widthSlider.value) * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

            }
        }
        /// <summary>
        /// Depth counterpart of LengthValueCheck, scaling on z: slider 0.5 over size.z 0.4 gives
        /// scale.z 1.25.
        /// </summary>
        private void ThinknessValueCheck()
        {
            if (m_SelectedGroup != null)
            {
                Vector3 scale = m_SelectedGroup.MainItem.GetScale();

                var spawn_info = m_SelectedGroup.MainItem.GetSpawnInfo();
                Vector3 obj_size = spawn_info.GetSize();
                float thinkness = m_depthSlider.value / obj_size.z;
                Vector3 vNewScale = new Vector3(scale.x, scale.y, thinkness);
                m_SelectedGroup.MainItem.SetScale(vNewScale);
                var step_spawn_info = m_SelectedGroup.MainItem.GetSpawnInfo();
                step_spawn_info.SetScale(vNewScale);

                Sington<House>.Instance().MarkDirty(true);

                m_depthText.GetComponent<InputField>().text = (m_depthSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            }
        }

        /// <summary>
        /// Height counterpart of LengthValueCheck, scaling on y from the height slider.
        /// </summary>
        private void HeightValueCheck()
        {
            if (m_SelectedGroup != null)
            {
                Vector3 scale = m_SelectedGroup.MainItem.GetScale();

                var spawn_info = m_SelectedGroup.MainItem.GetSpawnInfo();
                Vector3 obj_size = spawn_info.GetSize();
                float height = m_heightSlider.value / obj_size.y;
                Vector3 vNewScale = new Vector3(scale.x, height, scale.z);
                m_SelectedGroup.MainItem.SetScale(vNewScale);
                var step_spawn_info = m_SelectedGroup.MainItem.GetSpawnInfo();
                step_spawn_info.SetScale(vNewScale);

                Sington<House>.Instance().MarkDirty(true);

                m_heightText.GetComponent<InputField>().text = (m_heightSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            }
        }

        /// <summary>
        /// Ignored while the model reports a move in progress. The target is the base position plus
        /// the item's local left direction times the slider value, but only its x is applied; y and
        /// z stay. TransformVector includes the transform's scale, so for an unrotated item at
        /// scale 1 with base x 2.0, a value of 0.5 gives x 1.5.
        /// </summary>
        private void LeftValueCheck()
        {
            if (!m_CurModel.IsMoving)
            {
                if (m_SelectedGroup != null)
                {
                    Vector3 vMoveDir = m_SelectedGroup.MainItem.GetTransform().TransformVector(Vector3.left);
                    Vector3 vMoveTarget = m_vGroupPosTemp + vMoveDir * m_leftSlider.value;
                    Vector3 curPos = m_SelectedGroup.MainItem.GetPosition();
                    m_SelectedGroup.MainItem.SetPosition(new Vector3(vMoveTarget.x, curPos.y, curPos.z));
                    m_leftText.GetComponent<InputField>().text = (m_leftSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                    Sington<House>.Instance().MarkDirty(true);
                }
            }
        }

        /// <summary>
        /// Front counterpart: offset along the local forward direction from the same base, applying
        /// only the z of the target. For an unrotated item at scale 1 with base z 1.0, a value of
        /// 0.3 gives z 1.3.
        /// </summary>
        private void FrontValueCheck()
        {
            if (!m_CurModel.IsMoving)
            {
                if (m_SelectedGroup != null)
                {
                    Vector3 vMoveDir = m_SelectedGroup.MainItem.GetTransform().TransformVector(Vector3.forward);
                    Vector3 vMoveTarget = m_vGroupPosTemp + vMoveDir * m_frontSlider.value;
                    Vector3 curPos = m_SelectedGroup.MainItem.GetPosition();
                    m_SelectedGroup.MainItem.SetPosition(new Vector3(curPos.x, curPos.y, vMoveTarget.z));
                    m_frontText.GetComponent<InputField>().text = (m_frontSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                    Sington<House>.Instance().MarkDirty(true);
                }
            }
        }

        /// <summary>
        /// Places the main item at the floor's start height plus the slider value, keeping x and z.
        /// For example, 0.4 on a floor starting at 2.8 puts y at 3.2. Unlike left and front, it is
        /// not gated by IsMoving.
        /// </summary>
        private void UpValueCheck()
        {
            if (m_SelectedGroup != null)
            {
                float fFloorStartHeight = Sington<House>.Instance().GetCurrentFloor().GetStartHeight();
                Vector3 curPos = m_SelectedGroup.MainItem.GetPosition();
                m_SelectedGroup.MainItem.SetPosition(new Vector3(curPos.x, m_upSlider.value + fFloorStartHeight, curPos.z));
                m_upText.GetComponent<InputField>().text = (m_upSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                Sington<House>.Instance().MarkDirty(true);
            }
        }

        /// <summary>
        /// Same placement as UpValueCheck, driven by the height-above-floor slider. Both sliders
        /// move the same y, but each updates only its own text, so the other keeps showing its old
        /// value until the next refresh.
        /// </summary>
        private void GroundHeightValueCheck()
        {
            if (m_SelectedGroup != null)
            {
                float fFloorStartHeight = Sington<House>.Instance().GetCurrentFloor().GetStartHeight();
                Vector3 curPos = m_SelectedGroup.MainItem.GetPosition();
                m_SelectedGroup.MainItem.SetPosition(new Vector3(curPos.x, m_disFloorSlider.value + fFloorStartHeight, curPos.z));
                m_disFloorText.GetComponent<InputField>().text = (m_disFloorSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);


                Sington<House>.Instance().MarkDirty(true);

            }
        }

        /// <summary>
        /// With isOnShow false, the seven length fields are converted in place by
        /// DefaultProperty.UNIT_CHANGE_RATIO before the labels change; the angle field is left
        /// alone since it holds degrees. Single.Parse throws FormatException if a field holds text
        /// that is not a number.
        /// </summary>
        public override void UpdateUnit(bool isOnShow)
        {
            if (!isOnShow)
            {
                string strText = m_widthText.GetComponent<InputField>().text;
                m_widthText.GetComponent<InputField>().text = (Single.Parse(strText) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                strText = m_depthText.GetComponent<InputField>().text;
                m_depthText.GetComponent<InputField>().text = (Single.Parse(strText) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                strText = m_heightText.GetComponent<InputField>().text;
                m_heightText.GetComponent<InputField>().text = (Single.Parse(strText) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                strText = m_disFloorText.GetComponent<InputField>().text;
                m_disFloorText.GetComponent<InputField>().text = (Single.Parse(strText) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                strText = m_leftText.GetComponent<InputField>().text;
                m_leftText.GetComponent<InputField>().text = (Single.Parse(strText) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                strText = m_frontText.GetComponent<InputField>().text;
                m_frontText.GetComponent<InputField>().text = (Single.Parse(strText) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

                strText = m_upText.GetComponent<InputField>().text;
                m_upText.GetComponent<InputField>().text = (Single.Parse(strText) * DefaultProperty.UNIT_CHANGE_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);

            }

            string value = DefaultProperty.UNIT.ToString();
            m_widthUnitText.text = value;
            m_depthUnitText.text = value;
            m_heightUnitText.text = value;
            m_disFloorUnitText.text = value;
            m_leftUnitText.text = value;
            m_frontUnitText.text = value;
            m_upUnitText.text = value;

        }

        /// <summary>
        /// Checks the typed value against the slider range scaled into display units and, on
        /// failure, restores the field from the slider. A valid value is divided by UNIT_RATIO and
        /// set on the slider inside a scale action, so the value listener rescales the group while
        /// that action is open. For example, with a UNIT_RATIO of 1000, typing 900 sets the slider
        /// to 0.9.
        /// </summary>
        void OnSetWidthText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > m_widthSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_widthSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_widthText.GetComponent<InputField>().text = (m_widthSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                return;
            }

            DoAction<GroupScaleAction>(() => { m_widthSlider.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        /// <summary>
        /// Same checks and conversion as OnSetWidthText, for the height slider.
        /// </summary>
        void OnSetHeightText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > m_heightSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_heightSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_heightText.GetComponent<InputField>().text = (m_heightSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                return;
            }

            DoAction<GroupScaleAction>(() => { m_heightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        void OnSetDepthText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > m_depthSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_depthSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_depthText.GetComponent<InputField>().text = (m_depthSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                return;
            }

            DoAction<GroupScaleAction>(() => { m_depthSlider.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        /// <summary>
        /// Angle input is compared with the 0 to 360 slider range directly, without UNIT_RATIO, and
        /// a rejected value restores the whole-degree text.
        /// </summary>
        void OnSetAngleText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_angleSlider.maxValue || fNewValue < m_angleSlider.minValue)
            {
                m_angleText.GetComponent<InputField>().text = m_angleSlider.value.ToString("f0");
                return;
            }

            DoAction<GroupRotateAction>(() => { m_angleSlider.value = fNewValue; });
        }

        /// <summary>
        /// Height-above-floor input, checked and converted like width and applied through the
        /// slider inside a move action.
        /// </summary>
        void OnSetDisFloorText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) ||
                fNewValue > m_disFloorSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_disFloorSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_disFloorText.GetComponent<InputField>().text = (m_disFloorSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                return;
            }

            DoAction<GroupMoveAction>(() => { m_disFloorSlider.value = fNewValue / DefaultProperty.UNIT_RATIO; });

        }

        /// <summary>
        /// Unlike the other fields, left input has no range check and never touches the slider.
        /// Inside a move action it offsets from the base position along the local left direction by
        /// the value divided by UNIT_RATIO, applying only the target's x. Unparsable text is
        /// ignored and the field keeps what was typed.
        /// </summary>
        void OnSetLeftText(string strValue)
        {
            float fNewValue = 0;
            if (float.TryParse(strValue, out fNewValue))
            {
                var obj = m_CurModel.GetCurGroup().MainItem;
                if (obj != null)
                {
                    DoAction<GroupMoveAction>(() =>
                    {
                        Vector3 center = obj.GetPosition();

                        Vector3 moveDir = obj.GetTransform().TransformVector(Vector3.left);
                        Vector3 moveTarget = m_vGroupPosTemp + moveDir * fNewValue / DefaultProperty.UNIT_RATIO;
                        obj.SetPosition(new Vector3(moveTarget.x, center.y, center.z));
                    });
                }
            }
        }

        /// <summary>
        /// Front counterpart of OnSetLeftText, applying only the target's z.
        /// </summary>
        void OnSetFrontText(string strValue)
        {
            float fNewValue = 0;
            if (float.TryParse(strValue, out fNewValue))
            {
                var obj = m_CurModel.GetCurGroup().MainItem;
                if (obj != null)
                {
                    DoAction<GroupMoveAction>(() =>
                    {
                        Vector3 center = obj.GetPosition();

                        Vector3 moveDir = obj.GetTransform().TransformVector(Vector3.forward);
                        Vector3 moveTarget = m_vGroupPosTemp + moveDir * fNewValue / DefaultProperty.UNIT_RATIO;
                        obj.SetPosition(new Vector3(center.x, center.y, moveTarget.z));
                    });
                }
            }
        }

        /// <summary>
        /// Up input, checked against the up slider range in display units and applied through the
        /// slider inside a move action.
        /// </summary>
        void OnSetUpText(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_upSlider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_upSlider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_upText.GetComponent<InputField>().text = (m_upSlider.value * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
                return;
            }

            DoAction<GroupMoveAction>(() => { m_upSlider.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        /// <summary>
        /// Each OnAdd handler for a slider-backed value computes the stepped value and drops the
        /// click if it would leave the range, rather than clamping. For example, a width of 2.45
        /// plus 0.1 gives 2.55, above the 2.5 maximum, so nothing happens.
        /// </summary>
        void OnAddDisFloorBtn(float fDelta)
        {
            float fNewAngle = m_disFloorSlider.value + fDelta;
            if (fNewAngle > m_disFloorSlider.maxValue || fNewAngle < m_disFloorSlider.minValue)
            {
                return;
            }

            DoAction<GroupMoveAction>(() => { m_disFloorSlider.value = fNewAngle; });

        }
        /// <summary>
        /// Angle steps of 5 stop at the 0 and 360 ends the same way: from 358, a step up is
        /// ignored.
        /// </summary>
        void OnAddAngleBtn(float fDelta)
        {
            float fNewAngle = m_angleSlider.value + fDelta;
            if (fNewAngle > m_angleSlider.maxValue || fNewAngle < m_angleSlider.minValue)
            {
                return;
            }

            DoAction<GroupRotateAction>(() => { m_angleSlider.value = fNewAngle; });
        }
        void OnAddDepthBtn(float fDelta)
        {
            float fNewAngle = m_depthSlider.value + fDelta;
            if (fNewAngle > m_depthSlider.maxValue || fNewAngle < m_depthSlider.minValue)
            {
                return;
            }

            DoAction<GroupScaleAction>(() => { m_depthSlider.value = fNewAngle; });
        }

        void OnAddHeightBtn(float fDelta)
        {
            float fNewAngle = m_heightSlider.value + fDelta;
            if (fNewAngle > m_heightSlider.maxValue || fNewAngle < m_heightSlider.minValue)
            {
                return;
            }

            DoAction<GroupScaleAction>(() => { m_heightSlider.value = fNewAngle; });
        }
        void OnAddWidthBtn(float fDelta)
        {

            float fNewAngle = m_widthSlider.value + fDelta;
            if (fNewAngle > m_widthSlider.maxValue || fNewAngle < m_widthSlider.minValue)
            {
                return;
            }

            DoAction<GroupScaleAction>(() => { m_widthSlider.value = fNewAngle; });
        }

        /// <summary>
        /// Left steps bypass the slider and the base position: each click moves the main item 0.01
        /// along its local left axis, scaled by TransformVector, from where it is now, with no
        /// range check and all three coordinates applied.
        /// </summary>
        void OnAddLeftBtn(float fDelta)
        {
            if (m_CurModel.GetCurGroup() != null)
            {
                var obj = m_CurModel.GetCurGroup().MainItem;
                DoAction<GroupMoveAction>(() =>
                {
                    Vector3 center = obj.GetPosition();
                    Vector3 moveDir = obj.GetTransform().TransformVector(Vector3.left);
                    Vector3 moveTarget = center + moveDir * fDelta;
                    obj.SetPosition(moveTarget);
                });
            }
        }
        /// <summary>
        /// Front steps work the same way along the local forward axis.
        /// </summary>
        void OnAddFrontBtn(float fDelta)
        {
            if (m_CurModel.GetCurGroup() != null)
            {
                var obj = m_CurModel.GetCurGroup().MainItem;
                DoAction<GroupMoveAction>(() =>
                {
                    Vector3 center = obj.GetPosition();
                    Vector3 moveDir = obj.GetTransform().TransformVector(Vector3.forward);
                    Vector3 moveTarget = center + moveDir * fDelta;
                    obj.SetPosition(moveTarget);
                });
            }
        }
        /// <summary>
        /// Up steps go through the up slider, so they are bounded by 0 and the floor height.
        /// </summary>
        void OnAddUpBtn(float fDelta)
        {
            float fNewAngle = m_upSlider.value + fDelta;
            if (fNewAngle > m_upSlider.maxValue || fNewAngle < m_upSlider.minValue)
            {
                return;
            }

            DoAction<GroupMoveAction>(() => { m_upSlider.value = fNewAngle; });
        }



        /// <summary>
        /// Hiding the group panel also closes the type detail panel and the replace panel.
        /// </summary>
        public void ShowGroupPanel(bool bShow)
        {
            m_groupEditPanel.gameObject.SetActive(bShow);

            if (!bShow)
            {
                TypeDetailPanel.SetActive(false);
                Sington<UIHelper>.Instance().ShowCupReplacePanel(false, 0);
            }


        }


        #region 事件封装


        /// <summary>
        /// Runs one edit as one action: BeginAction starts it, the edit runs, and EndAction closes
        /// it. The edit usually sets a slider value, so that slider's onValueChanged listener
        /// applies the change while the action is open.
        /// </summary>
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }
        /// <summary>
        /// Removes this view from the main item's observers, then starts an action of type T on
        /// that item. It uses m_CurModel.GetCurGroup(), not m_SelectedGroup.
        /// </summary>
        private void BeginAction<T>() where T : ActionBase, new()
        {
            var obj = m_CurModel.GetCurGroup().MainItem;
            obj.RemoveObserver(this);

            ActionManager.Get(ActionType.AMT_Cupboard).Begin<T>(obj);
        }

        /// <summary>
        /// Closes the action with the UpdateUndoRedo of the CupboardEditView that UIController
        /// holds as the state's main view, then adds this view back as an observer of the main
        /// item.
        /// </summary>
        private void EndAction()
        {
            var obj = m_CurModel.GetCurGroup().MainItem;
            ActionManager.Get(ActionType.AMT_Cupboard).End((Sington<UIController>.Instance().StateMainView as CupboardEditView).UpdateUndoRedo);
            obj.AddObserver(this);
        }

        #endregion


        /// <summary>
        /// Closes the action that the slider's press handler opened.
        /// </summary>
        void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        /// <summary>
        /// Any event from the observed main item rebuilds the whole panel. This also zeroes the
        /// left and front sliders, sets the up slider to the height above the floor, and
        /// recaptures their base position.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            RefreshRightPanelData();
        }

        /// <summary>
        /// The spawn panel opens when the pointer enters the spawn button and closes when it
        /// leaves.
        /// </summary>
        private void ExitSpawnBtn(GameObject go)
        {
            m_SpawnPanel.SetActive(false);
        }

        private void EnterSpawnBtn(GameObject go)
        {
            m_SpawnPanel.SetActive(true);
        }

        /// <summary>
        /// Spawns a table board on each group in the House that lacks one. ToList takes a snapshot
        /// of the matching groups first, so spawning does not change the sequence being iterated,
        /// and groups that already have one are skipped on repeat clicks.
        /// </summary>
        private void OnClickSpawnTableBoard(GameObject go)
        {
            foreach (var group in
                Sington<House>.Instance().GetAllGroup().Where(g => !g.IsExistTableBoard).ToList())
            {
                group.SpawnTableBoard();
            }
        }
        /// <summary>
        /// Table-foot version of OnClickSpawnTableBoard, filtered by IsExistTableFoot.
        /// </summary>
        private void OnClickSpawnTableFoot(GameObject go)
        {
            foreach (var group in
                Sington<House>.Instance().GetAllGroup().Where(g => !g.IsExistTableFoot).ToList())
            {
                group.SpawnTableFoot();
            }
        }



        /// <summary>
        /// Delete with no modifier removes the group of the selected cupboard item; Ctrl+Z undoes
        /// and Ctrl+Y redoes on the cupboard ActionManager. Every path returns true, so each key
        /// reaching this view is reported as handled, including ones it ignores.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            switch (eKeyStat)
            {
                case PressedKey.PK_Null:
                    {
                        if (key == KeyCode.Delete)
                        {
                            var cup = Sington<SelectionManager>.Instance().Selected0 as CupboardItem;
                            if (cup != null)
                            {
                                DeleteGroupByItem(cup);
                                return true;
                            }
                        }
                        break;
                    }
                case PressedKey.PK_LeftCtrl:
                    {
                        Debug.Log("key " + key.ToString() + "  keyState : " + eKeyStat.ToString());
                        switch (key)
                        {
                            case KeyCode.Y:
                                {
                                    ActionManager.Get(ActionType.AMT_Cupboard).Redo(UpdateUndoRedo);
                                    break;
                                }
                            case KeyCode.Z:
                                {
                                    ActionManager.Get(ActionType.AMT_Cupboard).Undo(UpdateUndoRedo);
                                    break;
                                }
                        }
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Deselects the item, then begins a GroupDeleteAction for its group and ends it at once
        /// with UpdateUndoRedo as the callback. The distance labels are reset through the view
        /// registered with UIController.
        /// </summary>
        private void DeleteGroupByItem(CupboardItem item)
        {
            item.SelectMe(false);
            var ac = ActionManager.Get(ActionType.AMT_Cupboard);
            ac.Begin<GroupDeleteAction>(new List<Group>() { item.BelongGroup });
            ac.End(UpdateUndoRedo);
            Sington<UIController>.Instance().GetView<CupboardEditView>().ClearReloadDesInput();
        }


        /// <summary>
        /// Depth-first search for a GameObject that has no children and a MeshRenderer; returns the
        /// first one found, or null. A GameObject with children is never returned itself, even if
        /// it has a renderer.
        /// </summary>
        GameObject GetMeshRenderObject(GameObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            int nCount = obj.transform.childCount;
            if (nCount == 0 && obj.GetComponent<MeshRenderer>() != null)
            {
                return obj;
            }
            for (int i = 0; i < nCount; i++)
            {
                Transform childTransform = obj.transform.GetChild(i);
                GameObject childObj = GetMeshRenderObject(childTransform.gameObject);
                if (childObj != null)
                {
                    return childObj;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a part GUID by category: GroupGetTypes maps each GUID in the group to its cid2,
        /// and the first entry whose cid2 equals catID as a string wins. When none match, an empty
        /// string is returned.
        /// </summary>
        string GetGuidOfCatID(Group curGroup, int catID)
        {
            Dictionary<string, string> dic;
            GroupGetTypes(curGroup, out dic);
            foreach (var item in dic)
            {
                if (item.Value == catID.ToString())
                {
                    return item.Key;
                }
            }
            return "";
        }


        #region      //详细列布控制
        /// <summary>
        /// Opens the cabinet detail: sets the title, records the panel in CurSelType, shows only
        /// that panel, fills the material row from the part in MatID's category, and closes the
        /// exchange menu.
        /// </summary>
        void OnClickCabinetPanel(GameObject go)
        {
            TypeTitle.GetComponent<Text>().text = "柜体";
            Group curGroup = m_CurModel.GetCurGroup();
            TypeDetailPanel.SetActive(true);
            CurSelType = CabinetPanel;
            PanelSwich(CabinetPanel);
            string guid = GetGuidOfCatID(curGroup, MatID);
            SetChildInfo(curGroup, guid, CabMatImg.transform.GetComponent<Image>(), CabMatName.transform.GetComponent<Text>());
            Sington<UIHelper>.Instance().ShowCupboardExchangeMenu(false, null);
        }
        /// <summary>
        /// Drawer detail fills four rows, style, panel, material and handle, each from the first
        /// part of that category found in the group.
        /// </summary>
        void OnClickDrawerPanel(GameObject go)
        {
            TypeTitle.GetComponent<Text>().text = "抽屉";
            Group curGroup = m_CurModel.GetCurGroup();
            TypeDetailPanel.SetActive(true);
            CurSelType = DrawerPanel;
            PanelSwich(CurSelType);

            SetChildInfo(curGroup, GetGuidOfCatID(curGroup, DrawerStyleID), DrawerStyleImg.transform.GetComponent<Image>(), DrawerStyleName.transform.GetComponent<Text>());
            SetChildInfo(curGroup, GetGuidOfCatID(curGroup, DrawerPanelID), DrawerPanelImg.transform.GetComponent<Image>(), DrawerPanelName.transform.GetComponent<Text>());
            SetChildInfo(curGroup, GetGuidOfCatID(curGroup, MatID), DrawerMatImg.transform.GetComponent<Image>(), DrawerMatName.transform.GetComponent<Text>());
            SetChildInfo(curGroup, GetGuidOfCatID(curGroup, DrawerHandlerID), DrawerHandlerImg.transform.GetComponent<Image>(), DrawerHandlerName.transform.GetComponent<Text>());
            Sington<UIHelper>.Instance().ShowCupboardExchangeMenu(false, null);
        }
        /// <summary>
        /// Door detail fills the style, handle and material rows in the same way.
        /// </summary>
        void OnClickDoorPanel(GameObject go)
        {
            TypeTitle.GetComponent<Text>().text = "门板";
            Group curGroup = m_CurModel.GetCurGroup();
            TypeDetailPanel.SetActive(true);
            CurSelType = DoorPanel;
            PanelSwich(CurSelType);

            SetChildInfo(curGroup, GetGuidOfCatID(curGroup, DoorStyleID), DoorImg.transform.GetComponent<Image>(), DoorName.transform.GetComponent<Text>());
            SetChildInfo(curGroup, GetGuidOfCatID(curGroup, DoorHandlerID), DoorHandlerImg.transform.GetComponent<Image>(), DoorHandlerName.transform.GetComponent<Text>());
            SetChildInfo(curGroup, GetGuidOfCatID(curGroup, MatID), DoorMatImg.transform.GetComponent<Image>(), DoorMatName.transform.GetComponent<Text>());

            Sington<UIHelper>.Instance().ShowCupboardExchangeMenu(false, null);
        }
        /// <summary>
        /// Exactly one panel in m_lstUIPanel ends up active when go is one of them; when it is not,
        /// all four are hidden.
        /// </summary>
        void PanelSwich(GameObject go)
        {
            foreach (var item in m_lstUIPanel)
            {
                if (item == go)
                {
                    item.SetActive(true);
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Each replace button first hides the replace panel and then shows it for its own category
        /// ID, so a panel already open for another category is closed and reopened for this one.
        /// </summary>
        void OnClickRlcCabMat(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, MatID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, MatID);
        }

        void OnClickRlcDrawerMat(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, MatID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, MatID);
        }
        void OnClickRlcDrawerHandler(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, DrawerHandlerID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, DrawerHandlerID);
        }
        void OnClickRlcDrawerStyle(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, DrawerStyleID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, DrawerStyleID);
        }
        void OnClickRlcDrawerPanel(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, DrawerPanelID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, DrawerPanelID);
        }
        void OnClickRlcDoorMat(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, MatID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, MatID);
        }
        void OnClickRlcDoorHandler(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, DoorHandlerID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, DoorHandlerID);
        }
        void OnClickRlcDoorStyle(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, DoorStyleID);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(true, DoorStyleID);
        }
        /// <summary>
        /// Closing the detail panel also hides the type panel and the replace panel.
        /// </summary>
        void OnClickCloseDetialPanel(GameObject go)
        {
            TypeDetailPanel.SetActive(false);
            TypePanel.SetActive(false);
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, 0);
        }
        void OnClickCloseExPanel(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowCupReplacePanel(false, 0);
        }
        #endregion

        /// <summary>
        /// Cancel resets the labels and returns to StateMgr's previous state.
        /// </summary>
        void OnClickBtnCancel(GameObject obj)
        {
            ClearReloadDesInput();
            GotoPreState();
        }

        void OnClickBtnEnter(GameObject obj)
        {
        }

        /// <summary>
        /// Clears the selection, then asks before leaving if the House has unsaved changes;
        /// otherwise it leaves at once.
        /// </summary>
        void OnClickExit(GameObject obj)
        {
            Sington<SelectionManager>.Instance().Clear();
            if (Sington<House>.Instance().IsDirty())
            {
                Sington<UIHelper>.Instance().ShowMessageBox("提示", "数据存在更新，是否保存?", MessageBoxStyle.MB_YESNOCANCEL, OnConfirmExit, true);
                return;
            }
            Exit();
        }

        /// <summary>
        /// The message box reports the pressed button by its GameObject name. Yes marks the House
        /// dirty and for recreation and saves on the way out; No marks it dirty, undoes every
        /// recorded action and leaves; any other button only closes the box and stays in the
        /// editor.
        /// </summary>
        void OnConfirmExit(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string btnName = obj.name;
            if (btnName == "YesBtn")
            {
                Sington<House>.Instance().MarkDirty(true);
                Sington<House>.Instance().MarkRecreate();
                DoExitSave();
                return;
            }
            if (btnName != "NoBtn")
            {
                return;
            }
            Sington<House>.Instance().MarkDirty(true);
            RestoreAction();
            Exit();
        }

        /// <summary>
        /// Leaves cupboard editing by mapping the current cupboard state to its plain counterpart:
        /// CupOLState to OverlookState, CupRState to RoamState, CupTVState to TopViewState. In any
        /// other state no transition is requested.
        /// </summary>
        private void Exit()
        {
            ClearReloadDesInput();
            Sington<SelectionManager>.Instance().Clear();
            Sington<House>.Instance().InitCamera = false;
            if (Sington<StateMgr>.Instance().GetCurState() is CupOLState)
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(OverlookState), null);
            }
            else if (Sington<StateMgr>.Instance().GetCurState() is CupRState)
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(RoamState), false);
            }
            else if (Sington<StateMgr>.Instance().GetCurState() is CupTVState)
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(TopViewState), null);
            }
        }

        /// <summary>
        /// Picks the same plain state as Exit, calls RefreshGroupInfo on every group, then hands
        /// off to SaveState with that state as the one to enter afterwards. An existing cache file
        /// is deleted first. If the House is not dirty, or no cache path comes back, no save and no
        /// state change happen.
        /// </summary>
        private void DoExitSave()
        {
            ClearReloadDesInput();
            Sington<SelectionManager>.Instance().Clear();
            Sington<House>.Instance().InitCamera = false;
            BaseState curState = Sington<StateMgr>.Instance().GetCurState();
            Type nextState = null;
            if (curState is CupOLState)
            {
                nextState = typeof(OverlookState);
            }
            else if (curState is CupRState)
            {
                nextState = typeof(RoamState);
            }
            else if (curState is CupTVState)
            {
                nextState = typeof(TopViewState);
            }

            foreach (var group in Sington<House>.Instance().GetAllGroup())
            {
                group.RefreshGroupInfo();
            }

            if (Sington<House>.Instance().IsDirty())
            {
                string strPath = Sington<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(strPath))
                {
                    if (System.IO.File.Exists(strPath))
                    {
                        EmFile.Delete(strPath);
                    }
                    ClearReloadDesInput();
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(nextState, HouseType.e_3DType, strPath, false, null));
                }
            }
        }

        void OnClickClear(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowMessageBox("提示", "是否清空当前数据?", MessageBoxStyle.MB_YESNOCANCEL, OnConfirmClear, true);
        }

        /// <summary>
        /// Only the Yes button clears. The delete action is begun with the group list before
        /// House.ClearAllGroup runs, so it receives the groups while they still exist; the current
        /// state is then cast to CupboardBaseState to reset its right menu, and the axis gizmo is
        /// hidden.
        /// </summary>
        void OnConfirmClear(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            if (obj.name != "YesBtn")
            {
                return;
            }
            var groups = Sington<House>.Instance().GetAllGroup();
            var ac = ActionManager.Get(ActionType.AMT_Cupboard);
            ac.Begin<GroupDeleteAction>(groups);
            ac.End(UpdateUndoRedo);
            Sington<House>.Instance().ClearAllGroup();
            Sington<SelectionManager>.Instance().Clear();
            ClearReloadDesInput();
            (Sington<StateMgr>.Instance().GetCurState() as CupboardBaseState).RightMenuSwitch(View3DFlag.None);
            Sington<Axis3D>.Instance().HideAxis();
        }

        /// <summary>
        /// Saves without leaving: same group refresh, dirty check and cache file handling as
        /// DoExitSave, but SaveState is told to return to the current state's type.
        /// </summary>
        void OnClickDoSave(GameObject obj)
        {
            foreach (var group in Sington<House>.Instance().GetAllGroup())
            {
                group.RefreshGroupInfo();
            }

            if (Sington<House>.Instance().IsDirty())
            {
                string strPath = Sington<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(strPath))
                {
                    if (System.IO.File.Exists(strPath))
                    {
                        EmFile.Delete(strPath);
                    }
                    ClearReloadDesInput();
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(Sington<StateMgr>.Instance().GetCurState().GetType(), HouseType.e_3DType, strPath, false, null));
                }
            }
        }

        void OnClickUndo(GameObject obj)
        {
            ActionManager.Get(ActionType.AMT_Cupboard).Undo(UpdateUndoRedo);
        }

        void OnClickRecover(GameObject go)
        {
            ActionManager.Get(ActionType.AMT_Cupboard).Redo(UpdateUndoRedo);
        }

        /// <summary>
        /// Undoes every recorded action. The count is read once before the loop because each Undo
        /// lowers UndoCount; with 4 actions recorded the loop runs 4 times.
        /// </summary>
        private void RestoreAction()
        {
            ClearReloadDesInput();
            int nUndoCount = ActionManager.Get(ActionType.AMT_Cupboard).UndoCount;
            for (int i = 0; i < nUndoCount; i++)
            {
                ActionManager.Get(ActionType.AMT_Cupboard).Undo(UpdateUndoRedo);
            }
        }

        /// <summary>
        /// Enables Undo and Redo only while the cupboard ActionManager has steps in that direction;
        /// it is the callback for every Undo, Redo and End call in this view.
        /// </summary>
        public void UpdateUndoRedo()
        {
            var ac = ActionManager.Get(ActionType.AMT_Cupboard);
            m_BtnUndo.GetComponent<Button>().interactable = ac.UndoCount > 0;
            m_BtnRedo.GetComponent<Button>().interactable = ac.RedoCount > 0;
        }

        /// <summary>
        /// Returns to the state StateMgr reports as previous, passing null as its argument.
        /// </summary>
        private void GotoPreState()
        {
            ClearReloadDesInput();
            BaseState preState = Sington<StateMgr>.Instance().GetPreState();
            Sington<StateMgr>.Instance().GotoStateAsync(preState.GetType(), null);
        }

        /// <summary>
        /// On show, the camera-mode highlight is matched to the current state and door faces that
        /// stand open are recorded in the model's map.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            InitStateHighLight();
            RefreshDoorFaceOpenState();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Hiding the view also destroys and recreates the distance labels.
            ClearReloadDesInput();
        }

        #region 替换控制
        /// <summary>
        /// Handles a clicked replacement resource. Its cid2 is parsed as the category, and text
        /// that is not a number leaves it at 0. The scope is every group in the House in global
        /// mode, else a one-item list with the current group, and only door, handle and drawer
        /// categories lead to a replacement.
        /// </summary>
        public void DoClickExGoodsItem(string DragGuid)
        {
            Resource res = Sington<ResourceManager>.Instance().GetResourcesByGuid(DragGuid);
            if (res != null)
            {
                int nCatID = 0;
                int.TryParse(res.cid2, out nCatID);

                List<Group> lstGroup = new List<Group>();
                lstGroup.Add(m_CurModel.GetCurGroup());
                List<Group> lstLocalGroup = m_bIsGlobalEditMode ? Sington<House>.Instance().GetAllGroup() : lstGroup;
                //再替换
                if (m_doorArray.Contains(nCatID))
                {
                    ReplaceAllItem(m_doorArray, DragGuid, lstLocalGroup);
                }
                else if (m_handlerArray.Contains(nCatID))
                {
                    ReplaceAllItem(m_handlerArray, DragGuid, lstLocalGroup);
                }
                else if (m_drawerArray.Contains(nCatID))
                {
                    ReplaceAllItem(m_drawerArray, DragGuid, lstLocalGroup);
                }
            }
        }
        //在全局中查找替换
        private void ReplaceAllItem(int[] array, string guid, List<Group> lstGroup)
        {
            // Null or empty inputs are rejected with an error log. Candidates are sub items whose
            // category is in the given set; they are all collected before any replacement, so
            // changes made by ReplaceItem do not affect which items were chosen.
            if (array == null || string.IsNullOrEmpty(guid) || lstGroup == null)
            {
                Debug.LogError("Replace Paramters Null");
                return;
            }


            List<CupboardItem> lstReplaceItems = new List<CupboardItem>();

            foreach (var group in lstGroup)
            {
                foreach (var item in group.SubItems)
                {
                    Resource res = item.GetSpawnInfo().GetUserData() as Resource;
                    if (res != null)
                    {
                        int nCatID = 0;
                        int.TryParse(res.cid2, out nCatID);
                        if (array.Contains(nCatID))
                        {
                            lstReplaceItems.Add(item);
                        }
                    }
                }
            }

            // Each candidate runs ReplaceItem on its own group, and in global mode ReplaceItem
            // walks the whole group, so a group with three candidates is processed three times.
            // ReplaceItem changes only items whose cid2 equals the new resource's, so dropping one
            // drawer category leaves items of the other drawer categories as they were.
            foreach (var listitem in lstReplaceItems)
            {
                var curGroup = listitem.BelongGroup;
                ReplaceItem(guid, curGroup, listitem);
            }

            lstReplaceItems.Clear();
        }

        /// <summary>
        /// Swaps the model of matching items for the resource with the given GUID while keeping
        /// each item's dimensions. Every sub item is first reparented under the group root with its
        /// old parent kept in Parent; afterwards each goes back under Parent and RefreshGroupData
        /// rebuilds attach distances and the stored details.
        /// </summary>
        private void ReplaceItem(string Guid, Group curGroup, CupboardItem curCup)
        {
            Resource withRes = Sington<ResourceManager>.Instance().GetResourcesByGuid(Guid);
            ///调整的时候先把挂载点全部回归
            Transform root = curGroup.GetTransform();
            //把原始节点成挂载点
            foreach (var m in curGroup.SubItems)
            {
                var parant = m.GetTransform().parent;
                m.Parent = parant;
                m.GetTransform().SetParent(root);
            }

            //进行替换
            foreach (var item in curGroup.SubItems)
            {
                //如果是类型判断  就进行修改
                if (m_bIsGlobalEditMode || item.Equals(curCup))
                {
                    Resource res = item.GetSpawnInfo().GetUserData() as Resource;
                    if (res != null)
                    {
                        // Dimensions are taken as size times scale before the swap. For example,
                        // old size.x 0.6 at scale 1.0 gives width 0.6; if the new resource's
                        // size.x is 0.5, the new scale.x becomes 1.2, so the part keeps its 0.6
                        // width.
                        string strOldCid2 = res.cid2;
                        Vector3 size = item.GetSpawnInfo().GetSize();
                        item.SetScale(item.GetTransform().localScale);
                        Vector3 scale = item.GetSpawnInfo().GetScale();
                        float width = size.x * scale.x;
                        float thinkness = size.z * scale.z;
                        float height = size.y * scale.y;
                        //type是否相等就行替换
                        if (withRes.cid2 == strOldCid2)
                        {
                            CupboardItem oldItem = item;
                            var oldSize = oldItem.GetSpawnInfo().GetSize();
                            string strpath = withRes.GetAssetPathByLevel();

                            object data = oldItem.GetSpawnInfo().GetUserData();
                            ///修改的挂载点绑定对象
                            foreach (var subItem in curGroup.SubItems)
                            {
                                // Other parts attached to the old resource GUID are pointed at the
                                // new GUID so their attachments follow the swap.
                                if (subItem.AttachObjGuid == res.Guid)
                                {
                                    subItem.AttachObjGuid = Guid;
                                }
                            }
                            // The existing Resource object is kept but its Guid is overwritten
                            // with the new GUID, and it is set back as the item's user data after
                            // ReplaceModel; its cid2 stays the same.
                            res.Guid = Guid;
                            Sington<SpawnManager>.Instance().ReplaceModel(oldItem, strpath, oldSize, data);

                            var newSize = withRes.GetSize();
                            var vNewScale = new Vector3(width / newSize.x, height / newSize.y, thinkness / newSize.z);
                            oldItem.SetScale(vNewScale);
                            oldItem.GetSpawnInfo().SetSize(newSize);
                            oldItem.GetSpawnInfo().SetUserData(res);
                        }
                    }
                }
            }
            //成员进行挂载父节点
            foreach (var item in curGroup.SubItems)
            {
                // Restores the parents saved in Parent before the swap.
                item.GetTransform().SetParent(item.Parent);
            }
            ///刷新绑定距离（替换之后，距离id发生了变化）
            RefreshGroupData(curGroup.SubItems, curGroup);
        }

        /// <summary>
        /// First records, for each sub item with a saved Parent, the world distance to that parent
        /// as a string. Then the group's SingleDetailInfos list is cleared and rebuilt in SubItems
        /// order from local position, rotation and scale at ten decimals plus the material list,
        /// adding the attach GUID and distance only when neither equals the empty string.
        /// </summary>
        private void RefreshGroupData(List<CupboardItem> SubObjs, Group selGroup)
        {
            for (int i = 0; i < SubObjs.Count; ++i)
            {
                if (null != SubObjs[i].Parent)
                {
                    float distance = Vector3.Distance(SubObjs[i].GetTransform().position, SubObjs[i].Parent.position);
                    SubObjs[i].AttachDistance = distance.ToString();
                }
            }

            GroupDetailInfo groupDetailInfo = selGroup.GroupInfo;
            groupDetailInfo.SingleDetailInfos.Clear();
            for (int i = 0; i < SubObjs.Count; ++i)
            {
                Resource res = SubObjs[i].GetSpawnInfo().GetUserData() as Resource;
                SingleDetailInfo detailinfo = new SingleDetailInfo();
                detailinfo.m_GUID = res.Guid;
                detailinfo.m_strRelativePosition = SubObjs[i].GetTransform().localPosition.ToString("f10");
                detailinfo.m_strRelativeRotation = SubObjs[i].GetTransform().localRotation.ToString("f10");
                detailinfo.m_strRelativeScale = SubObjs[i].GetTransform().localScale.ToString("f10");
                var lstMat = SubObjs[i].GetMatPartsInfoList();
                detailinfo.m_lstMatCount = lstMat.Count.ToString();
                detailinfo.m_lstMats = lstMat;
                //attach
                CupboardItem item = SubObjs[i];
                //更新绑定挂载对象 attachGUID
                if (item != null && "" != item.AttachObjGuid && "" != item.AttachDistance)
                {
                    detailinfo.m_attachGUID = SubObjs[i].AttachObjGuid;
                    detailinfo.m_attachDis = SubObjs[i].AttachDistance;
                }
                groupDetailInfo.SingleDetailInfos.Add(detailinfo);
            }
        }
        #endregion //end
        #region 区域输入事件
        /// <summary>
        /// A drag in progress swallows the press. Otherwise the distance labels are hidden, the
        /// movement flag is reset for OnLButtonUp, and the map hit test runs, though its result is
        /// not used here.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (m_IsDragMove)
                return true;

            HideInputText3D();
            m_bMouseMoved = false;
            ScreenPointTest(m_CornerMap, pos);
            return false;
        }

        void HideInputText3D()
        {
            m_lInputText3D.SetActive(false);
            m_rInputText3D.SetActive(false);
            m_uInputText3D.SetActive(false);
            m_dInputText3D.SetActive(false);
            m_bInputText3D.SetActive(false);
            m_lcInputText3D.SetActive(false);
            m_rcInputText3D.SetActive(false);
            m_ucInputText3D.SetActive(false);
            m_dcInputText3D.SetActive(false);
            m_bcInputText3D.SetActive(false);
        }

        /// <summary>
        /// Only a press without movement counts. Inside the mini-map in CupRState, the click's
        /// offset from the map centre, divided by the canvas scale factor, is converted to a world
        /// 2D position; the camera moves there at the floor's start height only if PointRectTest
        /// returns 1 against the floor bound and the point is in a room. Any still click on the map
        /// returns true, whatever the state.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
                return true;

            if (!m_bMouseMoved)
            {
                if (ScreenPointTest(m_CornerMap, pos))
                {
                    if (Sington<StateMgr>.Instance().GetCurState() as CupRState != null)
                    {
                        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so
                        // corners 0 and 3 give the horizontal centre and 0 and 1 the vertical. For
                        // example, corners spanning x 100 to 300 and y 50 to 250 give a centre of
                        // (200, 150); a click at (250, 170) is an offset of (50, 20), or (25, 10)
                        // at a scale factor of 2.
                        Vector3[] corners = new Vector3[4];
                        Vector2 vCenter = Vector2.zero;
                        m_CornerMap.GetWorldCorners(corners);
                        vCenter.x = (corners[0].x + corners[3].x) * 0.5f;
                        vCenter.y = (corners[0].y + corners[1].y) * 0.5f;

                        Vector2 vCenter2Pos = (Vector2)pos - vCenter;
                        Vector2 vVisualPos = MainGameLoop.Get().MapPos2WorldPos(vCenter2Pos / m_Canvas.scaleFactor);
                        int nTestRes = CGMath.PointRectTest(Sington<House>.Instance().GetCurrentFloor().GetBound(), vVisualPos);
                        if ((nTestRes == 1)
                            && Sington<House>.Instance().IsPos2DInRoom(vVisualPos))
                        {
                            var floor = Sington<House>.Instance().GetCurrentFloor();
                            Vector3 vVisualPos1 = CGMath.Vector2ToVector3(vVisualPos, floor.GetStartHeight());
                            Sington<CameraManager>.Instance().Current.SetPosition(vVisualPos1);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (m_IsDragMove)
                return true;

            return false;
        }

        /// <summary>
        /// Releasing the right button ends a drag and reports the event handled.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                m_IsDragMove = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any movement marks the current press as a drag for OnLButtonUp.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            m_bMouseMoved = true;
            return false;
        }

        //忽略掉父类的渲染
        public override void OnRenderUI()
        {
            // The camera marker depends on the model's flag and DrawCamera draws it only in
            // CupRState; measure lines are evaluated every frame.
            if (m_CurModel.IsDrawCamera)
            {
                DrawCamera();
            }
            RenderMeasureLine();

        }

        public void RenderMeasureLine()
        {
            if (!m_bShowMeasureLine)
                return;

            // With no cupboard item selected the labels are hidden. A selected item whose group's
            // main item is not wall-placed draws nothing and leaves the labels as they were.
            var item = Sington<SelectionManager>.Instance().Selected0 as CupboardItem;
            if (item != null)
            {
                var curGroup = item.BelongGroup;
                // Distances are drawn only for groups whose main item is wall-placed; a part
                // placed alone belongs to no group and gets none.
                if (curGroup != null && curGroup.MainItem.GetSpawnInfo().GetPlaceType() == PlaceType.FCL_Wall)
                {
                    DrawWallDistance(curGroup);
                }
            }
            else
            {
                HideInputText3D();
            }
        }

        /// <summary>
        /// Shows the type panel with its cabinet entry, plus the door entry if any sub item is a
        /// door face and the drawer entry if any is a drawer. Entries are only switched on here,
        /// never off.
        /// </summary>
        public void ShowTypePanel(Group group, bool bShow)
        {
            Transform TypeContentPanel = TypePanel.transform.Find("ContentPanel");
            TypePanel.SetActive(bShow);
            if (bShow)
            {
                TypeContentPanel.Find("Cabinet").gameObject.SetActive(bShow);
                foreach (var item in group.SubItems)
                {
                    PlaceType placeType = item.GetSpawnInfo().GetPlaceType();
                    if (placeType == PlaceType.FCL_DoorFace)
                    {
                        TypeContentPanel.Find("Door").gameObject.SetActive(bShow);
                    }
                    else if (placeType == PlaceType.FCL_Drawer)
                    {
                        TypeContentPanel.Find("Drawer").gameObject.SetActive(bShow);
                    }
                }
            }
        }


        /// <summary>
        /// Shows or hides the type detail panel.
        /// </summary>
        public void ShowDetailPanel(Group selectedGroup, bool bShow)
        {

            TypeDetailPanel.SetActive(bShow);
        }

        /// <summary>
        /// Loops one step past SingleDetailInfos so the last pass handles the group's main GUID. It
        /// fills dic with each GUID's category, first occurrence winning, and returns the distinct
        /// categories in the order first seen. If a lookup returns null, reading cid2 throws before
        /// anything is added; the exception is logged and that GUID is skipped.
        /// </summary>
        public List<string> GroupGetTypes(Group group, out Dictionary<string, string> dic)
        {
            List<string> lstType = new List<string>();
            dic = new Dictionary<string, string>();
            for (int i = 0; i < group.GroupInfo.SingleDetailInfos.Count + 1; i++)
            {
                string key;
                Resource res;
                if (i == group.GroupInfo.SingleDetailInfos.Count)
                {
                    key = group.GroupInfo.MainGuid;
                    res = Sington<ResourceManager>.Instance().GetResourcesByGuid(key);

                }
                else
                {
                    key = group.GroupInfo.SingleDetailInfos[i].m_GUID;
                    res = Sington<ResourceManager>.Instance().GetResourcesByGuid(key);
                }

                try
                {
                    if (!dic.ContainsKey(key))
                    {
                        dic.Add(key, res.cid2);
                    }
                    if (!lstType.Contains(res.cid2))
                    {
                        lstType.Add(res.cid2);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message + " key = " + key);
                }

            }
            return lstType;
        }

        /// <summary>
        /// Uses the same extra final pass for the main GUID. Every entry whose GUID equals
        /// childGuid calls SetImg, so a GUID listed more than once loads its image that many times.
        /// </summary>
        private void SetChildInfo(Group group, string childGuid, Image imgUI, Text txtUI)
        {
            var childs = group.GroupInfo.SingleDetailInfos;
            for (int i = 0; i < childs.Count + 1; i++)
            {
                if (i == childs.Count)
                {
                    if (group.GroupInfo.MainGuid == childGuid)
                    {
                        var strGuid = group.GroupInfo.MainGuid;
                        SetImg(group, childGuid, imgUI, txtUI, strGuid);
                    }
                }
                else if (group.GroupInfo.SingleDetailInfos[i].m_GUID == childGuid)
                {
                    var strGuid = group.GroupInfo.SingleDetailInfos[i].m_GUID;
                    SetImg(group, childGuid, imgUI, txtUI, strGuid);
                }
            }
        }

        /// <summary>
        /// Two paths to a thumbnail. With a local goods item, its texture is loaded from LocalPath
        /// and the name text is set at once; without one, House converts the GUID to a goods item
        /// and the GetImg coroutine downloads and then loads the image, leaving the name text as it
        /// was. The Image travels through the loader as its state object and is cast back in the
        /// callback.
        /// </summary>
        private void SetImg(Group group, string childGuid, Image imgUI, Text txtUI, string strGuid)
        {
            var resource = Sington<ResourceManager>.Instance().GetResourcesByGuid(strGuid);
            var goodsItem = Sington<ResourceManager>.Instance().GetGoodsItemByGuid(strGuid);

            if (goodsItem == null)
            {
                var girhouseGoodsItem = Sington<House>.Instance().ResCovertToGoodsItem(strGuid);
                StartCoroutine(GetImg(girhouseGoodsItem, imgUI));
            }
            else
            {
                Sington<LoadImg>.Instance().LoadTexture(goodsItem.LocalPath, (path, textures, obj) =>
                {
                    if (textures != null)
                    {
                        var require = obj as Image;
                        require.sprite = Sprite.Create(textures, new Rect(0, 0, textures.width, textures.height), new Vector2(0.5f, 0.5f));

                        Sington<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, require.transform.parent.parent, false);
                    }
                }, imgUI);
                txtUI.text = resource.Name;
            }
        }

        /// <summary>
        /// Waits for the image downloader to finish before loading the file from LocalPath, then
        /// assigns the sprite and starts the wait animation as SetImg does. The downloader
        /// arguments are passed through as given.
        /// </summary>
        private IEnumerator GetImg(GoodsItem item, Image imgUI)
        {
            GoodsImgDownload e = ThreadHelper.CreateImageDownloader<GoodsImgDownload>(new object[]
            {item.ImgUrl,item.LocalPath,10000,item});
            yield return new AsyncNetOp(e);
            Sington<LoadImg>.Instance().LoadTexture(item.LocalPath, (path, textures, objs) =>
            {
                if (textures != null)
                {
                    var require = objs as Image;
                    require.sprite = Sprite.Create(textures, new Rect(0, 0, textures.width, textures.height), new Vector2(0.5f, 0.5f));

                    Sington<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, require.transform.parent.parent, false);
                }
            }, imgUI);
        }

        /// <summary>
        /// Draws the walker's position and view direction on the mini-map, only in CupRState. The
        /// position of the camera's parent, which carries a CharacterController, is mapped to map
        /// space, scaled by the canvas factor and offset from the map centre. The camera's forward
        /// is flattened to 2D, normalised and its y negated, then a 30 by 30 textured quad extends
        /// from the position along it, with a yellow dot of radius 3 on the position.
        /// </summary>
        private void DrawCamera()
        {
            if (Sington<StateMgr>.Instance().GetCurState().GetType() != typeof(CupRState))
            {
                return;
            }

            Vector3 character_pos_3 = Sington<CameraManager>.Instance().Current.GetCamera().transform.parent.GetComponent<CharacterController>().transform.position;
            Vector2 topMapCameraOrg = MainGameLoop.Get().WorldPosMapPos2(character_pos_3) * m_Canvas.scaleFactor;
            Vector2 vCenter = Vector2.zero;

            Vector3[] corners = new Vector3[4];
            m_CornerMap.GetWorldCorners(corners);
            vCenter.x = (corners[0].x + corners[3].x) * 0.5f;
            vCenter.y = (corners[0].y + corners[1].y) * 0.5f;
            Vector2 vLocalPos = Vector2.zero;
            vLocalPos = topMapCameraOrg + vCenter;

            //摄像头
            Vector3 vCameraDir = Sington<CameraManager>.Instance().Current.GetCamera().transform.forward;
            Vector2 vMapCameraDir = CGMath.Vector3ToVector2(vCameraDir).normalized;
            vMapCameraDir.y *= -1.0f;
            Vector2 vMapCameraHorzDir = CGMath.VectorNormal(vMapCameraDir);

            float fWidth = 30.0f;
            float fLength = 30.0f;
            Vector2[] vQuad = new Vector2[]{
            vLocalPos-vMapCameraHorzDir*0.5f*fWidth,
            vLocalPos-vMapCameraHorzDir*0.5f*fWidth+vMapCameraDir*fLength,
            vLocalPos+vMapCameraHorzDir*0.5f*fWidth+vMapCameraDir*fLength,
            vLocalPos+vMapCameraHorzDir*0.5f*fWidth};


            // The UVs pair with the quad corners in order, putting v = 1 at the two corners pushed
            // along the view direction.
            Vector2[] vUV = new Vector2[]{
            Vector2.zero,Vector2.up,Vector2.one,Vector2.right};

            Material quad_mat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
            quad_mat.SetTexture("_MainTex", DefaultProperty.CAMERA_TARGET_TEXTURE);
            quad_mat.SetColor("_Color", Color.white);

            GLDraw.DrawQuad2D(vQuad.ToList(), vUV.ToList(), quad_mat, 1);
            GLDraw.DrawRoundFace2D(vLocalPos, 3, Color.yellow, 64);
        }

        /// <summary>
        /// Updates download indicators for GUIDs present in both the model's progress map and
        /// m_dicObj. A progress p shows as p times 100 with no decimals and a fill of 1 minus p;
        /// for example, 0.25 shows 25% with fill 0.75. At 100% the text shrinks to nothing and the
        /// sibling SelectedImage is resized to 144 by 95. Keys with a group resource also get
        /// progress 1 in the model.
        /// </summary>
        public override void ApplyModelChanged()
        {
            if (m_dicObj != null)
            {
                var dicTemp = m_CurModel.GetDownloadProgress();
                foreach (var key in dicTemp.Keys)
                {
                    if (m_dicObj.ContainsKey(key))
                    {
                        ///显示正在下载
                        GroupResource res = Sington<ResourceManager>.Instance().GetGroupResourcesByGuid(key);
                        if (res != null)
                        {
                            m_CurModel.SetResDowloadProgress(key, 1.0f);
                        }
                        var obj = m_dicObj[key];
                        var down = obj.GetComponent<Image>();
                        var txtPar = obj.GetComponentInChildren<Text>();
                        txtPar.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 30);
                        txtPar.text = (dicTemp[key] * 100.0f).ToString("f0") + "%";
                        down.fillAmount = 1.0f - dicTemp[key];
                        if (txtPar.text == "100%")
                        {
                            txtPar.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                            obj.transform.parent.Find("SelectedImage").GetComponent<RectTransform>().sizeDelta = new Vector2(144, 95);
                        }
                    }
                }
            }
        }

        #endregion
        #region Function

        /// <summary>
        /// Turning measure lines off also rebuilds the labels so none stay on screen.
        /// </summary>
        void OnClickShowMeasureLine(GameObject go)
        {
            m_bShowMeasureLine = m_showMesToggle.GetComponent<Toggle>().isOn;
            if (!m_bShowMeasureLine)
                ClearReloadDesInput();
        }
        /// <summary>
        /// Door faces, drawers and handles are shown or hidden together with the toggle.
        /// </summary>
        void OnShowDFClick(GameObject go)
        {
            if (m_showDFToggle.GetComponent<Toggle>().isOn)
            {
                ShowDoorFace(true);
            }
            else
            {
                ShowDoorFace(false);
            }
        }
        void OnShowBtnExit(GameObject go)
        {
            m_showPanel.SetActive(false);
        }
        void OnShowBtnEnter(GameObject go)
        {
            m_showPanel.SetActive(true);
        }
        /// <summary>
        /// Walks every sub item of every group and toggles the GameObjects of door faces, drawers
        /// and handles; main items and other part types stay as they are.
        /// </summary>
        void ShowDoorFace(bool isShow)
        {
            var objGroups = Sington<House>.Instance().GetAllGroup();
            foreach (var objGroup in objGroups)
            {
                foreach (var subItem in objGroup.SubItems)
                {
                    PlaceType placeType = subItem.GetSpawnInfo().GetPlaceType();
                    if ((placeType == PlaceType.FCL_DoorFace) || (placeType == PlaceType.FCL_Drawer) || (placeType == PlaceType.FCL_Handle))
                    {
                        subItem.GetTransform().gameObject.SetActive(isShow);
                    }

                }
            }
        }


        /// <summary>
        /// Measures from the main item's top corner with five direction vectors of length 10000:
        /// local +x and -x, back along -z, down and up. Horizontal directions get vertical tick
        /// marks of 0.15 and vertical ones horizontal marks. The downward measurement starts one
        /// item height lower, and its labels are hidden first so they reappear only on a hit.
        /// </summary>
        private void DrawWallDistance(Group objGroup)
        {
            CupboardItem mainObj = objGroup.MainItem;
            float len = 10000;

            Vector3[] vPoints;

            Vector3 vStratPoint = GetStartPoint(mainObj, out vPoints);
            Vector3 vDir = new Vector3(len, 0, 0);
            Vector3 vAdj = new Vector3(0, 0.15f, 0);

            DrawSideLine(vStratPoint, vDir, vAdj, m_lInputText3D, m_lcInputText3D, mainObj);
            vDir = new Vector3(-len, 0, 0);
            vAdj = new Vector3(0, 0.15f, 0);
            DrawSideLine(vStratPoint, vDir, vAdj, m_rInputText3D, null, mainObj);
            vDir = new Vector3(0, 0, -len);
            vAdj = new Vector3(0, 0.15f, 0);
            DrawSideLine(vStratPoint, vDir, vAdj, m_bInputText3D, m_bcInputText3D, mainObj);
            vDir = new Vector3(0, -len, 0);
            vAdj = new Vector3(0.15f, 0, 0);
            float old_height = (mainObj.GetSpawnInfo().GetSize().y * mainObj.GetScale().y);
            Vector3 vadjustDir = new Vector3(0, old_height, 0);
            m_dInputText3D.SetActive(false);
            m_dcInputText3D.SetActive(false);
            DrawSideLine(vStratPoint - vadjustDir, vDir, vAdj, m_dInputText3D, m_dcInputText3D, mainObj);
            vDir = new Vector3(0, len, 0);
            vAdj = new Vector3(0.15f, 0, 0);
            DrawSideLine(vStratPoint, vDir, vAdj, m_uInputText3D, m_ucInputText3D, mainObj);
        }

        /// <summary>
        /// Eight corners of the item's box in world space, standing on its spawn position: x and z
        /// centred on it, y from 0 up to the full height, all turned by the local Y angle. Indices
        /// 0 to 3 are the +z face (top +x, top -x, bottom -x, bottom +x) and 4 to 7 the -z face in
        /// the same order; index 0 is returned. For example, size 0.6 by 0.8 by 0.5 at scale 1,
        /// angle 0 and position (1, 0, 2) gives (1.3, 0.8, 2.25).
        /// </summary>
        public Vector3 GetStartPoint(Object3D obj, out Vector3[] vPointArray)
        {
            vPointArray = new Vector3[8];
            Vector3 size = obj.GetSpawnInfo().GetSize();
            Vector3 scale = obj.GetScale();
            size = new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z);

            float extsX = size.x * 0.5f;
            float extsZ = size.z * 0.5f;
            float extsY = size.y;
            Vector3 vCorner1 = new Vector3(extsX, extsY, extsZ);
            Vector3 vCorner2 = new Vector3(extsX, extsY, -extsZ);
            Vector3 vCorner3 = new Vector3(-extsX, extsY, extsZ);
            Vector3 vCorner4 = new Vector3(-extsX, extsY, -extsZ);

            Vector3 vCorner5 = new Vector3(extsX, 0, extsZ);
            Vector3 vCorner6 = new Vector3(extsX, 0, -extsZ);
            Vector3 vCorner7 = new Vector3(-extsX, 0, extsZ);
            Vector3 vCorner8 = new Vector3(-extsX, 0, -extsZ);

            float angle = obj.GetTransform().localRotation.eulerAngles.y;

            Vector3 pos = obj.GetSpawnInfo().GetPosition();
            vPointArray[0] = pos + VectorRotWithY(vCorner1, angle);
            vPointArray[1] = pos + VectorRotWithY(vCorner3, angle);
            vPointArray[2] = pos + VectorRotWithY(vCorner7, angle);
            vPointArray[3] = pos + VectorRotWithY(vCorner5, angle);

            vPointArray[4] = pos + VectorRotWithY(vCorner2, angle);
            vPointArray[5] = pos + VectorRotWithY(vCorner4, angle);
            vPointArray[6] = pos + VectorRotWithY(vCorner8, angle);
            vPointArray[7] = pos + VectorRotWithY(vCorner6, angle);
            return vPointArray[0];
        }

        /// <summary>
        /// Like GetStartPoint but centred on the transform's world position in all three axes and
        /// turned by the world Y angle. It also reparents the item under its group's transform and
        /// stores the previous parent in Parent, a side effect each of the six door and drawer
        /// animation methods triggers.
        /// </summary>
        public Vector3 GetStartPoints(Object3D obj, out Vector3[] vPointArray)
        {
            CupboardItem item = obj as CupboardItem;
            Group group = item.BelongGroup;
            Transform mainT = item.GetTransform();
            Transform parent = mainT.parent;
            item.Parent = parent;
            Transform groupT = group.GetTransform();
            mainT.SetParent(groupT);

            vPointArray = new Vector3[8];
            Vector3 size = obj.GetSpawnInfo().GetSize();
            Vector3 scale = obj.GetScale();
            size = new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z);

            float extsX = size.x * 0.5f;
            float extsZ = size.z * 0.5f;
            float extsY = size.y * 0.5f;
            Vector3 vCorner1 = new Vector3(extsX, extsY, extsZ);
            Vector3 vCorner2 = new Vector3(extsX, extsY, -extsZ);
            Vector3 vCorner3 = new Vector3(-extsX, extsY, extsZ);
            Vector3 vCorner4 = new Vector3(-extsX, extsY, -extsZ);

            Vector3 vCorner5 = new Vector3(extsX, -extsY, extsZ);
            Vector3 vCorner6 = new Vector3(extsX, -extsY, -extsZ);
            Vector3 vCorner7 = new Vector3(-extsX, -extsY, extsZ);
            Vector3 vCorner8 = new Vector3(-extsX, -extsY, -extsZ);

            float angle = obj.GetTransform().rotation.eulerAngles.y;

            Vector3 pos = obj.GetTransform().position;
            vPointArray[0] = pos + VectorRotWithY(vCorner1, angle);
            vPointArray[1] = pos + VectorRotWithY(vCorner3, angle);
            vPointArray[2] = pos + VectorRotWithY(vCorner7, angle);
            vPointArray[3] = pos + VectorRotWithY(vCorner5, angle);

            vPointArray[4] = pos + VectorRotWithY(vCorner2, angle);
            vPointArray[5] = pos + VectorRotWithY(vCorner4, angle);
            vPointArray[6] = pos + VectorRotWithY(vCorner8, angle);
            vPointArray[7] = pos + VectorRotWithY(vCorner6, angle);
            return vPointArray[0];
        }

        /// <summary>
        /// Corner set anchored at the transform's position as the top: x centred, z running from 0
        /// to the depth, y at or below the position, turned by the world Y angle. Index 0, the +x
        /// corner at full depth, is returned.
        /// </summary>
        public Vector3 GetTopPoints(Object3D obj, out Vector3[] vPointArray)
        {
            vPointArray = new Vector3[8];
            Vector3 size = obj.GetSpawnInfo().GetSize();
            Vector3 scale = obj.GetScale();
            size = new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z);

            float extsX = size.x * 0.5f;
            float extsZ = size.y * 0.5f;
            float extsY = size.z;
            Vector3 vCorner1 = new Vector3(extsX, 0, extsY);
            Vector3 vCorner2 = new Vector3(extsX, 0, 0);
            Vector3 vCorner3 = new Vector3(-extsX, 0, extsY);
            Vector3 vCorner4 = new Vector3(-extsX, 0, 0);

            Vector3 vCorner5 = new Vector3(extsX, -size.y, extsY);
            Vector3 vCorner6 = new Vector3(extsX, -size.y, 0);
            Vector3 vCorner7 = new Vector3(-extsX, -extsZ, extsY);
            Vector3 vCorner8 = new Vector3(-extsX, -extsZ, 0);

            float angle = obj.GetTransform().rotation.eulerAngles.y;

            Vector3 pos = obj.GetTransform().position;
            vPointArray[0] = pos + VectorRotWithY(vCorner1, angle);
            vPointArray[1] = pos + VectorRotWithY(vCorner3, angle);
            vPointArray[2] = pos + VectorRotWithY(vCorner7, angle);
            vPointArray[3] = pos + VectorRotWithY(vCorner5, angle);

            vPointArray[4] = pos + VectorRotWithY(vCorner2, angle);
            vPointArray[5] = pos + VectorRotWithY(vCorner4, angle);
            vPointArray[6] = pos + VectorRotWithY(vCorner8, angle);
            vPointArray[7] = pos + VectorRotWithY(vCorner6, angle);
            return vPointArray[0];
        }


        #region vector
        /// <summary>
        /// Rotates a point about the Y axis by an angle in degrees with a hand-built matrix. For
        /// example, (1, 0, 0) at 90 degrees becomes (0, 0, -1), the same result Quaternion.Euler(0,
        /// 90, 0) gives for that point.
        /// </summary>
        public static Vector3 VectorRotWithY(Vector3 origin, float angle)
        {
            Matrix4x4 rot_y = new Matrix4x4();
            rot_y.m00 = Mathf.Cos(angle * Mathf.PI / 180);
            rot_y.m02 = Mathf.Sin(angle * Mathf.PI / 180);

            rot_y.m11 = 1;
            rot_y.m33 = 1;
            rot_y.m20 = -Mathf.Sin(angle * Mathf.PI / 180);
            rot_y.m22 = Mathf.Cos(angle * Mathf.PI / 180);

            return rot_y.MultiplyPoint(origin);
        }

        #endregion

        /// <summary>
        /// Draws one measure line. A raycast against BSPCheckedLayers finds the wall: on a hit, a
        /// blue line joins the start to the hit point with red ticks at both ends and the main
        /// label shows the distance, otherwise that label is hidden. With a cupboard label given, a
        /// second raycast against DefaultCheckedLayers looks for a CupboardItem outside this group
        /// and draws a yellow line, offset by -vAdj, to it.
        /// </summary>
        private void DrawSideLine(Vector3 sPos, Vector3 rDir, Vector3 vAdj, GameObject ipMObj, GameObject ipSObj, CupboardItem mObj)
        {
            float angle = mObj.GetTransform().localRotation.eulerAngles.y;
            rDir = VectorRotWithY(rDir, angle);
            Ray ray = new Ray(sPos, sPos + rDir);
            HitResult res = new HitResult();
            HitCheck.HSRaycast(ray, out res, HitCheck.BSPCheckedLayers);

            if (res.HitPolyon != null)
            {
                Vector3 ePos = res.HitInfo.point;
                GLDraw.DrawThickLine3D(sPos, ePos, Color.blue, 32, 0.01f);
                Vector3 vTmpPos = sPos + vAdj;
                Vector3 vTmpEPos = sPos - vAdj;
                GLDraw.DrawThickLine3D(vTmpPos, vTmpEPos, Color.red, 32, 0.01f);

                vTmpPos = ePos + vAdj;
                vTmpEPos = ePos - vAdj;
                GLDraw.DrawThickLine3D(vTmpPos, vTmpEPos, Color.red, 32, 0.01f);

                SetDes(ipMObj, sPos, ePos);
            }
            else
            {
                ipMObj.SetActive(false);
            }

            // Without a cupboard label, as for the right-hand direction, the method ends after the
            // wall part.
            res = new HitResult();
            HitCheck.HSRaycast(ray, out res, HitCheck.DefaultCheckedLayers);
            //实现  家具距离的获取
            if (ipSObj != null) ipSObj.gameObject.SetActive(false);
            else return;
            if (res.HitObject3D as CupboardItem != null && !IsSelf(mObj, res.HitObject3D))
            {
                ipSObj.gameObject.SetActive(true);
                sPos = sPos - vAdj;
                Vector3 ePos = res.HitInfo.point - vAdj;
                GLDraw.DrawThickLine3D(sPos, ePos, Color.yellow, 32, 0.01f);
                Vector3 vTmpPos = sPos + vAdj;
                Vector3 vTmpEPos = sPos - vAdj;
                GLDraw.DrawThickLine3D(vTmpPos, vTmpEPos, Color.red, 32, 0.01f);

                vTmpPos = ePos + vAdj;
                vTmpEPos = ePos - vAdj;
                GLDraw.DrawThickLine3D(vTmpPos, vTmpEPos, Color.red, 32, 0.01f);

                SetDes(ipSObj, sPos, ePos);
            }
            else
            {
                ipSObj.SetActive(false);
            }

        }

        /// <summary>
        /// 是否射线射到自己
        /// </summary>
        /// <param name="mainObj"></param>
        /// <param name="hitObj"></param>
        /// <returns></returns>
        private bool IsSelf(CupboardItem mainObj, MinoLix.Game.Object3D hitObj)
        {
            // The hit counts as self when it is the group's main item, any of its sub items, or
            // one of its table boards or feet.
            var group = mainObj.BelongGroup;
            var hitCupItem = hitObj as CupboardItem;

            var listCheck = new List<CupboardItem>(group.SubItems);
            listCheck.Add(group.MainItem);
            listCheck.AddRange(group.GetTableBoards());
            listCheck.AddRange(group.GetTableFoots());

            return (hitObj != null && listCheck.Contains(hitCupItem));
        }

        /// <summary>
        /// Places a distance label at the screen position of the segment's midpoint and writes the
        /// length with two decimals into its text, placeholder and input text. The length is in
        /// scene units, not multiplied by UNIT_RATIO; for example, (0, 1, 0) to (2.5, 1, 0) reads
        /// 2.50. The label is hidden when the midpoint lies behind the camera or the segment has
        /// zero length.
        /// </summary>
        private void SetDes(GameObject ipObj, Vector3 sPos, Vector3 ePos)
        {
            ipObj.SetActive(true);
            Vector3 lCenter = (sPos + ePos) * 1f / 2;

            var v1 = Sington<CameraManager>.Instance().GetCamera().transform.position;
            var v2 = lCenter - v1;

            Vector3 vCameraDir = Sington<CameraManager>.Instance().GetCamera().transform.forward;

            if (Vector3.Dot(v2, vCameraDir) < 0 || CGMath.IsZeroVector(ePos - sPos))
            {
                ipObj.SetActive(false);
            }
            else
            {
                Transform tankTransform = ipObj.transform.Find("Panel");
                tankTransform.transform.position = Sington<CameraManager>.Instance().GetCamera().WorldToScreenPoint(lCenter);
                string dis = (ePos - sPos).magnitude.ToString("f2");
                tankTransform.Find("Text").transform.GetComponent<Text>().text = dis;
                tankTransform.Find("InputField").Find("Placeholder").transform.GetComponent<Text>().text = dis;
                tankTransform.Find("InputField").Find("Text").transform.GetComponent<Text>().text = dis;
            }
        }

        /// <summary>
        /// Moves the group so a measured distance becomes the typed one. The old distance is read
        /// back from the label's Text sibling; both numbers must parse and be non-negative, and the
        /// group must exist and not be animating. The main item moves by old minus new along the
        /// direction from its top corner to Camera.main.ScreenToWorldPoint of the label's panel, so
        /// typing 2.00 over 2.50 moves it 0.5. The labels are rebuilt afterwards in every case.
        /// </summary>
        private void OnSubmitClick(GameObject ipObj, string input)
        {
            float orgValue;
            float newValue;
            string dir = ((ipObj.transform.parent.Find("Text").transform.GetComponent<Text>().text).ToString());
            if (float.TryParse(input, out newValue) && newValue >= 0)
            {
                if (float.TryParse(dir, out orgValue) && orgValue >= 0)
                {
                    if (m_SelectedGroup != null && !m_SelectedGroup.IsGroupAnimating())
                    {

                        DoAction<GroupMoveAction>(() =>
                        {
                            Vector3 vCenter = Camera.main.ScreenToWorldPoint(ipObj.transform.parent.position);
                            Vector3[] vPoints;
                            Vector3 vStart = GetStartPoint(m_SelectedGroup.MainItem, out vPoints);
                            Vector3 vDir = (vCenter - vStart).normalized;
                            float fOffset = orgValue - newValue;
                            Vector3 vOffset = vDir * fOffset;
                            Vector3 vReally = m_SelectedGroup.MainItem.GetPosition() + vOffset;
                            m_SelectedGroup.MainItem.SetPosition(vReally);
                        });
                    }
                }
            }

            Debug.Log("onclicksubmit");

            ClearReloadDesInput();
        }

        /// <summary>
        /// Instantiates the label prefab from Resources, scaled to 0.03 and turned 90 degrees about
        /// x, and leaves it inactive until SetDes shows it.
        /// </summary>
        private GameObject Load3DInputText()
        {
            GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/SegmentDescribe"));
            obj.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
            obj.transform.localEulerAngles = new Vector3(90, 0, 0);
            obj.SetActive(false);

            return obj;
        }

        /// <summary>
        /// Destroys the ten labels and creates new ones straight away. Destroy takes effect at the
        /// end of the frame, and by then the fields already point at the new instances.
        /// </summary>
        public void ClearReloadDesInput()
        {
            GameObject.Destroy(m_lInputText3D);
            GameObject.Destroy(m_rInputText3D);
            GameObject.Destroy(m_uInputText3D);
            GameObject.Destroy(m_dInputText3D);
            GameObject.Destroy(m_bInputText3D);
            GameObject.Destroy(m_lcInputText3D);
            GameObject.Destroy(m_rcInputText3D);
            GameObject.Destroy(m_ucInputText3D);
            GameObject.Destroy(m_dcInputText3D);
            GameObject.Destroy(m_bcInputText3D);

            InitDesInput();
        }

        /// <summary>
        /// Creates the ten labels and routes each one's InputField end-edit event to OnSubmitClick
        /// with that field's GameObject, which OnSubmitClick uses to find the old distance text.
        /// </summary>
        private void InitDesInput()
        {
            m_lInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_lInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_rInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_rInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_uInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_uInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_dInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_dInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_bInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_bInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);

            m_lcInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_lcInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_rcInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_rcInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_ucInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_ucInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_dcInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_dcInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
            m_bcInputText3D = Load3DInputText();
            UIEventListener.AddInputOnEndEditWithObj(m_bcInputText3D.transform.Find("Panel").Find("InputField").gameObject, OnSubmitClick);
        }

        /// <summary>
        /// Marks door faces that already stand open. A door face whose forward has a dot product
        /// with its main item's forward of zero within a tolerance of 0.1 is entered as open; a
        /// door turned 90 degrees has a dot of 0 and qualifies, while a closed one with a dot of 1
        /// is left as it was.
        /// </summary>
        private void RefreshDoorFaceOpenState()
        {
            var groups = Sington<House>.Instance().GetAllGroup();
            foreach (var group in groups)
            {
                CupboardItem mainItem = group.MainItem;
                var subitems = group.SubItems;
                Vector3 vMainForwardDir = mainItem.GetRoot().transform.forward;
                foreach (var item in subitems)
                {
                    if (item.GetSpawnInfo().GetPlaceType() == PlaceType.FCL_DoorFace &&
                        CGMath.IsZeroFloat(Vector3.Dot(vMainForwardDir.normalized, item.GetRoot().transform.forward.normalized), 0.1f))
                    {
                        if (!m_CurModel.DoorfaceOpenStateMap.ContainsKey(item))
                        {
                            m_CurModel.DoorfaceOpenStateMap.Add(item, true);
                        }
                        else
                        {
                            m_CurModel.DoorfaceOpenStateMap[item] = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the selected item to the part that moves. A handle gives the CupboardItem of
        /// the MonoActor two levels up, or of its parent when the grandparent has none; a door face
        /// gives its parent's item when the parent has a MonoActor, else itself; a drawer gives
        /// itself; any other type gives null. Any exception, such as from having no selection, is
        /// logged and null returned.
        /// </summary>
        public CupboardItem GetAnimateCupboard()
        {
            CupboardItem cup = null;
            try
            {
                CupboardItem cupTemp = Sington<SelectionManager>.Instance().Selected0 as CupboardItem;
                if (PlaceType.FCL_Handle == cupTemp.GetSpawnInfo().GetPlaceType())
                {
                    var monoActor = cupTemp.GetTransform().parent.parent.GetComponent<MonoActor>();
                    if (monoActor != null)
                    {
                        if (monoActor.GetObject3D() is CupboardItem)
                        {
                            cup = monoActor.GetObject3D() as CupboardItem;
                        }
                    }
                    else
                    {
                        cup = cupTemp.GetTransform().parent.GetComponent<MonoActor>().GetObject3D() as CupboardItem;
                    }
                }
                else if (PlaceType.FCL_DoorFace == cupTemp.GetSpawnInfo().GetPlaceType())
                {
                    var monoActor = cupTemp.GetTransform().parent.GetComponent<MonoActor>();
                    if (monoActor != null)
                    {
                        cup = (monoActor.GetObject3D() as CupboardItem);
                    }
                    else
                    {
                        cup = cupTemp;
                    }
                }
                else if (PlaceType.FCL_Drawer == cupTemp.GetSpawnInfo().GetPlaceType())
                {
                    cup = cupTemp;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Can't Open! : " + e.Message);
            }
            return cup;
        }
        /// <summary>
        /// Opens the resolved part. For a door face, the sign of its offset from the main item
        /// along the main item's right axis picks the hinge: negative opens right, positive opens
        /// left, exactly zero does nothing. Anything else slides forward. The open state is set
        /// after the call, and each Open or Move method resolves the selection again itself.
        /// </summary>
        public void OpenDoor()
        {
            CupboardItem cup = GetAnimateCupboard();
            if (cup == null || cup.BelongGroup == null) return;
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (m_OpenState == null)
            {
                Debug.LogError("openfail");
                return;
            }
            if (cup != null)
            {
                if (PlaceType.FCL_DoorFace == cup.GetSpawnInfo().GetPlaceType())
                {
                    var group = cup.BelongGroup;

                    var cupPos = cup.GetPosition();
                    var mainPos = group.MainItem.GetPosition();
                    var mainTool = group.MainItem.GetTransform();



                    // For example, with the main item at x 0 and its right axis along +x, a door
                    // at x -0.3 gives a dot of -0.3 and opens right.
                    var dot = Vector3.Dot(cupPos - mainPos, mainTool.right);
                    if (dot < 0)
                    {
                        OpenRight();
                        SetOpenState(cup, true);
                    }
                    else if (dot > 0)
                    {
                        OpenLeft();
                        SetOpenState(cup, true);
                    }
                }
                else
                {
                    MoveForward();
                    SetOpenState(cup, true);
                }

            }
        }
        /// <summary>
        /// Adds or overwrites the open flag for the part in the model's map.
        /// </summary>
        void SetOpenState(CupboardItem cup, bool isOpen)
        {
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (!m_OpenState.ContainsKey(cup))
            {
                m_OpenState.Add(cup, isOpen);
            }
            else
            {
                m_OpenState[cup] = isOpen;
            }
        }
        /// <summary>
        /// Closes only a part recorded as open: a missing entry and a false entry each show a
        /// message instead. Door faces pick the side by the same right-axis test as OpenDoor; other
        /// parts slide back.
        /// </summary>
        public void CloseDoor()
        {
            CupboardItem cup = GetAnimateCupboard();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (cup == null || m_CurModel.DoorfaceOpenStateMap == null)
            {
                Debug.LogError("openfail");
                return;
            }

            if (!m_OpenState.ContainsKey(cup))
            {
                Sington<UIHelper>.Instance().LogMessage("未开启，无法关闭", MessageColor.Black);
                return;
            }
            if (m_OpenState.ContainsKey(cup) && m_OpenState[cup] == false)
            {
                Sington<UIHelper>.Instance().LogMessage("关闭失败，请点击正确位置", MessageColor.Black);
                return;
            }
            if (PlaceType.FCL_DoorFace == cup.GetSpawnInfo().GetPlaceType())
            {
                var group = cup.BelongGroup;

                var cupPos = cup.GetPosition();
                var mainPos = group.MainItem.GetPosition();
                var mainTool = group.MainItem.GetTransform();



                var dot = Vector3.Dot(cupPos - mainPos, mainTool.right);
                if (dot < 0)
                {
                    CloseRight();
                    SetOpenState(cup, false);
                }
                else if (dot > 0)
                {
                    CloseLeft();
                    SetOpenState(cup, false);
                }
            }
            else
            {
                MoveBack();
                SetOpenState(cup, false);
            }

        }
        /// <summary>
        /// Swings a door open to the left unless it is recorded as open. It reuses or adds a
        /// CupboardAnimation on the door, pivots on the centre of the +x face from GetStartPoints
        /// (the average of corners 0, 3, 4 and 7), and starts a 90-degree rotate tween and a
        /// matching curved tween about Vector3.up, both given 3 as their last argument. The move
        /// tween is created with a null transform and only tied to the door.
        /// </summary>
        void OpenLeft()
        {
            CupboardItem cup = GetAnimateCupboard();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (cup == null || m_OpenState == null)
            {
                Debug.LogError("openfail");
                return;
            }
            if (cup != null)
            {
                if (!m_OpenState.ContainsKey(cup) || m_OpenState[cup] == false)
                {
                    CupboardAnimation tween;
                    if (cup.GetTransform().GetComponent<CupboardAnimation>() == null)
                    {
                        tween = cup.GetTransform().gameObject.AddComponent<CupboardAnimation>();
                    }
                    else
                    {
                        tween = cup.GetTransform().GetComponent<CupboardAnimation>();
                    }
                    Vector3[] points;
                    GetStartPoints(cup, out points);
                    Vector3 vHandedCenter = ((points[0] + points[3]) * 0.5f + (points[4] + points[7]) * 0.5f) * 0.5f;
                    tween.rotateTween = new RotateTween(cup.GetTransform());
                    tween.rotateTween.cup = cup;
                    tween.rotateTween.Init(Vector3.up, 90, 3);
                    tween.rotateTween.Start();

                    tween.curvedTween = new CurvedTween(cup.GetTransform());
                    tween.curvedTween.cup = cup;
                    tween.curvedTween.Init(vHandedCenter, Vector3.up, 90, 3);
                    tween.curvedTween.Start();

                    tween.moveTween = new LinearMoveTween(null);
                    tween.moveTween.cup = cup;

                }

            }
        }

        /// <summary>
        /// Reverse of OpenLeft about Vector3.down on the same +x face pivot; it runs when the door
        /// is recorded as open or has no entry.
        /// </summary>
        void CloseLeft()
        {
            CupboardItem cup = GetAnimateCupboard();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (cup == null || m_OpenState == null)
            {
                Debug.LogError("openfail");
                return;
            }
            if (cup != null)
            {
                if (!m_OpenState.ContainsKey(cup) || m_OpenState[cup] == true)
                {
                    CupboardAnimation tween;
                    if (cup.GetTransform().GetComponent<CupboardAnimation>() == null)
                    {
                        tween = cup.GetTransform().gameObject.AddComponent<CupboardAnimation>();
                    }
                    else
                    {
                        tween = cup.GetTransform().GetComponent<CupboardAnimation>();
                    }

                    Vector3[] points;
                    GetStartPoints(cup, out points);
                    Vector3 vHandedCenter = ((points[0] + points[3]) * 0.5f + (points[4] + points[7]) * 0.5f) * 0.5f;
                    tween.rotateTween = new RotateTween(cup.GetTransform());
                    tween.rotateTween.cup = cup;
                    tween.rotateTween.Init(Vector3.down, 90, 3);
                    tween.rotateTween.Start();

                    tween.curvedTween = new CurvedTween(cup.GetTransform());
                    tween.curvedTween.cup = cup;
                    tween.curvedTween.Init(vHandedCenter, Vector3.down, 90, 3);
                    tween.curvedTween.Start();

                    tween.moveTween = new LinearMoveTween(null);
                    tween.moveTween.cup = cup;

                }
            }
        }

        /// <summary>
        /// Mirror of OpenLeft: the pivot is the centre of the -x face (corners 1, 2, 5 and 6) and
        /// the turn is about Vector3.down.
        /// </summary>
        void OpenRight()
        {
            CupboardItem cup = GetAnimateCupboard();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (cup == null || m_OpenState == null)
            {
                Debug.LogError("openfail");
                return;
            }
            if (cup != null)
            {
                if (!m_OpenState.ContainsKey(cup) || m_OpenState[cup] == false)
                {
                    CupboardAnimation tween;
                    if (cup.GetTransform().GetComponent<CupboardAnimation>() == null)
                    {
                        tween = cup.GetTransform().gameObject.AddComponent<CupboardAnimation>();
                    }
                    else
                    {
                        tween = cup.GetTransform().GetComponent<CupboardAnimation>();
                    }

                    Vector3[] points;
                    GetStartPoints(cup, out points);
                    Vector3 vHandedCenter = ((points[1] + points[2]) * 0.5f + (points[5] + points[6]) * 0.5f) * 0.5f;
                    tween.rotateTween = new RotateTween(cup.GetTransform());
                    tween.rotateTween.cup = cup;
                    tween.rotateTween.Init(Vector3.down, 90, 3);
                    tween.rotateTween.Start();

                    tween.curvedTween = new CurvedTween(cup.GetTransform());
                    tween.curvedTween.cup = cup;
                    tween.curvedTween.Init(vHandedCenter, Vector3.down, 90, 3);
                    tween.curvedTween.Start();

                    tween.moveTween = new LinearMoveTween(null);
                    tween.moveTween.cup = cup;

                }
            }
        }

        /// <summary>
        /// Reverse of OpenRight, turning about Vector3.up on the same -x face pivot.
        /// </summary>
        void CloseRight()
        {
            CupboardItem cup = GetAnimateCupboard();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (cup == null || m_OpenState == null)
            {
                Debug.LogError("openfail");
                return;
            }
            if (cup != null)
            {
                if (!m_OpenState.ContainsKey(cup) || m_OpenState[cup] == true)
                {
                    CupboardAnimation tween;
                    if (cup.GetTransform().GetComponent<CupboardAnimation>() == null)
                    {
                        tween = cup.GetTransform().gameObject.AddComponent<CupboardAnimation>();
                    }
                    else
                    {
                        tween = cup.GetTransform().GetComponent<CupboardAnimation>();
                    }

                    Vector3[] points;
                    GetStartPoints(cup, out points);
                    Vector3 vHandedCenter = ((points[1] + points[2]) * 0.5f + (points[5] + points[6]) * 0.5f) * 0.5f;
                    tween.rotateTween = new RotateTween(cup.GetTransform());
                    tween.rotateTween.cup = cup;
                    tween.rotateTween.Init(Vector3.up, 90, 3);
                    tween.rotateTween.Start();

                    tween.curvedTween = new CurvedTween(cup.GetTransform());
                    tween.curvedTween.cup = cup;
                    tween.curvedTween.Init(vHandedCenter, Vector3.up, 90, 3);
                    tween.curvedTween.Start();

                    tween.moveTween = new LinearMoveTween(null);
                    tween.moveTween.cup = cup;
                }
            }
        }

        /// <summary>
        /// Slides a drawer forward by its own depth. The target adds the local forward from
        /// TransformVector times scale.z times size.z; for an unrotated drawer at scale 1 with
        /// size.z 0.5 at z 2.0, the target z is 2.5. Rotate and curved tweens get null transforms,
        /// and GetStartPoints runs here too, reparenting the drawer under its group.
        /// </summary>
        void MoveForward()
        {
            CupboardItem cup = GetAnimateCupboard();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (cup == null || m_OpenState == null)
            {
                Debug.LogError("openfail");
                return;
            }
            if (cup != null)
            {
                if (!m_OpenState.ContainsKey(cup) || m_OpenState[cup] == false)
                {
                    CupboardAnimation tween;
                    if (cup.GetTransform().GetComponent<CupboardAnimation>() == null)
                    {
                        tween = cup.GetTransform().gameObject.AddComponent<CupboardAnimation>();
                    }
                    else
                    {
                        tween = cup.GetTransform().GetComponent<CupboardAnimation>();
                    }

                    Vector3[] points;
                    GetStartPoints(cup, out points);
                    Vector3 vCupPos = cup.GetPosition();
                    Vector3 vTargetPos = cup.GetTransform().TransformVector(Vector3.forward) * (cup.GetScale().z * cup.GetSpawnInfo().GetSize().z) + vCupPos;
                    tween.moveTween = new LinearMoveTween(cup.GetTransform());
                    tween.moveTween.Init(vTargetPos, 3);
                    tween.moveTween.cup = cup;
                    tween.moveTween.Start();

                    tween.rotateTween = new RotateTween(null);
                    tween.rotateTween.cup = cup;
                    tween.curvedTween = new CurvedTween(null);
                    tween.curvedTween.cup = cup;

                }
            }
        }

        /// <summary>
        /// Reverse of MoveForward along the negated forward direction; a part with no open-state
        /// entry gets a message instead.
        /// </summary>
        void MoveBack()
        {
            CupboardItem cup = GetAnimateCupboard();
            m_OpenState = m_CurModel.DoorfaceOpenStateMap;
            if (cup == null || m_OpenState == null)
            {
                Debug.LogError("openfail");
                return;
            }
            if (!m_OpenState.ContainsKey(cup))
            {
                Sington<UIHelper>.Instance().LogMessage("未开启，无法关闭", MessageColor.Black);
                return;
            }
            if (cup != null)
            {
                if (!m_OpenState.ContainsKey(cup) || m_OpenState[cup] == true)
                {
                    CupboardAnimation tween;
                    if (cup.GetTransform().GetComponent<CupboardAnimation>() == null)
                    {
                        tween = cup.GetTransform().gameObject.AddComponent<CupboardAnimation>();
                    }
                    else
                    {
                        tween = cup.GetTransform().GetComponent<CupboardAnimation>();
                    }

                    Vector3[] points;
                    GetStartPoints(cup, out points);
                    Vector3 vCupPos = cup.GetPosition();
                    Vector3 vTargetPos = -cup.GetTransform().TransformVector(Vector3.forward) * (cup.GetScale().z * cup.GetSpawnInfo().GetSize().z) + vCupPos;
                    tween.moveTween = new LinearMoveTween(cup.GetTransform());
                    tween.moveTween.cup = cup;
                    tween.moveTween.Init(vTargetPos, 3);
                    tween.moveTween.Start();

                    tween.rotateTween = new RotateTween(null);
                    tween.rotateTween.cup = cup;
                    tween.curvedTween = new CurvedTween(null);
                    tween.curvedTween.cup = cup;
                }
            }
        }

        #endregion


        #region CMD



        /// <summary>
        /// Console command that logs each group's name and whether it has a table board.
        /// </summary>
        [ConsoleAttribute]
        static public void All()
        {
            var list = Sington<House>.Instance().GetAllGroup();

            foreach (var var in list)
            {
                Debug.Log("child name==" + var.GetName() + " m_exitTB" + var.IsExistTableBoard);
            }
        }

        /// <summary>
        /// Console command that logs every cupboard item's name.
        /// </summary>
        [ConsoleAttribute]
        static public void AllCup()
        {
            var list = Sington<House>.Instance().GetAllCupboardItems();
            foreach (var var in list)
            {
                Debug.Log("child name==" + var.GetName());
            }
        }


        /// <summary>
        /// Console command that logs the table board names of each group whose list is not null.
        /// </summary>
        [ConsoleAttribute]
        static public void tabble()
        {
            var list = Sington<House>.Instance().GetAllGroup();
            foreach (var var in list)
            {
                if (var.GetTableBoards() != null)
                {
                    foreach (var gg in var.GetTableBoards())
                    {
                        Debug.Log("tableboard name ==" + gg.GetName());
                    }
                }
            }
        }
        #endregion

    }
}
