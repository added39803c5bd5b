/*
 * Drives a side panel that edits the selected rail: width and height as scale factors on its spawn
 * size, its ground height, and the height of the wall above it. InitData takes the rail from the
 * Draw2DModel selection. Each Init method unbinds its slider and text handlers, seeds slider
 * bounds and value from the rail, then rebinds them, so seeding never writes back to the rail.
 * Every edit from a button, slider drag or typed value runs inside an undoable action that also
 * detaches the panel as the rail's observer. Outside those actions, rail notifications re-run the
 * Init methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;
using MinoLix.Actions;

namespace MinoLix.Draw2D
{
    class RailEditView : SidePanelViewPresenter, IObserver
    {
        //===========宽度============
        [SerializeField]
        private Slider m_sliderWidth;               //宽度滑动条
        [SerializeField]
        private GameObject m_btnAddWidth;           //宽度增加按钮
        [SerializeField]
        private GameObject m_btnMinusWidth;         //宽度减按钮
        [SerializeField]
        private GameObject m_txtWidth;              //宽度输入

        //===========高度============
        [SerializeField]
        private Slider m_sliderHeight;
        [SerializeField]
        private GameObject m_btnAddHeight;
        [SerializeField]
        private GameObject m_btnMinusHeight;
        [SerializeField]
        private GameObject m_txtHeight;

        //===========地垫高度============
        [SerializeField]
        private Slider m_sliderGroundHeight;
        [SerializeField]
        private GameObject m_btnAddGroundHeight;
        [SerializeField]
        private GameObject m_btnMinusGroundHeight;
        [SerializeField]
        private GameObject m_txtGroundHeight;

        //===========墙体高度============
        [SerializeField]
        private Slider m_sliderWallHeight;
        [SerializeField]
        private GameObject m_btnAddWallHeight;
        [SerializeField]
        private GameObject m_btnMinusWallHeight;
        [SerializeField]
        private GameObject m_txtWallHeight;

        /// <summary>
        /// Rail under edit, taken from the model's selection by InitData; stays null when the
        /// selected item is not a Rail.
        /// </summary>
        private Rail m_Rail = null;
        /// <summary>
        /// Drag info of m_Rail, supplying its 2D position and its base (ground) height; null
        /// whenever m_Rail is null.
        /// </summary>
        private Drag2DInfo m_DragRailInfo = null;

        protected override void PostInit()
        {
            base.PostInit();

            // Each button click is one undoable step. Width, height and wall height move by 0.02
            // per click and ground height by 0.01, all in slider units: a scale factor for width
            // and height, an absolute value for ground and wall height.
            UIEventListener.Get(m_btnAddWidth).onClick = delegate (GameObject obj)
            {
                OnAddWidthBtn(0.02f);
            };
            UIEventListener.Get(m_btnMinusWidth).onClick = delegate (GameObject obj)
            {
                OnAddWidthBtn(-0.02f);
            };

            UIEventListener.Get(m_btnAddHeight).onClick = delegate (GameObject obj)
            {
                OnAddHeightBtn(0.02f);
            };
            UIEventListener.Get(m_btnMinusHeight).onClick = delegate (GameObject obj)
            {
                OnAddHeightBtn(-0.02f);
            };

            UIEventListener.Get(m_btnAddGroundHeight).onClick = delegate (GameObject obj)
            {
                OnAddGroundHeightBtn(0.01f);
            };
            UIEventListener.Get(m_btnMinusGroundHeight).onClick = delegate (GameObject obj)
            {
                OnAddGroundHeightBtn(-0.01f);
            };

            UIEventListener.Get(m_btnAddWallHeight).onClick = delegate (GameObject obj)
            {
                OnAddWallHeightBtn(0.02f);
            };
            UIEventListener.Get(m_btnMinusWallHeight).onClick = delegate (GameObject obj)
            {
                OnAddWallHeightBtn(-0.02f);
            };

            // Pressing a slider opens an action and releasing it closes it, so a whole drag
            // becomes one undo step and the panel stops observing the rail meanwhile. The wall
            // height slider uses RailWallHeightChangeAction instead of the drag action.
            UIEventListener.Get(m_sliderWidth.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_sliderWidth.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_sliderHeight.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_sliderHeight.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_sliderGroundHeight.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<Draggable2DItemDragAction>();
            };
            UIEventListener.Get(m_sliderGroundHeight.gameObject).onUp = OnSliderButtonUp;

            UIEventListener.Get(m_sliderWallHeight.gameObject).onDown = delegate (GameObject obj)
            {
                BeginAction<RailWallHeightChangeAction>();
            };
            UIEventListener.Get(m_sliderWallHeight.gameObject).onUp = OnSliderButtonUp;
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        public void InitData()
        {
            //本窗体属于有操作对象的数据是唯一的，不然应该再建一个对象传过来
            Draw2DModel model = m_Model.Cast<Draw2DModel>();
            if (model == null)
            {
                return;
            }

            // The as cast yields null for any selected item that is not a Rail, which leads to
            // ClearAllListener below.
            m_Rail = model.GetSelectedDragItem() as Rail;
            m_DragRailInfo = m_Rail == null ? null : m_Rail.GetDragInfo();

            // Width is seeded first, then wall height, height and ground height; the observer is
            // attached only after all sliders are seeded.
            if (m_DragRailInfo != null)
            {
                //===========宽度============
                InitWidth();            //初始化数值

                //===========墙体高度============
                InitWallHeight();

                //===========高度============
                InitHeight();

                //===========地垫高度============
                InitGroundHeight();

                m_Rail.AddObserver(this);
            }
            else
            {
                // With no rail, the slider and text handlers are all unbound, so edits in the
                // panel reach no handler.
                ClearAllListener();
            }
        }

        /// <summary>
        /// Passing null to the UIEventListener helpers unbinds the end-edit and value-changed
        /// handlers of each text and slider pair.
        /// </summary>
        private void ClearAllListener()
        {
            ClearWidthListener();
            ClearHeightListener();
            ClearGroundHeightListener();
            ClearWallHeightListener();
        }

        private void ClearWidthListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWidth, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, null);
        }

        private void ClearHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, null);
        }

        private void ClearGroundHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, null);
        }

        private void ClearWallHeightListener()
        {
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallHeight.gameObject, null);
        }

        /// <summary>
        /// Rebinding is the last step of each Init method, after the slider value has been seeded.
        /// </summary>
        private void AddWidthListener()
        {
            //绑定监听
            UIEventListener.AddInputOnEndEdit(m_txtWidth, OnEndSetWidth);
            UIEventListener.AddSliderOnValueChanged(m_sliderWidth.gameObject, OnSliderWidthValueChange);
        }

        private void AddHeightListener()
        {
            //绑定监听
            UIEventListener.AddInputOnEndEdit(m_txtHeight, OnEndSetHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderHeight.gameObject, OnSliderHeightValueChange);
        }

        private void AddGroundHeightListener()
        {
            //绑定监听
            UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnEndSetGroundHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderGroundHeight.gameObject, OnSliderGroundHeightValueChange);
        }

        private void AddWallHeightListener()
        {
            //绑定监听
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, OnEndSetWallHeight);
            UIEventListener.AddSliderOnValueChanged(m_sliderWallHeight.gameObject, OnSliderWallHeightValueChange);
        }

        /// <summary>
        /// Reports the click as handled when it lands inside this panel so it is not passed on; the
        /// button-up handler below does the same.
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
        /// Delete removes the rail and Escape hides the panel; false is returned in every case,
        /// leaving the key unconsumed.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                OnDelete(null);
            }
            else if (KeyCode.Escape == key)
            {
                Sington<UIHelper>.Instance().ShowRailEditBox(false); 
            }

            return false;
        }

        /// <summary>
        /// Stops observing the rail once hidden, pairing with the AddObserver in InitData.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            if (m_Rail != null)
            {
                m_Rail.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Clears hover and selection in the model before the rail goes away, then deletes it
        /// through WinDoorOperation and runs Draggable2DItemDeleteAction on it.
        /// </summary>
        private void OnDelete(GameObject obj)
        {
            if (null == m_Rail)
            {
                return;
            }

            m_Model.Cast<Draw2DModel>().ClearHover();
            m_Model.Cast<Draw2DModel>().ResetSelectedDragItem();
            m_Model.Cast<Draw2DModel>().SetHoverDragItem(null);

            Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_Rail);
            //依赖
            Draggable2DItemDeleteAction.DoAction(m_Rail);
        }


        //===========================宽度============================
        private void InitWidth()
        {
            // Handlers are unbound first so that assigning minValue, maxValue and value below does
            // not fire OnSliderWidthValueChange and rescale the rail.
            ClearWidthListener();
            m_sliderWidth.interactable = true;

            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();
            // The slider works in scale units, where 1 means the spawn size. fRailMaxSizeX is the
            // current real width (size times scale). fRailHalfSizeX is half the unscaled size and
            // turns a centre-to-obstacle distance into a scale.
            float fOriginWidthScale = spawnInfo.GetScale().x;
            float fRailSizeX = spawnInfo.GetSize().x;
            float fRailHalfSizeX = fRailSizeX * 0.5f;
            float fRailMaxSizeX = fRailSizeX * fOriginWidthScale;
            float fRailMaxHalfSizeX = fRailMaxSizeX * 0.5f;

            Vector2 v2PosRail = m_DragRailInfo.GetvPos();
            float fDistance = 0.0f;
            Wall belongWall = m_Rail.GetOwner<Wall>();
            Vector2 v2WallDir = belongWall.GetSegment().GetDir();

            // Current extent of the rail along its wall, centred on its 2D position.
            Vector2 v2RailMinPos = v2PosRail - v2WallDir * fRailMaxHalfSizeX;
            Vector2 v2RailMaxPos = v2PosRail + v2WallDir * fRailMaxHalfSizeX;

            // Upper scale bound from windows and doors on the same wall; 100 stands when none of
            // them constrains it.
            float minMaxValue = 100.0f;
            
            List<MinoLix.Game.WinDoor.WinDoorBase> lstWinDoor = belongWall.GetOwner<Floor>().GetWinDoors(belongWall);
            // For each window or door on the wall, an overlap with the rail's span disables the
            // width slider and returns without rebinding handlers. Width text and slider then stay
            // inert until the next Init.
            for (int i = 0; i < lstWinDoor.Count; i++)
            {
                Drag2DInfo dragInfo = lstWinDoor[i].GetDragInfo();
                Vector2 v2WinDoorHalfSize = v2WallDir * dragInfo.GetWidth() * 0.5f;
                Vector2 v2WinDoorMinPos = dragInfo.GetvPos() - v2WinDoorHalfSize;
                Vector2 v2WinDoorMaxPos = dragInfo.GetvPos() + v2WinDoorHalfSize;
                float fResult = 0.0f;
                if (CGMath.SegmentOverlapTest(v2RailMinPos, v2RailMaxPos, v2WinDoorMinPos, v2WinDoorMaxPos, out fResult))
                {
                    m_sliderWidth.interactable = false;
                    m_txtWidth.GetComponent<EmInputField>().SetText(fRailMaxSizeX);
                    return;
                }

                // Otherwise the item's nearest end caps the scale, so the rail, growing
                // symmetrically about its centre, can reach it but not pass it. With size 1.0
                // (half 0.5) and the nearest end 1.2 away, the cap is 1.2 / 0.5 = 2.4. Items no
                // farther than the unscaled half width add no cap.
                fDistance = Mathf.Min((v2WinDoorMinPos - v2PosRail).magnitude, (v2WinDoorMaxPos - v2PosRail).magnitude);
                if (fDistance - fRailHalfSizeX > 0.0001f)
                {
                    minMaxValue = Mathf.Min(minMaxValue, fDistance / fRailHalfSizeX);
                }
            }

            // The wall's two ends cap the scale the same way; if the nearer end is not beyond the
            // unscaled half width, the cap falls back to 0.101.
            float fMinWidthScale = 0.101f;
            Vector2 v2WallStartPos = m_Rail.GetBelongStart();
            Vector2 v2WallEndPos = m_Rail.GetBelongEnd();

            fDistance = Mathf.Min((v2WallStartPos - v2PosRail).magnitude, (v2WallEndPos - v2PosRail).magnitude);
            if (fDistance - fRailHalfSizeX > 0.0001f)
            {
                fMinWidthScale = fDistance / fRailHalfSizeX;
            }

            // The lower bound is MIN_RAIL_WIDTH less a 0.0001 tolerance in real width, turned into
            // scale units by dividing by the size.
            float fMin = DefaultProperty.MIN_RAIL_WIDTH - 0.0001f/fRailSizeX;

            // The maximum is the tighter of the window/door cap and the wall-end cap.
            m_sliderWidth.maxValue = Mathf.Min(minMaxValue, fMinWidthScale);
            m_sliderWidth.minValue = fMin;
            m_sliderWidth.value = fOriginWidthScale;
            m_txtWidth.GetComponent<EmInputField>().SetText(fRailMaxSizeX);

            AddWidthListener();
        }

        /// <summary>
        /// Applies the slider value as the x scale, keeping the other axes, and echoes the
        /// resulting real width into the text field.
        /// </summary>
        private void OnSliderWidthValueChange(float fValue)
        {
            Vector3 spawnScale = m_Rail.GetSpawnInfo().GetScale();
            spawnScale.x = fValue;
            m_Rail.SetScale(spawnScale);

            float v = m_Rail.GetSpawnInfo().GetSize().x * fValue;
            m_txtWidth.GetComponent<EmInputField>().SetText(v);
        }

        private void OnAddWidthBtn(float fDelta)
        {
            // Moving the slider inside DoAction fires OnSliderWidthValueChange, so the change is
            // applied and recorded as one undo step; the Unity slider clamps the value to its
            // bounds.
            DoAction<Draggable2DItemDragAction>(() => { m_sliderWidth.value += fDelta; });
        }

        /// <summary>
        /// Typed values are checked against the slider bounds times size times
        /// DefaultProperty.UNIT_RATIO, so input is read as real width multiplied by UNIT_RATIO.
        /// Unparsable or out-of-range input only restores the current width in the text field.
        /// </summary>
        private void OnEndSetWidth(string strValue)
        {
            float fSizeX = m_Rail.GetSpawnInfo().GetSize().x;
            float fNewValue = 0.0f;
            bool bRes = float.TryParse(strValue, out fNewValue);

            if (!bRes || fNewValue > m_sliderWidth.maxValue * fSizeX * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_sliderWidth.minValue * fSizeX * DefaultProperty.UNIT_RATIO)
            {
                float fRealWidth = fSizeX * m_Rail.GetSpawnInfo().GetScale().x;
                m_txtWidth.GetComponent<EmInputField>().SetText(fRealWidth);
                return;
            }

            // Converts back to a scale and sets the slider, which applies it through the
            // value-changed handler.
            DoAction<Draggable2DItemDragAction>(() => { m_sliderWidth.value = fNewValue / fSizeX / DefaultProperty.UNIT_RATIO; });
        }

        //===========================高度============================

        private void InitHeight()
        {
            ClearHeightListener();

            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();
            float fRailSizeY = spawnInfo.GetSize().y;
            float fOriginHeightScale = spawnInfo.GetScale().y;
            // Largest height scale that keeps the rail top at or under the wall height above it.
            // With that height 2.0, base height 0.2 and size 0.6, the maximum is (2.0 - 0.2) / 0.6
            // = 3.0. The minimum is fixed at half the spawn height.
            float fMaxRailH = (m_Rail.GetUpWallHeight() - m_DragRailInfo.GetBaseHeight()) / fRailSizeY;

            m_sliderHeight.maxValue = fMaxRailH;
            m_sliderHeight.minValue = 0.5f;
            m_sliderHeight.value = fOriginHeightScale;
            float fRealRailH = fRailSizeY * fOriginHeightScale;

            m_txtHeight.GetComponent<EmInputField>().SetText(fRealRailH);
            AddHeightListener();
        }

        private void OnSliderHeightValueChange(float fValue)
        {
            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();
            Vector3 spawnScale = spawnInfo.GetScale();
            spawnScale.y = fValue;
            m_Rail.SetScale(spawnScale);

            float v = spawnInfo.GetSize().y * fValue;
            m_txtHeight.GetComponent<EmInputField>().SetText(v);

            // Rail height feeds both the wall height minimum and the ground height maximum, so
            // those bounds are recomputed after each change.
            AdjustWallHeightLimit();
            AdjustGroundHeightLimit();
        }

        private void OnAddHeightBtn(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => { m_sliderHeight.value += fDelta; });
        }

        /// <summary>
        /// Same parse, range check and restore as OnEndSetWidth, on the y axis.
        /// </summary>
        private void OnEndSetHeight(string strValue)
        {
            float fSizeY = m_Rail.GetSpawnInfo().GetSize().y;
            float fNewValue = 0.0f;
            bool bRes = float.TryParse(strValue, out fNewValue);

            if (!bRes || fNewValue > m_sliderHeight.maxValue * fSizeY * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_sliderHeight.minValue * fSizeY * DefaultProperty.UNIT_RATIO)
            {
                float fRealRailH = fSizeY * m_Rail.GetSpawnInfo().GetScale().y;
                m_txtHeight.GetComponent<EmInputField>().SetText(fRealRailH);
                return;
            }

            DoAction<Draggable2DItemDragAction>(() => { m_sliderHeight.value = fNewValue / fSizeY / DefaultProperty.UNIT_RATIO; });
        }

        //===========================地垫高度============================


        private void InitGroundHeight()
        {
            ClearGroundHeightListener();

            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();

            // Ground height may rise only until the scaled rail top reaches the wall height above
            // it; the slider minimum is not set here.
            float fGroundMax = m_Rail.GetUpWallHeight() - spawnInfo.GetSize().y * spawnInfo.GetScale().y;
            m_sliderGroundHeight.maxValue = fGroundMax;
            float fOriginalGroundHeight = m_DragRailInfo.GetBaseHeight();
            m_sliderGroundHeight.value = fOriginalGroundHeight;

            m_txtGroundHeight.GetComponent<EmInputField>().SetText(fOriginalGroundHeight);
            AddGroundHeightListener();
        }

        private void OnSliderGroundHeightValueChange(float fValue)
        {
            m_Rail.SetGroundHeight(fValue);

            m_txtGroundHeight.GetComponent<EmInputField>().SetText(fValue);

            // Raising the rail moves its top, so the wall height minimum and the height scale
            // maximum are recomputed.
            AdjustWallHeightLimit();
            AdjustHeightLimit();
        }

        private void OnAddGroundHeightBtn(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => { m_sliderGroundHeight.value += fDelta; });
        }

        /// <summary>
        /// Ground height is absolute, so only UNIT_RATIO converts between text and slider; bad
        /// input restores the base height from the drag info.
        /// </summary>
        private void OnEndSetGroundHeight(string strValue)
        {
            float fNewValue = 0.0f;
            bool bRes = float.TryParse(strValue, out fNewValue);

            if (!bRes || fNewValue > m_sliderGroundHeight.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_sliderGroundHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_DragRailInfo.GetBaseHeight());
                return;
            }

            DoAction<Draggable2DItemDragAction>(() => { m_sliderGroundHeight.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        //===========================墙体高度============================
        private void InitWallHeight()
        {
            ClearWallHeightListener();

            Wall belongWall = m_Rail.GetOwner<Wall>();
            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();

            // The upper bound keeps the wall height above the rail 0.1 below the height of the
            // owning wall.
            float fMaxWallHeight = belongWall.GetHeight() - 0.1f;

            m_sliderWallHeight.maxValue = fMaxWallHeight;

            //获取最小值
            float fWallHeight = Mathf.Min(m_DragRailInfo.GetBaseHeight()
                + spawnInfo.GetSize().y * spawnInfo.GetScale().y + 0.1f, 0.5f);
            // Mathf.Min caps the rail-top-plus-0.1 minimum at 0.5. Base 0.2 and real height 0.6
            // give 0.9, so the minimum becomes 0.5.
            m_sliderWallHeight.minValue = fWallHeight;

            float fOriginalWallHeight = m_Rail.GetUpWallHeight();
            m_sliderWallHeight.value = fOriginalWallHeight;

            m_txtWallHeight.GetComponent<EmInputField>().SetText(fOriginalWallHeight);
            AddWallHeightListener();
        }

        /// <summary>
        /// Stores the new height on the rail, echoes it, and recomputes the ground height and
        /// height scale maxima that depend on it.
        /// </summary>
        private void OnSliderWallHeightValueChange(float fValue)
        {
            m_Rail.SetUpWallHeight(fValue);

            m_txtWallHeight.GetComponent<EmInputField>().SetText(fValue);
            AdjustGroundHeightLimit();
            AdjustHeightLimit();
        }

        /// <summary>
        /// Wall height steps use RailWallHeightChangeAction rather than the drag action used by the
        /// other fields.
        /// </summary>
        private void OnAddWallHeightBtn(float fDelta)
        {
            DoAction<RailWallHeightChangeAction>(() => { m_sliderWallHeight.value += fDelta; });
        }

        /// <summary>
        /// Bad or out-of-range input restores the rail's current wall height in the text field.
        /// </summary>
        private void OnEndSetWallHeight(string strValue)
        {
            float fNewValue = 0.0f;
            bool bRes = float.TryParse(strValue, out fNewValue);

            if (!bRes || fNewValue > m_sliderWallHeight.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < m_sliderWallHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtWallHeight.GetComponent<EmInputField>().SetText(m_Rail.GetUpWallHeight());
                return;
            }

            DoAction<RailWallHeightChangeAction>(() => { m_sliderWallHeight.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        //动态调整输入范围
        private void AdjustWallHeightLimit()
        {
            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();
            // Same formula as InitWallHeight, so the minimum never exceeds 0.5.
            float fWallHeight = Mathf.Min(m_DragRailInfo.GetBaseHeight()
                + spawnInfo.GetScale().y * spawnInfo.GetSize().y + 0.1f, 0.5f);
            m_sliderWallHeight.minValue = fWallHeight;
        }

        private void AdjustGroundHeightLimit()
        {
            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();
            float fGroundMax = m_Rail.GetUpWallHeight() - spawnInfo.GetScale().y * spawnInfo.GetSize().y;
            // Results under 0.0001 are clamped to 0 so the maximum never goes negative.
            if (fGroundMax < 0.0001f)
            {
                fGroundMax = 0.0f;
            }

            m_sliderGroundHeight.maxValue = fGroundMax;
        }

        private void AdjustHeightLimit()
        {
            SpawnInfo spawnInfo = m_Rail.GetSpawnInfo();
            float fMaxRailH = (m_Rail.GetUpWallHeight() - m_DragRailInfo.GetBaseHeight()) / spawnInfo.GetSize().y;

            // Same formula as InitHeight; results under 0.0001 are clamped to 0.
            if (fMaxRailH < 0.0001f)
            {
                fMaxRailH = 0.0f;
            }

            m_sliderHeight.maxValue = fMaxRailH;
        }

        /// <summary>
        /// Runs a change as one undoable action; the callback must leave the rail in its final
        /// state before EndAction closes it.
        /// </summary>
        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        private void BeginAction<T>() where T : ActionBase, new()
        {
            // The observer is removed first so the rail's own notifications during the action do
            // not reach OnNotify and rebuild slider bounds and values mid-edit.
            m_Rail.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_Rail);
        }

        private void EndAction()
        {
            // Closing the action refreshes the undo/redo state of Draw2DView; the panel then
            // resumes observing the rail.
            ActionManager.Get(ActionType.AMT_2D).End(() => { Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo(); });
            m_Rail.AddObserver(this);
        }

        /// <summary>
        /// Notifications arriving outside the panel's own actions reseed the sliders. A drag moves
        /// the rail along its wall, so width bounds are rebuilt as well, while a wall height change
        /// refreshes only the three height fields.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            Type type = e.GetType();
            if (type == typeof(Draggable2DItemDragged))
            {
                InitWidth();
                InitWallHeight();
                InitHeight();
                InitGroundHeight();
            }
            else if (type == typeof(RailWallHeightChanged))
            {
                InitWallHeight();
                InitHeight();
                InitGroundHeight();
            }
        }
    }
}
