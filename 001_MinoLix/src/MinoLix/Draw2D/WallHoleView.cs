/*
 * Edits one wall hole, or a column when the hole is convex, from a side panel in the 2D view. Each
 * frame it draws a scaled elevation of the owning wall with the hole inside it, dashed distance
 * lines to the four wall edges and their lengths as text. The hole can be dragged with the mouse
 * inside that rectangle, and its length, height, thickness and bottom height can be changed with
 * sliders, plus/minus buttons and input fields. RefreshData takes the hole from Draw2DModel, and
 * InitData fills every control and subscribes to the hole so OnNotify can refresh the controls
 * after outside changes. Each edit runs between BeginAction and EndAction, which stop observing
 * during the edit and record one undoable 2D action.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Actions;
using MinoLix.SidePanel;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Slider = UnityEngine.UI.Slider;
namespace MinoLix.Draw2D
{
    class WallHoleView : SidePanelViewPresenter, IObserver
    {
        [SerializeField]
        public GameObject m_panelDraw2DWallHole;
        [SerializeField]
        public GameObject m_btnAddHoleLenght;
        [SerializeField]
        public GameObject m_btnMinusHoleLenght;
        [SerializeField]
        public GameObject m_btnAddHoleWidth;
        [SerializeField]
        public GameObject m_btnMinusHoleWidth;
        [SerializeField]
        public GameObject m_btnAddHoleThick;
        [SerializeField]
        public GameObject m_btnMinusHoleThick;
        [SerializeField]
        public GameObject m_btnAddHoleBottom;
        [SerializeField]
        public GameObject m_btnMinusHolemBottom;
        [SerializeField]
        public Slider m_SliderLength;
        [SerializeField]
        public Slider m_SliderHeight;
        [SerializeField]
        public Slider m_SliderThick;
        [SerializeField]
        public Slider m_SliderWallBottom;
        [SerializeField]
        public Toggle m_ToggleHole;
        [SerializeField]
        public Toggle m_ToggleColumn;
        [SerializeField]
        public InputField m_TextLength;
        [SerializeField]
        public InputField m_TextHeight;
        [SerializeField]
        public InputField m_TextThick;
        [SerializeField]
        public InputField m_TextWallBottom;
        [SerializeField]
        public Text m_LeftText;
        [SerializeField]
        public Text m_UpText;
        [SerializeField]
        public Text m_RightText;
        [SerializeField]
        public Text m_DownText;

        /// <summary>
        /// Hole being edited, set by RefreshData; most handlers dereference it and m_DragInfo
        /// without a null check.
        /// </summary>
        private WallHole m_EditWallHole;
        /// <summary>
        /// Size, scale, position and base height of the hole; null when RefreshData finds no hole.
        /// </summary>
        private Drag2DInfo m_DragInfo;

        private RectTransform m_rectTransform;
        /// <summary>
        /// Screen corners of the drawn hole in the order bottom-left, top-left, top-right,
        /// bottom-right, rebuilt by DrawWallHole and hit-tested by OnLButtonDown.
        /// </summary>
        private Vector2[] m_vWallHoleVertex = new Vector2[4];
        /// <summary>
        /// Screen corners of the drawn wall in the same order; a drag move is applied only while
        /// the mouse is inside them.
        /// </summary>
        private Vector2[] m_vWallVertex = new Vector2[4];
        /// <summary>
        /// Horizontal and vertical position of the hole's bottom-center as fractions of the drawn
        /// wall width and height, computed in DrawWallHole and turned back into model values by
        /// OnMouseMove.
        /// </summary>
        private float m_fUIWPercentage;
        private float m_fUIHPercentage;
        /// <summary>
        /// True from a press inside the hole until the next left button release.
        /// </summary>
        private bool m_bInWallHoleMoving = false;
        private Vector3 m_vPosMouse = Vector3.zero;
        private Vector3 m_vDeltaMouse = Vector3.zero;
        /// <summary>
        /// Screen position of the hole's bottom-center. DrawWallHole recomputes it from the model
        /// except while dragging, when OnMouseMove adds each mouse delta to it instead.
        /// </summary>
        private Vector2 m_vWallHolePos = Vector2.zero;

        private Draw2DModel m_Draw2dModel;

        protected override void PostInit()
        {
            base.PostInit();
            // The wall elevation is drawn centered in this rect and sized from its width or
            // height.
            m_rectTransform = m_panelDraw2DWallHole.GetComponent<RectTransform>();
            // Plus/minus buttons step by 0.01 in model units; the step goes through the slider, so
            // it is clamped to the slider range.
            UIEventListener.Get(m_btnAddHoleLenght).onClick = (target) => { OnChangeLength(0.01f); };
            UIEventListener.Get(m_btnMinusHoleLenght).onClick = (target) => { OnChangeLength(-0.01f); };
            UIEventListener.Get(m_btnAddHoleWidth).onClick = (target) => { OnChangeHeight(0.01f); };
            UIEventListener.Get(m_btnMinusHoleWidth).onClick = (target) => { OnChangeHeight(-0.01f); };
            UIEventListener.Get(m_btnAddHoleThick).onClick = (target) => { OnChangeThick(0.01f); };
            UIEventListener.Get(m_btnMinusHoleThick).onClick = (target) => { OnChangeThick(-0.01f); };
            UIEventListener.Get(m_btnAddHoleBottom).onClick = (target) => { OnChangeBottom(0.01f); };
            UIEventListener.Get(m_btnMinusHolemBottom).onClick = (target) => { OnChangeBottom(-0.01f); };
            UIEventListener.Get(m_ToggleHole.gameObject).onClick = ClickWallHoleBtn;
            UIEventListener.Get(m_ToggleColumn.gameObject).onClick = ClickWallColumnBtn;
            // Pressing a slider begins an action and releasing it ends it, so all value changes of
            // one slider drag become one undoable step.
            UIEventListener.Get(m_SliderLength.gameObject).onDown = (target) => { BeginAction<Draggable2DItemDragAction>(); };
            UIEventListener.Get(m_SliderLength.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_SliderHeight.gameObject).onDown = (target) => { BeginAction<Draggable2DItemDragAction>(); };
            UIEventListener.Get(m_SliderHeight.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_SliderThick.gameObject).onDown = (target) => { BeginAction<Draggable2DItemDragAction>(); };
            UIEventListener.Get(m_SliderThick.gameObject).onUp = OnSliderButtonUp;
            UIEventListener.Get(m_SliderWallBottom.gameObject).onDown = (target) => { BeginAction<Draggable2DItemDragAction>(); };
            UIEventListener.Get(m_SliderWallBottom.gameObject).onUp = OnSliderButtonUp;
        }

        /// <summary>
        /// Casts m_Model once and caches the result for later calls.
        /// </summary>
        private Draw2DModel GetDraw2DModel()
        {
            if (m_Draw2dModel == null)
            {
                m_Draw2dModel = m_Model.Cast<Draw2DModel>();
            }

            return m_Draw2dModel;
        }

        private void OnSliderButtonUp(GameObject obj)
        {
            EndAction();
        }

        public override void OnRenderUI()
        {
            base.OnRenderUI();
            // Draws only when the model has a wall hole being dragged and this side panel is
            // unwound.
            if (GetDraw2DModel().DragWallHole != null && Sington<SidePanelMgr>.Instance().Get2DSidePanelItemState(GetType()) == SidePanelScaleState.Unwind)
            {
                DrawWallHole(ref m_vPosMouse);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Stops observing so changes to the hole no longer re-initialise the hidden panel's
            // controls.
            if (m_EditWallHole != null)
            {
                m_EditWallHole.RemoveObserver(this);
            }
        }

        public void RefreshData()
        {
            // With no hole or no drag info every slider and input handler is detached, so the
            // controls cannot write into an old hole; otherwise all controls are filled from the
            // new hole.
            m_EditWallHole = GetDraw2DModel().DragWallHole;
            m_DragInfo = m_EditWallHole != null ? m_EditWallHole.GetDragInfo() : null;
            if (m_DragInfo == null)
            {
                ClearAllListener();
                return;
            }
            InitData();
        }

        void ClearAllListener()
        {
            // Each Clear method passes null where the matching Add method passes the change and
            // end-edit handlers.
            ClearWallHoleBottomListener();
            ClearWallHoleHeightListener();
            ClearWallHoleLengthListener();
            ClearWallHoleThickListener();
        }

        void AddWallHoleBottomListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderWallBottom.gameObject, OnSliderWallBottomValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextWallBottom.gameObject, OnEndSetBottom);
        }

        void ClearWallHoleBottomListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderWallBottom.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextWallBottom.gameObject, null);
        }

        void AddWallHoleThickListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderThick.gameObject, OnSliderThickValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextThick.gameObject, OnEndSetThick);
        }

        void ClearWallHoleThickListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderThick.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextThick.gameObject, null);
        }

        void AddWallHoleLengthListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, OnSliderLengthValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextLength.gameObject, OnEndSetLength);
        }

        void ClearWallHoleLengthListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderLength.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextLength.gameObject, null);
        }

        void AddWallHoleHeightListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, OnSliderHeightValueChange);
            UIEventListener.AddInputOnEndEdit(m_TextHeight.gameObject, OnEndSetHeight);
        }

        void ClearWallHoleHeightListener()
        {
            UIEventListener.AddSliderOnValueChanged(m_SliderHeight.gameObject, null);
            UIEventListener.AddInputOnEndEdit(m_TextHeight.gameObject, null);
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            // Uses the hole corners from the most recent draw; a press inside them starts dragging
            // the hole.
            if (CGMath.IsPointInPolygonByScanline(pos, m_vWallHoleVertex.ToList()))
            {
                BeginDragWallHole(pos);
            }
            // Only a press over this panel is reported as handled, whether or not it started a
            // drag.
            if (ViewPresenter.ScreenPointTest(m_objTransform, pos))
            {
                return true;
            }

            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // Ending a drag refreshes the bottom slider and closes the action; the release is
            // still passed on because the method returns false.
            if (m_bInWallHoleMoving)
            {
                EndDragWallHole();
            }

            return false;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_bInWallHoleMoving)
            {
                // Moves outside the drawn wall are ignored and m_vPosMouse is not updated, so the
                // next delta inside spans all the movement made outside.
                if (CGMath.IsPointInPolygonByScanline(pos, m_vWallVertex.ToList()))
                {
                    m_vDeltaMouse = pos - m_vPosMouse;
                    m_vPosMouse = pos;
                    m_vWallHolePos += new Vector2(m_vDeltaMouse.x, m_vDeltaMouse.y);
                    var wall = m_EditWallHole.GetOwner<Wall>();
                    Segment2D segment2D = wall.GetSegment2D(m_EditWallHole.GetNormal());
                    // Uses the fractions from the most recent DrawWallHole. Example: a wall
                    // segment from (0,0) to (4,0) with a width fraction of 0.25 gives (1,0) before
                    // the thickness shift.
                    Vector2 posRatio = segment2D.m_vStart + (segment2D.m_vEnd - segment2D.m_vStart) * m_fUIWPercentage;
                    // Moves the point half the wall thickness against the hole's normal, away from
                    // the segment chosen by that normal.
                    posRatio -= m_EditWallHole.GetNormal() * wall.GetThickness() * 0.5f;
                    m_DragInfo.SetvPos(posRatio);
                    // Base height is wall height times the vertical fraction, e.g. 2.8 × 0.3 =
                    // 0.84; UpdateResize then applies the new position and base height to the
                    // hole.
                    m_DragInfo.SetBaseHeight(wall.GetHeight() * m_fUIHPercentage);
                    m_EditWallHole.UpdateResize();
                    return true;
                }
            }

            return false;
        }

        void BeginDragWallHole(Vector3 vPos)
        {
            // The drag action stays open until EndDragWallHole, so the whole drag is one undoable
            // step.
            m_bInWallHoleMoving = true;
            m_vPosMouse = vPos;
            BeginAction<Draggable2DItemDragAction>();
        }

        void EndDragWallHole()
        {
            m_bInWallHoleMoving = false;
            // The bottom slider and text are refreshed because the drag changes the base height
            // while the hole is not observed.
            InitWallHoleBottom();
            EndAction();
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            if (KeyCode.Delete == key)
            {
                // Delete removes the hole and Escape hides the wall hole box; neither key is
                // reported as handled.
                OnDelete(null);
            }
            else if (KeyCode.Escape == key)
            {
                Sington<UIHelper>.Instance().ShowWallHoleBox(false);
            }
            return false;
        }

        void ClickWallHoleBtn(GameObject obj)
        {
            // Acts on the model's selected drag item, not on m_EditWallHole, and does nothing when
            // that item is not a WallHole.
            var wallHole = GetDraw2DModel().GetSelectedDragItem() as WallHole;
            if (wallHole != null)
            {
                // False marks a hole and true a column; InitData then resets the toggles and the
                // thickness range for the new kind.
                DoAction<WallHoleConvexChangeAction>(() => { wallHole.SetConvex(false); });
                InitData();
            }
        }

        void ClickWallColumnBtn(GameObject obj)
        {
            var wallHole = GetDraw2DModel().GetSelectedDragItem() as WallHole;
            if (wallHole != null)
            {
                DoAction<WallHoleConvexChangeAction>(() => { wallHole.SetConvex(true); });
                InitData();
            }
        }

        void DrawWallHole(ref Vector3 pos)
        {
            if (m_DragInfo == null || m_EditWallHole == null)
            {
                return;
            }
            // All sizes below are model values (wall length and height, hole size and base height)
            // mapped onto screen pixels.
            var wall = m_EditWallHole.GetOwner<Wall>();
            var fRealLenght = wall.GetLength();
            var fRealHeight = wall.GetHeight();
            Vector3[] vCorner = new Vector3[4];
            Vector2 vCenter = Vector2.zero;
            // Unity returns world corners as bottom-left, top-left, top-right, bottom-right, so
            // corners 0 and 3 give the horizontal center and corners 0 and 1 the vertical center.
            m_rectTransform.GetWorldCorners(vCorner);
            vCenter.x = (vCorner[0].x + vCorner[3].x) * 0.5f;
            vCenter.y = (vCorner[0].y + vCorner[1].y) * 0.5f;
            // By default the wall fills the rect width and its height uses the same ratio.
            // Multiplying by scaleFactor converts rect units to the units of the world corners.
            // Example: rect 400×200, wall 6×3 gives ratio 66.7, so the wall is drawn 400×200
            // before scaling.
            var fRatio = m_rectTransform.rect.width / fRealLenght;
            var fUiLength = m_rectTransform.rect.width * m_Canvas.scaleFactor;
            var fUiHeight = fRealHeight * fRatio * m_Canvas.scaleFactor;
            // Walls up to 4.5 long fit the rect height instead. Example: rect 400×200, wall 4×3
            // gives ratio 66.7, so the wall is drawn about 267×200.
            if (fRealLenght <= 4.5f)
            {
                fRatio = m_rectTransform.rect.height / fRealHeight;
                fUiLength = fRealLenght * fRatio * m_Canvas.scaleFactor;
                fUiHeight = m_rectTransform.rect.height * m_Canvas.scaleFactor;
            }
            float fUILeftBottomX = vCenter.x - fUiLength * 0.5f;
            float fUILeftBottomY = vCenter.y - fUiHeight * 0.5f;
            m_vWallVertex[0] = new Vector2(vCenter.x - fUiLength * 0.5f, vCenter.y - fUiHeight * 0.5f);
            m_vWallVertex[1] = new Vector2(vCenter.x - fUiLength * 0.5f, vCenter.y + fUiHeight * 0.5f);
            m_vWallVertex[2] = new Vector2(vCenter.x + fUiLength * 0.5f, vCenter.y + fUiHeight * 0.5f);
            m_vWallVertex[3] = new Vector2(vCenter.x + fUiLength * 0.5f, vCenter.y - fUiHeight * 0.5f);
            GLDraw.DrawLine2D(m_vWallVertex[0], m_vWallVertex[1], Color.green);
            GLDraw.DrawLine2D(m_vWallVertex[1], m_vWallVertex[2], Color.green);
            GLDraw.DrawLine2D(m_vWallVertex[2], m_vWallVertex[3], Color.green);
            GLDraw.DrawLine2D(m_vWallVertex[3], m_vWallVertex[0], Color.green);
            var fHoleLength = m_DragInfo.GetWidth();
            var fHoleHeight = m_DragInfo.GetHeight();
            var fRealLengthRatio = fHoleLength / fRealLenght;
            var fRealHeightRatio = fHoleHeight / fRealHeight;
            // The hole is drawn at the same fraction of the drawn wall as of the real wall.
            // Example: hole 0.9 wide on a 6 long wall drawn 400 wide gives 60.
            var fWidth = fUiLength * fRealLengthRatio;
            var fHeight = fUiHeight * fRealHeightRatio;
            Vector2 vSegmentCenter = m_DragInfo.GetvPos();
            var segment2D = wall.GetSegment2D(m_EditWallHole.GetNormal());
            // Distance from segment start to hole center as a fraction of segment length. Example:
            // start (0,0), end (4,0), center (1,0) gives 0.25.
            var fLeftRatioLength = (segment2D.m_vStart - vSegmentCenter).magnitude / (segment2D.m_vEnd - segment2D.m_vStart).magnitude;
            var fLeftRatioU = fUiLength * fLeftRatioLength;
            var fBottomRatioHeight = m_EditWallHole.GetBaseHeight() / fRealHeight;
            var fBottomRatioU = fUiHeight * fBottomRatioHeight;
            // While dragging, the anchor keeps the mouse-driven value instead of being reset from
            // the model.
            if (!m_bInWallHoleMoving)
            {
                m_vWallHolePos = new Vector2(vCenter.x - fUiLength * 0.5f + fLeftRatioU, vCenter.y - fUiHeight * 0.5f + fBottomRatioU);
            }
            // Converts the anchor back to fractions of the drawn wall, which OnMouseMove uses to
            // set the model position.
            var fWidthUI = m_vWallHolePos.x - fUILeftBottomX;
            m_fUIWPercentage = fWidthUI / fUiLength;
            var fHeightUI = m_vWallHolePos.y - fUILeftBottomY;
            m_fUIHPercentage = fHeightUI / fUiHeight;
            m_vWallHoleVertex[0] = new Vector2(m_vWallHolePos.x - fWidth * 0.5f, m_vWallHolePos.y);
            m_vWallHoleVertex[1] = new Vector2(m_vWallHolePos.x - fWidth * 0.5f, m_vWallHolePos.y + fHeight);
            m_vWallHoleVertex[2] = new Vector2(m_vWallHolePos.x + fWidth * 0.5f, m_vWallHolePos.y + fHeight);
            m_vWallHoleVertex[3] = new Vector2(m_vWallHolePos.x + fWidth * 0.5f, m_vWallHolePos.y);
            GLDraw.DrawQuad2D(m_vWallHoleVertex[0], m_vWallHoleVertex[1], m_vWallHoleVertex[2], m_vWallHoleVertex[3], Color.black);
            Vector2 vLeftCenter = (m_vWallHoleVertex[0] + m_vWallHoleVertex[1]) * 0.5f;
            Vector2 vUpCenter = (m_vWallHoleVertex[1] + m_vWallHoleVertex[2]) * 0.5f;
            Vector2 vRightCenter = (m_vWallHoleVertex[2] + m_vWallHoleVertex[3]) * 0.5f;
            Vector2 vDownCenter = (m_vWallHoleVertex[3] + m_vWallHoleVertex[0]) * 0.5f;
            // Projects each edge midpoint of the hole onto the matching wall edge, giving the ends
            // of the four dashed distance lines.
            Vector2 vLeftPos = CGMath.ProjectPointToLine(m_vWallVertex[0], (m_vWallVertex[1] - m_vWallVertex[0]), vLeftCenter);
            Vector2 vUpPos = CGMath.ProjectPointToLine(m_vWallVertex[1], (m_vWallVertex[2] - m_vWallVertex[1]), vUpCenter);
            Vector2 vRightPos = CGMath.ProjectPointToLine(m_vWallVertex[2], (m_vWallVertex[3] - m_vWallVertex[2]), vRightCenter);
            Vector2 vDownPos = CGMath.ProjectPointToLine(m_vWallVertex[3], (m_vWallVertex[0] - m_vWallVertex[3]), vDownCenter);
            GLDraw.DrawDashLine2D(vLeftCenter, vLeftPos, Color.red, 2f);
            GLDraw.DrawDashLine2D(vUpCenter, vUpPos, Color.red, 2f);
            GLDraw.DrawDashLine2D(vRightCenter, vRightPos, Color.red, 2f);
            GLDraw.DrawDashLine2D(vDownCenter, vDownPos, Color.red, 2f);
            // Each distance label sits halfway along its dashed line.
            m_LeftText.transform.position = (vLeftCenter + vLeftPos) * 0.5f;
            m_UpText.transform.position = (vUpCenter + vUpPos) * 0.5f;
            m_RightText.transform.position = (vRightCenter + vRightPos) * 0.5f;
            m_DownText.transform.position = (vDownCenter + vDownPos) * 0.5f;
            // Labels use model distances: left and right are the distances from the segment ends
            // to the hole center minus half the hole width. Up is wall height minus hole height
            // minus base height, e.g. 2.8 − 2.0 − 0.5 = 0.3. Values are multiplied by UNIT_RATIO
            // for display.
            var leftNumber = ((segment2D.m_vStart - vSegmentCenter).magnitude - m_DragInfo.GetWidth() * 0.5f);
            var upNumber = wall.GetHeight() - m_DragInfo.GetHeight() - m_DragInfo.GetBaseHeight();
            var rightNumber = ((segment2D.m_vEnd - vSegmentCenter).magnitude - m_DragInfo.GetWidth() * 0.5f);
            var downNumber = m_DragInfo.GetBaseHeight();
            m_LeftText.text = (leftNumber * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            m_UpText.text = (upNumber * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            m_RightText.text = (rightNumber * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
            m_DownText.text = (downNumber * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS);
        }

        /// <summary>
        /// Requires m_EditWallHole and m_DragInfo to be set. Controls are filled first and the hole
        /// is observed last.
        /// </summary>
        protected void InitData()
        {
            InitHoleAndColumnToggle();
            InitWallHoleBottom();
            InitScale();
            m_EditWallHole.AddObserver(this);
        }

        void InitScale()
        {
            InitLength();
            InitHeight();
            InitThick();
        }

        void InitHoleAndColumnToggle()
        {
            // Convex means column: exactly one of the two toggles is turned on.
            if (m_EditWallHole.IsConvex())
            {
                m_ToggleColumn.isOn = true;
                m_ToggleHole.isOn = false;
            }
            else
            {
                m_ToggleHole.isOn = true;
                m_ToggleColumn.isOn = false;
            }
        }

        void InitWallHoleBottom()
        {
            // Handlers are detached while the slider and text are set, then attached again. This
            // keeps the pattern used by every Init method.
            ClearWallHoleBottomListener();
            var wall = m_EditWallHole.GetOwner<Wall>();
            m_SliderWallBottom.minValue = 0f;
            // The bottom can range from zero to wall height minus hole height, so the top of the
            // hole stays within the wall.
            m_SliderWallBottom.maxValue = wall.GetHeight() - m_DragInfo.GetHeight();
            var fBottom = m_DragInfo.m_fBaseHeight;
            m_SliderWallBottom.value = fBottom;
            m_TextWallBottom.GetComponent<EmInputField>().SetText(fBottom);
            AddWallHoleBottomListener();
        }

        void InitLength()
        {
            ClearWallHoleLengthListener();
            // Length ranges from 0.1 to the length of the wall segment chosen by the hole's
            // normal.
            m_SliderLength.minValue = 0.1f;
            var segment2D = m_EditWallHole.GetOwner<Wall>().GetSegment2D(m_EditWallHole.GetNormal());
            m_SliderLength.maxValue = segment2D.GetLength();
            var fWidth = m_DragInfo.GetWidth();
            m_SliderLength.value = fWidth;
            m_TextLength.GetComponent<EmInputField>().SetText(fWidth);
            AddWallHoleLengthListener();
        }
        void InitHeight()
        {
            ClearWallHoleHeightListener();
            var wall = m_EditWallHole.GetOwner<Wall>();
            var fHeight = m_DragInfo.GetHeight();
            m_TextHeight.GetComponent<EmInputField>().SetText(fHeight);
            m_SliderHeight.minValue = 0.1f;
            // The height maximum comes from the floor that owns the wall, not from the wall
            // itself.
            m_SliderHeight.maxValue = wall.GetOwner<Floor>().GetHeight();
            m_SliderHeight.value = fHeight;
            AddWallHoleHeightListener();
        }

        void InitThick()
        {
            ClearWallHoleThickListener();
            var fThick = m_DragInfo.GetWallHoleThick();
            // A column may stick out or sink in by up to 1 either way. A hole's thickness ranges
            // from 0.01 to the wall thickness.
            if (m_EditWallHole.IsConvex())
            {
                m_SliderThick.minValue = -1f;
                m_SliderThick.maxValue = 1f;
            }
            else
            {
                var wall = m_EditWallHole.GetOwner<Wall>();
                m_SliderThick.minValue = 0.01f;
                m_SliderThick.maxValue = wall.GetThickness();
            }
            // Unity clamps the slider value to the new range; the text still shows the unclamped
            // thickness.
            m_SliderThick.value = fThick;
            m_TextThick.GetComponent<EmInputField>().SetText(fThick);
            AddWallHoleThickListener();
        }

        void OnDelete(GameObject obj)
        {
            if (m_EditWallHole != null)
            {
                // Hover and selection are reset before the hole is deleted, its edit view hidden
                // and the delete recorded as an action.
                GetDraw2DModel().ClearHover();
                GetDraw2DModel().ResetSelectedDragItem();
                GetDraw2DModel().SetHoverDragItem(null);
                Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(m_EditWallHole);
                Draggable2DItemDeleteAction.DoAction(m_EditWallHole);
            }
        }

        void OnChangeLength(float fDelta)
        {
            // Changing the slider value runs the length handler, so the step resizes the hole
            // inside one undoable action, e.g. 1.20 becomes 1.21.
            DoAction<Draggable2DItemDragAction>(() => { m_SliderLength.value += fDelta; });
        }

        void OnChangeHeight(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => { m_SliderHeight.value += fDelta; });
        }

        void OnChangeThick(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => { m_SliderThick.value += fDelta; });
        }

        void OnChangeBottom(float fDelta)
        {
            DoAction<Draggable2DItemDragAction>(() => { m_SliderWallBottom.value += fDelta; });
        }

        void OnEndSetLength(string strValue)
        {
            // Text is in display units, the model value times UNIT_RATIO. Unparsable or
            // out-of-range input puts the current model width back into the field. Valid input is
            // divided back into model units and set on the slider.
            float fNewValue = 0;
            if (!float.TryParse(strValue.ToString(), out fNewValue) || fNewValue > m_SliderLength.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_SliderLength.minValue * DefaultProperty.UNIT_RATIO)
            {
                var fWidth = m_DragInfo.GetWidth();
                m_TextLength.GetComponent<EmInputField>().SetText(fWidth);
                return;
            }
            DoAction<Draggable2DItemDragAction>(() => { m_SliderLength.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        void OnEndSetHeight(string strValue)
        {
            float fNewValue = 0;
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderHeight.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_SliderHeight.minValue * DefaultProperty.UNIT_RATIO)
            {
                var fHeight = m_DragInfo.GetHeight();
                m_TextHeight.GetComponent<EmInputField>().SetText(fHeight);
                return;
            }
            DoAction<Draggable2DItemDragAction>(() => { m_SliderHeight.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        void OnEndSetThick(string strValue)
        {
            float fNewValue = 0;
            // Thickness accepts up to 0.001 display units beyond either end of the slider range;
            // the slider then clamps the value.
            if (!float.TryParse(strValue, out fNewValue) || fNewValue - m_SliderThick.maxValue * DefaultProperty.UNIT_RATIO > 0.001f || m_SliderThick.minValue * DefaultProperty.UNIT_RATIO - fNewValue > 0.001f)
            {
                var fThick = m_DragInfo.GetWallHoleThick();
                m_TextThick.GetComponent<EmInputField>().SetText(fThick);
                return;
            }
            DoAction<Draggable2DItemDragAction>(() => { m_SliderThick.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        void OnEndSetBottom(string strValue)
        {
            float fNewValue = 0;
            // Same checks as length, against the bottom slider range, which shrinks as the hole
            // gets taller.
            if (!float.TryParse(strValue, out fNewValue) || fNewValue > m_SliderWallBottom.maxValue * DefaultProperty.UNIT_RATIO || fNewValue < m_SliderWallBottom.minValue * DefaultProperty.UNIT_RATIO)
            {
                var fBottom = m_DragInfo.m_fBaseHeight;
                m_TextWallBottom.GetComponent<EmInputField>().SetText(fBottom);
                return;
            }
            DoAction<Draggable2DItemDragAction>(() => { m_SliderWallBottom.value = fNewValue / DefaultProperty.UNIT_RATIO; });
        }

        void OnSliderLengthValueChange(float fValue)
        {
            // The new x scale is the requested length divided by GetSize().x, e.g. 1.2 / 0.8 =
            // 1.5.
            var fCurrentLength = m_DragInfo.GetSize().x;
            var vScale = m_DragInfo.GetScale();
            vScale.x = fValue / fCurrentLength;
            m_EditWallHole.SetDragInfoScale(vScale);
            m_TextLength.GetComponent<EmInputField>().SetText(fValue);
        }

        void OnSliderHeightValueChange(float fValue)
        {
            var fCurrentLength = m_DragInfo.GetSize().y;
            var vScale = m_DragInfo.GetScale();
            vScale.y = fValue / fCurrentLength;
            m_EditWallHole.SetDragInfoScale(vScale);
            m_TextHeight.GetComponent<EmInputField>().SetText(fValue);
            // Lowering the bottom maximum while the bottom handler is attached makes Unity clamp
            // that slider and run the handler. Example: wall 2.8, height raised to 2.5, so a
            // bottom of 0.5 becomes 0.3.
            var fCurrentMax = m_EditWallHole.GetOwner<Wall>().GetHeight() - fValue;
            m_SliderWallBottom.maxValue = fCurrentMax;
        }

        void OnSliderWallBottomValueChange(float fValue)
        {
            // Writes the base height straight into the hole; the undo action comes from the slider
            // press or from DoAction.
            m_EditWallHole.SetDragInfoBaseHeight(fValue);
            m_TextWallBottom.GetComponent<EmInputField>().SetText(fValue);
        }

        void OnSliderThickValueChange(float fValue)
        {
            // Thickness uses the z component of size and scale, computed the same way as length.
            var fCurrentLength = m_DragInfo.GetSize().z;
            var vScale = m_DragInfo.GetScale();
            vScale.z = fValue / fCurrentLength;
            m_EditWallHole.SetDragInfoScale(vScale);
            m_TextThick.GetComponent<EmInputField>().SetText(fValue);
        }

        private void DoAction<T>(Action action) where T : ActionBase, new()
        {
            // The action runs while the hole is not observed, so its notifications do not
            // re-initialise controls mid-edit.
            BeginAction<T>();
            action();
            EndAction();
        }

        private void BeginAction<T>() where T : ActionBase, new()
        {
            // Observation is removed before the action begins and restored in EndAction, so Begin
            // and End must come in pairs.
            m_EditWallHole.RemoveObserver(this);
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(m_EditWallHole);
        }

        private void EndAction()
        {
            // The callback lets Draw2DView update its undo and redo state once the action is
            // closed.
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            m_EditWallHole.AddObserver(this);
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            var eType = e.GetType();
            // A drag changes position and size, so the bottom range and all size controls are
            // refreshed.
            if (eType == typeof(Draggable2DItemDragged))
            {
                InitWallHoleBottom();
                InitScale();
            }
            else if (eType == typeof(WallHoleConvexChanged))
            {
                InitHoleAndColumnToggle();
                InitThick();
            }
        }
    }
}
