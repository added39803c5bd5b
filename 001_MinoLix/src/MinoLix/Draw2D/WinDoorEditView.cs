/*
 * Drives the side-panel editor for the door or window currently selected in the 2D drawing model.
 * InitData reads the selected item and its drag info, fills the type dropdown, and sets up rows
 * for width and height. Window types also get a ground-height row, and bay windows an outward-size
 * row; each row is a slider, a text field and plus/minus buttons. Slider callbacks write straight
 * into the item's scale or ground height, while typed values and button clicks are range-checked,
 * converted through DefaultProperty.UNIT_RATIO and applied by moving the slider inside an undoable
 * 2D action. While an action is open the view is unregistered as the item's observer; a
 * Draggable2DItemDragged notification rebuilds the rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.UIMgr;
using UnityEngine.UI;
using MinoLix.Actions;
using MinoLix.Game;
using HSFrameWork.Common;
using MinoLix.Game.WinDoor;
using MinoLix.Game.RightMenu;
using MinoLix.SidePanel;
using MinoLix.Tool;
using MinoLix.WebPage;
using MinoLix.Game.HouseManager;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Implements IObserver so the edited item can push events to OnNotify; m_EditWinDoor and
    /// m_DragWinDoorInfo describe the item being edited and are refreshed together by InitData.
    /// </summary>
    class WinDoorEditView : SidePanelViewPresenter,IObserver
    {
        #region 私有变量

        /// <summary>
        /// 旋转按钮父物体
        /// </summary>
        [SerializeField]
        private GameObject m_btnRotate;

        /// <summary>
        /// 类型编辑按钮
        /// </summary>
        [SerializeField]
        private Dropdown m_DropDown;

        /// <summary>
        /// 宽度增加1格
        /// </summary>
        [SerializeField]
        GameObject m_btnAddWidth;

        /// <summary>
        /// 宽度减少一格
        /// </summary>
        [SerializeField]
        GameObject m_btnMinusWidth;

        /// <summary>
        /// 宽度
        /// </summary>
        [SerializeField]
        GameObject m_txtWidth;

        /// <summary>
        /// 高度
        /// </summary>
        [SerializeField]
        GameObject m_txtHeight;
        /// <summary>
        /// 高度增加1格
        /// </summary>
        [SerializeField]
        GameObject m_btnAddHeight;

        /// <summary>
        /// 高度减小1格
        /// </summary>
        [SerializeField]
        GameObject m_btnMinusHeight;

        /// <summary>
        /// 编辑门窗，宽度
        /// </summary>
        [SerializeField]
        Slider m_sliderWidth;

        /// <summary>
        /// 编辑门窗，高度
        /// </summary>
        [SerializeField]
        Slider m_sliderHeight;

        /// <summary>
        /// 离地高度，增加一格
        /// </summary>
        [SerializeField]
        GameObject m_btnAddGroundHeight;

        /// <summary>
        /// 离地高度，减少一格
        /// </summary>
        [SerializeField]
        GameObject m_btnMinusGroundHeight;

        /// <summary>
        /// 离地高度
        /// </summary>
        [SerializeField]
        GameObject m_txtGroundHeight;

        /// <summary>
        /// 编辑门窗离地高度
        /// </summary>
        [SerializeField]
        Slider m_sliderGroundHeight;

        /// <summary>
        /// 外泄尺寸，增加一格
        /// </summary>
        [SerializeField]
        GameObject m_btnAddOutSize;

        /// <summary>
        /// 外泄尺寸，减少一格
        /// </summary>
        [SerializeField]
        GameObject m_btnMinusOutSize;

        /// <summary>
        /// 外泄尺寸
        /// </summary>
        [SerializeField]
        GameObject m_txtOutSize;

        /// <summary>
        /// 编辑门窗外泄尺寸
        /// </summary>
        [SerializeField]
        Slider m_sliderOutSize;

        /// <summary>
        /// 离地高度一栏
        /// </summary>
        [SerializeField]
        GameObject m_GroundHeightPanel;

        /// <summary>
        /// 外泄尺寸一栏
        /// </summary>
        [SerializeField]
        GameObject m_OutSizePanel;

        /// <summary>
        /// 当前编辑的门窗
        /// </summary>
        private WinDoorBase m_EditWinDoor;

        /// <summary>
        /// Drag info of m_EditWinDoor, or null when the selection is not a WinDoorBase; InitData
        /// uses this null check to decide between wiring the rows and clearing every listener.
        /// </summary>
        private Drag2DInfo m_DragWinDoorInfo;

        #endregion

        #region UI操作相关
        /// <summary>
        /// Each plus/minus button sends a fixed step of 0.01 in internal units to its handler,
        /// which routes it through the same checks as typed input.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnRotate).onClick = OnClickRotateBtn;
            UIEventListener.Get(m_btnAddWidth).onClick = (GameObject obj) => OnAddWidthBtn(0.01f);
            UIEventListener.Get(m_btnMinusWidth).onClick = (GameObject obj) => OnAddWidthBtn(-0.01f);
            UIEventListener.Get(m_btnAddHeight).onClick = (GameObject obj) => OnAddHeightBtn(0.01f);
            UIEventListener.Get(m_btnMinusHeight).onClick = (GameObject obj) => OnAddHeightBtn(-0.01f);
            UIEventListener.Get(m_btnAddGroundHeight).onClick = (GameObject obj) => OnAddGroundHeightBtn(0.01f);
            UIEventListener.Get(m_btnMinusGroundHeight).onClick = (GameObject obj) => OnAddGroundHeightBtn(-0.01f);
            UIEventListener.Get(m_btnAddOutSize).onClick = (GameObject obj) => OnAddOutSizeBtn(0.01f);
            UIEventListener.Get(m_btnMinusOutSize).onClick = (GameObject obj) => OnAddOutSizeBtn(-0.01f);
            // Pressing any slider opens a Draggable2DItemDragAction and releasing it calls
            // EndAction, so all value-change callbacks fired during one drag fall between a single
            // Begin and End.
            UIEventListener.Get(m_sliderWidth.gameObject).onDown = (GameObject obj) => BeginAction<Draggable2DItemDragAction>();
            UIEventListener.Get(m_sliderWidth.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderHeight.gameObject).onDown = (GameObject obj) => BeginAction<Draggable2DItemDragAction>();
            UIEventListener.Get(m_sliderHeight.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderOutSize.gameObject).onDown = (GameObject obj) => BeginAction<Draggable2DItemDragAction>();
            UIEventListener.Get(m_sliderOutSize.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sliderGroundHeight.gameObject).onDown = (GameObject obj) => BeginAction<Draggable2DItemDragAction>();
            UIEventListener.Get(m_sliderGroundHeight.gameObject).onUp = OnSliderButtonUp;
        }

        /// <summary>
        /// Closes the action opened on slider press and re-registers the view as observer.
        /// </summary>
        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        /// <summary>
        /// Stops observing the item so drag events no longer rebuild a hidden panel.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            if (m_EditWinDoor != null)
            {
                m_EditWinDoor.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Lazily caches the first child's RectTransform; OnLButtonDown and OnLButtonUp hit-test
        /// against the same cached transform.
        /// </summary>
        public override Vector2 GetSize()
        {
            if(m_objTransform == null)
            {
                m_objTransform = this.gameObject.transform.GetChild(0) as RectTransform;
            }
            return m_objTransform.sizeDelta;
        }

        /// <summary>
        /// Reports the press as handled only when it lands inside the panel rectangle.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delete removes the edited item and Escape hides the edit box; the key is never reported
        /// as consumed, since false is returned in every case.
        /// </summary>
        public override bool OnKeyUp(KeyCode key,PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                OnDelete(null);
            }
            else if (KeyCode.Escape == key)
            {
                Sington<UIHelper>.Instance().ShowWinDoorEditBox(false);
            }
            return false;
        }

        /// <summary>
        /// Order matters: InitEditWinDoor must run first because every later step reads
        /// m_EditWinDoor and m_DragWinDoorInfo, and the observer is added only after the rows are
        /// filled.
        /// </summary>
        public void InitData()
        {
            var model = m_Model.Cast<Draw2DModel>();
            if(model == null)
            {
                return;
            }
            InitEditWinDoor();
            if (m_DragWinDoorInfo != null)
            {
                InitType();
                InitUI();
                InitBase();
                m_EditWinDoor.AddObserver(this);
            }
            else
            {
                // Nothing editable is selected, so every field and slider handler is detached and
                // stale callbacks cannot write into an earlier item.
                ClearAllListener();
            }
        }

        private void ClearAllListener()
        {
            ClearGroundHeightUIListener();
            ClearHeightUIListener();
            ClearOutSizeUIListener();
            ClearWidthListener();
            ClearTypeUIListener();
        }

        /// <summary>
        /// The "as" cast yields null for a selection that is not a WinDoorBase, which makes the
        /// drag info null as well.
        /// </summary>
        private void InitEditWinDoor()
        {
            var model = m_Model.Cast<Draw2DModel>();
            m_EditWinDoor = (model.GetSelectedDragItem() as WinDoorBase);
            m_DragWinDoorInfo = m_EditWinDoor != null ? m_EditWinDoor.GetDragInfo() : null;
        }

        /// <summary>
        /// Types that fall to the default branch show neither the ground-height nor the out-size
        /// row; only BayWindow shows the out-size row.
        /// </summary>
        private void InitUI()
        {
            switch (m_DragWinDoorInfo.m_eType)
            {
                case DragType.NormalWindow:
                case DragType.FrenchWindow:
                    m_GroundHeightPanel.SetActive(true);
                    InitGroundHeight();
                    m_OutSizePanel.SetActive(false);
                    break;
                case DragType.BayWindow:
                    m_GroundHeightPanel.SetActive(true);
                    InitGroundHeight();
                    m_OutSizePanel.SetActive(true);
                    InitOutSize();
                    break;
                default:
                    m_GroundHeightPanel.SetActive(false);
                    m_OutSizePanel.SetActive(false);
                    break;
            }
        }

        private void InitBase()
        {
            if (m_DragWinDoorInfo == null)
            {
                return;
            }
            InitWidth();
            InitHeight();
        }

        /// <summary>
        /// Hover and selection are cleared in the model before the item is deleted and its delete
        /// action recorded, so the model no longer points at the removed item.
        /// </summary>
        private void OnDelete(GameObject obj)
        {
            if(m_EditWinDoor != null)
            {
                m_Model.Cast<Draw2DModel>().ClearHover();
                m_Model.Cast<Draw2DModel>().ResetSelectedDragItem();
                m_Model.Cast<Draw2DModel>().SetHoverDragItem(null);
                Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_EditWinDoor);
                Draggable2DItemDeleteAction.DoAction(m_EditWinDoor);
            }
        }

        /// <summary>
        /// The dropdown listener is removed while options and value are rebuilt and added back
        /// afterwards, so filling the list cannot start a type-change action.
        /// </summary>
        private void InitType()
        {
            if (m_DragWinDoorInfo == null)
            {
                return;
            }
            ClearTypeUIListener();
            InitTypeUI();
            AddTypeUIListener();
        }

        private void InitTypeUI()
        {
            // AddOptions appends, so without this clear the list would grow on every InitData
            // call.
            m_DropDown.ClearOptions();
            if (m_DragWinDoorInfo.IsDoor())
            {
                InitDoorTypeUI();
            }
            else if (m_DragWinDoorInfo.IsWindow())
            {
                InitWinTypeUI();
            }
        }

        /// <summary>
        /// Lists every DragType from SingleDoor up to, but not including, NormalWindow, so a type's
        /// dropdown index is its distance from SingleDoor; for example, the type two steps after
        /// SingleDoor sits at index 2.
        /// </summary>
        private void InitDoorTypeUI()
        {
            var title = GetTitle();
            Sington<SidePanelMgr>.Instance().Set2DSidePanelTitleName(this.GetType(), title);
            // Doors get a 92-high panel because they show no ground-height or out-size row.
            SetSize(new Vector2(230, 92));
            List<string> entries = new List<string>();
            int nSel = 0;
            for (DragType i = DragType.SingleDoor; i < DragType.NormalWindow; i++)
            {
                string strName = Drag2DInfo.GetWinDoorTypeName(i);
                entries.Add(strName);
                if (i == m_DragWinDoorInfo.m_eType)
                {
                    nSel = i - DragType.SingleDoor;
                }
            }
            m_DropDown.AddOptions(entries);
            m_DropDown.value = nSel;
            // IsRotatable sets the button first, but InitRotateBtn on the next line then sets it
            // again from the selected door type, so that result is what remains.
            m_btnRotate.SetActive(m_EditWinDoor.IsRotatable());
            InitRotateBtn(nSel, out _);
        }

        /// <summary>
        /// Lists every DragType from NormalWindow up to Max, so the dropdown index is the type
        /// minus NormalWindow. The panel is 162 high for a bay window, which has the extra out-size
        /// row, and 122 high otherwise.
        /// </summary>
        private void InitWinTypeUI()
        {
            var title = GetTitle();
            Sington<SidePanelMgr>.Instance().Set2DSidePanelTitleName(this.GetType(), title);
            if (m_DragWinDoorInfo.m_eType == DragType.BayWindow)
            {
                SetSize(new Vector2(230, 162));
            }
            else
            {
                SetSize(new Vector2(230, 122));
            }
            List<string> entries = new List<string>();
            int nSel = 0;
            for (DragType i = DragType.NormalWindow; i < DragType.Max; i++)
            {
                string strName = Drag2DInfo.GetWinDoorTypeName(i);
                entries.Add(strName);
                if (i == m_DragWinDoorInfo.m_eType)
                {
                    nSel = i - DragType.NormalWindow;
                }
            }
            m_DropDown.AddOptions(entries);
            m_DropDown.value = nSel;
            m_btnRotate.SetActive(false);
        }

        /// <summary>
        /// Any type not matched below keeps the generic "门窗" title.
        /// </summary>
        private string GetTitle()
        {
            string title = "门窗";
            switch (m_DragWinDoorInfo.m_eType)
            {
                case DragType.SingleDoor:
                    title = "单开门";
                    break;
                case DragType.DoubleDoor:
                    title = "双开门";
                    break;
                case DragType.MoveableDoor:
                    title = "移门";
                    break;
                case DragType.NormalWindow:
                    title = "普通窗";
                    break;
                case DragType.BayWindow:
                    title = "飘窗";
                    break;
                case DragType.FrenchWindow:
                    title = "落地窗";
                    break;
            }
            return title;
        }

        private void ClearTypeUIListener()
        {
            m_DropDown.onValueChanged.RemoveAllListeners();
        }

        private void AddTypeUIListener()
        {
            m_DropDown.onValueChanged.AddListener(OnSelectedType);
        }

        /// <summary>
        /// Turns the chosen index into a DragType, records the type change as one action that is
        /// begun and ended at once, then rebuilds the panel and refreshes the model list in the web
        /// view.
        /// </summary>
        private void OnSelectedType(int nIndex)
        {
            Sington<RightMenuImplement>.Instance().HideMenu();
            if (m_DragWinDoorInfo != null)
            {
                DragType eNewType;
                InitRotateBtn(nIndex, out eNewType);
                BeginWinDoorTypeChangeAction(eNewType);
                EndAction();
                UpdateUIOnTypeChanged();
            }
        }

        /// <summary>
        /// Public entry that repeats the full InitData refresh and then updates the replacement
        /// list for the new type.
        /// </summary>
        public void UpdateUIOnTypeChanged()
        {
            InitData();
            UpdateWinDoorModelReplaceList();
        }

        private void UpdateWinDoorModelReplaceList()
        {
            Sington<UIController>.Instance().GetView<WindoorWebView>().ShowWindoorList();
        }

        /// <summary>
        /// Wraps QuickRotate in a drag action so the rotation is recorded for undo.
        /// </summary>
        private void OnClickRotateBtn(GameObject obj)
        {
            if (m_EditWinDoor != null)
            {
                DoAction<Draggable2DItemDragAction>(() => m_EditWinDoor.QuickRotate());
            }
        }

        /// <summary>
        /// Adds the dropdown index to the first type of the item's group; for example, index 0
        /// gives SingleDoor for a door and NormalWindow for a window. Only doors touch the rotate
        /// button: it is hidden for MoveableDoor and shown for the other door types.
        /// </summary>
        private void InitRotateBtn(int nIndex, out DragType eNewType)
        {
            eNewType = DragType.Max;
            if (m_DragWinDoorInfo.IsDoor())
            {
                eNewType = DragType.SingleDoor + nIndex;
                if (eNewType != DragType.MoveableDoor)
                {
                    m_btnRotate.SetActive(true);
                }
                else
                {
                    m_btnRotate.SetActive(false);
                }
            }
            else
            {
                eNewType = DragType.NormalWindow + nIndex;
            }
        }

        /// <summary>
        /// The slider holds the x scale, and width equals size.x times scale. The maximum comes
        /// from the nearest neighbour on the same wall and from the ends of the segment the item
        /// belongs to. If the item already overlaps another, the slider is disabled and the method
        /// returns before the listeners are re-added.
        /// </summary>
        private void InitWidth()
        {
            ClearWidthListener();
            if (m_EditWinDoor == null)
            {
                return;
            }
            //重置为可用状态
            m_sliderWidth.interactable = true;
            var spawnInfo = m_EditWinDoor.GetSpawnInfo();
            //在墙上的几何体，scale与fSize为绝对值
            float fAbsScaleWidth = spawnInfo.GetScale().x;
            float fSizeWidth = spawnInfo.GetSize().x;
            //size最小为单位1的一半
            float fMinSize = fSizeWidth * 0.5f;
            // Current width along the wall; half of it on each side of the origin gives the item's
            // start and end points below.
            float fWidth = fSizeWidth * fAbsScaleWidth;
            float fHalfWidth = fWidth * 0.5f;
            Vector2 vWinDoorOriginPos = m_DragWinDoorInfo.GetvPos();
            //确定门窗范围
            float fRightLen = 0;
            Wall wall = m_EditWinDoor.GetOwner<Wall>();
            Vector2 wallDir = wall.GetSegment().GetDir();
            Vector2 halfNewWidthVec = wallDir * fHalfWidth;
            var doorStartPos = vWinDoorOriginPos - halfNewWidthVec;
            var doorEndPos = vWinDoorOriginPos + halfNewWidthVec;
            // Upper limit used when the wall holds no other door or window.
            float fMaxSliderValue = 100;
            List<WinDoorBase> winDoors = wall.GetOwner<Floor>().GetWinDoors(wall);
            for (int i = 0; i < winDoors.Count; ++i)
            {
                if(winDoors[i] == m_EditWinDoor)
                {
                    continue;
                }
                //判断当前门窗可滑动的左右距离
                Drag2DInfo dragInfo = winDoors[i].GetDragInfo();
                float fCurrWinDoorWidth = dragInfo.GetWidth();
                Vector2 halfCurrWidthVec = wallDir * fCurrWinDoorWidth * 0.5f;
                Vector2 vCurWinDoorOri = dragInfo.GetvPos();
                Vector2 currWinDoorStartPos = vCurWinDoorOri - halfCurrWidthVec;
                Vector2 currWinDoorEndPos = vCurWinDoorOri + halfCurrWidthVec;
                float fCrossPos = 0.0f;
                // On overlap no safe growth limit can be found, so only the width text is shown.
                if (CGMath.SegmentOverlapTest(doorStartPos, doorEndPos, currWinDoorStartPos, currWinDoorEndPos, out fCrossPos))
                {
                    m_sliderWidth.interactable = false;
                    m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(fWidth));
                    return;
                }
                // Distance from this item's centre to the neighbour's nearer end. Dividing it by
                // half of size.x gives the scale at which the half-width reaches that end; for
                // example, size.x 1.0 and a distance of 0.8 give a cap of 1.6.
                fRightLen = Mathf.Min((currWinDoorStartPos-vWinDoorOriginPos).magnitude, (currWinDoorEndPos - vWinDoorOriginPos).magnitude);
                // Neighbours closer than half of size.x are left out of the cap.
                if (fRightLen - fMinSize > 0.0001f)
                {
                    fMaxSliderValue = Mathf.Min(fMaxSliderValue, fRightLen / fMinSize);
                }
            }
            //WinDoor表现拉伸限制
            float fMaxSliderValueByScale = 0.101f;
            var bayStartPos = m_EditWinDoor.GetBelongStart();
            var bayEndPos = m_EditWinDoor.GetBelongEnd();
            fRightLen = Mathf.Min(Vector2.Distance(bayStartPos, vWinDoorOriginPos), Vector2.Distance(bayEndPos, vWinDoorOriginPos));
            fMaxSliderValueByScale = Mathf.Max(fRightLen / fMinSize, fMaxSliderValueByScale);
            // The slider maximum is the tighter of the neighbour cap and the segment cap.
            m_sliderWidth.maxValue = Mathf.Min(fMaxSliderValue, fMaxSliderValueByScale);
            // 根据门窗缩放确定滚动条的值及门窗的宽度
            m_sliderWidth.value = Math.Abs(fAbsScaleWidth);
            //按照正常比例计算宽度
            m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(fWidth));
            AddWidthUIListener();
        }

        /// <summary>
        /// Keeps the sign of the existing x scale and sets only its magnitude; for example, an old
        /// scale of -1.2 and a slider value of 1.5 give -1.5.
        /// </summary>
        private void OnSliderWidthValueChange(float fValue)
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            //设置W字段缩放比例
            var oldScale = m_EditWinDoor.GetScale();
            oldScale.x = (oldScale.x >= 0  ? 1 : -1) * fValue;
            m_EditWinDoor.SetScale(oldScale);
            //改变尺寸
            float fNewWidth = m_EditWinDoor.GetSpawnInfo().GetSize().x * fValue;
            m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(fNewWidth));
        }

        /// <summary>
        /// Builds the stepped width in display units, so the step goes through the same range check
        /// as typed text.
        /// </summary>
        private void OnAddWidthBtn(float fDelta)
        {
            var strValue = ((m_EditWinDoor.GetSpawnInfo().GetSize().x * m_EditWinDoor.GetAbsScale().x + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnEndSetWidth(strValue);
        }

        /// <summary>
        /// Typed values are in display units, internal value times UNIT_RATIO. The valid range is
        /// the slider's min and max times size.x times UNIT_RATIO, compared on absolute values. A
        /// valid entry becomes a scale, for example entry / UNIT_RATIO / 0.8 when size.x is 0.8,
        /// and is set on the slider inside a drag action. That triggers OnSliderWidthValueChange,
        /// which applies the scale. Rejected or unparsable text is replaced by the current width.
        /// </summary>
        private void OnEndSetWidth(string strValue)
        {
            if(m_EditWinDoor == null)
            {
                return;
            }
            var fSizeX = m_EditWinDoor.GetSpawnInfo().GetSize().x;
            float fNewValue = 0;
            if (float.TryParse(strValue.ToString(), out fNewValue))
            {
                //控制输入范围
                if(Mathf.Abs(fNewValue) > m_sliderWidth.maxValue*fSizeX * DefaultProperty.UNIT_RATIO ||
                    Mathf.Abs(fNewValue) < m_sliderWidth.minValue*fSizeX * DefaultProperty.UNIT_RATIO)
                {
                    var oldValue = fSizeX * m_EditWinDoor.GetSpawnInfo().GetScale().x;
                    m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(oldValue));
                    return;
                }
                DoAction<Draggable2DItemDragAction>(() => m_sliderWidth.value = Mathf.Abs(fNewValue / DefaultProperty.UNIT_RATIO / fSizeX));
                return;
            }
            var value = fSizeX * m_EditWinDoor.GetSpawnInfo().GetScale().x;
            m_txtWidth.GetComponent<EmInputField>().SetText(Math.Abs(value));
        }

        /// <summary>
        /// Passing null detaches the input and slider handlers.
        /// </summary>
        private void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, null);
        }

        private void AddWidthUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnEndSetWidth);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, OnSliderWidthValueChange);
        }

        /// <summary>
        /// The maximum height scale keeps the top within the wall; for example, wall 2.8, ground
        /// height 0.9 and size.y 1.0 give a maximum of 1.9.
        /// </summary>
        private void InitHeight()
        {
            ClearHeightUIListener();
            if (m_EditWinDoor == null)
            {
                return;
            }
            var spawnInfo = m_EditWinDoor.GetSpawnInfo();
            var wall = m_EditWinDoor.GetOwner<Wall>();
            var fSizeHeight = spawnInfo.GetSize().y;
            float fScaleHeight = spawnInfo.GetScale().y;
            var fMaxValue = (wall.GetHeight() - m_DragWinDoorInfo.GetBaseHeight()) / fSizeHeight;
            m_sliderHeight.maxValue = fMaxValue;
            m_sliderHeight.value = fScaleHeight;

            // The displayed height is capped at the wall height even if the scale would exceed it.
            float unitCeiling = fSizeHeight * fScaleHeight;
            if (unitCeiling > wall.GetHeight())
            {
                unitCeiling = wall.GetHeight();
            }
            m_txtHeight.GetComponent<EmInputField>().SetText(unitCeiling);
            AddHeightUIListener();
        }

        private void ClearHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, null);
        }

        private void AddHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, OnEndSetHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, OnSliderHeightValueChange);
        }

        /// <summary>
        /// Sets the y scale directly, without the sign handling used for width. When the
        /// ground-height row is visible, its slider maximum becomes the wall height minus the new
        /// height, so the two rows together never exceed the wall.
        /// </summary>
        private void OnSliderHeightValueChange(float fValue)
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            var spawnInfo = m_EditWinDoor.GetSpawnInfo();
            //设置Y字段
            var oldScale = m_EditWinDoor.GetScale();
            oldScale.y = fValue;
            m_EditWinDoor.SetScale(oldScale);
            var fAbsScaleHeight = spawnInfo.GetSize().y * fValue;
            m_txtHeight.GetComponent<EmInputField>().SetText(fAbsScaleHeight);
            //如果是飘窗联动离地高度的滑动杆
            if (m_sliderGroundHeight.gameObject.activeInHierarchy)
            {
                var wall = m_EditWinDoor.GetOwner<Wall>();
                var groundHeightMaxValue = wall.GetHeight() - fAbsScaleHeight;
                m_sliderGroundHeight.maxValue = groundHeightMaxValue;
            }
        }

        /// <summary>
        /// Steps the current height in display units and routes it through OnEndSetHeight for range
        /// checking.
        /// </summary>
        private void OnAddHeightBtn(float fDelta)
        {
            var strValue = ((m_EditWinDoor.GetSpawnInfo().GetSize().y * m_EditWinDoor.GetSpawnInfo().GetScale().y + fDelta)* DefaultProperty.UNIT_RATIO).ToString();
            OnEndSetHeight(strValue);
        }

        /// <summary>
        /// Same scheme as OnEndSetWidth but on signed values: the range is the slider bounds times
        /// size.y times UNIT_RATIO, and a valid entry becomes a y scale set on the slider inside a
        /// drag action.
        /// </summary>
        private void OnEndSetHeight(string strValue)
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            var fSizeY = m_EditWinDoor.GetSpawnInfo().GetSize().y;
            float fNewValue = 0;
            if (float.TryParse(strValue.ToString(), out fNewValue))
            {
                //控制输入范围
                if (fNewValue > m_sliderHeight.maxValue * fSizeY * DefaultProperty.UNIT_RATIO ||
                    fNewValue < m_sliderHeight.minValue * fSizeY * DefaultProperty.UNIT_RATIO)
                {
                    var oldValue = fSizeY * m_EditWinDoor.GetSpawnInfo().GetScale().y;
                    m_txtHeight.GetComponent<EmInputField>().SetText(oldValue);
                    return;
                }
                DoAction<Draggable2DItemDragAction>(() => m_sliderHeight.value = fNewValue / DefaultProperty.UNIT_RATIO / fSizeY);
                return;
            }
            var value = fSizeY * m_EditWinDoor.GetSpawnInfo().GetScale().y;
            m_txtHeight.GetComponent<EmInputField>().SetText(value);
        }

        /// <summary>
        /// This slider holds the ground height itself rather than a scale. Its maximum is the wall
        /// height minus the current height; for example, 2.8 minus 1.5 leaves 1.3.
        /// </summary>
        private void InitGroundHeight()
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            ClearGroundHeightUIListener();
            var spawnInfo = m_EditWinDoor.GetSpawnInfo();
            //最大高度为墙高-门窗高度
            var fMaxValue = m_EditWinDoor.GetOwner<Wall>().GetHeight() - spawnInfo.GetSize().y * spawnInfo.GetScale().y;
            m_sliderGroundHeight.maxValue = fMaxValue;
            var fWinDoorGroundHeight = m_DragWinDoorInfo.GetBaseHeight();
            m_sliderGroundHeight.value = fWinDoorGroundHeight;
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(fWinDoorGroundHeight);
            AddGroundHeightUIListener();
        }

        private void ClearGroundHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, null);
        }

        private void AddGroundHeightUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnEndSetGroundHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, OnSliderGroundHeightValueChange);
        }

        /// <summary>
        /// Applies the ground height, then caps the height slider at (wall height - ground height)
        /// / size.y, mirroring InitHeight.
        /// </summary>
        private void OnSliderGroundHeightValueChange(float fValue)
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            m_EditWinDoor.SetGroundHeight(fValue);
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(fValue);

            var spawnInfo = m_EditWinDoor.GetSpawnInfo();
            var wall = m_EditWinDoor.GetOwner<Wall>();
            var fSizeHeight = spawnInfo.GetSize().y;

            var fMaxValue = (wall.GetHeight() - fValue) / fSizeHeight;
            m_sliderHeight.maxValue = fMaxValue;
        }

        /// <summary>
        /// Unlike the other steppers this adds the delta straight to the slider; a Unity Slider
        /// clamps the value to its min and max.
        /// </summary>
        private void OnAddGroundHeightBtn(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() =>  m_sliderGroundHeight.value += fDelta);
        }

        /// <summary>
        /// The range is the slider bounds times UNIT_RATIO, with no size factor because the slider
        /// value is already a height; rejected or unparsable text is replaced by the stored ground
        /// height.
        /// </summary>
        private void OnEndSetGroundHeight(string strValue)
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            float fNewValue = 0;
            if (float.TryParse(strValue.ToString(), out fNewValue))
            {
                //控制输入范围
                if (fNewValue > m_sliderGroundHeight.maxValue * DefaultProperty.UNIT_RATIO ||
                    fNewValue < m_sliderGroundHeight.minValue * DefaultProperty.UNIT_RATIO)
                {
                    m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_DragWinDoorInfo.GetBaseHeight());
                    return;
                }
                DoAction<Draggable2DItemDragAction>(() => m_sliderGroundHeight.value = fNewValue / DefaultProperty.UNIT_RATIO);
                return;
            }
            m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_DragWinDoorInfo.GetBaseHeight());
        }

        /// <summary>
        /// The slider holds the z scale over a fixed range of 0.5 to 2, while the text shows depth
        /// minus wall thickness; for example, size.z 0.6, scale 1.0 and a wall of 0.24 show 0.36.
        /// </summary>
        private void InitOutSize()
        {
            if(m_EditWinDoor == null)
            {
                return;
            }
            ClearOutSizeUIListener();
            var spawnInfo = m_EditWinDoor.GetSpawnInfo();
            var fAbsScaleOutSize = spawnInfo.GetSize().z * spawnInfo.GetScale().z;
            //外泄尺寸等于Size.z*Scale.z-墙厚
            var fWallThick = m_EditWinDoor.GetOwner<Wall>().GetThickness();
            var fHaveThickOutSize = fAbsScaleOutSize - fWallThick;
            //默认滑动杆范围
            m_sliderOutSize.minValue = 0.5f;
            m_sliderOutSize.maxValue = 2f;
            m_sliderOutSize.value = spawnInfo.GetScale().z;
            m_txtOutSize.GetComponent<EmInputField>().SetText(fHaveThickOutSize);
            AddOutSizeUIListener();
        }

        private void ClearOutSizeUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtOutSize, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderOutSize.gameObject, null);
        }

        private void AddOutSizeUIListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtOutSize, OnEndSetOutSize);
            UIEventListener.AddSliderOnValueChanged(m_sliderOutSize.gameObject, OnSliderOutSizeValueChange);
        }

        /// <summary>
        /// Applies the z scale and recomputes the displayed out size as size.z times scale minus
        /// wall thickness.
        /// </summary>
        private void OnSliderOutSizeValueChange(float fValue)
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            //设置Z字段
            var oldScale = m_EditWinDoor.GetScale();
            oldScale.z = fValue;
            m_EditWinDoor.SetScale(oldScale);
            var fAbsScaleOutSize = m_EditWinDoor.GetSpawnInfo().GetSize().z * fValue;
            //外泄尺寸等于Size.z*Scale.z-墙厚
            var fWallThick = m_EditWinDoor.GetOwner<Wall>().GetThickness();
            var fHaveThickOutSize = fAbsScaleOutSize - fWallThick;
            m_txtOutSize.GetComponent<EmInputField>().SetText(fHaveThickOutSize);
        }

        /// <summary>
        /// Steps the current out size in display units and routes it through OnEndSetOutSize for
        /// range checking.
        /// </summary>
        private void OnAddOutSizeBtn(float fDelta)
        {
            var fSizeZ = m_EditWinDoor.GetSpawnInfo().GetSize().z;
            var fScaleZ = m_EditWinDoor.GetSpawnInfo().GetScale().z;
            var fWallThick = m_EditWinDoor.GetOwner<Wall>().GetThickness();
            var strValue = ((fSizeZ * fScaleZ - fWallThick + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
            OnEndSetOutSize(strValue);
        }

        /// <summary>
        /// Slider bounds are mapped to out-size bounds through size.z times scale minus thickness;
        /// for example, size.z 0.6, thickness 0.24 and a maximum of 2 allow up to 0.96 in internal
        /// units. A valid entry is inverted back to scale = (value / UNIT_RATIO + thickness) /
        /// size.z; anything else restores the current out size.
        /// </summary>
        private void OnEndSetOutSize(string strValue)
        {
            if (m_EditWinDoor == null)
            {
                return;
            }
            var fSizeZ = m_EditWinDoor.GetSpawnInfo().GetSize().z;
            var fWallThick = m_EditWinDoor.GetOwner<Wall>().GetThickness();
            var fMaxValue = (m_sliderOutSize.maxValue * fSizeZ - fWallThick)*DefaultProperty.UNIT_RATIO;
            var fMinValue = (m_sliderOutSize.minValue * fSizeZ - fWallThick) * DefaultProperty.UNIT_RATIO;
            float fNewValue = 0;
            if (float.TryParse(strValue.ToString(), out fNewValue) && fNewValue <= fMaxValue && fNewValue >= fMinValue)
            {
                //控制输入范围
                DoAction<Draggable2DItemDragAction>(() => m_sliderOutSize.value = ((fNewValue/ DefaultProperty.UNIT_RATIO + fWallThick) / fSizeZ));
                return;
            }
            var oldValue = fSizeZ * m_EditWinDoor.GetSpawnInfo().GetScale().z - fWallThick;
            m_txtOutSize.GetComponent<EmInputField>().SetText(oldValue);
        }

        #endregion

        #region Action
        /// <summary>
        /// Runs a change between BeginAction and EndAction so it is recorded as one action and the
        /// view is unregistered as observer while it runs.
        /// </summary>
        private void DoAction<T>(Action action) where T : ActionBase,new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        /// <summary>
        /// Every call must be followed by EndAction, which re-adds the observer and closes the
        /// action.
        /// </summary>
        private void BeginAction<T>() where T : ActionBase, new()
        {
            m_EditWinDoor.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_EditWinDoor);
        }

        /// <summary>
        /// Passes Draw2DView's UpdateUndoRedo as the completion callback, then registers the view
        /// as observer again.
        /// </summary>
        private void EndAction()
        {
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_EditWinDoor.AddObserver(this);
        }
        
        /// <summary>
        /// Opens a type-change action without closing it; OnSelectedType calls EndAction
        /// immediately afterwards.
        /// </summary>
        private void BeginWinDoorTypeChangeAction(DragType type)
        {
            m_EditWinDoor.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<WinDoorTypeChangeAction>(m_EditWinDoor, type);
        }

        #endregion

        #region 观察者
        /// <summary>
        /// Only Draggable2DItemDragged is handled: a move along the wall changes neighbour
        /// distances and limits, so the panel rows and width and height are rebuilt, while the type
        /// dropdown is left as it is.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            if(e.GetType() == typeof(Draggable2DItemDragged))
            {
                InitUI();
                InitBase();
            }
        }
        #endregion
    }
}
