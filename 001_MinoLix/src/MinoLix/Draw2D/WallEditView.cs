/*
 * Drives the side panel that edits the selected 2D wall's length, thickness, height, main/short
 * type and straight or curved shape. ResetData binds the panel to the model's selected wall, fills
 * the controls and starts observing that wall, and OnNotify refreshes the matching controls when
 * the wall reports a change. Programmatic writes to slider values fire their value-changed
 * handlers, so every refresh runs between ClearListener and AddListener. Button, slider-drag and
 * text edits are wrapped in undo steps. BeginAction stops observing the wall and EndAction starts
 * again, so the panel's own edits do not bounce back through OnNotify. Curved walls are described
 * by an arc angle in degrees, which UpdateCirclePoint turns into a circle center and control point
 * and SilderAngleValue turns back.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.OM;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.Actions;
using MinoLix.DescribeMgr;
using MinoLix.HUD;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Also registered as an observer of the selected wall, from InitData until OnHide or the start
    /// of an undo step.
    /// </summary>
    class WallEditView : SidePanelViewPresenter, IObserver
    {
        public GameObject m_btnAddWallLength;
        public GameObject m_btnSubWallLength;
        public GameObject m_btnAddWallThickness;
        public GameObject m_btnSubWallThickness;
        public GameObject m_btnAddWallHeight;
        public GameObject m_btnSubWallHeight;

        public GameObject m_tglMainWall;
        public GameObject m_tglShortWall;
        public GameObject m_sldrWallThickness;
        public GameObject m_sldrWallHeight;
        public GameObject m_sldrWallLength;
        public GameObject m_txtWallLength;
        public Text m_textLableLength;
        public Text m_textLableMillimeter;
        public Text m_textShowTextLength;
        public Image m_imgSliderLength;
        public GameObject m_txtWallThickness;
        public GameObject m_txtWallHeight;
        public Toggle m_NormalWall;
        public Toggle m_CurverWall;
        public GameObject m_CurverCtrlPanel;
        public Slider m_CurverCtrlSlider;
        public InputField m_CurverCtrlInput;
        public GameObject m_btnAddRadius;
        public GameObject m_btnSubRadius;

        /// <summary>
        /// The used and unused colors share the same RGB; the unused variants only lower the alpha,
        /// so controls for a wall whose length is locked look dimmed.
        /// </summary>
        Color32 colUsedText = new Color32(0x33, 0x33, 0x33, 0xff);
        Color32 colUnUsedText = new Color32(0x33, 0x33, 0x33, 0x4c);
        Color32 colUsedImage = new Color32(0xfb, 0xcf, 0x84, 0xff);
        Color32 colUnUsedImage = new Color32(0xfb, 0xcf, 0x84, 0x8d);
        /// <summary>
        /// Set only by ResetData. It is null when the model has no selected wall or the wall has no
        /// segment, and every edit handler checks for that.
        /// </summary>
        private Wall m_SelectedWall;

        public Wall SeledtedWall
        {
            get { return m_SelectedWall; }
        }

        /// <summary>
        /// The anchored position at init becomes the model's target position, so ApplyModelChanged
        /// tweens relative to where the panel was laid out. Plus and minus buttons step length,
        /// thickness and height by 0.01 in slider units and the arc angle by 1 degree. Each
        /// slider's onDown opens an undo step and onUp closes it, so a whole drag, with its many
        /// value-changed callbacks, becomes one undo entry. The curve slider instead uses its own
        /// down and up handlers.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            m_Model.Cast<Draw2DModel>().ViewTargetPos = m_objTransform.anchoredPosition;

            UIEventListener.Get(m_btnAddWallLength).onClick = delegate (GameObject obj) { OnAddWallLength(0.01f); };
            UIEventListener.Get(m_btnSubWallLength).onClick = delegate (GameObject obj) { OnAddWallLength(-0.01f); };
            UIEventListener.Get(m_btnAddWallThickness).onClick = delegate (GameObject obj) { OnAddWallThickness(0.01f); };
            UIEventListener.Get(m_btnSubWallThickness).onClick = delegate (GameObject obj) { OnAddWallThickness(-0.01f); };
            UIEventListener.Get(m_btnAddWallHeight).onClick = delegate (GameObject obj) { OnAddWallHeight(0.01f); };
            UIEventListener.Get(m_btnSubWallHeight).onClick = delegate (GameObject obj) { OnAddWallHeight(-0.01f); };
            UIEventListener.Get(m_btnAddRadius).onClick = delegate (GameObject obj) { OnAddWallCurverAngle(1f); };
            UIEventListener.Get(m_btnSubRadius).onClick = delegate (GameObject obj) { OnAddWallCurverAngle(-1f); };
            UIEventListener.Get(m_tglMainWall).onClick = OnSetMainWall;
            UIEventListener.Get(m_tglShortWall).onClick = OnSetShortWall;
            UIEventListener.Get(m_sldrWallLength).onDown = delegate (GameObject obj) { BeginAction<FloorBaseStructureChangeAction>(); };
            UIEventListener.Get(m_sldrWallLength).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sldrWallThickness).onDown = delegate (GameObject obj) { BeginAction<WallThicknessChangeAction>(); };
            UIEventListener.Get(m_sldrWallThickness).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_sldrWallHeight).onDown = delegate (GameObject obj) { BeginAction<WallHeightChangeAction>(); };
            UIEventListener.Get(m_sldrWallHeight).onUp = OnSliderButtonUp;
            m_NormalWall.onValueChanged.AddListener(OnClickNormalWall);
            m_CurverWall.onValueChanged.AddListener(OnClickCurverWall);
            UIEventListener.Get(m_CurverCtrlSlider.gameObject).onDown = OnDownCurverCtrlSlider;
            UIEventListener.Get(m_CurverCtrlSlider.gameObject).onUp = OnUpCurverCtrlSlider;
            // The arc angle is limited to 30 to 300 degrees.
            m_CurverCtrlSlider.minValue = 30f;
            m_CurverCtrlSlider.maxValue = 300f;
        }

        /// <summary>
        /// Requires m_SelectedWall to be set and to have a segment, because UpdateWallStructType
        /// reads its struct type.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            UpdateWallStructType();
        }

        protected override void OnHide()
        {
            // Only the observer link is dropped; m_SelectedWall is kept.
            base.OnHide();
            if (m_SelectedWall != null)
            {
                m_SelectedWall.RemoveObserver(this);
            }
        }

        public override void ApplyModelChanged()
        {
            base.ApplyModelChanged();
            Draw2DModel draw2DModel = m_Model.Cast<Draw2DModel>();
            // The flag is cleared before the tween starts, so each position change triggers only
            // one one-second move.
            if (draw2DModel.PositionChanged)
            {
                draw2DModel.PositionChanged = false;
                UITweenPos.MoveTo(m_objTransform.gameObject, draw2DModel.ViewTargetPos, 1f, null);
            }
        }

		public void ResetData()
		{
            // Listeners are cleared first so that the slider and text writes in InitData do not
            // run the change handlers against the wall. When there is no usable selection, the
            // method returns with listeners still cleared, so the controls stay inert until a
            // later ResetData.
            ClearListener();
			Draw2DModel model = m_Model.Cast<Draw2DModel>();
            Wall selectWall = model.GetSelectedWall();
            Segment seg = selectWall != null ? selectWall.GetSegment() : null;
            if (seg == null)
			{
				m_SelectedWall = null;
				return;
			}
			m_SelectedWall = selectWall;

            InitData();
            AddListener();
		}

        /// <summary>
        /// Rebinds the same four sliders and four inputs that AddListener binds, using null
        /// handlers. It must run before any code writes slider values that should not reach the
        /// wall.
        /// </summary>
        private void ClearListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_sldrWallLength, null);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallThickness, null);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallHeight, null);
            UIEventListener.AddSliderOnValueChanged(m_CurverCtrlSlider.gameObject, null);

            UIEventListener.AddInputOnEndEdit(m_txtWallLength, null);
            UIEventListener.AddInputOnEndEdit(m_txtWallThickness, null);
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, null);
            UIEventListener.AddInputOnEndEdit(m_CurverCtrlInput.gameObject, null);
        }

        /// <summary>
        /// Value-changed handlers apply a slider value straight to the wall. End-edit handlers
        /// parse typed text and then set the slider, which in turn runs the value-changed handler.
        /// </summary>
        private void AddListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_sldrWallLength, OnWallLengthChanged);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallThickness, OnWallThicknessChanged);
            UIEventListener.AddSliderOnValueChanged(m_sldrWallHeight, OnWallHeightChanged);
            UIEventListener.AddSliderOnValueChanged(m_CurverCtrlSlider.gameObject, OnWallCurverAngleChanged);

            UIEventListener.AddInputOnEndEdit(m_txtWallLength, OnSetNewWallLength);
            UIEventListener.AddInputOnEndEdit(m_txtWallThickness, OnSetNewWallThickness);
            UIEventListener.AddInputOnEndEdit(m_txtWallHeight, OnSetNewWallHeight);
            UIEventListener.AddInputOnEndEdit(m_CurverCtrlInput.gameObject, OnSetCircleCurverAngle);

        }

        /// <summary>
        /// Used by the button and text handlers: setting slider.value inside the action fires the
        /// value-changed handler bound by AddListener. That handler changes the wall while the undo
        /// step is open, so the change is recorded in that step.
        /// </summary>
        void DoAction<T>(System.Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }
        /// <summary>
        /// Stops observing the wall for the duration of an undo step. Otherwise each change the
        /// step makes would reach OnNotify, which clears and rebuilds the listeners and rewrites
        /// the sliders while they are being dragged. FloorBaseStructureChangeAction records the
        /// floor; every other step records the selected wall.
        /// </summary>
        void BeginAction<T>() where T : ActionBase, new()
        {
            m_SelectedWall.RemoveObserver(this);
            var curfloor = Sington<House>.Instance().GetCurrentFloor();
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(typeof(T) == typeof(FloorBaseStructureChangeAction) ? (object)(curfloor as Floor) : m_SelectedWall);
        }
        /// <summary>
        /// UpdateUndoRedo on the 2D view is passed as the end callback. Observing resumes only
        /// after the step has closed.
        /// </summary>
        void EndAction()
        {
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_SelectedWall.AddObserver(this);
        }

        /// <summary>
        /// Closes the step that the slider's onDown opened with BeginAction. Both calls must pair,
        /// or the wall stays unobserved.
        /// </summary>
        void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        /// <summary>
        /// Returning true when the press lands inside the panel's rect marks the click as consumed
        /// by the panel.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always returns false, even after handling Delete or Escape.
        /// </summary>
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                OnDelete(null);
            }
            else if (KeyCode.Escape == key)
            {
                Sington<UIHelper>.Instance().ShowWallEditBox(false);
            }

            return false;
        }

        /// <summary>
        /// The selection is cleared before the segment is deleted. The deletion runs inside a floor
        /// structure undo step, and OnFinishFloorDraw is the callback when it ends. The panel is
        /// hidden whether or not anything was deleted.
        /// </summary>
        private void OnDelete(GameObject obj)
        {
            Wall selectWall = m_Model.Cast<Draw2DModel>().GetSelectedWall();
            if (selectWall != null && null != selectWall.GetSegment())
            {
                m_Model.Cast<Draw2DModel>().SetSelectedWall(null);

                Floor floor = Sington<House>.Instance().GetCurrentFloor();

                MinoLix.Actions.FloorBaseStructureChangeAction.Begin(floor);
                Sington<OpVertexManager>.Instance().DeleteSegment(floor.OpLayer, selectWall.GetSegment(), new OperationLayer.OnEndOperation(Sington<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw));
                MinoLix.Actions.FloorBaseStructureChangeAction.End(false);
            }
            Sington<UIHelper>.Instance().ShowWallEditBox(false);
        }

        /// <summary>
        /// The range check uses the slider's current limits, which UpdateWallLength takes from the
        /// operation layer. For example, with a length of 2.995 and a maximum of 3.0, a +0.01 step
        /// gives 3.005, so the click does nothing.
        /// </summary>
        private void OnAddWallLength(float fDelta)
        {
            if (m_SelectedWall == null)
                return;
            UnityEngine.UI.Slider sldrWallLength = m_sldrWallLength.GetComponent<UnityEngine.UI.Slider>();
            float fNewLength = m_SelectedWall.GetLength() + fDelta;
            // Out-of-range steps are dropped, not clamped.
            if (fNewLength > sldrWallLength.maxValue || fNewLength < sldrWallLength.minValue)
                return;
            // Length changes can move neighbouring walls, so the undo step records the whole floor
            // rather than only this wall.
            DoAction<FloorBaseStructureChangeAction>(() => {
            sldrWallLength.value = fNewLength;
                });
        }

        /// <summary>
        /// Same flow as OnAddWallLength, but recorded as a wall thickness undo step on the selected
        /// wall.
        /// </summary>
        private void OnAddWallThickness(float fDelta)
        {
            if (m_SelectedWall == null)
                return;
            UnityEngine.UI.Slider sldrWallThickness = m_sldrWallThickness.GetComponent<UnityEngine.UI.Slider>();
            var fCurrentThickness = m_SelectedWall.GetThickness();
            float fNewThickness = fCurrentThickness + fDelta;
            if (fNewThickness > sldrWallThickness.maxValue || fNewThickness < sldrWallThickness.minValue)
                return;
            DoAction<WallThicknessChangeAction>(() => {
                sldrWallThickness.value = fNewThickness;
            });
        }

        /// <summary>
        /// Same flow for height. The height slider's maximum is the floor height set in InitData.
        /// </summary>
        private void OnAddWallHeight(float fDelta)
        {
            if (m_SelectedWall == null)
                return;
            UnityEngine.UI.Slider sldrWallHeight = m_sldrWallHeight.GetComponent<UnityEngine.UI.Slider>();
            float fNewHeight = m_SelectedWall.GetHeight() + fDelta;
            if (fNewHeight > sldrWallHeight.maxValue || fNewHeight < sldrWallHeight.minValue)
                return;
            DoAction<WallHeightChangeAction>(() => {
                sldrWallHeight.value = fNewHeight;
            });
        }

        /// <summary>
        /// The click listener still receives clicks on a toggle that is not interactable, so this
        /// check stops main-wall changes while the toggle is disabled.
        /// </summary>
        private void OnSetMainWall(GameObject obj)
        {
            if (!obj.GetComponent<Toggle>().IsInteractable())
                return;

            if (m_SelectedWall != null)
            {
                // Recorded as a height change because making a wall main calls SetFloorHeight.
                // UpdateWallType then refreshes the toggles and height controls and rebuilds the
                // floor's regions.
                DoAction<WallHeightChangeAction>(() => {
                bool bMainWall = !m_SelectedWall.IsMain();
                m_SelectedWall.SetMainWall(bMainWall);
                    if (bMainWall)
                    {
                        m_SelectedWall.SetFloorHeight();
                    }

                    UpdateWallType();
                });
            }
        }

        /// <summary>
        /// Flips the special flag and applies SPECIAL_WALL_HEIGHT in one undo step, then refreshes
        /// the same way OnSetMainWall does.
        /// </summary>
        private void OnSetShortWall(GameObject obj)
        {
            if (m_SelectedWall != null)
            {
                DoAction<WallHeightChangeAction>(() => {
                m_SelectedWall.SetSpecialWall(!m_SelectedWall.IsSpecial());
                    m_SelectedWall.SetSpecialHeight(DefaultProperty.SPECIAL_WALL_HEIGHT);
                    UpdateWallType();
                });
            }
        }

        /// <summary>
        /// Runs during slider drags and when DoAction sets the slider. Differences within 0.0001
        /// are ignored, so writing back the current length does nothing. If TrySetLength refuses
        /// the value, the text field shows the old length again.
        /// </summary>
        private void OnWallLengthChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;

            float fCurLen = m_SelectedWall.GetLength();
            if (CGMath.IsZeroFloat(fNewValue - fCurLen, 0.0001f))
                return;

            if (m_SelectedWall.TrySetLength(fNewValue))
            {
                m_txtWallLength.GetComponent<EmInputField>().SetText(fNewValue);
            }
            else
            {
                m_txtWallLength.GetComponent<EmInputField>().SetText(fCurLen);
            }
        }

        /// <summary>
        /// Typed values are in display units: they are compared against the slider limits times
        /// UNIT_RATIO, then divided by UNIT_RATIO into slider units. For example, with a slider
        /// maximum of 5, text up to 5 × UNIT_RATIO is accepted. Unparseable or out-of-range text is
        /// replaced by the current length.
        /// </summary>
        private void OnSetNewWallLength(string strValue)
        {
            if (m_SelectedWall == null)
                return;
            UnityEngine.UI.Slider slider = m_sldrWallLength.GetComponent<Slider>();
            var fOldVal = m_SelectedWall.GetLength();
            float fNewValue = 0;
            if (!float.TryParse(strValue.ToString(), out fNewValue) ||
                fNewValue > slider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewValue < slider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtWallLength.GetComponent<EmInputField>().SetText(fOldVal);
                return;
            }

            fNewValue /= DefaultProperty.UNIT_RATIO;

            if (CGMath.IsZeroFloat(fNewValue - fOldVal, 0.0001f)) return;
                
            // Setting the slider runs OnWallLengthChanged inside the undo step; the wall is not
            // changed directly here.
            DoAction<FloorBaseStructureChangeAction>(() => {
                slider.value = fNewValue;
            });
        }

        /// <summary>
        /// After a successful thickness change, the segment's description for the 2D view's current
        /// line type is updated as well, because it depends on thickness.
        /// </summary>
        private void OnWallThicknessChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;
            float fCurThi = m_SelectedWall.GetThickness();
            if (CGMath.IsZeroFloat(fNewValue - fCurThi, 0.0001f))
			{
				return;
			}
            if (m_SelectedWall.TrySetThickness(fNewValue))
            {
                m_txtWallThickness.GetComponent<EmInputField>().SetText(fNewValue);
                Sington<DescribeManager>.Instance().UpdateSegmentDescribeWithThickness(m_SelectedWall, Sington<UIController>.Instance().GetView<Draw2DView>().GetCurrentWalldesLineType());
            }
        }

        /// <summary>
        /// Same parse, range, scale and compare steps as OnSetNewWallLength, applied to thickness.
        /// </summary>
        private void OnSetNewWallThickness(string strValue)
        {
            if (m_SelectedWall == null)
                return;
            UnityEngine.UI.Slider slider = m_sldrWallThickness.GetComponent<UnityEngine.UI.Slider>();
            var fOldthickVal = m_SelectedWall.GetThickness();

            float fNewThickValue = 0;
            if (!float.TryParse(strValue.ToString(), out fNewThickValue) ||
                fNewThickValue > slider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewThickValue < slider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtWallThickness.GetComponent<EmInputField>().SetText(fOldthickVal);
                return;
            }

            fNewThickValue /= DefaultProperty.UNIT_RATIO;

            if (CGMath.IsZeroFloat(fNewThickValue - fOldthickVal, 0.0001f)) return;
            
            DoAction<WallThicknessChangeAction>(() => {
                slider.value = fNewThickValue;
            });
        }

        /// <summary>
        /// Any height below the floor height, by more than 0.0001, makes the wall special. A height
        /// equal to the floor height clears the flag. For example, on a 2.8 floor, 2.5 sets special
        /// and 2.8 clears it. The type toggles are refreshed to match.
        /// </summary>
        private void OnWallHeightChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;

            float fCurHei = m_SelectedWall.GetHeight();
            if (CGMath.IsZeroFloat(fNewValue - fCurHei, 0.0001f))
                return;

            float fFloorHeight = m_SelectedWall.GetOwner<Floor>().GetHeight();
            bool bSpecial = fNewValue < fFloorHeight - 0.0001f;
            m_SelectedWall.SetSpecialWall(bSpecial);
            m_SelectedWall.SetHeight(fNewValue, true);
            m_txtWallHeight.GetComponent<EmInputField>().SetText(fNewValue);
            UpdateWallTypeToggle();
        }

        /// <summary>
        /// Closes the floor undo step that OnDownCurverCtrlSlider opened, after rebuilding the
        /// segment's structure and posting the floor change once for the whole drag.
        /// </summary>
        private void OnUpCurverCtrlSlider(GameObject obj)
        {
            if (m_SelectedWall == null)
                return;
            Segment seg = m_SelectedWall.GetSegment();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.UpdateSegmentStruct(seg);
            floor.OpLayer.PostChanged(Sington<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
            FloorBaseStructureChangeAction.End(false);
                
        }
        /// <summary>
        /// Stores the slider value at press time in the listener's m_UserData, then opens a floor
        /// structure undo step for the drag.
        /// </summary>
        private void OnDownCurverCtrlSlider(GameObject obj)
        {
            if (m_SelectedWall == null)
                return;
            obj.GetComponent<UIEventListener>().m_UserData = obj.GetComponent<Slider>().value;
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            FloorBaseStructureChangeAction.Begin(floor);
        }
        /// <summary>
        /// Skips the update when the value equals, within 0.0001, the distance from the segment
        /// start to the circle center. Otherwise it tries the new arc and mirrors the value into
        /// the text field only if UpdateCurverWall accepts it.
        /// </summary>
        private void OnWallCurverAngleChanged(float fNewValue)
        {
            if (m_SelectedWall == null)
                return;
            Segment seg = m_SelectedWall.GetSegment();
            float fCurCurvature =  (seg.GetStart() - seg.CircleCenterPoint).magnitude;
            if (CGMath.IsZeroFloat(fNewValue - fCurCurvature, 0.0001f))
                return;
            if (UpdateCurverWall(seg, fNewValue))
            {
                m_CurverCtrlInput.text = fNewValue.ToString();
            }  
        }
        /// <summary>
        /// The bounds are strict, so the buttons can never reach exactly 30 or 300 degrees; for
        /// example, 299 + 1 = 300 is rejected. The slider itself accepts both end values.
        /// </summary>
        void OnAddWallCurverAngle(float fValue)
        {
            if (m_SelectedWall != null)
            {
                float newValue = m_CurverCtrlSlider.value + fValue;
                if (newValue >= m_CurverCtrlSlider.maxValue || newValue <= m_CurverCtrlSlider.minValue )
                    return;
                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                MinoLix.Actions.FloorBaseStructureChangeAction.Begin(floor);
                Segment seg = m_SelectedWall.GetSegment();

                // On success, the floor change is posted and the step ends with false. On failure,
                // the step ends with true and the slider and text keep their old angle.
                if (UpdateCurverWall(seg, newValue))
                {
                    floor.OpLayer.PostChanged(Sington<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
                    m_CurverCtrlSlider.value = newValue;
                    MinoLix.Actions.FloorBaseStructureChangeAction.End(false);
                    m_CurverCtrlInput.text = newValue.ToString();
                    m_CurverCtrlSlider.value = newValue;
                }
                else
                {
                    MinoLix.Actions.FloorBaseStructureChangeAction.End(true);
                }

            }


        }
        /// <summary>
        /// Returns false and leaves the segment unchanged when the new arc would intersect a
        /// segment, when either neighbouring segment returned by GetCirclePartExtentionPoints is
        /// missing, or when ValideSegmentAngle fails. The center and control point are written only
        /// after all checks pass, followed by a refresh of the wall.
        /// </summary>
        bool UpdateCurverWall(Segment seg, float fNewValue)
        {
            bool isInValidAngle = false;
            Vector2 newCirclePoint = Vector2.zero, ctrPoint = Vector2.zero;
            UpdateCirclePoint(seg, fNewValue, out newCirclePoint, out ctrPoint);
            Segment seg1, seg2;
            var cirlesegpoints = Sington<CircleCurverOperation>.Instance().GetCirclePartExtentionPoints(ctrPoint, seg, out isInValidAngle, out seg1, out seg2);
            if (Sington<CircleCurverOperation>.Instance().IsIntersectWithSegment(cirlesegpoints, seg, false) || seg1 == null || seg2 == null || !(Sington<CircleCurverOperation>.Instance().ValideSegmentAngle(seg, seg1, seg2)))
            {
                return false;
            }
            seg.CircleCenterPoint.SetVector(newCirclePoint);
            seg.CircleCurverCtrlPoint.SetVector(ctrPoint);

            Sington<CircleCurverOperation>.Instance().Refresh(m_SelectedWall);
            return true;
        }

		/// <summary>
		/// The angle is the arc's central angle in degrees. Angles of 180 or more use half of 360
		/// minus the angle, so 90 and 270 share a radius and differ only in which side the center
		/// lies on. With a chord of 4 and an angle of 90, the half angle is 45, the radius is 2 /
		/// sin 45 ≈ 2.83 and the center is 2.83 × cos 45 = 2 from the midpoint. At 180, the radius
		/// is 2 and the center sits at the midpoint.
		/// </summary>
		public void UpdateCirclePoint(Segment seg, float angle, out Vector2 circleCenterPoint, out Vector2 ctrlPoint)
		{
			float halfAngle = angle;
			if (angle >= 180f)
				halfAngle = (360f - angle) * 0.5f;
			else
				halfAngle = angle * 0.5f;

			Vector2 startPoint = seg.GetStart().GetVector();
			Vector2 endPoint = seg.GetEnd().GetVector();
			Vector2 midPoint = (startPoint + endPoint) * 0.5f;
			float fRadius = (startPoint - endPoint).magnitude * 0.5f / Mathf.Sin(halfAngle * Mathf.Deg2Rad);
			float fCenterDistance = fRadius * Mathf.Cos(halfAngle * Mathf.Deg2Rad);
			// The existing control point decides which side of the segment the arc bulges toward:
			// a negative dot product with m_Normal means the arc bulges to the minus-normal side.
			Vector2 ctrlDir = seg.CircleCurverCtrlPoint.GetVector() - startPoint;

			Vector2 newCenterPoint;
			float fSide = -1f;
			// For a minor arc, the center lies on the side opposite the bulge; for a major arc, it
			// lies on the bulge side. fSide records the bulge side so the control point ends up on
			// it.
			if (Vector2.Dot(ctrlDir.normalized, seg.m_Normal) < 0f)
			{
				newCenterPoint = midPoint - seg.m_Normal * fCenterDistance;
				if (angle < 180f)
				{
					newCenterPoint = midPoint + seg.m_Normal * fCenterDistance;
				}
			}
			else
			{
				fSide = 1f;
				newCenterPoint = midPoint - seg.m_Normal * fCenterDistance;
				if (angle > 180f)
				{
					newCenterPoint = midPoint + seg.m_Normal * fCenterDistance;
				}
			}
			circleCenterPoint = newCenterPoint;
			// The control point is the far point of the circle from the center, along the normal
			// on the bulge side.
			ctrlPoint = newCenterPoint + seg.m_Normal * (fSide * fRadius);
		}

        /// <summary>
        /// Same parse, range, scale and compare steps as OnSetNewWallLength, applied to height.
        /// OnWallHeightChanged then sets the special flag from the new value.
        /// </summary>
        private void OnSetNewWallHeight(string strValue)
        {
            if (m_SelectedWall == null)
                return;

            var fOldHeiVal = m_SelectedWall.GetHeight();
            UnityEngine.UI.Slider slider = m_sldrWallHeight.GetComponent<Slider>();

            float fNewHeightValue = 0;
            if (!float.TryParse(strValue.ToString(), out fNewHeightValue) ||
                fNewHeightValue > slider.maxValue * DefaultProperty.UNIT_RATIO ||
                fNewHeightValue < slider.minValue * DefaultProperty.UNIT_RATIO)
            {
                m_txtWallHeight.GetComponent<EmInputField>().SetText(fOldHeiVal);
                return;
            }

            fNewHeightValue /= DefaultProperty.UNIT_RATIO;

            if (CGMath.IsZeroFloat(fNewHeightValue - fOldHeiVal, 0.0001f)) return;
         
            DoAction<WallHeightChangeAction>(() => {
                slider.value = fNewHeightValue;
            });
        }

		/// <summary>
		/// Unparseable text leaves everything as it was. Out-of-range text is replaced by the
		/// slider's current angle. An accepted arc sets the slider, which also runs
		/// OnWallCurverAngleChanged, and posts the floor change.
		/// </summary>
		private void OnSetCircleCurverAngle(string strValue)
		{
			if (m_SelectedWall == null)
				return;
            Segment seg = m_SelectedWall.GetSegment();

			float fCurveValue;
			if (float.TryParse(strValue, out fCurveValue))
			{
				if (fCurveValue > m_CurverCtrlSlider.maxValue || fCurveValue < m_CurverCtrlSlider.minValue)
				{
					m_CurverCtrlInput.text = m_CurverCtrlSlider.value.ToString();
					return;
				}
				if (UpdateCurverWall(seg, fCurveValue))
				{
					m_CurverCtrlSlider.value = fCurveValue;
					Floor floor = Sington<House>.Instance().GetCurrentFloor();
					floor.OpLayer.PostChanged(Sington<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
				}
			}

		}

		/// <summary>
		/// Acts only when the toggle turns on for a curved segment. Because of this check, the
		/// toggle writes in UpdateWallStructType and UpdataUIData do not re-run a conversion. The
		/// conversion marks the segment dirty, calls AttechWindoors for the wall and rebuilds the
		/// segment's structure inside one floor undo step.
		/// </summary>
		private void OnClickNormalWall(bool isOn)
        {
            Segment seg = m_SelectedWall.GetSegment();
            if (seg.StructType == SegmentStructType.Curver)
            {
                if (isOn)
                {
                    m_CurverCtrlPanel.SetActive(false);
                    Floor floor = Sington<House>.Instance().GetCurrentFloor();
                    MinoLix.Actions.FloorBaseStructureChangeAction.Begin(floor);
                    seg.StructType = SegmentStructType.Normal;
                    seg.MarkDirty();
                    Sington<CircleCurverOperation>.Instance().AttechWindoors(m_SelectedWall);
                    floor.OpLayer.UpdateSegmentStruct(seg);
                    floor.OpLayer.PostChanged(Sington<UIController>.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
                    MinoLix.Actions.FloorBaseStructureChangeAction.End(false);

                }
            }
        }

        /// <summary>
        /// Acts only when turning on for a straight segment. If ChangeWallToCurver refuses, a
        /// yellow warning is logged and the curve panel stays hidden. On success, the slider is
        /// filled from the new arc.
        /// </summary>
        private void OnClickCurverWall(bool isOn)
        {
            Segment seg = m_SelectedWall.GetSegment();
            if (seg.StructType == SegmentStructType.Normal)
            {
                if (isOn)
                {
                    if (Sington<CircleCurverOperation>.Instance().ChangeWallToCurver(seg))
                    {
                        Sington<CircleCurverOperation>.Instance().AttechWindoors(m_SelectedWall);
                        m_CurverCtrlPanel.SetActive(true);
                        InitCurverWallData();
                    }
                    else
                    {
                        Sington<UIHelper>.Instance().LogMessage("警告！此墙不具备变为曲面墙的条件！", MessageColor.Yellow);
                    }

                }
            }
        }

        /// <summary>
        /// The value is written before the range is updated. It is assigned again at the end
        /// because a Unity slider clamps its value to the old range, and changing min or max can
        /// clamp it again.
        /// </summary>
        private void UpdateWallLength()
        {
            UnityEngine.UI.Slider sldrWallLength = m_sldrWallLength.GetComponent<UnityEngine.UI.Slider>();
            UnityEngine.UI.InputField inputField = (UnityEngine.UI.InputField)m_txtWallLength.GetComponent<UnityEngine.UI.InputField>();

            Segment seg = m_SelectedWall.GetSegment();
            OperationLayer opLayer = m_SelectedWall.GetOwner<Floor>().OpLayer;

            float fCurLen = m_SelectedWall.GetLength();
            m_txtWallLength.GetComponent<EmInputField>().SetText(fCurLen);
            m_sldrWallLength.GetComponent<UnityEngine.UI.Slider>().value = fCurLen;

            // A wall that is not stretchable gets every length control disabled and dimmed. The
            // method then returns early, so the slider keeps whatever range it had before.
            bool bStretchable = opLayer.IsSegmentStretchable(seg);
            if (!bStretchable)
            {
                sldrWallLength.interactable = false;
                inputField.interactable = false;
                m_textLableLength.color = colUnUsedText;
                m_textLableMillimeter.color = colUnUsedText;
                m_textShowTextLength.color = colUnUsedText;
                m_imgSliderLength.color = colUnUsedImage;
                m_btnAddWallLength.GetComponent<UnityEngine.UI.Button>().interactable = false;
                m_btnSubWallLength.GetComponent<UnityEngine.UI.Button>().interactable = false;
                return;
            }
            else
            {
                sldrWallLength.interactable = true;
                inputField.interactable = true;
                m_textLableLength.color = colUsedText;
                m_textLableMillimeter.color = colUsedText;
                m_textShowTextLength.color = colUsedText;
                m_imgSliderLength.color = colUsedImage;
                m_btnAddWallLength.GetComponent<UnityEngine.UI.Button>().interactable = true;
                m_btnSubWallLength.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            float fMinLength = 0, fMaxLength = 0;
            opLayer.GetSegmentMinMaxLength(seg, out fMinLength, out fMaxLength);
            sldrWallLength.minValue = fMinLength;
            sldrWallLength.maxValue = fMaxLength;
            sldrWallLength.value = fCurLen;
        }

        /// <summary>
        /// Also rebuilds the current floor's regions and room regions, since main or short status
        /// affects them.
        /// </summary>
        private void UpdateWallType()
        {
            UpdateWallTypeToggle();

            UpdateWallHeight();

            RefreshWallRegions();
        }

        private void RefreshWallRegions()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();

            floor.UpdateRegions();
            floor.UpdateRoomRegion(true);
        }

        /// <summary>
        /// Special takes precedence: a wall that is both special and main shows only the short
        /// toggle on. Main walls lock the height controls, because their height follows the floor.
        /// Special walls and plain walls keep the height controls enabled.
        /// </summary>
        private void UpdateWallTypeToggle()
        {
            Toggle tglMainWall = m_tglMainWall.GetComponent<UnityEngine.UI.Toggle>();
            Toggle tglShortWall = m_tglShortWall.GetComponent<UnityEngine.UI.Toggle>();
            if (m_SelectedWall.IsSpecial())
            {
                tglMainWall.isOn = false;
                tglShortWall.isOn = true;
                SetWallHeightAdaptable(true);
            }
            else if (m_SelectedWall.IsMain())
            {
                tglMainWall.isOn = true;
                tglShortWall.isOn = false;
                SetWallHeightAdaptable(false);
            }

            if (!m_SelectedWall.IsMain() && !m_SelectedWall.IsSpecial())
            {
                tglMainWall.isOn = false;
                tglShortWall.isOn = false;
                SetWallHeightAdaptable(true);
            }
        }

        /// <summary>
        /// Writes the slider and text only. The slider range is set in InitData, and the value is
        /// clamped to it.
        /// </summary>
        private void UpdateWallHeight()
        {
            float fCurHei = m_SelectedWall.GetHeight();
            UnityEngine.UI.Slider sldrWallHeight = m_sldrWallHeight.GetComponent<UnityEngine.UI.Slider>();
            UnityEngine.UI.InputField inputField = (UnityEngine.UI.InputField)m_txtWallHeight.GetComponent<UnityEngine.UI.InputField>();

            sldrWallHeight.value = fCurHei;
            inputField.GetComponent<EmInputField>().SetText(fCurHei);
        }

        private void SetWallHeightAdaptable(bool bAdaptable)
        {
            UnityEngine.UI.Slider sldrWallHeight = m_sldrWallHeight.GetComponent<UnityEngine.UI.Slider>();
            UnityEngine.UI.InputField inputField = (UnityEngine.UI.InputField)m_txtWallHeight.GetComponent<UnityEngine.UI.InputField>();
            sldrWallHeight.interactable = bAdaptable;
            inputField.interactable = bAdaptable;            
            m_btnAddWallHeight.GetComponent<UnityEngine.UI.Button>().interactable = bAdaptable;
            m_btnSubWallHeight.GetComponent<UnityEngine.UI.Button>().interactable = bAdaptable;
        }

		/// <summary>
		/// The height range is set before UpdateWallType writes the height, so the value is not
		/// clamped to a stale floor height. Observing starts last, after all control writes.
		/// </summary>
		private void InitData()
		{
            UpdateWallLength();

            UpdateWallThickness();

            UnityEngine.UI.Slider sldrWallHeight = m_sldrWallHeight.GetComponent<UnityEngine.UI.Slider>();
            sldrWallHeight.minValue = DefaultProperty.MIN_WALL_HEIGHT;
            sldrWallHeight.maxValue = m_SelectedWall.GetOwner<Floor>().GetHeight();

            UpdateWallType();
            UpdateWallStructType();           
                                      
            m_SelectedWall.AddObserver(this);

		}

        /// <summary>
        /// The thickness range comes from fixed defaults, unlike length, whose range comes from the
        /// operation layer.
        /// </summary>
        private void UpdateWallThickness()
        {
            float fCurThi = m_SelectedWall.GetThickness();
            Slider sldrWallThickness = m_sldrWallThickness.GetComponent<Slider>();
            sldrWallThickness.minValue = DefaultProperty.MIN_WALL_THICKNESS;
            sldrWallThickness.maxValue = DefaultProperty.MAX_WALL_THICKNESS;
            sldrWallThickness.value = fCurThi;
            m_txtWallThickness.GetComponent<EmInputField>().SetText(fCurThi);
        }

        /// <summary>
        /// Only Normal and Curver are handled; any other struct type leaves the toggles and panel
        /// as they are. The toggle writes fire OnClickNormalWall and OnClickCurverWall, which do
        /// nothing here because the segment already has the matching type.
        /// </summary>
        private void UpdateWallStructType()
        {
            switch(m_SelectedWall.GetSegment().StructType)
            {
                case SegmentStructType.Normal:
                    m_NormalWall.isOn = true;
                    m_CurverWall.isOn = false;
                    m_CurverCtrlPanel.SetActive(false);
                    break;
                case SegmentStructType.Curver:
                    m_NormalWall.isOn = false;
                    m_CurverWall.isOn = true;
                    InitCurverWallData();
                    m_CurverCtrlPanel.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// The slider is set first, so the text shows the value after any clamping to the 30 to 300
        /// range.
        /// </summary>
        public void InitCurverWallData()
        {
            m_CurverCtrlSlider.value = SilderAngleValue();
            m_CurverCtrlInput.text = m_CurverCtrlSlider.value.ToString();
        }

		/// <summary>
		/// Inverts UpdateCirclePoint: half the chord divided by the radius is the sine of the half
		/// angle. For example, a chord of 4 with radius 2.83 gives asin(0.707) × 2 = 90. A ratio of
		/// 1 or more is treated as a half circle, 180.
		/// </summary>
		private float SilderAngleValue()
		{
			var seg = m_SelectedWall.GetSegment();
			var fRadius = Vector2.Distance(seg.CircleCenterPoint.GetVector(), seg.GetStart().GetVector());
			var midpoint = (seg.GetStart().GetVector() + seg.GetEnd().GetVector()) * 0.5f;
			var fWidth = Vector2.Distance(seg.GetStart().GetVector(), seg.GetEnd().GetVector()) * 0.5f;
			var fangle = fWidth / fRadius;
			var fScilderangle = 180f;
			if (fangle < 1)
				fScilderangle = Mathf.Asin(fangle) * Mathf.Rad2Deg * 2;
			else
				fScilderangle = 180;

			// When the center and the control point are on the same side of the chord midpoint,
			// the arc is the major one, so 90 becomes 270.
			var fdot = Vector2.Dot((seg.CircleCenterPoint.GetVector() - midpoint).normalized, (seg.CircleCurverCtrlPoint.GetVector() - midpoint).normalized);
			if (fdot > 0)
			{
				fScilderangle = 360 - fScilderangle;
			}
			return fScilderangle;
		}

        /// <summary>
        /// Sets only the panel visibility and toggles; unlike UpdateWallStructType, it does not
        /// recompute the slider angle.
        /// </summary>
        public void UpdataUIData(SegmentStructType type)
        {
            switch (type)
            {
                case SegmentStructType.Normal:
                    m_CurverCtrlPanel.SetActive(false);
                    m_NormalWall.isOn = true;
                    m_CurverWall.isOn = false;
                    break;
                case SegmentStructType.Curver:
                    m_CurverCtrlPanel.SetActive(true);
                    m_NormalWall.isOn = false;
                    m_CurverWall.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Listeners are cleared so that writing fresh values into the sliders does not push them
        /// back into the wall. Height changes also refresh the type toggles, because height decides
        /// the special status. Unlisted event types only rebind the listeners.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            ClearListener();
            var type = e.GetType();
            if (type == typeof(WallThicknessChanged))
            {
                UpdateWallThickness();
            }
            else if (type == typeof(WallHeightChanged))
            {
                UpdateWallHeight();
                UpdateWallTypeToggle();
            }
            else if (type == typeof(WallLengthChanged))
            {
                UpdateWallLength();
            }
            AddListener();
        }
    }
}
